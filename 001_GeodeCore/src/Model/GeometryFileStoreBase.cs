/*
 * Shared base for stores that write a list of SerializableGeometry to a file found through an
 * IFileStorePathManager. Derived classes implement LoadData and Save, keep GeometryData in step,
 * and raise the completion events through the protected Notify helpers, because a C# event can be
 * invoked only by the class that declares it.
 */
using System;
using System.Collections.Generic;
using GARRINIX.Geometry;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Geode.Core.Model
{
    public abstract class GeometryFileStoreBase
    {
        private List<SerializableGeometry> _geometryData;

        public GeometryFileStoreBase(IFileStorePathManager pathManager)
        {
	        PathManager = pathManager;
        }

        /// <summary>
        /// Created on first use, so callers never get null. Save overloads fall back to this list
        /// when passed null.
        /// </summary>
        public List<SerializableGeometry> GeometryData { get { return _geometryData ?? (_geometryData = new List<SerializableGeometry>()); } set { _geometryData = value; } }
        public IFileStorePathManager PathManager { get; }

        public abstract List<SerializableGeometry> LoadData();

        public abstract void Save(List<SerializableGeometry> geometryData = null);

        /// <summary>
        /// The null-conditional invoke makes raising the event a no-op when nobody is subscribed.
        /// </summary>
        protected void NotifyLoadDataComplete(SuccessMessageEventArgs eventArgs)
        {
            OnLoadDataComplete?.Invoke(this, eventArgs);
        }

        protected void NotifySaveComplete(SuccessMessageEventArgs eventArgs)
        {
            OnSaveComplete?.Invoke(this, eventArgs);
        }

        public event EventHandler<SuccessMessageEventArgs> OnLoadDataComplete;
        public event EventHandler<SuccessMessageEventArgs> OnSaveComplete;
        
    }
}
