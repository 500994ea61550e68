using System;
using Mvvm.Core.Tests.Helpers;
using Mvvm.Core.ViewModel;
using Xunit;

namespace Mvvm.Core.Tests
{
    /// <summary>
    /// One application for every test that touches the process-wide <see cref="System.Mvvm.Current"/>
    /// and the static hubs: the inline application, the view model locator (only one may ever be
    /// created) and a view host showing into a <see cref="Presenter"/>.
    /// </summary>
    public sealed class MvvmFixture : IDisposable
    {
        private readonly ViewModelLocator _locator;

        public MvvmFixture()
        {
            var container = new ServiceContainer();
            Application = new InlineApplication(container);
            System.Mvvm.Current = Application;

            _locator = new ViewModelLocator(container);
            var log = container.Get<ILog>();
            var factory = new ViewFactory(Presenter, log);
            factory.Register<UserNotificationViewModel, View>();
            factory.Register<ProgressViewModel, View>();
            factory.Register<SampleScreenViewModel, View>();
            ViewHost = new ViewHost(factory, Presenter, _locator, log);
            container.ViewHost = ViewHost;
        }

        public InlineApplication Application { get; }

        public Presenter Presenter { get; } = new Presenter();

        public ViewHost ViewHost { get; }

        /// <summary>
        /// The notification overlay the view host is showing, or null when none is.
        /// </summary>
        public UserNotificationViewModel Overlay => (UserNotificationViewModel) ((IView) Presenter.NotificationContent)?.DataContext;

        public void Dispose()
        {
            _locator.Dispose();
            System.Mvvm.Current = null;
        }
    }

    /// <summary>
    /// Tests sharing <see cref="MvvmFixture"/>; they never run in parallel with each other.
    /// </summary>
    [CollectionDefinition(Name)]
    public class MvvmCollection : ICollectionFixture<MvvmFixture>
    {
        public const string Name = "Mvvm";
    }
}
