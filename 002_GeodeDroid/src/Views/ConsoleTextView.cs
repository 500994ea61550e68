using System;
using System.Linq;
using Android.Content;
using Android.Widget;
using Geode.Core.ViewModel;

namespace Geode.Droid.Views
{
    /// <summary>
    /// The text box a ConsoleViewModel writes its log to: each text is appended as it comes (in the view's own
    /// colour) and the log is cut down to its last lines when the console asks.
    /// </summary>
    public sealed class ConsoleTextView : TextView, ITextBox
    {
        public ConsoleTextView(Context context)
            : base(context)
        {
        }

        public object DataContext { get; set; }

        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Gets the number of ended lines.
        /// </summary>
        public int LineCount => Text?.Count(c => c == '\n') ?? 0;

        public void AppendText(string text, string color)
        {
            Text += text;
        }

        public void Clear()
        {
            Text = string.Empty;
        }

        public void ReduceTo(int count = 1)
        {
            var lines = Text.Split('\n');
            Text = string.Join("\n", lines.Skip(Math.Max(0, lines.Length - count - 1)));
        }

        /// <summary>
        /// The view shows its whole text; there is nothing to scroll.
        /// </summary>
        public void ScrollToEnd()
        {
        }
    }
}
