// Part of the plain stand-in for Android, which can't be had here: AppCompat's alert dialog. It looks otherwise on
// Android and behaves alike, so the stand-in builds it on the framework's (Android.App.AlertDialog).
using System;
using Android.Content;

namespace AndroidX.AppCompat.App
{
    public class AlertDialog : Android.App.AlertDialog
    {
        private AlertDialog(Android.App.AlertDialog.Builder builder) : base(builder)
        {
        }

        public new class Builder : Java.Lang.Object
        {
            private readonly Android.App.AlertDialog.Builder _builder;

            public Builder(Context context)
            {
                _builder = new Android.App.AlertDialog.Builder(context);
            }

            public Builder SetTitle(string title) => Do(() => _builder.SetTitle(title));

            public Builder SetMessage(string message) => Do(() => _builder.SetMessage(message));

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) =>
                Do(() => _builder.SetPositiveButton(text, handler));

            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) =>
                Do(() => _builder.SetPositiveButton(textId, handler));

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) =>
                Do(() => _builder.SetNegativeButton(text, handler));

            public AlertDialog Create() => new AlertDialog(_builder);

            private Builder Do(Action set)
            {
                set();
                return this;
            }
        }
    }
}
