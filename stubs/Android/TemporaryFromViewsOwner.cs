// TEMPORARY, to be deleted when merged with the views owner's work, which provides these members properly: the few
// members of the views and resources areas the components area calls (Context.GetString, Android.Widget.Button), so
// that this worktree compiles on its own.
using System;

namespace Android.Content
{
    public partial class Context
    {
        public string GetString(int resId) => $"@string/{resId}";
    }
}

namespace Android.Widget
{
    public class Button : Android.Views.View
    {
        public Button(Android.Content.Context context) : base(context)
        {
        }

        public event EventHandler Click;

        public string Text { get; set; }

        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return true;
        }
    }
}
