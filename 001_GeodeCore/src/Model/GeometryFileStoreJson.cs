/*
 * Loads and saves the whole geometry list as one JSON array in the path manager's file. Both
 * operations run under one lock per instance and keep GeometryData in step with the file. They
 * report success or failure through the base class completion events instead of throwing. LoadData
 * returns GeometryData even on failure or when the file is absent, so callers get the previous
 * list rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GARRINIX.Geometry;
using Newtonsoft.Json;

namespace Geode.Core.Model
{
    public class GeometryFileStoreJson : GeometryFileStoreBase
    {
        private readonly object _lockDummy = new object();

        public GeometryFileStoreJson(IFileStorePathManager pathManager) : base(pathManager)
        {
        }

        public List<SerializableGeometry> Deserialize(string serializedData)
        {
            return JsonConvert.DeserializeObject<List<SerializableGeometry>>(serializedData);
        }

        public override List<SerializableGeometry> LoadData()
        {
            try
            {
                lock (_lockDummy)
                {
                    var file = Path.Combine(PathManager.Path, $"{PathManager.Filename}.{PathManager.Extension}");
                    if (File.Exists(file))
                    {
                        var json = File.ReadAllText(file);
                        // A file holding just null deserializes to null, and ToList then throws.
                        // The catch reports that as a failed load.
                        GeometryData = Deserialize(json).ToList();
                    }
                    // Reported as success even when no file exists, in which case GeometryData is
                    // unchanged.
                    NotifyLoadDataComplete(new SuccessMessageEventArgs(true));
                }
            }
            catch (Exception e)
            {
                // The event carries the message and the exception, and the method still returns
                // the list it had.
                NotifyLoadDataComplete(new SuccessMessageEventArgs(false, e.Message, e));
            }

            return GeometryData;
        }

        public override void Save(List<SerializableGeometry> geometryData = null)
        {
            // A null argument means the current GeometryData is written.
            geometryData = geometryData ?? GeometryData;
            try
            {
                lock (_lockDummy)
                {
                    if (!Directory.Exists(PathManager.Path))
                    {
                        Directory.CreateDirectory(PathManager.Path);
                    }

                    var file = Path.Combine(PathManager.Path, $"{PathManager.Filename}.{PathManager.Extension}");
                    var json = Serialize(geometryData);
                    // WriteAllText replaces any existing file, so no separate delete is needed.
                    File.WriteAllText(file, json);
                }

                // Set only after the write succeeds, so a failed save keeps the previous list.
                GeometryData = geometryData;
                NotifySaveComplete(new SuccessMessageEventArgs(true));
            }
            catch (Exception e)
            {
                NotifySaveComplete(new SuccessMessageEventArgs(false, e.Message, e));
            }
        }

        public string Serialize(List<SerializableGeometry> geometryData)
        {
            // Reference loops are skipped instead of making serialization throw.
            return JsonConvert.SerializeObject(geometryData, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
        }
    }
}
