/*
 * Base dialog fragment that stores the ScreenChangeMessage given to LoadViewModel, which
 * subclasses extend.
 */
using AndroidX.Fragment.App;

using Mvvm.Core;

namespace Geode.Droid.Fragments.Dialogs;

public class DialogFragmentBase : DialogFragment, IDroidViewControl
{
    public ScreenChangeMessage Message { get; set; }

    public virtual void LoadViewModel(ScreenChangeMessage msg)
    {
        Message = msg;
    }
}
