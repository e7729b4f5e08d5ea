/*
 * Describes the symbols a control can be bound to as read-only records, one derived class per
 * symbol kind, and turns each into a semicolon-separated serialization string. The abstract base
 * stores the kind, name and data type, plus a settable struct name. It builds the string from a
 * version number, these four values and whatever the derived class returns from
 * SerializationFields, in that order. Several derived classes keep a path (member, parameter or
 * port path) in SymbolName and expose it again under their own property name.
 * FunctionBusMethodConfiguration extends the port configuration with parameter lists that callers
 * fill after construction.
 */
using System;
using System.Collections.Generic;

namespace Vector.CANalyzer.Panels.Common
{
    /// <summary>
    /// A symbol a control is bound to. The serialization string is "&lt;version&gt;;&lt;field&gt;;...".
    /// </summary>
    [Serializable]
    public abstract class SymbolConfiguration
    {
        /// <summary>
        /// Version 2 and above carry the data type the symbol had when it was chosen.
        /// </summary>
        private const int cSerializationVersion = 2;

        /// <summary>
        /// Each derived constructor fixes the kind, so callers of the derived classes pass only the
        /// name, the data type and their own fields.
        /// </summary>
        protected SymbolConfiguration(SymbolTypes symbolType, string symbolName, SymbolDataTypes symbolDataType)
        {
            SymbolType = symbolType;
            SymbolName = symbolName;
            SymbolDataType = symbolDataType;
            // StructName starts empty rather than null, so the fifth serialized field stays empty
            // until a caller sets it.
            StructName = "";
        }

        public SymbolTypes SymbolType { get; }

        public SymbolDataTypes SymbolDataType { get; }

        public string SymbolName { get; }

        public string StructName { get; set; }

        public virtual string SerializationString
        {
            get
            {
                // Enums are written as their numbers. Take a SignalConfiguration named "Speed"
                // with message "EngineData", node "Engine", database "database", network "CAN1",
                // channel "1" and data type Float. It gives
                // "2;1;Speed;2;;EngineData;Engine;database;CAN1;1": version 2, Signal 1, Float 2,
                // an empty struct name, then the derived fields.
                List<object> fields = new List<object> { cSerializationVersion, (int)SymbolType, SymbolName, (int)SymbolDataType, StructName };
                // Derived fields always follow the five base fields, in the order the derived
                // class lists them, so reordering SerializationFields changes the stored string.
                fields.AddRange(SerializationFields);
                return string.Join(";", fields);
            }
        }

        /// <summary>
        /// The fields of the derived configuration.
        /// </summary>
        protected abstract object[] SerializationFields { get; }
    }

    /// <summary>
    /// Adds the database name as the sixth serialized field.
    /// </summary>
    [Serializable]
    public class EnvironmentVariableConfiguration : SymbolConfiguration
    {
        public EnvironmentVariableConfiguration(string symbolName, string databaseName, SymbolDataTypes symbolDataType)
            : base(SymbolTypes.EnvironmentVariable, symbolName, symbolDataType)
        {
            DatabaseName = databaseName;
        }

        public string DatabaseName { get; }

        protected override object[] SerializationFields
        {
            get { return new object[] { DatabaseName }; }
        }
    }

    /// <summary>
    /// Adds no fields, so a label "Title" without a data type serializes as "2;64;Title;0;" and
    /// ends with the empty struct name.
    /// </summary>
    [Serializable]
    public class LabelConfiguration : SymbolConfiguration
    {
        public LabelConfiguration(string symbolName, SymbolDataTypes symbolDataType)
            : base(SymbolTypes.Label, symbolName, symbolDataType)
        {
        }

        protected override object[] SerializationFields
        {
            get { return new object[0]; }
        }
    }

    [Serializable]
    public class SignalConfiguration : SymbolConfiguration
    {
        public SignalConfiguration(string symbolName, string messageName, string nodeName, string databaseName,
                                   string networkName, string channelName, SymbolDataTypes symbolDataType)
            : base(SymbolTypes.Signal, symbolName, symbolDataType)
        {
            MessageName = messageName;
            NodeName = nodeName;
            DatabaseName = databaseName;
            NetworkName = networkName;
            ChannelName = channelName;
        }

        public string MessageName { get; }

        public string NodeName { get; }

        public string DatabaseName { get; }

        public string NetworkName { get; }

        public string ChannelName { get; }

        protected override object[] SerializationFields
        {
            get { return new object[] { MessageName, NodeName, DatabaseName, NetworkName, ChannelName }; }
        }
    }

    /// <summary>
    /// A bus message; SymbolName holds the message name.
    /// </summary>
    [Serializable]
    public class MessageConfiguration : SymbolConfiguration
    {
        /// <summary>
        /// Messages carry no data type: None is passed to the base, so the data type field is
        /// always 0. IsFlexRay is written as "True" or "False".
        /// </summary>
        public MessageConfiguration(string messageName, string nodeName, string databaseName, string networkName,
                                    string channelName, bool isFlexRay)
            : base(SymbolTypes.Message, messageName, SymbolDataTypes.None)
        {
            NodeName = nodeName;
            DatabaseName = databaseName;
            NetworkName = networkName;
            ChannelName = channelName;
            IsFlexRay = isFlexRay;
        }

        public string NodeName { get; }

        public string DatabaseName { get; }

        public string NetworkName { get; }

        public string ChannelName { get; }

        public bool IsFlexRay { get; }

        protected override object[] SerializationFields
        {
            get { return new object[] { NodeName, DatabaseName, NetworkName, ChannelName, IsFlexRay }; }
        }
    }

    /// <summary>
    /// A system variable, or one element of it when Index is 0 or above.
    /// </summary>
    [Serializable]
    public class SystemVariableConfiguration : SymbolConfiguration
    {
        /// <summary>
        /// An index below 0 means the whole variable, and CheckSysVarArrayIndex accepts such an
        /// index without looking at the element. It accepts an index of 0 or above only for an
        /// integer or double array element, and only within its length.
        /// </summary>
        public SystemVariableConfiguration(string symbolName, string namespaceName, SymbolDataTypes symbolDataType, int index)
            : base(SymbolTypes.SysVar, symbolName, symbolDataType)
        {
            NamespaceName = namespaceName;
            Index = index;
        }

        public string NamespaceName { get; }

        public int Index { get; }

        protected override object[] SerializationFields
        {
            get { return new object[] { NamespaceName, Index }; }
        }
    }

    /// <summary>
    /// A member of a struct system variable; SymbolName holds the member path.
    /// </summary>
    [Serializable]
    public class SystemVariableMemberConfiguration : SymbolConfiguration
    {
        /// <summary>
        /// The member path goes into SymbolName, and MemberPath reads it back. The variable name,
        /// namespace name and index follow the base fields.
        /// </summary>
        public SystemVariableMemberConfiguration(string memberPath, string variableName, string namespaceName,
                                                 SymbolDataTypes symbolDataType, int index)
            : base(SymbolTypes.SysVarMember, memberPath, symbolDataType)
        {
            VariableName = variableName;
            NamespaceName = namespaceName;
            Index = index;
        }

        public string MemberPath
        {
            get { return SymbolName; }
        }

        public string VariableName { get; }

        public string NamespaceName { get; }

        public int Index { get; }

        protected override object[] SerializationFields
        {
            get { return new object[] { VariableName, NamespaceName, Index }; }
        }
    }

    /// <summary>
    /// A parameter of a diagnostic service primitive; SymbolName holds the parameter path.
    /// </summary>
    [Serializable]
    public class DiagnosticParameterConfiguration : SymbolConfiguration
    {
        /// <summary>
        /// Kept private and used only as a serialized field.
        /// </summary>
        private readonly string mDescription;

        public DiagnosticParameterConfiguration(string parameterPath, string ecuQualifier, string variantQualifier,
                                                string serviceQualifier, string primitiveQualifier, string description,
                                                SymbolDataTypes symbolDataType)
            : base(SymbolTypes.DiagnosticParameter, parameterPath, symbolDataType)
        {
            EcuQualifier = ecuQualifier;
            VariantQualifier = variantQualifier;
            ServiceQualifier = serviceQualifier;
            PrimitiveQualifier = primitiveQualifier;
            mDescription = description;
        }

        public string EcuQualifier { get; }

        public string VariantQualifier { get; }

        public string ServiceQualifier { get; }

        public string PrimitiveQualifier { get; }

        /// <summary>
        /// Index has no setter and no constructor assigns it, so it stays -1 and every serialized
        /// string of this class ends in "-1".
        /// </summary>
        public int Index { get; } = -1;

        protected override object[] SerializationFields
        {
            get { return new object[] { EcuQualifier, VariantQualifier, ServiceQualifier, PrimitiveQualifier, mDescription, Index }; }
        }
    }

    /// <summary>
    /// A parameter of a field or event of an Ethernet service; SymbolName holds the parameter path.
    /// </summary>
    [Serializable]
    public class ServiceSignalConfiguration : SymbolConfiguration
    {
        /// <summary>
        /// Major version, instance ID and method type are private and appear only in the serialized
        /// fields, as numbers.
        /// </summary>
        private readonly int mMajorVersion;
        private readonly int mInstanceID;
        private readonly int mMethodType;

        public ServiceSignalConfiguration(string parameterAndPath, string methodName, int majorVersion, int instanceID,
                                          string serviceInterfaceAndPackage, string databaseName, string networkName,
                                          string channelName, SymbolDataTypes symbolDataType, int methodType)
            : base(SymbolTypes.ServiceSignal, parameterAndPath, symbolDataType)
        {
            MethodName = methodName;
            mMajorVersion = majorVersion;
            mInstanceID = instanceID;
            ServiceInterfaceAndPackage = serviceInterfaceAndPackage;
            DatabaseName = databaseName;
            NetworkName = networkName;
            ChannelName = channelName;
            mMethodType = methodType;
        }

        public string ParameterAndPath
        {
            get { return SymbolName; }
        }

        public string MethodName { get; }

        /// <summary>
        /// "package::interface"; the package is everything before the last "::".
        /// </summary>
        public string ServiceInterfaceAndPackage { get; }

        public string ServiceInterface
        {
            // Skips the package and its "::". For "Pkg::Sub::Iface" the package is "Pkg::Sub" (8
            // characters), so the interface starts at index 10 and reads "Iface". Without a
            // separator the whole string is returned.
            get { return ServiceInterfaceAndPackage.Substring(PackageName.Length == 0 ? 0 : PackageName.Length + 2); }
        }

        public string PackageName
        {
            get
            {
                // LastIndexOf keeps nested package parts in the package and leaves only the part
                // after the final "::" for the interface.
                int lastIndexOfSeparator = ServiceInterfaceAndPackage.LastIndexOf("::");
                return lastIndexOfSeparator == -1 ? "" : ServiceInterfaceAndPackage.Substring(0, lastIndexOfSeparator);
            }
        }

        public string DatabaseName { get; }

        public string NetworkName { get; }

        public string ChannelName { get; }

        protected override object[] SerializationFields
        {
            get { return new object[] { MethodName, mMajorVersion, mInstanceID, ServiceInterfaceAndPackage, DatabaseName, NetworkName, ChannelName, mMethodType }; }
        }
    }

    /// <summary>
    /// A value of a function bus port or functional end point; SymbolName holds the port path.
    /// </summary>
    [Serializable]
    public class FunctionBusPortConfiguration : SymbolConfiguration
    {
        public FunctionBusPortConfiguration(string portPath, string namespaceName, string member, FBSymbolVeType fbType,
                                            SymbolDataTypes symbolDataType)
            : this(SymbolTypes.FunctionBus_Port, portPath, namespaceName, member, fbType, symbolDataType)
        {
        }

        /// <summary>
        /// This constructor is protected so FunctionBusMethodConfiguration can pass
        /// FunctionBus_Method. The public constructor always passes FunctionBus_Port.
        /// </summary>
        protected FunctionBusPortConfiguration(SymbolTypes symbolType, string portPath, string namespaceName, string member,
                                               FBSymbolVeType fbType, SymbolDataTypes symbolDataType)
            : base(symbolType, portPath, symbolDataType)
        {
            NamespaceName = namespaceName;
            Member = member;
            FbType = fbType;
        }

        public string NamespaceName { get; }

        public string PortPath
        {
            get { return SymbolName; }
        }

        public string Member { get; }

        public FBSymbolVeType FbType { get; }

        public string PortPathWithNamespace
        {
            // Joins the namespace and port path with "::"; for example, "NS" and "Door.Window"
            // give "NS::Door.Window".
            get { return NamespaceName + "::" + PortPath; }
        }

        protected override object[] SerializationFields
        {
            // FbType is written as its number, so Property is written as 2.
            get { return new object[] { NamespaceName, Member, (int)FbType }; }
        }
    }

    /// <summary>
    /// A function of a function bus port with its parameters.
    /// </summary>
    [Serializable]
    public class FunctionBusMethodConfiguration : FunctionBusPortConfiguration
    {
        /// <summary>
        /// Passes an empty member and inherits the port's serialization, so the parameter lists and
        /// ReturnParameter are not part of SerializationString.
        /// </summary>
        public FunctionBusMethodConfiguration(string portPath, string namespaceName, FBSymbolVeType fbType, SymbolDataTypes symbolDataType)
            : base(SymbolTypes.FunctionBus_Method, portPath, namespaceName, "", fbType, symbolDataType)
        {
        }

        /// <summary>
        /// The lists start empty and cannot be replaced; callers can only fill them.
        /// </summary>
        public List<FunctionBusPortConfiguration> InputParameterList { get; } = new List<FunctionBusPortConfiguration>();

        public List<FunctionBusPortConfiguration> OutputParameterList { get; } = new List<FunctionBusPortConfiguration>();

        public List<FunctionBusPortConfiguration> InOutParameterList { get; } = new List<FunctionBusPortConfiguration>();

        public FunctionBusPortConfiguration ReturnParameter { get; set; }
    }
}
