/*
 * Tests that drive the power-meter zero and calibrate commands and the sensor cal-factor table
 * through the SCPI tree. A counting fake meter is registered as a service before Load, so the test
 * can see how many meter calls each command makes. Zero and calibrate states are kept per
 * measurement; the ZCAL state query returns both flags as "zero,cal". Cal-factor commands edit a
 * frequency/data table that is shared by the measurements that take part in sharing. FCOunter does
 * not take part, so commands issued while it is active leave the meter and the table alone.
 */
using System;
using System.Linq;

using Agilent.SA.Application;
using Agilent.SA.InstInterfaces;
using Keysight.Ccl.Api.UI.Scpi;
using Xsa;
using Xunit;

namespace Mmr.Tests
{
    public class PowerMeterTests
    {
        /// <summary>
        /// Both meter operations bump one counter, so Calls is the total number of meter calls. The
        /// return value is set by Succeeds.
        /// </summary>
        private class CountingPowerMeter : IPowerMeter
        {
            public int Calls;
            public bool Succeeds = true;

            public bool Zero() { Calls++; return Succeeds; }

            public bool Calibrate() { Calls++; return Succeeds; }
        }

        /// <summary>
        /// Registration happens in this order: core services, then the meter (null stands for no
        /// meter), then Load(null) and the SCPI tree.
        /// </summary>
        private static ScpiTree Start(IPowerMeter powerMeter, out ApplicationBase app)
        {
            Host.RegisterServices();
            InstrumentServiceProvider.AddService(powerMeter);
            app = Host.Load(null);
            return app.BuildScpiTree();
        }

        [Fact]
        public void ZeroAndCalibrateReachTheActiveMeasurementsMeter()
        {
            CountingPowerMeter powerMeter = new CountingPowerMeter();
            ApplicationBase app;
            ScpiTree tree = Start(powerMeter, out app);

            // A measurement reports 0 until a calibration succeeds.
            Assert.Equal("0", tree.Execute(":CAL:PMET:CAL:STAT?"));
            tree.Execute(":CALibration:PMETer:ZERO");
            // Commands match in short or long form and ignore case.
            Assert.Equal("1", tree.Execute(":cal:pmet:zero:state?"));
            tree.Execute(":CAL:PMET:ZCAL");
            Assert.Equal("1,1", tree.Execute(":CAL:PMET:ZCALibrate:STAT?"));
            // Three calls: one from ZERO, then zero and calibrate from ZCAL.
            Assert.Equal(3, powerMeter.Calls);

            // The states belong to the measurement: another one reads 0 until it tries.
            tree.Execute(":CONF:TTRF");
            Assert.Equal("0,0", tree.Execute(":CAL:PMET:ZCAL:STAT?"));

            // FCOunter has no meter: ZCAL makes no call, so Calls stays 3 and both states stay 0.
            tree.Execute(":CONF:FCO");
            tree.Execute(":CAL:PMET:ZCAL");
            Assert.Equal("0", tree.Execute(":CAL:PMET:ZERO:STAT?"));
            Assert.Equal("0", tree.Execute(":CAL:PMET:ZCAL:STAT?"));
            Assert.Equal(3, powerMeter.Calls);
        }

        [Fact]
        public void FailedOrMissingMeterLeavesStateZero()
        {
            ApplicationBase app;
            // When the meter reports failure, both flags stay 0, the same as with no meter.
            ScpiTree tree = Start(new CountingPowerMeter { Succeeds = false }, out app);
            tree.Execute(":CAL:PMET:ZCAL");
            Assert.Equal("0,0", tree.Execute(":CAL:PMET:ZCAL:STAT?"));

            tree = Start(null, out app);
            tree.Execute(":CAL:PMET:ZERO");
            Assert.Equal("0", tree.Execute(":CAL:PMET:ZERO:STAT?"));
        }

        [Fact]
        public void CalFactorCommandsEditTheSharedTableOfTheActiveMeasurement()
        {
            ApplicationBase app;
            ScpiTree tree = Start(new CountingPowerMeter(), out app);
            var measurements = app.Measurements.ToDictionary(m => m.Name);
            tree.Execute(":CONF:RFP");

            // NPS takes frequency/data pairs and adds them to the table. After these two commands
            // it holds three entries, visible from RFPower and TRFLevel alike.
            tree.Execute(":SYST:CFAC:NPS 1e9,0.98");
            tree.Execute(":SYST:CFAC:NPS 2e9,0.95,3e9,0.9");
            Assert.Equal(new[] { 1e9, 2e9, 3e9 }, measurements["RFPower"]["PowerSensorCfFreq"]);
            Assert.Equal(new[] { 0.98, 0.95, 0.9 }, measurements["TRFLevel"]["PowerSensorCfData"]);
            Assert.Null(measurements["FCOunter"]["PowerSensorCfFreq"]);

            // RST clears the table first and then writes the given pairs.
            tree.Execute(":SYST:CFAC:RST 5e9,0.8");
            Assert.Equal(new[] { 5e9 }, measurements["RFPower"]["PowerSensorCfFreq"]);
            Assert.Equal(new[] { 0.8 }, measurements["RFPower"]["PowerSensorCfData"]);

            // An odd count of values throws, and the table is left as it was.
            Assert.Throws<ArgumentException>(() => tree.Execute(":SYST:CFAC:NPS 1e9,0.98,2e9"));
            Assert.Equal(new[] { 5e9 }, measurements["RFPower"]["PowerSensorCfFreq"]);

            // With FCOunter active, DALL and RST do not touch the shared table.
            tree.Execute(":CONF:FCO");
            tree.Execute(":SYST:CFAC:DALL");
            tree.Execute(":SYST:CFAC:RST 7e9,0.7");
            Assert.Equal(new[] { 5e9 }, measurements["RFPower"]["PowerSensorCfFreq"]);

            tree.Execute(":CONF:TRFL");
            tree.Execute(":SYST:CFAC:DALL");
            Assert.Null(measurements["RFPower"]["PowerSensorCfData"]);

            tree.Execute(":SYST:CFAC:NPS 1e9,0.98");
            measurements["TRFLevel"]["PowerSensorSerialNumber"] = "MY123";
            // PSEN:CLR clears both the cal-factor table and the sensor serial number.
            tree.Execute(":SYST:PSEN:CLR");
            Assert.Null(measurements["RFPower"]["PowerSensorCfFreq"]);
            Assert.Null(measurements["RFPower"]["PowerSensorSerialNumber"]);
        }
    }
}
