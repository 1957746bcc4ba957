using System;
using System.Collections.Generic;

using Agilent.SA.Application;
using Agilent.SA.InstInterfaces;

using Xsa.Measurement.Core;

using Keysight.SA.Data;

namespace Agilent.SA.Measurements
{
    /// <summary>
    /// A measurement that works with the external power meter and its sensor: it zeroes and
    /// calibrates the meter and keeps the sensor's cal factor table.
    /// </summary>
    public abstract class PowerMeterMeasurement : MeasurementBase
    {
        private const string CalFactorFrequencies = "PowerSensorCfFreq";
        private const string CalFactors = "PowerSensorCfData";

        // The power sensor parameters that ParameterSharing shares, the cal factor table included.
        private static readonly string[] PowerSensorParameters =
        {
            "PowerSensorModelNumber", "PowerSensorOption", "PowerSensorSerialNumber", "PowerSensorCalDate",
            "PowerSensorCalTime", "PowerSensorCalDateTime", "PowerSensorRefCf", CalFactorFrequencies, CalFactors
        };

        // 1 when the last try succeeded, 0 when it failed or there was none.
        private int _zeroState;
        private int _calState;

        protected PowerMeterMeasurement(IApplication app, MeasConfig config, string name)
            : base(app, config, name)
        {
        }

        public void ZeroPowerMeter()
        {
            _zeroState = RunPowerMeter(powerMeter => powerMeter.Zero());
        }

        public void CalPowerMeter()
        {
            _calState = RunPowerMeter(powerMeter => powerMeter.Calibrate());
        }

        public void ZeroAndCalPowerMeter()
        {
            ZeroPowerMeter();
            CalPowerMeter();
        }

        public void GetZeroPowerMeter(out int success)
        {
            success = _zeroState;
        }

        public void GetCalPowerMeter(out int success)
        {
            success = _calState;
        }

        public void GetZeroAndCalPowerMeter(out ListValue success)
        {
            success = new ListValue(new[] { _zeroState, _calState });
        }

        /// <summary>Adds the list's frequency, factor pairs after the cal factor table.</summary>
        public void AppendCalFactor(ListValue list)
        {
            SetCalFactor(CalFactorTable(CalFactorFrequencies), CalFactorTable(CalFactors), list);
        }

        /// <summary>Puts the list's frequency, factor pairs in place of the cal factor table.</summary>
        public void ReplaceCalFactor(ListValue list)
        {
            SetCalFactor(new double[0], new double[0], list);
        }

        public void ClearCalFactor()
        {
            this[CalFactorFrequencies] = null;
            this[CalFactors] = null;
        }

        public void ClearPowerSensorData()
        {
            foreach (string key in PowerSensorParameters)
            {
                this[key] = null;
            }
        }

        private static int RunPowerMeter(Func<IPowerMeter, bool> step)
        {
            IPowerMeter powerMeter = InstrumentServiceProvider.GetService<IPowerMeter>();
            return powerMeter != null && step(powerMeter) ? 1 : 0;
        }

        private double[] CalFactorTable(string key)
        {
            return (double[])this[key] ?? new double[0];
        }

        private void SetCalFactor(double[] frequencies, double[] factors, ListValue list)
        {
            if (list.Values.Length % 2 != 0)
            {
                throw new ArgumentException("Cal factor list needs frequency, factor pairs");
            }
            List<double> newFrequencies = new List<double>(frequencies);
            List<double> newFactors = new List<double>(factors);
            for (int i = 0; i < list.Values.Length; i += 2)
            {
                newFrequencies.Add(Convert.ToDouble(list.Values.GetValue(i)));
                newFactors.Add(Convert.ToDouble(list.Values.GetValue(i + 1)));
            }
            this[CalFactorFrequencies] = newFrequencies.ToArray();
            this[CalFactors] = newFactors.ToArray();
        }
    }
}
