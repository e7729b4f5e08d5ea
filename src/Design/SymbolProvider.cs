using System;
using System.Collections.Generic;
using System.IO;
using Vector.Diagnostics;
using Vector.SymbolSelection.Controls;
using Vector.COMdbLib;
using Vector.CANalyzer.DatabaseUtils;
using Vector.CANalyzer.Database;
using Vector.CANoe.FunctionBus;
using Vector.CANoe.SystemVariables;
using Vector.CANalyzer.Panels.Common;
using System.Windows.Forms;
using System.Drawing;
using Vector.CANalyzer.DataExchange;
using SymbolTypes = Vector.CANalyzer.Panels.Common.SymbolTypes;
using SymbolDataTypes = Vector.CANalyzer.Panels.Common.SymbolDataTypes;
using SelectionSymbolTypes = Vector.SymbolSelection.Controls.SymbolTypes;
using ISignal = Vector.CANoe.FunctionBus.ISignal;
using IPDU = Vector.CANoe.FunctionBus.IPDU;
using IParameter = Vector.CANoe.FunctionBus.IParameter;
using IDataType = Vector.COMdbLib.IDataType;
using INamespace = Vector.CANoe.SystemVariables.INamespace;
using IElement = Vector.CANoe.SystemVariables.IElement;
using IMember = Vector.CANoe.SystemVariables.IMember;

namespace Vector.CANalyzer.Panels.Design
{
    /// <summary>
    /// The Symbol Provider provides a simple interface to encapsulate all dependencies to the underlying
    /// Symbol Selection Framework, the COMdbLib and other components like the Signal Block which need communication objects.
    /// </summary>
    public partial class SymbolProvider : ISymbolProvider, IDisposable
    {
        #region Constants

        /// <summary>
        /// Name of the clipboard data format registered through DataFormats.GetFormat.
        /// CopySymbolToClipboard writes a single SymbolConfiguration under this name.
        /// ExtractClipboardSymbols reads it back when the clipboard holds none of the symbol
        /// selection transfer formats it accepts.
        /// </summary>
        private const string cSymbolConfigurationFormat = "SymbolConfiguration";
        /// <summary>
        /// Minimum COMdbLib interface minor version requested from DBLibAccess. The same value
        /// appears in the message shown to the user when the library cannot be loaded.
        /// </summary>
        private const int COMDBLIB_MIN_IF_MINOR_VERSION = 0;

        #endregion

        #region Public Members

        /// <summary>
        /// Initializes a new instance of the <see cref="SymbolProvider"/> class.
        /// </summary>
        public SymbolProvider()
        {
            // The database access is created and the provider-index table filled before any
            // control exists. A failed load only leaves m_DBLibAccess null; AddDatabase and
            // RemoveDatabases check for that before using it.
            InitializeAssemblies();
            FillProviderIndexDictionary();

            // The dialog and the explorer are separate instances with separate DataSources. For
            // that reason every Add and Remove method below updates both of them, and the popup
            // providers as well.
            m_SymbolSelection = new SymbolSelectionDialog();
            m_SymbolExplorer = new SymbolSelectionControl();
            
            if (m_SymbolExplorer != null)
            {
                // Until GetExplorerControl applies its filter on first use, the explorer lets only
                // ECUs be selected.
                m_SymbolExplorer.SelectableSymbolTypes = SelectionSymbolTypes.ECU;
                m_SymbolExplorer.Options.AllowDiagnosticsVariantEditing = true;
                m_SymbolExplorer.Options.MultiSelect = true;
                m_SymbolExplorer.Options.ShowNetworkNameColumn = true;
                // Clearing the ANY_DIAG_BUS bits hides diagnostic buses and keeps every other bus
                // type that was already visible.
                m_SymbolExplorer.Options.VisibleBusTypes &= ~BusTypes.ANY_DIAG_BUS;

                m_SymbolExplorer.MenuOptions.EnableContextMenu = true;
            }
            if (m_SymbolSelection != null)
            {
                m_SymbolSelection.Options.AllowDiagnosticsVariantEditing = true;
                m_SymbolSelection.Options.VisibleBusTypes &= ~BusTypes.ANY_DIAG_BUS;
                // DialogApplied sends Apply clicks through the same conversion that ShowDialog
                // uses after an OK result.
                m_SymbolSelection.DialogApplied += new DialogAppliedEventHandler(m_SymbolSelection_DialogApplied);
                m_SymbolSelection.HelpRequest += new EventHandler(m_SymbolSelection_HelpRequest);
            }

            // mAlwaysAdaptedPopupListDataProvider handles integer signals.
            mAlwaysAdaptedPopupListDataProvider = new SymbolsPopupListDataProvider(m_SymbolSelection);
            // The always-adapted provider starts out filtered to integer signals.
            // GetPopupListProvider refills it for the requesting control type each time it is
            // handed out.
            if (mAlwaysAdaptedPopupListDataProvider != null)
            {
                mAlwaysAdaptedPopupListDataProvider.FilterItems(SymbolTypes.Signal,
                                                                SymbolDataTypes.Integer);
            }
            // mCommonPopupListDataProvider handles all signals, environment variables, SysVars, diagnostics, service signals and function bus ports.
            mCommonPopupListDataProvider = new SymbolsPopupListDataProvider(m_SymbolSelection);
            if (mCommonPopupListDataProvider != null)
            {
                // This is the initial filter of the common provider. The first GetExplorerControl
                // call replaces the symbol kinds with those taken from the explorer filter and
                // keeps the same three data types.
                mCommonPopupListDataProvider.FilterItems(SymbolTypes.EnvironmentVariable |
                                                         SymbolTypes.Signal |
                                                         SymbolTypes.SysVar |
                                                         SymbolTypes.Label |
                                                         SymbolTypes.DiagnosticParameter |
                                                         SymbolTypes.SysVarMember |
                                                         SymbolTypes.ServiceSignal |
                                                         SymbolTypes.FunctionBus_Port,
                                                         SymbolDataTypes.Integer | 
                                                         SymbolDataTypes.Float | 
                                                         SymbolDataTypes.LargeUnsignedInteger);
            }

            // No filter is set here. The method-call provider is filtered to function bus methods
            // only when ConfigContainsFunctionBusValues becomes true.
            mMethodCallPopupListDataProvider = new SymbolsPopupListDataProvider(m_SymbolSelection);

            // read custom icons from native code for sysvars
            Icon[] customTypeIconList = StaticGlobalParameters.GetCustomIcons();
            // Icons are kept as bitmaps in the order native code returns them. This lets a system
            // variable's CustomIconIndex index mCustomTypeImageList directly in GetCustomImage.
            foreach (Icon i in customTypeIconList)
            {
                mCustomTypeImageList.Add(i.ToBitmap());
            }
        }

        /// <summary>
        /// Opens the help topic of the symbol selection dialog. When no application settings
        /// service is registered, the request is ignored.
        /// </summary>
        void m_SymbolSelection_HelpRequest(object sender, EventArgs e)
        {
            IApplicationSettingsService applicationSettingsService = ServiceContainer.Instance().ApplicationSettingsService;
            if (applicationSettingsService != null)
            {
                applicationSettingsService.ShowHelp(HelpNavigator.TopicId, HelpIDs.SYMBOLSELECTION_DIALOG.ToString());
            }
        }

        /// <summary>
        /// Handles Apply in the dialog: the dialog's current selection is converted and published
        /// exactly as after an OK result. Senders of any other type are ignored.
        /// </summary>
        void m_SymbolSelection_DialogApplied(object sender, DialogAppliedEventArgs e)
        {    
            if(sender is SymbolSelectionDialog)
            {
                SymbolSelectionDialog dialog = sender as SymbolSelectionDialog;
                m_SymbolSelection_OnApply(dialog.SelectedItems);
            }
        }
        /// <summary>
        /// Creates the database access and fills member m_DBLibAccess.
        /// </summary>
        private void InitializeAssemblies()
        {
            // The field is reset first, so a thrown DatabaseException leaves it null rather than
            // holding an earlier instance.
            m_DBLibAccess = null;
            try
            {
                m_DBLibAccess = new Vector.CANalyzer.DatabaseUtils.DBLibAccess(true, COMDBLIB_MIN_IF_MINOR_VERSION);
            }
            catch (DatabaseException)
            {
            }
            // The failure is shown to the user but not rethrown. The provider carries on without
            // COMdbLib access.
            if (m_DBLibAccess == null)
                System.Windows.Forms.MessageBox.Show("Could not load COMdbLib (minor version " + COMDBLIB_MIN_IF_MINOR_VERSION.ToString() + ").");

        }

        /// <summary>
        /// Maps control type names, with a property suffix where a control has several symbol
        /// slots, to the index of the popup provider that GetPopupListProvider returns: 1 for the
        /// common provider, 2 for the method-call provider and 0 for the always-adapted one.
        /// Dictionary.Add throws on a duplicate key, so each name may be listed only once. Names
        /// that are not listed also end up at index 0.
        /// </summary>
        private void FillProviderIndexDictionary()
        {
            // Graphic Control typenames
            mSymbolDataTypeName2IndexOfProviderList.Add("AnalogGaugeControl", 1);
            mSymbolDataTypeName2IndexOfProviderList.Add("CheckBoxControl", 1);
            mSymbolDataTypeName2IndexOfProviderList.Add("ClinometerControl", 1);
            mSymbolDataTypeName2IndexOfProviderList.Add("CompassControl_Direction", 1);
            mSymbolDataTypeName2IndexOfProviderList.Add("CompassControl_Speed", 1);
            mSymbolDataTypeName2IndexOfProviderList.Add("LCDControl", 1);
            mSymbolDataTypeName2IndexOfProviderList.Add("LEDControl", 1);
            mSymbolDataTypeName2IndexOfProviderList.Add("MediaPlayerControl", 1);
            mSymbolDataTypeName2IndexOfProviderList.Add("MeterControl", 1);
            mSymbolDataTypeName2IndexOfProviderList.Add("ProgressBarControl", 1);
            mSymbolDataTypeName2IndexOfProviderList.Add("RadioButtonControl", 1);
            mSymbolDataTypeName2IndexOfProviderList.Add("SwitchControl", 1);
            mSymbolDataTypeName2IndexOfProviderList.Add("TrackBarControl", 1);

            // Function Bus panel types
            mSymbolDataTypeName2IndexOfProviderList.Add("FunctionMethodControl", 2);

            // Other Controls 
            mSymbolDataTypeName2IndexOfProviderList.Add("ButtonControl", 0);
            mSymbolDataTypeName2IndexOfProviderList.Add("ClockControl", 0);
            mSymbolDataTypeName2IndexOfProviderList.Add("ComboBoxControl", 0);
            mSymbolDataTypeName2IndexOfProviderList.Add("LEDBand", 0);
            mSymbolDataTypeName2IndexOfProviderList.Add("PathControl", 0);
            mSymbolDataTypeName2IndexOfProviderList.Add("VectorTabControl", 0);
            mSymbolDataTypeName2IndexOfProviderList.Add("TextBoxControl", 0);
            mSymbolDataTypeName2IndexOfProviderList.Add("HexEditorControl", 0);
            mSymbolDataTypeName2IndexOfProviderList.Add("NumericUpDownControl", 0);
        }

        #region ISymbolProvider Members

        /// <summary>
        /// Occurs when the symbol selection changes.
        /// </summary>
        public event SymbolSelectionChangedHandler SymbolSelectionChanged;

        /// <summary>
        /// Suspends all updates.
        /// </summary>
        public void SuspendUpdate()
        {
            // Each of the five components is suspended if it exists. Pair this call with
            // ResumeUpdate so the batched changes become visible.
            if (m_SymbolSelection != null)
                m_SymbolSelection.SuspendUpdate();
            if (m_SymbolExplorer != null)
                m_SymbolExplorer.SuspendUpdate();
            if (mCommonPopupListDataProvider != null)
                mCommonPopupListDataProvider.SuspendUpdate();
            if (mAlwaysAdaptedPopupListDataProvider != null)
                mAlwaysAdaptedPopupListDataProvider.SuspendUpdate();
            if (mMethodCallPopupListDataProvider != null)
                mMethodCallPopupListDataProvider.SuspendUpdate();
        }
        
        /// <summary>
        /// Resumes all updates.
        /// </summary>
        public void ResumeUpdate()
        {
            // Resumes the same five components, in the same order as SuspendUpdate.
            if (m_SymbolSelection != null)
                m_SymbolSelection.ResumeUpdate();
            if (m_SymbolExplorer != null)
                m_SymbolExplorer.ResumeUpdate();
            if (mCommonPopupListDataProvider != null)
                mCommonPopupListDataProvider.ResumeUpdate();
            if (mAlwaysAdaptedPopupListDataProvider != null)
                mAlwaysAdaptedPopupListDataProvider.ResumeUpdate();
            if (mMethodCallPopupListDataProvider != null)
                mMethodCallPopupListDataProvider.ResumeUpdate();
        }

        /// <summary>
        /// Adds the data base.
        /// </summary>
        /// <param name="databaseInfo">The database info.</param>
        public void AddDatabase(DatabaseInfo databaseInfo)
        {
            // Without COMdbLib access the database is not opened, but it is still registered with
            // the selection framework and the popups below.
            if (m_DBLibAccess != null)
            {
                try
                {
                    // The database is opened under its alias, and FireDatabaseChanged tells
                    // listeners about the new contents. A DatabaseException from either call is
                    // swallowed, and the database is registered anyway.
                    m_DBLibAccess.OpenDatabase(databaseInfo.DBInfoString, databaseInfo.Alias);
                    m_DBLibAccess.FireDatabaseChanged();
                }
                catch (DatabaseException)
                {
                }
            }
            // Registration with the selection framework and the popup lists happens even when
            // opening the database failed.
            AddDatabaseInternal(databaseInfo);
        }
        
        /// <summary>
        /// Adds the data base.
        /// </summary>
        /// <param name="databaseInfo">The database info.</param>
        private void AddDatabaseInternal(DatabaseInfo databaseInfo)
        {
            // Handle database by Symbol Selection Framework.
            // Create Access COMdbLibDatabase entry ...
            COMdbLibDatabase newDb = new COMdbLibDatabase();
            // DBInfoString is handed to the selection framework unparsed as the path. The popup
            // list needs only the file part, which is extracted from it further down.
            newDb.Path = databaseInfo.DBInfoString;
            newDb.Alias = databaseInfo.Alias;

            // Create all available networks.
            foreach (DatabaseInfo.Network newNw in databaseInfo.Networks)
            {
                // Network names and channels are recorded only while ShowNetworks is true.
                // Otherwise the framework sees the database without networks, m_NetworkChannels
                // gets no entries for them, and later channel lookups give null or an empty
                // string.
                if (m_ShowNetworks)
                {
                    // ... and all its networks into the selction framework.
                    newDb.NetworkNames.Add(newNw.Name);
                    m_NetworkChannels[newNw.Name] = newNw.Channel;
                }
                // m_Networks collects distinct network names across all databases, whatever
                // ShowNetworks says; GetNetworks returns this list.
                if (!m_Networks.Contains(newNw.Name))
                {
                    m_Networks.Add(newNw.Name);
                }
            }
            // Put network in dictionary.
            m_DatabaseNetworks[databaseInfo.Alias] = databaseInfo.Networks;
            // Put database in framework.
            if (m_SymbolSelection != null)
            {
                // The same COMdbLibDatabase instance is shared by the dialog's and the explorer's
                // lists. m_DatabaseNetworks was filled just above under the alias, so a second
                // database with the same alias replaces the earlier network list.
                m_SymbolSelection.DataSources.COMdbLibDatabases.Add(newDb);
            }
            if (m_SymbolExplorer != null)
            {
                m_SymbolExplorer.DataSources.COMdbLibDatabases.Add(newDb);
            }

            {
                // additional type of PopupList need some conversions.
                PopupList.Data.COMdbLibDatabase db = new Vector.PopupList.Data.COMdbLibDatabase();
                {
                    // The popup list wants a plain file path: the text after the last
                    // "DatabaseFile*" marker (13 characters, hence + 13) up to the next '*'. For
                    // example, "...DatabaseFile*net.dbc*..." gives "net.dbc". The info string must
                    // contain both the marker and a '*' after it.
                    string fromPath = newDb.Path.Substring(newDb.Path.LastIndexOf("DatabaseFile*") + 13);
                    fromPath = fromPath.Substring(0, fromPath.IndexOf('*'));
                    db.Path = fromPath;

                    // Unlike the framework entry, the popup entry always receives every network
                    // name, whatever ShowNetworks says.
                    foreach (DatabaseInfo.Network dbInfoNet in databaseInfo.Networks)
                    {
                        db.NetworkNames.Add(dbInfoNet.Name);
                    }

                    // One popup entry object is shared by the common and the always-adapted
                    // provider. The method-call provider receives no databases.
                    if (mCommonPopupListDataProvider != null)
                        mCommonPopupListDataProvider.DataSources.COMdbLibDatabases.Add(db);
                    if (mAlwaysAdaptedPopupListDataProvider != null)
                        mAlwaysAdaptedPopupListDataProvider.DataSources.COMdbLibDatabases.Add(db);
                }
            }
        }

        /// <summary>
        /// Adds the data base.
        /// </summary>
        /// <param name="dataSources">The list that receives the database.</param>
        /// <param name="databaseInfo">The database info.</param>
        private void AddDatabaseInternal(IList<COMdbLibDatabase> dataSources, DatabaseInfo databaseInfo)
        {
            // Handle database by Symbol Selection Framework.
            // Create Access COMdbLibDatabase entry ...
            COMdbLibDatabase newDb = new COMdbLibDatabase();
            // Works like the other overload, except that the entry goes into the caller's list
            // instead of into the dialog, the explorer and the popup providers. m_NetworkChannels,
            // m_Networks and m_DatabaseNetworks are updated in the same way.
            newDb.Path = databaseInfo.DBInfoString;
            newDb.Alias = databaseInfo.Alias;

            // Create all available networks.
            foreach (DatabaseInfo.Network newNw in databaseInfo.Networks)
            {
                // Same ShowNetworks gate as in the other overload: channels are recorded only
                // while it is true.
                if (m_ShowNetworks)
                {
                    // ... and all its networks into the selction framework.
                    newDb.NetworkNames.Add(newNw.Name);
                    m_NetworkChannels[newNw.Name] = newNw.Channel;
                }
                if (!m_Networks.Contains(newNw.Name))
                {
                    m_Networks.Add(newNw.Name);
                }
            }
            // Put database in input list instead of framework.
            dataSources.Add(newDb);
            // Put network in dictionary.
            m_DatabaseNetworks[databaseInfo.Alias] = databaseInfo.Networks;
        }
 
        /// <summary>
        /// Adds the diagnostic description.
        /// </summary>
        /// <param name="descriptionInfo">The diagnostic description info.</param>
        public void AddDiagnosticDescription(DiagnosticDescription descriptionInfo)
        {
            // The description is added to both selection framework components. It is then
            // converted to the popup list's own CANdela type for the two signal popups.
            if (m_SymbolSelection != null)
            {
                AddDiagnosticDescriptionInternal(m_SymbolSelection.DataSources, descriptionInfo);
            }
            if (m_SymbolExplorer != null)
            {
                AddDiagnosticDescriptionInternal(m_SymbolExplorer.DataSources, descriptionInfo);
            }
            
            // additional type of PopupList need some conversions.
            Vector.PopupList.Data.CANdelaDatabase db = new Vector.PopupList.Data.CANdelaDatabase();
            db.EcuQualifier = descriptionInfo.EcuQualifier;
            db.VariantQualifier = descriptionInfo.Variant;
            db.Language = descriptionInfo.Language;
            db.Path = descriptionInfo.Filename;

            // The method-call provider receives no diagnostic sources.
            if (mCommonPopupListDataProvider != null)
                mCommonPopupListDataProvider.DataSources.CANdelaDatabases.Add(db);
            if (mAlwaysAdaptedPopupListDataProvider != null)
                mAlwaysAdaptedPopupListDataProvider.DataSources.CANdelaDatabases.Add(db);

            string filePath = descriptionInfo.Filename;
            string diagAlias = "";

            // An ODX file name carries the database alias: "ODX:<alias>*<file>".
            if (filePath.StartsWith("ODX:"))
            {
                // For "ODX:Body*ecu.odx" the alias is "Body", the characters from index 4 up to
                // the '*', and the path becomes "ecu.odx". If no '*' follows the prefix, the whole
                // name stays the path and the alias stays empty.
                int tempSeperator = filePath.IndexOf('*');
                if (tempSeperator > 0)
                {
                    diagAlias = filePath.Substring(4, tempSeperator - 4);
                    filePath = filePath.Substring(tempSeperator + 1);
                }
            }
            // One SymbolAccess backs two entries: one under the named variant and one under the
            // empty variant key, which serves lookups that name only the ECU. A later description
            // for the same ECU replaces the empty-key entry.
            SymbolAccess diagDef = new SymbolAccess(filePath, diagAlias, descriptionInfo.Variant, descriptionInfo.Language);
            RegisterDiagSymbolAccess(descriptionInfo.EcuQualifier, descriptionInfo.Variant, diagDef);
            RegisterDiagSymbolAccess(descriptionInfo.EcuQualifier, string.Empty, diagDef);

            // Setting the flag makes diagnostic parameters selectable in the explorer and the
            // popups, provided the explorer filter includes them.
            ConfigContainsDiagnosticParameters = true;
        }

        /// <summary>
        /// Gets the diagnostic symbol access for an ECU and variant.
        /// </summary>
        /// <param name="ecuQualifier">Name of the handled ECU.</param>
        /// <param name="variantQualifier">Name of the variant.</param>
        /// <returns>The symbol access for this ECU and variant or null.</returns>
        public SymbolAccess GetDiagSymbolAccess(string ecuQualifier, string variantQualifier)
        {
            // An unknown ECU gives null. For a known ECU whose variant is not registered,
            // RegisterDiagSymbolAccess asks an existing access for that variant and caches the
            // answer.
            if (m_DiagnosticsDefinition.ContainsKey(ecuQualifier) == false)
                return null;
            if (m_DiagnosticsDefinition[ecuQualifier].ContainsKey(variantQualifier) == false)
            {
                return RegisterDiagSymbolAccess(ecuQualifier, variantQualifier, null);
            }
            return m_DiagnosticsDefinition[ecuQualifier][variantQualifier];
        }

        /// <summary>
        /// Registers the diagnostic symbol access for an ECU and variant.
        /// </summary>
        /// <param name="ecuQualifier">Name of the handled ECU.</param>
        /// <param name="variantQualifier">Name of the variant.</param>
        /// <param name="diagDef">The symbol access to register, or null to derive it from an existing one.</param>
        /// <returns>The registered symbol access for this ECU and variant or null.</returns>
        private SymbolAccess RegisterDiagSymbolAccess(string ecuQualifier, string variantQualifier, SymbolAccess diagDef)
        {
            // A new ECU entry can only be created with a concrete access; deriving (diagDef null)
            // for an unknown ECU fails. The inner dictionary is created here and filled at the end
            // of this method, so every inner dictionary holds at least one entry. The enumerator
            // below relies on that.
            if (m_DiagnosticsDefinition.ContainsKey(ecuQualifier) == false)
            {
                if (diagDef == null)
                    return null;
                m_DiagnosticsDefinition[ecuQualifier] = new Dictionary<string, SymbolAccess>();
            }
            if (diagDef == null)
            {
                // Check existent table of variant references.
                if (m_DiagnosticsDefinition[ecuQualifier].ContainsKey(variantQualifier) == true)
                {
                    // Correct backend is found.
                    return m_DiagnosticsDefinition[ecuQualifier][variantQualifier];
                }
                // Get any existent backend for requested qualifier ...
                using (Dictionary<string, SymbolAccess>.ValueCollection.Enumerator valueIter = 
                                                                m_DiagnosticsDefinition[ecuQualifier].Values.GetEnumerator())
                {
                    // The first access the enumerator yields for the ECU is asked for the
                    // requested variant through GetForVariant. Null means the ECU has no such
                    // variant, and nothing is cached.
                    valueIter.MoveNext();
                    // ... and check if it has a reference to an instance for the requested qualifier.
                    diagDef = valueIter.Current.GetForVariant(variantQualifier);
                    if (diagDef == null)
                    {
                        // There is no ECU with the requested qualifier.
                        return null;
                    }
                }
                // The reference to the requested qualifer will be filled (will be done below).
            }
            // Stores or overwrites the entry, so a derived access is found directly on the next
            // GetDiagSymbolAccess call.
            m_DiagnosticsDefinition[ecuQualifier][variantQualifier] = diagDef;
            return diagDef;
        }

        /// <summary>
        /// Provides information about panels configuration.
        /// </summary>
        /// <param name="containDiagnostic">True if configuration contains diagnostic panels.</param>
        /// <param name="containFunctionBus">True if configuration contains function bus panels.</param>
        public void ContainConfigDiagnosticFunctionBus(out bool containDiagnostic, out bool containFunctionBus)
        {
            // Reports the two flags that AddDiagnosticDescription, SetFunctionBusLibrary and
            // RemoveDatabases maintain.
            containDiagnostic = ConfigContainsDiagnosticParameters;
            containFunctionBus = ConfigContainsFunctionBusValues;
        }
        
        /// <summary>
        /// Gets a value indicating whether config contains diagnostic parameters.
        /// </summary>
        /// <value>
        /// <c>true</c> if [config contains diagnostic parameters]; otherwise, <c>false</c>.
        /// </value>
        private bool ConfigContainsDiagnosticParameters
        {
            get { return mConfigContainsDiagnosticParameters; }
            set
            {
                // The explorer and popup filters are changed only on a real change of value.
                bool configContainsDiagnosticParametersChanged = (value != mConfigContainsDiagnosticParameters);
                mConfigContainsDiagnosticParameters = value;
                if (configContainsDiagnosticParametersChanged)
                {
                    // The explorer and the popups are changed only when the filter set by
                    // GetExplorerControl includes diagnostic parameters. Before that call the
                    // filter is 0, so the flag changes with no visible effect. This path expects
                    // m_SymbolExplorer to exist.
                    if ((mExplorerFilter & SymbolTypes.DiagnosticParameter) != 0)
                    {
                        if (value == true)
                        {
                            m_SymbolExplorer.SelectableSymbolTypes |= SelectionSymbolTypes.DiagnosticParameter;
                            if (mCommonPopupListDataProvider != null)
                                mCommonPopupListDataProvider.SelectableSymbolTypes |= PopupList.Data.SymbolTypes.DiagnosticsParameter;
                            if (mAlwaysAdaptedPopupListDataProvider != null)
                                mAlwaysAdaptedPopupListDataProvider.SelectableSymbolTypes |= PopupList.Data.SymbolTypes.DiagnosticsParameter;
                        }
                        else
                        {
                            m_SymbolExplorer.SelectableSymbolTypes &= ~SelectionSymbolTypes.DiagnosticParameter;
                            if (mCommonPopupListDataProvider != null)
                                mCommonPopupListDataProvider.SelectableSymbolTypes &= ~PopupList.Data.SymbolTypes.DiagnosticsParameter;
                            if (mAlwaysAdaptedPopupListDataProvider != null)
                                mAlwaysAdaptedPopupListDataProvider.SelectableSymbolTypes &= ~PopupList.Data.SymbolTypes.DiagnosticsParameter;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether config contains function bus values.
        /// </summary>
        /// <value>
        /// <c>true</c> if [config contains function bus values]; otherwise, <c>false</c>.
        /// </value>
        private bool ConfigContainsFunctionBusValues
        {
            get { return mConfigContainsFunctionBusValues; }
            set
            {
                // Uses the same change detection as the diagnostic flag: types are added or
                // removed only on a real change, and only when the explorer filter includes
                // function bus ports.
                bool configContainsFunctionBusValuesChanged = (value != mConfigContainsFunctionBusValues);
                mConfigContainsFunctionBusValues = value;
                if (configContainsFunctionBusValuesChanged)
                {
                    if ((mExplorerFilter & SymbolTypes.FunctionBus_Port) != 0)
                    {
                        if (value == true)
                        {
                            // Turning function bus on makes ports and methods selectable in the
                            // explorer and shows sub communication objects in both the dialog and
                            // the explorer. It adds ports to both signal popups and methods to the
                            // method-call provider, whose filter is set only here.
                            m_SymbolSelection.Options.ShowSubCommunicationObjects = true;
                            m_SymbolExplorer.SelectableSymbolTypes |= SelectionSymbolTypes.FunctionBus_Port;
                            m_SymbolExplorer.SelectableSymbolTypes |= SelectionSymbolTypes.FunctionBus_Method;
                            m_SymbolExplorer.Options.ShowSubCommunicationObjects = true;
                            if (mCommonPopupListDataProvider != null)
                                mCommonPopupListDataProvider.SelectableSymbolTypes |= PopupList.Data.SymbolTypes.FunctionBus_Port;
                            if (mAlwaysAdaptedPopupListDataProvider != null)
                                mAlwaysAdaptedPopupListDataProvider.SelectableSymbolTypes |= PopupList.Data.SymbolTypes.FunctionBus_Port;
                            if (mMethodCallPopupListDataProvider != null)
                            {
                                mMethodCallPopupListDataProvider.SelectableSymbolTypes |= PopupList.Data.SymbolTypes.FunctionBus_Method;
                                mMethodCallPopupListDataProvider.FilterItems(SymbolTypes.FunctionBus_Method,
                                                                             SymbolDataTypes.FunctionBus_Method);
                            }
                        }
                        else
                        {
                            // Turning it off removes the same types. The method-call provider
                            // keeps its last filter but loses method as a selectable type.
                            m_SymbolSelection.Options.ShowSubCommunicationObjects = false;
                            m_SymbolExplorer.SelectableSymbolTypes &= ~SelectionSymbolTypes.FunctionBus_Port;
                            m_SymbolExplorer.SelectableSymbolTypes &= ~SelectionSymbolTypes.FunctionBus_Method;
                            m_SymbolExplorer.Options.ShowSubCommunicationObjects = false;
                            if (mCommonPopupListDataProvider != null)
                                mCommonPopupListDataProvider.SelectableSymbolTypes &= ~PopupList.Data.SymbolTypes.FunctionBus_Port;
                            if (mAlwaysAdaptedPopupListDataProvider != null)
                                mAlwaysAdaptedPopupListDataProvider.SelectableSymbolTypes &= ~PopupList.Data.SymbolTypes.FunctionBus_Port;
                            if (mMethodCallPopupListDataProvider != null)
                            {
                                mMethodCallPopupListDataProvider.SelectableSymbolTypes &= ~PopupList.Data.SymbolTypes.FunctionBus_Method;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the diagnostic description.
        /// </summary>
        /// <param name="dataSources">The data sources.</param>
        /// <param name="diagnosticDescription">The diagnostic description.</param>
        private void AddDiagnosticDescriptionInternal(SymbolSelectionDataSources dataSources, DiagnosticDescription diagnosticDescription)
        {
            // Builds a CANdelaDatabase entry from the description and appends it to the given
            // framework data sources. Duplicate entries are not checked for.
            CANdelaDatabase newDb = new CANdelaDatabase();
            newDb.EcuQualifier = diagnosticDescription.EcuQualifier;
            newDb.VariantQualifier = diagnosticDescription.Variant;
            newDb.Language = diagnosticDescription.Language;
            newDb.Path = diagnosticDescription.Filename;
            dataSources.CANdelaDatabases.Add(newDb);
        }

        /// <summary>
        /// Adds the system variable file.
        /// </summary>
        /// <param name="sysVarFile">The sys VAR file.</param>
        public void AddSystemVariableFile(string sysVarFile)
        {
            // done marks a successful read. Sources are registered only in that case, so a file
            // that fails to parse appears in no component.
            bool done = false;
            try
            {
                // The parsed namespace is kept in m_SysVarNamespaces for later variable lookups. A
                // null result still counts as success, so the file is registered as a source even
                // though no namespace was kept.
                INamespace sysVarNamespace = Persistency.SystemVariablesReader.ReadFile(sysVarFile, 0);
                if (sysVarNamespace != null)
                {
                    m_SysVarNamespaces.Add(sysVarNamespace);
                }
                done = true;
            }
            catch (Exception e)
            {
                // A read error is shown through the application settings service if one exists and
                // is dropped otherwise. The exception is not rethrown.
                string message = string.Format(GlobalStringResources.ParPanelReadError, sysVarFile, e.Message);
                IApplicationSettingsService applicationSettingsService = ServiceContainer.Instance().ApplicationSettingsService;
                if (applicationSettingsService != null)
                {
                    applicationSettingsService.ShowGlobalErrorMessage(message);
                }
            }
            if (done)
            {
                // One SysVarDatabase instance is shared by the dialog and the explorer. The popup
                // list needs its own type, and one instance of it is shared by the two signal
                // providers.
                SysVarDatabase sysVarDatabase = new SysVarDatabase();
                sysVarDatabase.Path = sysVarFile;
                if (m_SymbolSelection != null)
                {
                    sysVarDatabase.Path = sysVarFile;
                    m_SymbolSelection.DataSources.SysVarDatabases.Add(sysVarDatabase);
                }
                if (m_SymbolExplorer != null)
                {
                    sysVarDatabase.Path = sysVarFile;
                    m_SymbolExplorer.DataSources.SysVarDatabases.Add(sysVarDatabase);
                }
                PopupList.Data.SysVarDatabase popupListSysVarDatabase = new Vector.PopupList.Data.SysVarDatabase();
                popupListSysVarDatabase.Path = sysVarFile;
                if (mCommonPopupListDataProvider != null)
                    mCommonPopupListDataProvider.DataSources.SysVarDatabases.Add(popupListSysVarDatabase);
                if (mAlwaysAdaptedPopupListDataProvider != null)
                    mAlwaysAdaptedPopupListDataProvider.DataSources.SysVarDatabases.Add(popupListSysVarDatabase);
            }
        }

        /// <summary>
        /// Sets FunctionBus library file.
        /// </summary>
        /// <param name="openInfoString">The open info string of the functionbus library.</param>
        public void SetFunctionBusLibrary(string openInfoString)
        {
            bool done = false;
            try
            {
                // Success is judged only by a SUCCEEDED result. Any other result is reported to
                // the user by its name, the same way an exception message is.
                FunctionBusLibraryResult ret =
                    DataModelComponent.LibraryManager.OpenLibraryByInfoString(openInfoString, false);
                
                done = (ret == FunctionBusLibraryResult.SUCCEEDED);
                if (!done)
                {
                    string message = string.Format(GlobalStringResources.ParPanelReadError, openInfoString, ret.ToString());
                    IApplicationSettingsService applicationSettingsService = ServiceContainer.Instance().ApplicationSettingsService;
                    if (applicationSettingsService!=null)
                    {
                        applicationSettingsService.ShowGlobalErrorMessage(message);
                    }
                }
            }
            catch (Exception e)
            {
                string message = string.Format(GlobalStringResources.ParPanelReadError, openInfoString, e.Message);
                IApplicationSettingsService applicationSettingsService = ServiceContainer.Instance().ApplicationSettingsService;
                if (applicationSettingsService != null)
                {
                    applicationSettingsService.ShowGlobalErrorMessage(message);
                }
            }

	        // Only after a successful open is the library advised to all five components,
	        // including the method-call provider.
	        if (done)
	        {
		        if (m_SymbolSelection != null)
			        m_SymbolSelection.DataSources.AdviseDataSource(DataModelComponent.LibraryManager.Library);
		        if (m_SymbolExplorer != null)
			        m_SymbolExplorer.DataSources.AdviseDataSource(DataModelComponent.LibraryManager.Library);

		        if (mCommonPopupListDataProvider != null)
			        mCommonPopupListDataProvider.DataSources.AdviseDataSource(DataModelComponent.LibraryManager.Library);
		        if (mAlwaysAdaptedPopupListDataProvider != null)
			        mAlwaysAdaptedPopupListDataProvider.DataSources.AdviseDataSource(DataModelComponent.LibraryManager.Library);
		        if (mMethodCallPopupListDataProvider != null)
			        mMethodCallPopupListDataProvider.DataSources.AdviseDataSource(DataModelComponent.LibraryManager.Library);
	        }

	        // The flag is set whether or not the library opened, so function bus types become
	        // selectable in both cases.
	        ConfigContainsFunctionBusValues = true;
        }

        /// <summary>
        /// Removes all databases.
        /// </summary>
        public void RemoveDatabases()
        {
            // Clean up networks.
            m_NetworkChannels.Clear();
            // The network data used for name resolution is emptied first. Symbols resolved after
            // this keep the names they carry, because GetNetworkAndChannelName falls back to its
            // inputs.
            m_DatabaseNetworks.Clear();
            m_Networks.Clear();

            // Clean up diagnostics.
            foreach (KeyValuePair<string, Dictionary<string, SymbolAccess>> refPair in m_DiagnosticsDefinition)
            {
                // Entries under the empty variant key are skipped. AddDiagnosticDescription
                // registers the same access there as under its variant, so the access is disposed
                // once, through the variant entry.
                foreach (KeyValuePair<string, SymbolAccess> variantRefPair in refPair.Value)
                {
                    if (variantRefPair.Key.Length <= 0)
                        continue;
                    variantRefPair.Value.Dispose();
                }
            }
            m_DiagnosticsDefinition.Clear();

            // ShowNetworks is reset. It has to be set again before adding databases if their
            // network names should be recorded.
            m_ShowNetworks = false;
            if (m_SymbolExplorer != null)
            {
                m_SymbolExplorer.DataSources.COMdbLibDatabases.Clear();
                m_SymbolExplorer.DataSources.CANdelaDatabases.Clear();
                m_SymbolExplorer.DataSources.SysVarDatabases.Clear();
            }
            if (m_SymbolSelection != null)
            {
                m_SymbolSelection.DataSources.COMdbLibDatabases.Clear();
                m_SymbolSelection.DataSources.CANdelaDatabases.Clear();
                m_SymbolSelection.DataSources.SysVarDatabases.Clear();
            }

            // Clean up FunctionBus libraries.
            DataModelComponent.LibraryManager.CloseLibrary();
            // The function bus library above is closed unconditionally. COMdbLib databases are
            // closed only when the access exists, and a change notification follows.
            if (m_DBLibAccess != null)
            {
                m_DBLibAccess.CloseAllDatabases();
                m_DBLibAccess.FireDatabaseChanged();
            }

            // Clean up system variables.
            m_SysVarNamespaces.Clear();

            // The method-call provider's sources are not cleared here.
            if (mCommonPopupListDataProvider != null)
            {
                mCommonPopupListDataProvider.DataSources.COMdbLibDatabases.Clear();
                mCommonPopupListDataProvider.DataSources.CANdelaDatabases.Clear();
                mCommonPopupListDataProvider.DataSources.SysVarDatabases.Clear();
            }
            if (mAlwaysAdaptedPopupListDataProvider != null)
            {
                mAlwaysAdaptedPopupListDataProvider.DataSources.COMdbLibDatabases.Clear();
                mAlwaysAdaptedPopupListDataProvider.DataSources.CANdelaDatabases.Clear();
                mAlwaysAdaptedPopupListDataProvider.DataSources.SysVarDatabases.Clear();
            }
            // The flags are reset last so that their setters remove diagnostic and function bus
            // types from the explorer and the popups, subject to the explorer filter.
            ConfigContainsDiagnosticParameters = false;
            ConfigContainsFunctionBusValues = false;
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show networks.
        /// </summary>
        /// <value>
        /// <c>true</c> if [show networks]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowNetworks
        {
            get
            {
                return m_ShowNetworks;
            }
            set
            {
                // Only AddDatabaseInternal reads this value. Changing it affects databases added
                // afterwards, not those already registered.
                m_ShowNetworks = value;
            }
        }

        /// <summary>
        /// Gets the symbol config.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        private SymbolConfiguration GetSymbolConfiguration(SymbolSelectionItem item)
        {
            // Converts a framework selection item into a SymbolConfiguration. SymSelItemConverter
            // fills the locals by ref, and the values go through GetSymbolConfigForSymbol to get
            // the data type and struct name from the database. A configuration of the matching
            // kind is then built from the converted fields with that type. The result is null when
            // the conversion fails, when nobody subscribes to SymbolSelectionChanged, when the
            // database lookup gives null, or when the symbol type has no case below.
            SymbolConfiguration config = null;

            SymbolTypes symbolType = SymbolTypes.None;
            SymbolDataTypes symbolDataType = SymbolDataTypes.None;
            string symbolName = "";
            string databaseName = "";
            string messageName = "";
            string nodeName = "";
            string networkName = "";
            string description = "";
            // -1 marks no array index, major version or instance id, unless the converter supplies
            // one.
            int index = -1;
            int majorVersion = -1;
            int instanceID = -1;
            BusType busType = BusType.CAN;
            int methodType = 0;
            FBSymbolVeType fbSymbolVeType = FBSymbolVeType.Signal;

            if (Vector.CANalyzer.Panels.Common.SymSelDataExchange.SymSelItemConverter.Convert(item,
                                                                                              ref symbolType,
                                                                                              ref symbolDataType,
                                                                                              ref symbolName,
                                                                                              ref databaseName,
                                                                                              ref messageName,
                                                                                              ref nodeName,
                                                                                              ref networkName,
                                                                                              ref description,
                                                                                              ref index,
                                                                                              ref majorVersion,
                                                                                              ref instanceID,
                                                                                              ref busType,
                                                                                              ref methodType,
                                                                                              ref fbSymbolVeType)
                && SymbolSelectionChanged != null)
            {
                // Build SymbolConfiguration from SymSelDataExchange instance like SignalSelection
                Vector.CANalyzer.Panels.Common.SymSelDataExchange dataExchange =
                                new Vector.CANalyzer.Panels.Common.SymSelDataExchange(symbolType, symbolDataType, symbolName, databaseName,
                                                                messageName, nodeName, networkName, description, index, 
                                                                majorVersion, instanceID, busType, methodType, fbSymbolVeType);

                string structName = "";
                SymbolConfiguration configCopy = null;
                // Need special treatment for specific data types
                // SysVar, Custom Types, FB Method?
                if (dataExchange != null)
                {
                    // The database lookup decides the data type and overrides what the converter
                    // reported. A null result stops the whole conversion.
                    configCopy = GetSymbolConfigForSymbol(dataExchange);
                    if (configCopy != null)
                    {
                        structName = configCopy.StructName;
                        symbolDataType = configCopy.SymbolDataType;
                    }
                    else
                    {
                        return null;
                    }
                }

                switch (symbolType)
                {
                    case SymbolTypes.EnvironmentVariable:
                        {
                            config = new EnvironmentVariableConfiguration(symbolName, databaseName, symbolDataType);
                            config.StructName = structName;
                        }
                        break;
                    case SymbolTypes.Label:
                        {
                            config = new LabelConfiguration(symbolName, symbolDataType);
                            config.StructName = structName;
                        }
                        break;
                    case SymbolTypes.Signal:
                        {
                            // A signal without a network takes the first network of its database;
                            // for example, networks CAN1 and CAN2 give CAN1. The channel then
                            // comes from m_NetworkChannels and is empty if none was recorded.
                            if (networkName == "")
                            {
                                List<DatabaseInfo.Network> networks = null;
                                // use a default network
                                if (m_DatabaseNetworks.TryGetValue(databaseName, out networks))
                                {
                                    if (networks != null && networks.Count > 0)
                                    {
                                        networkName = networks[0].Name;
                                    }
                                }
                            }
                            string channelString = "";
                            if (!m_NetworkChannels.TryGetValue(networkName, out channelString))
                                channelString = "";
                            config = new SignalConfiguration(symbolName, messageName, nodeName, databaseName, networkName, channelString, symbolDataType);
                            config.StructName = structName;
                        }
                        break;
                    case SymbolTypes.SysVar:
                        {
                            config = new SystemVariableConfiguration(symbolName, databaseName, symbolDataType, index);
                            config.StructName = structName;
                        }
                        break;
                    case SymbolTypes.SysVarMember:
                        {
                            config = new SystemVariableMemberConfiguration(symbolName, messageName, databaseName, symbolDataType, index);
                            config.StructName = structName;
                        }
                        break;
                    case SymbolTypes.DiagnosticParameter:
                        {
                            config = new DiagnosticParameterConfiguration(symbolName, databaseName, networkName, nodeName, messageName, description, symbolDataType);
                            config.StructName = structName;
                        }
                        break;
                    case Vector.CANalyzer.Panels.Common.SymbolTypes.ServiceSignal:
                        {
                            // The network field can hold more parts joined by "::". Only the first
                            // part is the network, so "Eth1::Node" gives "Eth1". An empty result
                            // falls back to the database's first network, as for signals.
                            networkName = dataExchange.NetworkName.Split(new string[] { "::" }, StringSplitOptions.None)[0];
                            if (networkName == "")
                            {
                                List<DatabaseInfo.Network> networks = null;
                                // use a default network
                                if (m_DatabaseNetworks.TryGetValue(databaseName, out networks))
                                {
                                    if (networks != null && networks.Count > 0)
                                    {
                                        networkName = networks[0].Name;
                                    }
                                }
                            }
                            string channelString = "";
                            if (!m_NetworkChannels.TryGetValue(networkName, out channelString))
                                channelString = "";
                            config = new ServiceSignalConfiguration(symbolName, messageName, majorVersion, instanceID, nodeName, databaseName, networkName, channelString, symbolDataType, methodType);
                            config.StructName = structName;
                        }
                        break;
                    case Vector.CANalyzer.Panels.Common.SymbolTypes.FunctionBus_Port:
                        {
                            // Function bus ports and methods do not receive the struct name.
                            FunctionBusPortConfiguration fbPortConfig = new FunctionBusPortConfiguration(symbolName, databaseName, messageName, fbSymbolVeType, symbolDataType);
                            config = fbPortConfig;
                        }
                        break;
                    case Vector.CANalyzer.Panels.Common.SymbolTypes.FunctionBus_Method:
                        FunctionBusMethodConfiguration fbMethodConfig = new FunctionBusMethodConfiguration(symbolName, databaseName, fbSymbolVeType, symbolDataType);
                        config = fbMethodConfig;
                        break;
                }
            }
            return config;
        }
        #endregion

        /// <summary>
        /// Realizes GetSymbolConfiguration().
        /// </summary>
        /// <param name="items">The selected items.</param>
        private void m_SymbolSelection_OnApply(System.Collections.IList items)
        {
            if (m_SymbolSelection != null && SymbolSelectionChanged != null)
            {
                // Each selected item is converted on its own, and items that give null are
                // dropped. A non-empty result is published. If nothing could be converted although
                // items were selected, an information box tells the user the types are not
                // supported.
                IList<SymbolConfiguration> resultList = new List<SymbolConfiguration>();
                foreach (SymbolSelectionItem item in items)
                {
                    SymbolConfiguration config = GetSymbolConfiguration(item);
                    if (config != null)
                    {
                        resultList.Add(config);
                    }
                }
                if (resultList.Count > 0)
                    FireSymbolChanged(resultList);
                else
                {
                    // show not supported info only if items are selected
                    if (items.Count > 0)
                    {
                        string message = GlobalStringResources.SymbolTypeIsNotSupported + "\n" + GlobalStringResources.SymbolTypeIsNotSupported2;
                        MessageBox.Show(message, "Panel Designer", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
        }

        /// <summary>
        /// Fires the symbol changed.
        /// </summary>
        /// <param name="list">The symbol configuration.</param>
        public void FireSymbolChanged(IList<SymbolConfiguration> list)
        {
            // Publishes the list to the subscribers; with no subscribers the call does nothing.
            if (SymbolSelectionChanged != null)
            {
                SymbolSelectionChanged(list);
            }
        }

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        /// <param name="controlTypeName">Name of the control type.</param>
        /// <param name="controlTypeWithPropertyName">Name of the control type with property.</param>
        /// <param name="symbolType">Type of the symbol.</param>
        /// <param name="allowedDataTypes">The allowed data types.</param>
        /// <param name="preSelection">The pre selection.</param>
        public void ShowDialog(string controlTypeName, string controlTypeWithPropertyName, SymbolTypes symbolType, SymbolDataTypes allowedDataTypes, SymbolConfiguration preSelection)
        {
            // Without a control type and property name, no dialog is shown.
            if (string.IsNullOrEmpty(controlTypeWithPropertyName))
            {
                return;
            }
            if (m_SymbolSelection != null)
            {
                // The provider for this control decides which symbol and data types the dialog
                // offers, so the dialog and the popup list show the same choice.
                PopupList.Data.SymbolListDataProvider popupListProvider = GetPopupListProvider(controlTypeName, controlTypeWithPropertyName);

                m_SymbolSelection.Options.VisibleBusTypes &= ~BusTypes.ANY_DIAG_BUS;

                // Do this settings from symbolType.
                if (popupListProvider != null)
                {
                    // The selectable types become the intersection of what the popup provider
                    // allows and what the requested symbolType converts to. For example, a
                    // provider that allows signals and system variables, asked for signals, leaves
                    // only signals.
                    m_SymbolSelection.SelectableSymbolTypes = 0;
                    SelectionSymbolTypes newSymbolTypes = popupListProvider.SelectableSymbolTypes;
                    SelectionSymbolTypes neededSymbolTypes = SymbolsPopupListDataProvider.ConvertCommonSymbolType2PopupListSymbolType(symbolType);
                    m_SymbolSelection.SelectableSymbolTypes = newSymbolTypes & neededSymbolTypes;

                    m_SymbolSelection.Options.VisibleSignalDataTypes = popupListProvider.Options.VisibleSignalDataTypes;
                    m_SymbolSelection.Options.VisibleEnvVarDataTypes = popupListProvider.Options.VisibleEnvVarDataTypes;
                    m_SymbolSelection.Options.VisibleSysVarDataTypes = popupListProvider.Options.VisibleSysVarDataTypes;
                    m_SymbolSelection.Options.VisibleFunctionBusVEDataTypes = popupListProvider.Options.VisibleFunctionBusVEDataTypes;
                    m_SymbolSelection.Options.VisibleDiagnosticsParameterDataTypes = popupListProvider.Options.VisibleDiagnosticsParameterDataTypes;
                    m_SymbolSelection.Options.VisibleFunctionBusFEPRoles = popupListProvider.Options.VisibleFunctionBusFEPRoles;
                    m_SymbolSelection.Options.VisibleFunctionBusFEPTypes = popupListProvider.Options.VisibleFunctionBusFEPTypes;

                    // Sub communication objects are only switched on here, never off.
                    // ConfigContainsFunctionBusValues switches them off when it becomes false.
                    if (ConfigContainsFunctionBusValues)
                    {
                        m_SymbolSelection.Options.ShowSubCommunicationObjects = true;
                    }
                }
                
                // Only an OK result is converted here. Apply clicks while the dialog is open are
                // handled by the DialogApplied handler.
                if (m_SymbolSelection.ShowDialog() == DialogResult.OK)
                {
                    m_SymbolSelection_OnApply(m_SymbolSelection.SelectedItems);
                }
            }
        }

        /// <summary>
        /// Shows the node dialog, which stems from an observer.
        /// </summary>
        /// <returns></returns>
        public IList<string> ShowNodeDialog()
        {
            if (m_SymbolSelection == null)
                return null;
            // ShowApplyButton and MultiSelect are saved and restored around the dialog.
            // SelectableSymbolTypes stays at ECU afterwards, until ShowDialog sets it again.
            bool oldShowApplyButton = m_SymbolSelection.ShowApplyButton;
            bool oldMultiSelect = m_SymbolSelection.Options.MultiSelect;
            
            m_SymbolSelection.SelectableSymbolTypes = SelectionSymbolTypes.ECU;
            m_SymbolSelection.ShowApplyButton = false;
            m_SymbolSelection.Options.MultiSelect = true;

            DialogResult dialogResult = m_SymbolSelection.ShowDialog();
            m_SymbolSelection.ShowApplyButton = oldShowApplyButton;
            m_SymbolSelection.Options.MultiSelect = oldMultiSelect;
            if (dialogResult != DialogResult.OK)
                return null;

            if (m_SymbolSelection == null)
                return null;
            List<string> nodeCollection = new List<string>();
            foreach (SymbolSelectionItem item in m_SymbolSelection.SelectedItems)
            {
                string networkName = item.NetworkName;
                string databaseName = item.DatabaseName;
                string nodeName = item.NodeName;

                // Items without a network take the first network of their database, as in signal
                // conversion.
                if (networkName == "")
                {
                    List<DatabaseInfo.Network> networks = null;
                    // use a default network
                    if (m_DatabaseNetworks.TryGetValue(databaseName, out networks))
                    {
                        if (networks != null && networks.Count > 0)
                        {
                            networkName = networks[0].Name; 
                        }
                    }
                }
                // Each node becomes "network::node", for example "CAN1::Gateway". If no network is
                // found, the string starts with "::".
                nodeCollection.Add(String.Format("{0}{1}{2}", networkName, "::", nodeName));
            }
            return nodeCollection;
        }

        /// <summary>
        /// Gets the explorer control, filtered on first use.
        /// </summary>
        /// <returns></returns>
        public Control GetExplorerControl(SymbolTypes explorerFilter)
        {
            // The filter is stored on every call, because the ConfigContains setters read it
            // later.
            mExplorerFilter = explorerFilter;

            // The explorer filter and the common popup filter are built only once. Later calls
            // with another filter change only mExplorerFilter.
            if (!m_SymbolExplorerOpenedYet && m_SymbolExplorer != null)
            {
                m_SymbolExplorer.SelectableSymbolTypes = SelectionSymbolTypes.None;
                SymbolTypes symbolTypes = 0;
                // Signals
                if ((explorerFilter & SymbolTypes.Signal) != 0)
                {
                    // Signals select CAN in the explorer. symbolTypes collects only the kinds the
                    // common popup provider should offer, so Message and ECU below affect the
                    // explorer alone.
                    m_SymbolExplorer.SelectableSymbolTypes = SelectionSymbolTypes.CAN;
                    symbolTypes = SymbolTypes.Signal;
                }
                // ENV
                if ((explorerFilter & SymbolTypes.EnvironmentVariable) != 0)
                {
                    m_SymbolExplorer.SelectableSymbolTypes |= SelectionSymbolTypes.EnvironmentVariable;
                    symbolTypes |= SymbolTypes.EnvironmentVariable;
                }
                // SysVar
                if ((explorerFilter & (SymbolTypes.SysVar | SymbolTypes.SysVarMember)) != 0)
                {
                    // SysVar or SysVarMember in the filter both enable system variables, and the
                    // popup receives SysVar.
                    m_SymbolExplorer.SelectableSymbolTypes |= SelectionSymbolTypes.SysVar;
                    symbolTypes |= SymbolTypes.SysVar;
                }
                // Message
                if ((explorerFilter & SymbolTypes.Message) != 0)
                {
                    m_SymbolExplorer.SelectableSymbolTypes |= SelectionSymbolTypes.Message;
                }
                // ECU
                if ((explorerFilter & SymbolTypes.ECU) != 0)
                {
                    m_SymbolExplorer.SelectableSymbolTypes |= SelectionSymbolTypes.ECU;
                }
                // DIAG
                if ((explorerFilter & SymbolTypes.DiagnosticParameter) != 0 && ConfigContainsDiagnosticParameters)
                {
                    // Diagnostic parameters and function bus ports are added here only if their
                    // flag is already set. Otherwise the ConfigContains setters add them when the
                    // sources arrive.
                    m_SymbolExplorer.SelectableSymbolTypes |= SelectionSymbolTypes.DiagnosticParameter;
                    symbolTypes |= SymbolTypes.DiagnosticParameter;
                }
                // Service signals
                if ((explorerFilter & SymbolTypes.ServiceSignal) != 0)
                {
                    m_SymbolExplorer.SelectableSymbolTypes |= SelectionSymbolTypes.ServiceSignal;
                    symbolTypes |= SymbolTypes.ServiceSignal;
                }
                // Function Bus Control
                if ((explorerFilter & SymbolTypes.FunctionBus_Port) != 0 && ConfigContainsFunctionBusValues)
                {
                    m_SymbolExplorer.SelectableSymbolTypes |= SelectionSymbolTypes.FunctionBus_Port | SelectionSymbolTypes.FunctionBus_Method;
                    m_SymbolExplorer.Options.ShowSubCommunicationObjects = true;
                    m_SymbolExplorer.Options.VisibleFunctionBusFEPTypes = FunctionBusFEPTypes.All;
                    m_SymbolExplorer.Options.VisibleFunctionBusFEPRoles = FunctionBusFEPRoles.All;
                    symbolTypes |= SymbolTypes.FunctionBus_Port;
                }
                if (mCommonPopupListDataProvider != null)
                {
                    // The constructor's filter on the common popup provider is replaced by the
                    // kinds collected above, with the same data types.
                    mCommonPopupListDataProvider.FilterItems(symbolTypes,
                                                             SymbolDataTypes.Integer | SymbolDataTypes.Float | SymbolDataTypes.LargeUnsignedInteger);
                }
                m_SymbolExplorerOpenedYet = true;
            }

            return m_SymbolExplorer;
        }

        /// <summary>
        /// Gets a value indicating whether symbol explorer is provided.
        /// </summary>
        /// <value>
        /// <c>true</c> if [symbol explorer provided]; otherwise, <c>false</c>.
        /// </value>
        public bool SymbolExplorerProvided
        {
            get
            {
                if (m_SymbolExplorer != null)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Extracts the drag drop symbols.
        /// </summary>
        /// <param name="dataObject">The data object.</param>
        /// <returns></returns>
        public List<SymbolConfiguration> ExtractDragDropSymbols(IDataObject dataObject, ISymbolControl symbolControl)
        {
            // Returns an empty list when the drag data has none of the accepted transfer formats.
            // The list can contain null entries for symbols that GetSymbolConfigForSymbol cannot
            // resolve or has no case for.
            List<SymbolConfiguration> list = new List<SymbolConfiguration>();
            // panel designer assumes LIST in all cases.
            // drag & drop from symbol selection applies list of this type.
            int format = Vector.CANalyzer.DataExchange.DragAndDrop.ExtractTransferFormat(dataObject);
            // TransferFormat.LIST and the listed numeric format codes are accepted, and all of
            // them are read as a SymSelDataExchangeList.
            if (format == Vector.CANalyzer.DataExchange.TransferFormat.LIST
                || format == 1
                || format == 9
                || format == 3
                || format == 37
                || format == 30)
            {
                if (dataObject != null)
                {                 
                    SymSelDataExchangeList symSelDataExchangeList = new SymSelDataExchangeList();
                    Vector.CANalyzer.DataExchange.DragAndDrop.Drop(dataObject, symSelDataExchangeList);
                    foreach (SymSelDataExchange dataExchange in symSelDataExchangeList)
                    {
                        list.Add(GetSymbolConfigForSymbol(dataExchange));
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Extracts the clipboard symbols.
        /// </summary>
        /// <returns></returns>
        public List<SymbolConfiguration> ExtractClipboardSymbols()
        {
            List<SymbolConfiguration> list = new List<SymbolConfiguration>();
            // panel designer assumes LIST in all cases.
            // copy and paste from symbol selection applies list of this type.
            int format = Vector.CANalyzer.DataExchange.Clipboard.ExtractTransferFormat();
            // Accepts the same formats as drag and drop. Anything else is tried as the panel
            // designer's own single-symbol format.
            if (format == Vector.CANalyzer.DataExchange.TransferFormat.LIST
                || format == 1
                || format == 9
                || format == 3
                || format == 37
                || format == 30)
            {
                SymSelDataExchangeList symSelDataExchangeList = new SymSelDataExchangeList();
                Vector.CANalyzer.DataExchange.Clipboard.Paste(symSelDataExchangeList);
                foreach (SymSelDataExchange dataExchange in symSelDataExchangeList)
                {
                    list.Add(GetSymbolConfigForSymbol(dataExchange));
                }
            }
            else
            {
                // Reads the object that CopySymbolToClipboard stored under
                // cSymbolConfigurationFormat. A null result leaves the list empty.
                DataFormats.Format symbolFormat = DataFormats.GetFormat(cSymbolConfigurationFormat);
                IDataObject dataObject = System.Windows.Forms.Clipboard.GetDataObject();
                // special clipboard for panel designer's internal goal.
                Vector.CANalyzer.Panels.Common.SymbolConfiguration extractedSymbolConfig = 
                            (Vector.CANalyzer.Panels.Common.SymbolConfiguration)dataObject.GetData(symbolFormat.Name);
                if (extractedSymbolConfig != null)
                {
                    list.Add(extractedSymbolConfig);
                }
            }
            return list;
        }

        /// <summary>
        /// Copies the symbol to clipboard.
        /// </summary>
        /// <param name="symbolConfig">The symbol config.</param>
        public void CopySymbolToClipboard(SymbolConfiguration symbolConfig)
        {
            // Puts a single configuration on the clipboard under the private format and replaces
            // what was there. Null is ignored.
            if (symbolConfig != null)
            {
                DataFormats.Format format = DataFormats.GetFormat(cSymbolConfigurationFormat);
                IDataObject dataObject = new DataObject(format.Name, symbolConfig);
                System.Windows.Forms.Clipboard.SetDataObject(dataObject);
            }
        }

        /// <summary>
        /// Service Primitive(s)
        /// Fills FunctionBusMethodConfiguration with all inputs and outputs
        /// </summary>
        /// <param name="data"></param>
        /// <returns>true if operation was possible, false otherwise</returns>
        public bool FillFunctionBusMethodParameterList(FunctionBusMethodConfiguration data)
        {
            // The port is looked up as "namespace::portPath". A missing port or communication
            // object gives false without touching the parameter lists.
            string objectName = data.NamespaceName + "::" + data.PortPath;
            IPort port = DataModelComponent.LibraryManager.Library.Ports.FindElement(objectName);
            ICommunicationObject co = null;
            if (port != null)
            {
                co = port.CommunicationObject;
            }
            return (co != null && FillFunctionBusMethodParameterList(data, co));
        }

        /// <summary>
        /// Fills the parameter list.
        /// </summary>
        /// <param name="data">The config.</param>
        /// <returns></returns>
        private bool FillFunctionBusMethodParameterList(FunctionBusMethodConfiguration data, ICommunicationObject co)
        {
            // Only function communication objects whose IFunction cast and prototype are present
            // can be expanded.
            if (co == null || co.ObjectType != COType.COTYPE_FUNCTION)
            {
                return false;
            }
            IFunction fkt = co as IFunction;
            if (fkt == null)
            {
                return false;
            }
            IFunctionPrototype prototype = fkt.Prototype;
            if (prototype == null)
            {
                return false;
            }

            bool isUnsigned = false;
            // in-Parameters
            SymbolDataTypes symbolDataType = SymbolDataTypes.None;

            // build signal datatype from dataType
            foreach (IParameter parameter in prototype.Parameters)
            {
                // The data type is computed again for each parameter. A parameter without a data
                // type keeps the type computed for the parameter before it; for the first
                // parameter that is None.
                if (parameter.DataType != null)
                {
                    isUnsigned = false;
                    symbolDataType = GetFunctionBusPortSymbolDataType(parameter.DataType, ref isUnsigned);
                }

                // An unresolved parameter type ends the method with false. Parameters already
                // added stay in the lists.
                if (symbolDataType == SymbolDataTypes.None)
                {
                    return false;
                }

                FunctionBusPortConfiguration fbPortConfig = new FunctionBusPortConfiguration(data.SymbolName, data.NamespaceName, parameter.Name, FBSymbolVeType.FuncParameter, symbolDataType);
                // PD_IN goes to the input list, PD_OUT to the output list, and every other
                // direction to the in/out list.
                if (parameter.Direction == ParameterDirection.PD_IN)
                {
                    data.InputParameterList.Add(fbPortConfig);
                }
                else if (parameter.Direction == ParameterDirection.PD_OUT)
                {
                    data.OutputParameterList.Add(fbPortConfig);
                }
                else
                {
                    data.InOutParameterList.Add(fbPortConfig);
                }
            }
            // Return parameter
            isUnsigned = false;
            // The return value is optional: an unresolved result type leaves ReturnParameter
            // unset, and the method still returns true.
            symbolDataType = GetFunctionBusPortSymbolDataType(prototype.Result, ref isUnsigned);

            if (symbolDataType != SymbolDataTypes.None)
            {
                data.ReturnParameter = new FunctionBusPortConfiguration(data.SymbolName, data.NamespaceName,
                                                                        "ReturnValue", FBSymbolVeType.FuncResult, symbolDataType);
            }
            return true;
        }

        /// <summary>
        /// Builds FunctionBus Method Config.
        /// </summary>
        /// <param name="dataExchange"></param>
        /// <returns></returns>
        private SymbolConfiguration GetFunctionBusMethodConfiguration(SymSelDataExchange dataExchange)
        {
            SymbolConfiguration config = null;
            string databaseName = dataExchange.DatabaseName;
            string symbolName = dataExchange.SymbolName;
            // The method configuration gets the fixed data type FunctionBus_Method. If its
            // parameters cannot be filled, the whole configuration is dropped and null is
            // returned.
            config = new FunctionBusMethodConfiguration(symbolName, databaseName, dataExchange.FBVEType, SymbolDataTypes.FunctionBus_Method);

            if (!FillFunctionBusMethodParameterList(config as FunctionBusMethodConfiguration))
            {
                config = null;
            }
            return config;
        }
        /// <summary>
        /// Handles special objects in several FunctionBus nodes.
        /// </summary>
        /// <param name="dataExchange"></param>
        /// <returns></returns>
        private SymbolConfiguration GetSpecialFunctionBusPortConfiguration(SymSelDataExchange dataExchange)
        {
            SymbolConfiguration config = null;
            SymbolDataTypes symbolDataType = SymbolDataTypes.None;
            string databaseName = dataExchange.DatabaseName;
            string symbolName = dataExchange.SymbolName;
            // For function bus symbols, the exchange's MessageName field carries the member name.
            string memberName = dataExchange.MessageName;
            string objectName = databaseName + "::" + symbolName;
            // Try to get communication object
            IPort port = DataModelComponent.LibraryManager.Library.Ports.FindElement(objectName);
            // A port is tried first, then a functional endpoint with the same "database::symbol"
            // name.
            ICommunicationObject co = null;
            if (port != null)
            {
                co = port.CommunicationObject;
            }
            else
            {
                IFunctionalEndPoint fep = DataModelComponent.LibraryManager.Library.FunctionalEndPoints.FindElement(objectName);
                if (fep != null)
                {
                    co = fep.CommunicationObject;
                }
            }
            if (co != null)
            {
                bool isUnsigned = false;
                symbolDataType = GetFunctionBusPortSymbolDataType(dataExchange.FBVEType, databaseName, symbolName, memberName, ref isUnsigned);
                // A configuration is built only when the object exists and the member's data type
                // resolves; otherwise the result is null.
                if (symbolDataType != SymbolDataTypes.None)
                {
                    config = new FunctionBusPortConfiguration(symbolName, databaseName, memberName, dataExchange.FBVEType, symbolDataType);
                }
            }
            return config;
        }

        /// <summary>
        /// Builds symbol configuration, sets symbolconfig struct name etc. 
        /// </summary>
        /// <param name="dataExchange"></param>
        /// <returns></returns>
        private SymbolConfiguration GetSymbolConfigForSymbol(SymSelDataExchange dataExchange)
        {
            SymbolConfiguration config = null;

            SymbolDataTypes symbolDataType = SymbolDataTypes.None;
            // Dispatches on the symbol kind, and each case resolves the data type from the loaded
            // sources. Kinds without a case give null.
            switch (dataExchange.SymbolType)
            {
                case SymbolTypes.EnvironmentVariable:
                    // Environment variables default to Float when the variable is not found.
                    symbolDataType = GetEnvVarSymbolDataType(dataExchange.DatabaseName, dataExchange.SymbolName);
                    config = new EnvironmentVariableConfiguration(dataExchange.SymbolName, dataExchange.DatabaseName, symbolDataType);
                    break;
                case SymbolTypes.Label:
                    // Labels keep the data type the exchange carries.
                    config = new LabelConfiguration(dataExchange.SymbolName, dataExchange.SymbolDataType);
                    break;
                case SymbolTypes.Signal:
                    {
                        string networkName = "";
                        string channelString = "";
                        // Network and channel are matched against the database's networks before
                        // the configuration is built.
                        GetNetworkAndChannelName(dataExchange.NetworkName, dataExchange.DatabaseName, "", out networkName, out channelString);
                        symbolDataType = GetSignalSymbolDataType(dataExchange.DatabaseName, dataExchange.NetworkName, "", dataExchange.NodeName, dataExchange.MessageName, dataExchange.SymbolName);
                        config = new SignalConfiguration(dataExchange.SymbolName,
                                                         dataExchange.MessageName,
                                                         dataExchange.NodeName,
                                                         dataExchange.DatabaseName,
                                                         networkName, channelString,
                                                         symbolDataType);
                    }
                    break;

                case SymbolTypes.SysVar:
                    {
                        string structName;
                        // The struct name is non-empty only for struct system variables.
                        symbolDataType = GetSysVarSymbolDataType(dataExchange.DatabaseName, dataExchange.SymbolName,
                                                                        dataExchange.Index, out structName);
                        config = new SystemVariableConfiguration(dataExchange.SymbolName, dataExchange.DatabaseName, symbolDataType, dataExchange.Index);
                        config.StructName = structName;
                    }
                    break;
                case SymbolTypes.SysVarMember:
                    symbolDataType = GetSysVarMemberSymbolDataType(dataExchange.DatabaseName, dataExchange.MessageName,
                                                                    dataExchange.SymbolName, dataExchange.Index);
                    config = new SystemVariableMemberConfiguration(dataExchange.SymbolName, dataExchange.MessageName, dataExchange.DatabaseName, symbolDataType, dataExchange.Index);
                    break;
                case SymbolTypes.FunctionBus_Port:
                    config = GetSpecialFunctionBusPortConfiguration(dataExchange);
                    break;
                case SymbolTypes.FunctionBus_Method:
                    config = GetFunctionBusMethodConfiguration(dataExchange);
                    break;
                // Messages carry a FlexRay flag, which ExtractSignalConfigurations uses to read
                // mapped PDUs instead of a single frame.
                case SymbolTypes.Message:
                    string networkNameString = "";
                    string channelNameString = "";
                    GetNetworkAndChannelName(dataExchange.NetworkName, dataExchange.DatabaseName, "", out networkNameString, out channelNameString);
                    config = new MessageConfiguration(dataExchange.MessageName, dataExchange.NodeName, dataExchange.DatabaseName,
                                                      networkNameString, channelNameString, dataExchange.BusType == BusType.FlexRay);
                    break;
                case SymbolTypes.DiagnosticParameter:
                    {
                        string ecuQualifier = dataExchange.DatabaseName; // ECU name
                        string variantQualifier = dataExchange.NetworkName; // variant name
                        string serviceQualifier = dataExchange.NodeName; // service name
                        string primitiveQualifier = dataExchange.MessageName; // primtive
                        string parameterPath = dataExchange.SymbolName; // name (path) of the parameter

                        // Resolving the type can add a derived variant entry to
                        // m_DiagnosticsDefinition through GetDiagSymbolAccess.
                        symbolDataType = GetDiagnosticParameterDataType(ecuQualifier, variantQualifier, serviceQualifier,
                                                                        primitiveQualifier, parameterPath);
                        config = new DiagnosticParameterConfiguration(parameterPath,
                                                                        ecuQualifier, variantQualifier, serviceQualifier, primitiveQualifier,
                                                                        dataExchange.Description, symbolDataType);
                    }
                    break;
                case SymbolTypes.ServiceSignal:
                {
                    String databaseName = dataExchange.DatabaseName;
                    String networkName = dataExchange.NetworkName;
                    // Only the part before the first "::" names the network, as in
                    // GetSymbolConfiguration.
                    networkName = networkName.Split(new string[] { "::" }, StringSplitOptions.None)[0];
                    String messageName = dataExchange.MessageName;
                    String methodName = dataExchange.SymbolName;
                    int methodType = dataExchange.MethodType;

                    String usedNetworkName = "";
                    String usedChannelName = "";
                    // The resolved network and channel feed both the type lookup and the
                    // configuration.
                    GetNetworkAndChannelName(networkName, databaseName, "", out usedNetworkName, out usedChannelName);

                    bool isNullDataType;
                    symbolDataType = GetServiceSignalSymbolDataType(databaseName, usedNetworkName, usedChannelName,
                            dataExchange.NodeName, messageName, methodName, out isNullDataType);
                    config = new ServiceSignalConfiguration(methodName, messageName, dataExchange.MajorVersion, dataExchange.InstanceID,
                            dataExchange.NodeName, databaseName, usedNetworkName, usedChannelName,
                            symbolDataType, methodType);
                }
                    break;
            }
            return config;
        }

        /// <summary>
        /// Maps value type to visualization appliance.
        /// </summary>
        /// <param name="databaseName"></param>
        /// <param name="envVarSymbolName"></param>
        /// <returns></returns>
        public SymbolDataTypes GetEnvVarSymbolDataType(string databaseName, string envVarSymbolName)
        {
            // Float is the default for a missing variable and for data types not listed.
            SymbolDataTypes symbolDataType = SymbolDataTypes.Float;
            IEnvVar envVar = GetEnvVar(databaseName, envVarSymbolName);

            if (envVar != null)
            {
                switch (envVar.DataType)
                {
                    case EnvVarDataType.DT_Integer:
                        {
                            symbolDataType = SymbolDataTypes.Integer;
                        }
                        break;
                    case EnvVarDataType.DT_Float:
                        {
                            symbolDataType = SymbolDataTypes.Float;
                        }
                        break;
                    case EnvVarDataType.DT_String:
                        {
                            symbolDataType = SymbolDataTypes.String;
                        }
                        break;
                    case EnvVarDataType.DT_ByteArray:
                        {
                            symbolDataType = SymbolDataTypes.Data;
                        }
                        break;
                }
            }
            return symbolDataType;
        }

        /// <summary>
        /// Maps value type to visualization appliance.
        /// </summary>
        private SymbolDataTypes MapSysVarTypeToSymbolDataType(SVDataType sysVarType, int index)
        {
            // Array types depend on the index: a negative index means the whole array. An int
            // array with index -1 gives IntegerArray, and with index 3 gives Integer. Structs map
            // to Data, and unlisted types give Float.
            SymbolDataTypes symbolDataType = SymbolDataTypes.Float;
            switch (sysVarType)
            {
                case SVDataType.SVDataInt:
                case SVDataType.SVDataInt64:
                    symbolDataType = SymbolDataTypes.Integer;
                    break;
                case SVDataType.SVDataDouble:
                    symbolDataType = SymbolDataTypes.Float;
                    break;
                case SVDataType.SVDataString:
                    symbolDataType = SymbolDataTypes.String;
                    break;
                case SVDataType.SVDataByteArray:
                    symbolDataType = SymbolDataTypes.Data;
                    break;
                case SVDataType.SVDataIntArray:
                    {
                        if (index < 0)
                        {
                            symbolDataType = SymbolDataTypes.IntegerArray;
                        }
                        else
                        {
                            symbolDataType = SymbolDataTypes.Integer;
                        }
                    }
                    break;
                case SVDataType.SVDataDoubleArray:
                    {
                        if (index < 0)
                        {
                            symbolDataType = SymbolDataTypes.FloatArray;
                        }
                        else
                        {
                            symbolDataType = SymbolDataTypes.Float;
                        }
                    }
                    break;
                case SVDataType.SVDataStruct:
                    symbolDataType = SymbolDataTypes.Data;
                    break;
            }
            return symbolDataType;
        }

        /// <summary>
        /// Maps value type to visualization appliance.
        /// </summary>
        /// <param name="sysVarNamespace"></param>
        /// <param name="symbolName"></param>
        /// <param name="index"></param>
        /// <param name="structName"></param>
        /// <returns></returns>
        public SymbolDataTypes GetSysVarSymbolDataType(string sysVarNamespace, string symbolName, int index, out string structName)
        {
            // None means the variable was not found or failed the array index check inside
            // GetSysVar.
            ISystemVariable sysVar = GetSysVar(sysVarNamespace, symbolName, index);
            structName = "";
            if (sysVar != null)
            {
                SymbolDataTypes symbolDataType = MapSysVarTypeToSymbolDataType(sysVar.DataType, index);
                if (sysVar.DataType == SVDataType.SVDataStruct)
                {
                    IStructElement struc = sysVar as IStructElement;
                    if (struc != null)
                    {
                        structName = struc.StructDefinition;
                    }
                }
                return symbolDataType;
            }
            return SymbolDataTypes.None;
        }

        public SymbolDataTypes GetSysVarMemberSymbolDataType(string sysVarNamespace, string variable, string memberPath, int index)
        {
            // The member is found through its variable. None means either the variable or the
            // member is missing.
            IElement member = GetSysVarMember(sysVarNamespace, variable, memberPath, index);
            if (member != null)
            {
                return MapSysVarTypeToSymbolDataType(member.DataType, index);
            }
            return SymbolDataTypes.None;
        }

        /// <summary>
        /// Extracts the semantic data type of a function bus port member.
        /// </summary>
        /// <param name="fbSymbolVeType">The function bus value entity type.</param>
        /// <param name="namespaceName">The namespace of the port.</param>
        /// <param name="portPath">The port path.</param>
        /// <param name="memberName">Signal or member name.</param>
        /// <returns></returns>
        private ISemanticDataType GetFunctionBusPortSemanticDataType(FBSymbolVeType fbSymbolVeType, string namespaceName,
                                                                     string portPath, string memberName)
        {
            // Looks up the port, or failing that the functional endpoint, named
            // "namespace::portPath". It then picks which data type to descend according to the
            // value entity type and lets GetMemberSemanticDataType walk the member path. A missing
            // object or an unlisted entity type gives null.
            ISemanticDataType retValue = null;
            string objectName = namespaceName + "::" + portPath;
            IPort port = DataModelComponent.LibraryManager.Library.Ports.FindElement(objectName);
            ICommunicationObject co = null;
            if (port != null)
            {
                co = port.CommunicationObject;
            }
            else
            {
                IFunctionalEndPoint fep = DataModelComponent.LibraryManager.Library.FunctionalEndPoints.FindElement(objectName);
                if (fep != null)
                {
                    co = fep.CommunicationObject;
                }
            }
            if (co != null)
            {
                // The member path is split on '.', '[' and ']'. For example, "pos.x[2]" gives
                // "pos", "x", "2" and a trailing empty string.
                string[] members = memberName.Split(new char[] { '.', '[', ']' });

                switch (fbSymbolVeType)
                {
                    case FBSymbolVeType.Signal:
                    case FBSymbolVeType.ClientError:
                        {
                            ISignal signal = (co as ISignal);
                            if (signal != null)
                                retValue = GetMemberSemanticDataType(signal.DataType, members);
                        }
                        break;
                    case FBSymbolVeType.Property:
                    case FBSymbolVeType.PropertyReadError:
                        {
                            ICOField field = (co as ICOField);
                            if (field != null)
                                retValue = GetMemberSemanticDataType(field.Property.DataType, members);
                        }
                        break;
                    case FBSymbolVeType.FuncResult:
                        {
                            // For results, a first segment of "ReturnValue" selects the prototype
                            // result; any other first segment names a parameter.
                            IFunctionPrototype prototype = ((IFunction)co).Prototype;
                            if ((prototype != null) && (members.Length > 0))
                            {
                                // Check for result.
                                if (members[0] == "ReturnValue")
                                    retValue = GetMemberSemanticDataType(prototype.Result, members);
                                // Check for parameter.
                                else
                                {
                                    IParameter parameter = prototype.Parameters.FindFirstElement(members[0]) as IParameter;
                                    if (parameter != null)
                                        retValue = GetMemberSemanticDataType(parameter.DataType, members);
                                }
                            }
                        }
                        break;
                    case FBSymbolVeType.FuncParameter:
                        {
                            IFunctionPrototype prototype = ((IFunction)co).Prototype;
                            if (prototype != null && members.Length > 0)
                            {
                                // Check for parameter.
                                IParameter parameter = prototype.Parameters.FindFirstElement(members[0]) as IParameter;
                                if (parameter != null)
                                    retValue = GetMemberSemanticDataType(parameter.DataType, members);
                            }
                        }
                        break;
                    case FBSymbolVeType.CallerParameter:
                        {
                            IFunctionPrototype prototype = ((IFunction)co).Prototype;
                            if (prototype != null)
                            {
                                // Check for result.
                                if (memberName == "ReturnValue")
                                    retValue = GetMemberSemanticDataType(prototype.Result, members);
                                else if (members.Length > 0)
                                {
                                    // Check for parameter.
                                    IParameter parameter = prototype.Parameters.FindFirstElement(members[0]) as IParameter;
                                    if (parameter != null)
                                        retValue = GetMemberSemanticDataType(parameter.DataType, members);
                                }
                            }
                        }
                        break;
                    case FBSymbolVeType.Signalpart:
                    case FBSymbolVeType.PDU:
                        {
                            // Signal parts and PDUs are handled only when the communication object
                            // is a PDU.
                            if (co is IPDU)
                            {
                                IPDU pdu = co as IPDU;
                                if (pdu != null)
                                    retValue = GetMemberSemanticDataType(pdu.DataType, members);
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            return retValue;
        }

        /// <summary>
        /// Extracts from data type (which may be of any type) the signal type.
        /// </summary>
        /// <param name="fbSymbolVeType">The function bus value entity type.</param>
        /// <param name="namespaceName">The namespace of the port.</param>
        /// <param name="portPath">The port as a data source.</param>
        /// <param name="memberName">The member in the port payload.</param>
        /// <param name="isUnsigned">Set if the data type is unsigned.</param>
        /// <returns></returns>
        public SymbolDataTypes GetFunctionBusPortSymbolDataType(FBSymbolVeType fbSymbolVeType, string namespaceName,
                                                                string portPath, string memberName, ref bool isUnsigned)
        {
            SymbolDataTypes retValue = SymbolDataTypes.None;
            // Access and readiness entity types, and the members ReturnDelay and
            // ServerSimulatorMode, are treated as integer triggers without any database lookup.
            if (fbSymbolVeType == FBSymbolVeType.AccessStarted 
                || fbSymbolVeType == FBSymbolVeType.AccessStopped 
                || fbSymbolVeType == FBSymbolVeType.AccessStartValueChanged
                || fbSymbolVeType == FBSymbolVeType.Ready
                || memberName == "ReturnDelay"
                || memberName == "ServerSimulatorMode")
            {
                // trigger symbol type
                retValue = SymbolDataTypes.Integer;
            }
            else
            {
                ISemanticDataType semanticDataType = GetFunctionBusPortSemanticDataType(fbSymbolVeType, namespaceName, 
                                                                                        portPath, memberName);
                if (semanticDataType != null)
                {
                    // The ISemanticDataType overload maps the type it finds and can set
                    // isUnsigned.
                    retValue = GetFunctionBusPortSymbolDataType(semanticDataType, ref isUnsigned);
                }
            }
            return retValue;
        }

        /// <summary>
        /// Extracts the data type of a database signal.
        /// </summary>
        /// <param name="databaseName"></param>
        /// <param name="networkName"></param>
        /// <param name="channelName"></param>
        /// <param name="nodeName"></param>
        /// <param name="messageName"></param>
        /// <param name="symbolName"></param>
        /// <returns></returns>
        public SymbolDataTypes GetSignalSymbolDataType(string databaseName, string networkName, string channelName,
                                                       string nodeName, string messageName, string symbolName)
        {
            // Float is the default when the frame, the signal or its value type is not found.
            SymbolDataTypes symbolDataType = SymbolDataTypes.Float;
            IMappedSignal mappedSignal = null;

            IFrameOrPDU framePdu = GetFrame(databaseName, networkName, channelName, nodeName, messageName);
            if (framePdu != null)
            {
                // The frame is matched by name and, if a node is given, by node. The signal is
                // then found by name among the frame's mapped signals.
                mappedSignal = framePdu.MappedSignals.GetMappedSignalBySignalName(symbolName);
            }
            if (mappedSignal != null)
            {
                switch (mappedSignal.Signal.ValueType)
                {
                    case RuntimeValueType.RT_Float:
                    case RuntimeValueType.RT_Double:
                        {
                            symbolDataType = SymbolDataTypes.Float;
                        }
                        break;
                    case RuntimeValueType.RT_Integer:
                        {
                            // More than 32 bits cannot be handled as a plain integer.
                            if (mappedSignal.Signal.Bitcount > 32)
                            {
                                symbolDataType = SymbolDataTypes.LargeUnsignedInteger;
                            }
                            else
                            {
                                symbolDataType = SymbolDataTypes.Integer;
                            }
                        }
                        break;
                    case RuntimeValueType.RT_String:
                        {
                            symbolDataType = SymbolDataTypes.String;
                        }
                        break;
                    case RuntimeValueType.RT_Data:
                        {
                            symbolDataType = SymbolDataTypes.Data;
                        }
                        break;
                }
            }
            return symbolDataType;
        }

        private SymbolDataTypes GetDiagnosticParameterDataType(string ecu, string variant, string service, string primitive,
                                                               string parameterPath)
        {
            // Float is the default when there is no access, and for parameter types without a
            // case, such as the array types. VPT_EMPTY gives None.
            SymbolDataTypes symbolDataType = SymbolDataTypes.Float;
            SymbolAccess.VParameterType parameterType = SymbolAccess.VParameterType.VPT_FLOAT;

            // This call can derive and cache a variant access for the ECU.
            SymbolAccess diagAccess = GetDiagSymbolAccess(ecu, variant);
            if (diagAccess != null)
            {
                parameterType = diagAccess.GetParameterPhysType(service, primitive, parameterPath);

                switch (parameterType)
                {
                    case SymbolAccess.VParameterType.VPT_INTEGER:
                        symbolDataType = SymbolDataTypes.Integer;
                        break;
                    case SymbolAccess.VParameterType.VPT_LARGE_UI_INTEGER:
                        symbolDataType = SymbolDataTypes.LargeUnsignedInteger;
                        break;
                    case SymbolAccess.VParameterType.VPT_FLOAT:
                        symbolDataType = SymbolDataTypes.Float;
                        break;
                    case SymbolAccess.VParameterType.VPT_STRING:
                        symbolDataType = SymbolDataTypes.String;
                        break;
                    case SymbolAccess.VParameterType.VPT_BYTEARRAY:
                        symbolDataType = SymbolDataTypes.Data;
                        break;
                    case SymbolAccess.VParameterType.VPT_EMPTY:
                        symbolDataType = SymbolDataTypes.None;
                        break;
                }
            }
            return symbolDataType;
        }
        #region Service Signals

        /// <summary>
        /// Extracts the service signal DataTypeDeclaration from a serviceSignalConfiguration.
        /// </summary>
        /// <param name="serviceSignalConfig"></param>
        /// <returns></returns>
        private IDataTypeDeclaration GetServiceSignalDataTypeDeclaration(ServiceSignalConfiguration serviceSignalConfig)
        {
            // Forwards the stored location fields of the configuration to the string-based
            // overload.
            return GetServiceSignalDataTypeDeclaration(serviceSignalConfig.DatabaseName,
                    serviceSignalConfig.NetworkName, serviceSignalConfig.ChannelName, serviceSignalConfig.ServiceInterfaceAndPackage,
                    serviceSignalConfig.MethodName, serviceSignalConfig.ParameterAndPath);
        }

        /// <summary>
        /// We don't support multiple linear encodings here. In this case we assume factor 1.
        /// </summary>
        /// <param name="dtDecl"></param>
        /// <returns></returns>
        private double GetServiceSignalHeuristicalFactor(IDataTypeDeclaration dtDecl)
        {
            // Only the first linear encoding counts. Without any encoding the factor is taken as
            // 1.
            if (dtDecl == null ||
                dtDecl.SignalEncodingAccess == null ||
                dtDecl.SignalEncodingAccess.LinearEncodingAccess == null ||
                dtDecl.SignalEncodingAccess.LinearEncodingAccess.LinearEncodings.Count == 0)
                return 1;
            return dtDecl.SignalEncodingAccess.LinearEncodingAccess.LinearEncodings[0].Factor;
        }

        /// <summary>
        /// We don't support multiple linear encodings here. In this case we assume offset 0.
        /// </summary>
        /// <param name="dtDecl"></param>
        /// <returns></returns>
        private double GetServiceSignalHeuristicalOffset(IDataTypeDeclaration dtDecl)
        {
            // Without a linear encoding the offset is taken as 0. With several encodings only the
            // first one counts.
            if (dtDecl == null ||
                dtDecl.SignalEncodingAccess == null ||
                dtDecl.SignalEncodingAccess.LinearEncodingAccess == null ||
                dtDecl.SignalEncodingAccess.LinearEncodingAccess.LinearEncodings.Count == 0)
                return 0;
            return dtDecl.SignalEncodingAccess.LinearEncodingAccess.LinearEncodings[0].Offset;
        }


        /// <summary>
        /// Extracts the service signal DataTypeDeclaration.
        /// </summary>
        /// <param name="databaseName"></param>
        /// <param name="networkName"></param>
        /// <param name="channelName"></param>
        /// <param name="serviceInterfaceAndPackage"></param>
        /// <param name="methodName"></param>
        /// <param name="parameterAndPath"></param>
        /// <returns></returns>
        private IDataTypeDeclaration GetServiceSignalDataTypeDeclaration(String databaseName, String networkName, String channelName,
                String serviceInterfaceAndPackage, String methodName, String parameterAndPath)
        {
            // The last "::" separates the package from the interface. For example,
            // "Pkg::Sub::Iface" gives interface "Iface" and package "Pkg::Sub". Without a
            // separator the package is empty.
            String serviceInterface;
            String packageName = "";

            int lastIndexOfSeparator = serviceInterfaceAndPackage.LastIndexOf("::");
            if(lastIndexOfSeparator == -1) {
                /* no separator found */
                serviceInterface = serviceInterfaceAndPackage;
            } else {
                serviceInterface = serviceInterfaceAndPackage.Substring(lastIndexOfSeparator + 2);
                packageName = serviceInterfaceAndPackage.Substring(0, lastIndexOfSeparator);
            }
            IEthernetServiceInterface si = GetServiceInterface(databaseName, networkName, channelName, serviceInterface, packageName);
            if (si != null)
            {
                IDataTypeDeclaration dataTypeDeclaration = GetDataTypeDeclaration(si, methodName, parameterAndPath);
                return dataTypeDeclaration;
            }
            return null;
        }

        /// <summary>
        /// Reports whether the interface has a field named methodName. Interface and package are
        /// split as in GetServiceSignalDataTypeDeclaration.
        /// </summary>
        private bool IsServiceField(String databaseName, String networkName, String channelName, String serviceInterfaceAndPackage, String methodName)
        {
            IEthernetField field = null;
            String serviceInterface;
            String packageName = "";

            int lastIndexOfSeparator = serviceInterfaceAndPackage.LastIndexOf("::");
            if (lastIndexOfSeparator == -1)
            {
                /* no separator found */
                serviceInterface = serviceInterfaceAndPackage;
            }
            else
            {
                serviceInterface = serviceInterfaceAndPackage.Substring(lastIndexOfSeparator + 2);
                packageName = serviceInterfaceAndPackage.Substring(0, lastIndexOfSeparator);
            }
            IEthernetServiceInterface si = GetServiceInterface(databaseName, networkName, channelName, serviceInterface, packageName);
            if (si != null)
            {
                field = si.Fields.GetFieldByName(methodName);
            }
            return (field != null);
        }

        /// <summary>
        /// Extracts the symbol data type of a service signal.
        /// </summary>
        /// <param name="databaseName"></param>
        /// <param name="networkName"></param>
        /// <param name="channelName"></param>
        /// <param name="serviceInterfaceAndPackage"></param>
        /// <param name="methodName"></param>
        /// <param name="parameterAndPath"></param>
        /// <param name="isNullDataType"></param>
        private SymbolDataTypes GetServiceSignalSymbolDataType(String databaseName, String networkName, String channelName,
                                                               String serviceInterfaceAndPackage, String methodName,
                                                               String parameterAndPath, out bool isNullDataType)
        {
            String serviceInterface;
            String packageName = "";

            int lastIndexOfSeparator = serviceInterfaceAndPackage.LastIndexOf("::");
            if (lastIndexOfSeparator == -1)
            {
                /* no separator found */
                serviceInterface = serviceInterfaceAndPackage;
            }
            else
            {
                serviceInterface = serviceInterfaceAndPackage.Substring(lastIndexOfSeparator + 2);
                packageName = serviceInterfaceAndPackage.Substring(0, lastIndexOfSeparator);
            }
            IEthernetServiceInterface si = GetServiceInterface(databaseName, networkName, channelName, serviceInterface, packageName);
            if (si != null)
            {
                // The resolved type is mapped by its base type: bool and integers up to 32 bits
                // give Integer, 64-bit integers give LargeUnsignedInteger, float and double give
                // Float, and wide strings give String. Enums give Integer. A return from the
                // switch keeps isNullDataType as GetServiceSignalDataType set it; paths that reach
                // the end set it to false.
                IDataType dataType = GetServiceSignalDataType(si, methodName, parameterAndPath, out isNullDataType);
                ICommonDataType commonDataType = (dataType as ICommonDataType);
                if (commonDataType != null)
                {
                    switch (commonDataType.BaseDataType)
                    {
                        // Values up to 32 bits map to Integer. 64-bit types map to
                        // LargeUnsignedInteger. Types not listed give None.
                        case CommonBaseDataType.CDBT_BOOL:
                        case CommonBaseDataType.CDBT_UINT8:
                        case CommonBaseDataType.CDBT_UINT16:
                        case CommonBaseDataType.CDBT_UINT32:
                        case CommonBaseDataType.CDBT_SINT8:
                        case CommonBaseDataType.CDBT_SINT16:
                        case CommonBaseDataType.CDBT_SINT32:
                            {
                                return SymbolDataTypes.Integer;
                            }
                        case CommonBaseDataType.CDBT_UINT64:
                        case CommonBaseDataType.CDBT_SINT64:
                            {
                                return SymbolDataTypes.LargeUnsignedInteger;
                            }
                        case CommonBaseDataType.CDBT_FLOAT:
                        case CommonBaseDataType.CDBT_DOUBLE:
                            {
                                return SymbolDataTypes.Float;
                            }
                        case CommonBaseDataType.CDBT_WSTRING:
                            {
                                return SymbolDataTypes.String;
                            }
                        default:
                            {
                                return SymbolDataTypes.None;
                            }
                    }
                }
                else
                {
                    IEnumDataType enumDataType = dataType as IEnumDataType;
                    if (enumDataType != null)
                    {
                        return SymbolDataTypes.Integer;
                    }
                }
            }
            isNullDataType = false;
            return SymbolDataTypes.None;
        }

        private bool IsServiceSignalEnum(ServiceSignalConfiguration ipServiceParamConfig)
        {
            // True when the declaration's type, with aliases followed, is an enum. A missing
            // declaration gives false.
            IDataTypeDeclaration dtDecl = GetServiceSignalDataTypeDeclaration(ipServiceParamConfig.DatabaseName,
                    ipServiceParamConfig.NetworkName, ipServiceParamConfig.ChannelName, ipServiceParamConfig.ServiceInterfaceAndPackage,
                    ipServiceParamConfig.MethodName, ipServiceParamConfig.ParameterAndPath);
            if (dtDecl != null)
            {
                IEnumDataType dataDecl = FollowAliases(dtDecl.DataType) as IEnumDataType;
                return dataDecl != null;
            }
            return false;
        }

        /// <summary>
        /// Halves even values until an odd one remains, then tests for 1. For 8 the steps are 4, 2,
        /// 1, giving true; for 6 the step is 3, giving false. 1 gives true. 0 and negative even
        /// values stop at once and give false.
        /// </summary>
        private bool IsPowerOfTwo(long value)
        {
            while (value % 2 == 0)
            {
                if (value <= 1)
                    break;
                value >>= 1;
            }
            return value == 1;
        }

        /// <summary>
        /// Decides bit-field meaning from the textual encodings of an integer type. Each encoding
        /// must be a single value (lower bound equal to upper bound) that is 0 or a power of two,
        /// or the answer is false. A second 0 entry gives true at once. Otherwise the answer is
        /// true only if some value is greater than 2: {0, 1, 2, 4} gives true, {0, 1, 2} false and
        /// {0, 3} false.
        /// </summary>
        private bool IsServiceSignalBitField(ServiceSignalConfiguration ipServiceParamConfig)
        {
            IDataTypeDeclaration dtDecl = GetServiceSignalDataTypeDeclaration(ipServiceParamConfig.DatabaseName,
                    ipServiceParamConfig.NetworkName, ipServiceParamConfig.ChannelName, ipServiceParamConfig.ServiceInterfaceAndPackage,
                    ipServiceParamConfig.MethodName, ipServiceParamConfig.ParameterAndPath);
            if (dtDecl != null)
            {
                ICommonDataType commonDataType = FollowAliases(dtDecl.DataType) as ICommonDataType;
                if (commonDataType != null && dtDecl.SignalEncodingAccess != null &&
                        dtDecl.SignalEncodingAccess.HasTextualEncodings == true)
                {
                    bool sawZero = false;
                    bool valuesExponentOfTwo = true;
                    foreach (ITextualEncoding textEncoding in dtDecl.SignalEncodingAccess.TextualEncodingAccess.TextualEncodings)
                    {
                        if (textEncoding.LowerBound != textEncoding.UpperBound  // no range
                            || (textEncoding.LowerBound != 0
                                && !IsPowerOfTwo(textEncoding.LowerBound)))  // no 2n value
                        {
                            return false;
                        }
                        if (textEncoding.LowerBound == 0)
                        {
                            if (sawZero)
                                return true;
                            sawZero = true;
                        }
                        if (textEncoding.LowerBound > 2)
                            valuesExponentOfTwo = false;
                    }
                    return !valuesExponentOfTwo;
                }
            }
            return false;

        }

        /// <summary>
        /// Binary means a bool type whose textual encodings map raw 0 to "FALSE" and raw 1 to
        /// "TRUE". Both lookups must return ER_OK.
        /// </summary>
        private bool IsServiceSignalBinary(ServiceSignalConfiguration ipServiceParamConfig)
        {
            IDataTypeDeclaration dtDecl = GetServiceSignalDataTypeDeclaration(ipServiceParamConfig.DatabaseName,
                    ipServiceParamConfig.NetworkName, ipServiceParamConfig.ChannelName, ipServiceParamConfig.ServiceInterfaceAndPackage,
                    ipServiceParamConfig.MethodName, ipServiceParamConfig.ParameterAndPath);
            if (dtDecl != null) {
                ICommonDataType commonDataType = FollowAliases(dtDecl.DataType) as ICommonDataType;

                if (commonDataType != null && commonDataType.BaseDataType == CommonBaseDataType.CDBT_BOOL &&
                        dtDecl.SignalEncodingAccess != null) {
                    dtDecl.SignalEncodingAccess.LinearEncodingAccess.GetLinearEncodingForRawValue(0);
                    String textFalse = "";
                    String textTrue = "";
                    if (dtDecl.SignalEncodingAccess.TextualEncodingAccess.GetTextualValue(0, ref textFalse) == EncodingResult.ER_OK &&
                            textFalse == "FALSE" && dtDecl.SignalEncodingAccess.TextualEncodingAccess.GetTextualValue(1, ref textTrue) == EncodingResult.ER_OK &&
                            textTrue == "TRUE") {
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Gets the network and channel name.
        /// </summary>
        /// <param name="inputNetwork">The network namespace.</param>
        /// <param name="inputDatabase">The database namespace.</param>
        /// <param name="inputChannel">The channel namespace.</param>
        /// <param name="outputNetwork">The network object.</param>
        /// <param name="outputChannel">The channel object.</param>
        private void GetNetworkAndChannelName(string inputNetwork, string inputDatabase, string inputChannel,
                                                            out string outputNetwork, out string outputChannel)
        {
            // Resolves in this order. An empty network takes the database's first network and its
            // recorded channel. A named network that exists in the database is kept, with its
            // recorded channel. Otherwise the first network whose channel equals inputChannel is
            // taken. If nothing applies, the inputs come back unchanged. Example: with networks
            // CAN1 and CAN2, "" gives CAN1, "CAN2" gives CAN2, and "X" with no matching channel
            // gives "X".
            outputNetwork = "";
            outputChannel = "";
            List<DatabaseInfo.Network> databaseNetworks = null;
            if (m_DatabaseNetworks.TryGetValue(inputDatabase, out databaseNetworks))
            {
                if (databaseNetworks != null)
                {
                    if (inputNetwork == "")
                    {
                        if (databaseNetworks.Count > 0)
                        {
                            outputNetwork = databaseNetworks[0].Name;
                            // TryGetValue sets the channel to null when the network has no
                            // recorded channel, which is the case for networks added while
                            // ShowNetworks was false.
                            m_NetworkChannels.TryGetValue(outputNetwork, out outputChannel);
                            return;
                        }
                    }
                    else
                    {
                        // first try to find an appropriate network
                        bool setNetwork = false;
                        foreach (DatabaseInfo.Network network in databaseNetworks)
                        {
                            if (network.Name == inputNetwork)
                            {
                                outputNetwork = inputNetwork;
                                m_NetworkChannels.TryGetValue(outputNetwork, out outputChannel);
                                setNetwork = true;
                                return;
                            }
                        }
                        if (!setNetwork)
                        {
                            // none of the networks has the correct name, try to find appropriate channel
                            foreach (DatabaseInfo.Network network in databaseNetworks)
                            {
                                // Several callers pass "" as the channel; in that case this
                                // matches a network whose recorded channel is empty.
                                if (network.Channel == inputChannel)
                                {
                                    outputChannel = inputChannel;
                                    outputNetwork = network.Name;
                                    return;
                                }
                            }
                        }
                    }
                }
            }

            // can't find and appropriate entry, take the given arguments
            outputNetwork = inputNetwork;
            outputChannel = inputChannel;
        }

        /// <summary>
        /// Builds one signal configuration for each mapped signal of the frame or PDU, named under
        /// framePduName and taking node, database, network and channel from the message
        /// configuration. The data type is chosen as in GetSignalSymbolDataType, but the variable
        /// is not reset for each signal. A signal with an unlisted value type therefore takes the
        /// type of the signal before it, starting from None.
        /// </summary>
        private List<SymbolConfiguration> ExtractSignalConfigsForOneFramePDU(
                      IFrameOrPDU frame, MessageConfiguration msgConfig, String framePduName)
        {
            SymbolConfiguration signalConfig = null;
            List<SymbolConfiguration> signalConfigList = new List<SymbolConfiguration>();

            if (frame != null && frame.MappedSignals != null)
            {
                SymbolDataTypes symbolDataType = SymbolDataTypes.None;
                foreach (IMappedSignal ms in frame.MappedSignals)
                {
                    switch (ms.Signal.ValueType)
                    {
                        case RuntimeValueType.RT_Float:
                        case RuntimeValueType.RT_Double:
                            {
                                symbolDataType = SymbolDataTypes.Float;
                            }
                            break;
                        case RuntimeValueType.RT_Integer:
                            {
                                if (ms.Signal.Bitcount > 32)
                                {
                                    symbolDataType = SymbolDataTypes.LargeUnsignedInteger;
                                }
                                else
                                {
                                    symbolDataType = SymbolDataTypes.Integer;
                                }
                            }
                            break;
                        case RuntimeValueType.RT_String:
                            {
                                symbolDataType = SymbolDataTypes.String;
                            }
                            break;
                        case RuntimeValueType.RT_Data:
                            {
                                symbolDataType = SymbolDataTypes.Data;
                            }
                            break;
                    }
                    signalConfig = new SignalConfiguration(ms.Signal.Name, framePduName, msgConfig.NodeName, 
                                                             msgConfig.DatabaseName, msgConfig.NetworkName, 
                                                             msgConfig.ChannelName, symbolDataType);
                    signalConfigList.Add(signalConfig);
                }
            }
            return signalConfigList;
        }

        public List<SymbolConfiguration> ExtractSignalConfigurations(MessageConfiguration msgConfig)
        {
            List<SymbolConfiguration> configList = new List<SymbolConfiguration>();
            List<IFrameOrPDU> frames = new List<IFrameOrPDU>();
            // A FlexRay message is expanded to the PDUs mapped to its frame; a frame without
            // mapped PDUs is read as one frame. Other buses always read one frame.
            if (msgConfig.IsFlexRay)
            {
                frames = GetPDUList(msgConfig.DatabaseName, msgConfig.NetworkName, msgConfig.ChannelName, msgConfig.NodeName, msgConfig.SymbolName);
                if (frames.Count == 0)
                {
                    // single PDU frame is given from .dbs file.
                    IFrameOrPDU frame = GetFrame(msgConfig.DatabaseName, msgConfig.NetworkName, msgConfig.ChannelName, msgConfig.NodeName, msgConfig.SymbolName);
                    frames.Add(frame);
                }
            }
            else
            {
                IFrameOrPDU frame = GetFrame(msgConfig.DatabaseName, msgConfig.NetworkName, msgConfig.ChannelName, msgConfig.NodeName, msgConfig.SymbolName);
                frames.Add(frame);
            }
            foreach(IFrameOrPDU frame in frames)
            {
                // A frame that cannot be found adds nothing, so the result can be empty.
                if (frame == null)
                    continue;
                List<SymbolConfiguration> tempConfigList = ExtractSignalConfigsForOneFramePDU(frame, msgConfig, frame.Name);
                foreach (SymbolConfiguration configForFramePDU in tempConfigList)
                {
                    configList.Add(configForFramePDU);
                }
            }
            return configList;
        }
        /// <summary>
        /// Gets the DefaultDatabaseSettings for the given config.
        /// </summary>
        /// <returns></returns>
        public DefaultDatabaseSettings GetDefaultDatabaseSettings(SymbolConfiguration symbolConfiguration)
        {

            // Dispatches on symbol type. Label, Message, FunctionBus_Method and any other kind
            // give null, as does a null configuration.
            if (symbolConfiguration == null)
                return null;
            DefaultDatabaseSettings databaseReferences = null;
            switch (symbolConfiguration.SymbolType)
            {
                case SymbolTypes.Signal:
                    databaseReferences = GetSignalDefaults(symbolConfiguration as SignalConfiguration);
                    break;
                case SymbolTypes.EnvironmentVariable:
                    databaseReferences = GetEnvVarDefaults(symbolConfiguration as EnvironmentVariableConfiguration);
                    break;
                case SymbolTypes.SysVar:
                    databaseReferences = GetSysVarDefaults(symbolConfiguration as SystemVariableConfiguration);
                    break;
                case SymbolTypes.SysVarMember:
                    databaseReferences = GetSysVarMemberDefaults(symbolConfiguration as SystemVariableMemberConfiguration);
                    break;
                case SymbolTypes.DiagnosticParameter:
                    databaseReferences = GetDiagnosticParameterDefaults(symbolConfiguration as DiagnosticParameterConfiguration);
                    break;
                case SymbolTypes.ServiceSignal:
                    databaseReferences = GetServiceSignalDefaults(symbolConfiguration as ServiceSignalConfiguration);
                    break;
                case SymbolTypes.FunctionBus_Port:
                    databaseReferences = GetFunctionBusPortDefaults(symbolConfiguration as FunctionBusPortConfiguration);
                    break;
            }
            return databaseReferences;
        }

        /// <summary>
        /// Checks, for each symbol kind, that the symbol exists in the loaded sources; kinds
        /// without a case count as missing. A function bus port may be a port or a functional
        /// endpoint, while a method must be a port.
        /// </summary>
        public bool SymbolExists(SymbolConfiguration symbolConfiguration)
        {
            bool exists = false;
            switch (symbolConfiguration.SymbolType)
            {
                case SymbolTypes.Signal:
                    exists = (GetSignal(symbolConfiguration as SignalConfiguration) != null);
                    break;
                case SymbolTypes.EnvironmentVariable:
                    exists = (GetEnvVar(symbolConfiguration as EnvironmentVariableConfiguration) != null);
                    break;
                case SymbolTypes.SysVar:
                    exists = (GetSysVar(symbolConfiguration as SystemVariableConfiguration) != null);
                    break;
                case SymbolTypes.SysVarMember:
                    exists = GetSysVarMember(symbolConfiguration as SystemVariableMemberConfiguration) != null;
                    break;
                case SymbolTypes.DiagnosticParameter:
                    exists = IsDiagnosticParameterDefined(symbolConfiguration as DiagnosticParameterConfiguration);
                    break;
                case SymbolTypes.FunctionBus_Port:
                    exists = DataModelComponent.LibraryManager.Library.Ports.FindElement((symbolConfiguration as FunctionBusPortConfiguration).PortPathWithNamespace) != null ||
			                 DataModelComponent.LibraryManager.Library.FunctionalEndPoints.FindElement((symbolConfiguration as FunctionBusPortConfiguration).PortPathWithNamespace) != null;
                    break;
                case SymbolTypes.FunctionBus_Method:
                    exists = (DataModelComponent.LibraryManager.Library.Ports.FindElement ((symbolConfiguration as FunctionBusPortConfiguration).PortPathWithNamespace) != null);
                    break;
                case SymbolTypes.ServiceSignal:
                    exists = IsServiceSignalDefined(symbolConfiguration as ServiceSignalConfiguration);
                    break;
            }
            return exists;
        }

        public bool SymbolHasDatatypeOfDatabase(SymbolConfiguration symbolConfiguration, out SymbolDataTypes dataType)
        {
            dataType = SymbolDataTypes.None;
            if (symbolConfiguration == null)
                return false;

            // The first ';'-separated part of the serialization string is read as a version. Above
            // 1, the stored data type must match the one derived from the database. Version 1,
            // version 0 or a non-numeric first part keeps the stored type and returns true. So
            // "2;..." is decided by the comparison, while for "1;..." the stored type is adopted.
            bool noPropagateDatatype = false;
            string serializationString = symbolConfiguration.SerializationString;
            string[] serializationPartsList = serializationString.Split(new char[] { ';' });
            if (serializationPartsList.Length > 0)
            {
                int infoVersion = 0;
                if (Int32.TryParse(serializationPartsList[0], out infoVersion))
                {
                    if (infoVersion > 1)
		            {
			            noPropagateDatatype = true;
		            }
                }
            }
            else
            {
                noPropagateDatatype = true;
            }

            switch (symbolConfiguration.SymbolType)
            {
                case SymbolTypes.EnvironmentVariable:
                    {
                        EnvironmentVariableConfiguration env = symbolConfiguration as EnvironmentVariableConfiguration;
                        if (env != null)
                        {
                            dataType = GetEnvVarSymbolDataType(env.DatabaseName, env.SymbolName);
                        }
                    }
                    break;
                case SymbolTypes.Label:
                    {
                        dataType = symbolConfiguration.SymbolDataType;
                    }
                    break;
                case SymbolTypes.Signal:
               {
                    string networkName = "";
                    string channelName = "";
                    SignalConfiguration signal = symbolConfiguration as SignalConfiguration;
                    if (signal != null)
                    {
                        GetNetworkAndChannelName(signal.NetworkName, signal.DatabaseName, "", out networkName, out channelName);
                        dataType = GetSignalSymbolDataType(signal.DatabaseName, signal.NetworkName, "", signal.NodeName, signal.MessageName, signal.SymbolName);
                    }
                }
                    break;
                case SymbolTypes.SysVar:
                    {
                        SystemVariableConfiguration sysVar = symbolConfiguration as SystemVariableConfiguration;
                        if (sysVar != null)
                        {
                            string structName;
                            dataType = GetSysVarSymbolDataType(sysVar.NamespaceName, sysVar.SymbolName, sysVar.Index, out structName);
                        }
                    }
                    break;
                case SymbolTypes.SysVarMember:
                    {
                        SystemVariableMemberConfiguration sysVarMember = symbolConfiguration as SystemVariableMemberConfiguration;
                        if (sysVarMember != null)
                        {
                            dataType = GetSysVarMemberSymbolDataType(sysVarMember.NamespaceName, sysVarMember.VariableName, sysVarMember.MemberPath, sysVarMember.Index);
                        }
                    }
                    break;
                case SymbolTypes.FunctionBus_Port:
                    {
                        FunctionBusPortConfiguration fbPortConfig = symbolConfiguration as FunctionBusPortConfiguration;
                        if (fbPortConfig != null)
                        {
                            bool isUnsigned = false;
                            dataType = GetFunctionBusPortSymbolDataType(fbPortConfig.FbType, fbPortConfig.NamespaceName,
                                                                        fbPortConfig.PortPath, fbPortConfig.Member, ref isUnsigned);
                        }
                     }
                    break;
                case SymbolTypes.Message:
                    dataType = symbolConfiguration.SymbolDataType;
                    break;
                case SymbolTypes.DiagnosticParameter:
                    {
                        DiagnosticParameterConfiguration diagConfig = symbolConfiguration as DiagnosticParameterConfiguration;
                        if (diagConfig != null)
                        {
                            string ecuQualifier = diagConfig.EcuQualifier; // ECU name
                            string variantQualifier = diagConfig.VariantQualifier; // variant name
                            string serviceQualifier = diagConfig.ServiceQualifier; // service name
                            string primitiveQualifier = diagConfig.PrimitiveQualifier; // primtive
                            string parameterPath = diagConfig.SymbolName; // name (path) of the parameter

                            dataType = GetDiagnosticParameterDataType(ecuQualifier, variantQualifier, serviceQualifier,
                                                                            primitiveQualifier, parameterPath);
                        }
                    }
                    break;
                case SymbolTypes.ServiceSignal:
                    {
                        ServiceSignalConfiguration servicesignal = symbolConfiguration as ServiceSignalConfiguration;
                        if (servicesignal != null)
                        {
                            string databaseName = servicesignal.DatabaseName;
                            string networkName = servicesignal.NetworkName;
                            string serviceInterfaceAndPackage = servicesignal.ServiceInterfaceAndPackage; // service interface and package
                            String methodName = servicesignal.MethodName;
                            String parameterAndPath = servicesignal.ParameterAndPath; // name (path) of the parameter

                            bool isNullDataType = false;

                            dataType = GetServiceSignalSymbolDataType(databaseName, networkName, "", serviceInterfaceAndPackage,
                                                                            methodName, parameterAndPath, out isNullDataType);
                            // When the service lookup reports a null data type, the method returns
                            // false before the version rule is applied.
                            if (isNullDataType)
                            {
                                return false;
                            }
                        }
                    }
                    break;
                case SymbolTypes.FunctionBus_Method:
                    {
                        FunctionBusMethodConfiguration fbMethodConfig = symbolConfiguration as FunctionBusMethodConfiguration;
                        if (fbMethodConfig != null)
                        {
							dataType = symbolConfiguration.SymbolDataType;
							return true; // has method type, no need to keep old data type
                        }
                    }
                    break;
            }
            // Old serialization versions adopt the stored type, so nothing is reported as changed.
            if (!noPropagateDatatype)
            {
                dataType = symbolConfiguration.SymbolDataType;
                return true;
            }

            // Newer versions report whether the database type still matches; dataType holds the
            // current database type either way.
            return (dataType == symbolConfiguration.SymbolDataType);
        }

        /// <summary>
        /// Gets a SymbolConfiguration specific system image.
        /// </summary>
        /// <param name="symbolConfiguration">The symbol config.</param>
        /// <returns></returns>
        public System.Drawing.Image GetCustomImage(SymbolConfiguration symbolConfiguration)
        {
            // Only system variables and their members have custom images. The icon index must lie
            // within mCustomTypeImageList; otherwise the result is null.
            System.Drawing.Image sysVarImage = null;
            switch (symbolConfiguration.SymbolType)
            {
                case SymbolTypes.SysVar:
                    {
                        SystemVariableConfiguration sysVarConfig = symbolConfiguration as SystemVariableConfiguration;
                        ISystemVariable sysVar = GetSysVar(sysVarConfig.NamespaceName, sysVarConfig.SymbolName, sysVarConfig.Index);
                        if (sysVar != null && sysVar.CustomIconIndex >= 0 && sysVar.CustomIconIndex < mCustomTypeImageList.Count)
                        {
                            sysVarImage = mCustomTypeImageList[sysVar.CustomIconIndex];
                        }
                    }
                    break;
                case SymbolTypes.SysVarMember:
                    {
                        SystemVariableMemberConfiguration sysVarConfig = symbolConfiguration as SystemVariableMemberConfiguration;
                        IElement sysVarMember = GetSysVarMember(sysVarConfig.NamespaceName, sysVarConfig.VariableName, sysVarConfig.MemberPath, sysVarConfig.Index);
                        if (sysVarMember != null && sysVarMember.CustomIconIndex >= 0 && sysVarMember.CustomIconIndex < mCustomTypeImageList.Count)
                        {
                            sysVarImage = mCustomTypeImageList[sysVarMember.CustomIconIndex];
                        }
                    }
                    break;
            }
            return sysVarImage;
        }

        /// <summary>
        /// Gets the name of the first network of a database.
        /// </summary>
        /// <param name="dbName">The database name.</param>
        /// <returns></returns>
        public string GetNetworkName(string dbName)
        {
            // Gives an empty string when the database is unknown or has no networks.
            string networkName = "";
            List<DatabaseInfo.Network> networks = null;
            if (m_DatabaseNetworks.TryGetValue(dbName, out networks) && networks.Count > 0)
            {
                networkName = networks[0].Name;
            }
            return networkName;
        }

        /// <summary>
        /// Gets the symbol networks (namespaces).
        /// </summary>
        /// <returns></returns>
        private IDBNetwork GetNetwork(string databaseName, string networkName, string channelName)
        {
            // First resolves network and channel, then checks that the resulting network belongs
            // to the database; an empty resolved name is accepted as the default. The network
            // object itself is fetched from COMdbLib by database name, so the network name only
            // decides whether anything is returned.
            List<DatabaseInfo.Network> network = null;
            bool found = false;
            string usedNetworkName = "";
            string usedChannelName = "";
            GetNetworkAndChannelName(networkName, databaseName, channelName, out usedNetworkName, out usedChannelName);
                
            if (!(m_DatabaseNetworks.TryGetValue(databaseName, out network)))
            {
                return null;
            }
            
            if (network != null)
            {
                // find correct object that was identified by normalized network and/or channel name
                if (usedNetworkName != "")
                {
                    foreach (DatabaseInfo.Network nw in network)
                    {
                        if (nw.Name == usedNetworkName)
                        {
                            found = true;
                            break;
                        }
                    }
                }
                else 
                {
                    // take default
                    found = true;
                }
                if (found)
                {
                    return m_DBLibAccess.DBLibManager.GetNetwork(databaseName);
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the PDUs mapped to a FlexRay frame.
        /// </summary>
        /// <returns></returns>
        private List<IFrameOrPDU> GetPDUList(string databaseName, string networkName, string channelName, string nodeName, string messageName)
        {
            // Only FlexRay clusters yield PDUs. Other networks, or a frame that is not found, give
            // an empty list.
            List<IFrameOrPDU> pduList = new List<IFrameOrPDU>();

            IDBNetwork iDBNetwork = GetNetwork(databaseName, networkName, channelName);
            if (iDBNetwork != null)
            {
                IFlexRayCluster flexRayCluster = iDBNetwork as IFlexRayCluster;
                if (flexRayCluster != null)
                {
                    IFlexRayFrame flexRayFrame = flexRayCluster.FlexRayFrames.GetFlexRayFrameByName(messageName);
                    if (flexRayFrame != null)
                    {
                        IMappedPDUSet mappedPDUs = ((IFrameOrPDU)flexRayFrame).MappedPDUs;
                        if (mappedPDUs != null)
                        {
                            foreach (IMappedPDU mappedPDU in mappedPDUs)
                            {
                                pduList.Add((IFrameOrPDU)mappedPDU.PDU);
                            }
                        }
                    }
                }
            }
            return pduList;
        }

        private IFrameOrPDU GetFrame(string databaseName, string networkName, string channelName, string nodeName, string messageName)
        {
            // The frame or PDU is matched by name. A non-empty nodeName must be a transmitter or a
            // receiver of it; otherwise the result is null.
            IFrameOrPDU frameOrPDU = null;

            IDBNetwork iDBNetwork = GetNetwork(databaseName, networkName, channelName);
            if (iDBNetwork != null)
            {
                IFrameOrPDU tempFrameOrPDU = iDBNetwork.FrameOrPDUs.GetFrameOrPDUByName(messageName);
                if (tempFrameOrPDU != null)
                {
                    if (nodeName == "")
                    {
                        frameOrPDU = tempFrameOrPDU;
                    }
                    else
                    {
                        // need check for node name
                        INode node = tempFrameOrPDU.TxNodes.GetNodeByName(nodeName);
                        if (node != null)
                        {
                            frameOrPDU = tempFrameOrPDU;
                        }
                        else
                        {
                            node = tempFrameOrPDU.RxNodes.GetNodeByName(nodeName);
                            if (node != null)
                            {
                                frameOrPDU = tempFrameOrPDU;
                            }
                        }
                    }
                }
            }
            return frameOrPDU;
        }

        /// <summary>
        /// A null configuration or a missing frame gives null. Otherwise the signal is matched by
        /// name among the frame's mapped signals.
        /// </summary>
        private IMappedSignal GetSignal(SignalConfiguration signalConfig)
        {
            IFrameOrPDU frameOrPDU = null;
            IMappedSignal mappedSignal = null;

            if (signalConfig == null)
                return mappedSignal;
            
            frameOrPDU = GetFrame(signalConfig.DatabaseName, signalConfig.NetworkName, signalConfig.ChannelName,
                                  signalConfig.NodeName, signalConfig.MessageName);
            if (frameOrPDU != null)
            {
                mappedSignal = frameOrPDU.MappedSignals.GetMappedSignalBySignalName(signalConfig.SymbolName);
            }
            return mappedSignal;
        }

        /// <summary>
        /// Walks every Ethernet node, application endpoint and provided service instance, and
        /// returns the first interface whose name and package match. An empty package matches
        /// interfaces without a package; a non-empty one is compared with the package's full path.
        /// Non-Ethernet networks give null.
        /// </summary>
        private IEthernetServiceInterface GetServiceInterface(String databaseName, String networkName, String channelName, String serviceInterface, String package)
        {
            IEthernetCluster iEthernetCluster = GetNetwork(databaseName, networkName, channelName) as IEthernetCluster;
            if (iEthernetCluster != null)
            {
                foreach (IEthernetNode iEthernetNode in iEthernetCluster.EthernetNodes)
                {
                    foreach (IApplicationEndPoint iApplicationEndPoint in iEthernetNode.ApplicationEndPoints)
                    {
                        foreach (IEthernetProvidedServiceInstance iEthernetProvidedServiceInstance in iApplicationEndPoint.ProvidedServiceInstances)
                        {
                            if (iEthernetProvidedServiceInstance.ServiceInterface.Name.Equals(serviceInterface))
                            {
                                IEthernetServiceInterface tempInterface = iEthernetProvidedServiceInstance.ServiceInterface;
                                if ((tempInterface.EthernetPackage == null && package.Equals("")) ||
                                    (tempInterface.EthernetPackage != null && tempInterface.EthernetPackage.FullPath.Equals(package)))
                                {
                                    return tempInterface;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Splits off the first path segment. "arr[3].x.y" gives identifier "arr", array suffix
        /// "[3]" and rest "x.y". "[2].z" gives an empty identifier, suffix "[2]" and rest "z". A
        /// path without '.' leaves the rest empty.
        /// </summary>
        private void splitIdentifierAndArrayAndSuffix(string inputPath, out string identifier, out string arraySuffix, out string suffixPath)
        {
            int pos = inputPath.IndexOf('.');
            identifier = (pos == -1 ? inputPath : inputPath.Substring(0, pos));
            suffixPath = (pos == -1 ? String.Empty : inputPath.Substring(pos + 1));
            pos = identifier.IndexOf('[');
            arraySuffix = (pos == -1 ? String.Empty : identifier.Substring(pos));
            identifier = (pos == -1 ? identifier : identifier.Substring(0, pos));
        }

        /// <summary>
        /// Resolves the data type of a field or event parameter path. For a field, the whole path
        /// is walked from the field's type. For an event, the first segment names an input
        /// parameter and the rest is walked from it. An event of the same name takes precedence
        /// over a field.
        /// </summary>
        private IDataType GetServiceSignalDataType(IEthernetServiceInterface si, String fieldOrEventName, String parameterAndPath, out bool isNullDataType)
        {
            String pathAndArray = parameterAndPath;

            IDataTypeDeclaration fieldDecl = si.Fields.GetFieldByName(fieldOrEventName);

            IEthernetEvent ethEvent = si.Events.GetEventByName(fieldOrEventName);
            isNullDataType = false;
            if(ethEvent != null) {
                String identifier;
                String arraySuffix;
                this.splitIdentifierAndArrayAndSuffix(parameterAndPath, out identifier, out arraySuffix, out pathAndArray);
                fieldDecl = ethEvent.InputParameters.GetServiceParameterByName(identifier);
            }

            if (fieldDecl != null)
            {
                IDataType dataType = FollowAliases(fieldDecl.DataType);

                // Each named segment must be a member of a complex type, and aliases are followed
                // at every step. Array suffixes and empty identifiers are skipped.
                while (pathAndArray != String.Empty)
                {
                    String identifier;
                    String arraySuffix;
                    splitIdentifierAndArrayAndSuffix(pathAndArray, out identifier, out arraySuffix, out pathAndArray);
                    if (identifier != String.Empty)
                    {
                        IComplexDataType complexDataType = dataType as IComplexDataType;
                        if (complexDataType == null)
                        {
                            return null;
                        }
                        IComplexDataTypeMember complexDataTypeMember = complexDataType.Members.GetComplexDataTypeMemberByName(identifier);
                        if (complexDataTypeMember == null)
                        {
                            return null;
                        }
                        // A table member whose index reads as 0 at the end of the path is an empty
                        // table. Null is returned with isNullDataType set, so callers can tell
                        // this case from a failed lookup. index starts at 1, so an index that
                        // cannot be read does not match.
                        UInt32 index = 1;
                        if (complexDataType.ComplexDataTypeClass == ComplexDataTypeClassType.CDTC_TABLE &&
                            complexDataTypeMember.GetIndex(ref index).PropertyOK && index == 0 &&
                            pathAndArray == String.Empty)
                        {
                            isNullDataType = true;
                            return null;
                        }
                        if (complexDataTypeMember.DataType == null)
                        {
                            return null;
                        }
                        dataType = FollowAliases(complexDataTypeMember.DataType);
                    }
                    // otherwise ignore index/dimension and carry on down the hierarchy
                }
                return dataType;
            }
            return null;
        }

        /// <summary>
        /// Does the same walk as GetServiceSignalDataType but returns the declaration of the last
        /// member reached, so its encodings can be read. For an empty table the member itself is
        /// returned instead of null.
        /// </summary>
        private IDataTypeDeclaration GetDataTypeDeclaration(IEthernetServiceInterface si, String fieldOrEventName, String parameterAndPath)
        {
            String pathAndArray = parameterAndPath;

            IDataTypeDeclaration fieldDecl = si.Fields.GetFieldByName(fieldOrEventName);

            IEthernetEvent ethEvent = si.Events.GetEventByName(fieldOrEventName);
            if (ethEvent != null)
            {
                String identifier;
                String arraySuffix;
                this.splitIdentifierAndArrayAndSuffix(parameterAndPath, out identifier, out arraySuffix, out pathAndArray);
                fieldDecl = ethEvent.InputParameters.GetServiceParameterByName(identifier);
            }

            if (fieldDecl != null)
            {
                IDataType dataType = FollowAliases(fieldDecl.DataType);

                IDataTypeDeclaration lastDecl = fieldDecl;
                while (pathAndArray != String.Empty)
                {
                    String identifier;
                    String arraySuffix;
                    splitIdentifierAndArrayAndSuffix(pathAndArray, out identifier, out arraySuffix, out pathAndArray);
                    if (identifier != String.Empty)
                    {
                        IComplexDataType complexDataType = dataType as IComplexDataType;
                        if (complexDataType == null)
                        {
                            return null;
                        }
                        IComplexDataTypeMember complexDataTypeMember = complexDataType.Members.GetComplexDataTypeMemberByName(identifier);
                        if (complexDataTypeMember == null)
                        {
                            return null;
                        }
                        UInt32 index = 1;
                        if (complexDataType.ComplexDataTypeClass == ComplexDataTypeClassType.CDTC_TABLE &&
                            complexDataTypeMember.GetIndex(ref index).PropertyOK && index == 0 &&
                            pathAndArray == String.Empty)
                        {
                            return complexDataTypeMember;
                        }
                        if (complexDataTypeMember.DataType == null)
                        {
                            return null;
                        }
                        lastDecl = complexDataTypeMember;
                        dataType = FollowAliases(complexDataTypeMember.DataType);
                    }
                    // otherwise ignore index/dimension and carry on down the hierarchy
                }
                return lastDecl;
            }
            return null;
        }

        /// <summary>
        /// Gets the env var.
        /// </summary>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="symbolName">Name of the symbol.</param>
        /// <returns></returns>
        private IEnvVar GetEnvVar(string databaseName, string symbolName)
        {
            // The variable is searched in the database's own network first, then in COMdbLib's
            // global set.
            IEnvVar envVar = null;
            IDBNetwork iDBNetwork = m_DBLibAccess.DBLibManager.GetNetwork(databaseName);
            if (iDBNetwork != null)
            {
                envVar = iDBNetwork.Database.EnvVars.GetEnvVarByName(symbolName);
            }

            if (envVar == null)
            {
                envVar = m_DBLibAccess.DBLibManager.EnvVars.GetEnvVarByName(symbolName);
            }
            return envVar;
        }

        /// <summary>
        /// Gets the env var.
        /// </summary>
        /// <param name="envConfig">The env config.</param>
        /// <returns></returns>
        private IEnvVar GetEnvVar(EnvironmentVariableConfiguration envConfig)
        {
            IEnvVar envVar = null;
            if (envConfig != null)
            {
                envVar = GetEnvVar(envConfig.DatabaseName, envConfig.SymbolName);
            }
            return envVar;
        }

        /// <summary>
        /// Returns false for a null configuration or when there is no diagnostic access for the ECU
        /// and variant.
        /// </summary>
        private bool IsDiagnosticParameterDefined(DiagnosticParameterConfiguration diagConfig)
        {
            if (diagConfig == null)
                return false;
            bool check = false;
            SymbolAccess diagAccess = GetDiagSymbolAccess(diagConfig.EcuQualifier, diagConfig.VariantQualifier);
            if (diagAccess != null)
            {
                check = diagAccess.IsDiagParameterDefined(diagConfig.ServiceQualifier, true, diagConfig.PrimitiveQualifier, diagConfig.SymbolName);
            }
            return check;
        }

        /// <summary>
        /// Gets the sys var.
        /// </summary>
        /// <param name="sysVarConfig">The sys VAR config.</param>
        /// <returns></returns>
        private ISystemVariable GetSysVar(SystemVariableConfiguration sysVarConfig)
        {
            ISystemVariable sysVar = null;
            if (sysVarConfig != null)
            {
                sysVar = GetSysVar(sysVarConfig.NamespaceName, sysVarConfig.SymbolName, sysVarConfig.Index);
            }
            return sysVar;
        }

        /// <summary>
        /// A parameter counts as defined when its interface is found and its path resolves. A path
        /// that ends in an empty table also counts as defined.
        /// </summary>
        private bool IsServiceSignalDefined(ServiceSignalConfiguration serviceParamConfig)
        {
            if (serviceParamConfig == null)
                return false;
        
            bool isNullDataType;

            IEthernetServiceInterface si = GetServiceInterface(serviceParamConfig.DatabaseName, serviceParamConfig.NetworkName, serviceParamConfig.ChannelName,serviceParamConfig.ServiceInterface, serviceParamConfig.PackageName);

            if (si == null)
                return false;

            IDataType dataType = GetServiceSignalDataType(si,
                                                serviceParamConfig.MethodName, 
                                                serviceParamConfig.ParameterAndPath,
                                                out isNullDataType);
            if (dataType == null)
                return isNullDataType;

            return true;
        }

        /// <summary>
        /// Gets the sys var member.
        /// </summary>
        /// <param name="sysVarMemberConfig">The sys VAR member config.</param>
        /// <param name="variable">The variable.</param>
        /// <returns></returns>
        private IMember GetSysVarMember(SystemVariableMemberConfiguration sysVarMemberConfig, out ISystemVariable variable)
        {
            // A null configuration gives a null member and a null variable.
            IMember member = null;
            variable = null;
            if (sysVarMemberConfig != null)
            {
                member = GetSysVarMember(sysVarMemberConfig.NamespaceName, sysVarMemberConfig.VariableName,
                                                sysVarMemberConfig.MemberPath, sysVarMemberConfig.Index, out variable);
            }
            return member;
        }

        private IMember GetSysVarMember(SystemVariableMemberConfiguration sysVarMemberConfig)
        {
            ISystemVariable variable;
            return GetSysVarMember(sysVarMemberConfig, out variable);
        }

        /// <summary>
        /// Gets the sys var.
        /// </summary>
        /// <param name="sysVarNamespace">The sys VAR namespace.</param>
        /// <param name="sysVarSymbolName">Name of the sys VAR symbol.</param>
        /// <param name="index">The array index.</param>
        /// <returns></returns>
        private ISystemVariable GetSysVar(string sysVarNamespace, string sysVarSymbolName, int index)
        {
            // Searches each loaded root namespace in order. An empty namespace name looks only at
            // a root whose own name is empty. Otherwise "A::B" is split into ["A", "B"] and
            // matched starting below the root; for example, Rpm in "Vehicle::Engine" is looked for
            // in Engine under Vehicle under a root. The first match ends the search, and if it
            // fails the array index check the result is null without other roots being tried.
            ISystemVariable sysVar = null;
            foreach (INamespace rootNamespace in m_SysVarNamespaces)
            {
                if (rootNamespace != null)
                {
                    if (sysVarNamespace == "")
                    {
                        sysVar = FindSysVar(rootNamespace, "", sysVarSymbolName);
                    }
                    else
                    {
                        string[] namespaceList = sysVarNamespace.Split(new string[] { "::" }, StringSplitOptions.None);
                        List<string> namespaceNamesList = new List<string>();
                        foreach (string tempNamespace in namespaceList)
                        {
                            namespaceNamesList.Add(tempNamespace);
                        }
                        INamespace[] subResult = rootNamespace.Subnamespaces;
                        foreach (INamespace sub in subResult)
                        {
                            sysVar = FindSysVar(sub, namespaceNamesList, sysVarSymbolName);
                            if (sysVar != null)
                                break;
                        }
                    }
                    if (sysVar != null)
                    {
                        // check array index
                        if (CheckSysVarArrayIndex(sysVar, index) == false)
                            sysVar = null;
                        break;
                    }
                }
            }
            return sysVar;
        }

        /// <summary>
        /// Gets the sys VAR member.
        /// </summary>
        /// <param name="sysVarNamespace">The sys VAR namespace.</param>
        /// <param name="variableName">The variable name.</param>
        /// <param name="memberPath">The MemberPath</param>
        /// <param name="index">The index.</param>
        /// <param name="variable">Returns the system variable that holds the member.</param>
        /// <returns></returns>
        private IMember GetSysVarMember(string sysVarNamespace, string variableName, string memberPath, int index, out ISystemVariable variable)
        {
            // The variable is looked up with index -1, so its own index check is skipped; the
            // index is checked against the member instead.
            variable = GetSysVar(sysVarNamespace, variableName, -1);
            if (variable != null)
            {
                IMember member = variable.FindMember(memberPath, m_SysVarNamespaces);
                if (CheckSysVarArrayIndex(member, index) == false)
                    return null;
                return member;
            }
            return null;
        }

        private IMember GetSysVarMember(string sysVarNamespace, string variableName, string memberPath, int index)
        {
            ISystemVariable variable;
            return GetSysVarMember(sysVarNamespace, variableName, memberPath, index, out variable);
        }

        /// <summary>
        /// Finds the system variable node recursively.
        /// </summary>
        /// <param name="ns">The current namespace.</param>
        /// <param name="namespaceNames">The next namespaces that were found in the namespace string.</param>
        /// <param name="symbolName">Name of the symbol.</param>
        /// <returns></returns>
        private static ISystemVariable FindSysVar(INamespace ns, List<string> namespaceNames, string symbolName)
        {
            // With one name left, the current namespace must carry that name and hold the
            // variable. With more names, the current namespace must match the first one before its
            // children are searched with the rest.
            ISystemVariable sysVar = null;

            // Each level of the descent gets the names below its own, so a branch that fails leaves
            // the names of the branches tried after it untouched.
            if (namespaceNames.Count == 0)
            {
                return null;
            }

            // last namespace before sysvar
            if (namespaceNames.Count == 1)
            {
                sysVar = FindSysVar(ns, namespaceNames[0], symbolName);
            }

            // keep on searching
            else if (ns.Name == namespaceNames[0])
            {
                List<string> subNamespaceNames = namespaceNames.GetRange(1, namespaceNames.Count - 1); // without 'our' name
                INamespace[] subResult = ns.Subnamespaces;
                foreach (INamespace sub in subResult)
                {
                    sysVar = FindSysVar(sub, subNamespaceNames, symbolName);
                    if (sysVar != null)
                        break;
                }
            }
            return sysVar;
        }

        /// <summary>
        /// Finds the system variable node recursively.
        /// </summary>
        /// <param name="ns">The current namespace.</param>
        /// <param name="namespaceName">The last namespace.</param>
        /// <param name="symbolName">Name of the symbol.</param>
        /// <returns></returns>
        private static ISystemVariable FindSysVar(INamespace ns, string namespaceName, string symbolName)
        {
            // Scans the namespace's variables for an exact, case-sensitive name match. A null
            // namespace or one with another name gives null.
            ISystemVariable sysVar = null;
            if (ns != null && ns.Name == namespaceName)
            {
                ISystemVariable[] sysResult = ns.Variables;
                foreach (ISystemVariable sys in sysResult)
                {
                    if (sys.Name == symbolName)
                    {
                        sysVar = sys;
                        break;
                    }
                }
            }
            return sysVar;
        }

        #region Property providing
        /// <summary>
        /// Gets the sys var defaults.
        /// </summary>
        /// <param name="sysVarConfig">The config.</param>
        /// <returns></returns>
        private Vector.CANalyzer.Panels.Common.DefaultDatabaseSettings GetSysVarDefaults(Vector.CANalyzer.Panels.Common.SystemVariableConfiguration sysVarConfig)
        {
            // The defaults come from the variable element; ReadOnly is then taken from the
            // variable itself.
            if (sysVarConfig == null)
                return null;
            ISystemVariable sysVar = GetSysVar(sysVarConfig);

            DefaultDatabaseSettings dbProviderData = GetSysVarElementDefaults(sysVar, sysVarConfig.Index);
            if (dbProviderData != null)
            {
                if (sysVar != null)
                    dbProviderData.ReadOnly = sysVar.ReadOnly;
            }
            return dbProviderData;
        }

        /// <summary>
        /// Gets the sys var member defaults.
        /// </summary>
        /// <param name="sysVarMemberConfig">The config.</param>
        /// <returns></returns>
        private Vector.CANalyzer.Panels.Common.DefaultDatabaseSettings GetSysVarMemberDefaults(Vector.CANalyzer.Panels.Common.SystemVariableMemberConfiguration sysVarMemberConfig)
        {
            if (sysVarMemberConfig == null)
                return null;
			
            // A member's ReadOnly comes from the variable that holds it.
            ISystemVariable variable = null;
            IElement member = GetSysVarMember(sysVarMemberConfig, out variable);
            
            DefaultDatabaseSettings dbProviderData = GetSysVarElementDefaults(member, sysVarMemberConfig.Index);
            if (dbProviderData != null)
            {   
                if (variable != null)
                    dbProviderData.ReadOnly = variable.ReadOnly;
            }
            return dbProviderData;
        }

        /// <summary>
        /// Extracts a double number from a variant, which may be of several types.
        /// </summary>
        /// <param name="variant"></param>
        /// <returns></returns>
        private static double ExtractDouble(Variant variant)
        {
            // Numeric variants are widened to double; other types give 0.
            switch (variant.ValueType) {
                case VariantType.VT_Double: return variant.DoubleValue;
                case VariantType.VT_Int32: return variant.Int32Value;
                case VariantType.VT_Int64: return variant.Int64Value;
                case VariantType.VT_UInt32: return variant.UInt32Value;
                case VariantType.VT_UInt64: return variant.UInt64Value;
                default: return 0;
            }
        }

        private Vector.CANalyzer.Panels.Common.DefaultDatabaseSettings GetFunctionBusPortDefaults(Vector.CANalyzer.Panels.Common.FunctionBusPortConfiguration fbPortConfig)
        {
            if (fbPortConfig == null)
                return null;
            // The category follows the configured data type: integers get 0 decimal places, floats
            // get 2, strings are strings and everything else is data.
            DefaultDatabaseSettings ret = new DefaultDatabaseSettings();

            switch (fbPortConfig.SymbolDataType)
            {
                case SymbolDataTypes.Integer:
                case SymbolDataTypes.LargeUnsignedInteger:
                    ret.DecimalPlaces = 0;
                    ret.SymbolCategory = SymbolCategories.SymbolCategoryInteger;
                    break;
                case SymbolDataTypes.Float:
                    ret.DecimalPlaces = 2;
                    ret.SymbolCategory = SymbolCategories.SymbolCategoryFloat;
                    break;
                case SymbolDataTypes.String:
                    ret.SymbolCategory = SymbolCategories.SymbolCategoryString;
                    break;
                default:
                    ret.SymbolCategory = SymbolCategories.SymbolCategoryData;
                    break;
            }
            ret.AlarmDisplay = AlarmValuesType.None;

            // Trigger entity types become read-only enumerations. For other types, min and max
            // come from the semantic type's numeric properties; a missing bound is 0, and alarm
            // display is switched on when either bound exists. Textual encodings turn the category
            // into an enumeration.
            switch (fbPortConfig.FbType) {
                case FBSymbolVeType.AccessStarted:
                case FBSymbolVeType.AccessStopped:
                case FBSymbolVeType.AccessStartValueChanged:
                case FBSymbolVeType.Ready:
                    ret.SymbolCategory = SymbolCategories.SymbolCategoryEnumeration;
                    ret.ReadOnly = true;
                    break;
                default:
                    {
                        ISemanticDataType semanticDataType = GetFunctionBusPortSemanticDataType(fbPortConfig.FbType, fbPortConfig.NamespaceName,
                                                                                                fbPortConfig.PortPath, fbPortConfig.Member);
                        if (semanticDataType != null && semanticDataType.NumericProperties != null)
                        {
                            if (semanticDataType.NumericProperties.MinValue.ValueType != VariantType.VT_Empty)
                            {
                                ret.Minimum = ExtractDouble(semanticDataType.NumericProperties.MinValue);
                                ret.AlarmDisplay = AlarmValuesType.ValuesOnlyOnView;
                            }
                            else
                            {
                                ret.Minimum = 0;
                            }
                            if (semanticDataType.NumericProperties.MaxValue.ValueType != VariantType.VT_Empty)
                            {
                                ret.Maximum = ExtractDouble(semanticDataType.NumericProperties.MaxValue);
                                ret.AlarmDisplay = AlarmValuesType.ValuesOnlyOnView;
                            }
                            else
                            {
                                ret.Maximum = 0;
                            }
                            if (semanticDataType.NumericProperties.ImplToPhysEncodings != null && 
                                semanticDataType.NumericProperties.ImplToPhysEncodings.TextualEncodings != null && 
                                semanticDataType.NumericProperties.ImplToPhysEncodings.TextualEncodings.Encodings.Size > 0)
                            {
                                ret.SymbolCategory = SymbolCategories.SymbolCategoryEnumeration;
                            }
                        }
                    }
                    break;
            }
            return ret;
        }

        private Vector.CANalyzer.Panels.Common.DefaultDatabaseSettings GetEnvVarDefaults(Vector.CANalyzer.Panels.Common.EnvironmentVariableConfiguration envConfig)
        {
            // Null when the variable is missing or has a data type not listed.
            if (envConfig == null)
                return null;
            IEnvVar envVar = GetEnvVar(envConfig);
            DefaultDatabaseSettings ret = null;
            if (envVar != null)
            {
                ret = new DefaultDatabaseSettings();
                // Only EV_READ access makes the defaults read-only.
                ret.ReadOnly = (envVar.AccessType == EnvVarAccessType.EV_READ);
                ret.DecimalPlaces = 0;
                ret.UnitList = new List<string>();
                ret.UnitList.Add(envVar.Unit);
                switch (envVar.DataType)
                {
                    case EnvVarDataType.DT_Integer:
                        {
                            if (envVar.TextualEncodingAccess.TextualEncodings.Count > 0)
                            {
                                ret.SymbolCategory = SymbolCategories.SymbolCategoryEnumeration;
                            }
                            else
                            {
                                ret.SymbolCategory = SymbolCategories.SymbolCategoryInteger;
                            }

                            ret.Maximum = envVar.Max;
                            ret.Minimum = envVar.Min;

                            // A 0..0 range means no limits, so alarm display is off.
                            if ((envVar.Max != 0) || (envVar.Min != 0))
                            {
                                ret.AlarmDisplay = Vector.CANalyzer.Panels.Common.AlarmValuesType.ValuesOnlyOnView;
                            }
                            else
                            {
                                ret.AlarmDisplay = Vector.CANalyzer.Panels.Common.AlarmValuesType.None;
                            }
                            
                            ret.Step = 1;
                        }
                        break;
                    case EnvVarDataType.DT_Float:
                        {
							ret.SymbolCategory = SymbolCategories.SymbolCategoryFloat;
                            ret.DecimalPlaces = 2;
                            ret.Maximum = envVar.Max;
                            ret.Minimum = envVar.Min;
                            if ((envVar.Max != 0) || (envVar.Min != 0))
                            {
                                ret.AlarmDisplay = Vector.CANalyzer.Panels.Common.AlarmValuesType.ValuesOnlyOnView;
                                // The float step is a hundredth of the range; for example, min 0
                                // and max 50 give a step of 0.5. Without a range the step is 1.
                                ret.Step = (ret.Maximum - ret.Minimum) / 100;
                            }
                            else
                            {
                                ret.AlarmDisplay = Vector.CANalyzer.Panels.Common.AlarmValuesType.None;
                                ret.Step = 1.0;
                            }
                        break;
                        }
                    case EnvVarDataType.DT_String:
                        {
							ret.SymbolCategory = SymbolCategories.SymbolCategoryString;
                        }
                        break;
                    case EnvVarDataType.DT_ByteArray:
                        {
							ret.SymbolCategory = SymbolCategories.SymbolCategoryData;
                        }
                        break;
                    default:
                        ret = null;
                        break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Gets the signal defaults.
        /// </summary>
        /// <param name="signalConfig">The signal config.</param>
        /// <returns></returns>
        private Vector.CANalyzer.Panels.Common.DefaultDatabaseSettings GetSignalDefaults(Vector.CANalyzer.Panels.Common.SignalConfiguration signalConfig)
        {
            // Derives display defaults from the signal's encodings and range. Units are taken from
            // every linear encoding. A missing signal, or a value type without a case, gives null.
            if (signalConfig == null)
                return null;
            IMappedSignal mappedSignal = GetSignal(signalConfig);

            DefaultDatabaseSettings ret = null;
            if (mappedSignal != null)
            {
                ret = new DefaultDatabaseSettings();

                // get an heuristical factor&offset
                double factor = mappedSignal.Signal.GetHeuristicalFactor();
                double offset = mappedSignal.Signal.GetHeuristicalOffset();

                ret.DecimalPlaces = 0;
                ret.Step = 1;
                ret.UnitList = null;
                if(mappedSignal.Signal != null && mappedSignal.Signal.LinearEncodingAccess != null
                    && mappedSignal.Signal.LinearEncodingAccess.LinearEncodings != null) {
                    ret.UnitList = new List<string>();
                     foreach(ILinearEncoding encoding in mappedSignal.Signal.LinearEncodingAccess.LinearEncodings) {
                        ret.UnitList.Add(encoding.Unit);
                     }
                }

                switch (mappedSignal.Signal.ValueType)
                {
                    case RuntimeValueType.RT_Integer:
                        {
                            // One-bit signals are logic. With a 0..0 database range, the raw range
                            // 0..1 (or -1..0 for signed signals) is converted to physical values
                            // and shown as values only. Otherwise the database range is used, with
                            // alarms shown on the view.
                            if (mappedSignal.Signal.Bitcount == 1)
                            {
                                // no phys range for bits
                                double phminsig = mappedSignal.Signal.Min;
                                double phmaxsig = mappedSignal.Signal.Max;
                                ret.SymbolCategory = SymbolCategories.SymbolCategoryLogic;

                                if ((offset != 0) || (factor != 1))
                                {
                                    ret.Step = Math.Abs(factor);
                                    ret.DecimalPlaces = Math.Max(GetDecimalPlaces(factor), GetDecimalPlaces(offset));
                                }
                                if ((phminsig == 0) && (phmaxsig == 0))
                                {
                                    ret.AlarmDisplay = Vector.CANalyzer.Panels.Common.AlarmValuesType.ValuesOnly;
                                    if (mappedSignal.Signal.IsSigned == true)
                                    {
                                        phminsig = -1; phmaxsig = 0;
                                    }
                                    else
                                    {
                                        phminsig = 0; phmaxsig = 1;
                                    }
                                    double res = 0;
                                    if (mappedSignal.Signal.ValueConversion != null)
                                    {
                                        if (mappedSignal.Signal.ValueConversion.Raw2PhysDouble(phminsig, ref res) == SigvalueResult.SV_OK)
                                            phminsig = res;
                                        if (mappedSignal.Signal.ValueConversion.Raw2PhysDouble(phmaxsig, ref res) == SigvalueResult.SV_OK)
                                            phmaxsig = res;
                                    }
                                }
                                else
                                {
                                    ret.AlarmDisplay = Vector.CANalyzer.Panels.Common.AlarmValuesType.ValuesOnlyOnView;
                                }
                                ret.Minimum = phminsig;
                                ret.Maximum = phmaxsig;
                            }
                            else
                            {
                                // > 1 bit
                                if (mappedSignal.Signal.TextualEncodingAccess.TextualEncodings.Count > 0)
                                {
                                    ret.SymbolCategory = SymbolCategories.SymbolCategoryEnumeration;
                                    ret.DecimalPlaces = Math.Max(GetDecimalPlaces(factor), GetDecimalPlaces(offset));
                                }
								else if ((offset == 0) && (factor == 1))
								{
									ret.SymbolCategory = SymbolCategories.SymbolCategoryInteger;
								}
								else
								{
									ret.SymbolCategory = SymbolCategories.SymbolCategoryFloat;
									ret.Step = Math.Abs(mappedSignal.Signal.GetHeuristicalFactor());
									ret.DecimalPlaces = Math.Max(GetDecimalPlaces(factor), GetDecimalPlaces(offset));
								}
                                // Range and alarm display come from SetMinMaxValues.
                                this.SetMinMaxValues(ret, mappedSignal);
                            }
                        }
                        break;
                    case RuntimeValueType.RT_Float:
                    case RuntimeValueType.RT_Double:
                        {
                            ret.SymbolCategory = SymbolCategories.SymbolCategoryFloat;
                            this.SetMinMaxValues(ret, mappedSignal);
                            // Once a range is known the float step is a hundredth of it; otherwise
                            // it stays 1.
                            if ((ret.Maximum != 0) || (ret.Minimum != 0))
                            {
                                ret.Step = (ret.Maximum - ret.Minimum) / 100;
                            }
                            ret.DecimalPlaces = Math.Max(GetDecimalPlaces(factor), GetDecimalPlaces(offset));
                        }
                        break;
                    case RuntimeValueType.RT_String:
                        {
                            ret.SymbolCategory = SymbolCategories.SymbolCategoryString;
                            ret.RawValueDisplay = true;
                        }
                        break;
                    case RuntimeValueType.RT_Data:
                        {
                            ret.SymbolCategory = SymbolCategories.SymbolCategoryData;
                        }
                        break;
                    default:
                        ret = null;
                        break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Gets the diagnostic parameter defaults.
        /// </summary>
        /// <param name="diagConfig">The diagnostic parameter config.</param>
        /// <returns></returns>
        private Vector.CANalyzer.Panels.Common.DefaultDatabaseSettings GetDiagnosticParameterDefaults(Vector.CANalyzer.Panels.Common.DiagnosticParameterConfiguration diagConfig)
        {
            // Diagnostic parameters always get read-only defaults, with a fixed 0..100 range for
            // numbers; the actual limits are not read. Without an access, float defaults are used.
            if (diagConfig == null)
                return null;
            SymbolAccess diagAccess = GetDiagSymbolAccess(diagConfig.EcuQualifier, diagConfig.VariantQualifier);
            DefaultDatabaseSettings ret = new DefaultDatabaseSettings();
            if (diagAccess != null)
            {
                ret.UnitList = new List<string>();
                ret.UnitList.Add(diagAccess.GetParameterUnit(diagConfig.ServiceQualifier, diagConfig.PrimitiveQualifier, diagConfig.SymbolName));
                switch (diagAccess.GetParameterPhysType(diagConfig.ServiceQualifier, diagConfig.PrimitiveQualifier, diagConfig.SymbolName))
                {
                    case SymbolAccess.VParameterType.VPT_INTEGER:
                    case SymbolAccess.VParameterType.VPT_LARGE_UI_INTEGER:
                        {
							ret.SymbolCategory = SymbolCategories.SymbolCategoryInteger;
                            ret.Maximum = 100;
                            ret.Minimum = 0;
                            ret.Step = 1;
                            ret.DecimalPlaces = 0;
                        }
                        break;
                    case SymbolAccess.VParameterType.VPT_FLOAT:
                        {
							ret.SymbolCategory = SymbolCategories.SymbolCategoryFloat;
                            ret.Maximum = 100;
                            ret.Minimum = 0;
                            ret.Step = 1;
                            ret.DecimalPlaces = 2;
                        }
                        break;
                    case SymbolAccess.VParameterType.VPT_STRING:
                        {
							ret.SymbolCategory = SymbolCategories.SymbolCategoryString;
                        }
                        break;
                    case SymbolAccess.VParameterType.VPT_BYTEARRAY:
                        {
							ret.SymbolCategory = SymbolCategories.SymbolCategoryData;
                        }
                        break;
                    case SymbolAccess.VParameterType.VPT_INTEGER_ARRAY:
                        {
                            // Array types with an index are treated as a single number; without an
                            // index they are arrays.
                            if (diagConfig.Index > -1)
                            {
                                ret.SymbolCategory = SymbolCategories.SymbolCategoryInteger;
                                ret.Maximum = 100;
                                ret.Minimum = 0;
                                ret.Step = 1;
                                ret.DecimalPlaces = 0;
                            }
                            else
                            {
								ret.SymbolCategory = SymbolCategories.SymbolCategoryIntegerArray;
                            }
                        }
                        break;
                    case SymbolAccess.VParameterType.VPT_FLOAT_ARRAY:
                        {
                            if (diagConfig.Index > -1)
                            {
                                ret.SymbolCategory = SymbolCategories.SymbolCategoryFloat;
                                ret.Maximum = 100;
                                ret.Minimum = 0;
                                ret.Step = 1;
                                ret.DecimalPlaces = 2;
                            }
                            else
                            {
								ret.SymbolCategory = SymbolCategories.SymbolCategoryFloatArray;
                            }
                        }
                        break;
                }
            }
            else
            {
				ret.SymbolCategory = SymbolCategories.SymbolCategoryFloat;
                ret.Maximum = 100;
                ret.Minimum = 0;
                ret.Step = 1;
                ret.DecimalPlaces = 2;
            }
            ret.ReadOnly = true;
            return ret;
        }

        /// <summary>
        /// Chooses a category for a service parameter. Integer types are checked in this order:
        /// binary, enumeration, bit field, textual encodings, linear encoding; the first that
        /// applies wins. Floats get ten decimal places, and strings show raw values.
        /// </summary>
        private Vector.CANalyzer.Panels.Common.DefaultDatabaseSettings GetServiceSignalDefaults(Vector.CANalyzer.Panels.Common.ServiceSignalConfiguration ipServiceParamConfig)
        {
            if (ipServiceParamConfig == null)
                return null;
            DefaultDatabaseSettings ret = new DefaultDatabaseSettings();
            IDataTypeDeclaration dtDecl = GetServiceSignalDataTypeDeclaration(ipServiceParamConfig);

            ret.UnitList = null;
            if (dtDecl != null && dtDecl.SignalEncodingAccess != null && 
                dtDecl.SignalEncodingAccess.LinearEncodingAccess != null && 
                dtDecl.SignalEncodingAccess.LinearEncodingAccess.LinearEncodings != null)
            {
                ret.UnitList = new List<string>();
                foreach (ILinearEncoding encoding in dtDecl.SignalEncodingAccess.LinearEncodingAccess.LinearEncodings)
                {
                    ret.UnitList.Add(encoding.Unit);
                }
            }

            switch (ipServiceParamConfig.SymbolDataType)
            {
                case SymbolDataTypes.Integer:
                case SymbolDataTypes.LargeUnsignedInteger:
                    ret.SymbolCategory = SymbolCategories.SymbolCategoryInteger;
                    if (IsServiceSignalBinary(ipServiceParamConfig))
                    {
						ret.SymbolCategory = SymbolCategories.SymbolCategoryLogic;
                        ret.Minimum = 0;
                        ret.Maximum = 1;
                    }
                    else if (IsServiceSignalEnum(ipServiceParamConfig))
                    {
						ret.SymbolCategory = SymbolCategories.SymbolCategoryEnumeration;
                        this.SetServiceParameterEnumMinMax(dtDecl, ret);
                    }
                    else if (IsServiceSignalBitField(ipServiceParamConfig))
                    {
						ret.SymbolCategory = SymbolCategories.SymbolCategoryInteger;
                    }
                    else if (dtDecl != null && dtDecl.SignalEncodingAccess != null)
                    {
						if (dtDecl.SignalEncodingAccess.HasTextualEncodings == true) {
							ret.SymbolCategory = SymbolCategories.SymbolCategoryEnumeration;
							// Decimal places come from the first linear encoding's factor and
							// offset.
							ret.DecimalPlaces = Math.Max(GetDecimalPlaces(GetServiceSignalHeuristicalFactor(dtDecl)), GetDecimalPlaces(GetServiceSignalHeuristicalOffset(dtDecl)));
						}
						else {
							// get an heuristical factor&offset
							double factor  = GetServiceSignalHeuristicalFactor(dtDecl);
							double offset = GetServiceSignalHeuristicalOffset(dtDecl);
							// An identity encoding (factor 1, offset 0) stays integer. Factor 0.1
							// gives a float with step 0.1 and one decimal place.
							if ((offset == 0) && (factor == 1))
							{
								ret.SymbolCategory = SymbolCategories.SymbolCategoryInteger;
							}
							else
							{
								ret.SymbolCategory = SymbolCategories.SymbolCategoryFloat;
								ret.Step = Math.Abs(factor);
								ret.DecimalPlaces = Math.Max(GetDecimalPlaces(factor), GetDecimalPlaces(offset));
							}
						}
                    }
                    // Raw display is switched on for every integer service parameter.
                    ret.RawValueDisplay = true;
                    break;
                case SymbolDataTypes.Float:
                    ret.SymbolCategory = SymbolCategories.SymbolCategoryFloat;
                    ret.DecimalPlaces = 10;
                    break;
                case SymbolDataTypes.String:
                    ret.SymbolCategory = SymbolCategories.SymbolCategoryString;
                    ret.RawValueDisplay = true;
                    break;
            }
            return ret;
        }

        private void SetServiceParameterEnumMinMax(IDataTypeDeclaration dtDecl, DefaultDatabaseSettings defaultDatabaseSettings)
        {
            if ((dtDecl == null) || (dtDecl.DataType == null))
            {
                return;
            }

            IEnumDataType enumDataType = FollowAliases(dtDecl.DataType) as IEnumDataType;
            if (enumDataType == null)
                return;

            // min starts at the largest double and max at the smallest, so the first element sets
            // both. Values are read as UInt32 for up to 32 internal bits and as UInt64 for 33 to
            // 64 bits; other widths read nothing.
            double minimum = Double.MaxValue;
            double maximum = Double.MinValue;

            UInt32 internalBitLength = enumDataType.InternalBitLength;
            if (internalBitLength < 33)
            {
                foreach (IEnumElementUInt32 enumElement in enumDataType.EnumElements)
                {
                    if (enumElement.Value < minimum)
                        minimum = enumElement.Value;
                    if (enumElement.Value > maximum)
                        maximum = enumElement.Value;
                }
            }
            else if (internalBitLength < 65)
            {
                foreach (IEnumElementUInt64 enumElement in enumDataType.EnumElements)
                {
                    if (enumElement.Value < minimum)
                        minimum = enumElement.Value;
                    if (enumElement.Value > maximum)
                        maximum = enumElement.Value;
                }
            }

            // If no element was read, min is still above max, and both become 0.
            if (minimum > maximum)
            {
                minimum = maximum = 0;
            }
            defaultDatabaseSettings.Minimum = minimum;
            defaultDatabaseSettings.Maximum = maximum;
        }

        #endregion

        /// <summary>
        /// Takes the range from the first source that applies: the database min and max when either
        /// is non-zero; otherwise the warning limit attributes when both exist and are not default;
        /// otherwise, for signals of 8 bits or fewer, the raw bounds converted to physical values.
        /// Wider signals without a range get 0..0 and no alarm display. If the limit attributes
        /// qualify but cannot be read, the settings are left unchanged.
        /// </summary>
        private void SetMinMaxValues(DefaultDatabaseSettings defaultDatabaseSettings, IMappedSignal signal)
        {
            if ((signal.Signal.Min != 0) || (signal.Signal.Max != 0))
            {
                defaultDatabaseSettings.Maximum = signal.Signal.Max;
                defaultDatabaseSettings.Minimum = signal.Signal.Min;
                defaultDatabaseSettings.AlarmDisplay = AlarmValuesType.ValuesOnlyOnView;
            }
            else if (signal.Signal.Attributes.AttributeExists("UpperSigWarningLimit") &&
                signal.Signal.Attributes.AttributeExists("LowerSigWarningLimit") &&
                !(signal.Signal.Attributes.IsAttributeDefault("UpperSigWarningLimit")) &&
                !(signal.Signal.Attributes.IsAttributeDefault("LowerSigWarningLimit")))
            {
                double lowerLimit = 0;
                double upperLimit = 0;
                AttributeResult resultUpper = signal.Signal.Attributes.GetNumberValue("UpperSigWarningLimit", ref upperLimit);
                AttributeResult resultLower = signal.Signal.Attributes.GetNumberValue("LowerSigWarningLimit", ref lowerLimit);
                if (resultUpper == AttributeResult.AR_OK && resultLower == AttributeResult.AR_OK)
                {
                    defaultDatabaseSettings.AlarmDisplay = AlarmValuesType.ExceededOrLowerWarningLimits;
                    defaultDatabaseSettings.Maximum = upperLimit;
                    defaultDatabaseSettings.Minimum = lowerLimit;
                }
            }
            else
            {
                // worst-case: use the phy-min and phy-max representation of the raw bounds
                if (signal.Signal.Bitcount <= 8)  // only for potentially small values we can do accurate estimation
                {
                    double min = 0, max = 0, phy = 0;
                    if (signal.Signal.IsSigned == true)
                    {
                        // Raw bounds come from the bit count: 8-bit signed gives -128..127 and
                        // 8-bit unsigned gives 0..255. Each bound is converted through
                        // Raw2PhysDouble, and a failed conversion leaves that bound unchanged.
                        max = Math.Pow(2, signal.Signal.Bitcount - 1) - 1;
                        min = -1 * max - 1;
                    }
                    else
                    {
                        max = Math.Pow(2, signal.Signal.Bitcount) - 1;
                        min = 0;
                    }
                    if (signal.Signal.ValueConversion.Raw2PhysDouble(min, ref phy) == SigvalueResult.SV_OK)
                        defaultDatabaseSettings.Minimum = phy;
                    if (signal.Signal.ValueConversion.Raw2PhysDouble(max, ref phy) == SigvalueResult.SV_OK)
                        defaultDatabaseSettings.Maximum = phy;
                    defaultDatabaseSettings.AlarmDisplay = AlarmValuesType.ValuesOnly;
                }
                else
                {
                    defaultDatabaseSettings.AlarmDisplay = AlarmValuesType.None;
                    defaultDatabaseSettings.Maximum = 0;
                    defaultDatabaseSettings.Minimum = 0;
                }
            }
        }

        /// <summary>
        /// Counts decimal places by scaling with powers of ten until the fractional part is below
        /// 1e-16. For 0.5: at 0.5 the fraction is 0.5, at 5.0 there is none, so the result is 1.
        /// For 2 the result is 0. Negative values work the same way because Math.Floor rounds down.
        /// The loop runs until the test passes.
        /// </summary>
        private int GetDecimalPlaces(double number)
        {
            bool found = false;
            int result = 0;
            while (!found)
            {
                double valFactor = number * Math.Pow(10, result);
                double floor = Math.Floor(valFactor);
                if (valFactor - floor < 1e-16)
                {
                    found = true;
                }
                else
                {
                    result++;
                }
            }
            return result;
        }

        /// <summary>
        /// Gets a value indicating whether the system variable of the symbol is read only.
        /// </summary>
        /// <param name="symbolConfiguration"></param>
        /// <returns></returns>
        public bool IsSystemVariableReadOnly(SymbolConfiguration symbolConfiguration)
        {
            // A member takes ReadOnly from its variable. Other kinds, and symbols that cannot be
            // resolved, are reported as not read-only.
            bool isReadOnly = false;
            if (symbolConfiguration is SystemVariableConfiguration)
            {
                ISystemVariable sysvar = GetSysVar(symbolConfiguration as SystemVariableConfiguration);
                if (sysvar != null)
                {
                    isReadOnly = sysvar.ReadOnly;
                }
            }
            else if (symbolConfiguration is SystemVariableMemberConfiguration)
            {
                ISystemVariable variableDump = null;
                IElement sysVarMember = GetSysVarMember(symbolConfiguration as SystemVariableMemberConfiguration,
                                                         out variableDump);
                if (sysVarMember != null && variableDump != null)
                {
                    isReadOnly = variableDump.ReadOnly;
                }
            }
            return isReadOnly;
        }

        /// <summary>
        /// Evaluates if current symbol type is available in the current context (dependend from loaded databases).
        /// </summary>
        /// <param name="symbolType"></param>
        /// <returns></returns>
        public bool IsSymbolTypeAvailable(Vector.CANalyzer.Panels.Common.SymbolTypes symbolType)
        {
            bool isAvailable = false;
            // DiagnosticParameter needs diagnostics to be loaded, FunctionBus_Port needs a
            // function bus library, and Args needs the trace host application. Every other type is
            // available.
            switch (symbolType)
            {
                case Vector.CANalyzer.Panels.Common.SymbolTypes.DiagnosticParameter:
                        isAvailable = mConfigContainsDiagnosticParameters;
                        break;
                case Vector.CANalyzer.Panels.Common.SymbolTypes.Args:
                        IApplicationService applicationSettings = ServiceContainer.Instance().ApplicationService;
                        isAvailable = (applicationSettings.HostApplication == HostApplications.Trace);
                        break;
                case Vector.CANalyzer.Panels.Common.SymbolTypes.FunctionBus_Port:
                        isAvailable = ConfigContainsFunctionBusValues;
                        break;
                default:
                        isAvailable = true;
                        break;
            }
            return isAvailable;
        }

        /// <summary>
        /// Evaluates if one of several symbol types is available in the current context (dependend from loaded databases).
        /// </summary>
        /// <param name="symbolType"></param>
        /// <returns></returns>
        public bool IsOneOrMoreSymbolTypeAvailable(Vector.CANalyzer.Panels.Common.SymbolTypes symbolType)
        {
            // Any bit outside the three database-dependent kinds makes the answer true at once;
            // Signal | DiagnosticParameter is true even without diagnostics. Otherwise at least
            // one of the requested dependent kinds must be available.
            Vector.CANalyzer.Panels.Common.SymbolTypes onlyDatabaseDependents = (Vector.CANalyzer.Panels.Common.SymbolTypes.DiagnosticParameter |
                                                                                   Vector.CANalyzer.Panels.Common.SymbolTypes.FunctionBus |
                                                                                   Vector.CANalyzer.Panels.Common.SymbolTypes.Args);
            // General symbol types who needn't databases ever.
            if ((symbolType & ~onlyDatabaseDependents) != 0)
            {
                return true;
            }
            // Is any panel of FunctionBus type and are FunctionBus databases are loaded?
            if ((symbolType & (Vector.CANalyzer.Panels.Common.SymbolTypes.FunctionBus)) != 0 && 
                ConfigContainsFunctionBusValues)
            {
                return true;
            }
            // Is any panel of diagnostic type and are diagnostics databases are loaded?
            if ((symbolType & (Vector.CANalyzer.Panels.Common.SymbolTypes.DiagnosticParameter)) != 0 &&
                mConfigContainsDiagnosticParameters)
            {
                return true;
            }
            // Is any panel of Args type and is the host the trace application?
            if ((symbolType & (Vector.CANalyzer.Panels.Common.SymbolTypes.Args)) != 0)
            {
                IApplicationService applicationSettings = ServiceContainer.Instance().ApplicationService;
                if (applicationSettings.HostApplication == HostApplications.Trace)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets a list of known networks.
        /// </summary>
        /// <returns></returns>
        public List<string> GetNetworks()
        {
            // Returns the list itself, not a copy. RemoveDatabases clears it and
            // AddDatabaseInternal appends to it, so callers see those changes.
            return m_Networks;
        }

        /// <summary>
        /// Gets a list of known system variable namespaces (global part).
        /// </summary>
        /// <returns></returns>
        public List<string> GetSysVars()
        {
            // Only the names of the root namespaces are listed.
            List<string> names = new List<string>();
            foreach (INamespace sysVarNamespace in m_SysVarNamespaces)
            {
                names.Add(sysVarNamespace.Name);
            }
            return names;
        }

        /// <summary>
        /// Gets a list of nm system variable namespaces.
        /// </summary>
        /// <returns></returns>
        public List<string> GetNMSysVars(string network)
        {
            // For each root, the first child named "_NMControl" is searched for a child named
            // after the network. The variables of all namespaces below that child are collected
            // with full "::" paths.
            List<string> names = new List<string>();

            foreach (INamespace rootNamespace in m_SysVarNamespaces)
            {
                foreach (INamespace childNamespace in rootNamespace.Subnamespaces)
                {
                    if (childNamespace.Name == "_NMControl")
                    {
                        foreach (INamespace childNamespaceEth in childNamespace.Subnamespaces)
                        {
                            if (childNamespaceEth.Name == network)
                            {
                                foreach (INamespace childNamespaceEthStates in childNamespaceEth.Subnamespaces)
                                {
                                    names.AddRange(GetSysVars(childNamespaceEthStates));
                                }
                            }
                        }
                        break;
                    }
                }
            }

            return names;
        }

        /// <summary>
        /// Gets a list of Names of SysVars.
        /// </summary>
        /// <returns></returns>
        private List<string> GetSysVars(INamespace ns)
        {
            List<string> names = new List<string>();

            foreach (ISystemVariable sys in ns.Variables)
            {
                // '/' separators become "::"; for example, path "a/b" and variable v give
                // "a::b::v". Sub namespaces are collected recursively after the variables.
                string path = ns.Path.Replace("/", "::");
                names.Add(path + "::" + sys.Name);
            }

            foreach (INamespace namesp in ns.Subnamespaces)
            {
                names.AddRange(GetSysVars(namesp));
            }

            return names;
        }

        /// <summary>
        /// Gets the item selection for a controltype by controlTypeName with property controlTypeWithPropertyName.
        /// </summary>
        /// <param name="controlTypeName">Name of the control type.</param>
        /// <param name="controlTypeWithPropertyName">Name of the control type with property.</param>
        /// <returns></returns>
        public Vector.PopupList.Data.SymbolListDataProvider GetPopupListProvider(string controlTypeName, string controlTypeWithPropertyName)
        {
            // The key is controlTypeWithPropertyName, and unknown names fall back to index 0.
            // Index 0 returns the always-adapted provider after refilling it for this control, 1
            // returns the common provider and 2 the method-call provider. For example,
            // "LEDControl" gives the common provider and "ButtonControl" the refilled one.
            SymbolsPopupListDataProvider popupListProvider = null;
            int indexOfProviderInList = 0; // default CommonPopupListProvider .
            if (!mSymbolDataTypeName2IndexOfProviderList.TryGetValue(controlTypeWithPropertyName, 
                                                                     out indexOfProviderInList))
            {
                indexOfProviderInList = 0;
            }
            switch (indexOfProviderInList)
            {
                case 0: // DefaultAlwaysAdaptedPopupListProvider
                    popupListProvider = mAlwaysAdaptedPopupListDataProvider;
                    if (popupListProvider != null)
                        popupListProvider.FillActualDatas(controlTypeName, controlTypeWithPropertyName);
                    break;
                case 1: // DefaultCommonPopupListProvider
                    popupListProvider = mCommonPopupListDataProvider;
                    break;
                case 2: // DefaultFBMethodCallPopupListProvider is only used by function metho call panel type.
                    popupListProvider = mMethodCallPopupListDataProvider;
                    break;
            }
            return popupListProvider;
        }

        public SymbolConfiguration GetSymbolConfigForPopupListItem(Vector.PopupList.Data.PopupListItem item)
        {
            // Only symbol list items can be converted. A failed conversion shows the not-supported
            // message and returns null.
            Vector.PopupList.Data.SymbolListItem symbolListItem = item as Vector.PopupList.Data.SymbolListItem;
            if (symbolListItem == null)
                return null;
            SymbolConfiguration config = GetSymbolConfiguration(symbolListItem.SymbolSelectionItem);
            if (config == null)
            {
                string message = GlobalStringResources.SymbolTypeIsNotSupported + "\n" + GlobalStringResources.SymbolTypeIsNotSupported2;
                MessageBox.Show(message, "Panel Designer", MessageBoxButtons.OK, MessageBoxIcon.Information); 
            }
            return config;
        }

        /// <summary>
        /// Returns null for every input.
        /// </summary>
        public SymbolConfiguration GetSymbolConfigForPopupListItem(string text, SymbolConfiguration lastSymbolConfiguration)
        {
            return null;
        }

        /// <summary>
        /// Switches symbol type from basic to array element, because of item index setting from PopupList is not a property of items selection.
        /// </summary>
        /// <param name="item"></param>
        public void UpdateToArrayElement(Vector.PopupList.Data.PopupListItem item)
        {
            // Only integer and float array items are changed: their BusType is set to None.
            Vector.PopupList.Data.SymbolListItem symbolListItem = item as Vector.PopupList.Data.SymbolListItem;
            if (symbolListItem == null)
                return;
            SymbolSelectionItem symbolSelectionItem = symbolListItem.SymbolSelectionItem;
            if (symbolSelectionItem == null)
                return;
            if (symbolSelectionItem.VariableType == SymbolVariableType.IntegerArray ||
                symbolSelectionItem.VariableType == SymbolVariableType.FloatArray)
            {
                symbolSelectionItem.BusType = BusType.None;
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Clears all sources first, because RemoveDatabases uses the controls and the COMdbLib
        /// access. It then detaches the dialog handlers and disposes the components. Removing a
        /// handler through a new delegate works because delegates compare equal by target and
        /// method.
        /// </summary>
        void IDisposable.Dispose()
        {
            RemoveDatabases();
            if (m_SymbolSelection != null)
            {
                m_SymbolSelection.DialogApplied -= new DialogAppliedEventHandler(m_SymbolSelection_DialogApplied);
                m_SymbolSelection.HelpRequest -= new EventHandler(m_SymbolSelection_HelpRequest);
            }
            m_DBLibAccess.Dispose();
            m_DBLibAccess = null;
            m_SymbolSelection.Dispose();
            m_SymbolSelection = null;
            m_SymbolExplorer.Dispose();
            m_SymbolExplorer = null;
            if (mCommonPopupListDataProvider != null)
                mCommonPopupListDataProvider.Dispose();
            mCommonPopupListDataProvider = null;
            if (mAlwaysAdaptedPopupListDataProvider != null)
                mAlwaysAdaptedPopupListDataProvider.Dispose();
            mAlwaysAdaptedPopupListDataProvider = null;
            if (mMethodCallPopupListDataProvider != null)
                mMethodCallPopupListDataProvider.Dispose();
            mMethodCallPopupListDataProvider = null;
        }

        #endregion
        #endregion
        #region Private members

        /// <summary>
        /// The symbol selection dialog (including the symbol explorer control).
        /// </summary>
        private SymbolSelectionDialog m_SymbolSelection = null;
        
        /// <summary>
        /// The symbol selection control with context menu for own usage in panel editors.
        /// </summary>
        private SymbolSelectionControl m_SymbolExplorer = null;
        /// <summary>
        /// The flag if symbol explorer has already opened yet and is now selectable by user.
        /// </summary>
        private bool m_SymbolExplorerOpenedYet = false;
        /// <summary>
        /// The filter for symbol explorer items
        /// </summary>
        private Vector.CANalyzer.Panels.Common.SymbolTypes mExplorerFilter = 0;
        /// <summary>
        /// The configured network name / channel pairs.
        /// </summary>
        private Dictionary<string, string> m_NetworkChannels = new Dictionary<string,string>();
		/// <summary>
		/// Network namesspace assigned to its database.
		/// </summary>
        private Dictionary<string, List<DatabaseInfo.Network>> m_DatabaseNetworks = new Dictionary<string,List<DatabaseInfo.Network>>();
        /// <summary>
		/// Configured diagnostic accesses.
		/// </summary>
		private Dictionary<string, Dictionary<string, SymbolAccess>> m_DiagnosticsDefinition = new Dictionary<string, Dictionary<string, SymbolAccess>>();
        /// <summary>
        /// The configured sysvar namespaces.
        /// </summary>
        private List<INamespace> m_SysVarNamespaces = new List<INamespace>();
        /// <summary>
		/// Configured Networks.
		/// </summary>
		private List<string> m_Networks = new List<string>();
        /// <summary>
        /// PopupListDataProvider for all signals
        /// </summary>
        SymbolsPopupListDataProvider mCommonPopupListDataProvider = null;
        /// <summary>
        /// PopupListDataProvider for function bus method calls.
        /// </summary>
        SymbolsPopupListDataProvider mMethodCallPopupListDataProvider = null;
        /// <summary>
        /// PopupListDataProvider that is adapted to the control type on each request.
        /// </summary>
        SymbolsPopupListDataProvider mAlwaysAdaptedPopupListDataProvider = null;
        /// <summary>
        /// Show only networks of loaded databases.
        /// </summary>
        private bool m_ShowNetworks = false;
        /// <summary>
        /// The database manager.
        /// </summary>
        private DBLibAccess m_DBLibAccess = null;
        /// <summary>
        /// Maps control type names to popup provider indexes; FillProviderIndexDictionary fills it
        /// once.
        /// </summary>
        private Dictionary<string, int> mSymbolDataTypeName2IndexOfProviderList = new Dictionary<string,int>();
        /// <summary>
        /// Backing field of ConfigContainsDiagnosticParameters. IsSymbolTypeAvailable reads it
        /// directly, without going through the property.
        /// </summary>
        private bool mConfigContainsDiagnosticParameters = false;
        /// <summary>
        /// Backing field of ConfigContainsFunctionBusValues, changed through the property so the
        /// explorer and popup types follow it.
        /// </summary>
        private bool mConfigContainsFunctionBusValues = false;
        /// <summary>
        /// Custom system variable icons as bitmaps, indexed by CustomIconIndex in GetCustomImage.
        /// </summary>
        private List<Image> mCustomTypeImageList = new List<Image>();
        #endregion

    }
}
