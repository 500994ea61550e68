using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using GARRINIX.Tests.Helpers;
using Geode.Droid.Fragments;
using Geode.Droid.Tests.Helpers;
using static Geode.Droid.Tests.Helpers.DroidApp;
using Geode.Droid.Views.Configuration;
using Google.Android.Material.FloatingActionButton;
using Xunit;

namespace Geode.Droid.Tests
{
    /// <summary>
    /// Receiver settings: the receiver's settings groups as cards, saving a changed value to the receiver, undo, a
    /// group's own page and the port the settings go to.
    /// </summary>
    [Collection(DroidAppCollection.Name)]
    public class ReceiverSettingsTests
    {
        private readonly DroidApp _app;

        public ReceiverSettingsTests(DroidApp app)
        {
            _app = app;
            _app.GoHome();
        }

        /// <summary>
        /// The titles of the cards the screen lists, in order: settings cards and group cards.
        /// </summary>
        private string[] Titles(ConfigurationFragment screen) => _app.OnMain(() =>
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
        private ConfigurationContainerView Card(ConfigurationFragment screen, string title) => _app.OnMain(() =>
        {
            var wrapper = screen.View.FindViewById<LinearLayout>(Resource.Id.LinearLayoutScrollView);
            return Enumerable.Range(0, wrapper.ChildCount).Select(wrapper.GetChildAt).OfType<ConfigurationContainerView>()
                .Single(card => card.FindViewById<TextView>(Resource.Id.displayName).Text.TrimEnd('*') == title);
        });

        private CheckBoxConfigurationView[] CheckBoxes(ConfigurationContainerView card) => _app.OnMain(() =>
        {
            var grid = card.FindViewById<LinearLayout>(Resource.Id.configContainerContent).GetChildAt(0) as ViewGroup;
            return Enumerable.Range(0, grid.ChildCount).Select(grid.GetChildAt).Cast<CheckBoxConfigurationView>().ToArray();
        });

        private string[] Checked(ConfigurationContainerView card) =>
            _app.OnMain(() => CheckBoxes(card).Where(c => c.Checked).Select(c => c.Text).ToArray());

        /// <summary>
        /// Whether the profiles are enabled, as they are once the settings have been read.
        /// </summary>
        private bool ProfilesEnabled(ConfigurationFragment screen) =>
            _app.OnMain(() => screen.View.FindViewById<Spinner>(Resource.Id.profile_spinner).Enabled);

        /// <summary>
        /// Connects the Geode and opens its settings from the home menu, once they are read from the receiver.
        /// </summary>
        private ConfigurationFragment OpenReceiverSettings()
        {
            _app.ConnectGeode();
            _app.ChooseFromHome("Receiver settings");
            var screen = _app.WaitForScreen<ConfigurationFragment>();
            Assert.True(Poll.Until(() => ProfilesEnabled(screen) && Titles(screen).Contains("NMEA Sentences") &&
                                         Checked(Card(screen, "NMEA Sentences")).Length > 0, 10000),
                "The receiver's settings were not shown");
            return screen;
        }


        private CheckBoxConfigurationView CheckBox(ConfigurationContainerView card, string label) =>
            _app.OnMain(() => CheckBoxes(card).Single(c => c.Text == label));

        private FloatingActionButton SaveButton(ConfigurationFragment screen) =>
            _app.OnMain(() => screen.View.FindViewById<FloatingActionButton>(Resource.Id.FabSave));

        /// <summary>
        /// Taps the group's card and waits for the group's own page, once its settings are read. While the screen
        /// still reads the receiver the group ignores the tap, so the user taps again.
        /// </summary>
        private ConfigurationFragment OpenGroup(ConfigurationFragment screen, string group, string firstCard)
        {
            ConfigurationFragment page = null;
            Assert.True(Poll.Until(() =>
            {
                if (_app.OnMain(() => _app.Screen) == screen)
                {
                    _app.OnMain(() =>
                    {
                        var wrapper = screen.View.FindViewById<LinearLayout>(Resource.Id.LinearLayoutScrollView);
                        Enumerable.Range(0, wrapper.ChildCount).Select(wrapper.GetChildAt)
                            .Single(card => card.FindViewById<TextView>(Resource.Id.TextViewSettingGroup)?.Text == group).PerformClick();
                    });
                }

                return Poll.Until(() => (page = _app.OnMain(() => _app.Screen as ConfigurationFragment)) != screen, 300);
            }, 10000), $"The {group} page was not shown");
            Assert.True(Poll.Until(() => ProfilesEnabled(page) && Titles(page).FirstOrDefault() == firstCard, 10000),
                $"The {group} page did not show its settings");
            return page;
        }

        /// <summary>
        /// The views the card holds for its parameters.
        /// </summary>
        private View[] Parameters(ConfigurationContainerView card) => _app.OnMain(() =>
        {
            var content = card.FindViewById<LinearLayout>(Resource.Id.configContainerContent);
            return Enumerable.Range(0, content.ChildCount).Select(content.GetChildAt).ToArray();
        });

        /// <summary>
        /// The text the pick list shows for its selected item.
        /// </summary>
        private string Selected(PickListConfigurationView pickList) => _app.OnMain(() =>
            ((TextView)pickList.Adapter.GetView(pickList.SelectedItemPosition, null, pickList)).Text);

        private void Back(ConfigurationFragment root)
        {
            _app.OnMain(() => _app.Activity.OnBackPressed());
            Assert.True(Poll.Until(() => _app.OnMain(() => _app.Screen) == root && Titles(root).Contains("Advanced")));
        }

        private string PortButtonText(ConfigurationFragment screen) =>
            _app.OnMain(() => screen.View.FindViewById<Button>(Resource.Id.config_fragment_port_config).Text);

        [Fact]
        public void ReceiverSettings_ShowTheGroupsAsCards_WithTheReceiversValues()
        {
            var screen = OpenReceiverSettings();

            Assert.Equal(new[] { "NMEA Talker ID", "NMEA Sentences", "Update Rate", "Advanced", "Manage Subscriptions", "NTRIP" },
                Titles(screen));
            var sentences = Card(screen, "NMEA Sentences");
            Assert.Equal(new[] { "GGA", "RMC" }, Checked(sentences));
            Assert.Contains("GSA", _app.OnMain(() => CheckBoxes(sentences).Select(c => c.Text).ToArray()));

            var description = _app.OnMain(() => sentences.FindViewById<TableLayout>(Resource.Id.descriptionTable));
            _app.OnMain(() => sentences.FindViewById<TextView>(Resource.Id.more).PerformClick());
            Assert.Equal(ViewStates.Visible, _app.OnMain(() => description.Visibility));
            Assert.Equal("NMEA sentences output by the receiver",
                _app.OnMain(() => description.FindViewById<TextView>(Resource.Id.defaultText).Text));
        }

        [Fact]
        public void ChangedValue_AndSave_SendTheReceiversCommand()
        {
            var advanced = OpenGroup(OpenReceiverSettings(), "Advanced", "NMEA Precision");
            var mask = Card(advanced, "Mask Angle");
            Assert.True(Poll.Until(() => _app.OnMain(() => mask.FindViewById<TextView>(Resource.Id.value).Text) == "5"));
            var sent = _app.Receiver.Commands.Count;

            _app.OnMain(() => mask.FindViewById<ImageButton>(Resource.Id.plus_button).PerformClick());
            Assert.True(Poll.Until(() => _app.OnMain(() => SaveButton(advanced).Enabled)), "Save was not enabled");
            Assert.Equal("6", _app.OnMain(() => mask.FindViewById<TextView>(Resource.Id.value).Text));
            _app.OnMain(() => SaveButton(advanced).PerformClick());

            Assert.True(Poll.Until(() => _app.Receiver.Commands.Skip(sent).Contains("$JSAVE")), "The settings were not saved");
            Assert.Contains("$JMASK,6", _app.Receiver.Commands.Skip(sent));
            Assert.True(Poll.Until(() => !_app.OnMain(() => SaveButton(advanced).Enabled)));
        }

        [Fact]
        public void Undo_RestoresTheValue()
        {
            var screen = OpenReceiverSettings();
            var sentences = Card(screen, "NMEA Sentences");
            var undo = _app.OnMain(() => sentences.FindViewById<ImageButton>(Resource.Id.undoButton));
            Assert.Equal(ViewStates.Gone, _app.OnMain(() => undo.Visibility));

            _app.OnMain(() => CheckBox(sentences, "GSA").PerformClick());
            Assert.True(Poll.Until(() => _app.OnMain(() => undo.Visibility == ViewStates.Visible && SaveButton(screen).Enabled)));
            _app.OnMain(() => undo.PerformClick());

            Assert.True(Poll.Until(() => _app.OnMain(() => !CheckBox(sentences, "GSA").Checked && undo.Visibility == ViewStates.Gone)));
            Assert.Equal("NMEA Sentences", _app.OnMain(() => sentences.FindViewById<TextView>(Resource.Id.displayName).Text));
            Assert.True(Poll.Until(() => !_app.OnMain(() => SaveButton(screen).Enabled)));
        }

        [Fact]
        public void GroupCard_OpensTheGroupsOwnPage_WithItsParameterViews()
        {
            var root = OpenReceiverSettings();

            var advanced = OpenGroup(root, "Advanced", "NMEA Precision");
            Assert.Equal(new[] { "NMEA Precision", "Mask Angle", "Correction Source", "SBAS", "Receiver Mode", "Battery Status Sentence", "Receiver Reset" },
                Titles(advanced));
            var mask = Card(advanced, "Mask Angle");
            Assert.IsType<NumericConfigurationView>(Parameters(mask).Single());
            Assert.Equal(new[] { "5", "degrees" }, _app.OnMain(() => new[] { mask.FindViewById<TextView>(Resource.Id.value).Text, mask.FindViewById<TextView>(Resource.Id.units).Text }));
            Assert.Equal("SBAS", Selected((PickListConfigurationView)Parameters(Card(advanced, "Correction Source")).Single()));
            Assert.Equal("Reset Receiver", _app.OnMain(() => ((ButtonConfigurationView)Parameters(Card(advanced, "Receiver Reset")).Single()).Text));
            Back(root);

            var subscriptions = OpenGroup(root, "Manage Subscriptions", "Activations and Subscriptions");
            var shown = _app.OnMain(() => Parameters(Card(subscriptions, "Activations and Subscriptions")).Cast<DisplayTextConfigurationView>()
                .Select(v => ((TextView)v.GetChildAt(0)).Text + ": " + ((TextView)v.GetChildAt(1)).Text).ToArray());
            Assert.Contains("ESN: 1234567", shown);
            Back(root);

            var ntrip = OpenGroup(root, "NTRIP", "NTRIP Configuration");
            var configuration = Card(ntrip, "NTRIP Configuration");
            var caster = (StringConfigurationView)Parameters(configuration).First();
            Assert.Equal("Caster Address", _app.OnMain(() => caster.Hint));
            _app.OnMain(() => caster.InnerEntry.Text = "127.0.0.1");
            Assert.True(Poll.Until(() => _app.OnMain(() => configuration.FindViewById<TextView>(Resource.Id.displayName).Text) == "NTRIP Configuration*"));
            _app.OnMain(() => configuration.FindViewById<ImageButton>(Resource.Id.undoButton).PerformClick());
            Assert.True(Poll.Until(() => _app.OnMain(() => caster.InnerEntry.Text) == string.Empty));
            Assert.Equal("Mount Point", _app.OnMain(() => ((ComboBoxConfigurationView)Parameters(Card(ntrip, "Mount Points"))[1]).Hint));
            Assert.Equal("Start NTRIP", _app.OnMain(() => ((ToggleButtonConfigurationView)Parameters(Card(ntrip, "NTRIP Connection")).Single()).Text));
            Back(root);
        }

        [Fact]
        public void PortDialog_ChoosesThePortTheSettingsGoTo()
        {
            var screen = OpenReceiverSettings();
            Assert.Equal("Configuring Port: Bluetooth", PortButtonText(screen));

            _app.OnMain(() => screen.View.FindViewById<Button>(Resource.Id.config_fragment_port_config).PerformClick());
            var dialog = _app.WaitForDialog("Select Port to Configure");
            var ports = _app.OnMain(() => Find<Spinner>(dialog.Window.DecorView));
            Assert.Equal(new[] { "(Active) Bluetooth", "Serial", "USB" }, _app.OnMain(() =>
                Enumerable.Range(0, ports.Adapter.Count).Select(i => ((TextView)ports.Adapter.GetView(i, null, ports)).Text).ToArray()));
            Assert.Equal(0, _app.OnMain(() => ports.SelectedItemPosition));
            _app.OnMain(() => ports.SetSelection(1));
            _app.OnMain(() => dialog.GetButton((int)DialogButtonType.Positive).PerformClick());

            Assert.True(Poll.Until(() => PortButtonText(screen) == "Configuring Port: Serial" && ProfilesEnabled(screen), 10000));
            var sent = _app.Receiver.Commands.Count;
            _app.OnMain(() => CheckBox(Card(screen, "NMEA Sentences"), "GSA").PerformClick());
            Assert.True(Poll.Until(() => _app.OnMain(() => SaveButton(screen).Enabled)), "Save was not enabled");
            _app.OnMain(() => SaveButton(screen).PerformClick());
            Assert.True(Poll.Until(() => _app.Receiver.Commands.Skip(sent).Contains("$JSAVE")), "The settings were not saved");
            Assert.Contains("$JASC,GPGSA,1,PORTB", _app.Receiver.Commands.Skip(sent));
        }

        [Fact]
        public void Back_WithAnUnsavedChange_AsksToSave_AndNoLeavesWithoutSending()
        {
            var screen = OpenReceiverSettings();
            _app.OnMain(() => CheckBox(Card(screen, "NMEA Sentences"), "GSA").PerformClick());
            Assert.True(Poll.Until(() => _app.OnMain(() => SaveButton(screen).Enabled)), "Save was not enabled");
            var sent = _app.Receiver.Commands.Count;

            _app.OnMain(() => _app.Activity.OnBackPressed());
            var prompt = _app.WaitForDialog("Unsaved Changes");
            Assert.Same(screen, _app.OnMain(() => _app.Screen));
            _app.OnMain(() => prompt.GetButton((int)DialogButtonType.Negative).PerformClick());

            _app.WaitForScreen<HomeFragment>();
            Assert.DoesNotContain(_app.Receiver.Commands.Skip(sent), c => c.StartsWith("$JASC") || c == "$JSAVE");
        }

        [Fact]
        public void BackFromAGroupPage_AfterYes_SavesAndShowsTheSettingsOnce_WithTheReceiversValues()
        {
            var root = OpenReceiverSettings();
            var advanced = OpenGroup(root, "Advanced", "NMEA Precision");
            var mask = Card(advanced, "Mask Angle");
            Assert.True(Poll.Until(() => _app.OnMain(() => mask.FindViewById<TextView>(Resource.Id.value).Text) == "5"));
            _app.OnMain(() => mask.FindViewById<ImageButton>(Resource.Id.plus_button).PerformClick());
            Assert.True(Poll.Until(() => _app.OnMain(() => SaveButton(advanced).Enabled)), "Save was not enabled");
            var sent = _app.Receiver.Commands.Count;
            var toasts = Toast.Shown.Count;

            _app.OnMain(() => _app.Activity.OnBackPressed());
            var prompt = _app.WaitForDialog("Unsaved Changes");
            _app.OnMain(() => prompt.GetButton((int)DialogButtonType.Positive).PerformClick());

            Assert.True(Poll.Until(() => _app.Receiver.Commands.Skip(sent).Contains("$JSAVE")), "The settings were not saved");
            Assert.Contains("$JMASK,6", _app.Receiver.Commands.Skip(sent));
            Assert.True(Poll.Until(() => _app.OnMain(() => _app.Screen) == root && ProfilesEnabled(root) &&
                                         Checked(Card(root, "NMEA Sentences")).SequenceEqual(new[] { "GGA", "RMC" }), 10000),
                "The settings were not shown with the receiver's values");
            Assert.Equal(new[] { "NMEA Talker ID", "NMEA Sentences", "Update Rate", "Advanced", "Manage Subscriptions", "NTRIP" },
                Titles(root));
            Assert.Equal(1, _app.OnMain(() => _app.Activity.SupportFragmentManager.BackStackEntryCount));
            Assert.Empty(Toast.Shown.Skip(toasts));
        }

        [Fact]
        public void ReceiverSettings_WithNoReceiver_WarnAndClose()
        {
            if (_app.OnMain(() => _app.Main.ConfiguredDeviceInfo?.IsConnected == true))
            {
                _app.TapConnectButton();
                Assert.True(Poll.Until(() => _app.OnMain(() => !_app.Main.ConfiguredDeviceInfo.IsConnected) &&
                                             _app.ReceiverHost.Current?.IsEnabled != true, 10000));
            }

            try
            {
                _app.ChooseFromHome("Receiver settings");
                var warning = _app.WaitForDialog("Receiver Disconnected");
                _app.OnMain(() => warning.GetButton((int)DialogButtonType.Positive).PerformClick());
                _app.WaitForScreen<HomeFragment>();
                Assert.Equal(0, _app.OnMain(() => _app.Activity.SupportFragmentManager.BackStackEntryCount));
            }
            finally
            {
                _app.ConnectGeode();
            }
        }
    }
}
