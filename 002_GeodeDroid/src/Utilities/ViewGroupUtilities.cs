/*
 * Enables or disables every descendant view of a group, recursing into nested groups. When
 * disabled, the group itself is dimmed to half opacity.
 */
using Android.Views;

namespace Geode.Droid.Utilities
{
    internal static class ViewGroupUtilities
    {
        public static void SetEnabledAndOpacity(this ViewGroup viewGroup, bool isEnabled)
        {
            SetEnabled(viewGroup, isEnabled);

            viewGroup.Alpha = isEnabled ? 1f : 0.5f;
        }

        /// <summary>
        /// The group's own Enabled flag is not changed, and null children are skipped.
        /// </summary>
        static void SetEnabled(ViewGroup viewGroup, bool isEnabled)
        {
            for (int i = 0; i < viewGroup.ChildCount; i++)
            {
                var child = viewGroup.GetChildAt(i);
                if(child == null)
                    continue;

                child.Enabled = isEnabled;
                if (child is ViewGroup childViewGroup) SetEnabled(childViewGroup, isEnabled);
            }
        }
    }
}
