/*
 * Registers the measurement application's parameters for sharing across measurements. The
 * constructor stores the host application and a caller-owned Hashtable, and builds three lists of
 * measurement names. AddCommonParams then fills the table with one SharingInfo per parameter name
 * and passes the filled table to StateSharing.Configure. Each entry pairs a remote-command path
 * with one of the three lists, so every parameter in a group refers to the same list instance.
 * AddCommonParams must be called after construction and at most once per table, because
 * Hashtable.Add rejects keys already present.
 */
using System.Collections;
using System.Collections.Generic;

using Agilent.SA.Application;
using Keysight.SA.Data;

namespace Agilent.SA.Mmr
{
    public class ParameterSharing
    {
        /// <summary>
        /// Keyed by parameter display name. The caller supplies it and this class does not create
        /// it, so entries added by AddCommonParams land in the caller's table.
        /// </summary>
        private Hashtable _sharingTable;
        private MmrApplication _application;
        /// <summary>
        /// Built once in the constructor and passed to every audio-related entry. The three lists
        /// overlap: FCOunter appears both here and in the non-power list.
        /// </summary>
        private List<string> _nonAudioMeasurements;
        private List<string> _audioMeasurements;
        private List<string> _nonPowerMeasurements;

        public ParameterSharing(IApplication theApp, Hashtable sharingTable)
		{
            // The cast throws InvalidCastException when theApp is not an MmrApplication, so this
            // class only works inside that application. A null theApp passes the cast and is
            // stored as null.
            _application = (MmrApplication)theApp;
			_sharingTable = sharingTable;

            // Audio params are ignored in these non-audio measurements
            _nonAudioMeasurements = new List<string>(){"TRFLevel", "RFPower", "FCOunter"};

            // RF params are ignored in these audio measurements
            _audioMeasurements = new List<string>() { "AUDFreq", "AUDLevel", "AUDDist", "AUDSinad" };

            // Power Meter params are ignored in these non-Power measurements
            _nonPowerMeasurements = new List<string>() { "AUDFreq", "AUDLevel", "AUDDist", "AUDSinad", "FCOunter"};
		}

        /// <summary>
        /// Hashtable.Add throws ArgumentException on a key already in the table. A second call on
        /// the same table, or a table that already holds any of these names, therefore stops at the
        /// first duplicate. The earlier entries stay in place and Configure is never reached.
        /// </summary>
        public void AddCommonParams()
        {
            // Audio input and audio diagnostic parameters are tied to the non-audio list.
            _sharingTable.Add("AudioAtten", new SharingInfo("[:SENSe]:MRECeive:AUDio:ATTenuation", _nonAudioMeasurements));
            _sharingTable.Add("AudioRange", new SharingInfo("[:SENSe]:MRECeive:ARANge", _nonAudioMeasurements));
            _sharingTable.Add("AudioInputRanging", new SharingInfo("[:SENSe]:MRECeive:AAUTo", _nonAudioMeasurements));
            _sharingTable.Add("AudioDcPath", new SharingInfo("[:SENSe]:MRECeive:ADCPath", _nonAudioMeasurements));
            _sharingTable.Add("DiagnosticsMaskState", new SharingInfo("DIAGnostic:AUDIO:MASK:STAT", _nonAudioMeasurements));
            _sharingTable.Add("DiagnosticsMaskCorr", new SharingInfo("DIAGnostic:AUDIO:MASK:CORR", _nonAudioMeasurements));
            // Decimation and AudioVrms are the only entries in this group that pass the two extra
            // arguments, true then false. The rest use the two-argument form.
            _sharingTable.Add("Decimation", new SharingInfo("DIAGnostic:AUDIO:DECimation", _nonAudioMeasurements, true, false));
            _sharingTable.Add("BebopLogState", new SharingInfo("DIAGnostic:AUDIO:BEBop:LOG[:STATe]", _nonAudioMeasurements));
            _sharingTable.Add("AudioVrms", new SharingInfo("DIAGnostic:AUDIO:VRMS", _nonAudioMeasurements, true, false));

            // Filters and de-emphasis follow the same audio grouping, except FilterType, which
            // passes null in place of a measurement list.
            _sharingTable.Add("HPFilter", new SharingInfo("[:SENSe]:MRECeive:HPFilter", _nonAudioMeasurements));
            _sharingTable.Add("LPFilter", new SharingInfo("[:SENSe]:MRECeive:LPFilter", _nonAudioMeasurements));
            _sharingTable.Add("BPFilter", new SharingInfo("[:SENSe]:MRECeive:BPFilter", _nonAudioMeasurements));
            _sharingTable.Add("Deemphasis", new SharingInfo("[:SENSe]:MRECeive:DEEMphasis", _nonAudioMeasurements));
            _sharingTable.Add("FilterType", new SharingInfo("[:SENSe]:MRECeive:FILTer:TYPE", null));

            // Frequency and RF front-end parameters are tied to the audio-measurement list.
            _sharingTable.Add("Center Frequency", new SharingInfo("[:SENSe]:FREQuency:CENTer", _audioMeasurements));
            _sharingTable.Add("Center Frequency Step", new SharingInfo("[:SENSe]:FREQuency:CENTer:STEP[:INCRement]", _audioMeasurements));
            _sharingTable.Add("Center Frequency Step State", new SharingInfo("[:SENSe]:FREQuency:CENTer:STEP:AUTO", _audioMeasurements));

            _sharingTable.Add("MmrRfInputAutoRange", new SharingInfo("[:SENSe]:MRECeive:RAUTo", _audioMeasurements));
            _sharingTable.Add("ExternalAttenuation", new SharingInfo("[:SENSe]:CORRection[:RF]:LOSS", _audioMeasurements));
            _sharingTable.Add("Mechanical Atten", new SharingInfo("[:SENSe]:POWer[:RF]:ATTenuation", _audioMeasurements));
            _sharingTable.Add("Preselector Adjust", new SharingInfo("[:SENSe]:POWer[:RF]:PADJust", _audioMeasurements));
            _sharingTable.Add("Internal Preamp", new SharingInfo("[:SENSe]:POWer[:RF]:GAIN[:STATe]", _audioMeasurements));
            _sharingTable.Add("Internal Preamp Band", new SharingInfo("[:SENSe]:POWer[:RF]:GAIN:BAND", _audioMeasurements));
            _sharingTable.Add("Microwave Path Control", new SharingInfo("[:SENSe]:POWer[:RF]:MW:PATH", _audioMeasurements));
            _sharingTable.Add("Microwave Preselector Bypass BWC", new SharingInfo("[:SENSe]:POWer[:RF]:MW:PRESelector[:STATe]", _audioMeasurements));

            // Power Meter
            _sharingTable.Add("PowerMeterAddress", new SharingInfo(":SYSTem:COMMunicate:PMETer:ADDRess", _nonPowerMeasurements));
            // Power-meter connection, identity and calibration-status parameters all use the
            // non-power list. That list holds the four audio measurements plus FCOunter.
            _sharingTable.Add("PowerMeterChannel", new SharingInfo(":SYSTem:COMMunicate:PMETer:CHANnel:SELect", _nonPowerMeasurements));
            _sharingTable.Add("PowerMeterResolution", new SharingInfo(":SYSTem:COMMunicate:PMETer:RESolution", _nonPowerMeasurements));
            _sharingTable.Add("PowerMeterTimeout", new SharingInfo(":SYSTem:COMMunicate:PMETer:TCONnect:TOUT", _nonPowerMeasurements));
            _sharingTable.Add("PowerMeterModelNumber", new SharingInfo(":SYSTem:COMMunicate:PMETer:MODel", _nonPowerMeasurements));
            _sharingTable.Add("PowerMeterSerialNumber", new SharingInfo(":SYSTem:COMMunicate:PMETer:SNUMber", _nonPowerMeasurements));
            _sharingTable.Add("PowerMeterFwVersion", new SharingInfo(":SYSTem:COMMunicate:PMETer:FW:VERSion", _nonPowerMeasurements));
            _sharingTable.Add("PowerMeterOption", new SharingInfo(":SYSTem:COMMunicate:PMETer:OPTions", _nonPowerMeasurements));
            _sharingTable.Add("PowerMeterNeedsZero", new SharingInfo(":CALibration:PMETer:NZERo", _nonPowerMeasurements));
            _sharingTable.Add("PowerMeterNeedsCal", new SharingInfo(":CALibration:PMETer:NCAL", _nonPowerMeasurements));

            // Power-sensor parameters use the same non-power list as the power-meter entries
            // above.
            _sharingTable.Add("PowerSensorModelNumber", new SharingInfo(":SYSTem:PSENsor:MNUMber", _nonPowerMeasurements));
            _sharingTable.Add("PowerSensorOption", new SharingInfo(":SYSTem:PSENsor:OPTion", _nonPowerMeasurements));
            _sharingTable.Add("PowerSensorSerialNumber", new SharingInfo(":SYSTem:PSENsor:SNUMber", _nonPowerMeasurements));
            _sharingTable.Add("PowerSensorCalDate", new SharingInfo(":SYSTem:PSENsor:DDATe", _nonPowerMeasurements));
            _sharingTable.Add("PowerSensorCalTime", new SharingInfo("", _nonPowerMeasurements));
            _sharingTable.Add("PowerSensorCalDateTime", new SharingInfo(":SYSTem:PSENsor:DDATe:STRing", _nonPowerMeasurements));
            _sharingTable.Add("PowerSensorRefCf", new SharingInfo(":SYSTem:PSENsor:RCFactor", _nonPowerMeasurements));
            _sharingTable.Add("PowerSensorCfFreq", new SharingInfo(":SYSTem:CFACtor:FREQuency", _nonPowerMeasurements));
            _sharingTable.Add("PowerSensorCfData", new SharingInfo(":SYSTem:CFACtor[:DATA]", _nonPowerMeasurements));

            // Reached only after every Add above succeeds. Configure therefore receives the table
            // with all these entries, together with whatever the caller had already put there.
            StateSharing.Configure(_application, _sharingTable);
        }
    }
}
