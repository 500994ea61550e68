/*
 * Declares, in the System namespace, an application contract exposing an admin flag, descriptive
 * metadata strings, calls that run delegates on the UI thread (fire-and-forget, awaited or
 * direct), a service container and a restart with elevation.
 */
using System;
using System.Threading.Tasks;
using Mvvm.Core;

namespace System
{

    public interface IApplication
    {
        bool IsAdmin { get; }
        string Version { get; }
        string CompanyWebsite { get; }
        string Description { get; }
        string Company { get; }
        string Title { get; }
        string Copyright { get; }
        void BeginInvokeOnUI(Action action);
        Task<T> InvokeOnUIAsync<T>(Func<T> action);
        void InvokeOnUI(Action action);
        IAppServiceContainer Ioc { get; }
        bool RestartElevated(params string[] args);
    }
}
