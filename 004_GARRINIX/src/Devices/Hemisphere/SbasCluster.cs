/*
 * Groups SBAS PRN numbers by system and answers whether a PRN belongs to any known system. The six
 * predefined clusters are built on the first read of SbasClusters and kept in a static list. Each
 * named property builds a new instance on every read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace GARRINIX.Devices.Hemisphere
{
    public class SbasCluster
    {
        private readonly List<int> _prnList;
        private readonly SBAS _sbasCode;

        public SbasCluster(SBAS sbasCode, params int[] prnCodes)
        {
            _sbasCode = sbasCode;
            _prnList = new List<int>(prnCodes);
        }

        public SBAS SbasCode => _sbasCode;

        /// <summary>
        /// Returns a new read-only wrapper over the internal list on each call, so callers cannot
        /// add or remove PRNs.
        /// </summary>
        public ReadOnlyCollection<int> PrnCodes => new ReadOnlyCollection<int>(_prnList);

        private static List<SbasCluster> _sbasClusters;

        public static ICollection<SbasCluster> SbasClusters => _sbasClusters ?? (_sbasClusters = GetSbasClusters());

        public static SbasCluster Egnos => new SbasCluster(SBAS.EGNOS, 121, 123, 124, 126, 136);

        public static SbasCluster Gagan => new SbasCluster(SBAS.GAGAN, 127, 128, 132);

        public static SbasCluster Msas => new SbasCluster(SBAS.MSAS, 129, 137);

        public static SbasCluster Sdcm => new SbasCluster(SBAS.SDCM, 125, 141, 140);

        public static SbasCluster Span => new SbasCluster(SBAS.SouthPAN, 122);

        public static SbasCluster Waas => new SbasCluster(SBAS.WAAS, 131, 133, 135, 138);

        public static bool IsSbas(int prnNumber)
        {
            return SbasClusters.Any(x => x.PrnCodes.Any(y => y == prnNumber));
        }

        /// <summary>
        /// Text that does not parse becomes 0. The number is also tried with 87 added, so 44
        /// matches WAAS as 131 and 35 matches SouthPAN as 122.
        /// </summary>
        public static bool IsSbas(string prnNumber)
        {
            int.TryParse(prnNumber, out int prnNumberInt);
            return IsSbas(prnNumberInt) || IsSbas(prnNumberInt + 87);
        }

        private static List<SbasCluster> GetSbasClusters()
        {
            return new List<SbasCluster>
            {
                Egnos,
                Gagan,
                Msas,
                Sdcm,
                Span,
                Waas
            };
        }
    }
}
