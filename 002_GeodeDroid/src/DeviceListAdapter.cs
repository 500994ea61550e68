/*
 * Backs a RecyclerView list of devices. AddItem merges view models into an in-memory list by
 * address and puts names starting with "Geode" at the top. OnBindViewHolder copies an item's name,
 * address and status onto a recycled DeviceViewHolder, and each holder's click reports its current
 * item to the listener. The holder caches its flags and changes image visibility only when a flag
 * really changes.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Geode.Core.Model;
using Geode.Core.ViewModel;
using Geode.Droid.Fragments;
using System;
using System.Collections.Generic;

namespace Geode.Droid
{
    public class DeviceListAdapter : RecyclerView.Adapter
    {
        #region Fields

        private readonly IDeviceListInterface _listener;
        /// <summary>
        /// Display order, with names starting with "Geode" ahead of the rest.
        /// </summary>
        private readonly List<ConnectedDeviceViewModel> _values;

        #endregion Fields

        #region Constructors

        public DeviceListAdapter(IDeviceListInterface listener)
        {
            _values = new List<ConnectedDeviceViewModel>();
            _listener = listener;
        }

        #endregion Constructors

        #region Properties

        public override int ItemCount => _values.Count;

        #endregion Properties

        #region Methods

        /// <summary>
        /// Matches by address over the whole list, so every entry with that address is replaced,
        /// but only when its connection state differs from connected. A match with the same state
        /// is left as it is, even if other fields changed. With no match the device is added: at
        /// index 0 for names starting with "Geode" (case-sensitive), otherwise at the end, so the
        /// newest Geode device lands first.
        /// </summary>
        public void AddItem(ConnectedDeviceViewModel device, bool connected)
        {
            var found = false;
            var deviceName = device.DeviceName;
            for (var i = 0; i < _values.Count; i++)
            {
                var address = _values[i].Address;
                if (address == device.Address)
                {
                    found = true;
                    if (_values[i].IsConnected != connected)
                    {
                        // Replaces the whole entry, not just its flag, then redraws only that row.
                        _values[i] = device;
                        NotifyItemChanged(i);
                    }
                }
            }

            if (!found)
            {
                var geodeDevice =
                    deviceName != null &&
                    deviceName.StartsWith("Geode");

                if (geodeDevice)
                    _values.Insert(0, device);
                else
                    _values.Add(device);

                // An insert at index 0 shifts every position, so the whole list is redrawn rather
                // than one row.
                NotifyDataSetChanged();
            }
        }

        public void Clear() => _values.Clear();

        /// <summary>
        /// Holders are recycled, so every shown field is set on each bind. A null name shows
        /// "Unknown" and no Geode badge.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var viewHolder = (DeviceViewHolder)holder;
            var item = _values[position];

            var deviceName = item.DeviceName;
            viewHolder.DeviceItem = item;
            viewHolder.ContentView.Text = item.Address;

            if (deviceName != null)
            {
                if (deviceName.StartsWith("Geode"))
                    viewHolder.IsGeode = true;
                else
                    viewHolder.IsGeode = false;
                viewHolder.IdView.Text = deviceName;
            }
            else
            {
                viewHolder.IdView.Text = "Unknown";
                viewHolder.IsGeode = false;
            }
            // Both setters drive the same two images, and each acts only when its own cached flag
            // changes. Example: a holder last bound with false/false gets IsOnline true and
            // IsDiscovered false. The online image appears, and the unchanged IsDiscovered leaves
            // it alone. If IsDiscovered had also changed, its setter runs last and decides.
            viewHolder.IsOnline = item.IsConnected;
            viewHolder.IsDiscovered = item.IsDiscovered;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = LayoutInflater
                .From(parent.Context)
                .Inflate(Resource.Layout.fragment_geode_item, parent, false);

            var viewHolder = new DeviceViewHolder(view);

            // Added once per holder. It reads DeviceItem when clicked, so it always reports
            // the item bound most recently.
            viewHolder.View.Click += (s, e) =>
            {
                _listener.OnDeviceListInteraction(viewHolder.DeviceItem);
            };
            return viewHolder;
        }

        #endregion Methods

        #region Classes

        /// <summary>
        /// Holds the views of one row. The flag setters cache state, so a repeat bind with the same
        /// values leaves visibility untouched.
        /// </summary>
        public class DeviceViewHolder : RecyclerView.ViewHolder
        {
            #region Fields

            private readonly ImageView _geodeImage;
            private readonly ImageView _offlineImage;
            private readonly ImageView _onlineImage;
            public TextView _dateView;
            private bool _isDiscovered;
            private bool _isGeode;
            private bool _isOnline;
            public TextView _portView;
            public TextView ContentView;
            public TextView IdView;
            public View View;

            #endregion Fields

            #region Constructors

            public DeviceViewHolder(View view) : base(view)
            {
                View = view;

                _dateView = (TextView)view.FindViewById(Resource.Id.date);
                // IdView reads the "content" view, which shows the device name; ContentView reads
                // the "address" view.
                IdView = (TextView)view.FindViewById(Resource.Id.content);
                ContentView = (TextView)view.FindViewById(Resource.Id.address);
                _portView = (TextView)view.FindViewById(Resource.Id.port);

                _geodeImage = (ImageView)view.FindViewById(Resource.Id.geode);
                _onlineImage = (ImageView)View.FindViewById(Resource.Id.wifiOn);
                _offlineImage = (ImageView)View.FindViewById(Resource.Id.wifiOff);
            }

            #endregion Constructors

            #region Properties

            /// <summary>
            /// Set on every bind and read by the click handler, so it always names the row's
            /// current item.
            /// </summary>
            public IConnectedDevice DeviceItem { get; set; }

            /// <summary>
            /// Shares the online and offline images with IsOnline; whichever setter last changes
            /// its value decides what is shown.
            /// </summary>
            public bool IsDiscovered
            {
                get => _isDiscovered;
                set
                {
                    if (value == _isDiscovered)
                        return;

                    _isDiscovered = value;

                    if (value)
                    {
                        _onlineImage.Visibility = ViewStates.Visible;
                        _offlineImage.Visibility = ViewStates.Invisible;
                    }
                    else
                    {
                        _onlineImage.Visibility = ViewStates.Invisible;
                        _offlineImage.Visibility = ViewStates.Visible;
                    }
                }
            }

            public bool IsGeode
            {
                get => _isGeode;
                set
                {
                    if (value == _isGeode)
                        return;

                    _isGeode = value;

                    if (value)
                    {
                        _geodeImage.Visibility = ViewStates.Visible;
                    }
                    else
                        _geodeImage.Visibility = ViewStates.Invisible;
                }
            }

            public bool IsOnline
            {
                get => _isOnline;
                set
                {
                    if (value == _isOnline)
                        return;

                    _isOnline = value;

                    if (value)
                    {
                        _onlineImage.Visibility = ViewStates.Visible;
                        _offlineImage.Visibility = ViewStates.Invisible;
                    }
                    else
                    {
                        _onlineImage.Visibility = ViewStates.Invisible;
                        _offlineImage.Visibility = ViewStates.Visible;
                    }
                }
            }

            #endregion Properties

            #region Methods

            public override string ToString() => base.ToString() + " '" + ContentView.Text + "'";

            #endregion Methods
        }

        #endregion Classes
    }
}
