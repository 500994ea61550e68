/*
 * Names the icons that view models attach to items, such as the Icon of a menu item. Values are
 * numbered from zero in declaration order.
 */
namespace Geode.Core.ViewModel
{
    public enum GeodeIcon
    {
        /// <summary>
        /// None is zero, so it is the value of any GeodeIcon left unset. Inserting a member
        /// renumbers every later one.
        /// </summary>
        None,
        Cloud,
        DeviceSetup,
        Satellite,
        Home,
        Question,
        Placemark,
        Terminal,
        Diagnostics,
        Preferences,
        Map,
        Info,
        Trash,
        Save,
        Feedback,
        Plug,
        Device,
        Unplugged,
        Unplugged2,
        PluggedIn,
        BookmarkBoxMultipleOutline,
        Export,
        SelectAll,
        Close,
        AccessPointNetwork,
        Bolt,
        Gnss,
        Receiver,
        CpsBaseStationOn,
        CpsSingle,
        NetworkRtk,
        RoverStationMovingBaseStationSendingCorrections,
        MagnaOff,
        MagnaOn,
        Settings,
        Task
    }
}
