/*
 * Event data for HasChangesChanged, carrying whether the configuration now has changes.
 */
namespace GARRINIX.Devices.Configurations
{
    using System;

    public class HasChangesArgs : EventArgs
    {
        public bool HasChanges { get; }

        public HasChangesArgs(bool hasChanges)
        {
            HasChanges = hasChanges;
        }
    }
}
