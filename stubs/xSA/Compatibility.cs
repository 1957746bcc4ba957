// Stands in for the settings of the host program xSA.exe and its framework (Agilent.SA.Compatibility).
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Agilent.SA.Compatibility
{
    /// <summary>Settings of the assembly that creates it.</summary>
    public class AssemblySettings
    {
        private readonly Assembly _assembly;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AssemblySettings()
        {
            _assembly = Assembly.GetCallingAssembly();
        }

        /// <summary>"ApplicationVersion" gives the assembly's version as major.minor.</summary>
        public string this[string key]
        {
            get { return key == "ApplicationVersion" ? _assembly.GetName().Version.ToString(2) : null; }
        }
    }
}
