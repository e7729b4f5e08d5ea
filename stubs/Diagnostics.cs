// Stand-in for the diagnostics library (….Diagnostics): answers for the parameters of the services
// of one ECU variant, read from a plain XML description file (shape in README.md).
using System;
using System.Linq;
using System.Xml.Linq;

namespace Vector.Diagnostics
{
    public class SymbolAccess : IDisposable
    {
        public enum VParameterType
        {
            VPT_EMPTY,
            VPT_INTEGER,
            VPT_LARGE_UI_INTEGER,
            VPT_FLOAT,
            VPT_STRING,
            VPT_BYTEARRAY,
            VPT_INTEGER_ARRAY,
            VPT_FLOAT_ARRAY
        }

        private XDocument mDescription;
        private XElement mVariant;

        /// <summary>
        /// Reads the description file and takes the given variant of it.
        /// </summary>
        public SymbolAccess(string file, string alias, string variant, string language)
            : this(XDocument.Load(file), variant)
        {
        }

        private SymbolAccess(XDocument description, string variant)
        {
            mDescription = description;
            mVariant = FindVariant(variant);
        }

        /// <summary>
        /// The access for another variant of the same description, or null when it has none.
        /// </summary>
        public SymbolAccess GetForVariant(string variant)
        {
            return FindVariant(variant) == null ? null : new SymbolAccess(mDescription, variant);
        }

        public VParameterType GetParameterPhysType(string service, string primitive, string parameterPath)
        {
            XElement parameter = FindParameter(service, true, primitive, parameterPath);
            if (parameter == null)
                return VParameterType.VPT_EMPTY;
            return (VParameterType)Enum.Parse(typeof(VParameterType), "VPT_" + ((string)parameter.Attribute("type")).ToUpperInvariant());
        }

        public string GetParameterUnit(string service, string primitive, string parameterPath)
        {
            XElement parameter = FindParameter(service, true, primitive, parameterPath);
            return parameter == null ? "" : ((string)parameter.Attribute("unit") ?? "");
        }

        /// <summary>
        /// Whether the service has the parameter; in the given primitive, or in any when
        /// matchPrimitive is false.
        /// </summary>
        public bool IsDiagParameterDefined(string service, bool matchPrimitive, string primitive, string parameterPath)
        {
            return FindParameter(service, matchPrimitive, primitive, parameterPath) != null;
        }

        public void Dispose()
        {
            mDescription = null;
            mVariant = null;
        }

        private XElement FindVariant(string variant)
        {
            return mDescription == null ? null
                : mDescription.Root.Elements("variant").FirstOrDefault(v => (string)v.Attribute("name") == variant);
        }

        private XElement FindParameter(string service, bool matchPrimitive, string primitive, string parameterPath)
        {
            if (mVariant == null)
                return null;
            return mVariant.Elements("service").Where(s => (string)s.Attribute("name") == service)
                           .Elements("primitive").Where(p => !matchPrimitive || (string)p.Attribute("name") == primitive)
                           .Elements("parameter").FirstOrDefault(p => (string)p.Attribute("path") == parameterPath);
        }
    }
}
