using System;
using System.Diagnostics;
using System.Reflection;
using Yahoo.Shared;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// Names a skin: the assembly that holds it and the type of its skin object. The assembly is
    /// loaded only when the skin object is first asked for, so a skin whose assembly is missing
    /// can be listed and fails only when it is selected.
    /// </summary>
    public class SkinDefinition
    {
        private string _name;
        private string _assemblyName;
        private string _typeName;
        private SkinBase _skinObject = null;

        public SkinDefinition(string name, string assemblyName, string skinTypeName)
        {
            _name = name;
            _assemblyName = assemblyName;
            _typeName = skinTypeName;
        }

        public string Name
        {
            get { return _name; }
        }

        public string AssemblyName
        {
            get { return _assemblyName; }
        }

        /// <summary>
        /// The skin object, created on first use; null when the assembly or type cannot be had.
        /// </summary>
        public SkinBase SkinObject
        {
            get
            {
                if (_skinObject == null)
                {
                    try
                    {
                        Assembly assembly = Assembly.Load(_assemblyName);
                        _skinObject = assembly.CreateInstance(_typeName) as SkinBase;
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLineIf(OSUtils.TraceSwitch.TraceError, string.Format("cannot load skin {0} from {1}: {2}", _name, _assemblyName, ex.Message));
                    }
                }
                return _skinObject;
            }
        }

        public override string ToString()
        {
            return _name;
        }
    }
}
