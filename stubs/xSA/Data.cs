// Stands in for the data types of the host program xSA.exe and its framework (Keysight.SA.Data).
using System;

namespace Keysight.SA.Data
{
    /// <summary>A value that an action fills or reads and a SCPI parameter parses or formats.</summary>
    public class DataElement
    {
        public object Value { get; set; }
    }

    public class IntDataElement : DataElement
    {
        public IntDataElement(int value) { Value = value; }
    }

    public class DoubleDataElement : DataElement
    {
        /// <summary>The accuracy says how many digits the value holds; the stand-in keeps them all.</summary>
        public DoubleDataElement(double value, Accuracy accuracy) { Value = value; }
    }

    public class ListDataElement : DataElement
    {
        public ListDataElement(ListValue value) { Value = value; }
    }

    /// <summary>A list of values, held as a typed array.</summary>
    public class ListValue
    {
        public ListValue(Array values) { Values = values; }

        public Array Values { get; }

        /// <summary>A single int becomes a list of that one value.</summary>
        public static implicit operator ListValue(int value)
        {
            return new ListValue(new[] { value });
        }
    }

    /// <summary>How exactly a value is known.</summary>
    public class Accuracy
    {
    }

    public static class AccuracyFactory
    {
        public static Accuracy Relative(int digits)
        {
            return new Accuracy();
        }
    }
}
