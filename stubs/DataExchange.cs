// Stand-in for the host's data exchange (….DataExchange): symbol selection items and the symbol
// list that travels by drag and drop or the clipboard. Also the host's icon table
// (StaticGlobalParameters), which the stand-in fills with blank placeholder icons.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Vector.CANalyzer
{
    public static class StaticGlobalParameters
    {
        /// <summary>The host's custom icons for system variables: blank placeholders here.</summary>
        public static Icon[] GetCustomIcons()
        {
            Icon[] icons = new Icon[4];
            for (int i = 0; i < icons.Length; ++i)
            {
                using (Bitmap bitmap = new Bitmap(16, 16))
                    icons[i] = Icon.FromHandle(bitmap.GetHicon());
            }
            return icons;
        }
    }
}

namespace Vector.CANalyzer.DataExchange
{
    public enum BusType
    {
        BusDefault = -1,
        None = 0,
        ALL,
        CAN,
        FlexRay,
        Ethernet
    }

    public enum SymbolItemType
    {
        SingleSystemVariable,
        SingleEnvironmentVariable,
        SystemVariableMessage,
        IFbVus,
        IFbVccPoint,
        SpecificBusMessage,
        SingleNode,
        Signal,
        CANSignalVariable,
        DiagnosticsService
    }

    public enum SymbolVariableType
    {
        Numeric,
        Enumeration,
        Float,
        Boolean,
        String,
        Data,
        Table,
        IntegerArray,
        FloatArray
    }

    /// <summary>The value entity type of a function bus item; Signal is the plain value of a signal port.</summary>
    public enum SymbolFBVEType
    {
        Signal,
        Float,
        Int64,
        Int,
        String,
        Physical,
        Table,
        Data,
        Enum,
        Value,
        ConfigValue,
        ConfigAdmin,
        Auto,
        ConfigStatus,
        Struct,
        Array
    }

    public interface ISignalInfo
    {
    }

    /// <summary>Takes the items of a data exchange run.</summary>
    public interface IDataExchangeClient
    {
        void DataProcessingStarting();

        void DataProcessingEnded();

        void ProcessControlData(object controlData);

        void ProcessSignalInfo(ISignalInfo signalInfo, object controlData, IntPtr dataValues);

        void ProcessSymbolicInfo(SymbolSelectionItem symbolicData, object controlData, ISignalInfo signalInfo, IntPtr dataValues);
    }

    /// <summary>A symbol offered by the symbol selection.</summary>
    [Serializable]
    public class SymbolSelectionItem
    {
        public string Name { get; set; } = "";

        public string FullName { get; set; } = "";

        public string Description { get; set; } = "";

        public SymbolItemType ItemType { get; set; }

        public SymbolVariableType VariableType { get; set; }

        public SymbolFBVEType FBVEType { get; set; }

        public BusType BusType { get; set; } = BusType.BusDefault;

        public string DatabaseName { get; set; } = "";

        public string NetworkName { get; set; } = "";

        public string NodeName { get; set; } = "";

        public string MessageName { get; set; } = "";

        public string SignalName { get; set; } = "";

        public string EnvVarName { get; set; } = "";

        public int ID { get; set; }
    }

    public static class TransferFormat
    {
        public const int LIST = 2;
    }

    /// <summary>The symbol list carried by a data object, with its transfer format.</summary>
    [Serializable]
    internal class SymbolList
    {
        internal const string cDataFormat = "SymbolSelectionList";

        internal int Format;
        internal SymbolSelectionItem[] Items;

        internal static DataObject CreateDataObject(IList<SymbolSelectionItem> items)
        {
            return new DataObject(cDataFormat, new SymbolList { Format = TransferFormat.LIST, Items = new List<SymbolSelectionItem>(items).ToArray() });
        }

        internal static SymbolList From(IDataObject dataObject)
        {
            return dataObject == null ? null : dataObject.GetData(cDataFormat) as SymbolList;
        }

        /// <summary>Hands the items of the data object's list to the client; nothing when it has none.</summary>
        internal static void Feed(IDataObject dataObject, IDataExchangeClient client)
        {
            SymbolList list = From(dataObject);
            if (list == null)
                return;
            client.DataProcessingStarting();
            foreach (SymbolSelectionItem item in list.Items)
                client.ProcessSymbolicInfo(item, null, null, IntPtr.Zero);
            client.DataProcessingEnded();
        }
    }

    public static class DragAndDrop
    {
        /// <summary>The transfer format of the symbol list on the data object, or -1 when it has none.</summary>
        public static int ExtractTransferFormat(IDataObject dataObject)
        {
            SymbolList list = SymbolList.From(dataObject);
            return list == null ? -1 : list.Format;
        }

        public static void Drop(IDataObject dataObject, IDataExchangeClient client)
        {
            SymbolList.Feed(dataObject, client);
        }
    }

    public static class Clipboard
    {
        /// <summary>Puts the items on the clipboard as a symbol list.</summary>
        public static void Copy(IList<SymbolSelectionItem> items)
        {
            System.Windows.Forms.Clipboard.SetDataObject(SymbolList.CreateDataObject(items));
        }

        /// <summary>The transfer format of the symbol list on the clipboard, or -1 when it has none.</summary>
        public static int ExtractTransferFormat()
        {
            return DragAndDrop.ExtractTransferFormat(System.Windows.Forms.Clipboard.GetDataObject());
        }

        public static void Paste(IDataExchangeClient client)
        {
            SymbolList.Feed(System.Windows.Forms.Clipboard.GetDataObject(), client);
        }
    }
}
