/*
 * Tracks the reply to a "$JSAVE" request character by character, using a small state machine that
 * walks a fixed expected text. The first line, " Saving Configuration. Please Wait...", is matched
 * in the Acknowledgement state. The buffer is then cleared, and "$> Save Complete" is matched
 * through PreSave and Saving until its closing newline yields Complete. _currentChIndex is the one
 * cursor into that text that every state reads and advances. A timeout resets the machine unless
 * the save has reached Saving.
 */
using System;
using GARRINIX.Devices.Commands;

namespace GARRINIX.Devices.Hemisphere
{
    public class JSaveCommand : HemisphereAsciiCommand
    {
        private readonly char[] _expectedResponse;
        /// <summary>
        /// In the expected text the first line and its CR LF fill indexes 0 to 38, '$' is 39 and
        /// '&gt;' is 40. Index 41 is therefore the space before "Save", so a mismatch after the
        /// first line resumes matching at " Save" rather than at the prompt.
        /// </summary>
        private const int PreSaveStartIndex = 41;
        private int _currentChIndex;
        private JSaveState _saveState;

        private enum JSaveState
        {
            None,
            Acknowledgement,
            PreSave,
            Saving,
            Complete
        }

        public JSaveCommand()
            : base("JSAVE", "$JSAVE"+'\r'+'\n')
        {
            _expectedResponse = (" Saving Configuration. Please Wait..."+'\r'+'\n'+"$> Save Complete"+'\r'+'\n').ToCharArray();
            _currentChIndex = 0;
            Timeout = TimeSpan.FromSeconds(10);
            _saveState = JSaveState.None;

        }

        internal JSaveCommand(string commandId, string command)
            : base(commandId, command)
        {
            _expectedResponse = (" Saving Configuration. Please Wait..." + '\r' + '\n' + "$> Save Complete" + '\r' + '\n').ToCharArray();
            Timeout = TimeSpan.FromSeconds(10);
            _saveState = JSaveState.None;
        }

        protected override ParseResult ProcessChar(char ch, ReceiverReplyArgs args)
        {
            ParseResult result = ParseResult.Unhandled;

            switch (_saveState)
            {
                case JSaveState.None:

                    // The base parser looks first. The save reply is tracked only when the base
                    // rejects the text as not being the command id and the character is the
                    // leading space of the expected reply.
                    result = base.ProcessChar(ch, args);
                    if (result == ParseResult.FailedCommandId && ch == _expectedResponse[_currentChIndex])
                    {
                        _saveState = JSaveState.Acknowledgement;
                        ResponseData.Add(ch);
                        _currentChIndex++;
                        State = ParseState.Indeterminant;
                        result = ParseResult.Handled;
                        args.Logger.Debug("JSave state transition from None to Acknowledgement");
                    }
                    break;
                case JSaveState.Acknowledgement:
                    if (ch == _expectedResponse[_currentChIndex])
                    {
                        _currentChIndex++;
                        ResponseData.Add(ch);
                        State = ParseState.Indeterminant;
                        result = ParseResult.Handled;

                        // The first newline in the expected text ends the acknowledgement line.
                        // The buffer is cleared here, so the later " Save" and "Save Complete"
                        // checks see only the second line.
                        if (ch == '\n' && GetResponseString().Contains("Saving Configuration. Please Wait..."))
                        {
                            ResponseData.Clear();
                            _saveState = JSaveState.PreSave;
                            args.Logger.Debug("JSave state transition from Acknowledgement to PreSave");
                        }
                    }
                    else
                    {
                        // A mismatch inside the first line abandons tracking entirely, with the
                        // cursor back at 0, and hands the character back as unhandled remainder.
                        _currentChIndex = 0;
                        State = ParseState.None;
                        _saveState = JSaveState.None;
                        result = ParseResult.UnhandledWithRemainder;
                    }
                    break;

                case JSaveState.PreSave:
                    if (ch == _expectedResponse[_currentChIndex])
                    {
                        _currentChIndex++;
                        ResponseData.Add(ch);
                        result = ParseResult.Handled;

                        if (ch == 'e' && GetResponseString().Contains(" Save"))
                        {
                            _saveState = JSaveState.Saving;
                            args.Logger.Debug("JSave state transition from PreSave to Saving");
                        }
                    }
                    else
                    {
                        // The state stays PreSave and the cursor rewinds to index 41, so any other
                        // output between the lines is handed back while matching waits for " Save"
                        // again.
                        _currentChIndex = PreSaveStartIndex;
                        result = ParseResult.UnhandledWithRemainder;
                    }
                    break;
                case JSaveState.Saving:
                    if (ch == _expectedResponse[_currentChIndex])
                    {
                        _currentChIndex++;
                        ResponseData.Add(ch);
                        result = ParseResult.Handled;

                        if (ch == '\n' && GetResponseString().Contains("Save Complete"))
                        {
                            _saveState = JSaveState.Complete;
                            result = ParseResult.Complete;
                            args.Logger.Debug("JSave state transition from Saving to Complete");
                        }
                    }
                    else
                    {
                        // A mismatch after " Save" drops back to PreSave with the cursor at 41.
                        // ResponseData is not cleared, so the earlier partial text stays in the
                        // buffer.
                        _currentChIndex = PreSaveStartIndex;
                        args.Logger.Warn("JSave received ' Save', but was not 'Save Complete'. going back to preSave State.");
                        _saveState = JSaveState.PreSave;
                        result = ParseResult.UnhandledWithRemainder;
                    }
                    break;
                case JSaveState.Complete:
                    result = ParseResult.CompleteWithRemainder;
                    break;
            }

            return result;
        }

        protected override bool OnFieldParsed(string fieldData, int fieldIndex, SELVEREN.Common.Logging.ILogger logger)
        {
            return true;
        }

        public override TimeSpan OnTimeout(ReceiverReplyArgs unhandledData)
        {
            // In Saving, the state and cursor are kept so the save can still be matched after the
            // timeout. In any other state, the machine returns to None with the cursor at 0 before
            // the base handling runs.
            if (_saveState != JSaveState.Saving)
            {
                _saveState = JSaveState.None;
                State = ParseState.None;
                _currentChIndex = 0;
            }

            return base.OnTimeout(unhandledData);
        }
    }
}
