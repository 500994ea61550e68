using System;
using System.IO;
using System.Linq;
using System.Threading;
using Android.Bluetooth;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using GARRINIX.Tests.Helpers;
using Geode.Droid;
using Geode.Droid.Fragments;
using Geode.Example;
using Microsoft.Maui.ApplicationModel;
using Stubs.Geode;
using Xunit;

namespace Geode.Droid.Tests.Helpers
{
    /// <summary>
    /// Test helper: the app, started once for all the tests as the example starts it (Launcher.Run on
    /// a thread of its own, which becomes the main thread), with its data in a folder of its own and
    /// the Bluetooth devices the setting names: two Geodes answered by the receiver stand-in (one
    /// paired, one not), a paired Geode that does not answer, and a device that is no Geode; and
    /// the user's side of the screen: what it shows, and the taps, run on the main thread.
    /// </summary>
    public sealed class DroidApp
    {
        public const string PairedGeode = "Geode 1001";
        public const string UnpairedGeode = "Geode 1002";
        public const string SilentGeode = "Geode 1003";

        public DroidApp()
        {
            Environment.SetEnvironmentVariable(Context.AppDataSetting,
                Path.Combine(Path.GetTempPath(), "geode-droid-tests", Guid.NewGuid().ToString("N")));
            Receiver = new GeodeReceiver(0, GeodeReceiver.DefaultNmeaFile, GeodeReceiver.DefaultScriptFile);
            Receiver.Start();
            Environment.SetEnvironmentVariable(BluetoothAdapter.DevicesSetting,
                $"{PairedGeode}|00:07:80:00:10:01|{Receiver.Port}|bonded;{UnpairedGeode}|00:07:80:00:10:02|{Receiver.Port}|unbonded;" +
                $"{SilentGeode}|00:07:80:00:10:03||bonded;Headset|00:1A:7D:00:00:01||bonded");
            new Thread(Launcher.Run) { IsBackground = true }.Start();
            Assert.True(Poll.Until(() => OnMain(() => Screen) is HomeFragment, 20000), "The app did not start");
        }

        /// <summary>
        /// Gets the receiver stand-in that answers for the Geodes.
        /// </summary>
        public GeodeReceiver Receiver { get; }

        public MainActivity Activity => (MainActivity)App.CurrentActivity;

        /// <summary>
        /// Gets the fragment shown in the fragment container.
        /// </summary>
        public Fragment Screen =>
            Activity?.SupportFragmentManager.Fragments.LastOrDefault(f => f.View?.Parent == Activity.FindViewById<ViewGroup>(Resource.Id.fragmentContainer));

        public T OnMain<T>(Func<T> function) => MainThread.InvokeOnMainThreadAsync(function).GetAwaiter().GetResult();

        public void OnMain(Action action) => MainThread.InvokeOnMainThreadAsync(action).GetAwaiter().GetResult();

        /// <summary>
        /// Waits until the fragment container shows a fragment of the type, and gives it.
        /// </summary>
        public T WaitForScreen<T>() where T : Fragment
        {
            T screen = null;
            Assert.True(Poll.Until(() => (screen = OnMain(() => Screen as T)) != null), $"{typeof(T).Name} was not shown");
            return screen;
        }

        /// <summary>
        /// Presses back until the home screen shows.
        /// </summary>
        public void GoHome()
        {
            Assert.True(Poll.Until(() => OnMain(() =>
            {
                if (Screen is HomeFragment)
                {
                    return true;
                }

                Activity.OnBackPressed();
                return false;
            }), 10000), "Back did not return to the home screen");
        }

        /// <summary>
        /// Chooses the home menu's row with the text.
        /// </summary>
        public void ChooseFromHome(string text)
        {
            OnMain(() =>
            {
                var menu = (ListView)Screen.View;
                var position = Enumerable.Range(0, menu.ChildCount)
                    .First(i => menu.GetChildAt(i).FindViewById<TextView>(Resource.Id.menu_item_title_text).Text == text);
                menu.PerformItemClick(menu.GetChildAt(position), position, position);
            });
        }
    }

    [CollectionDefinition(Name)]
    public class DroidAppCollection : ICollectionFixture<DroidApp>
    {
        public const string Name = "The app";
    }
}
