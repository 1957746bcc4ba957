// Stands in for the host program xSA.exe: it does the host's part in loading the application and
// no more, then runs SCPI lines from standard input.
using System;
using System.Collections;
using System.Reflection;

using Agilent.SA.Application;
using Agilent.SA.InstInterfaces;

namespace Xsa
{
    public static class Host
    {
        /// <summary>Registers the system data service and the power meter.</summary>
        public static void RegisterServices()
        {
            SystemDataService systemData = new SystemDataService();
            systemData.DataDictionary["PlatformDatabase"] = new Hashtable { { "LowBand Switch Bypass", true } };
            InstrumentServiceProvider.AddService<ISystemDataService>(systemData);
            InstrumentServiceProvider.AddService<IPowerMeter>(new PowerMeter());
        }

        /// <summary>Loads Mmr.exe from the host's folder, creates the application and initializes it.</summary>
        public static ApplicationBase Load(string measName)
        {
            Assembly assembly = Assembly.Load("Mmr");
            ApplicationBase app = (ApplicationBase)assembly.CreateInstance("Agilent.SA.Mmr.MmrApplication");
            app.Initialize(new ApplicationInfo(), measName);
            return app;
        }

        /// <summary>Starts the application with the last measurement name, if given, and runs SCPI lines.</summary>
        static void Main(string[] args)
        {
            RegisterServices();
            var tree = Load(args.Length > 0 ? args[0] : null).BuildScpiTree();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                try
                {
                    string answer = tree.Execute(line);
                    if (answer != null)
                    {
                        Console.WriteLine(answer);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("ERROR: " + e.Message);
                }
            }
        }

        private class ApplicationInfo : IApplicationInfo
        {
        }

        private class SystemDataService : ISystemDataService
        {
            public Hashtable DataDictionary { get; } = new Hashtable();
        }

        /// <summary>Stands in for the external power meter, a device: every step succeeds.</summary>
        private class PowerMeter : IPowerMeter
        {
            public bool Zero() { return true; }

            public bool Calibrate() { return true; }
        }
    }
}
