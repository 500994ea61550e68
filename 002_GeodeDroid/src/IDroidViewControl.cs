/*
 * Holds a screen change message and loads a view model from one.
 */
using Mvvm.Core;

namespace Geode.Droid
{
    public interface IDroidViewControl
    {
        ScreenChangeMessage Message { get; set; }
        void LoadViewModel(ScreenChangeMessage msg);
    }
}
