// Stands in for the instrument services of the host program xSA.exe and its framework
// (Agilent.SA.InstInterfaces).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Agilent.SA.InstInterfaces
{
    /// <summary>The instrument's system data, the platform database among it.</summary>
    public interface ISystemDataService
    {
        Hashtable DataDictionary { get; }
    }

    /// <summary>The external power meter, a device.</summary>
    public interface IPowerMeter
    {
        /// <summary>Zeroes the meter; true on success.</summary>
        bool Zero();

        /// <summary>Calibrates the meter; true on success.</summary>
        bool Calibrate();
    }

    /// <summary>The services that the host registers and applications ask for.</summary>
    public static class InstrumentServiceProvider
    {
        private static readonly Dictionary<Type, object> Services = new Dictionary<Type, object>();

        /// <summary>The registered service, or null when there is none.</summary>
        public static T GetService<T>() where T : class
        {
            object service;
            return Services.TryGetValue(typeof(T), out service) ? (T)service : null;
        }

        /// <summary>Registers the service, in place of any before it; null takes it away.</summary>
        public static void AddService<T>(T service) where T : class
        {
            Services[typeof(T)] = service;
        }
    }
}
