/*
 * Checks how the symbol provider finds symbols in the loaded sources: network resolution for
 * signals, the node filter, data type comparison for current and stored configurations, system
 * variable members and array elements, function bus values by kind, and service signals. The last
 * test builds its own Host from files expected to fail, and checks the messages gathered through
 * ShowGlobalErrorMessage and that later lookups and loads still work.
 */
using System.IO;
using Vector.CANalyzer.Panels.Common;
using Xunit;
using SymbolDataTypes = Vector.CANalyzer.Panels.Common.SymbolDataTypes;

namespace Tests
{
    /// <summary>
    /// How symbols are looked up in the sources, and what an unknown symbol or an unreadable file gives.
    /// </summary>
    public class LookupTests
    {
        /// <summary>A configuration stored by an older version, which carries no data type.</summary>
        private class OldSignalConfiguration : SignalConfiguration
        {
            /// <summary>
            /// Fixes message EngineData in the "database" source on CAN1, channel 1; only the
            /// symbol name and data type vary.
            /// </summary>
            internal OldSignalConfiguration(string symbolName, SymbolDataTypes symbolDataType)
                : base(symbolName, "EngineData", "", "database", "CAN1", "1", symbolDataType)
            {
            }

            /// <summary>
            /// Serialises only a short prefix and the symbol name, with no data type.
            /// SymbolHasDatatypeOfDatabase is expected to accept such a configuration even when its
            /// type differs from the database's.
            /// </summary>
            public override string SerializationString
            {
                get { return "1;" + SymbolName; }
            }
        }

        /// <summary>
        /// Each row gives a network and a channel. An empty pair resolves, and so does "CAN1" by
        /// name. The unknown name "CAN9" resolves through channel "1", which Host.Loaded gives to
        /// CAN1, but not through "9". "FR1" is the FlexRay source's network, which does not hold
        /// this signal.
        /// </summary>
        [Theory]
        [InlineData("", "", true)]
        [InlineData("CAN1", "", true)]
        [InlineData("CAN9", "1", true)]
        [InlineData("CAN9", "9", false)]
        [InlineData("FR1", "", false)]
        public void ResolvesTheNetworkByNameThenChannel(string network, string channel, bool exists)
        {
            using (Host host = Host.Loaded())
            {
                Assert.Equal(exists, host.Provider.SymbolExists(new SignalConfiguration("Gear", "EngineData", "", "database", network, channel, SymbolDataTypes.Integer)));
            }
        }

        [Fact]
        public void FindsSignalsOnlyAtTheirNodes()
        {
            using (Host host = Host.Loaded())
            {
                // The Gear signal is expected under node "Dashboard" but not under "Brake".
                Assert.True(host.Provider.SymbolExists(new SignalConfiguration("Gear", "EngineData", "Dashboard", "database", "CAN1", "1", SymbolDataTypes.Integer)));
                Assert.False(host.Provider.SymbolExists(new SignalConfiguration("Gear", "EngineData", "Brake", "database", "CAN1", "1", SymbolDataTypes.Integer)));
                // Speed is not a signal of EngineData on this network, whatever node is given.
                Assert.False(host.Provider.SymbolExists(new SignalConfiguration("Speed", "EngineData", "", "database", "CAN1", "1", SymbolDataTypes.Integer)));
            }
        }

        [Fact]
        public void ComparesTheDataTypeOnlyForCurrentConfigurations()
        {
            using (Host host = Host.Loaded())
            {
                SymbolDataTypes dataType;
                Assert.True(host.Provider.SymbolHasDatatypeOfDatabase(new SignalConfiguration("Gear", "EngineData", "", "database", "CAN1", "1", SymbolDataTypes.Integer), out dataType));
                // A Float configuration for an integer signal fails, and the out value reports the
                // database's type, Integer.
                Assert.False(host.Provider.SymbolHasDatatypeOfDatabase(new SignalConfiguration("Gear", "EngineData", "", "database", "CAN1", "1", SymbolDataTypes.Float), out dataType));
                Assert.Equal(SymbolDataTypes.Integer, dataType);
                // The stored configuration carries no data type, so the check passes and reports
                // the configuration's own Float.
                Assert.True(host.Provider.SymbolHasDatatypeOfDatabase(new OldSignalConfiguration("Gear", SymbolDataTypes.Float), out dataType));
                Assert.Equal(SymbolDataTypes.Float, dataType);
                // A function bus method configuration with an unknown name is still expected to
                // pass this check.
                Assert.True(host.Provider.SymbolHasDatatypeOfDatabase(new FunctionBusMethodConfiguration("Unknown", "Chassis", FBSymbolVeType.FuncResult, SymbolDataTypes.FunctionBus_Method), out dataType));
            }
        }

        [Fact]
        public void ResolvesSystemVariablesMembersAndArrayElements()
        {
            using (Host host = Host.Loaded())
            {
                string structName;
                // Index -1 asks for the whole variable, so Samples is an integer array, while
                // index 1 names one integer element and index 4 lies past the end.
                Assert.Equal(SymbolDataTypes.IntegerArray, host.Provider.GetSysVarSymbolDataType("Engine", "Samples", -1, out structName));
                Assert.Equal(SymbolDataTypes.Integer, host.Provider.GetSysVarSymbolDataType("Engine", "Samples", 1, out structName));
                Assert.Equal(SymbolDataTypes.None, host.Provider.GetSysVarSymbolDataType("Engine", "Samples", 4, out structName));
                // Speed is not an array, so any element index gives None.
                Assert.Equal(SymbolDataTypes.None, host.Provider.GetSysVarSymbolDataType("Engine", "Speed", 0, out structName));
                // An empty namespace finds Counter, while "Geo" does not.
                Assert.Equal(SymbolDataTypes.Integer, host.Provider.GetSysVarSymbolDataType("", "Counter", -1, out structName));
                Assert.Equal(SymbolDataTypes.None, host.Provider.GetSysVarSymbolDataType("Geo", "Counter", -1, out structName));
                // Members are looked up by name: y is a float, z does not exist, and index 0 on
                // the non-array Position gives None.
                Assert.Equal(SymbolDataTypes.Float, host.Provider.GetSysVarMemberSymbolDataType("Engine", "Position", "y", -1));
                Assert.Equal(SymbolDataTypes.None, host.Provider.GetSysVarMemberSymbolDataType("Engine", "Position", "z", -1));
                Assert.Equal(SymbolDataTypes.None, host.Provider.GetSysVarMemberSymbolDataType("Engine", "Position", "x", 0));
                string nested = Path.GetTempFileName();
                // Under the unnamed root, "Body" holds an empty "Door", and a separate top-level
                // "Door" holds Open.
                File.WriteAllText(nested, "<systemvariables><namespace name=''><namespace name='Body'><namespace name='Door'/></namespace>" +
                                          "<namespace name='Door'><variable name='Open' type='int'/></namespace></namespace></systemvariables>");
                host.AddSysVars(nested);
                // The qualified path "Body::Door" reaches the empty namespace, so Open is not
                // found there. It is found only through the top-level "Door", which is where it is
                // declared.
                Assert.Equal(SymbolDataTypes.None, host.Provider.GetSysVarSymbolDataType("Body::Door", "Open", -1, out structName));
                Assert.Equal(SymbolDataTypes.Integer, host.Provider.GetSysVarSymbolDataType("Door", "Open", -1, out structName));
            }
        }

        [Fact]
        public void ResolvesFunctionBusValuesByKind()
        {
            using (Host host = Host.Loaded())
            {
                bool isUnsigned = false;
                // The port kind selects what is looked up: a property's value, a function
                // parameter or result member, or a caller parameter, each with its own data type.
                Assert.Equal(SymbolDataTypes.LargeUnsignedInteger, host.Provider.GetFunctionBusPortSymbolDataType(FBSymbolVeType.Property, "Chassis", "Mileage", "", ref isUnsigned));
                Assert.Equal(SymbolDataTypes.String, host.Provider.GetFunctionBusPortSymbolDataType(FBSymbolVeType.FuncParameter, "Chassis", "Calibrate", "Owner", ref isUnsigned));
                Assert.Equal(SymbolDataTypes.Float, host.Provider.GetFunctionBusPortSymbolDataType(FBSymbolVeType.FuncResult, "Chassis", "Calibrate", "ReturnValue", ref isUnsigned));
                Assert.Equal(SymbolDataTypes.Integer, host.Provider.GetFunctionBusPortSymbolDataType(FBSymbolVeType.CallerParameter, "Chassis", "Calibrate", "Target", ref isUnsigned));
                // A port on a nested object is found when the object path "Chassis::Monitor" and
                // the port name "Watch" are given separately.
                Assert.Equal(SymbolDataTypes.Integer, host.Provider.GetFunctionBusPortSymbolDataType(FBSymbolVeType.Signal, "Chassis::Monitor", "Watch", "", ref isUnsigned));
                // AccessStarted is expected to give Integer even for a port that does not exist.
                Assert.Equal(SymbolDataTypes.Integer, host.Provider.GetFunctionBusPortSymbolDataType(FBSymbolVeType.AccessStarted, "Chassis", "Unknown", "", ref isUnsigned));
                Assert.Equal(SymbolDataTypes.None, host.Provider.GetFunctionBusPortSymbolDataType(FBSymbolVeType.Signal, "Chassis", "Position", "Position.z", ref isUnsigned));
                // Mileage exists as a property, but asking for it as a Signal gives None, so the
                // kind must match the port.
                Assert.Equal(SymbolDataTypes.None, host.Provider.GetFunctionBusPortSymbolDataType(FBSymbolVeType.Signal, "Chassis", "Mileage", "", ref isUnsigned));
                // The same port is also found when its path is folded into the port name; asked
                // for as a method, it is not found.
                Assert.True(host.Provider.SymbolExists(new FunctionBusPortConfiguration("Monitor::Watch", "Chassis", "", FBSymbolVeType.Signal, SymbolDataTypes.Integer)));
                Assert.False(host.Provider.SymbolExists(new FunctionBusMethodConfiguration("Monitor::Watch", "Chassis", FBSymbolVeType.FuncResult, SymbolDataTypes.FunctionBus_Method)));
                // VehicleSpeed is not a method, so its parameter list cannot be filled.
                Assert.False(host.Provider.FillFunctionBusMethodParameterList(new FunctionBusMethodConfiguration("VehicleSpeed", "Chassis", FBSymbolVeType.FuncResult, SymbolDataTypes.FunctionBus_Method)));
                FunctionBusMethodConfiguration reset = new FunctionBusMethodConfiguration("Reset", "Chassis", FBSymbolVeType.FuncResult, SymbolDataTypes.FunctionBus_Method);
                Assert.True(host.Provider.FillFunctionBusMethodParameterList(reset));
                // Reset's parameters are filled, but it has no return parameter.
                Assert.Null(reset.ReturnParameter);
            }
        }

        /// <summary>
        /// Each row gives a method, an optional parameter path and whether the signal exists.
        /// Members of Zones are reached as "Zones.Count", and an unknown member or method does not
        /// exist.
        /// </summary>
        [Theory]
        [InlineData("Vents", "", true)]
        [InlineData("FanChanged", "Zones.Count", true)]
        [InlineData("FanChanged", "Zones.Level", true)]
        [InlineData("FanChanged", "Zones.Size", false)]
        [InlineData("Heating", "", false)]
        public void FindsServiceSignals(string method, string parameter, bool exists)
        {
            using (Host host = Host.Loaded())
            {
                Assert.Equal(exists, host.Provider.SymbolExists(new ServiceSignalConfiguration(parameter, method, 3, 7, "Body::Comfort::Climate", "ethernet", "Eth1", "3", SymbolDataTypes.Integer, 1)));
            }
        }

        [Fact]
        public void ReportsUnreadableFilesAndKeepsWorking()
        {
            // A temporary file with text that is not a valid source of either kind.
            string garbage = Path.GetTempFileName();
            File.WriteAllText(garbage, "not a file of any kind");
            // Each of the three loads names a file expected to fail to load. The database alias is
            // "missing", which later calls use.
            using (Host host = new Host().AddDatabase("missing.xml", "CAN1", "1").AddSysVars("missing.vsysvar").AddFunctionBus("missing.xml"))
            {
                host.AddFunctionBus(garbage).AddSysVars(garbage).AddSysVars("variables.vsysvar");

                // Six loads give four messages, in order. The first names the system variable
                // file, so the failed database load adds no message ahead of it. The function bus
                // failures follow: not found, then invalid format. The fourth, from the unreadable
                // system variable file, is not checked.
                Assert.Equal(4, host.Errors.Count);
                Assert.Contains("missing.vsysvar", host.Errors[0]);
                Assert.Contains("FILE_NOT_FOUND", host.Errors[1]);
                Assert.Contains("INVALID_FORMAT", host.Errors[2]);
                Assert.False(host.Provider.SymbolExists(new SignalConfiguration("Gear", "EngineData", "", "missing", "CAN1", "1", SymbolDataTypes.Integer)));
                // Even for a database that failed to load, a signal's data type is expected to
                // come back as Float rather than None.
                Assert.Equal(SymbolDataTypes.Float, host.Provider.GetSignalSymbolDataType("missing", "CAN1", "", "", "EngineData", "Gear"));
                Assert.Null(host.Provider.GetDefaultDatabaseSettings(new SignalConfiguration("Gear", "EngineData", "", "missing", "CAN1", "1", SymbolDataTypes.Integer)));
                // A null configuration must give null rather than throw.
                Assert.Null(host.Provider.GetDefaultDatabaseSettings(null));
                // The system variable file loaded after all the failures still works, so an
                // earlier failure leaves the provider usable.
                Assert.True(host.Provider.SymbolExists(new SystemVariableConfiguration("Speed", "Engine", SymbolDataTypes.Integer, -1)));
            }
        }
    }
}
