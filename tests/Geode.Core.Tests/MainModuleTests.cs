using System.Linq;
using GalaSoft.MvvmLight;
using Geode.Core.Model;
using Geode.Core.Services;
using Geode.Core.Tests.Helpers;
using Geode.Core.ViewModel;
using Geode.Core.ViewModel.Profiles;
using Mvvm.Core;
using Xunit;

namespace Geode.Core.Tests
{
    /// <summary>
    /// The container MainModule returns, started as App starts it, gives the app's view models and
    /// services.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class MainModuleTests
    {
        private readonly AppFixture _app;

        public MainModuleTests(AppFixture app)
        {
            _app = app;
        }

        [Fact]
        public void ContainerGivesEveryScreensViewModelAndOneInstanceOfEachSingleService()
        {
            var singles = new[]
            {
                typeof(MainViewModel), typeof(ManageProfilesViewModel), typeof(IDeviceManager), typeof(AppSettings), typeof(ITcpServerService)
            };
            // The view model of every screen message, and the main screen's panels.
            var viewModels = typeof(MainViewModel).Assembly.GetTypes()
                .Where(t => t.BaseType?.IsGenericType == true && t.BaseType.GetGenericTypeDefinition() == typeof(ScreenChangeMessage<>))
                .Select(t => t.BaseType.GetGenericArguments()[0])
                .Concat(new[] { typeof(MapViewModel), typeof(SkyPlotViewModel), typeof(LocationInfoViewModel), typeof(ConsoleViewModel) })
                .ToList();
            Assert.Contains(typeof(NtripInfoViewModel), viewModels);

            foreach (var type in singles)
            {
                var single = _app.Container.Get(type);
                Assert.IsAssignableFrom(type, single);
                Assert.Same(single, _app.Container.Get(type));
            }

            foreach (var type in viewModels.Except(singles))
            {
                var viewModel = _app.Container.Get(type);
                Assert.IsAssignableFrom(type, viewModel);
                // Cleaned up as its screen's context would clean it, which stops its work.
                ((ICleanup) viewModel).Cleanup();
            }
        }
    }
}
