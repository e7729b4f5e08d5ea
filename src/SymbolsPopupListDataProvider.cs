/*
 * Supplies the symbol pop-up list used in the panel designer and narrows it to what a given
 * control property can bind to. FillActualDatas looks up the supported symbol types and data types
 * by control name and passes them to FilterItems. FilterItems drops function-bus and diagnostics
 * categories the configuration lacks, converts the panel flags into the pop-up list's own flags,
 * and sets the visibility options. All option changes are made between SuspendUpdate and
 * ResumeUpdate. Tooltips show a symbol's full name.
 */
namespace Vector.CANalyzer.Panels
{
  using System;
  using System.Windows.Forms;
  using Vector.CANoe.FunctionBus;

  using Vector.CANalyzer;
  using Vector.Diagnostics;
  using Vector.CANalyzer.DataExchange;

  using Vector.SymbolSelection.Controls;

  using Vector.PopupList.Data;
  using SymbolTypes = Vector.SymbolSelection.Controls.SymbolTypes;

  namespace Design
  {
    // --------------------------------
    // SymbolsPopupListDataProvider
    // -------------------------------- 

    internal class SymbolsPopupListDataProvider : SymbolListDataProvider
    {
      // ------------
      // Constructors
      // ------------ 

      internal SymbolsPopupListDataProvider(SymbolSelectionDialog dlg)
      {
        // Connects the provider to the selection dialog before any filtering is applied.
        AdviseSymbolSelectionDialog(dlg);
      } // SymbolsPopupListDataProvider


      /// <summary>
      /// Hides the base class member of the same name with new, so callers get this version only
      /// through this class or by static call. Each panel flag maps to one or more pop-up list
      /// flags, and unknown bits are dropped.
      /// </summary>
      new public static SymbolTypes ConvertCommonSymbolType2PopupListSymbolType(Vector.CANalyzer.Panels.Common.SymbolTypes symbolTypes)
      {
        SymbolTypes symbolTypes_ret = 0;

        if ((symbolTypes & Vector.CANalyzer.Panels.Common.SymbolTypes.Signals) != 0)
          symbolTypes_ret |= SymbolTypes.Signals;

        if ((symbolTypes & Vector.CANalyzer.Panels.Common.SymbolTypes.EnvVars) != 0)
          symbolTypes_ret |= SymbolTypes.EnvVars;

        // Both the normal and the analyser-local system variable flags map to the same SysVars
        // flag.
        if (((symbolTypes & Vector.CANalyzer.Panels.Common.SymbolTypes.SysVars) != 0) || ((symbolTypes & Vector.CANalyzer.Panels.Common.SymbolTypes.SysVarsAnlyzLocal) != 0))
          symbolTypes_ret |= SymbolTypes.SysVars;

        if ((symbolTypes & Vector.CANalyzer.Panels.Common.SymbolTypes.Messages) != 0)
          symbolTypes_ret |= SymbolTypes.Messages;
        
        // A single diagnostics flag turns on all four diagnostics categories of the pop-up list.
        if ((symbolTypes & Vector.CANalyzer.Panels.Common.SymbolTypes.DiagRequestPrimitives) != 0)
        {
          symbolTypes_ret |= SymbolTypes.DiagRequestPrimitives;
          symbolTypes_ret |= SymbolTypes.DiagResponsePrimitives;
          symbolTypes_ret |= SymbolTypes.DiagServices;
          symbolTypes_ret |= SymbolTypes.DiagRequests;
        }

        if ((symbolTypes & Vector.CANalyzer.Panels.Common.SymbolTypes.FunctionVariables) != 0)
        {
          symbolTypes_ret |= SymbolTypes.FBVar;
        }

        if ((symbolTypes & Vector.CANalyzer.Panels.Common.SymbolTypes.FunctionParameters) != 0)
        {
          symbolTypes_ret |= SymbolTypes.FBDiagnosticsParameters;
        }

        return symbolTypes_ret;
      } // ConvertCommonSymbolType2PopupListSymbolType


      /// <summary>
      /// Turns panel symbol type and data type masks into the pop-up list options.
      /// </summary>
      public void FilterItems(Vector.CANalyzer.Panels.Common.SymbolTypes symbolTypes, Vector.CANalyzer.Panels.Common.SymbolDataTypes symbolDataTypes)
      {
        bool hasConfig = false;
        bool hasDiagnostic = false;

        // Defers list refreshes until ResumeUpdate at the end, so the many option changes below
        // are applied as one.
        SuspendUpdate();

        Vector.CANalyzer.Panels.Common.ISymbolProviderService pLinkageService = Vector.CANalyzer.Panels.Common.ServiceContainer.Instance().SymbolProviderService;
        if (pLinkageService != null)
        {
          // With no symbol provider service, both flags stay false and all function-bus and
          // diagnostics categories are removed.
          pLinkageService.ContainConfigDiagnosticFunctionBus(out hasDiagnostic, out hasConfig);
        }
        // No function variables or parameters supported at all?
        if (!hasConfig && ((symbolTypes & Vector.CANalyzer.Panels.Common.SymbolTypes.FunctionVariables) != 0))
        {
          // XOR clears the bit only because the check above ensures it is set; without that check
          // a cleared bit would be turned on.
          symbolTypes ^= Vector.CANalyzer.Panels.Common.SymbolTypes.FunctionVariables;
        }

        // Without diagnostics, function parameters and diagnostic request primitives are removed
        // in the same guarded XOR way.
        if (!hasDiagnostic)
        {
          if ((symbolTypes & Vector.CANalyzer.Panels.Common.SymbolTypes.FunctionParameters) != 0)
            symbolTypes ^= Vector.CANalyzer.Panels.Common.SymbolTypes.FunctionParameters;

          if ((symbolTypes & Vector.CANalyzer.Panels.Common.SymbolTypes.DiagRequestPrimitives) != 0)
            symbolTypes ^= Vector.CANalyzer.Panels.Common.SymbolTypes.DiagRequestPrimitives;
        }

        SelectableSymbolTypes = SymbolsPopupListDataProvider.ConvertCommonSymbolType2PopupListSymbolType(symbolTypes);

        // The check uses the converted flags, so it is true only when diagnostics stayed allowed.
        // Function-bus entries are then limited to consumer-side diagnostic requests.
        if ((SelectableSymbolTypes & SymbolTypes.DiagRequestPrimitives) == SymbolTypes.DiagRequestPrimitives)
        {
          Options.VisibleFunctionBusFEPRoles = FunctionBusFEPRoles.Consumer;
          Options.VisibleFunctionBusFEPTypes = FunctionBusFEPTypes.DiagRequestServices;
        }
        else
        {
          // Otherwise every role and the listed entry-point types are visible.
          Options.VisibleFunctionBusFEPRoles = FunctionBusFEPRoles.Consumer | FunctionBusFEPRoles.Provider | FunctionBusFEPRoles.ConsumerForBus | FunctionBusFEPRoles.ProviderForBus;
          Options.VisibleFunctionBusFEPTypes = FunctionBusFEPTypes.DiagResponseServices | FunctionBusFEPTypes.DiagRequestServices | FunctionBusFEPTypes.ConfigSyncPoints | FunctionBusFEPTypes.RTETaskEntryPoint | FunctionBusFEPTypes.FBDiagnosticSyncPoints;
        }

        // These five data-type filters start empty and are built up only from the requested data
        // types, so an empty symbolDataTypes hides all values of these kinds.
        Options.VisibleSignalDataTypes = 0;
        Options.VisibleEnvVarDataTypes = 0;
        Options.VisibleSysVarDataTypes = 0;
        Options.VisibleFunctionBusVEDataTypes = 0;
        Options.VisibleDiagnosticsParameterDataTypes = 0;

        // Integer and EnumValue both add Digitial for signals and environment variables, and
        // Physical for function-bus values.
        if ((symbolDataTypes & Vector.CANalyzer.Panels.Common.SymbolDataTypes.Integer) == Vector.CANalyzer.Panels.Common.SymbolDataTypes.Integer)
        {
          Options.VisibleSignalDataTypes |= SignalDataTypes.Digitial;
          Options.VisibleEnvVarDataTypes |= EnvVarDataTypes.Digitial;
          Options.VisibleSysVarDataTypes |= SysVarDataTypes.Int | SysVarDataTypes.Long;
          Options.VisibleFunctionBusVEDataTypes |= FunctionBusVEDataTypes.Physical;
          Options.VisibleDiagnosticsParameterDataTypes |= DiagnosticsParameterDataTypes.Digital;
        }
        if ((symbolDataTypes & Vector.CANalyzer.Panels.Common.SymbolDataTypes.EnumValue) == Vector.CANalyzer.Panels.Common.SymbolDataTypes.EnumValue)
        {
          Options.VisibleSignalDataTypes |= SignalDataTypes.Digitial;
          Options.VisibleEnvVarDataTypes |= EnvVarDataTypes.Digitial;
          Options.VisibleSysVarDataTypes |= SysVarDataTypes.Enum;
          Options.VisibleFunctionBusVEDataTypes |= FunctionBusVEDataTypes.Physical;
          Options.VisibleDiagnosticsParameterDataTypes |= DiagnosticsParameterDataTypes.Enum;
        }
        if ((symbolDataTypes & Vector.CANalyzer.Panels.Common.SymbolDataTypes.FloatingPoint) == Vector.CANalyzer.Panels.Common.SymbolDataTypes.FloatingPoint)
        {
          Options.VisibleSignalDataTypes |= SignalDataTypes.Float;
          Options.VisibleEnvVarDataTypes |= EnvVarDataTypes.Float;
          Options.VisibleSysVarDataTypes |= SysVarDataTypes.Double;
          Options.VisibleFunctionBusVEDataTypes |= FunctionBusVEDataTypes.Value;
          Options.VisibleDiagnosticsParameterDataTypes |= DiagnosticsParameterDataTypes.Float;
        }
        if ((symbolDataTypes & Vector.CANalyzer.Panels.Common.SymbolDataTypes.String) == Vector.CANalyzer.Panels.Common.SymbolDataTypes.String)
        {
          Options.VisibleSignalDataTypes |= SignalDataTypes.String;
          Options.VisibleEnvVarDataTypes |= EnvVarDataTypes.String;
          Options.VisibleSysVarDataTypes |= SysVarDataTypes.String;
          Options.VisibleFunctionBusVEDataTypes |= FunctionBusVEDataTypes.String;
          Options.VisibleDiagnosticsParameterDataTypes |= DiagnosticsParameterDataTypes.String;
        }
        if ((symbolDataTypes & Vector.CANalyzer.Panels.Common.SymbolDataTypes.Data) == Vector.CANalyzer.Panels.Common.SymbolDataTypes.Data)
        {
          Options.VisibleSysVarDataTypes |= SysVarDataTypes.Data;
          Options.VisibleFunctionBusVEDataTypes |= FunctionBusVEDataTypes.Data;
          Options.VisibleDiagnosticsParameterDataTypes |= DiagnosticsParameterDataTypes.Data;
        }
        // Table, like Data, shows function-bus values of type Data.
        if ((symbolDataTypes & Vector.CANalyzer.Panels.Common.SymbolDataTypes.Table) == Vector.CANalyzer.Panels.Common.SymbolDataTypes.Table)
        {
          Options.VisibleSysVarDataTypes |= SysVarDataTypes.Table;
          Options.VisibleFunctionBusVEDataTypes |= FunctionBusVEDataTypes.Data;
          Options.VisibleDiagnosticsParameterDataTypes |= DiagnosticsParameterDataTypes.Table;
        }
        // Boolean maps to Physical for environment variables and to Enum for function-bus values.
        if ((symbolDataTypes & Vector.CANalyzer.Panels.Common.SymbolDataTypes.Boolean) == Vector.CANalyzer.Panels.Common.SymbolDataTypes.Boolean)
        {
          Options.VisibleSignalDataTypes |= SignalDataTypes.Boolean;
          Options.VisibleEnvVarDataTypes |= EnvVarDataTypes.Physical;
          Options.VisibleSysVarDataTypes |= SysVarDataTypes.Bool;
          Options.VisibleFunctionBusVEDataTypes |= FunctionBusVEDataTypes.Enum;
          Options.VisibleDiagnosticsParameterDataTypes |= DiagnosticsParameterDataTypes.Bool;
        }
        if ((symbolDataTypes & Vector.CANalyzer.Panels.Common.SymbolDataTypes.ErrorInfo) == Vector.CANalyzer.Panels.Common.SymbolDataTypes.ErrorInfo)
        {
          Options.VisibleSysVarDataTypes |= SysVarDataTypes.ErrorInfo;
          Options.VisibleFunctionBusVEDataTypes |= FunctionBusVEDataTypes.Enum;
          Options.VisibleDiagnosticsParameterDataTypes |= DiagnosticsParameterDataTypes.ErrorInfo;
        }
        if ((symbolDataTypes & Vector.CANalyzer.Panels.Common.SymbolDataTypes.Timestamp) == Vector.CANalyzer.Panels.Common.SymbolDataTypes.Timestamp)
        {
          Options.VisibleSysVarDataTypes |= SysVarDataTypes.Timestamp;
          Options.VisibleFunctionBusVEDataTypes |= FunctionBusVEDataTypes.Enum;
          Options.VisibleDiagnosticsParameterDataTypes |= DiagnosticsParameterDataTypes.Timestamp;
          // This filter is only ever OR'd in this method and not reset above, so bits set by
          // earlier calls remain.
          Options.VisibleFBTimestampTypes |= FBTimestampTypes.ServiceEnter | FBTimestampTypes.ServiceTerminate | FBTimestampTypes.TaskInputVCALC | FBTimestampTypes.TaskOutputVCALC;
        }
        if ((symbolDataTypes & Vector.CANalyzer.Panels.Common.SymbolDataTypes.Health) == Vector.CANalyzer.Panels.Common.SymbolDataTypes.Health)
        {
          Options.VisibleSysVarDataTypes |= SysVarDataTypes.Health;
          Options.VisibleFunctionBusVEDataTypes |= FunctionBusVEDataTypes.Enum;
          Options.VisibleDiagnosticsParameterDataTypes |= DiagnosticsParameterDataTypes.Health;
        }

        // The options from here on are fixed and do not depend on the requested types.
        Options.VisibleDiagnosticsPrimitiveTypes = DiagnosticsPrimitiveTypes.ConstraintCodeSyntax |
                                                   DiagnosticsPrimitiveTypes.ConstraintCodeSemantic |
                                                   DiagnosticsPrimitiveTypes.ConstraintCodeOther;

        Options.VisibleBusTypes = BusTypes.CAN |
                                  BusTypes.LIN |
                                  BusTypes.MOST |
                                  BusTypes.FlexRay |
                                  BusTypes.Algorithmic;

        Options.VisibleEnvVarAccessTypes = EnvVarAccessTypes.Writable | EnvVarAccessTypes.Readable;

        Options.VisibleSysVarAnlyzLocalModes = SysVarAnlyzLocalModes.Simulation |
                                               SysVarAnlyzLocalModes.UserVariable |
                                               SysVarAnlyzLocalModes.UserConstant;

        Options.VisibleSysVarAccessTypes = SysVarAccessTypes.Readable |
                                           SysVarAccessTypes.Writable;

        // Symbols without a sending node are listed too.
        Options.ShowSymbolsWithoutTxNode = true;

        // Applies all option changes made since SuspendUpdate in one refresh.
        ResumeUpdate();
      } // FilterItems


      /// <summary>
      /// The two arguments are lookup keys: the control type name selects the symbol types and the
      /// control-with-property name selects the data types.
      /// </summary>
      public void FillActualDatas(string controlTypeName, string controlTypeWithPropertyName)
      {
        // get allowed symbol types for control type
        Vector.CANalyzer.Panels.Common.SymbolTypes pSymbolTypes = Vector.CANalyzer.Panels.Common.Utility.GetSupportedSymbolTypes(controlTypeName);

        // get allowed symbol data types for control type with property
        Vector.CANalyzer.Panels.Common.SymbolDataTypes pSymbolDataTypes = Vector.CANalyzer.Panels.Common.Utility.GetSupportedSymbolDataTypes(controlTypeWithPropertyName);

        // filter items
        FilterItems(pSymbolTypes, pSymbolDataTypes);
      } // FillActualDatas


      protected override void OnItemToolTipTextNeeded(PopupListItemToolTipTextNeededEventArgs e)
      {
        // Only symbol items that carry a selection item get a tooltip; others keep whatever text
        // the event args already have.
        if (e.Item is SymbolListItem && (e.Item as SymbolListItem).SymbolSelectionItem != null)
          e.ToolTipText = (e.Item as SymbolListItem).SymbolSelectionItem.FullName;
      }
    } // SymbolsPopupListDataProvider
  }
}
