// Part of the plain stand-in for Android, which can't be had here: a dialog as its button handlers see it.
namespace Android.Content
{
    public interface IDialogInterface
    {
        void Dismiss();
    }
}
