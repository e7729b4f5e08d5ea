/*
 * These tests drive the symbol provider through a disposable Host, as a panel host would, with one
 * test for each use. Most tests start from Host.Loaded(), whose sources the assertions rely on: a
 * CAN database "database" on CAN1, a FlexRay database "flexray" on FR1, an Ethernet database
 * "ethernet" on Eth1, system variables in namespace "Engine", diagnostics for "Door" and function
 * bus objects under "Chassis". Dialog tests give Ui.Run a call that opens a modal form and a
 * callback that clicks through that form. They then check what reached the host through Chosen and
 * Help, and which form captions Run returned.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Vector.CANalyzer.Panels.Common;
using Vector.CANoe.FunctionBus;
using Vector.PopupList.Data;
using Vector.SymbolSelection.Controls;
using Xunit;
using SymbolDataTypes = Vector.CANalyzer.Panels.Common.SymbolDataTypes;
using SymbolTypes = Vector.CANalyzer.Panels.Common.SymbolTypes;
using SelectionSymbolTypes = Vector.SymbolSelection.Controls.SymbolTypes;

namespace Tests
{
    /// <summary>
    /// One test for each use of the symbol provider, through the provider as a host uses it.
    /// </summary>
    public class UsageTests
    {
        /// <summary>
        /// After loading, signals, system variables, diagnostics and function bus ports all
        /// resolve, and RemoveDatabases must clear every one of these kinds, not only the
        /// databases.
        /// </summary>
        [Fact]
        public void LoadsAndRemovesTheSources()
        {
            using (Host host = Host.Loaded())
            {
                SignalConfiguration signal = new SignalConfiguration("EngineSpeed", "EngineData", "Engine", "database", "CAN1", "1", SymbolDataTypes.Integer);
                Assert.Empty(host.Errors);
                Assert.True(host.Provider.SymbolExists(signal));
                // Index -1 addresses the variable as a whole rather than one array element, as the
                // popup test shows with -1 against 0.
                Assert.True(host.Provider.SymbolExists(new SystemVariableConfiguration("Speed", "Engine", SymbolDataTypes.Integer, -1)));
                Assert.True(host.Provider.IsSymbolTypeAvailable(SymbolTypes.DiagnosticParameter));
                Assert.True(host.Provider.IsSymbolTypeAvailable(SymbolTypes.FunctionBus_Port));

                // This popup provider is fetched before the removal and kept. The later checks on
                // it show that an existing provider sees RemoveDatabases without being fetched
                // again.
                SymbolListDataProvider common = host.Provider.GetPopupListProvider("AnalogGaugeControl", "AnalogGaugeControl");
                // The diagnostic explorer is created and its result dropped, so RemoveDatabases
                // runs with an explorer already built.
                host.Provider.GetExplorerControl(SymbolTypes.DiagnosticParameter);
                host.Provider.RemoveDatabases();
                Assert.Empty(host.Provider.GetNetworks());
                Assert.Empty(common.DataSources.CANdelaDatabases);
                // Masking with DiagnosticParameter isolates that one flag. The result is zero only
                // if the removal cleared the flag from the selectable types. Any other flags may
                // stay set.
                Assert.Equal((SelectionSymbolTypes)0, common.SelectableSymbolTypes & SelectionSymbolTypes.DiagnosticParameter);
                Assert.False(host.Provider.SymbolExists(signal));
                Assert.False(host.Provider.SymbolExists(new SystemVariableConfiguration("Speed", "Engine", SymbolDataTypes.Integer, -1)));
                Assert.False(host.Provider.IsSymbolTypeAvailable(SymbolTypes.DiagnosticParameter));
                Assert.False(host.Provider.IsSymbolTypeAvailable(SymbolTypes.FunctionBus_Port));
            }
        }

        /// <summary>
        /// Apply and OK each hand the current pick to the host. Three picks confirmed by Apply,
        /// Apply and OK therefore give three entries in Chosen, in the order they were confirmed.
        /// </summary>
        [Fact]
        public void SelectionDialogHandsTheChosenSymbolsOnWithApplyAndOk()
        {
            using (Host host = Host.Loaded())
            {
                // The row texts are captured inside the callback, because the dialog is closed
                // once Ui.Run returns.
                List<string> listed = null;
                List<string> captions = Ui.Run(() => host.Provider.ShowDialog("AnalogGaugeControl", "AnalogGaugeControl",
                                                         Utility.GetSupportedSymbolTypes("AnalogGaugeControl"),
                                                         Utility.GetSupportedSymbolDataTypes("AnalogGaugeControl"), null),
                    form =>
                    {
                        SymbolSelectionDialog dialog = (SymbolSelectionDialog)form;
                        // The Apply button is switched on here, before any mApply click, so the
                        // clicks below have a button to act on.
                        dialog.ShowApplyButton = true;
                        // The analog gauge's list is checked later for rows that are filtered out.
                        // "database::Trip::Driver" is a String signal, as the message test shows.
                        listed = dialog.mList.Items.Cast<ListViewItem>().Select(row => row.Text).ToList();
                        Ui.Choose(dialog.mList, "database::EngineData::EngineSpeed");
                        dialog.mApply.PerformClick();
                        Ui.Choose(dialog.mList, "Engine::Speed");
                        dialog.mApply.PerformClick();
                        // OK confirms this third pick and closes the dialog. That makes it the
                        // last entry in Chosen.
                        Ui.Choose(dialog.mList, "database::EnvIgnition");
                        dialog.mOk.PerformClick();
                    });

                // Only the selection dialog was shown, so none of the three picks raised a second
                // form.
                Assert.Single(captions);
                Assert.Contains("database::EngineData::EngineSpeed", listed);
                Assert.DoesNotContain("database::Trip::Driver", listed);
                Assert.DoesNotContain("Engine::Label", listed);
                Assert.Equal(3, host.Chosen.Count);
                SignalConfiguration signal = Assert.IsType<SignalConfiguration>(host.Chosen[0]);
                // Only "database::EngineData::EngineSpeed" was picked. The node, network and
                // channel come from the loaded database: node Engine, network CAN1, channel "1".
                Assert.Equal(new[] { "EngineSpeed", "EngineData", "Engine", "database", "CAN1", "1" },
                             new[] { signal.SymbolName, signal.MessageName, signal.NodeName, signal.DatabaseName, signal.NetworkName, signal.ChannelName });
                Assert.Equal(SymbolDataTypes.Integer, signal.SymbolDataType);
                SystemVariableConfiguration sysVar = Assert.IsType<SystemVariableConfiguration>(host.Chosen[1]);
                // The full name "Engine::Speed" splits into namespace "Engine" and symbol "Speed".
                Assert.Equal("Engine::Speed", sysVar.NamespaceName + "::" + sysVar.SymbolName);
                EnvironmentVariableConfiguration envVar = Assert.IsType<EnvironmentVariableConfiguration>(host.Chosen[2]);
                Assert.Equal("database", envVar.DatabaseName);
                Assert.Equal(SymbolDataTypes.Integer, envVar.SymbolDataType);
            }
        }

        /// <summary>
        /// A text box cannot take the chosen item, so pressing OK shows a second form. Nothing
        /// reaches Chosen.
        /// </summary>
        [Fact]
        public void SelectionDialogReportsUnsupportedChoicesAndHelp()
        {
            using (Host host = Host.Loaded())
            {
                List<string> captions = Ui.Run(() => host.Provider.ShowDialog("TextBoxControl", "TextBoxControl",
                                                         Utility.GetSupportedSymbolTypes("TextBoxControl"),
                                                         Utility.GetSupportedSymbolDataTypes("TextBoxControl"), null),
                    form =>
                    {
                        // The callback runs for each form Run shows. The second one is not the
                        // selection dialog, so it is only closed.
                        SymbolSelectionDialog dialog = form as SymbolSelectionDialog;
                        if (dialog == null)
                        {
                            form.Close();
                            return;
                        }
                        // The Help button sends one topic string to the host, and Help records it.
                        dialog.mHelp.PerformClick();
                        Ui.Choose(dialog.mList, "Chassis::Heartbeat");
                        dialog.mOk.PerformClick();
                    });

                // Captions come back in the order the forms appeared: the dialog first, then the
                // "Panel Designer" form raised by OK.
                Assert.Equal(new[] { "Symbol Selection", "Panel Designer" }, captions);
                Assert.Empty(host.Chosen);
                Assert.Equal(new[] { "TopicId SYMBOLSELECTION_DIALOG" }, host.Help);
                // With an empty control type and name, ShowDialog opens no form, so Run returns no
                // captions and the close callback never runs.
                Assert.Empty(Ui.Run(() => host.Provider.ShowDialog("", "", SymbolTypes.Signal, SymbolDataTypes.Integer, null), form => form.Close()));
            }
        }

        /// <summary>
        /// The node dialog returns "network::node" strings. The database part of each chosen row is
        /// replaced by that database's network, so "database" becomes CAN1 and "flexray" becomes
        /// FR1.
        /// </summary>
        [Fact]
        public void NodeDialogGivesNetworkAndNode()
        {
            using (Host host = Host.Loaded())
            {
                IList<string> nodes = null;
                Ui.Run(() => nodes = host.Provider.ShowNodeDialog(), form =>
                {
                    SymbolSelectionDialog dialog = (SymbolSelectionDialog)form;
                    // Choose takes several full names and selects all of those rows at once.
                    Ui.Choose(dialog.mList, "database::Dashboard", "flexray::Steering");
                    dialog.mOk.PerformClick();
                });

                Assert.Equal(new[] { "CAN1::Dashboard", "FR1::Steering" }, nodes);
            }
        }

        [Fact]
        public void ExplorerDragBecomesConfigurations()
        {
            using (Host host = Host.Loaded())
            {
                // The flags combine, so this explorer lists signals, system variables and service
                // signals together.
                SymbolSelectionControl explorer = (SymbolSelectionControl)host.Provider.GetExplorerControl(
                    SymbolTypes.Signal | SymbolTypes.SysVar | SymbolTypes.ServiceSignal);
                List<SymbolConfiguration> dropped;
                // The explorer is shown only for this block. The drag data is made while it is
                // displayed, and Ui.Show's result is disposed afterwards.
                using (Ui.Show(explorer))
                {
                    Ui.Choose(explorer.mList, "database::EngineData::Gear", "ethernet::Body::Comfort::Climate::CabinTemp", "Engine::Position.x");
                    // Each selected row becomes a typed configuration, in the same order as the
                    // names passed to Choose.
                    dropped = host.Provider.ExtractDragDropSymbols(explorer.CreateDragData(), null);
                }

                Assert.Equal(3, dropped.Count);
                Assert.Equal("Gear", Assert.IsType<SignalConfiguration>(dropped[0]).SymbolName);
                ServiceSignalConfiguration service = Assert.IsType<ServiceSignalConfiguration>(dropped[1]);
                // "ethernet::Body::Comfort::Climate::CabinTemp" is split into parts. The first
                // segment is the database, the last is the method and the one before it is the
                // interface. The middle segments stay joined as the package "Body::Comfort".
                // Network Eth1 and channel "3" come from the database.
                Assert.Equal(new[] { "CabinTemp", "Climate", "Body::Comfort", "ethernet", "Eth1", "3" },
                             new[] { service.MethodName, service.ServiceInterface, service.PackageName, service.DatabaseName, service.NetworkName, service.ChannelName });
                Assert.Equal(SymbolDataTypes.Integer, service.SymbolDataType);
                SystemVariableMemberConfiguration member = Assert.IsType<SystemVariableMemberConfiguration>(dropped[2]);
                // In "Engine::Position.x" the text after the dot is the member path. What comes
                // before it splits into namespace and variable.
                Assert.Equal(new[] { "x", "Position", "Engine" }, new[] { member.MemberPath, member.VariableName, member.NamespaceName });
                Assert.Equal(SymbolDataTypes.Float, member.SymbolDataType);
            }
        }

        [Fact]
        public void ClipboardCarriesConfigurationsAndExplorerCopies()
        {
            using (Host host = Host.Loaded())
            {
                // Index 2 picks one array element, so the round trip must keep the index as well
                // as the name.
                SystemVariableConfiguration copied = new SystemVariableConfiguration("Samples", "Engine", SymbolDataTypes.Integer, 2);
                host.Provider.CopySymbolToClipboard(copied);
                // The two objects are compared by their serialized form, so any field that is not
                // serialized is not checked here.
                Assert.Equal(copied.SerializationString, Assert.Single(host.Provider.ExtractClipboardSymbols()).SerializationString);

                SymbolSelectionControl explorer = (SymbolSelectionControl)host.Provider.GetExplorerControl(SymbolTypes.EnvironmentVariable);
                using (Ui.Show(explorer))
                {
                    Ui.Choose(explorer.mList, "database::EnvOutsideTemp");
                    // Copying from the explorer replaces the earlier clipboard content. Afterwards
                    // there is exactly one symbol, the environment variable.
                    explorer.CopySelection();
                }
                EnvironmentVariableConfiguration pasted = Assert.IsType<EnvironmentVariableConfiguration>(Assert.Single(host.Provider.ExtractClipboardSymbols()));
                Assert.Equal("EnvOutsideTemp", pasted.SymbolName);
                // The Float type is not in the copied name and comes from the database.
                Assert.Equal(SymbolDataTypes.Float, pasted.SymbolDataType);
            }
        }

        [Fact]
        public void PopupListItemsConvertAndSwitchToArrayElements()
        {
            using (Host host = Host.Loaded())
            {
                SymbolListDataProvider popup = host.Provider.GetPopupListProvider("AnalogGaugeControl", "AnalogGaugeControl");
                IList<PopupListItem> items = popup.Items;
                // Popup items are SymbolListItem objects, so a cast is needed to reach the
                // selection item's full name.
                PopupListItem temperature = items.First(i => ((SymbolListItem)i).SymbolSelectionItem.FullName == "database::EngineData::CoolantTemp");
                PopupListItem samples = items.First(i => ((SymbolListItem)i).SymbolSelectionItem.FullName == "Engine::Samples");

                Assert.Equal("database::EngineData::CoolantTemp", popup.GetToolTipText(temperature));
                Assert.Equal("CoolantTemp", Assert.IsType<SignalConfiguration>(host.Provider.GetSymbolConfigForPopupListItem(temperature)).SymbolName);
                // Without an update, the array variable maps to the whole array: IntegerArray with
                // index -1.
                SystemVariableConfiguration array = Assert.IsType<SystemVariableConfiguration>(host.Provider.GetSymbolConfigForPopupListItem(samples));
                Assert.Equal(SymbolDataTypes.IntegerArray, array.SymbolDataType);
                Assert.Equal(-1, array.Index);
                // UpdateToArrayElement changes the item itself. The same item then yields element
                // 0, typed Integer.
                host.Provider.UpdateToArrayElement(samples);
                SystemVariableConfiguration element = Assert.IsType<SystemVariableConfiguration>(host.Provider.GetSymbolConfigForPopupListItem(samples));
                Assert.Equal(SymbolDataTypes.Integer, element.SymbolDataType);
                Assert.Equal(0, element.Index);

                // The hex editor's list leaves out the integer signal EngineSpeed but keeps the
                // structured variable Position, which the data type test shows as Data.
                List<string> hexEditorItems = host.Provider.GetPopupListProvider("HexEditorControl", "HexEditorControl").Items
                                                  .Select(i => ((SymbolListItem)i).SymbolSelectionItem.FullName).ToList();
                Assert.DoesNotContain("database::EngineData::EngineSpeed", hexEditorItems);
                Assert.Contains("Engine::Position", hexEditorItems);
            }
        }

        [Fact]
        public void AnswersDataTypesFromTheSources()
        {
            using (Host host = Host.Loaded())
            {
                string structName;
                // isUnsigned is passed by ref, so it must be set before the call. structName is an
                // out parameter and needs no value.
                bool isUnsigned = false;
                Assert.Equal(SymbolDataTypes.Float, host.Provider.GetEnvVarSymbolDataType("database", "EnvOutsideTemp"));
                // A struct variable reports Data and gives its struct type name through the out
                // parameter.
                Assert.Equal(SymbolDataTypes.Data, host.Provider.GetSysVarSymbolDataType("Engine", "Position", -1, out structName));
                Assert.Equal("Geo::Point", structName);
                // The member path may be nested. "Origin.Id" goes two levels into the struct and
                // resolves to Integer.
                Assert.Equal(SymbolDataTypes.Integer, host.Provider.GetSysVarMemberSymbolDataType("Engine", "Position", "Origin.Id", -1));
                // The arguments are database, network, an empty string, node, message and signal.
                // The empty string still finds the signal.
                Assert.Equal(SymbolDataTypes.LargeUnsignedInteger, host.Provider.GetSignalSymbolDataType("database", "CAN1", "", "Dashboard", "Trip", "Odometer"));
                // The element path "Position.History[1]" goes through an indexed element. It
                // resolves to that element's type and sets isUnsigned to true.
                Assert.Equal(SymbolDataTypes.Integer, host.Provider.GetFunctionBusPortSymbolDataType(FBSymbolVeType.Signal, "Chassis", "Position", "Position.History[1]", ref isUnsigned));
                Assert.True(isUnsigned);
                SymbolDataTypes dataType;
                // Only the return value is checked. The database type written to dataType is not
                // asserted.
                Assert.True(host.Provider.SymbolHasDatatypeOfDatabase(new EnvironmentVariableConfiguration("EnvDisplayText", "database", SymbolDataTypes.String), out dataType));
            }
        }

        [Fact]
        public void GivesDefaultSettingsOfEachKind()
        {
            using (Host host = Host.Loaded())
            {
                // The node name is left empty and the signal is still found, with its limits and
                // unit.
                DefaultDatabaseSettings signal = host.Provider.GetDefaultDatabaseSettings(new SignalConfiguration("EngineSpeed", "EngineData", "", "database", "CAN1", "1", SymbolDataTypes.Integer));
                // The values are boxed in object arrays, so each must have the exact type. 0.0
                // matches a double minimum, but 0 would box as an int and fail the comparison.
                Assert.Equal(new object[] { SymbolCategories.SymbolCategoryInteger, 0.0, 8000.0, 1.0, "rpm" },
                             new object[] { signal.SymbolCategory, signal.Minimum, signal.Maximum, signal.Step, signal.UnitList.Single() });
                DefaultDatabaseSettings member = host.Provider.GetDefaultDatabaseSettings(new SystemVariableMemberConfiguration("x", "Position", "Engine", SymbolDataTypes.Float, -1));
                // The member's defaults include ReadOnly. No Step is checked for this kind.
                Assert.Equal(new object[] { SymbolCategories.SymbolCategoryFloat, -10.0, 10.0, "m", true },
                             new object[] { member.SymbolCategory, member.Minimum, member.Maximum, member.UnitList.Single(), member.ReadOnly });
                DefaultDatabaseSettings diagnostic = host.Provider.GetDefaultDatabaseSettings(new DiagnosticParameterConfiguration("Voltage", "Door", "Door_Base", "ReadWindowPosition", "Response", "", SymbolDataTypes.Float));
                Assert.Equal(new object[] { SymbolCategories.SymbolCategoryFloat, "V", true },
                             new object[] { diagnostic.SymbolCategory, diagnostic.UnitList.Single(), diagnostic.ReadOnly });
                DefaultDatabaseSettings port = host.Provider.GetDefaultDatabaseSettings(new FunctionBusPortConfiguration("VehicleSpeed", "Chassis", "", FBSymbolVeType.Signal, SymbolDataTypes.Integer));
                // For a function bus port the alarm display setting is also derived, here
                // ValuesOnlyOnView.
                Assert.Equal(new object[] { SymbolCategories.SymbolCategoryInteger, 0.0, 250.0, AlarmValuesType.ValuesOnlyOnView },
                             new object[] { port.SymbolCategory, port.Minimum, port.Maximum, port.AlarmDisplay });
            }
        }

        [Fact]
        public void ChecksExistenceAndReadOnly()
        {
            using (Host host = Host.Loaded())
            {
                Assert.True(host.Provider.SymbolExists(new EnvironmentVariableConfiguration("EnvIgnition", "database", SymbolDataTypes.Integer)));
                Assert.False(host.Provider.SymbolExists(new EnvironmentVariableConfiguration("EnvUnknown", "database", SymbolDataTypes.Integer)));
                Assert.True(host.Provider.SymbolExists(new DiagnosticParameterConfiguration("Position", "Door", "Door_Base", "ReadWindowPosition", "Response", "", SymbolDataTypes.Integer)));
                // Engine::Mode is read-only and Engine::Speed is not. Mode also has no custom
                // image in the image test.
                Assert.True(host.Provider.IsSystemVariableReadOnly(new SystemVariableConfiguration("Mode", "Engine", SymbolDataTypes.Integer, -1)));
                Assert.False(host.Provider.IsSystemVariableReadOnly(new SystemVariableConfiguration("Speed", "Engine", SymbolDataTypes.Integer, -1)));
            }
        }

        [Fact]
        public void ExtractsTheSignalsOfMessages()
        {
            using (Host host = Host.Loaded())
            {
                List<SymbolConfiguration> can = host.Provider.ExtractSignalConfigurations(new MessageConfiguration("Trip", "", "database", "CAN1", "1", false));
                // With the last argument true, FlexRay signals are reported with their PDU as
                // MessageName. One frame gives signals from WheelPdu and BrakePdu.
                List<SymbolConfiguration> flexRay = host.Provider.ExtractSignalConfigurations(new MessageConfiguration("ChassisFrame", "", "flexray", "FR1", "2", true));
                // YawFrame's signal reports the frame name itself as MessageName.
                List<SymbolConfiguration> single = host.Provider.ExtractSignalConfigurations(new MessageConfiguration("YawFrame", "", "flexray", "FR1", "2", true));

                // The CAN message gives its signals in this order, each with its own database
                // type.
                Assert.Equal(new[] { "Odometer", "FuelRate", "Driver" }, can.Select(c => c.SymbolName));
                Assert.Equal(new[] { SymbolDataTypes.LargeUnsignedInteger, SymbolDataTypes.Float, SymbolDataTypes.String }, can.Select(c => c.SymbolDataType).ToArray());
                Assert.Equal(new[] { "WheelPdu.WheelSpeedFL", "WheelPdu.WheelSpeedFR", "BrakePdu.BrakePressure" },
                             flexRay.Cast<SignalConfiguration>().Select(c => c.MessageName + "." + c.SymbolName));
                Assert.Equal("YawFrame.YawRate", single.Cast<SignalConfiguration>().Select(c => c.MessageName + "." + c.SymbolName).Single());
            }
        }

        [Fact]
        public void FillsTheParametersOfAFunctionBusMethod()
        {
            using (Host host = Host.Loaded())
            {
                // The configuration starts with only a name, a parent and a kind. The provider
                // fills its parameter lists in place.
                FunctionBusMethodConfiguration method = new FunctionBusMethodConfiguration("Calibrate", "Chassis", FBSymbolVeType.FuncResult, SymbolDataTypes.FunctionBus_Method);

                Assert.True(host.Provider.FillFunctionBusMethodParameterList(method));

                // The parameters are sorted by direction into input, output and in-out lists. Each
                // list here holds exactly one entry.
                Assert.Equal("Target", Assert.Single(method.InputParameterList).Member);
                Assert.Equal(SymbolDataTypes.Integer, method.InputParameterList[0].SymbolDataType);
                Assert.Equal("Owner", Assert.Single(method.OutputParameterList).Member);
                Assert.Equal(SymbolDataTypes.String, method.OutputParameterList[0].SymbolDataType);
                Assert.Equal("Offset", Assert.Single(method.InOutParameterList).Member);
                Assert.Equal(SymbolDataTypes.Float, method.InOutParameterList[0].SymbolDataType);
                Assert.Equal("ReturnValue", method.ReturnParameter.Member);
                Assert.Equal(SymbolDataTypes.Float, method.ReturnParameter.SymbolDataType);
            }
        }

        [Fact]
        public void ListsNetworksAndSystemVariables()
        {
            using (Host host = Host.Loaded())
            {
                // The networks come back in the order CAN1, FR1, Eth1. A database name maps to its
                // network, as "flexray" maps to FR1.
                Assert.Equal(new[] { "CAN1", "FR1", "Eth1" }, host.Provider.GetNetworks());
                Assert.Equal("FR1", host.Provider.GetNetworkName("flexray"));
                // For the loaded sources, GetSysVars returns a single empty string rather than an
                // empty list.
                Assert.Equal(new[] { "" }, host.Provider.GetSysVars());
                // Network management variables of CAN1 carry the prefix "_NMControl::CAN1::".
                Assert.Equal(new[] { "_NMControl::CAN1::States::NodeState", "_NMControl::CAN1::States::Engine::Awake" }, host.Provider.GetNMSysVars("CAN1"));
            }
        }

        [Fact]
        public void TellsWhichSymbolTypesAreAvailable()
        {
            // The host gets only a diagnostics source, so function bus objects are absent.
            using (Host host = new Host().AddDiagnostics("diagnostics.xml"))
            {
                bool containDiagnostic, containFunctionBus;
                host.Provider.ContainConfigDiagnosticFunctionBus(out containDiagnostic, out containFunctionBus);
                Assert.Equal(new[] { true, false }, new[] { containDiagnostic, containFunctionBus });
                // The call is true if any flag in the mask is available. Diagnostics alone is
                // enough here.
                Assert.True(host.Provider.IsOneOrMoreSymbolTypeAvailable(SymbolTypes.DiagnosticParameter | SymbolTypes.FunctionBus));
                Assert.False(host.Provider.IsOneOrMoreSymbolTypeAvailable(SymbolTypes.FunctionBus | SymbolTypes.Args));
                // Switching the host application to Trace makes Args available without adding a
                // source.
                host.HostApplication = HostApplications.Trace;
                Assert.True(host.Provider.IsOneOrMoreSymbolTypeAvailable(SymbolTypes.FunctionBus | SymbolTypes.Args));
                Assert.True(host.Provider.IsSymbolTypeAvailable(SymbolTypes.Args));
            }
        }

        [Fact]
        public void GivesCustomImagesOfSystemVariables()
        {
            using (Host host = Host.Loaded())
            {
                // A whole variable and a struct member each get an image, but Engine::Mode gets
                // null.
                Assert.NotNull(host.Provider.GetCustomImage(new SystemVariableConfiguration("Speed", "Engine", SymbolDataTypes.Integer, -1)));
                Assert.NotNull(host.Provider.GetCustomImage(new SystemVariableMemberConfiguration("x", "Position", "Engine", SymbolDataTypes.Float, -1)));
                Assert.Null(host.Provider.GetCustomImage(new SystemVariableConfiguration("Mode", "Engine", SymbolDataTypes.Integer, -1)));
            }
        }

        [Fact]
        public void DerivesDiagnosticsAccessForAnotherVariant()
        {
            using (Host host = Host.Loaded())
            {
                // The diagnostics access for the Door_Premium variant is derived from the loaded
                // Door data.
                Vector.Diagnostics.SymbolAccess premium = host.Provider.GetDiagSymbolAccess("Door", "Door_Premium");

                Assert.NotNull(premium);
                // A second request returns the same instance, so the derived access is kept and
                // reused.
                Assert.Same(premium, host.Provider.GetDiagSymbolAccess("Door", "Door_Premium"));
                // MirrorAngle resolves through the derived Door_Premium variant.
                Assert.True(host.Provider.SymbolExists(new DiagnosticParameterConfiguration("MirrorAngle", "Door", "Door_Premium", "ReadWindowPosition", "Response", "", SymbolDataTypes.Float)));
                // Null comes back for an unknown variant of a known ECU, and also for an unknown
                // ECU with a known variant.
                Assert.Null(host.Provider.GetDiagSymbolAccess("Door", "Door_Unknown"));
                Assert.Null(host.Provider.GetDiagSymbolAccess("Seat", "Door_Base"));
            }
        }

        [Fact]
        public void DefersUpdatesAndReleasesTheSourcesOnDispose()
        {
            Host host = new Host();
            // While updates are suspended, added sources do not reach an explorer created in the
            // meantime.
            host.Provider.SuspendUpdate();
            host.AddDatabase("database.xml", "CAN1", "1").AddFunctionBus("functions.xml");
            SymbolSelectionControl explorer = (SymbolSelectionControl)host.Provider.GetExplorerControl(SymbolTypes.Signal);
            Assert.Empty(explorer.mList.Items);
            host.Provider.ResumeUpdate();
            // ResumeUpdate fills the explorer that already exists, with the 8 signals of the added
            // database.
            Assert.Equal(8, explorer.mList.Items.Count);

            // The host is disposed by hand rather than in a using block, so the check below runs
            // after disposal.
            host.Dispose();
            // The static library manager no longer finds the port "Chassis::VehicleSpeed", so
            // Dispose released the function bus source.
            Assert.Null(DataModelComponent.LibraryManager.Library.Ports.FindElement("Chassis::VehicleSpeed"));
        }
    }
}
