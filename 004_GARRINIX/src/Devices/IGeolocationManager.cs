/*
 * A locator that works through a selectable provider: it detects available locators, keeps the
 * last detected list, and signals when the current provider changes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GARRINIX.Devices
{
    public interface IGeolocationManager : IGeoLocator
    {
        IGeoLocator CurrentProvider { get; }

        Task<IGeoLocator[]> DetectAvailableProviders();

        IReadOnlyList<IGeoLocator> LastDetectedProviders { get; }

        void SetCurrentProvider(IGeoLocator locator);

        event System.EventHandler CurrentProviderChanged;
    }
}
