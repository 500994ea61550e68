// Part of the plain stand-in for Android, which can't be had here: the name of an app component.
namespace Android.Content
{
    /// <summary>
    /// A component's package and class; for the app's own components the class is the .NET type's full name.
    /// </summary>
    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            ClassName = cls;
        }

        public string PackageName { get; }

        public string ClassName { get; }
    }
}
