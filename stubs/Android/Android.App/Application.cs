// Part of the plain stand-in for Android, which can't be had here: the application, which Android creates before
// any of its components. Until a program creates its own, Application.Context is a plain one.
using System;
using Android.Runtime;

namespace Android.App
{
    public partial class Application : Android.Content.Context
    {
        private static Application _context;

        public Application()
        {
            _context = this;
        }

        public Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            _context = this;
        }

        /// <summary>
        /// Gets the context of the application the process runs.
        /// </summary>
        public static Android.Content.Context Context => _context ?? new Application();

        public virtual void OnCreate()
        {
        }
    }
}
