// Stands in for the UI actions of the host program xSA.exe and its framework (Keysight.Ccl.Api.UI).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

using Keysight.SA.Data;

namespace Keysight.Ccl.Api.UI
{
    /// <summary>What a SCPI command or query runs.</summary>
    public abstract class UIAction
    {
        internal abstract void Run();

        /// <summary>Calls the delegate, letting its own exception through.</summary>
        internal static object Invoke(Delegate callback, object[] args)
        {
            try
            {
                return callback.DynamicInvoke(args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }

    /// <summary>Runs its callback, taking no value.</summary>
    public class ImmediateAction : UIAction
    {
        public Delegate CallbackDelegate { get; set; }

        internal override void Run()
        {
            Invoke(CallbackDelegate, new object[0]);
        }
    }

    /// <summary>Runs the getter and puts the value, returned or given out, in the data element.</summary>
    public class QueryUIAction : UIAction
    {
        private readonly Delegate _getter;
        private readonly DataElement _dataElement;

        public QueryUIAction(Delegate getter, Delegate setter, DataElement dataElement)
        {
            _getter = getter;
            _dataElement = dataElement;
        }

        internal override void Run()
        {
            object[] args = new object[_getter.Method.GetParameters().Length];
            object result = Invoke(_getter, args);
            _dataElement.Value = args.Length == 0 ? result : args[0];
        }
    }

    /// <summary>Calls the setter with the data element's value.</summary>
    public class CommandUIAction : UIAction
    {
        private readonly Delegate _setter;
        private readonly DataElement _dataElement;

        public CommandUIAction(Delegate setter, Delegate getter, DataElement dataElement)
        {
            _setter = setter;
            _dataElement = dataElement;
        }

        internal override void Run()
        {
            Invoke(_setter, new[] { _dataElement.Value });
        }
    }
}

namespace Keysight.Ccl.Api.UI.UIAdapters
{
    /// <summary>Holds the immediate actions that the application binds to SCPI paths.</summary>
    public class ScpiExtender
    {
        internal List<KeyValuePair<string, ImmediateAction>> ImmediateActions { get; } = new List<KeyValuePair<string, ImmediateAction>>();

        public void SetImmediateActionCommand(ImmediateAction action, string path)
        {
            ImmediateActions.Add(new KeyValuePair<string, ImmediateAction>(path, action));
        }
    }
}
