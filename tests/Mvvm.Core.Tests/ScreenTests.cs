/*
 * Tests screen messages through the shared fixture's presenter. Showing a message raises the hub's
 * request and builds a view model linked back to the message. It also puts a view bound to that
 * view model into the presenter's content. Hiding unlinks the view model and removes the view.
 * Progress messages use the presenter's dialog content instead and set the working flag while
 * shown.
 */
using System;
using Mvvm.Core.Notification;
using Mvvm.Core.Tests.Helpers;
using Mvvm.Core.ViewModel;
using Xunit;

namespace Mvvm.Core.Tests
{
    [Collection(MvvmCollection.Name)]
    public class ScreenTests
    {
        private readonly MvvmFixture _fixture;

        public ScreenTests(MvvmFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void ScreenMessageShowsAndHidesItsViewModelThroughTheHub()
        {
            var message = new SampleScreenMessage();
            ScreenRequest requested = null;
            EventHandler<ScreenRequest> handler = (sender, request) => requested = request;
            // ShowScreenRequested is a static event, so the handler is removed in finally and no
            // later test keeps receiving into it.
            ScreenChangerHub.ShowScreenRequested += handler;
            try
            {
                message.Show();
            }
            finally
            {
                ScreenChangerHub.ShowScreenRequested -= handler;
            }

            Assert.Same(message, requested.Message);
            var viewModel = message.ViewModel;
            Assert.Same(message, viewModel.Message);
            // The presenter's content must be a view whose DataContext is the message's view
            // model.
            Assert.Same(viewModel, ((IView) _fixture.Presenter.Content).DataContext);

            message.Hide();

            // Hide breaks the view model's link to the message and empties the presenter.
            Assert.Null(viewModel.Message);
            Assert.Null(_fixture.Presenter.Content);
        }

        [Fact]
        public void ProgressMessageShowsAndClosesTheProgressViewModel()
        {
            var progress = ProgressMessage.Show("Connecting", false);

            var viewModel = progress.ViewModel;
            Assert.Same(progress, viewModel.Message);
            Assert.Equal("Connecting", viewModel.Status);
            Assert.Same(viewModel, ((IView) _fixture.Presenter.DialogContent).DataContext);
            // WorkingMessage.IsWorking stays true while the progress is open and turns false after
            // Hide.
            Assert.True(WorkingMessage.IsWorking);

            progress.Hide();

            Assert.Null(_fixture.Presenter.DialogContent);
            Assert.False(WorkingMessage.IsWorking);
        }
    }
}
