/*
 * Gathers the NMEA sentences that belong to one set, keyed by the pair of Message and Talker. GSA,
 * GSV and GNS sentences go into plain lists, because one set holds several of each. Other parsed
 * sentences keep only the latest entry per key, while AddOther keeps every instance per key. Each
 * entry or list carries a receive time, and anything older than 2 seconds compared with
 * DateTime.UtcNow is stale. Combine merges a newer set into this one and prunes stale entries,
 * while Clear resets everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARRINIX.Nmea;

namespace GARRINIX.Devices
{
    public class NmeaStringSet
    {
        private readonly List<NmeaStringGsa> _gsa;
        private readonly List<NmeaStringGsv> _gsv;
        private readonly List<NmeaStringGns> _gns;

        /// <summary>
        /// Null until the first AddOther call, and set back to null by Clear, so every reader
        /// checks for null first.
        /// </summary>
        private Dictionary<Tuple<string, string>, List<Tuple<NmeaString, DateTime>>> _other;
        /// <summary>
        /// One entry per key, and a later Add with the same key replaces the earlier entry along
        /// with its time.
        /// </summary>
        private readonly Dictionary<Tuple<string, string>, Tuple<NmeaString, DateTime>> _parsedStrings = new Dictionary <Tuple<string, string>, Tuple<NmeaString, DateTime>>();
        /// <summary>
        /// Each of these three times is shared by its whole list and is set by the latest add.
        /// Until then it holds default(DateTime), which IsStale treats as stale.
        /// </summary>
        private DateTime _gsaReceiveTime;
        private DateTime _gsvReceiveTime;
        private DateTime _gnsReceiveTime;

        public NmeaStringSet()
        {
            _gsa = new List<NmeaStringGsa>();
            _gsv = new List<NmeaStringGsv>();
            _gns = new List<NmeaStringGns>();
        }
        
        public T Get<T>() where T : NmeaString
        {
            // Types must match exactly, so a subclass of T is not returned. If several talkers
            // have the same type, the result is whichever one the dictionary enumerates first.
            foreach (var v in _parsedStrings.Values)
            {
                if (v.Item1.GetType() == typeof(T))
                    return (T)v.Item1;
            }

            return null;
        }

        public void AddOther(NmeaString other, DateTime? receiveTime = null)
        {
            // The dictionary is created before the null check, so even a null argument leaves
            // _other non-null.
            if (_other == null)
                _other = new Dictionary<Tuple<string, string>, List<Tuple<NmeaString, DateTime>>>();

            if (other == null) return;
            var key = new Tuple<string, string>(other.Message, other.Talker);
            if (_other.ContainsKey(key))
            {
                // ReSharper disable once PossibleInvalidOperationException
                _other[key].Add(new Tuple<NmeaString, DateTime>(other, receiveTime ?? DateTime.UtcNow));
            }
            else
            {
                // ReSharper disable once PossibleInvalidOperationException
                _other.Add(key, new List<Tuple<NmeaString, DateTime>> { new Tuple<NmeaString, DateTime>(other, receiveTime ?? DateTime.UtcNow) });
            }
        }

        /// <summary>
        /// Handle getting the standard set of NMEA strings.  Support for the Saab is not here.
        /// </summary>
        public NmeaStringGbs Gbs => Get<NmeaStringGbs>();

        /// <summary>
        /// Handles adding or updating a string if it has already been processed.
        /// </summary>
        /// <param name="nmea"></param>
        /// <param name="receiveTime"></param>
        public void Add(NmeaString nmea, DateTime? receiveTime = null)
        {
            // Pattern matching also accepts subclasses. A null nmea matches none of the checks,
            // and then nmea.Message throws a NullReferenceException.
            if (nmea is NmeaStringGsv gsvString)
            {
                AddGsv(gsvString, receiveTime);
            }
            else if (nmea is NmeaStringGsa gsaString)
            {
                AddGsa(gsaString, receiveTime);
            }
            else if (nmea is NmeaStringGns gnsString)
            {
                AddGns(gnsString, receiveTime);
            }
            else
            {
                var key = new Tuple<string, string>(nmea.Message, nmea.Talker);
                if (_parsedStrings.ContainsKey(key))
                {
                    _parsedStrings[key] = new Tuple<NmeaString, DateTime>(nmea, receiveTime ?? DateTime.UtcNow);
                }
                else
                {
                    _parsedStrings.Add(key, new Tuple<NmeaString, DateTime>(nmea, receiveTime ?? DateTime.UtcNow));
                }
            }
        }

        /// <summary>
        /// Handle getting the standard set of NMEA strings.  Support for the Saab is not here.
        /// </summary>
        public NmeaStringGga Gga => Get<NmeaStringGga>();

        /// <summary>
        /// Handle getting the standard set of NMEA strings.  Support for the Saab is not here.
        /// </summary>
        public NmeaStringGll Gll => Get<NmeaStringGll>();

        /// <summary>
        /// Returns the live list rather than a copy, so later Add, Combine or Clear calls show up
        /// through this reference.
        /// </summary>
        public IReadOnlyList<NmeaStringGsa> Gsa => _gsa;

        public IReadOnlyList<NmeaStringGns> Gns => _gns;

        public void AddGsa(NmeaStringGsa gsa, DateTime? receiveTime = null)
        {
            _gsa.Add(gsa);
            // A single time covers the whole list, so adding one new GSA makes older GSA entries
            // look fresh as well.
            _gsaReceiveTime = receiveTime ?? DateTime.UtcNow;
        }

        public void AddGns(NmeaStringGns gns, DateTime? receiveTime = null)
        {
            _gns.Add(gns);
            _gnsReceiveTime = receiveTime ?? DateTime.UtcNow;
        }

        public IReadOnlyList<NmeaStringGsv> Gsv => _gsv;

        public void AddGsv(NmeaStringGsv gsv, DateTime? receiveTime = null)
        {
            _gsv.Add(gsv);
            _gsvReceiveTime = receiveTime ?? DateTime.UtcNow;
        }
        
        /// <summary>
        /// Handle getting the standard set of NMEA strings.  Support for the Saab is not here.
        /// </summary>
        public NmeaStringRmc Rmc => Get<NmeaStringRmc>();

        /// <summary>
        /// Handle getting the standard set of NMEA strings.  Support for the Saab is not here.
        /// </summary>
        public NmeaStringVtg Vtg => Get<NmeaStringVtg>();
        
        public NmeaStringRre Rre => Get<NmeaStringRre>();

        public NmeaStringGst Gst => Get<NmeaStringGst>();

        public NmeaStringPjsi Pjsi => Get<NmeaStringPjsi>(); 

        public IReadOnlyList<NmeaString> Other
        {
            get
            {
                // A new flattened list is built on each read, so callers get a snapshot.
                var result = new List<NmeaString>();
                if (_other != null)
                {
                    foreach (var a in _other.Values) foreach (var b in a) { result.Add(b.Item1); }
                }
                return result;
            }
        }

        public DateTime? TimeStamp { get; set; }

        public DateTime? ReceiveTime { get; set; }

        public IEnumerable<string> AllStrings
        {
            get
            {
                // Only _parsedStrings and _other are rendered, so GSA, GSV and GNS sentences are
                // not included.
                var result = new List<string>();
                foreach (var v in _parsedStrings.Values)
                {
                    result.Add(v.Item1.ToString());
                }

                if (_other != null)
                {
                    foreach (var r1 in _other.Values)
                    {
                        foreach (var r in r1)
                        {
                            result.Add(r.Item1.ToString());
                        }
                    }
                }

                return result;
            }
        }

        public void Clear()
        {
            ReceiveTime = null;
            TimeStamp = null;
            _parsedStrings.Clear();
            _other = null;
            _gsa.Clear();
            _gsv.Clear();
            _gns.Clear();
        }

        /// <summary>
        /// Combine the nmea strings from the given string set with the current string set
        /// </summary>
        /// <param name="stringSet"></param>
        public void Combine(NmeaStringSet stringSet)
        {
            // A null set still ages out stale keyed entries, but the lists are left as they are.
            if (stringSet == null)
            {
                RemoveStaleKeys(_other);
                RemoveStaleKeys(_parsedStrings);
                return;
            }

            // The list merge can create _other, so its result is assigned. The keyed merge changes
            // _parsedStrings in place, so its return value is not needed.
            _other = Combine(stringSet._other, _other);
            Combine(stringSet._parsedStrings, _parsedStrings);

            // A non-empty incoming list replaces the whole current list along with its time. If
            // the incoming list is empty, the current list is kept unless its own time is more
            // than 2 seconds old.
            if (stringSet._gsv.Count > 0)
            {
                _gsv.Clear();
                _gsvReceiveTime = stringSet._gsvReceiveTime;
                // ReSharper disable once LoopCanBePartlyConvertedToQuery
                foreach (var k in stringSet._gsv)
                {
                    _gsv.Add(k);
                }
            }
            else if (IsStale(_gsvReceiveTime))
            {
                _gsv.Clear();
            }

            if (stringSet._gsa.Count > 0)
            {
                _gsa.Clear();
                _gsaReceiveTime = stringSet._gsaReceiveTime;
                // ReSharper disable once LoopCanBePartlyConvertedToQuery
                foreach (var k in stringSet._gsa)
                {
                    _gsa.Add(k);
                }
            }
            else if (IsStale(_gsaReceiveTime))
            {
                _gsa.Clear();
            }

            if (stringSet._gns.Count > 0)
            {
                _gns.Clear();
                _gnsReceiveTime = stringSet._gnsReceiveTime;
                foreach (var k in stringSet._gns)
                {
                    _gns.Add(k);
                }
            }
            else if (IsStale(_gnsReceiveTime))
            {
                _gns.Clear();
            }

            // The incoming time wins when ours is null or the incoming time is later. For example,
            // ours 10:00:01 and incoming 10:00:02 gives 10:00:02, while an incoming null never
            // replaces a value.
            if ((ReceiveTime == null) || ((ReceiveTime < stringSet.ReceiveTime) && (stringSet.ReceiveTime != null)))
                ReceiveTime = stringSet.ReceiveTime;

            if ((TimeStamp == null) || ((TimeStamp < stringSet.TimeStamp) && (stringSet.TimeStamp != null)))
                TimeStamp = stringSet.TimeStamp;
        }

        // ReSharper disable once IdentifierTypo
        private static Dictionary<Tuple<string, string>, Tuple<NmeaString, DateTime>> Combine(
            Dictionary<Tuple<string, string>, Tuple<NmeaString, DateTime>> incoming,
            Dictionary<Tuple<string, string>, Tuple<NmeaString, DateTime>> existing)
        {
            if (incoming != null)
            {
                if (existing == null)
                {
                    // The copy constructor builds a new dictionary, so later pruning does not
                    // change the incoming set's dictionary.
                    existing = new Dictionary<Tuple<string, string>, Tuple<NmeaString, DateTime>>(incoming);
                }
                else
                {
                    foreach (var d in incoming.Values)
                    {

                        // The key is rebuilt from the sentence rather than taken from the incoming
                        // key, and the incoming entry keeps its original receive time.
                        var key = new Tuple<string, string>(d.Item1.Message, d.Item1.Talker);
                        if (existing.ContainsKey(key))
                        {
                            existing[key] = d;
                        }
                        else
                        {
                            existing.Add(key, d);
                        }
                    }
                }

                RemoveStaleKeys(existing);
            }
            else if (existing != null)
            {
                RemoveStaleKeys(existing);
            }

            return existing;
        }

        private static Dictionary<Tuple<string, string>, List<Tuple<NmeaString, DateTime>>> Combine(
            Dictionary<Tuple<string, string>, List<Tuple<NmeaString, DateTime>>> incoming,
            Dictionary<Tuple<string, string>, List<Tuple<NmeaString, DateTime>>> existing)
        {
            if (incoming != null)
            {
                if (existing == null)
                {
                    existing = new Dictionary<Tuple<string, string>, List<Tuple<NmeaString, DateTime>>>();
                }

                foreach (var l in incoming.Values)
                {
                    foreach (var d in l)
                    {

                        // The existing key is given the incoming list object itself, not a copy,
                        // so a newer set's list replaces the older one for that key and the two
                        // sets share it.
                        var key = new Tuple<string, string>(d.Item1.Message, d.Item1.Talker);
                        if (existing.ContainsKey(key))
                        {
                            if (l.Count > 0)
                            {
                                existing[key] = l;
                            }
                        }
                        else
                        {
                            existing.Add(key, l);
                        }
                    }
                }

                RemoveStaleKeys(existing);
            }
            else if (existing != null)
            {
                RemoveStaleKeys(existing);
            }

            return existing;
        }

        public void RemoveStaleKeys()
        {

            if (_other != null)
                RemoveStaleKeys(_other);

            RemoveStaleKeys(_parsedStrings);

            if (IsStale(_gsaReceiveTime))
            {
                _gsa.Clear();
            }

            if (IsStale(_gsvReceiveTime))
            {
                _gsv.Clear();
            }
        }

        /// <summary>
        /// Keys are gathered first and removed afterwards, because removing from a Dictionary while
        /// enumerating it throws InvalidOperationException.
        /// </summary>
        private static void RemoveStaleKeys(Dictionary<Tuple<string, string>, Tuple<NmeaString, DateTime>> other)
        {
            var keys = new List<Tuple<string, string>>();
            foreach (var o in other)
            {
                if (IsStale(o.Value.Item2))
                {
                    keys.Add(o.Key);
                }
            }

            foreach (var key in keys)
            {
                other.Remove(key);
            }
        }

        /// <summary>
        /// A key is removed when any entry in its list is stale, so a mixed list is dropped whole.
        /// Removing a key that was collected twice just returns false.
        /// </summary>
        private static void RemoveStaleKeys(Dictionary<Tuple<string, string>, List<Tuple<NmeaString, DateTime>>> other)
        {
            if (other == null) return;
            var keys = new List<Tuple<string, string>>();
            foreach (var o1 in other)
            {
                foreach (var o in o1.Value)
                {
                    if (IsStale(o.Item2))
                    {
                        keys.Add(o1.Key);
                    }
                }
            }

            foreach (var key in keys)
            {
                other.Remove(key);
            }
        }

        private static bool IsStale(DateTime? utcTime)
        {
            // A null time is never stale, and a time in the future gives a negative difference, so
            // it is not stale either.
            if (utcTime == null) return false;
            // ReSharper disable once PossibleInvalidOperationException
            if ((DateTime.UtcNow - utcTime.Value).TotalSeconds > 2)
            {
                return true;
            }
            return false;
        }
    }
}
