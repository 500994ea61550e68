using System;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using GARRINIX.Devices;
using GARRINIX.Tests.Helpers;
using Geode.Core.Model;
using Geode.Core.ViewModel;
using Geode.Droid;
using Geode.Droid.Fragments;
using Geode.Droid.Views.Configuration;
using Geode.Example;
using Google.Android.Material.FloatingActionButton;
using Microsoft.Maui.ApplicationModel;
using Mvvm.Core;
using SELVEREN.Common.Logging;
using Stubs.Geode;
using Xunit;

using CoreResources = Geode.Core.Properties.Resources;

namespace Geode.Droid.Tests.Helpers
{
    /// <summary>
    /// Test helper: the app, started once for all the tests as the example starts it (Launcher.Run on
    /// a thread of its own, which becomes the main thread), with its data in a folder of its own and
    /// the Bluetooth devices the setting names: two Geodes answered by the receiver stand-in (one
    /// paired, one not), a paired Geode that does not answer, and a device that is no Geode, and
    /// another app chosen as mock location app until the start has warned of it; and the user's
    /// side of the screen: what it shows, and the taps, run on the main thread.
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
            Environment.SetEnvironmentVariable(AppOpsManager.MockLocationAppSetting, "com.example.othermock");
            new Thread(Launcher.Run) { IsBackground = true }.Start();
            // The launcher thread makes itself the main thread: nothing may reach the main thread before it has.
            Assert.True(Poll.Until(() => App.CurrentActivity != null && OnMain(() => Screen) is HomeFragment, 20000), "The app did not start");
            StartTitle = OnMain(() => Activity.FindViewById<TextView>(Resource.Id.toolbarTitle).Text);

            // As a user answers the start's warning: OK opens the developer settings, where this app is chosen;
            // then mock location is turned on in the app settings.
            var warning = WaitForDialog("Mock locations");
            StartWarning = OnMain(() => warning.Message);
            OnMain(() => warning.GetButton((int)DialogButtonType.Positive).PerformClick());
            Environment.SetEnvironmentVariable(AppOpsManager.MockLocationAppSetting, null);
            ChooseFromHome("App settings");
            var settings = WaitForScreen<AppSettingsFragment>();
            OnMain(() => settings.View.FindViewById<CheckBox>(Resource.Id.mockLocationCheckbox).PerformClick());
            GoHome();
        }

        /// <summary>
        /// Gets the receiver stand-in that answers for the Geodes.
        /// </summary>
        public GeodeReceiver Receiver { get; }

        /// <summary>
        /// Gets the toolbar's title as the start showed it, before any test chose a device.
        /// </summary>
        public string StartTitle { get; }

        /// <summary>
        /// Gets the message of the warning the start showed, with another app chosen as mock location app.
        /// </summary>
        public string StartWarning { get; }

        /// <summary>
        /// Gets the app's settings.
        /// </summary>
        public static AppSettings Settings => App.IoC.Get<AppSettings>();

        /// <summary>
        /// Gets the settings the next start reads from the app's storage.
        /// </summary>
        public static AppSettings Stored =>
            new StorageManager(new DroidLocations(), App.IoC.Get<ILogger>()).Local.GetAppSettings();

        /// <summary>
        /// Finds the first view of the type in the view's tree.
        /// </summary>
        public static T Find<T>(View view) where T : View =>
            view as T ?? (view is ViewGroup group
                ? Enumerable.Range(0, group.ChildCount).Select(i => Find<T>(group.GetChildAt(i))).FirstOrDefault(v => v != null)
                : null);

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
        /// Waits until an alert dialog with the title is on screen, and gives the newest.
        /// </summary>
        public AlertDialog WaitForDialog(string title, int timeoutMilliseconds = 5000)
        {
            AlertDialog dialog = null;
            Assert.True(Poll.Until(() => (dialog = OnMain(() => Dialog.Shown.OfType<AlertDialog>().LastOrDefault(d => d.Title == title))) != null,
                timeoutMilliseconds), $"'{title}' was not shown");
            return dialog;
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

        /// <summary>
        /// Gets the app's hub, which holds the configured device.
        /// </summary>
        public MainViewModel Main => App.IoC.Get<MainViewModel>();

        /// <summary>
        /// Gets the app's receiver host, whose Current is the receiver detected on the connection.
        /// </summary>
        public IGnssReceiverHost ReceiverHost => App.IoC.Get<IGnssReceiverHost>();

        /// <summary>
        /// Makes sure the PairedGeode is configured and connected, as a user does: chosen on the
        /// device setup screen unless it is the configured device, connected with the toolbar's
        /// connect button; then goes home. Returns at once when it already is.
        /// </summary>
        public void ConnectGeode()
        {
            if (OnMain(() => Main.ConfiguredDeviceInfo?.DeviceName == PairedGeode && Main.ConfiguredDeviceInfo.IsConnected) &&
                ReceiverHost.Current?.IsEnabled == true)
            {
                return;
            }

            var shown = OnMain(() => Dialog.Shown.ToList());
            GoHome();
            if (OnMain(() => Main.ConfiguredDeviceInfo?.DeviceName) != PairedGeode)
            {
                ChooseDevice(PairedGeode);
            }

            if (!OnMain(() => Main.ConfiguredDeviceInfo.IsConnected))
            {
                TapConnectButton();
            }

            Assert.True(Poll.Until(() => OnMain(() => Main.ConfiguredDeviceInfo.IsConnected) && ReceiverHost.Current?.IsEnabled == true, 30000),
                $"{PairedGeode} did not connect");
            // As a user waits for the connection's progress to close.
            Assert.True(Poll.Until(() => OnMain(() => !Dialog.Shown.Except(shown).Any()), 15000), "The connection's progress did not close");
            GoHome();
        }

        /// <summary>
        /// Disconnects the paired Geode with the toolbar's button, and waits until the app's
        /// progress dialog has closed.
        /// </summary>
        public void DisconnectGeode()
        {
            ConnectGeode();
            var shown = OnMain(() => Dialog.Shown.ToList());
            TapConnectButton();
            Assert.True(Poll.Until(() => OnMain(() => !Main.ConfiguredDeviceInfo.IsConnected && !Dialog.Shown.Except(shown).Any()), 10000),
                "The Geode did not disconnect");
        }

        /// <summary>
        /// Opens the device setup screen and chooses the device with the name (see
        /// <see cref="OpenDeviceSetup"/> and <see cref="PickDevice"/>).
        /// </summary>
        public void ChooseDevice(string name) => PickDevice(OpenDeviceSetup(), name);

        /// <summary>
        /// Disconnects the configured device when it is connected, then opens the device setup
        /// screen: the toolbar's connect button opens it while no device is configured; once one
        /// is, the home menu's device setup entry.
        /// </summary>
        public DeviceConnectionFragment OpenDeviceSetup()
        {
            if (OnMain(() => Main.ConfiguredDeviceInfo?.IsConnected == true))
            {
                TapConnectButton();
                Assert.True(Poll.Until(() => OnMain(() => !Main.ConfiguredDeviceInfo.IsConnected), 10000), "The device did not disconnect");
            }

            if (OnMain(() => Main.ConfiguredDeviceInfo) == null)
            {
                TapConnectButton();
            }
            else
            {
                GoHome();
                ChooseFromHome("Device setup");
            }

            return WaitForScreen<DeviceConnectionFragment>();
        }

        /// <summary>
        /// Taps the setup screen's row of the device with the name (confirming a paired device
        /// that the scan had not yet seen when listed), then waits until the screen has closed on
        /// it as the configured device.
        /// </summary>
        public void PickDevice(DeviceConnectionFragment setup, string name)
        {
            DeviceListAdapter.DeviceViewHolder row = null;
            Assert.True(Poll.Until(() => (row = OnMain(() => DeviceRows(setup).FirstOrDefault(r => r.IdView.Text == name))) != null, 10000),
                $"{name} was not listed");
            OnMain(() => row.View.PerformClick());

            AlertDialog notActive = null;
            Assert.True(Poll.Until(() => OnMain(() =>
                (notActive = Dialog.Shown.OfType<AlertDialog>().FirstOrDefault(d => d.Title == CoreResources.DeviceNotActiveQuestion)) != null ||
                Screen is HomeFragment), 10000), $"Choosing {name} did nothing");
            if (notActive != null)
            {
                OnMain(() => notActive.GetButton((int)DialogButtonType.Positive).PerformClick());
            }

            Assert.True(Poll.Until(() => OnMain(() => Screen is HomeFragment && Main.ConfiguredDeviceInfo?.DeviceName == name), 10000),
                $"{name} was not set up");
        }

        /// <summary>
        /// Gets the rows the device setup screen shows.
        /// </summary>
        public DeviceListAdapter.DeviceViewHolder[] DeviceRows(DeviceConnectionFragment setup)
        {
            var list = (RecyclerView)setup.View;
            return Enumerable.Range(0, list.ChildCount)
                .Select(i => (DeviceListAdapter.DeviceViewHolder)list.FindViewHolderForAdapterPosition(i))
                .ToArray();
        }

        /// <summary>
        /// The titles of the cards the screen lists, in order: settings cards and group cards.
        /// </summary>
        public string[] Titles(ConfigurationFragment screen) => OnMain(() =>
        {
            var wrapper = screen.View.FindViewById<LinearLayout>(Resource.Id.LinearLayoutScrollView);
            return Enumerable.Range(0, wrapper.ChildCount).Select(wrapper.GetChildAt)
                .Select(card => (card.FindViewById<TextView>(Resource.Id.displayName) ??
                                 card.FindViewById<TextView>(Resource.Id.TextViewSettingGroup)).Text)
                .ToArray();
        });

        /// <summary>
        /// The settings card with the title (a changed card's title ends with a star).
        /// </summary>
        public ConfigurationContainerView Card(ConfigurationFragment screen, string title) => OnMain(() =>
        {
            var wrapper = screen.View.FindViewById<LinearLayout>(Resource.Id.LinearLayoutScrollView);
            return Enumerable.Range(0, wrapper.ChildCount).Select(wrapper.GetChildAt).OfType<ConfigurationContainerView>()
                .Single(card => card.FindViewById<TextView>(Resource.Id.displayName).Text.TrimEnd('*') == title);
        });

        /// <summary>
        /// Whether the profiles are enabled, as they are once the settings have been read.
        /// </summary>
        public bool ProfilesEnabled(ConfigurationFragment screen) =>
            OnMain(() => screen.View.FindViewById<Spinner>(Resource.Id.profile_spinner).Enabled);

        public FloatingActionButton SaveButton(ConfigurationFragment screen) =>
            OnMain(() => screen.View.FindViewById<FloatingActionButton>(Resource.Id.FabSave));

        /// <summary>
        /// Taps the group's card and waits for the group's own page, once its settings are read. While the screen
        /// still reads the receiver the group ignores the tap, so the user taps again; a tap taken has replaced the
        /// screen the view host shows, though its page may not be on screen yet.
        /// </summary>
        public ConfigurationFragment OpenGroup(ConfigurationFragment screen, string group, string firstCard)
        {
            var navigation = App.IoC.Get<IViewNavigation>();
            var shown = OnMain(() => navigation.CurrentScreen);
            ConfigurationFragment page = null;
            Assert.True(Poll.Until(() =>
            {
                if (OnMain(() => Screen == screen && navigation.CurrentScreen == shown))
                {
                    OnMain(() =>
                    {
                        var wrapper = screen.View.FindViewById<LinearLayout>(Resource.Id.LinearLayoutScrollView);
                        Enumerable.Range(0, wrapper.ChildCount).Select(wrapper.GetChildAt)
                            .Single(card => card.FindViewById<TextView>(Resource.Id.TextViewSettingGroup)?.Text == group).PerformClick();
                    });
                }

                return Poll.Until(() => (page = OnMain(() => Screen as ConfigurationFragment)) != screen, 300);
            }, 10000), $"The {group} page was not shown");
            Assert.True(Poll.Until(() => ProfilesEnabled(page) && Titles(page).FirstOrDefault() == firstCard, 10000),
                $"The {group} page did not show its settings");
            return page;
        }

        /// <summary>
        /// The views the card holds for its parameters.
        /// </summary>
        public View[] Parameters(ConfigurationContainerView card) => OnMain(() =>
        {
            var content = card.FindViewById<LinearLayout>(Resource.Id.configContainerContent);
            return Enumerable.Range(0, content.ChildCount).Select(content.GetChildAt).ToArray();
        });

        /// <summary>
        /// Taps the toolbar's connect button.
        /// </summary>
        public void TapConnectButton()
        {
            OnMain(() => Activity.FindViewById<ImageButton>(Resource.Id.connectedButton).PerformClick());
        }
    }

    [CollectionDefinition(Name)]
    public class DroidAppCollection : ICollectionFixture<DroidApp>
    {
        public const string Name = "The app";
    }
}
