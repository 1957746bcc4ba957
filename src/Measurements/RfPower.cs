/*
 * Defines an RF power measurement that inherits PowerMeterMeasurement's zero, calibration and cal
 * factor methods.
 */
using Agilent.SA.Application;

using Xsa.Measurement.Core;

namespace Agilent.SA.Measurements.RfPower
{
    /// <summary>RF power measurement.</summary>
    public class RfPowerMeasurement : PowerMeterMeasurement
    {
        /// <summary>
        /// The short form is RFP.
        /// </summary>
        public RfPowerMeasurement(IApplication app, MeasConfig config)
            : base(app, config, "RFPower")
        {
        }
    }
}
