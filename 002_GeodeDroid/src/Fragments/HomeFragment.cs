using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Geode.Core.ViewModel;
using Geode.Droid.Adapters;

namespace Geode.Droid.Fragments
{
    /// <summary>
    /// The home screen: the menu's entries (MainViewModel.MenuItems); choosing one runs its command,
    /// which opens its screen.
    /// </summary>
    public class HomeFragment : Fragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var menuItems = App.IoC.Get<MainViewModel>().MenuItems;
            var menuList = new ListView(Context) { Adapter = new MenuItemAdapter(Context, menuItems) };
            menuList.ItemClick += (sender, e) => menuItems[e.Position].SelectedCommand.Execute(null);
            return menuList;
        }
    }
}
