// Stand-in for the communication database library (….COMdbLib, ….DatabaseUtils.DBLibAccess and
// ….Database.DatabaseException): reads one network (CAN, FlexRay or Ethernet) from a plain XML
// database file (shape in README.md).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Vector.COMdbLib
{
    public enum RuntimeValueType { RT_Integer, RT_Float, RT_Double, RT_String, RT_Data }

    public enum EnvVarDataType { DT_Integer, DT_Float, DT_String, DT_ByteArray }

    public enum EnvVarAccessType { EV_READ, EV_WRITE, EV_READWRITE }

    public enum SigvalueResult { SV_OK, SV_ERROR }

    public enum AttributeResult { AR_OK, AR_NOT_FOUND }

    public enum EncodingResult { ER_OK, ER_NOT_FOUND }

    public enum ComplexDataTypeClassType { CDTC_STRUCT, CDTC_TABLE }

    public enum CommonBaseDataType
    {
        CDBT_BOOL, CDBT_UINT8, CDBT_UINT16, CDBT_UINT32, CDBT_UINT64, CDBT_SINT8, CDBT_SINT16, CDBT_SINT32,
        CDBT_SINT64, CDBT_FLOAT, CDBT_DOUBLE, CDBT_WSTRING, CDBT_BYTEFIELD
    }

    public interface IDBNetwork
    {
        DBDatabase Database { get; }

        FrameOrPDUSet FrameOrPDUs { get; }
    }

    public interface IFlexRayCluster
    {
        FlexRayFrameSet FlexRayFrames { get; }
    }

    public interface IFlexRayFrame
    {
    }

    public interface IFrameOrPDU
    {
        string Name { get; }

        MappedSignalSet MappedSignals { get; }

        NodeSet TxNodes { get; }

        NodeSet RxNodes { get; }

        IMappedPDUSet MappedPDUs { get; }
    }

    public interface IMappedPDUSet : IEnumerable<IMappedPDU>
    {
    }

    public interface IMappedPDU
    {
        IFrameOrPDU PDU { get; }
    }

    public interface IMappedSignal
    {
        DBSignal Signal { get; }
    }

    public interface INode
    {
        string Name { get; }
    }

    public interface IEnvVar
    {
        EnvVarDataType DataType { get; }

        EnvVarAccessType AccessType { get; }

        string Unit { get; }

        double Min { get; }

        double Max { get; }

        EncodingAccess TextualEncodingAccess { get; }
    }

    public interface ILinearEncoding
    {
        double Factor { get; }

        double Offset { get; }

        string Unit { get; }
    }

    public interface ITextualEncoding
    {
        long LowerBound { get; }

        long UpperBound { get; }
    }

    public interface IDataType
    {
    }

    public interface IAliasDataType : IDataType
    {
        IDataType TargetDataType { get; }
    }

    public interface ICommonDataType : IDataType
    {
        CommonBaseDataType BaseDataType { get; }
    }

    public interface IEnumDataType : IDataType
    {
        uint InternalBitLength { get; }

        /// <summary>IEnumElementUInt32 or IEnumElementUInt64 elements, by the internal bit length.</summary>
        IEnumerable EnumElements { get; }
    }

    public interface IEnumElementUInt32
    {
        uint Value { get; }
    }

    public interface IEnumElementUInt64
    {
        ulong Value { get; }
    }

    public interface IComplexDataType : IDataType
    {
        ComplexDataTypeClassType ComplexDataTypeClass { get; }

        ComplexDataTypeMemberSet Members { get; }
    }

    public interface IDataTypeDeclaration
    {
        IDataType DataType { get; }

        EncodingAccess SignalEncodingAccess { get; }
    }

    public interface IComplexDataTypeMember : IDataTypeDeclaration
    {
        PropertyResult GetIndex(ref uint index);
    }

    public interface IEthernetField : IDataTypeDeclaration
    {
    }

    public interface IEthernetEvent
    {
        ServiceParameterSet InputParameters { get; }
    }

    public interface IEthernetCluster
    {
        IEnumerable<IEthernetNode> EthernetNodes { get; }
    }

    public interface IEthernetNode
    {
        IEnumerable<IApplicationEndPoint> ApplicationEndPoints { get; }
    }

    public interface IApplicationEndPoint
    {
        IEnumerable<IEthernetProvidedServiceInstance> ProvidedServiceInstances { get; }
    }

    public interface IEthernetProvidedServiceInstance
    {
        IEthernetServiceInterface ServiceInterface { get; }
    }

    public interface IEthernetServiceInterface
    {
        string Name { get; }

        /// <summary>Null for an interface outside any package.</summary>
        EthernetPackage EthernetPackage { get; }

        FieldSet Fields { get; }

        EventSet Events { get; }
    }

    public struct PropertyResult
    {
        public bool PropertyOK;
    }

    public class EthernetPackage
    {
        public string FullPath { get; internal set; }
    }

    /// <summary>Elements found by name.</summary>
    public abstract class NamedSet<T> : List<T>
    {
        private readonly Func<T, string> mName;

        internal NamedSet(Func<T, string> name)
        {
            mName = name;
        }

        protected T Find(string name)
        {
            return this.FirstOrDefault(e => mName(e) == name);
        }
    }

    public class FrameOrPDUSet : NamedSet<IFrameOrPDU>
    {
        internal FrameOrPDUSet() : base(f => f.Name) { }

        public IFrameOrPDU GetFrameOrPDUByName(string name) { return Find(name); }
    }

    public class FlexRayFrameSet : NamedSet<Frame>
    {
        internal FlexRayFrameSet() : base(f => f.Name) { }

        public IFlexRayFrame GetFlexRayFrameByName(string name) { return Find(name); }
    }

    public class MappedSignalSet : NamedSet<IMappedSignal>
    {
        internal MappedSignalSet() : base(s => s.Signal.Name) { }

        public IMappedSignal GetMappedSignalBySignalName(string name) { return Find(name); }
    }

    public class NodeSet : NamedSet<INode>
    {
        internal NodeSet() : base(n => n.Name) { }

        public INode GetNodeByName(string name) { return Find(name); }
    }

    public class EnvVarSet : NamedSet<EnvVar>
    {
        internal EnvVarSet() : base(e => e.Name) { }

        public IEnvVar GetEnvVarByName(string name) { return Find(name); }
    }

    public class FieldSet : NamedSet<DataTypeDeclaration>
    {
        internal FieldSet() : base(f => f.Name) { }

        public IEthernetField GetFieldByName(string name) { return Find(name); }
    }

    public class EventSet : NamedSet<EthernetEvent>
    {
        internal EventSet() : base(e => e.Name) { }

        public IEthernetEvent GetEventByName(string name) { return Find(name); }
    }

    public class ServiceParameterSet : NamedSet<DataTypeDeclaration>
    {
        internal ServiceParameterSet() : base(p => p.Name) { }

        public IDataTypeDeclaration GetServiceParameterByName(string name) { return Find(name); }
    }

    public class ComplexDataTypeMemberSet : NamedSet<DataTypeDeclaration>
    {
        internal ComplexDataTypeMemberSet() : base(m => m.Name) { }

        public IComplexDataTypeMember GetComplexDataTypeMemberByName(string name) { return Find(name); }
    }

    public class DBDatabase
    {
        public EnvVarSet EnvVars { get; } = new EnvVarSet();
    }

    /// <summary>A node of the network.</summary>
    public class Node : INode
    {
        public string Name { get; internal set; }
    }

    /// <summary>A frame, or a PDU mapped to a FlexRay frame.</summary>
    public class Frame : IFrameOrPDU, IFlexRayFrame, IMappedPDU, IMappedPDUSet
    {
        internal readonly List<IMappedPDU> mPDUs = new List<IMappedPDU>();

        public string Name { get; internal set; }

        public MappedSignalSet MappedSignals { get; } = new MappedSignalSet();

        public NodeSet TxNodes { get; } = new NodeSet();

        public NodeSet RxNodes { get; } = new NodeSet();

        public IMappedPDUSet MappedPDUs
        {
            get { return this; }
        }

        public IFrameOrPDU PDU
        {
            get { return this; }
        }

        public IEnumerator<IMappedPDU> GetEnumerator() { return mPDUs.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>A signal mapped to a frame or PDU; it converts raw values to physical ones and holds its attributes.</summary>
    public class DBSignal : IMappedSignal
    {
        internal readonly Dictionary<string, KeyValuePair<double, double>> mAttributes = new Dictionary<string, KeyValuePair<double, double>>();
        internal double mFactor;
        internal double mOffset;

        public DBSignal Signal { get { return this; } }

        public string Name { get; internal set; }

        public RuntimeValueType ValueType { get; internal set; }

        public int Bitcount { get; internal set; }

        public bool IsSigned { get; internal set; }

        public double Min { get; internal set; }

        public double Max { get; internal set; }

        public EncodingAccess LinearEncodingAccess { get; internal set; }

        public EncodingAccess TextualEncodingAccess { get { return LinearEncodingAccess; } }

        public DBSignal ValueConversion { get { return this; } }

        public DBSignal Attributes { get { return this; } }

        public double GetHeuristicalFactor() { return mFactor; }

        public double GetHeuristicalOffset() { return mOffset; }

        public SigvalueResult Raw2PhysDouble(double raw, ref double phys)
        {
            phys = raw * mFactor + mOffset;
            return SigvalueResult.SV_OK;
        }

        public bool AttributeExists(string name) { return mAttributes.ContainsKey(name); }

        /// <summary>Whether the attribute has its default value.</summary>
        public bool IsAttributeDefault(string name)
        {
            return mAttributes[name].Key == mAttributes[name].Value;
        }

        public AttributeResult GetNumberValue(string name, ref double value)
        {
            if (!AttributeExists(name))
                return AttributeResult.AR_NOT_FOUND;
            value = mAttributes[name].Key;
            return AttributeResult.AR_OK;
        }
    }

    public class EnvVar : IEnvVar
    {
        public string Name { get; internal set; }

        public EnvVarDataType DataType { get; internal set; }

        public EnvVarAccessType AccessType { get; internal set; }

        public string Unit { get; internal set; }

        public double Min { get; internal set; }

        public double Max { get; internal set; }

        public EncodingAccess TextualEncodingAccess { get; internal set; }
    }

    /// <summary>A linear or textual encoding.</summary>
    internal class Encoding : ILinearEncoding, ITextualEncoding
    {
        public double Factor { get; set; }

        public double Offset { get; set; }

        public string Unit { get; set; }

        public long LowerBound { get; set; }

        public long UpperBound { get; set; }

        public string Text { get; set; }
    }

    /// <summary>The linear and textual encodings of a signal, variable or declaration.</summary>
    public class EncodingAccess
    {
        public List<ILinearEncoding> LinearEncodings { get; } = new List<ILinearEncoding>();

        public List<ITextualEncoding> TextualEncodings { get; } = new List<ITextualEncoding>();

        public EncodingAccess LinearEncodingAccess { get { return this; } }

        public EncodingAccess TextualEncodingAccess { get { return this; } }

        public bool HasTextualEncodings { get { return TextualEncodings.Count > 0; } }

        public ILinearEncoding GetLinearEncodingForRawValue(double raw)
        {
            return LinearEncodings.FirstOrDefault();
        }

        public EncodingResult GetTextualValue(long raw, ref string text)
        {
            Encoding encoding = TextualEncodings.Cast<Encoding>().FirstOrDefault(e => e.LowerBound <= raw && raw <= e.UpperBound);
            if (encoding == null)
                return EncodingResult.ER_NOT_FOUND;
            text = encoding.Text;
            return EncodingResult.ER_OK;
        }
    }

    internal class CommonDataType : ICommonDataType
    {
        public CommonBaseDataType BaseDataType { get; set; }
    }

    internal class AliasDataType : IAliasDataType
    {
        public IDataType TargetDataType { get; set; }
    }

    internal class EnumDataType : IEnumDataType
    {
        internal readonly List<EnumElement> mElements = new List<EnumElement>();

        public uint InternalBitLength { get; set; }

        public IEnumerable EnumElements { get { return mElements; } }
    }

    internal class EnumElement : IEnumElementUInt32, IEnumElementUInt64
    {
        internal ulong mValue;

        uint IEnumElementUInt32.Value { get { return (uint)mValue; } }

        ulong IEnumElementUInt64.Value { get { return mValue; } }
    }

    internal class ComplexDataType : IComplexDataType
    {
        public ComplexDataTypeClassType ComplexDataTypeClass { get; set; }

        public ComplexDataTypeMemberSet Members { get; } = new ComplexDataTypeMemberSet();
    }

    /// <summary>A field, event parameter or complex type member with its data type and encodings.</summary>
    public class DataTypeDeclaration : IComplexDataTypeMember, IEthernetField
    {
        internal uint? mIndex;

        public string Name { get; internal set; }

        public IDataType DataType { get; internal set; }

        public EncodingAccess SignalEncodingAccess { get; internal set; }

        public PropertyResult GetIndex(ref uint index)
        {
            if (mIndex.HasValue)
                index = mIndex.Value;
            return new PropertyResult { PropertyOK = mIndex.HasValue };
        }
    }

    public class EthernetEvent : IEthernetEvent
    {
        public string Name { get; internal set; }

        public ServiceParameterSet InputParameters { get; } = new ServiceParameterSet();
    }

    internal class ServiceInterface : IEthernetServiceInterface
    {
        public string Name { get; set; }

        public EthernetPackage EthernetPackage { get; set; }

        public FieldSet Fields { get; } = new FieldSet();

        public EventSet Events { get; } = new EventSet();
    }

    internal class ServiceInstance : IEthernetProvidedServiceInstance
    {
        public IEthernetServiceInterface ServiceInterface { get; set; }

        internal int InstanceID { get; set; }

        internal int MajorVersion { get; set; }
    }

    internal class EthernetNode : IEthernetNode
    {
        internal readonly List<IApplicationEndPoint> mEndPoints = new List<IApplicationEndPoint>();

        public IEnumerable<IApplicationEndPoint> ApplicationEndPoints { get { return mEndPoints; } }
    }

    internal class ApplicationEndPoint : IApplicationEndPoint
    {
        internal readonly List<IEthernetProvidedServiceInstance> mInstances = new List<IEthernetProvidedServiceInstance>();

        public IEnumerable<IEthernetProvidedServiceInstance> ProvidedServiceInstances { get { return mInstances; } }
    }

    /// <summary>The network of one database file.</summary>
    internal class DBNetwork : IDBNetwork
    {
        public DBDatabase Database { get; } = new DBDatabase();

        public FrameOrPDUSet FrameOrPDUs { get; } = new FrameOrPDUSet();

        internal string Kind { get; set; }

        internal List<Node> Nodes { get; } = new List<Node>();
    }

    internal class FlexRayNetwork : DBNetwork, IFlexRayCluster
    {
        public FlexRayFrameSet FlexRayFrames { get; } = new FlexRayFrameSet();
    }

    internal class EthernetNetwork : DBNetwork, IEthernetCluster
    {
        internal readonly List<IEthernetNode> mEthernetNodes = new List<IEthernetNode>();

        public IEnumerable<IEthernetNode> EthernetNodes { get { return mEthernetNodes; } }
    }

    /// <summary>
    /// Reads the network of a database file.
    /// </summary>
    internal class DatabaseReader
    {
        private readonly XElement mRoot;
        private readonly Dictionary<string, IDataType> mTypes = new Dictionary<string, IDataType>();

        private DatabaseReader(XElement root)
        {
            mRoot = root;
        }

        internal static DBNetwork Read(string path)
        {
            return new DatabaseReader(XDocument.Load(path).Root).Read();
        }

        private DBNetwork Read()
        {
            string kind = (string)mRoot.Attribute("kind");
            DBNetwork network = kind == "FlexRay" ? new FlexRayNetwork() : kind == "Ethernet" ? new EthernetNetwork() : new DBNetwork();
            network.Kind = kind;
            foreach (XElement node in mRoot.Elements("node"))
                network.Nodes.Add(new Node { Name = (string)node.Attribute("name") });
            foreach (XElement frameElement in mRoot.Elements("frame"))
            {
                Frame frame = ReadFrame(frameElement, network, null);
                if (network is FlexRayNetwork)
                    ((FlexRayNetwork)network).FlexRayFrames.Add(frame);
                foreach (XElement pdu in frameElement.Elements("pdu"))
                    frame.mPDUs.Add(ReadFrame(pdu, network, frame));
            }
            foreach (XElement envVar in mRoot.Elements("envvar"))
            {
                network.Database.EnvVars.Add(new EnvVar
                {
                    Name = (string)envVar.Attribute("name"),
                    DataType = Parse<EnvVarDataType>("DT_", envVar, "type"),
                    AccessType = Parse<EnvVarAccessType>("EV_", envVar, "access"),
                    Unit = (string)envVar.Attribute("unit") ?? "",
                    Min = ReadDouble(envVar, "min", 0),
                    Max = ReadDouble(envVar, "max", 0),
                    TextualEncodingAccess = ReadEncodings(envVar, false)
                });
            }
            if (network is EthernetNetwork)
                ReadServices((EthernetNetwork)network);
            return network;
        }

        /// <summary>Reads a frame, or a PDU that takes the nodes of its frame.</summary>
        private Frame ReadFrame(XElement element, DBNetwork network, Frame parent)
        {
            Frame frame = new Frame { Name = (string)element.Attribute("name") };
            AddNodes(frame.TxNodes, parent == null ? element.Attribute("tx") : null, parent == null ? null : parent.TxNodes, network);
            AddNodes(frame.RxNodes, parent == null ? element.Attribute("rx") : null, parent == null ? null : parent.RxNodes, network);
            foreach (XElement signalElement in element.Elements("signal"))
            {
                DBSignal signal = new DBSignal
                {
                    Name = (string)signalElement.Attribute("name"),
                    ValueType = Parse<RuntimeValueType>("RT_", signalElement, "type"),
                    Bitcount = (int)signalElement.Attribute("bits"),
                    IsSigned = (bool?)signalElement.Attribute("signed") ?? false,
                    Min = ReadDouble(signalElement, "min", 0),
                    Max = ReadDouble(signalElement, "max", 0),
                    LinearEncodingAccess = ReadEncodings(signalElement, true),
                    mFactor = ReadDouble(signalElement, "factor", 1),
                    mOffset = ReadDouble(signalElement, "offset", 0)
                };
                foreach (XElement attribute in signalElement.Elements("attribute"))
                {
                    signal.mAttributes[(string)attribute.Attribute("name")] =
                        new KeyValuePair<double, double>(ReadDouble(attribute, "value", 0), ReadDouble(attribute, "default", 0));
                }
                frame.MappedSignals.Add(signal);
            }
            network.FrameOrPDUs.Add(frame);
            return frame;
        }

        private static void AddNodes(NodeSet nodes, XAttribute names, NodeSet parentNodes, DBNetwork network)
        {
            if (parentNodes != null)
                nodes.AddRange(parentNodes);
            if (names == null)
                return;
            foreach (string name in ((string)names).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Node node = network.Nodes.FirstOrDefault(n => n.Name == name);
                if (node == null)
                {
                    node = new Node { Name = name };
                    network.Nodes.Add(node);
                }
                nodes.Add(node);
            }
        }

        private void ReadServices(EthernetNetwork network)
        {
            Dictionary<string, ServiceInterface> interfaces = new Dictionary<string, ServiceInterface>();
            foreach (XElement element in mRoot.Elements("interface"))
            {
                string package = (string)element.Attribute("package");
                ServiceInterface si = new ServiceInterface
                {
                    Name = (string)element.Attribute("name"),
                    EthernetPackage = package == null ? null : new EthernetPackage { FullPath = package }
                };
                foreach (XElement field in element.Elements("field"))
                    si.Fields.Add(ReadDeclaration(field));
                foreach (XElement eventElement in element.Elements("event"))
                {
                    EthernetEvent ethEvent = new EthernetEvent { Name = (string)eventElement.Attribute("name") };
                    foreach (XElement parameter in eventElement.Elements("parameter"))
                        ethEvent.InputParameters.Add(ReadDeclaration(parameter));
                    si.Events.Add(ethEvent);
                }
                interfaces[package == null ? si.Name : package + "::" + si.Name] = si;
            }
            foreach (XElement nodeElement in mRoot.Elements("ethnode"))
            {
                EthernetNode node = new EthernetNode();
                foreach (XElement endPointElement in nodeElement.Elements("endpoint"))
                {
                    ApplicationEndPoint endPoint = new ApplicationEndPoint();
                    foreach (XElement instance in endPointElement.Elements("instance"))
                    {
                        endPoint.mInstances.Add(new ServiceInstance
                        {
                            ServiceInterface = interfaces[(string)instance.Attribute("interface")],
                            InstanceID = (int)instance.Attribute("id"),
                            MajorVersion = (int)instance.Attribute("major")
                        });
                    }
                    node.mEndPoints.Add(endPoint);
                }
                network.mEthernetNodes.Add(node);
            }
        }

        private DataTypeDeclaration ReadDeclaration(XElement element)
        {
            return new DataTypeDeclaration
            {
                Name = (string)element.Attribute("name"),
                DataType = GetDataType((string)element.Attribute("type")),
                SignalEncodingAccess = ReadEncodings(element, false),
                mIndex = (uint?)element.Attribute("index")
            };
        }

        /// <summary>A data type of the file by name; a missing name gives null.</summary>
        private IDataType GetDataType(string name)
        {
            IDataType type;
            if (name == null)
                return null;
            if (mTypes.TryGetValue(name, out type))
                return type;
            XElement element = mRoot.Elements("datatype").First(t => (string)t.Attribute("name") == name);
            switch ((string)element.Attribute("kind"))
            {
                case "common":
                    type = new CommonDataType { BaseDataType = Parse<CommonBaseDataType>("CDBT_", element, "base") };
                    break;
                case "alias":
                    type = new AliasDataType { TargetDataType = GetDataType((string)element.Attribute("target")) };
                    break;
                case "enum":
                    EnumDataType enumType = new EnumDataType { InternalBitLength = (uint)element.Attribute("bits") };
                    foreach (XElement enumElement in element.Elements("element"))
                        enumType.mElements.Add(new EnumElement { mValue = (ulong)enumElement.Attribute("value") });
                    type = enumType;
                    break;
                default:
                    ComplexDataType complexType = new ComplexDataType { ComplexDataTypeClass = Parse<ComplexDataTypeClassType>("CDTC_", element, "kind") };
                    mTypes[name] = complexType;
                    foreach (XElement member in element.Elements("member"))
                        complexType.Members.Add(ReadDeclaration(member));
                    type = complexType;
                    break;
            }
            mTypes[name] = type;
            return type;
        }

        /// <summary>
        /// The linear encoding (factor, offset, unit; always one when alwaysLinear) and the textual
        /// encodings (value elements) of an element.
        /// </summary>
        private static EncodingAccess ReadEncodings(XElement element, bool alwaysLinear)
        {
            EncodingAccess access = new EncodingAccess();
            if (alwaysLinear || element.Attribute("factor") != null || element.Attribute("offset") != null || element.Attribute("unit") != null)
            {
                access.LinearEncodings.Add(new Encoding
                {
                    Factor = ReadDouble(element, "factor", 1),
                    Offset = ReadDouble(element, "offset", 0),
                    Unit = (string)element.Attribute("unit") ?? ""
                });
            }
            foreach (XElement value in element.Elements("value"))
            {
                long raw = (long)value.Attribute("raw");
                access.TextualEncodings.Add(new Encoding { LowerBound = raw, UpperBound = (long?)value.Attribute("to") ?? raw, Text = (string)value.Attribute("text") });
            }
            return access;
        }

        private static double ReadDouble(XElement element, string name, double defaultValue)
        {
            string text = (string)element.Attribute(name);
            return text == null ? defaultValue : double.Parse(text, CultureInfo.InvariantCulture);
        }

        private static T Parse<T>(string prefix, XElement element, string name)
        {
            return (T)Enum.Parse(typeof(T), prefix + (string)element.Attribute(name), true);
        }
    }
}

namespace Vector.CANalyzer.Database
{
    /// <summary>
    /// A database that cannot be opened.
    /// </summary>
    public class DatabaseException : Exception
    {
        public DatabaseException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

namespace Vector.CANalyzer.DatabaseUtils
{
    using Vector.CANalyzer.Database;
    using Vector.COMdbLib;

    /// <summary>
    /// The open databases by alias.
    /// </summary>
    public class DatabaseManager
    {
        internal readonly Dictionary<string, DBNetwork> mNetworks = new Dictionary<string, DBNetwork>();

        public IDBNetwork GetNetwork(string alias)
        {
            DBNetwork network;
            return mNetworks.TryGetValue(alias, out network) ? network : null;
        }

        /// <summary>The environment variables of all open databases.</summary>
        public EnvVarSet EnvVars
        {
            get
            {
                EnvVarSet envVars = new EnvVarSet();
                foreach (DBNetwork network in mNetworks.Values)
                    envVars.AddRange(network.Database.EnvVars);
                return envVars;
            }
        }
    }

    /// <summary>
    /// Opens and closes the communication databases.
    /// </summary>
    public class DBLibAccess : IDisposable
    {
        public DBLibAccess(bool shared, int minorVersion)
        {
        }

        public DatabaseManager DBLibManager { get; } = new DatabaseManager();

        /// <summary>
        /// Opens the file named in the info string ("...DatabaseFile*&lt;path&gt;*...") under the alias.
        /// </summary>
        public void OpenDatabase(string info, string alias)
        {
            string path = GetDatabaseFile(info);
            try
            {
                DBLibManager.mNetworks[alias] = DatabaseReader.Read(path);
            }
            catch (Exception e) when (!(e is DatabaseException))
            {
                throw new DatabaseException("The database '" + path + "' cannot be opened.", e);
            }
        }

        public void CloseAllDatabases()
        {
            DBLibManager.mNetworks.Clear();
        }

        /// <summary>
        /// Tells the listeners that the databases changed; the stand-in has none.
        /// </summary>
        public void FireDatabaseChanged()
        {
        }

        public void Dispose()
        {
            CloseAllDatabases();
        }

        /// <summary>
        /// The file named in an open info string, or the string itself when it names none.
        /// </summary>
        internal static string GetDatabaseFile(string info)
        {
            const string cMarker = "DatabaseFile*";
            int start = info.LastIndexOf(cMarker);
            if (start < 0)
                return info;
            string path = info.Substring(start + cMarker.Length);
            int end = path.IndexOf('*');
            return end < 0 ? path : path.Substring(0, end);
        }
    }
}
