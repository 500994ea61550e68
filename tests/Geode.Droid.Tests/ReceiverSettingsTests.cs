/*
 * Drives the receiver settings screen and its group pages through the views the app builds for
 * each setting, using fixture helpers such as Card, Titles, OpenGroup, Parameters and SaveButton.
 * OpenReceiverSettings connects and waits until the receiver's values appear. Tests then change a
 * value, save, undo, switch the port or go back, and check the command strings sent since a
 * counted point. The last test disconnects on purpose and reconnects in finally, so later tests
 * still find a receiver.
 */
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

        private CheckBoxConfigurationView[] CheckBoxes(ConfigurationContainerView card) => _app.OnMain(() =>
        {
            // The checkboxes are the children of the first child of the card's content layout;
            // Cast throws if any other view is there.
            var grid = card.FindViewById<LinearLayout>(Resource.Id.configContainerContent).GetChildAt(0) as ViewGroup;
            return Enumerable.Range(0, grid.ChildCount).Select(grid.GetChildAt).Cast<CheckBoxConfigurationView>().ToArray();
        });

        private string[] Checked(ConfigurationContainerView card) =>
            _app.OnMain(() => CheckBoxes(card).Where(c => c.Checked).Select(c => c.Text).ToArray());

        /// <summary>
        /// Connects the Geode and opens its settings from the home menu, once they are read from the receiver.
        /// </summary>
        private ConfigurationFragment OpenReceiverSettings()
        {
            _app.ConnectGeode();
            _app.ChooseFromHome("Receiver settings");
            var screen = _app.WaitForScreen<ConfigurationFragment>();
            // All three conditions must hold: profiles enabled, the NMEA Sentences card listed,
            // and at least one sentence checked. That way the wait ends on the receiver's values
            // and not on an empty card.
            Assert.True(Poll.Until(() => _app.ProfilesEnabled(screen) && _app.Titles(screen).Contains("NMEA Sentences") &&
                                         Checked(_app.Card(screen, "NMEA Sentences")).Length > 0, 10000),
                "The receiver's settings were not shown");
            return screen;
        }


        /// <summary>
        /// Single throws when no checkbox, or more than one, has the label.
        /// </summary>
        private CheckBoxConfigurationView CheckBox(ConfigurationContainerView card, string label) =>
            _app.OnMain(() => CheckBoxes(card).Single(c => c.Text == label));

        /// <summary>
        /// The text the pick list shows for its selected item.
        /// </summary>
        private string Selected(PickListConfigurationView pickList) => _app.OnMain(() =>
            ((TextView)pickList.Adapter.GetView(pickList.SelectedItemPosition, null, pickList)).Text);

        private void Back(ConfigurationFragment root)
        {
            // Back from a group page is expected to return to the root, which is recognised by its
            // Advanced card.
            _app.OnMain(() => _app.Activity.OnBackPressed());
            Assert.True(Poll.Until(() => _app.OnMain(() => _app.Screen) == root && _app.Titles(root).Contains("Advanced")));
        }

        private string PortButtonText(ConfigurationFragment screen) =>
            _app.OnMain(() => screen.View.FindViewById<Button>(Resource.Id.config_fragment_port_config).Text);

        [Fact]
        public void ReceiverSettings_ShowTheGroupsAsCards_WithTheReceiversValues()
        {
            var screen = OpenReceiverSettings();

            // The order counts: the cards must appear in exactly this sequence.
            Assert.Equal(new[] { "NMEA Talker ID", "NMEA Sentences", "Update Rate", "Advanced", "Manage Subscriptions", "NTRIP" },
                _app.Titles(screen));
            var sentences = _app.Card(screen, "NMEA Sentences");
            // Only GGA and RMC start checked, while GSA is listed but unchecked.
            Assert.Equal(new[] { "GGA", "RMC" }, Checked(sentences));
            Assert.Contains("GSA", _app.OnMain(() => CheckBoxes(sentences).Select(c => c.Text).ToArray()));

            var description = _app.OnMain(() => sentences.FindViewById<TableLayout>(Resource.Id.descriptionTable));
            // Tapping more must make the description table visible with the group's default text.
            _app.OnMain(() => sentences.FindViewById<TextView>(Resource.Id.more).PerformClick());
            Assert.Equal(ViewStates.Visible, _app.OnMain(() => description.Visibility));
            Assert.Equal("NMEA sentences output by the receiver",
                _app.OnMain(() => description.FindViewById<TextView>(Resource.Id.defaultText).Text));
        }

        [Fact]
        public void ChangedValue_AndSave_SendTheReceiversCommand()
        {
            var advanced = _app.OpenGroup(OpenReceiverSettings(), "Advanced", "NMEA Precision");
            var mask = _app.Card(advanced, "Mask Angle");
            // The mask starts at 5, so one tap on plus must show 6 and send $JMASK,6.
            Assert.True(Poll.Until(() => _app.OnMain(() => mask.FindViewById<TextView>(Resource.Id.value).Text) == "5"));
            var sent = _app.Receiver.Commands.Count;

            _app.OnMain(() => mask.FindViewById<ImageButton>(Resource.Id.plus_button).PerformClick());
            // Save becomes enabled only after the change, which also proves the change was
            // registered.
            Assert.True(Poll.Until(() => _app.OnMain(() => _app.SaveButton(advanced).Enabled)), "Save was not enabled");
            Assert.Equal("6", _app.OnMain(() => mask.FindViewById<TextView>(Resource.Id.value).Text));
            _app.OnMain(() => _app.SaveButton(advanced).PerformClick());

            // $JSAVE is awaited as the end of the save, then the mask command must be among the
            // commands sent since the count.
            Assert.True(Poll.Until(() => _app.Receiver.Commands.Skip(sent).Contains("$JSAVE")), "The settings were not saved");
            Assert.Contains("$JMASK,6", _app.Receiver.Commands.Skip(sent));
            // Save turns disabled again once nothing is left unsaved.
            Assert.True(Poll.Until(() => !_app.OnMain(() => _app.SaveButton(advanced).Enabled)));
        }

        [Fact]
        public void Undo_RestoresTheValue()
        {
            var screen = OpenReceiverSettings();
            var sentences = _app.Card(screen, "NMEA Sentences");
            var undo = _app.OnMain(() => sentences.FindViewById<ImageButton>(Resource.Id.undoButton));
            // Undo stays hidden until something changes.
            Assert.Equal(ViewStates.Gone, _app.OnMain(() => undo.Visibility));

            _app.OnMain(() => CheckBox(sentences, "GSA").PerformClick());
            Assert.True(Poll.Until(() => _app.OnMain(() => undo.Visibility == ViewStates.Visible && _app.SaveButton(screen).Enabled)));
            _app.OnMain(() => undo.PerformClick());

            // Undo must uncheck GSA again and hide itself.
            Assert.True(Poll.Until(() => _app.OnMain(() => !CheckBox(sentences, "GSA").Checked && undo.Visibility == ViewStates.Gone)));
            // The title carries no change mark after the undo; the NTRIP check below shows the
            // same title with "*" while a change is pending.
            Assert.Equal("NMEA Sentences", _app.OnMain(() => sentences.FindViewById<TextView>(Resource.Id.displayName).Text));
            // With nothing changed, Save turns disabled again.
            Assert.True(Poll.Until(() => !_app.OnMain(() => _app.SaveButton(screen).Enabled)));
        }

        [Fact]
        public void GroupCard_OpensTheGroupsOwnPage_WithItsParameterViews()
        {
            var root = OpenReceiverSettings();

            var advanced = _app.OpenGroup(root, "Advanced", "NMEA Precision");
            Assert.Equal(new[] { "NMEA Precision", "Mask Angle", "Correction Source", "SBAS", "Receiver Mode", "Battery Status Sentence", "Receiver Reset" },
                _app.Titles(advanced));
            var mask = _app.Card(advanced, "Mask Angle");
            // Single proves the Mask Angle card holds exactly one parameter view, a numeric one.
            Assert.IsType<NumericConfigurationView>(_app.Parameters(mask).Single());
            Assert.Equal(new[] { "5", "degrees" }, _app.OnMain(() => new[] { mask.FindViewById<TextView>(Resource.Id.value).Text, mask.FindViewById<TextView>(Resource.Id.units).Text }));
            Assert.Equal("SBAS", Selected((PickListConfigurationView)_app.Parameters(_app.Card(advanced, "Correction Source")).Single()));
            Assert.Equal("Reset Receiver", _app.OnMain(() => ((ButtonConfigurationView)_app.Parameters(_app.Card(advanced, "Receiver Reset")).Single()).Text));
            // Each group is left with Back before the next is opened from the root.
            Back(root);

            var subscriptions = _app.OpenGroup(root, "Manage Subscriptions", "Activations and Subscriptions");
            // Each display text view has a label and a value child, joined as "label: value" to
            // match the expected ESN line.
            var shown = _app.OnMain(() => _app.Parameters(_app.Card(subscriptions, "Activations and Subscriptions")).Cast<DisplayTextConfigurationView>()
                .Select(v => ((TextView)v.GetChildAt(0)).Text + ": " + ((TextView)v.GetChildAt(1)).Text).ToArray());
            Assert.Contains("ESN: 1234567", shown);
            Back(root);

            var ntrip = _app.OpenGroup(root, "NTRIP", "NTRIP Configuration");
            var configuration = _app.Card(ntrip, "NTRIP Configuration");
            // The first parameter of the NTRIP configuration card is the caster address entry.
            var caster = (StringConfigurationView)_app.Parameters(configuration).First();
            Assert.Equal("Caster Address", _app.OnMain(() => caster.Hint));
            _app.OnMain(() => caster.InnerEntry.Text = "127.0.0.1");
            // Typing into the entry marks the card's title with "*" as changed.
            Assert.True(Poll.Until(() => _app.OnMain(() => configuration.FindViewById<TextView>(Resource.Id.displayName).Text) == "NTRIP Configuration*"));
            _app.OnMain(() => configuration.FindViewById<ImageButton>(Resource.Id.undoButton).PerformClick());
            // Undo must empty the entry again.
            Assert.True(Poll.Until(() => _app.OnMain(() => caster.InnerEntry.Text) == string.Empty));
            // Index 1 picks the second parameter view of the Mount Points card, which must be a
            // combo box.
            Assert.Equal("Mount Point", _app.OnMain(() => ((ComboBoxConfigurationView)_app.Parameters(_app.Card(ntrip, "Mount Points"))[1]).Hint));
            Assert.Equal("Start NTRIP", _app.OnMain(() => ((ToggleButtonConfigurationView)_app.Parameters(_app.Card(ntrip, "NTRIP Connection")).Single()).Text));
            Back(root);
        }

        [Fact]
        public void PortDialog_ChoosesThePortTheSettingsGoTo()
        {
            var screen = OpenReceiverSettings();
            // The button must start on Bluetooth, the active port.
            Assert.Equal("Configuring Port: Bluetooth", PortButtonText(screen));

            _app.OnMain(() => screen.View.FindViewById<Button>(Resource.Id.config_fragment_port_config).PerformClick());
            var dialog = _app.WaitForDialog("Select Port to Configure");
            var ports = _app.OnMain(() => Find<Spinner>(dialog.Window.DecorView));
            Assert.Equal(new[] { "(Active) Bluetooth", "Serial", "USB" }, _app.OnMain(() =>
                Enumerable.Range(0, ports.Adapter.Count).Select(i => ((TextView)ports.Adapter.GetView(i, null, ports)).Text).ToArray()));
            // The list puts the active port first and selects it, so index 1 chooses Serial.
            Assert.Equal(0, _app.OnMain(() => ports.SelectedItemPosition));
            _app.OnMain(() => ports.SetSelection(1));
            _app.OnMain(() => dialog.GetButton((int)DialogButtonType.Positive).PerformClick());

            // After the port changes, the wait also needs the profiles enabled again before a
            // setting is touched.
            Assert.True(Poll.Until(() => PortButtonText(screen) == "Configuring Port: Serial" && _app.ProfilesEnabled(screen), 10000));
            var sent = _app.Receiver.Commands.Count;
            _app.OnMain(() => CheckBox(_app.Card(screen, "NMEA Sentences"), "GSA").PerformClick());
            Assert.True(Poll.Until(() => _app.OnMain(() => _app.SaveButton(screen).Enabled)), "Save was not enabled");
            _app.OnMain(() => _app.SaveButton(screen).PerformClick());
            Assert.True(Poll.Until(() => _app.Receiver.Commands.Skip(sent).Contains("$JSAVE")), "The settings were not saved");
            // With Serial chosen, the GSA command must carry PORTB.
            Assert.Contains("$JASC,GPGSA,1,PORTB", _app.Receiver.Commands.Skip(sent));
        }

        [Fact]
        public void Back_WithAnUnsavedChange_AsksToSave_AndNoLeavesWithoutSending()
        {
            var screen = OpenReceiverSettings();
            _app.OnMain(() => CheckBox(_app.Card(screen, "NMEA Sentences"), "GSA").PerformClick());
            Assert.True(Poll.Until(() => _app.OnMain(() => _app.SaveButton(screen).Enabled)), "Save was not enabled");
            // The count is taken after the change, so only commands sent while leaving are
            // checked.
            var sent = _app.Receiver.Commands.Count;

            _app.OnMain(() => _app.Activity.OnBackPressed());
            var prompt = _app.WaitForDialog("Unsaved Changes");
            // The prompt appears while the settings screen stays current.
            Assert.Same(screen, _app.OnMain(() => _app.Screen));
            // Back again while the prompt shows leaves the settings under it.
            _app.OnMain(() => _app.Activity.OnBackPressed());
            Assert.Same(screen, _app.OnMain(() => _app.Screen));
            // The negative button, No, must leave to home without saving.
            _app.OnMain(() => prompt.GetButton((int)DialogButtonType.Negative).PerformClick());

            _app.WaitForScreen<HomeFragment>();
            // Leaving with No must send neither a $JASC command nor $JSAVE.
            Assert.DoesNotContain(_app.Receiver.Commands.Skip(sent), c => c.StartsWith("$JASC") || c == "$JSAVE");
        }

        [Fact]
        public void BackFromAGroupPage_AfterYes_SavesAndShowsTheSettingsOnce_WithTheReceiversValues()
        {
            var root = OpenReceiverSettings();
            var advanced = _app.OpenGroup(root, "Advanced", "NMEA Precision");
            var mask = _app.Card(advanced, "Mask Angle");
            Assert.True(Poll.Until(() => _app.OnMain(() => mask.FindViewById<TextView>(Resource.Id.value).Text) == "5"));
            _app.OnMain(() => mask.FindViewById<ImageButton>(Resource.Id.plus_button).PerformClick());
            Assert.True(Poll.Until(() => _app.OnMain(() => _app.SaveButton(advanced).Enabled)), "Save was not enabled");
            // Commands and toasts are counted before going back, so only what the Yes path causes
            // is checked.
            var sent = _app.Receiver.Commands.Count;
            var toasts = Toast.Shown.Count;

            _app.OnMain(() => _app.Activity.OnBackPressed());
            var prompt = _app.WaitForDialog("Unsaved Changes");
            // The positive button, Yes, saves and then leaves the group page.
            _app.OnMain(() => prompt.GetButton((int)DialogButtonType.Positive).PerformClick());

            Assert.True(Poll.Until(() => _app.Receiver.Commands.Skip(sent).Contains("$JSAVE")), "The settings were not saved");
            Assert.Contains("$JMASK,6", _app.Receiver.Commands.Skip(sent));
            // The root must come back with profiles enabled and the receiver's checked sentences,
            // GGA and RMC.
            Assert.True(Poll.Until(() => _app.OnMain(() => _app.Screen) == root && _app.ProfilesEnabled(root) &&
                                         Checked(_app.Card(root, "NMEA Sentences")).SequenceEqual(new[] { "GGA", "RMC" }), 10000),
                "The settings were not shown with the receiver's values");
            // Each card title appears exactly once, so the root's cards were not added twice.
            Assert.Equal(new[] { "NMEA Talker ID", "NMEA Sentences", "Update Rate", "Advanced", "Manage Subscriptions", "NTRIP" },
                _app.Titles(root));
            // Exactly one back stack entry must remain, so the settings were not pushed again.
            Assert.Equal(1, _app.OnMain(() => _app.Activity.SupportFragmentManager.BackStackEntryCount));
            // No toast may appear along the Yes path.
            Assert.Empty(Toast.Shown.Skip(toasts));
        }

        [Fact]
        public void ReceiverSettings_WithNoReceiver_WarnAndClose()
        {
            // The test needs no receiver, so it disconnects only when connected and waits until
            // both the device info and the receiver host report it gone.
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
                // Closing the warning must leave an empty back stack, so the settings screen was
                // not kept open.
                Assert.Equal(0, _app.OnMain(() => _app.Activity.SupportFragmentManager.BackStackEntryCount));
            }
            finally
            {
                // Reconnecting in finally restores the connected receiver that the other tests
                // expect.
                _app.ConnectGeode();
            }
        }
    }
}
