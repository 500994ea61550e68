/*
 * Locator that also exposes named metadata for its most recent position.
 */
using System.Collections.Generic;

namespace GARRINIX.Devices
{
    public interface IMetaDataGeoLocator : IGeoLocator
    {
        Dictionary<string, object> LastPositionMetaData { get; }
    }
}
