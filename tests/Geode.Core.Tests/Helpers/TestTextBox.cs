using System.Text;
using Geode.Core.ViewModel;

namespace Geode.Core.Tests.Helpers
{
    /// <summary>
    /// Test helper: the terminal's text box (<see cref="ITextBox"/>, a text view in the app). It keeps
    /// the text appended to it.
    /// </summary>
    public class TestTextBox : ITextBox
    {
        private readonly object _lock = new object();
        private readonly StringBuilder _text = new StringBuilder();

        public object DataContext { get; set; }

        public bool IsReadOnly { get; set; }

        public int LineCount => Text.Split('\n').Length;

        /// <summary>
        /// Gets the text shown so far.
        /// </summary>
        public string Text
        {
            get
            {
                lock (_lock)
                {
                    return _text.ToString();
                }
            }
        }

        public void AppendText(string text, string color)
        {
            lock (_lock)
            {
                _text.Append(text);
            }
        }

        public void Clear()
        {
            lock (_lock)
            {
                _text.Clear();
            }
        }

        public void ReduceTo(int count = 1)
        {
        }

        public void ScrollToEnd()
        {
        }
    }
}
