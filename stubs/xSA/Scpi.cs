// Stands in for the SCPI parser of the host program xSA.exe and its framework
// (Keysight.Ccl.Api.UI.Scpi).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Keysight.SA.Data;

namespace Keysight.Ccl.Api.UI.Scpi
{
    /// <summary>A mnemonic of the tree, with the command and query that it runs, if any.</summary>
    public class ScpiNode
    {
        private readonly List<ScpiNode> _children = new List<ScpiNode>();

        internal ScpiNode(string name) { Name = name; }

        /// <summary>The long form, whose capitals give the short form, as "ZCALibrate" gives ZCAL.</summary>
        public string Name { get; }

        internal ScpiCommand Command { get; set; }

        internal ScpiQuery Query { get; set; }

        public ScpiNode AddChild(string name, ScpiCommand command, ScpiQuery query)
        {
            ScpiNode child = FindChild(name);
            if (child == null)
            {
                child = new ScpiNode(name);
                _children.Add(child);
            }
            child.Command = command ?? child.Command;
            child.Query = query ?? child.Query;
            return child;
        }

        /// <summary>Finds the child that the mnemonic names by its short or long form, in any case.</summary>
        internal ScpiNode FindChild(string mnemonic)
        {
            return _children.FirstOrDefault(child =>
                string.Equals(mnemonic, child.Name, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(mnemonic, new string(child.Name.TakeWhile(c => !char.IsLower(c)).ToArray()), StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>The root of the command tree; runs one SCPI line at a time.</summary>
    public class ScpiTree : ScpiNode
    {
        public ScpiTree() : base("") { }

        /// <summary>
        /// Runs one line: the header, with "?" for a query, then the parameters after a space,
        /// comma-separated. Returns a query's answer, null for a command; throws on an error.
        /// </summary>
        public string Execute(string line)
        {
            line = line.Trim();
            int space = line.IndexOfAny(new[] { ' ', '\t' });
            string header = space < 0 ? line : line.Substring(0, space);
            string[] values = space < 0 ? new string[0] : line.Substring(space + 1).Split(',').Select(v => v.Trim()).ToArray();

            bool isQuery = header.EndsWith("?");
            ScpiNode node = this;
            foreach (string mnemonic in header.TrimEnd('?').TrimStart(':').Split(':'))
            {
                node = node.FindChild(mnemonic) ?? throw new InvalidOperationException("Undefined header: " + header);
            }

            if (isQuery)
            {
                return (node.Query ?? throw new InvalidOperationException("Undefined header: " + header)).Execute(values);
            }
            (node.Command ?? throw new InvalidOperationException("Undefined header: " + header)).Execute(values);
            return null;
        }
    }

    public static class ScpiUtil
    {
        /// <summary>Walks the path from the node, adding each mnemonic that is not there yet.</summary>
        public static ScpiNode FindOrCreateChildNode(ScpiNode node, string path)
        {
            foreach (string mnemonic in path.TrimStart(':').Split(':'))
            {
                node = node.AddChild(mnemonic, null, null);
            }
            return node;
        }
    }

    public class ScpiCommand
    {
        private readonly ScpiParameter[] _parameters;
        private readonly UIAction _action;

        public ScpiCommand(ScpiParameter[] parameters, UIAction action)
        {
            _parameters = parameters;
            _action = action;
        }

        /// <summary>Parses the values into the parameters' data elements, then runs the action.</summary>
        internal void Execute(string[] values)
        {
            int index = 0;
            foreach (ScpiParameter parameter in _parameters)
            {
                if (index >= values.Length)
                {
                    throw new ArgumentException("Missing parameter");
                }
                index += parameter.Read(values, index);
            }
            if (index < values.Length)
            {
                throw new ArgumentException("Parameter not allowed");
            }
            _action.Run();
        }
    }

    public class ScpiQuery
    {
        private readonly UIAction _action;
        private readonly ScpiParameter _response;

        /// <summary>The stand-in takes queries without parameters only.</summary>
        public ScpiQuery(ScpiParameter[] parameters, UIAction action, ScpiParameter response)
        {
            _action = action;
            _response = response;
        }

        internal string Execute(string[] values)
        {
            if (values.Length > 0)
            {
                throw new ArgumentException("Parameter not allowed");
            }
            _action.Run();
            return _response.FormatValue(_response.DataElement.Value);
        }
    }

    /// <summary>A parameter bound to a data element; as it stands, it passes text through.</summary>
    public class ScpiParameter
    {
        public ScpiParameter(DataElement dataElement) { DataElement = dataElement; }

        public DataElement DataElement { get; }

        /// <summary>Reads this parameter from values[index] on into the data element; returns how many values it took.</summary>
        internal virtual int Read(string[] values, int index)
        {
            DataElement.Value = ParseValue(values[index]);
            return 1;
        }

        internal virtual object ParseValue(string text)
        {
            return text;
        }

        internal virtual string FormatValue(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    public class ScpiNumericParameter<T> : ScpiParameter
    {
        public ScpiNumericParameter(DataElement dataElement) : base(dataElement) { }

        internal override object ParseValue(string text)
        {
            double number;
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                throw new FormatException("Numeric data error: " + text);
            }
            return Convert.ChangeType(number, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    public class DecimalNumericParameter<T> : ScpiNumericParameter<T>
    {
        public DecimalNumericParameter(DataElement dataElement) : base(dataElement) { }
    }

    public class DecimalNumericParameter : DecimalNumericParameter<double>
    {
        public DecimalNumericParameter(DataElement dataElement) : base(dataElement) { }
    }

    public enum ListResponseFormat
    {
        ListElements
    }

    /// <summary>
    /// A list: an ASCII list of elements in, each parsed by the element parameter, and its
    /// elements out, each formatted by the output parameter, comma-joined.
    /// </summary>
    public class ListParameter : ScpiParameter
    {
        private readonly ScpiParameter _elementParameter;

        public ListParameter(ListDataElement dataElement) : this(dataElement, null) { }

        public ListParameter(ListDataElement dataElement, ScpiParameter elementParameter) : base(dataElement)
        {
            _elementParameter = elementParameter;
        }

        public bool EnableAsciiListInput { get; set; }

        public bool EnableBlockInput { get; set; }

        public bool DoLittleEndian { get; set; }

        public Type BlockElementType { get; set; }

        public ListResponseFormat OutputFormat { get; set; }

        public ScpiParameter OutputParameter { get; set; }

        /// <summary>Takes every value left, into an array of the element type the list already holds.</summary>
        internal override int Read(string[] values, int index)
        {
            Type elementType = ((ListValue)DataElement.Value).Values.GetType().GetElementType();
            Array list = Array.CreateInstance(elementType, values.Length - index);
            for (int i = 0; i < list.Length; i++)
            {
                list.SetValue(_elementParameter.ParseValue(values[index + i]), i);
            }
            DataElement.Value = new ListValue(list);
            return list.Length;
        }

        internal override string FormatValue(object value)
        {
            return string.Join(",", ((ListValue)value).Values.Cast<object>().Select(OutputParameter.FormatValue));
        }
    }
}
