/*
 * Exception that carries a warning message, a caption and a list of actions, each pairing a
 * callback with its label, for the handler to offer as choices. When no actions are given, a
 * single no-op action labelled with the Ok resource is added, so Actions is never empty after
 * construction.
 */
namespace GARRINIX.Devices.Configurations
{
    using System;
    using System.Collections.Generic;

    using Gbl = Properties.Resources;

    public class ConfigurationWarningException : Exception
    {
        private readonly List<Tuple<Action, string>> _actions;

        public ConfigurationWarningException(string message, string caption, params Tuple<Action, string>[] actions) : base(message)
        {
            Caption = caption;

            _actions = new List<Tuple<Action, string>>(actions);

            if (_actions.Count == 0)
            {
                AddDefaultAction();
            }                
        }
                
        public ConfigurationWarningException(string message, Exception innerException, params Tuple<Action, string>[] actions) : base(message, innerException)
        {
            // The caption is the inner exception's type name, so innerException must not be null.
            Caption = innerException.GetType().Name;

            _actions = new List<Tuple<Action, string>>(actions);

            if (_actions.Count == 0)
            {
                AddDefaultAction();
            }                
        }

        public string Caption { get; set; }

        public IList<Tuple<Action, string>> Actions
        {
            get { return _actions; }
        }

        private void AddDefaultAction()
        {
            _actions.Add(new Tuple<Action, string>(() =>
            {
            }, Gbl.Ok));
        }
    }
}
