// Stands in for the application framework of the host program xSA.exe (Agilent.SA.Application).
using System;
using System.Collections;
using System.Collections.Generic;

using Keysight.Ccl.Api.UI;
using Keysight.Ccl.Api.UI.Scpi;
using Keysight.Ccl.Api.UI.UIAdapters;
using Keysight.SA.Data;
using Xsa.Measurement.Core;

namespace Agilent.SA.Application
{
    public interface IApplication
    {
    }

    /// <summary>What the host knows of an application it loads.</summary>
    public interface IApplicationInfo
    {
    }

    /// <summary>An application: its measurements, the active one, and its SCPI tree.</summary>
    public abstract class ApplicationBase : IApplication
    {
        private readonly List<MeasurementBase> _measurements = new List<MeasurementBase>();

        protected Hashtable _sharingTable = new Hashtable();

        private ScpiExtender _scpiExtender = new ScpiExtender();

        /// <summary>The sharing table that StateSharing.Configure gave; null until then.</summary>
        internal Hashtable ConfiguredSharing { get; set; }

        public string ApplicationName { get; set; }

        public Hashtable DataDictionary { get; } = new Hashtable();

        public ScpiExtender ScpiExtender
        {
            get { return _scpiExtender; }
        }

        public IList<MeasurementBase> Measurements
        {
            get { return _measurements.AsReadOnly(); }
        }

        public MeasurementBase CurrentMeasurement { get; private set; }

        /// <summary>The host's own set-up (menus and the like) is not part of the stand-in.</summary>
        public virtual void Initialize(IApplicationInfo appInfo, string measName)
        {
        }

        public void AddMeasurement(MeasurementBase measurement)
        {
            _measurements.Add(measurement);
        }

        /// <summary>Selects the measurement named measName, else the default one.</summary>
        public void SetDefaultOrSelectedMeasurement(MeasurementBase defaultMeasurement, string measName)
        {
            CurrentMeasurement = _measurements.Find(m => string.Equals(m.Name, measName, StringComparison.OrdinalIgnoreCase)) ?? defaultMeasurement;
        }

        /// <summary>The host builds the application's SCPI tree with this.</summary>
        public ScpiTree BuildScpiTree()
        {
            ScpiTree tree = new ScpiTree();
            AddScpi(tree);
            return tree;
        }

        /// <summary>
        /// Adds the immediate actions, and :CONFigure:&lt;name&gt; for each measurement, which
        /// selects it, with :CONFigure? for the active one's name.
        /// </summary>
        protected virtual void AddScpi(ScpiTree theTree)
        {
            foreach (KeyValuePair<string, ImmediateAction> entry in _scpiExtender.ImmediateActions)
            {
                ScpiUtil.FindOrCreateChildNode(theTree, entry.Key).Command = new ScpiCommand(new ScpiParameter[0], entry.Value);
            }

            ScpiNode configure = ScpiUtil.FindOrCreateChildNode(theTree, ":CONFigure");
            DataElement name = new DataElement();
            configure.Query = new ScpiQuery(null, new QueryUIAction(new Func<string>(() => CurrentMeasurement.Name), null, name), new ScpiParameter(name));
            foreach (MeasurementBase measurement in _measurements)
            {
                ImmediateAction select = new ImmediateAction();
                select.CallbackDelegate = new Action(() => CurrentMeasurement = measurement);
                configure.AddChild(measurement.Name, new ScpiCommand(new ScpiParameter[0], select), null);
            }
        }

        /// <summary>The host's INITiate, PAUSe and RESume branch runs its measurement engine, which
        /// the stand-in does not have, so it adds nothing.</summary>
        protected void AddInitPauResCommands(ScpiTree theTree)
        {
        }
    }

    /// <summary>How a parameter is shared: its SCPI path, and the measurements it is not shared with.</summary>
    public class SharingInfo
    {
        /// <summary>The SCPI path and the two options are the host's own; the stand-in shares by key.</summary>
        public SharingInfo(string scpi, List<string> ignoredIn, bool option1 = false, bool option2 = false)
        {
            IgnoredIn = ignoredIn ?? new List<string>();
        }

        public List<string> IgnoredIn { get; }
    }

    /// <summary>Copies a shared parameter that one measurement sets to the application's others.</summary>
    public static class StateSharing
    {
        public static void Configure(IApplication app, Hashtable sharingTable)
        {
            ((ApplicationBase)app).ConfiguredSharing = sharingTable;
        }

        internal static void Share(MeasurementBase source, string key, object value)
        {
            ApplicationBase app = (ApplicationBase)source.Application;
            SharingInfo info = app.ConfiguredSharing?[key] as SharingInfo;
            if (info == null || info.IgnoredIn.Contains(source.Name))
            {
                return;
            }
            foreach (MeasurementBase measurement in app.Measurements)
            {
                if (measurement != source && !info.IgnoredIn.Contains(measurement.Name))
                {
                    measurement.Receive(key, value);
                }
            }
        }
    }
}
