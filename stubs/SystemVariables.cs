// Stand-in for the host's system variable library (….SystemVariables) and its file reader
// (….Persistency.SystemVariablesReader). Reads a plain XML file of the shape documented in README.md.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Vector.CANoe.SystemVariables
{
    public enum SVDataType
    {
        SVDataInt,
        SVDataInt64,
        SVDataDouble,
        SVDataString,
        SVDataByteArray,
        SVDataIntArray,
        SVDataDoubleArray,
        SVDataStruct
    }

    public interface INamespace
    {
        string Name { get; }

        /// <summary>The names of the namespaces below the root, separated by '/'.</summary>
        string Path { get; }

        INamespace[] Subnamespaces { get; }

        ISystemVariable[] Variables { get; }
    }

    public interface IElement
    {
        SVDataType DataType { get; }

        int CustomIconIndex { get; }

        int ArrayLength { get; }

        double Min { get; }

        double Max { get; }

        string Unit { get; }

        bool HasValueTable { get; }
    }

    public interface IMember : IElement
    {
    }

    public interface IStructElement
    {
        /// <summary>The struct definition as "namespace::...::name".</summary>
        string StructDefinition { get; }
    }

    public interface ISystemVariable : IElement
    {
        string Name { get; }

        bool ReadOnly { get; }

        /// <summary>Finds a member ("a" or "a.b") through the struct definitions of the namespaces.</summary>
        IMember FindMember(string path, IEnumerable<INamespace> namespaces);
    }

    /// <summary>A namespace of the file; it also holds the struct definitions declared in it.</summary>
    internal class SysVarNamespace : INamespace
    {
        internal SysVarNamespace(XElement element, string parentPath)
        {
            Name = (string)element.Attribute("name") ?? "";
            Path = parentPath == null ? "" : (parentPath.Length == 0 ? Name : parentPath + "/" + Name);
            Subnamespaces = element.Elements("namespace").Select(e => (INamespace)new SysVarNamespace(e, Path)).ToArray();
            Variables = element.Elements("variable").Select(e => (ISystemVariable)new SysVarElement(e)).ToArray();
            Structs = element.Elements("struct").ToArray();
        }

        public string Name { get; }

        public string Path { get; }

        public INamespace[] Subnamespaces { get; }

        public ISystemVariable[] Variables { get; }

        internal XElement[] Structs { get; }

        /// <summary>Finds the struct definition "ns::...::name" in this namespace or below.</summary>
        internal XElement FindStruct(string definition)
        {
            string prefix = Path.Length == 0 ? "" : Path.Replace("/", "::") + "::";
            XElement found = Structs.FirstOrDefault(s => prefix + (string)s.Attribute("name") == definition);
            foreach (SysVarNamespace sub in Subnamespaces)
                found = found ?? sub.FindStruct(definition);
            return found;
        }
    }

    /// <summary>A variable or a struct member.</summary>
    internal class SysVarElement : ISystemVariable, IMember, IStructElement
    {
        private static readonly Dictionary<string, SVDataType> sTypes = new Dictionary<string, SVDataType>
        {
            { "int", SVDataType.SVDataInt }, { "int64", SVDataType.SVDataInt64 }, { "double", SVDataType.SVDataDouble },
            { "string", SVDataType.SVDataString }, { "data", SVDataType.SVDataByteArray },
            { "intarray", SVDataType.SVDataIntArray }, { "doublearray", SVDataType.SVDataDoubleArray },
            { "struct", SVDataType.SVDataStruct }
        };

        internal SysVarElement(XElement element)
        {
            Name = (string)element.Attribute("name");
            DataType = sTypes[(string)element.Attribute("type")];
            ReadOnly = (bool?)element.Attribute("readOnly") ?? false;
            CustomIconIndex = (int?)element.Attribute("customIconIndex") ?? -1;
            ArrayLength = (int?)element.Attribute("arrayLength") ?? 0;
            Min = ParseDouble(element, "min");
            Max = ParseDouble(element, "max");
            Unit = (string)element.Attribute("unit") ?? "";
            HasValueTable = element.Elements("value").Any();
            StructDefinition = (string)element.Attribute("structDefinition") ?? "";
        }

        public string Name { get; }

        public SVDataType DataType { get; }

        public bool ReadOnly { get; }

        public int CustomIconIndex { get; }

        public int ArrayLength { get; }

        public double Min { get; }

        public double Max { get; }

        public string Unit { get; }

        public bool HasValueTable { get; }

        public string StructDefinition { get; }

        public IMember FindMember(string path, IEnumerable<INamespace> namespaces)
        {
            SysVarElement element = this;
            foreach (string memberName in path.Split('.'))
            {
                if (element.DataType != SVDataType.SVDataStruct)
                    return null;
                XElement definition = null;
                foreach (SysVarNamespace ns in namespaces.OfType<SysVarNamespace>())
                    definition = definition ?? ns.FindStruct(element.StructDefinition);
                XElement member = definition == null ? null
                    : definition.Elements("member").FirstOrDefault(m => (string)m.Attribute("name") == memberName);
                if (member == null)
                    return null;
                element = new SysVarElement(member);
            }
            return element;
        }

        internal static double ParseDouble(XElement element, string name)
        {
            string text = (string)element.Attribute(name);
            return text == null ? 0 : double.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}

namespace Vector.CANalyzer.Persistency
{
    using Vector.CANoe.SystemVariables;

    /// <summary>
    /// Reads a system variable file.
    /// </summary>
    public static class SystemVariablesReader
    {
        /// <summary>
        /// Gives the unnamed root namespace of the file; a missing or malformed file throws.
        /// </summary>
        public static INamespace ReadFile(string path, int flags)
        {
            XElement root = XDocument.Load(path).Root.Element("namespace");
            if (root == null)
                throw new FormatException("The file has no root namespace.");
            return new SysVarNamespace(root, null);
        }
    }
}
