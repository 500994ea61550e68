/*
 * Turns a requery request into an InvalidateRequery event, raised synchronously on the caller's
 * thread; subclasses can override the raise step.
 */
using System;
using Mvvm.Core;

namespace Geode.Core.IoC
{
    public class DefaultCommandManager : ICommandManager
    {
        public event EventHandler InvalidateRequery;

        public void InvalidateRequerySuggested()
        {
            RaiseInvalidateRequery();
        }

        protected virtual void RaiseInvalidateRequery()
        {
            InvalidateRequery?.Invoke(this, EventArgs.Empty);
        }
    }
}
