// Part of the plain stand-in for Android, which can't be had here: an alert dialog, with a title, a message, a view of
// the app's and up to three buttons. Its buttons are made when it is first shown (GetButton); a click on one runs the
// button's handler, with the dialog as sender, then dismisses the dialog.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class AlertDialog : Dialog
    {
        private readonly Dictionary<int, (string Text, EventHandler<DialogClickEventArgs> Handler)> _buttonSpecs;
        private readonly Dictionary<int, Button> _buttons = new Dictionary<int, Button>();

        protected internal AlertDialog(Builder builder) : base(builder.Context)
        {
            Title = builder.Title;
            Message = builder.Message;
            _buttonSpecs = new Dictionary<int, (string, EventHandler<DialogClickEventArgs>)>(builder.Buttons);
            SetCancelable(builder.Cancelable);
            SetContentView(builder.View);
        }

        /// <summary>
        /// Gets the title the dialog shows (the stand-in's record; Android draws it).
        /// </summary>
        public string Title { get; }

        /// <summary>
        /// Gets the message the dialog shows (the stand-in's record; Android draws it).
        /// </summary>
        public string Message { get; }

        /// <summary>
        /// Gets the button, a <see cref="DialogButtonType"/> value; null before the dialog is first shown or when it
        /// has no such button.
        /// </summary>
        public Button GetButton(int whichButton) => _buttons.TryGetValue(whichButton, out var button) ? button : null;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            foreach (var spec in _buttonSpecs)
            {
                var which = spec.Key;
                var handler = spec.Value.Handler;
                var button = new Button(Context) { Text = spec.Value.Text };
                button.Click += (sender, e) =>
                {
                    handler?.Invoke(this, new DialogClickEventArgs(which));
                    Dismiss();
                };
                _buttons[which] = button;
            }
        }

        /// <summary>
        /// Collects what an alert dialog shows, then makes it.
        /// </summary>
        public class Builder : Java.Lang.Object
        {
            public Builder(Context context)
            {
                Context = context;
            }

            /// <summary>
            /// Makes a builder whose dialogs use the theme; the stand-in draws nothing, so the theme changes nothing.
            /// </summary>
            public Builder(Context context, int themeResId) : this(context)
            {
            }

            public Context Context { get; }

            internal string Title { get; private set; }

            internal string Message { get; private set; }

            internal View View { get; private set; }

            internal bool Cancelable { get; private set; } = true;

            internal Dictionary<int, (string Text, EventHandler<DialogClickEventArgs> Handler)> Buttons { get; } =
                new Dictionary<int, (string, EventHandler<DialogClickEventArgs>)>();

            public Builder SetTitle(string title)
            {
                Title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                Message = message;
                return this;
            }

            public Builder SetView(View view)
            {
                View = view;
                return this;
            }

            public Builder SetCancelable(bool cancelable)
            {
                Cancelable = cancelable;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) =>
                SetButton(DialogButtonType.Positive, text, handler);

            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) =>
                SetButton(DialogButtonType.Positive, Context.GetString(textId), handler);

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) =>
                SetButton(DialogButtonType.Negative, text, handler);

            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) =>
                SetButton(DialogButtonType.Negative, Context.GetString(textId), handler);

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) =>
                SetButton(DialogButtonType.Neutral, text, handler);

            public AlertDialog Create() => new AlertDialog(this);

            /// <summary>
            /// Makes a new dialog and shows it.
            /// </summary>
            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }

            private Builder SetButton(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                Buttons[(int)which] = (text, handler);
                return this;
            }
        }
    }
}
