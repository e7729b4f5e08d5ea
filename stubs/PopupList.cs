// Stand-in for the popup list's data side (….PopupList.Data): the data sources and the provider
// that lists their symbols as popup list items and asks for their tooltips.
using System;
using System.Collections.Generic;
using Vector.CANalyzer.DataExchange;
using Vector.CANoe.FunctionBus;
using Vector.SymbolSelection.Controls;
using SelectionSymbolTypes = Vector.SymbolSelection.Controls.SymbolTypes;

namespace Vector.PopupList.Data
{
    /// <summary>The popup list's names of three selection kinds.</summary>
    public static class SymbolTypes
    {
        public const SelectionSymbolTypes DiagnosticsParameter = SelectionSymbolTypes.DiagnosticParameter;
        public const SelectionSymbolTypes FunctionBus_Port = SelectionSymbolTypes.FunctionBus_Port;
        public const SelectionSymbolTypes FunctionBus_Method = SelectionSymbolTypes.FunctionBus_Method;
    }

    /// <summary>A database file and its networks; its symbols name the database by the file name.</summary>
    public class COMdbLibDatabase
    {
        public string Path { get; set; }
        public IList<string> NetworkNames { get; } = new List<string>();
    }

    public class CANdelaDatabase : Vector.SymbolSelection.Controls.CANdelaDatabase
    {
    }

    public class SysVarDatabase : Vector.SymbolSelection.Controls.SysVarDatabase
    {
    }

    public class SymbolListDataSources : SymbolDataSources<COMdbLibDatabase>
    {
        internal override void AddDatabaseItems(List<SymbolSelectionItem> items, SelectionSymbolTypes kinds, SymbolSelectionOptions options,
                                                COMdbLibDatabase database)
        {
            SymbolItemSource.AddDatabaseItems(items, kinds, options, database.Path, System.IO.Path.GetFileNameWithoutExtension(database.Path),
                                              database.NetworkNames.Count > 0 ? database.NetworkNames[0] : "");
        }
    }

    public class PopupListItem
    {
        public string Text { get; set; }
    }

    public class SymbolListItem : PopupListItem
    {
        internal SymbolListItem(SymbolSelectionItem item)
        {
            SymbolSelectionItem = item;
            Text = item.Name;
        }

        public SymbolSelectionItem SymbolSelectionItem { get; }
    }

    public class PopupListItemToolTipTextNeededEventArgs : EventArgs
    {
        public PopupListItemToolTipTextNeededEventArgs(PopupListItem item)
        {
            Item = item;
        }

        public PopupListItem Item { get; }

        public string ToolTipText { get; set; }
    }

    /// <summary>Lists the symbols of its data sources of the selectable kinds.</summary>
    public class SymbolListDataProvider : IDisposable
    {
        private SymbolSelectionDialog mDialog;

        public SymbolListDataProvider()
        {
        }

        public SelectionSymbolTypes SelectableSymbolTypes { get; set; }

        public SymbolSelectionOptions Options { get; } = new SymbolSelectionOptions();

        public SymbolListDataSources DataSources { get; } = new SymbolListDataSources();

        /// <summary>The items of the popup list.</summary>
        public IList<PopupListItem> Items
        {
            get { return DataSources.GetItems(SelectableSymbolTypes, Options).ConvertAll(i => (PopupListItem)new SymbolListItem(i)); }
        }

        /// <summary>The tooltip of an item, as OnItemToolTipTextNeeded gives it.</summary>
        public string GetToolTipText(PopupListItem item)
        {
            PopupListItemToolTipTextNeededEventArgs e = new PopupListItemToolTipTextNeededEventArgs(item);
            OnItemToolTipTextNeeded(e);
            return e.ToolTipText;
        }

        /// <summary>The items are listed anew on each request, so there is nothing to defer.</summary>
        public void SuspendUpdate()
        {
        }

        public void ResumeUpdate()
        {
        }

        public void Dispose()
        {
            mDialog = null;
        }

        /// <summary>Links the dialog that shows the symbols of the same sources.</summary>
        protected void AdviseSymbolSelectionDialog(SymbolSelectionDialog dialog)
        {
            mDialog = dialog;
        }

        protected virtual void OnItemToolTipTextNeeded(PopupListItemToolTipTextNeededEventArgs e)
        {
        }
    }
}
