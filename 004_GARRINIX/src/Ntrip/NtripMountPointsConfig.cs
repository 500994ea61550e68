/*
 * Sets up and holds the NTRIP mount point choice for a receiver's configuration screen. The screen
 * has two parameters: a download button and a mount point string parameter. The button fetches the
 * caster's source table through NtripSourceTable.Fetch and fills the mount point list from its
 * stream entries. The group is enabled only while the NTRIP connection configuration is valid and
 * has no unsaved changes. Changes in that configuration are also passed on through this object's
 * own HasChangesChanged. The chosen mount point is saved to and restored from a setting store
 * under one fixed key.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using SELVEREN.Common.Core.IO;
using GARRINIX.Devices;
using GARRINIX.Devices.Configurations;
using GARRINIX.Properties;

namespace GARRINIX.Ntrip
{
    public class NtripMountPointsConfig : ReceiverConfiguration, IPersistableConfiguration
    {
        private readonly NtripConfiguration _ntripConfig;
        private readonly ISocketProvider _socketProvider;
        private StringConfigurationParameter _mountPointParameter;
        /// <summary>
        /// Passed to the base constructor as this configuration's key. NtripStartConfig uses
        /// int.MinValue + 2, so the two keys stay distinct.
        /// </summary>
        public const int NtripMountPointsKey = int.MinValue + 1;
        public const string MountPointSetting = "ntrip_mountpoint";

        public NtripMountPointsConfig(NtripConfiguration ntripConfig, ISocketProvider socketProvider) : base(NtripMountPointsKey)
        {
            _ntripConfig = ntripConfig;
            _socketProvider = socketProvider;
            DisplayName = Resources.MountPoints;

            var downloadBtn = new ButtonConfigurationParameter(this, Resources.DownloadMountPoints, ButtonConfigurationParameter.New(OnDownloadClicked, Resources.Download));

            // The selectable list starts empty, so ValidateMountPoint accepts any value, null
            // included, until a download fills the list.
            _mountPointParameter = new StringConfigurationParameter(this, Resources.MountPoint, new List<string>() { }, ValidateMountPoint, true);

            Parameters.Add(downloadBtn);
            Parameters.Add(_mountPointParameter);

            IsEnabled = _ntripConfig.IsValid;
            // Keeps IsEnabled in step with later edits to the connection configuration; the
            // constructor only sets the starting value.
            _ntripConfig.HasChangesChanged += NtripConfigOnHasChangesChanged;
        }

        private void NtripConfigOnHasChangesChanged(object sender, HasChangesArgs args)
        {
            // Downloading needs the saved host and port, so the group stays disabled while the
            // connection settings have pending edits, even if they are valid. Re-raising the flag
            // lets listeners of this object, such as NtripStartConfig, react to those edits too.
            IsEnabled = !args.HasChanges && _ntripConfig.IsValid;
            RaiseHasChangesChanged(args.HasChanges);
        }

        private bool ValidateMountPoint(string arg)
        {
            // A null value fails only once a list has been downloaded. With no list, every value
            // passes, so a mount point restored from settings stays valid before any download.
            if (MountPointParameter.SelectableItems != null && MountPointParameter.SelectableItems.Count > 0)
            { 
                return (arg != null);
            }

            return true;
        }

        public event EventHandler IsValidChanged;

        public bool IsValid
        {
            get
            {
                // Checks every parameter, the button included, and stops at the first one that
                // fails.
                foreach (var param in Parameters)
                {
                    if (!param.Validate())
                        return false;
                }

                return true;
            }
        }


        public string SelectedMountPoint => MountPointParameter.Value;

        /// <summary>
        /// Looked up on each access by display name, not through the stored field. First throws if
        /// no string parameter carries the mount point label.
        /// </summary>
        private StringConfigurationParameter MountPointParameter => Parameters.OfType<StringConfigurationParameter>().First(p => p.DisplayName == Resources.MountPoint);

        private async Task OnDownloadClicked(IGnssReceiver receiver)
        {
            receiver.Logger.InfoFormatted("Downloading mount points from {0}.{1}.{2}.{3}:{4}", _ntripConfig.HostAddress[0], _ntripConfig.HostAddress[1], _ntripConfig.HostAddress[2], _ntripConfig.HostAddress[3], _ntripConfig.Port);
            Stopwatch timer = Stopwatch.StartNew();
            // Fetch is called with its cache enabled, so a later click for the same host and port
            // returns the stored table without contacting the caster.
            var fetchTask = NtripSourceTable.Fetch(_ntripConfig.HostAddress, _ntripConfig.Port, _socketProvider, receiver.Logger);
            // The fetch task is polled every 250 ms instead of being awaited directly, so that a
            // time limit can apply. Once more than 30000 ms have passed, a TimeoutException is
            // thrown and the list is left as it was.
            while (!fetchTask.IsCompleted)
            {
                if (timer.ElapsedMilliseconds > 30000)
                {
                    receiver.Logger.Error("Fetch mount points is taking longer than expected");
                    throw new TimeoutException("Timeout downloading mount points");
                }
                await Task.Delay(250);
            }

            var sourceTable = await fetchTask;
            // A null table, or one with no stream entries, leaves the list and the value
            // unchanged. IsValidChanged is still raised below in both cases.
            if (sourceTable != null)
            {
                timer.Stop();
                var mountPoints = new List<string>();
                foreach (var stream in sourceTable.Streams)
                {
                    mountPoints.Add(stream.MountPoint);
                }

                if (mountPoints.Count > 0)
                {
                    receiver.Logger.InfoFormatted("Downloaded {0} mount points from {1}.{2}.{3}.{4} in {5} ms", mountPoints.Count, _ntripConfig.HostAddress[0], _ntripConfig.HostAddress[1], _ntripConfig.HostAddress[2], _ntripConfig.HostAddress[3], timer.ElapsedMilliseconds);
                    this.MountPointParameter.UpdateSelectableItems(mountPoints);
                    // An existing selection is kept even when the new list lacks it. Only an empty
                    // or null value is replaced, by the first downloaded mount point.
                    if (String.IsNullOrEmpty(SelectedMountPoint))
                    {
                        this.MountPointParameter.Value = mountPoints.FirstOrDefault();
                    }
                }
            }

            RaiseIsValidChanged();
        }

        public override void Save(IGnssReceiver receiver)
        {
            RaiseIsValidChanged();
        }

        public override void Refresh(IGnssReceiver receiver)
        {
            RaiseIsValidChanged();
        }

        protected virtual void RaiseIsValidChanged()
        {
            // The mount point parameter is notified before IsValidChanged subscribers run.
            _mountPointParameter.RaiseRelatedParameterChanged();
            IsValidChanged?.Invoke(this, EventArgs.Empty);
        }

        public void OnPersistData(ISettingStore settingStorage)
        {
            // Stores the current value, which may be null when nothing was ever chosen.
            settingStorage.Save(MountPointSetting, SelectedMountPoint);
        }

        public void OnRefresh(ISettingStore settingStore)
        {
            // The stored value is applied without checking it against the downloaded list.
            MountPointParameter.Value = settingStore.Get(MountPointSetting);
            RaiseIsValidChanged();
        }
    }
}
