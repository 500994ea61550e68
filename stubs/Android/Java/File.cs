// Part of the plain stand-in for Android, which can't be had here: java.io.File, a path.
namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string pathname)
        {
            Path = pathname;
        }

        public File(File parent, string child)
        {
            Path = System.IO.Path.Combine(parent.Path, child);
        }

        public string Path { get; }

        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
    }
}
