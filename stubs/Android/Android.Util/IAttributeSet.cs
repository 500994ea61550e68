// Part of the plain stand-in for Android, which can't be had here: the attributes a layout gives a view. The
// stand-in's LayoutInflater applies a layout's attributes itself after creating each view, so views get none here.
namespace Android.Util
{
    public interface IAttributeSet
    {
    }
}
