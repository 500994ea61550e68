// Part of the plain stand-in for Android, which can't be had here: logcat, written to standard error.
using System;

namespace Android.Util
{
    public static class Log
    {
        public static int Error(string tag, string format, params object[] args) => Write("E", tag, format, args);

        public static int Info(string tag, string format, params object[] args) => Write("I", tag, format, args);

        private static int Write(string priority, string tag, string format, object[] args)
        {
            var message = args.Length == 0 ? format : $"{format} {string.Join(" ", args)}";
            Console.Error.WriteLine($"{priority}/{tag}: {message}");
            return message.Length;
        }
    }
}
