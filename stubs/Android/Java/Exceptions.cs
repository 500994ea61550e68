// Part of the plain stand-in for Android, which can't be had here: the Java exceptions the project throws or catches.
namespace Java.Lang
{
    /// <summary>
    /// java.lang.Exception.
    /// </summary>
    public class Exception : System.Exception
    {
        public Exception()
        {
        }

        public Exception(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// java.lang.IllegalArgumentException.
    /// </summary>
    public class IllegalArgumentException : Exception
    {
        public IllegalArgumentException(string message) : base(message)
        {
        }
    }
}

namespace Java.IO
{
    /// <summary>
    /// java.io.IOException.
    /// </summary>
    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message)
        {
        }
    }
}
