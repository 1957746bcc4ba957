// Stands in for the utilities of the host program xSA.exe and its framework (Agilent.SA.Utils).
using System.Collections;

namespace Agilent.SA.Utils
{
    public static class IoUtils
    {
        /// <summary>
        /// The instrument's licence check for audio input. There is no instrument here to hold a
        /// licence, so it always refuses.
        /// </summary>
        public static bool AudioInputIsLicensed
        {
            get { return false; }
        }
    }

    public static class DictionaryExtensions
    {
        /// <summary>The value under the key when it is a T, else default.</summary>
        public static T SafeGet<T>(this IDictionary dictionary, object key)
        {
            object value = dictionary[key];
            return value is T ? (T)value : default(T);
        }
    }
}
