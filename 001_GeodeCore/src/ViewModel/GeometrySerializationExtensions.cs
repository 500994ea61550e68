/*
 * Converts map geometries between their on-screen view models and the serializable form kept in a
 * geometry file store. Saving adds one serialized entry to the store's GeometryData; loading first
 * calls LoadData on the store, then builds a view model for each stored entry and passes the map
 * view model in. Merge is a general helper that flattens several dictionaries into one.
 */
using System.Collections.Generic;
using System.Linq;

using Geode.Core.Model;

namespace Geode.Core.ViewModel
{
    public static class GeometrySerializationExtensions
    {
        #region Public Methods and Operators

        public static void AddScreenGeometry(this GeometryFileStoreBase fileStore, ScreenGeometryViewModel screenGeoVm)
        {
            // Only appends to GeometryData; writing the store out is left to the store.
            fileStore.GeometryData.Add(ToSeriazableGeometry(screenGeoVm));
        }

        public static List<ScreenGeometryViewModel> LoadScreenGeometry(this GeometryFileStoreBase fileStore, MapViewModel vm)
        {
            var screenGeometries = new List<ScreenGeometryViewModel>();

            // LoadData runs before the loop so GeometryData holds the stored entries when it is
            // enumerated.
            fileStore.LoadData();

            var counter = 0;
            foreach (var serializableGeometry in fileStore.GeometryData)
            {
                // A stored Number is used when present; otherwise the value of counter is passed
                // as the number.
                screenGeometries.Add(ToScreenGeometryViewModel(serializableGeometry, vm, serializableGeometry.Number.HasValue ? serializableGeometry.Number.Value : counter));
            }
            return screenGeometries;
        }

        public static Dictionary<TKey, TValue> Merge<TKey, TValue>(
            this IEnumerable<Dictionary<TKey, TValue>> enumerable)
        {
            // ToDictionary throws an ArgumentException if a key appears in more than one
            // dictionary; for example, merging {a:1} with {a:2} fails rather than keeping one
            // value.
            return enumerable.SelectMany(x => x).ToDictionary(x => x.Key, y => y.Value);
        }

        public static ScreenGeometryViewModel ToScreenGeometryViewModel(
            this SerializableGeometry serialGeo, MapViewModel vm, int num = 0)
        {
            // Name, ToPointName and GeoidalOffset are copied after construction; the geometry,
            // timestamp, number and map view model go through the constructor.
            var geo = new ScreenGeometryViewModel(num, vm, serialGeo.Geometry, serialGeo.TimeStamp)
                          {
                              Name = serialGeo.Name,
                              ToPointName = serialGeo.ToPointName,
                              GeoidalOffset = serialGeo.GeoidalOffset
                          };

            return geo;
        }

        public static SerializableGeometry ToSeriazableGeometry(this ScreenGeometryViewModel screenGeoVm)
        {
            
            var serialGeo = new SerializableGeometry(screenGeoVm.Geometry)
                                {
                                    Number = screenGeoVm.Number,
                                    Name = screenGeoVm.Name,
                                    ToPointName = screenGeoVm.ToPointName,
                                    TimeStamp = screenGeoVm.TimeStamp.ToString("M/d/yyyy h:m:s tt"),
                                    GeoidalOffset = screenGeoVm.GeoidalOffset,
                                };
            return serialGeo;
        }

        #endregion
    }
}
