using System;
using System.Threading.Tasks;
using Mvvm.Core;

namespace Mvvm.Core.Tests.Helpers
{
    /// <summary>
    /// Test helper: a small <see cref="IApplication"/> whose UI thread is the calling thread, so work
    /// the hubs and view models marshal to the UI runs inline before the call returns.
    /// </summary>
    public class InlineApplication : IApplication
    {
        public InlineApplication(IAppServiceContainer ioc)
        {
            Ioc = ioc;
        }

        public bool IsAdmin => false;
        public string Version => "1.0";
        public string CompanyWebsite => "localhost";
        public string Description => "Mvvm.Core tests";
        public string Company => "Mvvm.Core tests";
        public string Title => "Mvvm.Core tests";
        public string Copyright => string.Empty;
        public IAppServiceContainer Ioc { get; }

        public void BeginInvokeOnUI(Action action)
        {
            action();
        }

        public Task<T> InvokeOnUIAsync<T>(Func<T> action)
        {
            return Task.FromResult(action());
        }

        public void InvokeOnUI(Action action)
        {
            action();
        }

        public bool RestartElevated(params string[] args)
        {
            return false;
        }
    }
}
