using System.Linq;
using System.Reflection;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using GARRINIX.Tests.Helpers;
using Geode.Core.Model;
using Geode.Core.ViewModel;
using Geode.Droid.Fragments;
using Geode.Droid.Tests.Helpers;
using Xunit;

namespace Geode.Droid.Tests
{
    /// <summary>
    /// The location info screen: the readings of the connected Geode, rows a drag reorders, the order the app reads
    /// back, and readings that go blank when they stop coming.
    /// </summary>
    [Collection(DroidAppCollection.Name)]
    public class LocationInfoTests
    {
        private readonly DroidApp _app;

        public LocationInfoTests(DroidApp app)
        {
            _app = app;
            _app.GoHome();
            _app.ConnectGeode();
        }

        [Fact]
        public void LocationInfo_ShowsThePosition_AndADraggedRowsOrderIsReadBack()
        {
            _app.ChooseFromHome("Location info");
            var screen = _app.WaitForScreen<LocationInfoFragment>();

            // The receiver stand-in's position: 45.42 N, 75.69 W, about 80 m.
            Assert.True(Poll.Until(() => Data(screen, "Latitude").StartsWith("45") && Data(screen, "Latitude").EndsWith("N") &&
                                         Data(screen, "Longitude").StartsWith("75") && Data(screen, "Longitude").EndsWith("W") &&
                                         Data(screen, "Altitude").StartsWith("80."), 10000),
                string.Join(", ", _app.OnMain(() => Rows(screen).Select(r => r.Caption + " " + r.Data))));

            // The user drags the first row by its handle over the third row: the touch starts the drag, and the list's
            // ItemTouchHelper (one of its item decorations) reports the move to its callback, which Android keeps private.
            var before = _app.OnMain(() => Rows(screen).Select(r => r.Caption).ToArray());
            _app.OnMain(() =>
            {
                var list = (RecyclerView)screen.View;
                var dragged = list.FindViewHolderForAdapterPosition(0);
                dragged.ItemView.FindViewById<ImageView>(Resource.Id.locationinfo_item_draghandle)
                    .DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, 0, 0, MetaKeyStates.None));
                var helper = (ItemTouchHelper)list.GetItemDecorationAt(0);
                var callback = (ItemTouchHelper.Callback)typeof(ItemTouchHelper)
                    .GetField("_callback", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(helper);
                Assert.True(callback.OnMove(list, dragged, list.FindViewHolderForAdapterPosition(2)));
            });
            var after = new[] { before[1], before[2], before[0] }.Concat(before.Skip(3)).ToArray();
            Assert.True(Poll.Until(() => _app.OnMain(() => Rows(screen).Select(r => r.Caption).SequenceEqual(after))));

            // The screen opened again shows the new order; the next start reads it from the stored settings.
            _app.GoHome();
            _app.ChooseFromHome("Location info");
            var again = _app.WaitForScreen<LocationInfoFragment>();
            Assert.True(Poll.Until(() => _app.OnMain(() => Rows(again).Select(r => r.Caption).SequenceEqual(after))));

            var stored = App.IoC.Get<IStorageManager>().Local.GetAppSettings().LocationItemOrder;
            // On the main thread, as the screen sorts, where the view model's watchdog reads the items.
            Assert.Equal(after, _app.OnMain(() =>
            {
                var nextStart = App.IoC.Get<LocationInfoViewModel>();
                var order = nextStart.SortLocationItems(stored).Select(item => item.Caption).ToArray();
                nextStart.Cleanup();
                return order;
            }));
        }

        [Fact]
        public void Readings_GoBlank_WhenTheReceiverStopsSending()
        {
            _app.ChooseFromHome("Location info");
            var screen = _app.WaitForScreen<LocationInfoFragment>();
            Assert.True(Poll.Until(() => Data(screen, "Latitude").StartsWith("45"), 10000));

            try
            {
                // Disconnected, the receiver sends no more; a reading not updated for 3.5 s shows its item's no-data text.
                _app.TapConnectButton();

                Assert.True(Poll.Until(() => _app.OnMain(() => Rows(screen).All(r => r.Data == "-" || r.Data == "N/A")), 10000),
                    string.Join(", ", _app.OnMain(() => Rows(screen).Select(r => r.Caption + " " + r.Data))));
            }
            finally
            {
                _app.ConnectGeode();
            }
        }

        private string Data(LocationInfoFragment screen, string caption) =>
            _app.OnMain(() => Rows(screen).FirstOrDefault(r => r.Caption == caption).Data ?? string.Empty);

        /// <summary>
        /// Gets the rows the screen shows, in order.
        /// </summary>
        private static (string Caption, string Data)[] Rows(LocationInfoFragment screen)
        {
            var list = (RecyclerView)screen.View;
            return Enumerable.Range(0, list.ChildCount)
                .Select(i => list.FindViewHolderForAdapterPosition(i).ItemView)
                .Select(row => (row.FindViewById<TextView>(Resource.Id.locationinfo_item_view_caption).Text,
                                row.FindViewById<TextView>(Resource.Id.locationinfo_item_view_data).Text))
                .ToArray();
        }
    }
}
