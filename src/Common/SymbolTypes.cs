using System;

namespace Vector.CANalyzer.Panels.Common
{
    /// <summary>
    /// The kinds of symbols a control can be bound to. Names of the same kind share one value.
    /// </summary>
    [Flags]
    public enum SymbolTypes
    {
        None = 0,
        UnknownSymbol = None,
        Signal = 0x1,
        Signals = Signal,
        BusMessage = Signal,
        EnvironmentVariable = 0x2,
        EnvVars = EnvironmentVariable,
        SingleEnvVar = EnvironmentVariable,
        SysVar = 0x4,
        SysVars = SysVar,
        SingleSysVar = SysVar,
        SysVarMessage = SysVar,
        SysVarMember = 0x8,
        SysVarMsgElement = SysVarMember,
        Message = 0x10,
        Messages = Message,
        ECU = 0x20,
        Node = ECU,
        Label = 0x40,
        DiagnosticParameter = 0x80,
        Args = 0x100,
        SysVarsAnlyzLocal = 0x200,
        DiagRequestPrimitives = 0x400,
        FunctionParameters = 0x800,
        SignalVariable = 0x1000,
        FunctionVariableConsumerSideInsideVE = 0x2000,
        FunctionBus_Port = 0x4000,
        FunctionVariable = FunctionBus_Port,
        FunctionVariables = FunctionBus_Port,
        FunctionBus_Method = 0x8000,
        FunctionBus = FunctionBus_Port | FunctionBus_Method,
        ServiceSignal = 0x10000,
        Service = ServiceSignal
    }

    /// <summary>
    /// The data types of symbols.
    /// </summary>
    [Flags]
    public enum SymbolDataTypes
    {
        None = 0,
        Unknown = None,
        Integer = 0x1,
        Float = 0x2,
        FloatingPoint = Float,
        String = 0x4,
        Data = 0x8,
        EnumValue = 0x10,
        Boolean = 0x20,
        Table = 0x40,
        ErrorInfo = 0x80,
        Timestamp = 0x100,
        Health = 0x200,
        LargeUnsignedInteger = 0x400,
        IntegerArray = 0x800,
        FloatArray = 0x1000,
        FunctionBus_Method = 0x2000
    }

    /// <summary>
    /// The value entity type of a function bus symbol.
    /// </summary>
    public enum FBSymbolVeType
    {
        Signal = 0,
        ClientError,
        Property,
        PropertyReadError,
        FuncResult,
        FuncParameter,
        CallerParameter,
        Signalpart,
        PDU,
        AccessStarted,
        AccessStopped,
        AccessStartValueChanged,
        Ready,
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

    /// <summary>
    /// How a control shows the value of a symbol.
    /// </summary>
    public enum SymbolCategories
    {
        SymbolCategoryInteger,
        SymbolCategoryFloat,
        SymbolCategoryString,
        SymbolCategoryData,
        SymbolCategoryEnumeration,
        SymbolCategoryLogic,
        SymbolCategoryIntegerArray,
        SymbolCategoryFloatArray
    }

    /// <summary>
    /// Which alarm values a control shows.
    /// </summary>
    public enum AlarmValuesType
    {
        None,
        ValuesOnly,
        ValuesOnlyOnView,
        ExceededOrLowerWarningLimits
    }

    /// <summary>
    /// The application that hosts the panel designer.
    /// </summary>
    public enum HostApplications
    {
        Measurement,
        Trace
    }

    /// <summary>
    /// Help topics of the panel designer.
    /// </summary>
    public enum HelpIDs
    {
        SYMBOLSELECTION_DIALOG
    }
}
