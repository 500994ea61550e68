/*
 * Names four dialog color schemes; Red, being first, is the default value.
 */
namespace Mvvm.Core.ViewModel
{
    public enum DialogColorScheme
    {
        Red,
        Green,
        Black,
        Yellow,
    }
}
