/*
 * Tests that load the application through Host and check its name, its four measurements and their
 * AppId, the selection made by the name passed to Load, its copy of the platform database, how
 * parameters are shared between measurements and how the audio measurements are built. Each test
 * calls Host.RegisterServices before Host.Load, because the measurements read services registered
 * there. The assembly attribute runs tests one at a time, since one test replaces the platform
 * database held by the service provider.
 */
using System.Collections;
using System.Linq;

using Agilent.SA.Application;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Mmr;
using Keysight.Ccl.Api.UI.Scpi;
using Xsa;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Mmr.Tests
{
    /// <summary>
    /// Each test builds a fresh application instead of sharing one from a fixture.
    /// </summary>
    public class ApplicationTests
    {
        [Fact]
        public void HostStartNamesTheApplicationAddsMeasurementsAndSelectsTheNamedOne()
        {
            // Services must be registered before Load, since the platform database is read from
            // ISystemDataService.
            Host.RegisterServices();
            ApplicationBase app = Host.Load("RFPower");
            ScpiTree tree = app.BuildScpiTree();

            Assert.Equal("Mmr", app.ApplicationName);
            // Load adds exactly these four, in this order; the audio measurements are not among
            // them.
            Assert.Equal(new[] { "TRFLevel", "TTRFlevel", "RFPower", "FCOunter" }, app.Measurements.Select(m => m.Name));
            Assert.All(app.Measurements, m => Assert.Equal("Mmr1.0", m.AppId));
            // The name passed to Load becomes the current measurement, which the configure query
            // reports.
            Assert.Equal("RFPower", tree.Execute(":CONFigure?"));
            foreach (string action in new[] { ":CAL:PMET:ZERO", ":CAL:PMET:CAL", ":CAL:PMET:ZCAL", ":SYST:PSEN:CLR", ":SYST:CFAC:DALL" })
            {
                // Each action command runs and returns no reply, since only queries return text.
                Assert.Null(tree.Execute(action));
            }

            Hashtable platform = InstrumentServiceProvider.GetService<ISystemDataService>().DataDictionary["PlatformDatabase"] as Hashtable;
            // The application holds its own table: it stores false for the bypass key while the
            // platform's table keeps true, so editing one does not change the other.
            Assert.Equal(false, ((Hashtable)app.DataDictionary["PlatformDatabase"])["LowBand Switch Bypass"]);
            Assert.Equal(true, platform["LowBand Switch Bypass"]);

            // An unknown name falls back to the first measurement added.
            Assert.Equal("TRFLevel", Host.Load("NoSuchMeas").CurrentMeasurement.Name);
        }

        [Fact]
        public void PlatformWithoutBypassKeyGetsNone()
        {
            Host.RegisterServices();
            // The empty table replaces the platform database before Load reads it.
            InstrumentServiceProvider.GetService<ISystemDataService>().DataDictionary["PlatformDatabase"] = new Hashtable();

            // With no bypass key on the platform, the application does not add one to its own
            // copy.
            Assert.False(((Hashtable)Host.Load(null).DataDictionary["PlatformDatabase"]).ContainsKey("LowBand Switch Bypass"));
        }

        [Fact]
        public void SharedParameterReachesOtherMeasurementsExceptExcludedOnes()
        {
            Host.RegisterServices();
            var measurements = Host.Load(null).Measurements.ToDictionary(m => m.Name);

            // A value set on TRFLevel also shows up in RFPower and TTRFlevel, but not in FCOunter,
            // which is excluded for this key.
            measurements["TRFLevel"]["PowerMeterAddress"] = 13;
            Assert.Equal(13, measurements["RFPower"]["PowerMeterAddress"]);
            Assert.Equal(13, measurements["TTRFlevel"]["PowerMeterAddress"]);
            Assert.Null(measurements["FCOunter"]["PowerMeterAddress"]);

            // The source's own name in the list keeps the value from every other measurement.
            measurements["TRFLevel"]["AudioAtten"] = 6;
            Assert.Null(measurements["TTRFlevel"]["AudioAtten"]);

            // A key that is not in the table stays where it was set.
            measurements["TRFLevel"]["Span"] = 1e6;
            Assert.Null(measurements["RFPower"]["Span"]);
        }

        [Fact]
        public void AudioMeasurementsShareOneAudioConfigAndGetTheApplicationId()
        {
            Host.RegisterServices();
            ApplicationBase app = Host.Load(null);
            string appId = app.Measurements[0].AppId;

            // AddAudioMeasurements is non-public and Load does not call it, so reflection invokes
            // it with the id taken from an existing measurement.
            typeof(MmrApplication).GetMethod("AddAudioMeasurements", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(app, new object[] { appId });

            // Skip(4) passes over the measurements Load added, leaving only the audio ones.
            var audio = app.Measurements.Skip(4).ToList();
            Assert.Equal(new[] { "AUDFreq", "AUDLevel", "AUDDist", "AUDSinad" }, audio.Select(m => m.Name));
            Assert.All(audio, m => Assert.Equal("Mmr1.0", m.AppId));
            // All four hold the same Config instance, so setting SupportAudioInput on one affects
            // all of them.
            Assert.All(audio, m => Assert.Same(audio[0].Config, m.Config));
            Assert.True(audio[0].Config.SupportAudioInput);
        }
    }
}
