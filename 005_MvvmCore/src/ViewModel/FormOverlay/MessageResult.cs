/*
 * Outcome of a form message; None, being first, is the default value.
 */
namespace Mvvm.Core.ViewModel.FormOverlay
{
    public enum MessageResult
    {
        None,
        OK,
        Cancel,
    }
}
