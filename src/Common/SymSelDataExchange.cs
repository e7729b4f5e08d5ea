/*
 * Collects symbols chosen in a symbol-selection data exchange into a flat list of value objects.
 * The host drives SymSelDataExchangeList through IDataExchangeClient: DataProcessingStarting
 * empties the list, and each ProcessSymbolicInfo call converts one SymbolSelectionItem and appends
 * it unless a matching message-level entry is already present. The conversion lives in the nested
 * static helper SymSelDataExchange.SymSelItemConverter. It turns the item's type, its
 * "::"-separated full name and its packed ID into database, message, node and network names, plus
 * a symbol type, data type and function-bus value type. SymSelDataExchange is the read-only record
 * that results.
 */
namespace Vector.CANalyzer.Panels.Common 
{  
	using System; 
	using System.Collections; 
  using Vector.CANalyzer.DataExchange;
    using Vector.CANalyzer;

	/// <summary>
	/// Is itself the result list, filled as a side effect of the exchange callbacks, so it holds
	/// one SymSelDataExchange per accepted symbol. Its content is only meaningful between
	/// DataProcessingStarting and the next such call.
	/// </summary>
	internal class SymSelDataExchangeList : ArrayList, IDataExchangeClient
	{
		public SymSelDataExchangeList()
		{
		} 

    #region IDataExchangeClient Members

    public void DataProcessingStarting()
    {
      // Clearing here makes each processing run start from an empty list, so results of earlier
      // runs do not mix with the new ones.
      base.Clear();
    }

    /// <summary>
    /// Ending a run, control data and signal info need no handling; only symbolic info adds
    /// entries.
    /// </summary>
    public void DataProcessingEnded()
    {
    }

    public void ProcessControlData(object controlData)
    {
    }

    public void ProcessSignalInfo(ISignalInfo signalInfo, object controlData, IntPtr dataValues)
    {
    }

    /// <summary>
    /// Null items are ignored. Otherwise the item is converted and added unless a duplicate is
    /// found.
    /// </summary>
    public void ProcessSymbolicInfo(SymbolSelectionItem symbolicData, object controlData, ISignalInfo signalInfo, IntPtr dataValues)
    {
      if (symbolicData != null)
      {
        // Defaults matching the ones Convert writes first; they stay in place only if Convert does
        // not get a non-null item.
        SymbolTypes symbolType = SymbolTypes.UnknownSymbol;
        SymbolDataTypes symbolDataType = SymbolDataTypes.Unknown;
        string symbolName = "";
        string dbName = "";
        string msgName = "";
        string nodeName = "";
        string networkName = "";
        string description = "";
        int index = -1;
        int majorVersion = -1;
        int instanceID = -1;
        BusType busType = BusType.BusDefault;
        int methodType = 0;
        FBSymbolVeType fbVEType = 0;
        // The bool result is not checked. For an unhandled item type Convert still fills in the
        // defaults plus the item's Name and Description, so such an item is added too.
        SymSelDataExchange.SymSelItemConverter.Convert(symbolicData, ref symbolType, ref symbolDataType,
                                          ref symbolName, ref dbName, ref msgName, ref nodeName,
                                          ref networkName, ref description, ref index, ref majorVersion, ref instanceID, ref busType,
					                                ref methodType, ref fbVEType);

        SymSelDataExchange item = new SymSelDataExchange(symbolType,
                                                         symbolDataType,
                                                         symbolName,
                                                         dbName,
                                                         msgName,
                                                         nodeName,
                                                         networkName,
                                                         description,
                                                         index,
                                                         majorVersion,
                                                         instanceID,
                                                         busType,
                                                         methodType,
                                                         fbVEType);
        // Linear scan over all entries already collected, so each add costs O(n) comparisons.
        bool bFound = false;

        // ------------------------------------------------
        // Search item to prevent double item in the list
        // ------------------------------------------------
        foreach (SymSelDataExchange symSelDataExchangeItem in this)
        {
            // The duplicate check only applies when the new item or the existing one has
            // SymbolName equal to MessageName. Two entries where neither does are never treated as
            // duplicates, even when all their fields match.
            if ((item.SymbolName == item.MessageName) ||
                (symSelDataExchangeItem.SymbolName == symSelDataExchangeItem.MessageName))
            {
                // SymbolName, SymbolType, data types, Index, BusType and Description take no part
                // in this comparison. For example, two entries for message "M" in the same
                // database, network and node with equal ID-derived values count as one.
                if ((item.MessageName == symSelDataExchangeItem.MessageName) &&
                    (item.DatabaseName == symSelDataExchangeItem.DatabaseName) &&
                    (item.NetworkName == symSelDataExchangeItem.NetworkName) &&
                    (item.NodeName == symSelDataExchangeItem.NodeName) &&
                    (item.InstanceID == symSelDataExchangeItem.InstanceID) &&
                    (item.MajorVersion == symSelDataExchangeItem.MajorVersion) &&
                    (item.MethodType == symSelDataExchangeItem.MethodType))
                {
                    bFound = true;
                    break; // stop loop, if item was found...
                }
            }
        }

        // Only the first of a set of equal entries is kept, so list order follows arrival order.
        if (!bFound)
        {
            base.Add(item);
        }
      }
    } 

    #endregion
  }
  
  /// <summary>
  /// Immutable record of one selected symbol. Every value is set once in the constructor and
  /// exposed through getters only.
  /// </summary>
  internal class SymSelDataExchange
  {
    /// <summary>
    /// Stores the arguments unchanged; null strings are kept as null, which replaces the
    /// empty-string field initialisers.
    /// </summary>
    public SymSelDataExchange(SymbolTypes symbolType, 
                              SymbolDataTypes symbolDataType, 
                              string symbolName,
                              string databaseName,
                              string messageName,
                              string nodeName,
                              string networkName,
                              string description,
                              int index,
                              int majorVersion,
                              int instanceID,
                              BusType busType,
                              int methodType,
                              FBSymbolVeType fbVEType)
    {
      m_SymbolType       = symbolType;
      m_SymbolDataType   = symbolDataType;
      m_SymbolName       = symbolName;
      m_DBName           = databaseName;
      m_NodeName         = nodeName;
      m_MessageName      = messageName;
      m_NetworkName      = networkName;
      m_Description      = description;
      m_Index            = index;
      m_MajorVersion     = majorVersion;
      m_InstanceID       = instanceID;
      m_BusType          = busType;
			m_MethodType       = methodType;
			m_FBVEType         = fbVEType;
    }

    public SymbolTypes SymbolType
    {
      get { return m_SymbolType; }
    }

    public SymbolDataTypes SymbolDataType
    {
      get { return m_SymbolDataType; }
    }

    public string NetworkName
    {
      get { return m_NetworkName; }
    }

    public string DatabaseName
    {
      get { return m_DBName; }
    }

    public string NodeName
    {
      get { return m_NodeName; }
    }

    public string MessageName
    {
      get { return m_MessageName; }
    }

    public string SymbolName
    {
      get { return m_SymbolName; }
    }

    public string Description
    {
      get { return m_Description; }
    }

    public int Index
    {
      get { return m_Index; }
    } 

    public int MajorVersion
    {
      get { return m_MajorVersion; }
    }

    public int InstanceID
    {
      get { return m_InstanceID; }
    }

    public BusType BusType
    {
      get { return m_BusType; }
    }

    public int MethodType
    {
      get { return m_MethodType; }
    }

    public FBSymbolVeType FBVEType
    {
      get { return m_FBVEType; }
    }

    // --------------
    // Member Fields
    // --------------
    private string      m_NetworkName = "";
    private string      m_DBName      = "";
    private string      m_NodeName    = "";
    private string      m_MessageName = "";
    private string      m_SymbolName  = "";
    private string      m_Description = "";
    /// <summary>
    /// -1 is the "not set" value for Index, MajorVersion and InstanceID, matching what Convert
    /// writes before any branch runs.
    /// </summary>
    private int         m_Index       = -1;
    private int         m_MajorVersion  = -1;
    private int         m_InstanceID    = -1;

    private SymbolTypes     m_SymbolType;
    private SymbolDataTypes m_SymbolDataType;
    private BusType         m_BusType;
    private int             m_MethodType;
    private FBSymbolVeType  m_FBVEType;

    /// <summary>
    /// Static-only helper; the private constructor stops instances from being created.
    /// </summary>
    internal class SymSelItemConverter
    {
        private SymSelItemConverter()
        {
        }

        /// <summary>
        /// Writes every ref argument when symbolicData is not null, first with defaults and then
        /// with the fields the item type supplies. Returns true only for the item types handled
        /// below; for null it returns false and leaves all arguments untouched.
        /// </summary>
        public static bool Convert(SymbolSelectionItem    symbolicData,
                                   ref SymbolTypes        symbolType,
                                   ref SymbolDataTypes    symbolDataType,
                                   ref string             symbolName,
                                   ref string             databaseName,
                                   ref string             messageName,
                                   ref string             nodeName,
                                   ref string             networkName,
                                   ref string             description,
                                   ref int                index,
                                   ref int                majorVersion,
                                   ref int                instanceID,
                                   ref BusType            busType,
                                   ref int                methodType,
                                   ref FBSymbolVeType     fbVEType)
        {
            if (symbolicData != null)
            {
                // Resetting all outputs first means each branch only sets the fields it knows, and
                // nothing from a caller's earlier values leaks through.
                symbolType = SymbolTypes.UnknownSymbol;
                symbolDataType = SymbolDataTypes.Unknown;
                symbolName = symbolicData.Name;
                databaseName = String.Empty;
                messageName = String.Empty;
                nodeName = String.Empty;
                networkName = String.Empty;
                description = symbolicData.Description;
                index = -1;
                majorVersion = -1;
                instanceID = -1;
                busType = BusType.BusDefault;
                methodType = 0;
                fbVEType = 0;

                // System and environment variables take names straight from the item's properties.
                // Only the system variable branch translates the variable type into a data type.
                if (symbolicData.ItemType == SymbolItemType.SingleSystemVariable)
                {
                    symbolType = SymbolTypes.SingleSysVar;
                    databaseName = symbolicData.DatabaseName;
                    symbolDataType = TranslateVariableTypeToDataTypeFlags(symbolicData.VariableType);
                }
                else if (symbolicData.ItemType == SymbolItemType.SingleEnvironmentVariable)
                {
                    symbolType = SymbolTypes.SingleEnvVar;
                    databaseName = symbolicData.DatabaseName;
                    messageName = symbolicData.MessageName;
                    nodeName = symbolicData.NodeName;
                    networkName = symbolicData.NetworkName;
                }
                else if (symbolicData.ItemType == SymbolItemType.SystemVariableMessage)
                {
                    // The full name is split on "::". Every part except the last is rejoined as
                    // the database name, and the last part is the symbol path. For example,
                    // "A::B::C.x" gives parts A, B, C.x and database name "A::B".
                    string[] astrNames = symbolicData.FullName.Split(new string[] { "::" }, StringSplitOptions.None);

                    // With one part only, such as "C", there is no database prefix and
                    // databaseName stays empty.
                    if (astrNames.Length > 1)
                        databaseName = astrNames[0];

                    for (int i = 1; i < (astrNames.Length - 1); ++i)
                        databaseName = string.Format("{0}::{1}", databaseName, astrNames[i]);

                    // The last part is taken even when the split yields a single element, so the
                    // whole full name becomes the symbol path.
                    string strFullName = astrNames[astrNames.Length - 1];

                    // A '.' or '[' marks an element inside a message. For "C.x" sepidx is 1, so
                    // the type is SysVarMsgElement; for "C" it is -1, so the type is
                    // SysVarMessage.
                    int sepidx = strFullName.IndexOfAny(new char[] { '.', '[' });

                    if (sepidx != -1)
                        symbolType = SymbolTypes.SysVarMsgElement;
                    else
                        symbolType = SymbolTypes.SysVarMessage;

                    // The symbol name keeps the separator here: "C.x" gives ".x" and "C[2]" gives
                    // "[2]". The next step removes only a leading dot, so array elements keep
                    // their bracket.
                    symbolName = (sepidx == -1) ? strFullName : strFullName.Substring(sepidx);

                    if (symbolName.StartsWith("."))
                        symbolName = symbolName.Substring(1);

                    // The part before the separator is the message name, for example "C" for both
                    // "C.x" and "C[2]"; without a separator messageName stays empty.
                    if (sepidx != -1)
                        messageName = strFullName.Substring(0, sepidx);

                    symbolDataType = TranslateVariableTypeToDataTypeFlags(symbolicData.VariableType);

                    // Index is the numeric value of the item's BusType. When it is not negative,
                    // the translated data type is remapped: Data becomes Integer, Table becomes
                    // FloatingPoint and any other type becomes Unknown.
                    index = (int)symbolicData.BusType;

                    if (index > -1)
                    {
                        switch (symbolDataType)
                        {
                            case SymbolDataTypes.Data:
                                symbolDataType = SymbolDataTypes.Integer;
                                break;
                            case SymbolDataTypes.Table:
                                symbolDataType = SymbolDataTypes.FloatingPoint;
                                break;
                            default:
                                symbolDataType = SymbolDataTypes.Unknown;
                                break;
                        }
                    }
                }
                else if (symbolicData.ItemType == SymbolItemType.IFbVus)
                {
                    // Same "::" split as for system-variable messages: all parts but the last form
                    // the database name.
                    string[] astrNames = symbolicData.FullName.Split(new string[] { "::" }, StringSplitOptions.None);

                    if (astrNames.Length > 1)
                      databaseName = astrNames[0];

                    for (int idx = 1; idx < (astrNames.Length - 1); ++idx)
                        databaseName = string.Format("{0}::{1}", databaseName, astrNames[idx]);

                    symbolDataType = SymbolDataTypes.Unknown;
                    // Copies the function-bus value type name for name. A value not listed here
                    // leaves fbVEType at its reset value 0.
                    switch (symbolicData.FBVEType)
                    {
                        case SymbolFBVEType.Float:        fbVEType = FBSymbolVeType.Float;        break;
                        case SymbolFBVEType.Int64:        fbVEType = FBSymbolVeType.Int64;        break;
                        case SymbolFBVEType.Int:          fbVEType = FBSymbolVeType.Int;          break;
                        case SymbolFBVEType.String:       fbVEType = FBSymbolVeType.String;       break;
                        case SymbolFBVEType.Physical:     fbVEType = FBSymbolVeType.Physical;     break;
                        case SymbolFBVEType.Table:        fbVEType = FBSymbolVeType.Table;        break;
                        case SymbolFBVEType.Data:         fbVEType = FBSymbolVeType.Data;         break;
                        case SymbolFBVEType.Enum:         fbVEType = FBSymbolVeType.Enum;         break;
                        case SymbolFBVEType.Value:        fbVEType = FBSymbolVeType.Value;        break;
                        case SymbolFBVEType.ConfigValue:  fbVEType = FBSymbolVeType.ConfigValue;  break;
                        case SymbolFBVEType.ConfigAdmin:  fbVEType = FBSymbolVeType.ConfigAdmin;  break;
                        case SymbolFBVEType.Auto:         fbVEType = FBSymbolVeType.Auto;         break;
                        case SymbolFBVEType.ConfigStatus: fbVEType = FBSymbolVeType.ConfigStatus; break;
                        case SymbolFBVEType.Struct:       fbVEType = FBSymbolVeType.Struct;       break;
                        case SymbolFBVEType.Array:        fbVEType = FBSymbolVeType.Array;        break;
                    }

                    symbolType = SymbolTypes.FunctionVariable;
                    symbolName = astrNames[astrNames.Length - 1];
                    // A '#' splits the last part into symbol and message name, for example
                    // "var#msg" gives symbolName "var" and messageName "msg". Any part after a
                    // second '#' is dropped.
                    string[] fullNameSplitted = symbolName.Split('#');
                    if (fullNameSplitted.Length > 1)
                    {
                        symbolName = fullNameSplitted[0];
                        messageName = fullNameSplitted[1];
                    }
                    else
                    {
                        messageName = string.Empty;
                        // Without '#', a Physical value on BusType.ALL whose name contains
                        // "consumerSide[" takes the text after its last '.' as message name. For
                        // example, "consumerSide[0].val" gives messageName "val", while symbolName
                        // keeps the full "consumerSide[0].val".
                        if ((FBSymbolVeType.Physical == fbVEType) &&
                            (symbolicData.BusType == BusType.ALL) &&
                            symbolName.Contains("consumerSide["))
                        {
                            fullNameSplitted = symbolName.Split('.');
                            if (fullNameSplitted.Length > 1)
                            {
                                messageName = fullNameSplitted[fullNameSplitted.Length - 1];
                                symbolType = SymbolTypes.FunctionVariableConsumerSideInsideVE;
                            }
                        }
                    }
                }
                else if (symbolicData.ItemType == SymbolItemType.IFbVccPoint)
                {
                    // Same name handling as the branch above, but without the consumerSide rule.
                    string[] astrNames = symbolicData.FullName.Split(new string[] { "::" }, StringSplitOptions.None);

                    if (astrNames.Length > 1)
                        databaseName = astrNames[0];

                    for (int i = 1; i < (astrNames.Length - 1); ++i)
                        databaseName = string.Format("{0}::{1}", databaseName, astrNames[i]);

                    symbolType = SymbolTypes.FunctionVariable;
                    symbolName = astrNames[astrNames.Length - 1];

                    string[] fullNameSplitted = symbolName.Split('#');
                    if (fullNameSplitted.Length > 1)
                    {
                        symbolName = fullNameSplitted[0];
                        messageName = fullNameSplitted[1];
                    }
                    else
                    {
                        messageName = string.Empty;
                    }

                    symbolDataType = SymbolDataTypes.Unknown;
                    // This mapping lists ConfigAdmin and ConfigStatus nowhere, so for those values
                    // fbVEType stays 0.
                    switch (symbolicData.FBVEType)
                    {
                        case SymbolFBVEType.Float:       fbVEType = FBSymbolVeType.Float;       break;
                        case SymbolFBVEType.Int64:       fbVEType = FBSymbolVeType.Int64;       break;
                        case SymbolFBVEType.Int:         fbVEType = FBSymbolVeType.Int;         break;
                        case SymbolFBVEType.String:      fbVEType = FBSymbolVeType.String;      break;
                        case SymbolFBVEType.Physical:    fbVEType = FBSymbolVeType.Physical;    break;
                        case SymbolFBVEType.Table:       fbVEType = FBSymbolVeType.Table;       break;
                        case SymbolFBVEType.Data:        fbVEType = FBSymbolVeType.Data;        break;
                        case SymbolFBVEType.Enum:        fbVEType = FBSymbolVeType.Enum;        break;
                        case SymbolFBVEType.Value:       fbVEType = FBSymbolVeType.Value;       break;
                        case SymbolFBVEType.ConfigValue: fbVEType = FBSymbolVeType.ConfigValue; break;
                        case SymbolFBVEType.Auto:        fbVEType = FBSymbolVeType.Auto;        break;
                        case SymbolFBVEType.Struct:      fbVEType = FBSymbolVeType.Struct;      break;
                        case SymbolFBVEType.Array:       fbVEType = FBSymbolVeType.Array;       break;
                    }
                }
                else if (symbolicData.ItemType == SymbolItemType.SpecificBusMessage)
                {
                    // Bus messages carry the item's BusType; Signal items below take the same
                    // fields and are also typed BusMessage.
                    symbolType = SymbolTypes.BusMessage;
                    databaseName = symbolicData.DatabaseName;
                    messageName = symbolicData.MessageName;
                    nodeName = symbolicData.NodeName;
                    networkName = symbolicData.NetworkName;
                    busType = symbolicData.BusType;
                }
                else if (symbolicData.ItemType == SymbolItemType.SingleNode)
                {
                    symbolType = SymbolTypes.Node;
                    databaseName = symbolicData.DatabaseName;
                    nodeName = symbolicData.NodeName;
                }
                else if (symbolicData.ItemType == SymbolItemType.Signal)
                {
                    symbolType = SymbolTypes.BusMessage;
                    databaseName = symbolicData.DatabaseName;
                    messageName = symbolicData.MessageName;
                    nodeName = symbolicData.NodeName;
                    networkName = symbolicData.NetworkName;
                    busType = symbolicData.BusType;
                }
                else if (symbolicData.ItemType == SymbolItemType.CANSignalVariable)
                {
                    // The item's SignalName is stored in nodeName and EnvVarName in networkName,
                    // so readers of the record must look for them in those fields.
                    symbolType = SymbolTypes.SignalVariable;
                    symbolDataType = SymbolDataTypes.FloatingPoint;
                    databaseName = symbolicData.DatabaseName;
                    nodeName = symbolicData.SignalName;
                    networkName = symbolicData.EnvVarName;
                    messageName = symbolicData.MessageName;
                }
                else if (symbolicData.ItemType == SymbolItemType.DiagnosticsService)
                {
                    // MessageName goes to nodeName and SignalName to messageName, and the numeric
                    // ID is unpacked into three values.
                    symbolType = SymbolTypes.Service;
                    databaseName = symbolicData.DatabaseName;
                    nodeName = symbolicData.MessageName;
                    networkName = symbolicData.NetworkName;
                    messageName = symbolicData.SignalName;
                    // Bits 0-15 are the instance ID, bits 16-23 the major version and bits 25-26
                    // the method type; bit 24 is not read. For example, ID 0x02050007 gives
                    // instanceID 7, majorVersion 5 and methodType 1.
                    instanceID = symbolicData.ID & 0xFFFF;
                    majorVersion = (symbolicData.ID >> 16) & 0xFF;
                    methodType = (symbolicData.ID >> 25) & 0x03;
                }
                else
                    return false;
                
                // Reached only by the handled item types; an unhandled type returned false above
                // with the defaults already written.
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// One-to-one mapping of variable types to data types; any type not listed yields Unknown.
        /// </summary>
        private static SymbolDataTypes TranslateVariableTypeToDataTypeFlags(SymbolVariableType type)
        {
            switch (type)
            {
                case SymbolVariableType.Numeric:
                    return SymbolDataTypes.Integer;
                case SymbolVariableType.Enumeration:
                    return SymbolDataTypes.EnumValue;
                case SymbolVariableType.Float:
                    return SymbolDataTypes.FloatingPoint;
                case SymbolVariableType.Boolean:
                    return SymbolDataTypes.Boolean;
                case SymbolVariableType.String:
                    return SymbolDataTypes.String;
                case SymbolVariableType.Data:
                    return SymbolDataTypes.Data;
                case SymbolVariableType.Table:
                    return SymbolDataTypes.Table;
                default:
                    return SymbolDataTypes.Unknown;
            }
        }

    }
  }
}
