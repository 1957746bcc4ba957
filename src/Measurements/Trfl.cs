/*
 * Defines two tuned RF level measurements on PowerMeterMeasurement that differ only in their SCPI
 * names.
 */
using Agilent.SA.Application;

using Xsa.Measurement.Core;

namespace Agilent.SA.Measurements.Trfl
{
    /// <summary>Tuned RF level measurement.</summary>
    public class TunedRfLvlMeasurement : PowerMeterMeasurement
    {
        /// <summary>
        /// The short form is TRFL.
        /// </summary>
        public TunedRfLvlMeasurement(IApplication app, MeasConfig config)
            : base(app, config, "TRFLevel")
        {
        }
    }

    /// <summary>Tracking tuned RF level measurement.</summary>
    public class TrackingTunedRfMeasurement : PowerMeterMeasurement
    {
        /// <summary>
        /// The short form is TTRF, because the capitals end at the first lowercase letter of
        /// "level".
        /// </summary>
        public TrackingTunedRfMeasurement(IApplication app, MeasConfig config)
            : base(app, config, "TTRFlevel")
        {
        }
    }
}
