/*
 * Contract for a menu entry: its text, icon and key, its selection state, the command tied to
 * selection, and a flag that marks debug items.
 */
using System.Windows.Input;

namespace Geode.Core.ViewModel
{
    /// <summary>
    /// A menu item.
    /// </summary>
    public interface IMenuItem
    {
        GeodeIcon Icon { get; }
        bool IsDebugItem { get; }
        bool IsSelected { get; set; }
        string Key { get; }
        ICommand SelectedCommand { get; }
        string Text { get; }
    }
}
