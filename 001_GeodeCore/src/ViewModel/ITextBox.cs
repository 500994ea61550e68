/*
 * Text-box view that view models drive by appending coloured text, clearing, trimming to a line
 * count and scrolling to the end.
 */
using Mvvm.Core;

namespace Geode.Core.ViewModel
{
    public interface ITextBox : IView
    {
        void AppendText(string text, string color);
        void Clear();
        bool IsReadOnly { get; set; }
        int LineCount { get; }
        void ReduceTo(int count = 1);
        void ScrollToEnd();
    }
}
