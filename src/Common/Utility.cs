/*
 * Maps panel control type names to the symbol kinds and data types they accept. Both lookups first
 * check the part before the first underscore against a fixed name list, and return None for null
 * or unlisted names. The function method control takes only function bus methods, every other
 * listed control takes the value symbol kinds, and the data types depend on the control.
 */
using System;

namespace Vector.CANalyzer.Panels.Common
{
    /// <summary>
    /// Tells which symbols the panel controls take.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// Combined value 0x1408F: signals, environment variables, system variables, system
        /// variable members, diagnostic parameters, service signals and function bus ports.
        /// </summary>
        private const SymbolTypes cValueSymbolTypes = SymbolTypes.Signal | SymbolTypes.EnvironmentVariable |
                                                      SymbolTypes.SysVar | SymbolTypes.SysVarMember |
                                                      SymbolTypes.DiagnosticParameter | SymbolTypes.ServiceSignal |
                                                      SymbolTypes.FunctionBus_Port;
        /// <summary>
        /// Integer, Float and LargeUnsignedInteger, combined value 0x403.
        /// </summary>
        private const SymbolDataTypes cNumericDataTypes = SymbolDataTypes.Integer | SymbolDataTypes.Float |
                                                          SymbolDataTypes.LargeUnsignedInteger;

        /// <summary>
        /// Matching against this list is exact and case-sensitive, so a new control type must be
        /// listed here before either lookup accepts it.
        /// </summary>
        private static readonly string[] sControlTypeNames =
        {
            "AnalogGaugeControl", "CheckBoxControl", "ClinometerControl", "CompassControl", "LCDControl",
            "LEDControl", "MediaPlayerControl", "MeterControl", "ProgressBarControl", "RadioButtonControl",
            "SwitchControl", "TrackBarControl", "FunctionMethodControl", "ButtonControl", "ClockControl",
            "ComboBoxControl", "LEDBand", "PathControl", "VectorTabControl", "TextBoxControl",
            "HexEditorControl", "NumericUpDownControl"
        };

        /// <summary>
        /// The symbol kinds of a control type; an unknown name gives None.
        /// </summary>
        public static SymbolTypes GetSupportedSymbolTypes(string controlTypeName)
        {
            if (!IsControlType(controlTypeName))
                return SymbolTypes.None;
            if (controlTypeName == "FunctionMethodControl")
                return SymbolTypes.FunctionBus_Method;
            return cValueSymbolTypes;
        }

        /// <summary>
        /// The data types of a control type with property ("CompassControl_Speed"); an unknown name
        /// gives None.
        /// </summary>
        public static SymbolDataTypes GetSupportedSymbolDataTypes(string controlTypeWithPropertyName)
        {
            if (!IsControlType(controlTypeWithPropertyName))
                return SymbolDataTypes.None;
            // Only the part before the first underscore decides. "CompassControl_Speed" becomes
            // "CompassControl", which is not a case below and so gets the numeric types.
            // "TextBoxControl_Text" gets 0x407.
            switch (controlTypeWithPropertyName.Split('_')[0])
            {
                case "FunctionMethodControl":
                    return SymbolDataTypes.FunctionBus_Method;
                case "TextBoxControl":
                    return cNumericDataTypes | SymbolDataTypes.String;
                case "HexEditorControl":
                    return SymbolDataTypes.Data;
                case "PathControl":
                    return SymbolDataTypes.String;
            }
            return cNumericDataTypes;
        }

        private static bool IsControlType(string name)
        {
            // A null name returns false before Split is reached.
            return name != null && Array.IndexOf(sControlTypeNames, name.Split('_')[0]) >= 0;
        }
    }

    /// <summary>
    /// The texts the symbol provider shows.
    /// </summary>
    internal static class GlobalStringResources
    {
        /// <summary>
        /// {0} takes the file name and {1} the read error's message.
        /// </summary>
        internal const string ParPanelReadError = "The file '{0}' could not be read: {1}";
        internal const string SymbolTypeIsNotSupported = "The chosen symbol type is not supported.";
        internal const string SymbolTypeIsNotSupported2 = "Please choose a symbol of another type.";
    }
}
