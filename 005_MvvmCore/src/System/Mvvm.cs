/*
 * Keeps a single process-wide application in a static field that the constructor, Current and
 * ForceApplicationUpdate all write, so every instance reads the same one.
 */
using Mvvm.Core;

namespace System
{
    public class Mvvm
    {
        private static IApplication _application;

        public Mvvm(IApplication application)
        {
            _application = application;
        }

        public bool IsAdmin => _application.IsAdmin;

        public static IApplication Current
        {
            get { return _application; }
            set
            {
                // Throws only when replacing one non-null application with another; setting null
                // first allows a new one to be assigned.
                if (_application != null && value != null)
                {
                    throw new InvalidOperationException("Application has been set previously");
                }
                _application = value;
            }
        }

        public static void ForceApplicationUpdate(IApplication current)
        {
            _application = current;
        }
    }
}
