// Stand-in for the function bus library (….FunctionBus): one library at a time, read from a plain
// XML file of namespaces, ports, functional end points and semantic data types (shape in README.md).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Vector.CANoe.FunctionBus
{
    public enum COType
    {
        COTYPE_SIGNAL,
        COTYPE_FIELD,
        COTYPE_FUNCTION,
        COTYPE_PDU
    }

    public enum ParameterDirection
    {
        PD_IN,
        PD_OUT,
        PD_INOUT
    }

    public enum FunctionBusLibraryResult
    {
        SUCCEEDED,
        FILE_NOT_FOUND,
        INVALID_FORMAT
    }

    public enum VariantType
    {
        VT_Empty,
        VT_Double,
        VT_Int32,
        VT_Int64,
        VT_UInt32,
        VT_UInt64
    }

    /// <summary>The base kind of a semantic data type.</summary>
    public enum DataTypeKind
    {
        None,
        Integer,
        Float,
        String,
        Bytes,
        Struct,
        Array
    }

    public struct Variant
    {
        public VariantType ValueType;
        public double DoubleValue;
        public int Int32Value;
        public long Int64Value;
        public uint UInt32Value;
        public ulong UInt64Value;
    }

    public interface ICommunicationObject
    {
        COType ObjectType { get; }
    }

    public interface ISignal : ICommunicationObject
    {
        ISemanticDataType DataType { get; }
    }

    public interface IPDU : ICommunicationObject
    {
        ISemanticDataType DataType { get; }
    }

    public interface ICOField : ICommunicationObject
    {
        FieldProperty Property { get; }
    }

    public interface IFunction : ICommunicationObject
    {
        IFunctionPrototype Prototype { get; }
    }

    public interface IFunctionPrototype
    {
        ParameterCollection Parameters { get; }

        ISemanticDataType Result { get; }
    }

    public interface IParameter
    {
        string Name { get; }

        ParameterDirection Direction { get; }

        ISemanticDataType DataType { get; }
    }

    public interface IPort
    {
        ICommunicationObject CommunicationObject { get; }
    }

    public interface IFunctionalEndPoint
    {
        ICommunicationObject CommunicationObject { get; }
    }

    public interface ISemanticDataType
    {
        DataTypeKind Kind { get; }

        int BitLength { get; }

        bool IsSigned { get; }

        /// <summary>Null for types that are not numeric.</summary>
        NumericProperties NumericProperties { get; }

        /// <summary>The members of a struct type by name.</summary>
        IDictionary<string, ISemanticDataType> Members { get; }

        /// <summary>The element type of an array type.</summary>
        ISemanticDataType ElementType { get; }
    }

    public class NumericProperties
    {
        public Variant MinValue { get; internal set; }

        public Variant MaxValue { get; internal set; }

        public ImplToPhysEncodings ImplToPhysEncodings { get; internal set; }
    }

    public class ImplToPhysEncodings
    {
        public TextualEncodings TextualEncodings { get; internal set; }
    }

    public class TextualEncodings
    {
        public EncodingList Encodings { get; internal set; }
    }

    public class EncodingList
    {
        public int Size { get; internal set; }
    }

    public class FieldProperty
    {
        public ISemanticDataType DataType { get; internal set; }
    }

    public class ParameterCollection : IEnumerable
    {
        internal readonly List<IParameter> mParameters = new List<IParameter>();

        public object FindFirstElement(string name)
        {
            return mParameters.FirstOrDefault(p => p.Name == name);
        }

        public IEnumerator GetEnumerator()
        {
            return mParameters.GetEnumerator();
        }
    }

    /// <summary>Ports or functional end points by "namespace::name".</summary>
    public class ElementCollection<T> : IEnumerable<KeyValuePair<string, T>> where T : class
    {
        internal readonly Dictionary<string, T> mElements = new Dictionary<string, T>();

        public T FindElement(string name)
        {
            T element;
            return mElements.TryGetValue(name, out element) ? element : null;
        }

        public IEnumerator<KeyValuePair<string, T>> GetEnumerator()
        {
            return mElements.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class FunctionBusLibrary
    {
        public ElementCollection<IPort> Ports { get; } = new ElementCollection<IPort>();

        public ElementCollection<IFunctionalEndPoint> FunctionalEndPoints { get; } = new ElementCollection<IFunctionalEndPoint>();
    }

    public class LibraryManager
    {
        /// <summary>The open library; empty when none is open.</summary>
        public FunctionBusLibrary Library { get; private set; } = new FunctionBusLibrary();

        /// <summary>Opens the library file named by the info string in place of the open one.</summary>
        public FunctionBusLibraryResult OpenLibraryByInfoString(string infoString, bool readOnly)
        {
            if (!System.IO.File.Exists(infoString))
                return FunctionBusLibraryResult.FILE_NOT_FOUND;
            try
            {
                Library = new LibraryReader(XDocument.Load(infoString)).Read();
                return FunctionBusLibraryResult.SUCCEEDED;
            }
            catch (Exception e) when (e is System.Xml.XmlException || e is FormatException || e is KeyNotFoundException)
            {
                return FunctionBusLibraryResult.INVALID_FORMAT;
            }
        }

        public void CloseLibrary()
        {
            Library = new FunctionBusLibrary();
        }
    }

    public static class DataModelComponent
    {
        public static LibraryManager LibraryManager { get; } = new LibraryManager();
    }

    internal class SemanticDataType : ISemanticDataType
    {
        public DataTypeKind Kind { get; set; }

        public int BitLength { get; set; }

        public bool IsSigned { get; set; }

        public NumericProperties NumericProperties { get; set; }

        public IDictionary<string, ISemanticDataType> Members { get; } = new Dictionary<string, ISemanticDataType>();

        public ISemanticDataType ElementType { get; set; }
    }

    /// <summary>A port or functional end point and the communication object it carries.</summary>
    internal abstract class PortObject : IPort, IFunctionalEndPoint
    {
        public COType ObjectType { get; set; }

        public ISemanticDataType DataType { get; set; }

        public ICommunicationObject CommunicationObject
        {
            get { return this as ICommunicationObject; }
        }
    }

    internal class SignalObject : PortObject, ISignal
    {
    }

    internal class PduObject : PortObject, IPDU
    {
    }

    internal class FieldObject : PortObject, ICOField
    {
        public FieldProperty Property
        {
            get { return new FieldProperty { DataType = DataType }; }
        }
    }

    internal class FunctionObject : PortObject, IFunction, IFunctionPrototype
    {
        public IFunctionPrototype Prototype
        {
            get { return this; }
        }

        public ParameterCollection Parameters { get; } = new ParameterCollection();

        public ISemanticDataType Result { get; set; }
    }

    internal class Parameter : IParameter
    {
        public string Name { get; set; }

        public ParameterDirection Direction { get; set; }

        public ISemanticDataType DataType { get; set; }
    }

    internal class LibraryReader
    {
        private static readonly Dictionary<string, COType> sObjectTypes = new Dictionary<string, COType>
        {
            { "signal", COType.COTYPE_SIGNAL }, { "field", COType.COTYPE_FIELD }, { "function", COType.COTYPE_FUNCTION }, { "pdu", COType.COTYPE_PDU }
        };
        private static readonly Dictionary<string, ParameterDirection> sDirections = new Dictionary<string, ParameterDirection>
        {
            { "in", ParameterDirection.PD_IN }, { "out", ParameterDirection.PD_OUT }, { "inout", ParameterDirection.PD_INOUT }
        };

        private readonly XElement mRoot;
        private readonly Dictionary<string, SemanticDataType> mTypes = new Dictionary<string, SemanticDataType>();
        private readonly FunctionBusLibrary mLibrary = new FunctionBusLibrary();

        internal LibraryReader(XDocument document)
        {
            mRoot = document.Root;
        }

        internal FunctionBusLibrary Read()
        {
            foreach (XElement ns in mRoot.Elements("namespace"))
                ReadNamespace(ns, (string)ns.Attribute("name"));
            return mLibrary;
        }

        private void ReadNamespace(XElement ns, string path)
        {
            foreach (XElement port in ns.Elements("port"))
                mLibrary.Ports.mElements[path + "::" + (string)port.Attribute("name")] = ReadObject(port);
            foreach (XElement fep in ns.Elements("endpoint"))
                mLibrary.FunctionalEndPoints.mElements[path + "::" + (string)fep.Attribute("name")] = ReadObject(fep);
            foreach (XElement sub in ns.Elements("namespace"))
                ReadNamespace(sub, path + "::" + (string)sub.Attribute("name"));
        }

        private PortObject ReadObject(XElement element)
        {
            COType objectType = sObjectTypes[(string)element.Attribute("kind")];
            FunctionObject function = new FunctionObject();
            PortObject co = objectType == COType.COTYPE_SIGNAL ? new SignalObject()
                                   : objectType == COType.COTYPE_PDU ? new PduObject()
                                   : objectType == COType.COTYPE_FIELD ? new FieldObject()
                                   : (PortObject)function;
            co.ObjectType = objectType;
            co.DataType = GetType((string)element.Attribute("type"));
            function.Result = GetType((string)element.Attribute("result"));
            foreach (XElement parameter in element.Elements("parameter"))
            {
                function.Parameters.mParameters.Add(new Parameter
                {
                    Name = (string)parameter.Attribute("name"),
                    Direction = sDirections[(string)parameter.Attribute("direction")],
                    DataType = GetType((string)parameter.Attribute("type"))
                });
            }
            return co;
        }

        /// <summary>
        /// A data type of the file by name; "void" and a missing name give the type of kind None.
        /// </summary>
        private SemanticDataType GetType(string name)
        {
            SemanticDataType type;
            if (name == null || name == "void")
                return new SemanticDataType();
            if (mTypes.TryGetValue(name, out type))
                return type;
            XElement element = mRoot.Elements("datatype").First(t => (string)t.Attribute("name") == name);
            type = new SemanticDataType();
            mTypes[name] = type;
            type.Kind = (DataTypeKind)Enum.Parse(typeof(DataTypeKind), (string)element.Attribute("kind"), true);
            type.BitLength = (int?)element.Attribute("bits") ?? 32;
            type.IsSigned = (bool?)element.Attribute("signed") ?? false;
            foreach (XElement member in element.Elements("member"))
                type.Members[(string)member.Attribute("name")] = GetType((string)member.Attribute("type"));
            if (element.Attribute("element") != null)
                type.ElementType = GetType((string)element.Attribute("element"));
            if (type.Kind == DataTypeKind.Integer || type.Kind == DataTypeKind.Float)
            {
                type.NumericProperties = new NumericProperties
                {
                    MinValue = ReadVariant(element, "min", type),
                    MaxValue = ReadVariant(element, "max", type),
                    ImplToPhysEncodings = new ImplToPhysEncodings
                    {
                        TextualEncodings = new TextualEncodings { Encodings = new EncodingList { Size = element.Elements("value").Count() } }
                    }
                };
            }
            return type;
        }

        private static Variant ReadVariant(XElement element, string name, SemanticDataType type)
        {
            Variant variant = new Variant();
            string text = (string)element.Attribute(name);
            if (text == null)
                return variant;
            if (type.Kind == DataTypeKind.Float)
            {
                variant.ValueType = VariantType.VT_Double;
                variant.DoubleValue = double.Parse(text, CultureInfo.InvariantCulture);
            }
            else if (type.IsSigned)
            {
                variant.ValueType = VariantType.VT_Int64;
                variant.Int64Value = long.Parse(text, CultureInfo.InvariantCulture);
            }
            else
            {
                variant.ValueType = VariantType.VT_UInt64;
                variant.UInt64Value = ulong.Parse(text, CultureInfo.InvariantCulture);
            }
            return variant;
        }
    }
}
