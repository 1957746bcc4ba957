/*
 * Defines a frequency counter measurement that only hands its application, config and SCPI name to
 * MeasurementBase.
 */
using Agilent.SA.Application;

using Xsa.Measurement.Core;

namespace Agilent.SA.Measurements.FreqCounter
{
    /// <summary>Frequency counter measurement.</summary>
    public class FreqCounterMeasurement : MeasurementBase
    {
        /// <summary>
        /// FCOunter gives the short form FCO.
        /// </summary>
        public FreqCounterMeasurement(IApplication app, MeasConfig config)
            : base(app, config, "FCOunter")
        {
        }
    }
}
