/*
 * Checks how the pick lists narrow symbol kinds and data types: the static conversion of panel
 * kinds to list kinds, the popup provider's FilterItems, the providers handed out for each control
 * type, and how the explorer and common providers follow sources as they are loaded and removed.
 * Several tests change ServiceContainer.Instance() or the loaded sources part way through, so the
 * order of the steps inside each test is part of what they check.
 */
using Vector.CANalyzer.Panels.Common;
using Vector.CANalyzer.Panels.Design;
using Vector.PopupList.Data;
using Vector.SymbolSelection.Controls;
using Xunit;
using SelectionSymbolTypes = Vector.SymbolSelection.Controls.SymbolTypes;
using SymbolDataTypes = Vector.CANalyzer.Panels.Common.SymbolDataTypes;
using SymbolTypes = Vector.CANalyzer.Panels.Common.SymbolTypes;

namespace Tests
{
    /// <summary>
    /// What the popup providers, the explorer and the dialog offer for the loaded sources.
    /// </summary>
    public class FilterTests
    {
        [Fact]
        public void ConvertsPanelKindsToListKinds()
        {
            // Four panel kinds are expected to give six list kinds, because DiagRequestPrimitives
            // brings in its response, service and request counterparts.
            Assert.Equal(SelectionSymbolTypes.SysVars | SelectionSymbolTypes.DiagRequestPrimitives | SelectionSymbolTypes.DiagResponsePrimitives |
                         SelectionSymbolTypes.DiagServices | SelectionSymbolTypes.DiagRequests | SelectionSymbolTypes.FBDiagnosticsParameters,
                         SymbolsPopupListDataProvider.ConvertCommonSymbolType2PopupListSymbolType(
                             SymbolTypes.SysVarsAnlyzLocal | SymbolTypes.DiagRequestPrimitives | SymbolTypes.FunctionParameters | SymbolTypes.Label));
            // Label alone converts to zero, so it adds nothing to the combined set above.
            Assert.Equal((SelectionSymbolTypes)0, SymbolsPopupListDataProvider.ConvertCommonSymbolType2PopupListSymbolType(SymbolTypes.Label));
        }

        [Fact]
        public void FilterWithholdsKindsTheConfigurationLacks()
        {
            // Only a diagnostic description is loaded; there is no function bus library yet.
            using (Host host = new Host().AddDiagnostics("diagnostics.xml"))
            {
                SymbolsPopupListDataProvider popup = new SymbolsPopupListDataProvider(new SymbolSelectionDialog());
                SymbolTypes kinds = SymbolTypes.FunctionVariables | SymbolTypes.FunctionParameters | SymbolTypes.DiagRequestPrimitives;

                popup.FilterItems(kinds, SymbolDataTypes.Integer);
                // FunctionVariables has no counterpart in the result while no function bus is
                // loaded. The function parameters and the diagnostic primitives with their related
                // kinds remain, and the function bus roles are narrowed to Consumer.
                Assert.Equal(SelectionSymbolTypes.FBDiagnosticsParameters | SelectionSymbolTypes.DiagRequestPrimitives | SelectionSymbolTypes.DiagResponsePrimitives |
                             SelectionSymbolTypes.DiagServices | SelectionSymbolTypes.DiagRequests, popup.SelectableSymbolTypes);
                Assert.Equal(FunctionBusFEPRoles.Consumer, popup.Options.VisibleFunctionBusFEPRoles);

                host.AddFunctionBus("functions.xml");
                // With a function bus loaded but no symbol provider service registered,
                // FilterItems is expected to offer nothing and to widen the roles to All.
                ServiceContainer.Instance().SymbolProviderService = null;
                popup.FilterItems(kinds, SymbolDataTypes.Integer);
                Assert.Equal((SelectionSymbolTypes)0, popup.SelectableSymbolTypes);
                Assert.Equal(FunctionBusFEPRoles.All, popup.Options.VisibleFunctionBusFEPRoles);

                // The provider is put back before the sources change, so the next FilterItems sees
                // a registered service again.
                ServiceContainer.Instance().SymbolProviderService = host.Provider;
                host.Provider.RemoveDatabases();
                // The library is set again after RemoveDatabases, and only FBVar is expected next,
                // so no diagnostic kinds remain after the removal.
                host.AddFunctionBus("functions.xml");
                popup.FilterItems(kinds, SymbolDataTypes.Integer);
                Assert.Equal(SelectionSymbolTypes.FBVar, popup.SelectableSymbolTypes);
            }
        }

        [Fact]
        public void FilterSetsTheDataTypesOfTheControl()
        {
            // No sources are loaded, so the visible data types below follow from the control type
            // alone.
            using (Host host = new Host())
            {
                SymbolListDataProvider textBox = host.Provider.GetPopupListProvider("TextBoxControl", "TextBoxControl");
                Assert.Equal(SignalDataTypes.Digitial | SignalDataTypes.Float | SignalDataTypes.String, textBox.Options.VisibleSignalDataTypes);
                Assert.Equal(SelectionSymbolTypes.Signals | SelectionSymbolTypes.EnvVars | SelectionSymbolTypes.SysVars, textBox.SelectableSymbolTypes);

                SymbolListDataProvider hexEditor = host.Provider.GetPopupListProvider("HexEditorControl", "HexEditorControl");
                // Both control types get the same provider object, so the hex editor call
                // reconfigures the object that textBox also refers to, and the text box's earlier
                // options no longer hold.
                Assert.Same(textBox, hexEditor);
                Assert.Equal((SignalDataTypes)0, hexEditor.Options.VisibleSignalDataTypes);
                Assert.Equal(SysVarDataTypes.Data, hexEditor.Options.VisibleSysVarDataTypes);
                // An unknown control type is expected to allow no symbol kinds at all.
                Assert.Equal((SelectionSymbolTypes)0, host.Provider.GetPopupListProvider("UnknownControl", "UnknownControl").SelectableSymbolTypes);

                SymbolsPopupListDataProvider popup = new SymbolsPopupListDataProvider(new SymbolSelectionDialog());
                popup.FilterItems(SymbolTypes.SysVar, SymbolDataTypes.Timestamp);
                // The integer call comes after the timestamp call, and the system variable types
                // are checked after it: only Int and Long are expected, with the four function bus
                // timestamp types listed below.
                popup.FilterItems(SymbolTypes.SysVar, SymbolDataTypes.Integer);
                Assert.Equal(SysVarDataTypes.Int | SysVarDataTypes.Long, popup.Options.VisibleSysVarDataTypes);
                Assert.Equal(FBTimestampTypes.ServiceEnter | FBTimestampTypes.ServiceTerminate | FBTimestampTypes.TaskInputVCALC | FBTimestampTypes.TaskOutputVCALC,
                             popup.Options.VisibleFBTimestampTypes);
            }
        }

        [Fact]
        public void LoadingAndRemovingSourcesSwitchesTheirKindsOnceInTheFilters()
        {
            using (Host host = new Host())
            {
                // The explorer is asked for diagnostic parameters and function bus ports, but
                // nothing is selectable until a source is loaded.
                SymbolSelectionControl explorer = (SymbolSelectionControl)host.Provider.GetExplorerControl(SymbolTypes.DiagnosticParameter | SymbolTypes.FunctionBus_Port);
                SymbolListDataProvider common = host.Provider.GetPopupListProvider("AnalogGaugeControl", "AnalogGaugeControl");
                Assert.Equal(SelectionSymbolTypes.None, explorer.SelectableSymbolTypes);

                // The diagnostics are added twice and the function bus library is given a file
                // name expected to fail. The explorer still gains both requested kinds plus
                // FunctionBus_Method, and adding the same diagnostics twice changes nothing
                // because the kinds are flags.
                host.AddDiagnostics("diagnostics.xml").AddDiagnostics("diagnostics.xml").AddFunctionBus("missing.xml");
                Assert.Equal(SelectionSymbolTypes.DiagnosticParameter | SelectionSymbolTypes.FunctionBus_Port | SelectionSymbolTypes.FunctionBus_Method,
                             explorer.SelectableSymbolTypes);
                // The common provider also offers other kinds, so only the two bits of interest
                // are masked out and compared.
                Assert.Equal(SelectionSymbolTypes.DiagnosticParameter | SelectionSymbolTypes.FunctionBus_Port,
                             common.SelectableSymbolTypes & (SelectionSymbolTypes.DiagnosticParameter | SelectionSymbolTypes.FunctionBus_Port));

                host.Provider.RemoveDatabases();
                Assert.Equal(SelectionSymbolTypes.None, explorer.SelectableSymbolTypes);
                Assert.Equal((SelectionSymbolTypes)0, common.SelectableSymbolTypes & (SelectionSymbolTypes.DiagnosticParameter | SelectionSymbolTypes.FunctionBus_Port));
                // A second RemoveDatabases with nothing loaded must leave the explorer at None.
                host.Provider.RemoveDatabases();
                Assert.Equal(SelectionSymbolTypes.None, explorer.SelectableSymbolTypes);
            }
        }
    }
}
