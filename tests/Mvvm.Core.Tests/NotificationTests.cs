/*
 * Tests the notification types against the shared fixture, whose Overlay shows the current user
 * notification. A plain notification's chosen button runs its action and clears the overlay. A
 * blocking notification holds its waiting caller until a button is pressed. A toast is queued to a
 * panel view model and stays there until dismissed.
 */
using System;
using System.Threading.Tasks;
using Mvvm.Core.Notification;
using Mvvm.Core.ViewModel;
using Xunit;

namespace Mvvm.Core.Tests
{
    [Collection(MvvmCollection.Name)]
    public class NotificationTests
    {
        private readonly MvvmFixture _fixture;

        public NotificationTests(MvvmFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void UserNotificationReachesTheOverlayAndRunsTheChosenAction()
        {
            var saved = false;
            var notification = UserNotification.SendWarning("Save the changes?", "Unsaved changes",
                UserNotificationAction.ForAction(() => { }, "No"),
                UserNotificationAction.ForAction(() => saved = true, "Yes"));

            var overlay = _fixture.Overlay;
            Assert.NotNull(overlay);
            Assert.Equal("Save the changes?", overlay.ErrorMessage);
            // With two actions, the second one ("Yes") is bound to button 2.
            Assert.Equal("Yes", overlay.Button2Text);

            overlay.Button2Command.Execute(null);

            Assert.True(saved);
            Assert.True(notification.IsDismissed);
            Assert.False(overlay.IsVisible);
            // After the dismissal, the fixture no longer holds an overlay.
            Assert.Null(_fixture.Overlay);
        }

        [Fact]
        public async Task BlockingNotificationWaitsForTheAnswer()
        {
            var notification = BlockingUserNotification.SendWarning("The file is in use.", "Save unsuccessful");
            // Wait runs on a pool thread because it blocks until answered; 200 ms later it must
            // still be pending.
            var waiting = Task.Run(() => notification.Wait());

            await Task.Delay(200);
            Assert.False(waiting.IsCompleted);

            _fixture.Overlay.Button1Command.Execute(null);

            // Pressing button 1 releases it, and WaitAsync fails the test after 5 seconds instead
            // of hanging.
            await waiting.WaitAsync(TimeSpan.FromSeconds(5));
        }

        [Fact]
        public void ToastIsQueuedAndShownByThePanelUntilDismissed()
        {
            var panel = new ToastPanelViewModel();
            try
            {
                var toast = ToastNotification.SendWarning("Port closed", "Receiver");

                // The panel exists before the toast is sent and must show that toast as its
                // current one.
                Assert.Same(toast, panel.Current.Notification);
                Assert.True(panel.ShowPanel);
                Assert.True(panel.IsOut);

                toast.Dismiss();

                Assert.Empty(panel.Toasts);
                Assert.False(panel.ShowPanel);
            }
            finally
            {
                // Cleanup runs even when an assertion fails.
                panel.Cleanup();
            }
        }
    }
}
