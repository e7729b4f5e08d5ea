// Stand-in for the symbol selection framework (….SymbolSelection.Controls): the data sources, the
// selection dialog and the explorer control. The data sources read their files through the other
// stand-ins and offer their symbols as SymbolSelectionItems.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Vector.CANalyzer.DataExchange;
using Vector.CANalyzer.Persistency;
using Vector.CANoe.FunctionBus;
using Vector.CANoe.SystemVariables;
using Vector.COMdbLib;

namespace Vector.SymbolSelection.Controls
{
    /// <summary>The kinds of symbols the selection offers; the popup list's names share the values.</summary>
    [Flags]
    public enum SymbolTypes
    {
        None = 0,
        ECU = 0x1,
        CAN = 0x2,
        Signals = CAN,
        EnvironmentVariable = 0x4,
        EnvVars = EnvironmentVariable,
        SysVar = 0x8,
        SysVars = SysVar,
        Message = 0x10,
        Messages = Message,
        DiagnosticParameter = 0x20,
        ServiceSignal = 0x40,
        FunctionBus_Port = 0x80,
        FBVar = FunctionBus_Port,
        FunctionBus_Method = 0x100,
        DiagRequestPrimitives = 0x200,
        DiagResponsePrimitives = 0x400,
        DiagServices = 0x800,
        DiagRequests = 0x1000,
        FBDiagnosticsParameters = 0x2000
    }

    [Flags]
    public enum BusTypes { CAN = 0x1, LIN = 0x2, MOST = 0x4, FlexRay = 0x8, Algorithmic = 0x10, ANY_DIAG_BUS = 0x20 }

    [Flags]
    public enum FunctionBusFEPRoles { Consumer = 0x1, Provider = 0x2, ConsumerForBus = 0x4, ProviderForBus = 0x8, All = 0xF }

    [Flags]
    public enum FunctionBusFEPTypes { DiagRequestServices = 0x1, DiagResponseServices = 0x2, ConfigSyncPoints = 0x4, RTETaskEntryPoint = 0x8, FBDiagnosticSyncPoints = 0x10, All = 0x1F }

    [Flags]
    public enum SignalDataTypes { Digitial = 0x1, Float = 0x2, String = 0x4, Boolean = 0x8 }

    [Flags]
    public enum EnvVarDataTypes { Digitial = 0x1, Float = 0x2, String = 0x4, Physical = 0x8 }

    [Flags]
    public enum SysVarDataTypes { Int = 0x1, Long = 0x2, Enum = 0x4, Double = 0x8, String = 0x10, Data = 0x20, Table = 0x40, Bool = 0x80, ErrorInfo = 0x100, Timestamp = 0x200, Health = 0x400 }

    [Flags]
    public enum FunctionBusVEDataTypes { Physical = 0x1, Value = 0x2, String = 0x4, Data = 0x8, Enum = 0x10 }

    [Flags]
    public enum DiagnosticsParameterDataTypes { Digital = 0x1, Enum = 0x2, Float = 0x4, String = 0x8, Data = 0x10, Table = 0x20, Bool = 0x40, ErrorInfo = 0x80, Timestamp = 0x100, Health = 0x200 }

    [Flags]
    public enum FBTimestampTypes { ServiceEnter = 0x1, ServiceTerminate = 0x2, TaskInputVCALC = 0x4, TaskOutputVCALC = 0x8 }

    [Flags]
    public enum DiagnosticsPrimitiveTypes { ConstraintCodeSyntax = 0x1, ConstraintCodeSemantic = 0x2, ConstraintCodeOther = 0x4 }

    [Flags]
    public enum EnvVarAccessTypes { Readable = 0x1, Writable = 0x2 }

    [Flags]
    public enum SysVarAnlyzLocalModes { Simulation = 0x1, UserVariable = 0x2, UserConstant = 0x4 }

    [Flags]
    public enum SysVarAccessTypes { Readable = 0x1, Writable = 0x2 }

    /// <summary>What the dialog, the explorer and the popup list show.</summary>
    public class SymbolSelectionOptions
    {
        public bool AllowDiagnosticsVariantEditing { get; set; }
        public bool MultiSelect { get; set; }
        public bool ShowNetworkNameColumn { get; set; }
        public bool ShowSubCommunicationObjects { get; set; }
        public bool ShowSymbolsWithoutTxNode { get; set; }
        public BusTypes VisibleBusTypes { get; set; } = BusTypes.CAN | BusTypes.LIN | BusTypes.MOST | BusTypes.FlexRay | BusTypes.Algorithmic | BusTypes.ANY_DIAG_BUS;
        public SignalDataTypes VisibleSignalDataTypes { get; set; } = SignalDataTypes.Digitial | SignalDataTypes.Float | SignalDataTypes.String | SignalDataTypes.Boolean;
        public EnvVarDataTypes VisibleEnvVarDataTypes { get; set; } = EnvVarDataTypes.Digitial | EnvVarDataTypes.Float | EnvVarDataTypes.String | EnvVarDataTypes.Physical;
        public SysVarDataTypes VisibleSysVarDataTypes { get; set; } = SysVarDataTypes.Int | SysVarDataTypes.Long | SysVarDataTypes.Enum | SysVarDataTypes.Double |
            SysVarDataTypes.String | SysVarDataTypes.Data | SysVarDataTypes.Table | SysVarDataTypes.Bool | SysVarDataTypes.ErrorInfo |
            SysVarDataTypes.Timestamp | SysVarDataTypes.Health;
        public FunctionBusVEDataTypes VisibleFunctionBusVEDataTypes { get; set; } = FunctionBusVEDataTypes.Physical | FunctionBusVEDataTypes.Value |
            FunctionBusVEDataTypes.String | FunctionBusVEDataTypes.Data | FunctionBusVEDataTypes.Enum;
        public DiagnosticsParameterDataTypes VisibleDiagnosticsParameterDataTypes { get; set; }
        public FunctionBusFEPRoles VisibleFunctionBusFEPRoles { get; set; }
        public FunctionBusFEPTypes VisibleFunctionBusFEPTypes { get; set; }
        public FBTimestampTypes VisibleFBTimestampTypes { get; set; }
        public DiagnosticsPrimitiveTypes VisibleDiagnosticsPrimitiveTypes { get; set; }
        public EnvVarAccessTypes VisibleEnvVarAccessTypes { get; set; }
        public SysVarAnlyzLocalModes VisibleSysVarAnlyzLocalModes { get; set; }
        public SysVarAccessTypes VisibleSysVarAccessTypes { get; set; }
    }

    public class SymbolSelectionMenuOptions
    {
        public bool EnableContextMenu { get; set; }
    }

    /// <summary>A communication database: its open info string, alias and shown networks.</summary>
    public class COMdbLibDatabase
    {
        public string Path { get; set; }
        public string Alias { get; set; }
        public IList<string> NetworkNames { get; } = new List<string>();
    }

    public class CANdelaDatabase
    {
        public string EcuQualifier { get; set; }
        public string VariantQualifier { get; set; }
        public string Language { get; set; }
        public string Path { get; set; }
    }

    public class SysVarDatabase
    {
        public string Path { get; set; }
    }

    /// <summary>The symbol sources: databases, diagnostic descriptions, system variable files and the advised library.</summary>
    public abstract class SymbolDataSources<TDatabase>
    {
        private FunctionBusLibrary mLibrary;

        public IList<TDatabase> COMdbLibDatabases { get; } = new List<TDatabase>();
        public IList<CANdelaDatabase> CANdelaDatabases { get; } = new List<CANdelaDatabase>();
        public IList<SysVarDatabase> SysVarDatabases { get; } = new List<SysVarDatabase>();

        public void AdviseDataSource(FunctionBusLibrary library)
        {
            mLibrary = library;
        }

        /// <summary>The items of the kinds asked for whose data types the masks of the options show.</summary>
        internal List<SymbolSelectionItem> GetItems(SymbolTypes kinds, SymbolSelectionOptions options)
        {
            List<SymbolSelectionItem> items = new List<SymbolSelectionItem>();
            foreach (TDatabase db in COMdbLibDatabases)
                AddDatabaseItems(items, kinds, options, db);
            foreach (SysVarDatabase db in SysVarDatabases)
                SymbolItemSource.AddSysVarItems(items, kinds, options, db.Path);
            SymbolItemSource.AddFunctionBusItems(items, kinds, options, mLibrary);
            return items;
        }

        internal abstract void AddDatabaseItems(List<SymbolSelectionItem> items, SymbolTypes kinds, SymbolSelectionOptions options, TDatabase database);
    }

    public class SymbolSelectionDataSources : SymbolDataSources<COMdbLibDatabase>
    {
        internal override void AddDatabaseItems(List<SymbolSelectionItem> items, SymbolTypes kinds, SymbolSelectionOptions options, COMdbLibDatabase database)
        {
            SymbolItemSource.AddDatabaseItems(items, kinds, options, Vector.CANalyzer.DatabaseUtils.DBLibAccess.GetDatabaseFile(database.Path),
                                              database.Alias, database.NetworkNames.FirstOrDefault() ?? "");
        }
    }

    /// <summary>
    /// Turns the symbols of the files into selection items of the kinds asked for. A value is listed when the flag of
    /// its data type is set in the mask of its kind; a value of no flag (0) is always listed, as HasFlag(0) holds.
    /// </summary>
    internal static class SymbolItemSource
    {
        internal static void AddDatabaseItems(List<SymbolSelectionItem> items, SymbolTypes kinds, SymbolSelectionOptions options, string path, string databaseName, string networkName)
        {
            DBNetwork network;
            try
            {
                network = DatabaseReader.Read(path);
            }
            catch (Exception)
            {
                return; // a database that cannot be read offers nothing
            }
            BusType busType = network is FlexRayNetwork ? BusType.FlexRay : network is EthernetNetwork ? BusType.Ethernet : BusType.CAN;
            Func<SymbolItemType, string, string, SymbolSelectionItem> add = (itemType, name, path2) =>
            {
                SymbolSelectionItem item = new SymbolSelectionItem
                {
                    ItemType = itemType, Name = name, FullName = databaseName + "::" + path2, DatabaseName = databaseName,
                    NetworkName = networkName, BusType = busType
                };
                items.Add(item);
                return item;
            };
            foreach (IFrameOrPDU frame in network.FrameOrPDUs)
            {
                string nodeName = frame.TxNodes.Count > 0 ? frame.TxNodes[0].Name : "";
                if ((kinds & SymbolTypes.Message) != 0)
                {
                    SymbolSelectionItem item = add(SymbolItemType.SpecificBusMessage, frame.Name, frame.Name);
                    item.MessageName = frame.Name;
                    item.NodeName = nodeName;
                }
                foreach (DBSignal signal in frame.MappedSignals.Cast<DBSignal>().Where(s => (kinds & SymbolTypes.CAN) != 0 &&
                                                                                                  options.VisibleSignalDataTypes.HasFlag(GetSignalDataType(s.ValueType))))
                {
                    SymbolSelectionItem item = add(SymbolItemType.Signal, signal.Name, frame.Name + "::" + signal.Name);
                    item.MessageName = frame.Name;
                    item.NodeName = nodeName;
                    item.SignalName = signal.Name;
                    item.VariableType = signal.ValueType == RuntimeValueType.RT_Integer
                        ? (signal.TextualEncodingAccess.HasTextualEncodings ? SymbolVariableType.Enumeration : SymbolVariableType.Numeric)
                        : signal.ValueType == RuntimeValueType.RT_String ? SymbolVariableType.String
                        : signal.ValueType == RuntimeValueType.RT_Data ? SymbolVariableType.Data : SymbolVariableType.Float;
                }
            }
            foreach (Node node in network.Nodes.Where(n => (kinds & SymbolTypes.ECU) != 0))
                add(SymbolItemType.SingleNode, node.Name, node.Name).NodeName = node.Name;
            foreach (EnvVar envVar in network.Database.EnvVars.Where(e => (kinds & SymbolTypes.EnvironmentVariable) != 0 &&
                                                                                   options.VisibleEnvVarDataTypes.HasFlag(GetEnvVarDataType(e.DataType))))
                add(SymbolItemType.SingleEnvironmentVariable, envVar.Name, envVar.Name).EnvVarName = envVar.Name;
            if (!(network is EthernetNetwork) || (kinds & SymbolTypes.ServiceSignal) == 0)
                return;
            foreach (IEthernetNode node in ((EthernetNetwork)network).EthernetNodes)
            {
                foreach (ServiceInstance instance in node.ApplicationEndPoints.SelectMany(e => e.ProvidedServiceInstances))
                {
                    IEthernetServiceInterface si = instance.ServiceInterface;
                    string serviceName = si.EthernetPackage == null ? si.Name : si.EthernetPackage.FullPath + "::" + si.Name;
                    // Method type 0 is a field, 1 an event.
                    Action<DataTypeDeclaration, string, string, int> addParameter = null;
                    addParameter = (declaration, method, parameterPath, methodType) =>
                    {
                        IDataType type = declaration.DataType;
                        while (type is IAliasDataType)
                            type = ((IAliasDataType)type).TargetDataType;
                        if (type is IComplexDataType)
                        {
                            foreach (DataTypeDeclaration member in ((IComplexDataType)type).Members)
                                addParameter(member, method, parameterPath.Length == 0 ? member.Name : parameterPath + "." + member.Name, methodType);
                            return;
                        }
                        SymbolSelectionItem item = add(SymbolItemType.DiagnosticsService, parameterPath,
                                                       serviceName + "::" + method + (parameterPath.Length == 0 ? "" : "." + parameterPath));
                        item.SignalName = method;
                        item.MessageName = serviceName;
                        item.ID = (instance.InstanceID & 0xFFFF) | ((instance.MajorVersion & 0xFF) << 16) | (methodType << 25);
                    };
                    foreach (DataTypeDeclaration field in si.Fields)
                        addParameter(field, field.Name, "", 0);
                    foreach (EthernetEvent ethEvent in si.Events)
                    {
                        foreach (DataTypeDeclaration parameter in ethEvent.InputParameters)
                            addParameter(parameter, ethEvent.Name, parameter.Name, 1);
                    }
                }
            }
        }

        private static SignalDataTypes GetSignalDataType(RuntimeValueType type)
        {
            switch (type)
            {
                case RuntimeValueType.RT_Integer:
                    return SignalDataTypes.Digitial;
                case RuntimeValueType.RT_Float:
                case RuntimeValueType.RT_Double:
                    return SignalDataTypes.Float;
                case RuntimeValueType.RT_String:
                    return SignalDataTypes.String;
                default:
                    return 0;
            }
        }

        private static EnvVarDataTypes GetEnvVarDataType(EnvVarDataType type)
        {
            switch (type)
            {
                case EnvVarDataType.DT_Integer:
                    return EnvVarDataTypes.Digitial;
                case EnvVarDataType.DT_Float:
                    return EnvVarDataTypes.Float;
                case EnvVarDataType.DT_String:
                    return EnvVarDataTypes.String;
                default:
                    return 0;
            }
        }

        internal static void AddSysVarItems(List<SymbolSelectionItem> items, SymbolTypes kinds, SymbolSelectionOptions options, string path)
        {
            INamespace root;
            try
            {
                root = SystemVariablesReader.ReadFile(path, 0);
            }
            catch (Exception)
            {
                return; // a file that cannot be read offers nothing
            }
            if ((kinds & SymbolTypes.SysVar) != 0)
                AddNamespaceItems(items, options.VisibleSysVarDataTypes, (SysVarNamespace)root, (SysVarNamespace)root);
        }

        private static void AddNamespaceItems(List<SymbolSelectionItem> items, SysVarDataTypes mask, SysVarNamespace root, SysVarNamespace ns)
        {
            string namespaceName = ns.Path.Replace("/", "::");
            string prefix = namespaceName.Length == 0 ? "" : namespaceName + "::";
            foreach (SysVarElement variable in ns.Variables)
            {
                bool isArray = variable.DataType == SVDataType.SVDataIntArray || variable.DataType == SVDataType.SVDataDoubleArray;
                if (mask.HasFlag(GetSysVarDataType(variable)))
                    items.Add(new SymbolSelectionItem
                    {
                        ItemType = isArray ? SymbolItemType.SystemVariableMessage : SymbolItemType.SingleSystemVariable,
                        Name = variable.Name, FullName = prefix + variable.Name, DatabaseName = namespaceName,
                        VariableType = GetVariableType(variable)
                    });
                XElement definition = variable.DataType == SVDataType.SVDataStruct ? root.FindStruct(variable.StructDefinition) : null;
                foreach (XElement memberElement in definition == null ? new XElement[0] : definition.Elements("member").ToArray())
                {
                    SysVarElement member = new SysVarElement(memberElement);
                    if (!mask.HasFlag(GetSysVarDataType(member)))
                        continue;
                    items.Add(new SymbolSelectionItem
                    {
                        ItemType = SymbolItemType.SystemVariableMessage, Name = member.Name,
                        FullName = prefix + variable.Name + "." + member.Name, DatabaseName = namespaceName,
                        VariableType = GetVariableType(member)
                    });
                }
            }
            foreach (SysVarNamespace sub in ns.Subnamespaces)
                AddNamespaceItems(items, mask, root, sub);
        }

        private static SysVarDataTypes GetSysVarDataType(SysVarElement element)
        {
            switch (element.DataType)
            {
                case SVDataType.SVDataInt:
                    return element.HasValueTable ? SysVarDataTypes.Enum : SysVarDataTypes.Int;
                case SVDataType.SVDataInt64:
                    return SysVarDataTypes.Long;
                case SVDataType.SVDataDouble:
                case SVDataType.SVDataDoubleArray:
                    return SysVarDataTypes.Double;
                case SVDataType.SVDataString:
                    return SysVarDataTypes.String;
                case SVDataType.SVDataIntArray:
                    return SysVarDataTypes.Int;
                default:
                    return SysVarDataTypes.Data;
            }
        }

        private static SymbolVariableType GetVariableType(SysVarElement element)
        {
            switch (element.DataType)
            {
                case SVDataType.SVDataInt:
                case SVDataType.SVDataInt64:
                    return element.HasValueTable ? SymbolVariableType.Enumeration : SymbolVariableType.Numeric;
                case SVDataType.SVDataDouble:
                    return SymbolVariableType.Float;
                case SVDataType.SVDataString:
                    return SymbolVariableType.String;
                case SVDataType.SVDataIntArray:
                    return SymbolVariableType.IntegerArray;
                case SVDataType.SVDataDoubleArray:
                    return SymbolVariableType.FloatArray;
                default:
                    return SymbolVariableType.Data;
            }
        }

        /// <summary>The values of the signal ports of the library.</summary>
        internal static void AddFunctionBusItems(List<SymbolSelectionItem> items, SymbolTypes kinds, SymbolSelectionOptions options, FunctionBusLibrary library)
        {
            if (library == null || (kinds & SymbolTypes.FunctionBus_Port) == 0)
                return;
            foreach (KeyValuePair<string, IPort> port in library.Ports.Where(p => p.Value.CommunicationObject is ISignal &&
                options.VisibleFunctionBusVEDataTypes.HasFlag(GetFunctionBusVEDataType(((ISignal)p.Value.CommunicationObject).DataType))))
            {
                items.Add(new SymbolSelectionItem
                {
                    ItemType = SymbolItemType.IFbVus, Name = port.Key.Substring(port.Key.LastIndexOf("::") + 2),
                    FullName = port.Key, FBVEType = SymbolFBVEType.Signal
                });
            }
        }

        private static FunctionBusVEDataTypes GetFunctionBusVEDataType(ISemanticDataType type)
        {
            switch (type.Kind)
            {
                case DataTypeKind.Integer:
                    return type.NumericProperties.ImplToPhysEncodings.TextualEncodings.Encodings.Size > 0
                        ? FunctionBusVEDataTypes.Enum : FunctionBusVEDataTypes.Physical;
                case DataTypeKind.Float:
                    return FunctionBusVEDataTypes.Value;
                case DataTypeKind.String:
                    return FunctionBusVEDataTypes.String;
                case DataTypeKind.None:
                    return 0;
                default:
                    return FunctionBusVEDataTypes.Data;
            }
        }
    }

    public class DialogAppliedEventArgs : EventArgs
    {
    }

    public delegate void DialogAppliedEventHandler(object sender, DialogAppliedEventArgs e);

    /// <summary>Lists the selection items of the data sources; refilled on demand unless updates are suspended.</summary>
    internal class SymbolListView : ListView
    {
        private int mSuspendCount;

        internal SymbolListView()
        {
            View = View.Details;
            FullRowSelect = true;
            HideSelection = false;
            Dock = DockStyle.Fill;
        }

        internal void SuspendRefill()
        {
            ++mSuspendCount;
        }

        internal bool ResumeRefill()
        {
            mSuspendCount = Math.Max(0, mSuspendCount - 1);
            return mSuspendCount == 0;
        }

        internal void Refill(IEnumerable<SymbolSelectionItem> items, bool showNetwork)
        {
            if (mSuspendCount > 0)
                return;
            BeginUpdate();
            Items.Clear();
            Columns.Clear();
            Columns.Add("Symbol", 260);
            Columns.Add("Kind", 140);
            if (showNetwork)
                Columns.Add("Network", 100);
            foreach (SymbolSelectionItem item in items)
            {
                ListViewItem row = new ListViewItem(new[] { item.FullName, item.ItemType.ToString(), item.NetworkName }) { Tag = item };
                Items.Add(row);
            }
            EndUpdate();
        }

        internal IList<SymbolSelectionItem> SelectedSymbols
        {
            get { return SelectedItems.Cast<ListViewItem>().Select(i => (SymbolSelectionItem)i.Tag).ToList(); }
        }
    }

    /// <summary>The symbol selection dialog: OK, Cancel, Apply (when shown) and Help.</summary>
    public class SymbolSelectionDialog : Form
    {
        internal readonly SymbolListView mList = new SymbolListView();
        internal readonly Button mOk = new Button { Text = "OK" };
        internal readonly Button mApply = new Button { Text = "Apply" };
        internal readonly Button mHelp = new Button { Text = "Help" };
        private readonly Button mCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
        private SymbolTypes mSelectableSymbolTypes;
        private bool mShowApplyButton;

        public SymbolSelectionDialog()
        {
            Text = "Symbol Selection";
            ClientSize = new Size(560, 400);
            StartPosition = FormStartPosition.CenterScreen;
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.AddRange(new Control[] { mHelp, mApply, mCancel, mOk });
            Controls.Add(mList);
            Controls.Add(buttons);
            mApply.Visible = false;
            AcceptButton = mOk;
            CancelButton = mCancel;
            mOk.Click += delegate
            {
                SelectedItems = mList.SelectedSymbols.ToList<object>();
                DialogResult = DialogResult.OK;
            };
            mApply.Click += delegate
            {
                SelectedItems = mList.SelectedSymbols.ToList<object>();
                if (DialogApplied != null)
                    DialogApplied(this, new DialogAppliedEventArgs());
            };
            mHelp.Click += delegate
            {
                if (HelpRequest != null)
                    HelpRequest(this, EventArgs.Empty);
            };
        }

        public event DialogAppliedEventHandler DialogApplied;

        public event EventHandler HelpRequest;

        public SymbolTypes SelectableSymbolTypes
        {
            get { return mSelectableSymbolTypes; }
            set { mSelectableSymbolTypes = value; }
        }

        public SymbolSelectionOptions Options { get; } = new SymbolSelectionOptions();

        public SymbolSelectionDataSources DataSources { get; } = new SymbolSelectionDataSources();

        /// <summary>The items chosen by OK or Apply.</summary>
        public IList SelectedItems { get; private set; } = new List<object>();

        public bool ShowApplyButton
        {
            get { return mShowApplyButton; }
            set
            {
                mShowApplyButton = value;
                mApply.Visible = value;
            }
        }

        public void SuspendUpdate()
        {
            mList.SuspendRefill();
        }

        public void ResumeUpdate()
        {
            if (mList.ResumeRefill() && Visible)
                RefillList();
        }

        protected override void OnShown(EventArgs e)
        {
            mList.MultiSelect = Options.MultiSelect;
            SelectedItems = new List<object>();
            RefillList();
            base.OnShown(e);
        }

        private void RefillList()
        {
            mList.Refill(DataSources.GetItems(SelectableSymbolTypes, Options), Options.ShowNetworkNameColumn);
        }
    }

    /// <summary>The symbol explorer: lists the symbols, drags the chosen ones and copies them from its context menu.</summary>
    public class SymbolSelectionControl : Control
    {
        internal readonly SymbolListView mList = new SymbolListView();
        private SymbolTypes mSelectableSymbolTypes;

        public SymbolSelectionControl()
        {
            Controls.Add(mList);
            mList.ItemDrag += delegate { DoDragDrop(CreateDragData(), DragDropEffects.Copy); };
            ContextMenu menu = new ContextMenu();
            menu.MenuItems.Add("Copy", delegate { CopySelection(); });
            menu.Popup += delegate { menu.MenuItems[0].Enabled = MenuOptions.EnableContextMenu; };
            mList.ContextMenu = menu;
        }

        public SymbolTypes SelectableSymbolTypes
        {
            get { return mSelectableSymbolTypes; }
            set
            {
                mSelectableSymbolTypes = value;
                RefillList();
            }
        }

        public SymbolSelectionOptions Options { get; } = new SymbolSelectionOptions();

        public SymbolSelectionMenuOptions MenuOptions { get; } = new SymbolSelectionMenuOptions();

        public SymbolSelectionDataSources DataSources { get; } = new SymbolSelectionDataSources();

        public void SuspendUpdate()
        {
            mList.SuspendRefill();
        }

        public void ResumeUpdate()
        {
            if (mList.ResumeRefill())
                RefillList();
        }

        /// <summary>The data object a drag of the selected items carries.</summary>
        internal DataObject CreateDragData()
        {
            return SymbolList.CreateDataObject(mList.SelectedSymbols);
        }

        internal void CopySelection()
        {
            if (MenuOptions.EnableContextMenu)
                Vector.CANalyzer.DataExchange.Clipboard.Copy(mList.SelectedSymbols);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            if (Visible)
                RefillList();
            base.OnVisibleChanged(e);
        }

        private void RefillList()
        {
            mList.Refill(DataSources.GetItems(SelectableSymbolTypes, Options), Options.ShowNetworkNameColumn);
        }
    }
}
