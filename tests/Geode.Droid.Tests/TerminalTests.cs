/*
 * Tests the terminal screen against a connected receiver. Each test opens the screen from home and
 * drives its command box, quick-command list or custom-command form on the main thread. It then
 * polls the screen's output text and the receiver's recorded commands. A send is judged two ways:
 * the output shows ">> " plus the command followed later by the expected answer, and the
 * receiver's command log has grown. Counts are taken before each send because the receiver and the
 * shared app keep history across tests. With no connection, the test expects a failure toast and
 * an unchanged log.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Widget;
using GARRINIX.Tests.Helpers;
using Geode.Droid.Fragments;
using Geode.Droid.Tests.Helpers;
using Geode.Droid.Views;
using Xunit;
using CoreResources = Geode.Core.Properties.Resources;

namespace Geode.Droid.Tests
{
    /// <summary>
    /// The terminal: the connected Geode's sentences as they come, a typed command sent and its
    /// answer shown, a quick command sent and the last command's row following it, a custom command
    /// sent only when its form is confirmed; with no connection, nothing is sent.
    /// </summary>
    [Collection(DroidAppCollection.Name)]
    public class TerminalTests
    {
        private readonly DroidApp _app;

        public TerminalTests(DroidApp app)
        {
            _app = app;
            _app.GoHome();
            // Home first, then connect, so every test starts with a live link; the no-connection
            // test undoes the link itself.
            _app.ConnectGeode();
        }

        [Fact]
        public void Terminal_ShowsTheSentences_AndATypedCommandsAnswer()
        {
            var screen = OpenTerminal();
            // The first streamed sentence gets the longer wait, and the failure message is the
            // output as shown, to see what did arrive.
            Assert.True(Poll.Until(() => Output(screen).Contains("$GPGGA,"), 10000), Output(screen));

            // The receiver may already have recorded earlier $JT commands, so the count before
            // sending is kept and the test only asks that it rose.
            var sent = _app.Receiver.Commands.Count(c => c == "$JT");

            Send(screen, "$JT");

            Assert.True(Poll.Until(() => AnswerFollowsCommand(screen, "$JT", "$>JT,DF5r,RTK"), 10000), Output(screen));
            Assert.True(_app.Receiver.Commands.Count(c => c == "$JT") > sent);
            // The command box must be cleared once the command has been sent.
            Assert.Equal(string.Empty, _app.OnMain(() => screen.View.FindViewById<EditText>(Resource.Id.console_command).Text));
        }

        [Fact]
        public void ChosenQuickCommand_IsSent_AndTheLastCommandsRowFollows()
        {
            var screen = OpenTerminal();
            Send(screen, "$JT");
            // Sending $JT first makes it the last command's row, so that row later changing to
            // $JSHOW shows the quick command took its place.
            Assert.True(Poll.Until(() => LastCommandRow(screen) == "$JT"), LastCommandRow(screen));
            var sent = _app.Receiver.Commands.Count(c => c == "$JSHOW");

            Choose(screen, "JSHOW", "Show the current receiver configurations");

            Assert.True(Poll.Until(() => AnswerFollowsCommand(screen, "$JSHOW", "$>JSHOW,BAUD,115200"), 10000), Output(screen));
            Assert.True(_app.Receiver.Commands.Count(c => c == "$JSHOW") > sent);
            Assert.True(Poll.Until(() => LastCommandRow(screen) == "$JSHOW"), LastCommandRow(screen));
        }

        [Fact]
        public void CustomCommand_TypedInItsForm_IsSentOnOk_AndNotOnCancel()
        {
            var screen = OpenTerminal();

            // Cancelled first and confirmed second: by the time the $JT answer shows, a sent
            // $JNOTSENT would already be in the output and the log.
            SendCustom(screen, "$JNOTSENT", DialogButtonType.Negative);
            SendCustom(screen, "$JT", DialogButtonType.Positive);

            Assert.True(Poll.Until(() => AnswerFollowsCommand(screen, "$JT", "$>JT,DF5r,RTK"), 10000), Output(screen));
            Assert.DoesNotContain(">> $JNOTSENT", Output(screen));
            Assert.DoesNotContain("$JNOTSENT", _app.Receiver.Commands);
        }

        [Fact]
        public void Command_IsNotSent_WithNoConnection()
        {
            _app.DisconnectGeode();
            var screen = OpenTerminal();
            // Counts taken before the send, so that only toasts raised after it are searched and
            // the command log must keep its size.
            var toasts = Toast.Shown.Count;
            var sent = _app.Receiver.Commands.Count;

            Send(screen, "$JT");

            // The expected toast is two resource strings joined by a newline, the second formatted
            // with the command.
            var failed = CoreResources.FailedToSendCommand + Environment.NewLine + string.Format(CoreResources.NoEnabledSerialDevice, "$JT");
            Assert.True(Poll.Until(() => Toast.Shown.Skip(toasts).Contains(failed)), string.Join("|", Toast.Shown));
            Assert.DoesNotContain(">> $JT", Output(screen));
            Assert.Equal(sent, _app.Receiver.Commands.Count);
        }

        private ConsoleFragment OpenTerminal()
        {
            _app.ChooseFromHome("Terminal");
            return _app.WaitForScreen<ConsoleFragment>();
        }

        /// <summary>
        /// Types the command and presses send.
        /// </summary>
        private void Send(ConsoleFragment screen, string command)
        {
            _app.OnMain(() =>
            {
                screen.View.FindViewById<EditText>(Resource.Id.console_command).Text = command;
                screen.View.FindViewById<Button>(Resource.Id.console_send).PerformClick();
            });
        }

        /// <summary>
        /// Chooses the quick command with the title, after checking the description it shows.
        /// </summary>
        private void Choose(ConsoleFragment screen, string title, string description)
        {
            _app.OnMain(() =>
            {
                var list = screen.View.FindViewById<ListView>(Resource.Id.console_quick_commands);
                // Single fails the test if no laid-out row, or more than one, carries the title.
                var position = Enumerable.Range(0, list.ChildCount)
                    .Single(i => list.GetChildAt(i).FindViewById<TextView>(Resource.Id.menu_item_title_text).Text == title);
                Assert.Equal(description, list.GetChildAt(position).FindViewById<TextView>(Resource.Id.menu_item_description_text).Text);
                // Passes the row's view and its position, which also serves as the row id.
                list.PerformItemClick(list.GetChildAt(position), position, position);
            });
        }

        /// <summary>
        /// Chooses "Send custom", types the command in its form (whose OK is enabled only then), and
        /// closes the form with the button.
        /// </summary>
        private void SendCustom(ConsoleFragment screen, string command, DialogButtonType button)
        {
            // Snapshot of the dialogs already shown, so the form is found as the one new
            // AlertDialog.
            var shown = _app.OnMain(() => Dialog.Shown.ToList());
            Choose(screen, "Send custom", "Displays a prompt to allow entry of a custom ASCII/Binary command");
            AlertDialog form = null;
            Assert.True(Poll.Until(() => (form = _app.OnMain(() => Dialog.Shown.Except(shown).OfType<AlertDialog>().SingleOrDefault())) != null));
            var ok = _app.OnMain(() => form.GetButton((int)DialogButtonType.Positive));
            // OK starts disabled while the field is empty and must enable once text is typed.
            Assert.False(_app.OnMain(() => ok.Enabled));

            // The command field is the first child of the form's fields layout.
            _app.OnMain(() => ((EditText)form.FindViewById<LinearLayout>(Resource.Id.form_fields).GetChildAt(0)).Text = command);
            Assert.True(_app.OnMain(() => ok.Enabled));
            _app.OnMain(() => form.GetButton((int)button).PerformClick());
            // Waits until the form is gone from the shown dialogs, so the next step does not
            // overlap its closing.
            Assert.True(Poll.Until(() => _app.OnMain(() => !Dialog.Shown.Contains(form))));
        }

        /// <summary>
        /// Gets the title of the last command's quick command row, or null.
        /// </summary>
        private string LastCommandRow(ConsoleFragment screen) => _app.OnMain(() =>
        {
            var list = screen.View.FindViewById<ListView>(Resource.Id.console_quick_commands);
            // Keeps only rows whose description marks the last command; SingleOrDefault gives null
            // while no such row exists and throws if two do.
            return Enumerable.Range(0, list.ChildCount).Select(list.GetChildAt)
                .Where(row => row.FindViewById<TextView>(Resource.Id.menu_item_description_text).Text == "The last command sent")
                .Select(row => row.FindViewById<TextView>(Resource.Id.menu_item_title_text).Text)
                .SingleOrDefault();
        });

        /// <summary>
        /// Gets whether the terminal shows the command sent, then the answer.
        /// </summary>
        private bool AnswerFollowsCommand(ConsoleFragment screen, string command, string answer)
        {
            var output = Output(screen);
            // Finds the first echo of the command, then searches for the answer from that index
            // on, so an answer seen only before the echo gives -1 and false. Example: ">> $JT" at
            // 40 and "$>JT,DF5r,RTK" at 48 gives 48 > 40, which is true.
            var sent = output.IndexOf(">> " + command, StringComparison.Ordinal);
            return sent >= 0 && output.IndexOf(answer, sent, StringComparison.Ordinal) > sent;
        }

        /// <summary>
        /// Reads the output on the main thread on every call, so each poll sees the latest lines.
        /// </summary>
        private string Output(ConsoleFragment screen) =>
            _app.OnMain(() => screen.View.FindViewById<ConsoleTextView>(Resource.Id.console_output).Text);
    }
}
