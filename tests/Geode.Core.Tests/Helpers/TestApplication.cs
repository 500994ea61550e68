using System;
using System.Threading.Tasks;
using Mvvm.Core;

namespace Geode.Core.Tests.Helpers
{
    /// <summary>
    /// Test helper: the <see cref="IApplication"/> the view models marshal UI work through. The UI
    /// thread is whichever thread asks, so that work runs inline before the call returns.
    /// </summary>
    public class TestApplication : IApplication
    {
        public TestApplication(IAppServiceContainer ioc)
        {
            Ioc = ioc;
        }

        public bool IsAdmin => false;
        public string Version => "1.0";
        public string CompanyWebsite => "localhost";
        public string Description => "Geode.Core tests";
        public string Company => "Geode.Core tests";
        public string Title => "Geode.Core tests";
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
