/*
 * Starts Android intents that view, email or share local files. Each file path becomes a content
 * URI through the FileProvider whose authority is the package name plus ".provider". The receiving
 * app is granted read access to that URI.
 */
using System;
using Android.Content;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using Geode.Droid;
using Uri = Android.Net.Uri;

namespace Geode.Droid.Utilities
{
    public static class IntentUtilities
    {
        public static void OpenTextFile(Context context, string filePath)
        {
            var file   = new Java.IO.File(filePath);
            // GetUriForFile throws if no provider with this authority is declared, or if the file
            // lies outside that provider's configured paths.
            var uri    = FileProvider.GetUriForFile(context, $"{context.PackageName}.provider", file);
            var intent = new Intent(Intent.ActionView);
            intent.SetDataAndType(uri, "text/plain");
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            // Starting an intent that no app handles would throw, so the handler is checked first
            // and an alert is shown instead.
            if (intent.ResolveActivity(context.PackageManager) != null)
                context.StartActivity(intent);
            else
            {
                var alert = new AlertDialog.Builder(context)
                            .SetTitle("Can't Open File")
                            .SetMessage("You don't have any apps installed that can open a text file.")
                            .SetPositiveButton(Resource.String.ok,
                                               (sender, args) => { ((IDialogInterface)sender).Dismiss(); })
                            .Create();
                alert.Show();
            }
        }

        public static void SendEmail(Context context, string[] recipients, string subject, string message,
            string attachmentFilePath = null)
        {
            // ACTION_SEND carries the recipients, subject, text and optional attachment. The
            // ACTION_SENDTO mailto: selector narrows the chooser to email apps.
            var emailIntent = new Intent(Intent.ActionSend);
            emailIntent.PutExtra(Intent.ExtraEmail, recipients);
            emailIntent.PutExtra(Intent.ExtraSubject, subject);
            emailIntent.PutExtra(Intent.ExtraText, message);
            var gMailIntent		= new Intent(Intent.ActionSendto);
            gMailIntent.SetData(Uri.Parse("mailto:"));
            emailIntent.Selector = gMailIntent;
            // A null or empty attachment path sends the mail without a file.
            if (!string.IsNullOrEmpty(attachmentFilePath))
            {
                var file = new Java.IO.File(attachmentFilePath);
                var uri  = FileProvider.GetUriForFile(context, $"{context.PackageName}.provider", file);
                emailIntent.PutExtra(Intent.ExtraStream, uri);
                emailIntent.AddFlags(ActivityFlags.GrantReadUriPermission);
            }
            context.StartActivity(Intent.CreateChooser(emailIntent, "Send email"));
        }
        
        public static void ShareTextFile(Context context, string filePath)
        {
            var file = new Java.IO.File(filePath);
            var uri  = FileProvider.GetUriForFile(context, $"{context.PackageName}.provider", file);
            
            // The chooser lists apps that accept a text/plain stream, and the read grant lets the
            // chosen app open the content URI.
            var shareIntent = new Intent(Intent.ActionSend);
            shareIntent.SetType("text/plain");
            shareIntent.PutExtra(Intent.ExtraStream, uri);
            shareIntent.AddFlags(ActivityFlags.GrantReadUriPermission);
            context.StartActivity(Intent.CreateChooser(shareIntent, "Share Document"));
        }
    }
}
