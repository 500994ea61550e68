// Part of the plain stand-in for Android, which can't be had here: a progress indicator, either indeterminate or
// showing a progress between 0 and its maximum.
using System;
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    public class ProgressBar : View
    {
        private int _progress;

        public ProgressBar(Context context) : base(context)
        {
        }

        public bool Indeterminate { get; set; }

        public int Max { get; set; } = 100;

        /// <summary>
        /// Gets or sets the progress, kept between 0 and <see cref="Max"/>.
        /// </summary>
        public int Progress
        {
            get => _progress;
            set => _progress = Math.Max(0, Math.Min(Max, value));
        }
    }
}
