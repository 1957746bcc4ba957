/*
 * Defines four audio measurements that differ only in the SCPI name each passes to
 * MeasurementBase. Those names select a measurement under :CONFigure and are what :CONFigure?
 * reports for the active one.
 */
using Agilent.SA.Application;

using Xsa.Measurement.Core;

namespace Agilent.SA.Measurements.Audio
{
    /// <summary>Audio frequency measurement.</summary>
    public class AudioFreqMeasurement : MeasurementBase
    {
        /// <summary>
        /// The short form is the run of capitals before the first lowercase letter, so AUDF or
        /// AUDFreq selects this one in any case.
        /// </summary>
        public AudioFreqMeasurement(IApplication app, MeasConfig config)
            : base(app, config, "AUDFreq")
        {
        }
    }

    /// <summary>Audio AC level measurement.</summary>
    public class AudioAcLevelMeasurement : MeasurementBase
    {
        /// <summary>
        /// The short form is AUDL.
        /// </summary>
        public AudioAcLevelMeasurement(IApplication app, MeasConfig config)
            : base(app, config, "AUDLevel")
        {
        }
    }

    /// <summary>Audio distortion measurement.</summary>
    public class AudioDistortionMeasurement : MeasurementBase
    {
        /// <summary>
        /// The short form is AUDD.
        /// </summary>
        public AudioDistortionMeasurement(IApplication app, MeasConfig config)
            : base(app, config, "AUDDist")
        {
        }
    }

    /// <summary>Audio SINAD measurement.</summary>
    public class AudioSinadMeasurement : MeasurementBase
    {
        /// <summary>
        /// The short form is AUDS, and :CONFigure? answers AUDSinad while this measurement is
        /// active.
        /// </summary>
        public AudioSinadMeasurement(IApplication app, MeasConfig config)
            : base(app, config, "AUDSinad")
        {
        }
    }
}
