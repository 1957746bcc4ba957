// Stands in for the measurement framework of the host program xSA.exe (Xsa.Measurement.Core).
using System.Collections;

using Agilent.SA.Application;

namespace Xsa.Measurement.Core
{
    public class MeasConfig
    {
        public bool SupportAudioInput { get; set; }
    }

    /// <summary>A measurement: its SCPI name, config, application ID and parameters.</summary>
    public abstract class MeasurementBase
    {
        private readonly Hashtable _parameters = new Hashtable();

        protected MeasurementBase(IApplication application, MeasConfig config, string name)
        {
            Application = application;
            Config = config;
            Name = name;
        }

        public IApplication Application { get; }

        public MeasConfig Config { get; }

        public string Name { get; }

        /// <summary>The application ID that the measurement keys its settings with.</summary>
        public string AppId { get; private set; }

        public void ConstructRelationWithMac(string appId)
        {
            AppId = appId;
        }

        /// <summary>A parameter by key; setting it shares it as the application's sharing table says.</summary>
        public object this[string key]
        {
            get { return _parameters[key]; }
            set
            {
                _parameters[key] = value;
                StateSharing.Share(this, key, value);
            }
        }

        /// <summary>Takes a value that another measurement shared.</summary>
        internal void Receive(string key, object value)
        {
            _parameters[key] = value;
        }
    }
}
