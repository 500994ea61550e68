// Part of the plain stand-in for Android, which can't be had here: java.lang.Thread, on a .NET thread.
namespace Java.Lang
{
    /// <summary>
    /// A thread whose <see cref="Start"/> runs <see cref="Run"/> on a new background thread.
    /// </summary>
    public class Thread : Object
    {
        public void Start()
        {
            new System.Threading.Thread(Run) { IsBackground = true, Name = GetType().Name }.Start();
        }

        public virtual void Run()
        {
        }
    }
}
