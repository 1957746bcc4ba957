/*
 * Defines a hosted analyzer application that builds its measurements, registers instrument
 * commands and sends power-meter and cal-factor requests to whichever measurement is active. The
 * constructor names the application and registers the immediate SCPI actions. Initialize must run
 * its base first. It then overrides one platform setting, creates the measurements with a
 * versioned name and links their common parameters. AddScpi attaches the query and list-command
 * branches. Each power-meter callback compares CurrentMeasurement against the same three
 * measurement fields, so the result depends on which of them is active when the command arrives.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Agilent.SA.Compatibility;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Utils;

using Agilent.SA.Application;
using Agilent.SA.Measurements.Trfl;

using Agilent.SA.Measurements.RfPower;

using Agilent.SA.Measurements.Audio;
using Agilent.SA.Measurements.FreqCounter;

using Xsa.Measurement.Core;

using Keysight.Ccl.Api.UI;
using Keysight.Ccl.Api.UI.UIAdapters;
using Keysight.Ccl.Api.UI.Scpi;
using Keysight.SA.Data;

namespace Agilent.SA.Mmr
{
    public class MmrApplication : ApplicationBase
    {
        #region -- Members
        /// <summary>
        /// Measurement fields are assigned only inside Initialize through the Add methods. The
        /// dispatch methods below compare CurrentMeasurement against the three power-capable ones
        /// here, in this order.
        /// </summary>
        TunedRfLvlMeasurement _trflMeasurement;
        TrackingTunedRfMeasurement _trackingTrfMeasurement;
        RfPowerMeasurement _rfPowerMeasurement;

        /// <summary>
        /// The audio fields are assigned only when audio input is licensed. Otherwise they stay at
        /// their default, and nothing in this class reads them.
        /// </summary>
        AudioFreqMeasurement _audioFreqMeasurement;
        AudioAcLevelMeasurement _audioAcLevelMeasurement;
        AudioDistortionMeasurement _audioDistortionMeasurement;
        AudioSinadMeasurement _audioSinadMeasurement;
        /// <summary>
        /// The frequency counter is not part of the power-meter dispatch, so power-meter commands
        /// do nothing while it is active, and queries report 0.
        /// </summary>
        FreqCounterMeasurement _freqCounterMeasurement;
        #endregion

        #region -- Constructor
        /// <summary>
        /// The immediate actions are registered here, before Initialize has created any
        /// measurement. Their callbacks read the measurement fields only when a command is actually
        /// executed.
        /// </summary>
        public MmrApplication()
        {
            // Assign Application Name
            this.ApplicationName = "Mmr";

            // Install Application Data Objects, such as SCPI
            InitializeDataObjects();
        }
        #endregion

        #region -- ApplicationBase Overrides --


        /// <summary>
        /// This method installs menu, sets the application name defined above, 
        /// and switches in the measurement pointed to by the measurement name defined above.
        /// </summary>
        /// <param name="appInfo">The application appinfo.</param>
        /// <param name="measName">The last measurement name.</param>
        public override void Initialize(IApplicationInfo appInfo, string measName)
        {
            // Allows the app to install app menu to be displayed and other SA functions, must be done 1st
            base.Initialize(appInfo, measName);

            // turn off the voltage bias to the path components,(yig and fref filters) for all apps(except CXA) at start
            DisabledLowPathNoise();

            // Uses Assembly version to set app ID; if assembly version=1.0.0.0, this will set
            // Mmr1.0 in the capabilities string.
            AssemblySettings settings = new AssemblySettings();
            // base.ApplicationName is "Mmr" from the constructor, and the version is appended with
            // no separator. Each Add method receives this combined string as appName, not the bare
            // name.
            string appVersion = settings["ApplicationVersion"];
            string strVersion = base.ApplicationName + appVersion;

            // Create the measurement(s) for this application and
            // pass the app name to each Measurement, so they can use registry keys as needed
            AddTrflMeasurement(strVersion);
            // Every Add method follows the same order: construct with this application and a
            // config, call ConstructRelationWithMac with the versioned name, then AddMeasurement.
            AddRfPowerMeasurement(strVersion);
            AddFreqCounterMeasurement(strVersion);
            // Audio measurements are only created when the license check passes, so their fields
            // can remain unset for the life of the application.
            if (IoUtils.AudioInputIsLicensed)
            {
                AddAudioMeasurements(strVersion);
            }

            // set the default count active measurement
            base.SetDefaultOrSelectedMeasurement(_trflMeasurement, measName);

            // Placed after every AddMeasurement call, so any measurement the sharing setup reaches
            // through this application is already registered.
            InitializeParameterSharing();
        }

        /// <summary>
        /// Binds five SCPI command paths to parameterless callbacks. Each callback runs when its
        /// command is received and forwards to the active measurement.
        /// </summary>
        private void InitializeDataObjects()
        {
            // Immediate Actions
            var zeroAct = new ImmediateAction();
            zeroAct.CallbackDelegate = new Action(ZeroPowerMeter);
            ScpiExtender.SetImmediateActionCommand(zeroAct, ":CALibration:PMETer:ZERO");

            var calAct = new ImmediateAction();
            calAct.CallbackDelegate = new Action(CalPowerMeter);
            ScpiExtender.SetImmediateActionCommand(calAct, ":CALibration:PMETer:CALibrate");

            // A single command that asks the active measurement to zero and then calibrate,
            // through ZeroAndCalPowerMeter below.
            var zeroAndCalAct = new ImmediateAction();
            zeroAndCalAct.CallbackDelegate = new Action(ZeroAndCalPowerMeter);
            ScpiExtender.SetImmediateActionCommand(zeroAndCalAct, ":CALibration:PMETer:ZCALibrate");

            // Clear power sensor data.
            var clearAct = new ImmediateAction();
            clearAct.CallbackDelegate = new Action(ClearPowerSensorData);
            ScpiExtender.SetImmediateActionCommand(clearAct, ":SYSTem:PSENsor:CLR");

            // Clear calibration factor data.
            var clearCalFactorAct = new ImmediateAction();
            clearCalFactorAct.CallbackDelegate = new Action(ClearCalFactor);
            ScpiExtender.SetImmediateActionCommand(clearCalFactorAct, ":SYSTem:CFACtor:DALL");
        }

        /// <summary>
        /// Disable low band switch
        /// </summary>
        /// 
        private void DisabledLowPathNoise()
        {
            // Reads the platform database from the system-wide data service, then writes an
            // adjusted copy into this application's own DataDictionary.
            ISystemDataService sysDataSvc = InstrumentServiceProvider.GetService<ISystemDataService>();
            Hashtable platformDatabase = sysDataSvc.DataDictionary.SafeGet<Hashtable>("PlatformDatabase");

            // The clone keeps the system service's table unchanged. Hashtable.Clone is shallow, so
            // only the bypass entry differs, and all other values are the same references.
            Hashtable cloneData = (Hashtable)platformDatabase.Clone();

            // The key is only overwritten when it already exists. No entry is added on platforms
            // whose database lacks it.
            if (cloneData.Contains(@"LowBand Switch Bypass"))
            {
                cloneData[@"LowBand Switch Bypass"] = false;
            }

            // Stored under the same "PlatformDatabase" key, so this application's lookups see the
            // bypass turned off.
            this.DataDictionary["PlatformDatabase"] = cloneData;
        }

        /// <summary>
        /// Sets up the tuned RF level measurements.
        /// </summary>
        /// <param name="appName">The name of the application.</param>
        private void AddTrflMeasurement(string appName)
        {
            // Each tuned RF measurement gets its own new MeasConfig instance, unlike the audio
            // set, which shares one.
            _trflMeasurement = new TunedRfLvlMeasurement(this, new MeasConfig());
            _trflMeasurement.ConstructRelationWithMac(appName);
            AddMeasurement(_trflMeasurement);

            _trackingTrfMeasurement = new TrackingTunedRfMeasurement(this, new MeasConfig());
            _trackingTrfMeasurement.ConstructRelationWithMac(appName);
            AddMeasurement(_trackingTrfMeasurement);
        }

        private void AddRfPowerMeasurement(string appName)
        {
            _rfPowerMeasurement = new RfPowerMeasurement(this, new MeasConfig());
            _rfPowerMeasurement.ConstructRelationWithMac(appName);
            AddMeasurement(_rfPowerMeasurement);
        }

        private void AddFreqCounterMeasurement(string appName)
        {
            _freqCounterMeasurement = new FreqCounterMeasurement(this, new MeasConfig());
            _freqCounterMeasurement.ConstructRelationWithMac(appName);
            AddMeasurement(_freqCounterMeasurement);
        }

        /// <summary>
        /// Sets up audio measurements for Application.
        /// </summary>
        /// <param name="appName">The name of the application.</param>
        private void AddAudioMeasurements(string appName)
        {
            // One config object is passed to all four audio measurements, with SupportAudioInput
            // set. A change made to it through any of them is seen by all four.
            var configAudio = new MeasConfig();
            configAudio.SupportAudioInput = true;

            _audioFreqMeasurement = new AudioFreqMeasurement(this, configAudio);
            _audioFreqMeasurement.ConstructRelationWithMac(appName);
            AddMeasurement(_audioFreqMeasurement);

            _audioAcLevelMeasurement = new AudioAcLevelMeasurement(this, configAudio);
            _audioAcLevelMeasurement.ConstructRelationWithMac(appName);
            AddMeasurement(_audioAcLevelMeasurement);

            _audioDistortionMeasurement = new AudioDistortionMeasurement(this, configAudio);
            _audioDistortionMeasurement.ConstructRelationWithMac(appName);
            AddMeasurement(_audioDistortionMeasurement);

            _audioSinadMeasurement = new AudioSinadMeasurement(this, configAudio);
            _audioSinadMeasurement.ConstructRelationWithMac(appName);
            AddMeasurement(_audioSinadMeasurement);
        }

        /// <summary>
        /// Initialize parameter sharing between Trfl and Rf Power measurement.
        /// </summary>
        private void InitializeParameterSharing()
        {
            // Built from this application and the shared table, then AddCommonParams links the
            // common parameters across the registered measurements.
            ParameterSharing shareParameter = new ParameterSharing(this, _sharingTable);
            shareParameter.AddCommonParams();
        }

        #region -- SCPI Handling --

        /// <summary>
        /// Adds the SCPI Command - Query tree ..
        /// Note that the only time that this method is called is from the 
        /// SCPI mode that is activated when BOTH FW and Scpi modes are true.
        /// In this case, the activation results in ScpiService calling this 
        /// method once for the active application.
        /// </summary>
        /// <param name="theTree">The ScpiTree to add commands to.</param>
        protected override void AddScpi(ScpiTree theTree)
        {
            // Base grammar is added first, then the init/pause/resume branch, then the power-meter
            // queries and the sensor cal-factor commands.
            base.AddScpi(theTree);

            // Need to add a branch to the tree for Emulation
            base.AddInitPauResCommands(theTree);

            CreatePowerMeterGrammar(theTree);

            CreatePowerSensorGrammar(theTree);
        }

        /// <summary>
        /// These signatures match the Get methods below, letting QueryUIAction fill the response
        /// data element through an out argument.
        /// </summary>
        private delegate void PowerMeterQueryDelegate(out int val);

        private delegate void PowerMeterListQueryDelegate(out ListValue val);

        /// <summary>
        /// Creates grammar for power meter commands and queries.
        /// </summary>
        /// <param name="theTree">The ScpiTree to add commands to.</param>
        private void CreatePowerMeterGrammar(ScpiTree theTree)
        {
            // One data element with initial value 1 is shared by both single-value queries.
            // QueryUIAction writes the delegate's out value into it, and param formats it as the
            // reply.
            IntDataElement src = new IntDataElement(1);
            ScpiNumericParameter<int> param = new ScpiNumericParameter<int>(src);

            // :CALibration:PMETer:ZERO:STATe?
            QueryUIAction action = new QueryUIAction(new PowerMeterQueryDelegate(GetZeroPowerMeter), null, src);
            ScpiQuery query = new ScpiQuery(null, action, param);
            // The node path matches the ZERO immediate action registered in InitializeDataObjects,
            // so STATe? is added as a child under that existing branch.
            ScpiNode node = ScpiUtil.FindOrCreateChildNode(theTree, ":CALibration:PMETer:ZERO");
            node.AddChild("STATe", null, query);

            // :CALibration:PMETer:CAL:STATe?
            action = new QueryUIAction(new PowerMeterQueryDelegate(GetCalPowerMeter), null, src);
            query = new ScpiQuery(null, action, param);
            // This query branch uses the path segment CAL, while the immediate action above was
            // registered at CALibrate.
            node = ScpiUtil.FindOrCreateChildNode(theTree, ":CALibration:PMETer:CAL");
            node.AddChild("STATe", null, query);

            // The zero-and-cal query returns a list, starting as an empty int array and printed
            // element by element as decimal integers.
            ListParameter paramList = new ListParameter(new ListDataElement(new ListValue(new int[0])));
            paramList.OutputFormat = ListResponseFormat.ListElements;
            paramList.OutputParameter = new DecimalNumericParameter<int>(new IntDataElement(0));

            // :CALibration:PMETer:ZCAL:STATe?
            action = new QueryUIAction(new PowerMeterListQueryDelegate(GetZeroAndCalPowerMeter), null, paramList.DataElement);
            query = new ScpiQuery(null, action, paramList);
            node = ScpiUtil.FindOrCreateChildNode(theTree, ":CALibration:PMETer:ZCAL");
            node.AddChild("STATe", null, query);
        }

        /// <summary>
        /// The first of the three measurement fields that equals CurrentMeasurement answers the
        /// query. When none matches, for example while an audio measurement is active, success is
        /// 0.
        /// </summary>
        private void GetZeroPowerMeter(out int success)
        {
            if (CurrentMeasurement == _trflMeasurement)
            {
                _trflMeasurement.GetZeroPowerMeter(out success);
            }
            else if (CurrentMeasurement == _trackingTrfMeasurement)
            {
                _trackingTrfMeasurement.GetZeroPowerMeter(out success);
            }
            else if (CurrentMeasurement == _rfPowerMeasurement)
            {
                _rfPowerMeasurement.GetZeroPowerMeter(out success);
            }
            else
            {
                success = 0;
            }
        }

        private void GetCalPowerMeter(out int success)
        {
            if (CurrentMeasurement == _trflMeasurement)
            {
                _trflMeasurement.GetCalPowerMeter(out success);
            }
            else if (CurrentMeasurement == _trackingTrfMeasurement)
            {
                _trackingTrfMeasurement.GetCalPowerMeter(out success);
            }
            else if (CurrentMeasurement == _rfPowerMeasurement)
            {
                _rfPowerMeasurement.GetCalPowerMeter(out success);
            }
            else
            {
                success = 0;
            }
        }

        /// <summary>
        /// Same dispatch as the single-value queries, but the result is a list. The fallback 0 is
        /// assigned through ListValue's conversion from int.
        /// </summary>
        private void GetZeroAndCalPowerMeter(out ListValue success)
        {
            if (CurrentMeasurement == _trflMeasurement)
            {
                _trflMeasurement.GetZeroAndCalPowerMeter(out success);
            }
            else if (CurrentMeasurement == _trackingTrfMeasurement)
            {
                _trackingTrfMeasurement.GetZeroAndCalPowerMeter(out success);
            }
            else if (CurrentMeasurement == _rfPowerMeasurement)
            {
                _rfPowerMeasurement.GetZeroAndCalPowerMeter(out success);
            }
            else
            {
                success = 0;
            }
        }

        /// <summary>
        /// Command callbacks have no result. When the active measurement is not one of the three
        /// power-capable fields, the call does nothing.
        /// </summary>
        private void ZeroPowerMeter()
        {
            if (CurrentMeasurement == _trflMeasurement)
            {
                _trflMeasurement.ZeroPowerMeter();
            }
            else if (CurrentMeasurement == _trackingTrfMeasurement)
            {
                _trackingTrfMeasurement.ZeroPowerMeter();
            }
            else if (CurrentMeasurement == _rfPowerMeasurement)
            {
                _rfPowerMeasurement.ZeroPowerMeter();
            }
        }

        private void CalPowerMeter()
        {
            if (CurrentMeasurement == _trflMeasurement)
            {
                _trflMeasurement.CalPowerMeter();
            }
            else if (CurrentMeasurement == _trackingTrfMeasurement)
            {
                _trackingTrfMeasurement.CalPowerMeter();
            }
            else if (CurrentMeasurement == _rfPowerMeasurement)
            {
                _rfPowerMeasurement.CalPowerMeter();
            }
        }

        private void ZeroAndCalPowerMeter()
        {
            if (CurrentMeasurement == _trflMeasurement)
            {
                _trflMeasurement.ZeroAndCalPowerMeter();
            }
            else if (CurrentMeasurement == _trackingTrfMeasurement)
            {
                _trackingTrfMeasurement.ZeroAndCalPowerMeter();
            }
            else if (CurrentMeasurement == _rfPowerMeasurement)
            {
                _rfPowerMeasurement.ZeroAndCalPowerMeter();
            }
        }

        /// <summary>
        /// Reached through :SYSTem:PSENsor:CLR. It uses the same three-way dispatch on the active
        /// measurement.
        /// </summary>
        private void ClearPowerSensorData()
        {
            if (CurrentMeasurement == _trflMeasurement)
            {
                _trflMeasurement.ClearPowerSensorData();
            }
            else if (CurrentMeasurement == _trackingTrfMeasurement)
            {
                _trackingTrfMeasurement.ClearPowerSensorData();
            }
            else if (CurrentMeasurement == _rfPowerMeasurement)
            {
                _rfPowerMeasurement.ClearPowerSensorData();
            }
        }

        /// <summary>
        /// Reached through :SYSTem:CFACtor:DALL and clears the active measurement's cal-factor
        /// data.
        /// </summary>
        private void ClearCalFactor()
        {
            if (CurrentMeasurement == _trflMeasurement)
            {
                _trflMeasurement.ClearCalFactor();
            }
            else if (CurrentMeasurement == _trackingTrfMeasurement)
            {
                _trackingTrfMeasurement.ClearCalFactor();
            }
            else if (CurrentMeasurement == _rfPowerMeasurement)
            {
                _rfPowerMeasurement.ClearCalFactor();
            }
        }

        /// <summary>
        /// Called by :SYSTem:CFACtor:NPS with the parsed list. It adds the values to the active
        /// measurement's cal factors.
        /// </summary>
        private void AppendCalFactor(ListValue list)
        {
            if (CurrentMeasurement == _trflMeasurement)
            {
                _trflMeasurement.AppendCalFactor(list);
            }
            else if (CurrentMeasurement == _trackingTrfMeasurement)
            {
                _trackingTrfMeasurement.AppendCalFactor(list);
            }
            else if (CurrentMeasurement == _rfPowerMeasurement)
            {
                _rfPowerMeasurement.AppendCalFactor(list);
            }
        }

        /// <summary>
        /// Called by :SYSTem:CFACtor:RST with the parsed list. It passes the values to the active
        /// measurement's ReplaceCalFactor.
        /// </summary>
        private void ReplaceCalFactor(ListValue list)
        {
            if (CurrentMeasurement == _trflMeasurement)
            {
                _trflMeasurement.ReplaceCalFactor(list);
            }
            else if (CurrentMeasurement == _trackingTrfMeasurement)
            {
                _trackingTrfMeasurement.ReplaceCalFactor(list);
            }
            else if (CurrentMeasurement == _rfPowerMeasurement)
            {
                _rfPowerMeasurement.ReplaceCalFactor(list);
            }
        }

        /// <summary>
        /// Creates grammar for power sensor commands and queries.
        /// </summary>
        /// <param name="theTree">The ScpiTree to add commands to.</param>
        private void CreatePowerSensorGrammar(ScpiTree theTree)
        {
            CommandUIAction action;

            // This is used for the values in the SENSor cal factor array.
            DecimalNumericParameter calFactorParam = new DecimalNumericParameter(new DoubleDataElement(0, AccuracyFactory.Relative(10)));
            // Both cal-factor commands share this list element. The parsed input lands here and is
            // then handed to the bound delegate as its ListValue argument.
            ListDataElement sourceCalFactor = new ListDataElement(new ListValue(new double[0]));

            // Each list item is parsed with calFactorParam, so entries are read as double values.
            ListParameter paramListCalFactor = new ListParameter(sourceCalFactor, calFactorParam);

            // Only ASCII list input is enabled here, and binary block input is turned off.
            paramListCalFactor.EnableAsciiListInput = true;
            paramListCalFactor.EnableBlockInput = false;
            paramListCalFactor.DoLittleEndian = false;
            paramListCalFactor.OutputFormat = ListResponseFormat.ListElements;
            paramListCalFactor.BlockElementType = typeof(byte);

            ScpiCommand command;

            // :SYSTem:CFACtor:NPS - Delegate AppendCalFactor
            action = new CommandUIAction(new Action<ListValue>(AppendCalFactor), null, sourceCalFactor);
            command = new ScpiCommand(new ScpiParameter[] { paramListCalFactor }, action);
            // The same node receives both NPS and RST. It sits on the :SYSTem:CFACtor branch that
            // also carries the DALL immediate action.
            ScpiNode nodeCalFactor = ScpiUtil.FindOrCreateChildNode(theTree, ":SYSTem:CFACtor");
            nodeCalFactor.AddChild("NPS", command, null);

            // :SYSTem:CFACtor:RST - Delegate ReplaceCalFactor
            action = new CommandUIAction(new Action<ListValue>(ReplaceCalFactor), null, sourceCalFactor);
            // The command reuses the same parameter object and source element as NPS, differing
            // only in the delegate it triggers.
            command = new ScpiCommand(new ScpiParameter[] { paramListCalFactor }, action);
            nodeCalFactor.AddChild("RST", command, null);
        }
        #endregion
        #endregion

        #region -- Main --
        /// <summary>
        /// Main only shows a message, because the application is loaded and initialized by its
        /// host, not run on its own.
        /// </summary>
        [STAThread]
        static void Main()
        {
            MessageBox.Show("Mmr Application must be launched from xSA.exe");
        }
        #endregion
    }
}
