/*
 * Checks the default display settings the symbol provider derives for signals, environment
 * variables, system variables, diagnostic parameters, service signals and function bus ports. Each
 * test builds a Host, which registers itself and a fresh provider on the shared service container,
 * asks for the defaults of one configuration and compares them with expected values. Summary
 * flattens the most-checked settings into one array, so a single Assert.Equal compares a whole row
 * and reports all of it on a mismatch.
 */
using System.Linq;
using Vector.CANalyzer.Panels.Common;
using Xunit;
using SymbolDataTypes = Vector.CANalyzer.Panels.Common.SymbolDataTypes;

namespace Tests
{
    /// <summary>
    /// The rules by which the default display settings follow from the sources.
    /// </summary>
    public class DefaultsTests
    {
        /// <summary>
        /// The order is category, minimum, maximum, step, decimal places, alarm display, and every
        /// expected array must follow it. Assert.Equal compares object arrays element by element
        /// with Equals, so bounds and steps must be written as doubles (0.0, not 0): a boxed int 0
        /// does not equal a boxed double 0.0.
        /// </summary>
        private static object[] Summary(DefaultDatabaseSettings settings)
        {
            return new object[] { settings.SymbolCategory, settings.Minimum, settings.Maximum, settings.Step, settings.DecimalPlaces, settings.AlarmDisplay };
        }

        /// <summary>
        /// Each row gives message, signal, expected category, minimum, maximum, step, decimal
        /// places and alarm display for a signal in the "database" source on CAN1, channel 1.
        /// </summary>
        [Theory]
        [InlineData("EngineData", "CoolantTemp", SymbolCategories.SymbolCategoryFloat, -40.0, 87.5, 0.5, 1, AlarmValuesType.ValuesOnlyOnView)]
        [InlineData("EngineData", "OilLow", SymbolCategories.SymbolCategoryLogic, 0.0, 1.0, 1.0, 0, AlarmValuesType.ValuesOnly)]
        [InlineData("EngineData", "Gear", SymbolCategories.SymbolCategoryEnumeration, 0.0, 3.0, 1.0, 0, AlarmValuesType.ValuesOnlyOnView)]
        [InlineData("EngineData", "Throttle", SymbolCategories.SymbolCategoryFloat, 5.0, 90.0, 0.1, 1, AlarmValuesType.ExceededOrLowerWarningLimits)]
        [InlineData("Trip", "FuelRate", SymbolCategories.SymbolCategoryFloat, 0.0, 50.0, 0.5, 0, AlarmValuesType.ValuesOnlyOnView)]
        [InlineData("Trip", "Odometer", SymbolCategories.SymbolCategoryInteger, 0.0, 0.0, 1.0, 0, AlarmValuesType.None)]
        public void SignalRangesStepsAndCategories(string message, string signal, SymbolCategories category, double min, double max,
                                                   double step, int decimals, AlarmValuesType alarm)
        {
            using (Host host = Host.Loaded())
            {
                // Every row passes Integer as the data type, yet the expected categories include
                // Float, Logic and Enumeration, so the category is expected to come from the
                // database and not from the configuration. The node is empty, and "database" is
                // the alias Host.AddDatabase takes from "database.xml".
                DefaultDatabaseSettings settings = host.Provider.GetDefaultDatabaseSettings(
                    new SignalConfiguration(signal, message, "", "database", "CAN1", "1", SymbolDataTypes.Integer));

                Assert.Equal(new object[] { category, min, max, step, decimals, alarm }, Summary(settings));
            }
        }

        [Fact]
        public void SmallSignalsWithoutRangeTakeTheirRawRange()
        {
            // A bare Host with no sample sources, so the temporary database is the only one
            // loaded.
            using (Host host = new Host())
            {
                // GetTempFileName creates an empty file, which the next line fills with a
                // one-frame database.
                string file = System.IO.Path.GetTempFileName();
                // S is a signed 4-bit raw value with factor 2 and offset 1 and no declared range.
                // Its raw range is -8..7, and raw * factor + offset gives -8 * 2 + 1 = -15 and 7 *
                // 2 + 1 = 15, which are the expected bounds. The expected step of 2 equals the
                // factor.
                System.IO.File.WriteAllText(file, "<database kind='CAN'><frame name='F'><signal name='S' type='integer' bits='4' signed='true' factor='2' offset='1'/>" +
                                                  "<signal name='T' type='string' bits='8'/></frame></database>");
                // Unlike Host.AddDatabase, this info string has no "Open*" prefix. The alias
                // "small" is the database name the configurations below use.
                DatabaseInfo info = new DatabaseInfo { DBInfoString = "DatabaseFile*" + file + "*", Alias = "small" };
                // The network is registered as CAN2 on channel 2, but the configurations pass an
                // empty network and channel. LookupTests shows that empty values still resolve.
                info.Networks.Add(new DatabaseInfo.Network { Name = "CAN2", Channel = "2" });
                host.Provider.AddDatabase(info);

                DefaultDatabaseSettings small = host.Provider.GetDefaultDatabaseSettings(new SignalConfiguration("S", "F", "", "small", "", "", SymbolDataTypes.Integer));
                // T is declared with type 'string', so a String category and raw value display are
                // expected.
                DefaultDatabaseSettings text = host.Provider.GetDefaultDatabaseSettings(new SignalConfiguration("T", "F", "", "small", "", "", SymbolDataTypes.String));

                // The category is Float even though S is declared as an integer, and the step and
                // bounds are the derived ones traced above.
                Assert.Equal(new object[] { SymbolCategories.SymbolCategoryFloat, -15.0, 15.0, 2.0, 0, AlarmValuesType.ValuesOnly }, Summary(small));
                Assert.Equal(SymbolCategories.SymbolCategoryString, text.SymbolCategory);
                Assert.True(text.RawValueDisplay);
            }
        }

        [Fact]
        public void EnvironmentVariableRules()
        {
            using (Host host = Host.Loaded())
            {
                // EnvIgnition comes from the "database" source and is expected as a writable
                // enumeration with bounds 0..1.
                DefaultDatabaseSettings ignition = host.Provider.GetDefaultDatabaseSettings(new EnvironmentVariableConfiguration("EnvIgnition", "database", SymbolDataTypes.Integer));
                // "other" is not an alias that Host.Loaded registers. Defaults are still expected
                // here: a read-only float with bounds -50..50, two decimal places and a single
                // unit.
                DefaultDatabaseSettings temperature = host.Provider.GetDefaultDatabaseSettings(new EnvironmentVariableConfiguration("EnvOutsideTemp", "other", SymbolDataTypes.Float));

                Assert.Equal(new object[] { SymbolCategories.SymbolCategoryEnumeration, 0.0, 1.0, 1.0, 0, AlarmValuesType.ValuesOnlyOnView }, Summary(ignition));
                Assert.False(ignition.ReadOnly);
                Assert.Equal(new object[] { SymbolCategories.SymbolCategoryFloat, -50.0, 50.0, 1.0, 2, AlarmValuesType.ValuesOnlyOnView }, Summary(temperature));
                Assert.True(temperature.ReadOnly);
                Assert.Equal("degC", temperature.UnitList.Single());
                // A string environment variable is expected to get only the String category; none
                // of its other settings are checked.
                Assert.Equal(SymbolCategories.SymbolCategoryString,
                             host.Provider.GetDefaultDatabaseSettings(new EnvironmentVariableConfiguration("EnvDisplayText", "database", SymbolDataTypes.String)).SymbolCategory);
            }
        }

        /// <summary>
        /// Each row gives a variable in namespace "Engine", an element index (-1 for the whole
        /// variable), the expected settings and whether it is read-only. Samples appears twice: as
        /// a whole it is an integer array with step 0, while element 3 is a plain integer with step
        /// 1.
        /// </summary>
        [Theory]
        [InlineData("Mode", -1, SymbolCategories.SymbolCategoryEnumeration, 0.0, 0.0, 1.0, 0, AlarmValuesType.None, true)]
        [InlineData("Temperature", -1, SymbolCategories.SymbolCategoryFloat, -40.0, 160.0, 2.0, 2, AlarmValuesType.ValuesOnlyOnView, false)]
        [InlineData("Samples", -1, SymbolCategories.SymbolCategoryIntegerArray, 0.0, 0.0, 0.0, 0, AlarmValuesType.None, false)]
        [InlineData("Samples", 3, SymbolCategories.SymbolCategoryInteger, 0.0, 0.0, 1.0, 0, AlarmValuesType.None, false)]
        [InlineData("Ratios", -1, SymbolCategories.SymbolCategoryFloatArray, 0.0, 0.0, 0.0, 0, AlarmValuesType.None, false)]
        [InlineData("Position", -1, SymbolCategories.SymbolCategoryData, 0.0, 0.0, 0.0, 0, AlarmValuesType.None, true)]
        public void SystemVariableRules(string name, int index, SymbolCategories category, double min, double max, double step, int decimals,
                                        AlarmValuesType alarm, bool readOnly)
        {
            using (Host host = Host.Loaded())
            {
                // The configuration always passes Integer as the data type, so the expected
                // category follows the variable's definition, not this argument.
                DefaultDatabaseSettings settings = host.Provider.GetDefaultDatabaseSettings(new SystemVariableConfiguration(name, "Engine", SymbolDataTypes.Integer, index));

                Assert.Equal(new object[] { category, min, max, step, decimals, alarm }, Summary(settings));
                Assert.Equal(readOnly, settings.ReadOnly);
                // Index 4 is asked for on every row, whether the variable is an array or not, and
                // must give null rather than defaults. For Samples, LookupTests shows that index 4
                // lies past the last element.
                Assert.Null(host.Provider.GetDefaultDatabaseSettings(new SystemVariableConfiguration(name, "Engine", SymbolDataTypes.Integer, 4)));
            }
        }

        [Fact]
        public void DiagnosticParameterRules()
        {
            using (Host host = Host.Loaded())
            {
                // Host.AddDiagnostics registers every description as ECU "Door", variant
                // "Door_Base", so this Position parameter is one the provider knows.
                DefaultDatabaseSettings position = host.Provider.GetDefaultDatabaseSettings(new DiagnosticParameterConfiguration("Position", "Door", "Door_Base", "ReadWindowPosition", "Response", "", SymbolDataTypes.Integer));
                DefaultDatabaseSettings history = host.Provider.GetDefaultDatabaseSettings(new DiagnosticParameterConfiguration("History", "Door", "Door_Base", "ReadWindowPosition", "Response", "", SymbolDataTypes.Integer));
                // ECU "Seat" with variant "Seat_Base" is never registered. Non-null defaults are
                // still expected: a read-only float with bounds 0..100 and two decimal places,
                // unlike the known parameter's integer with a "%" unit.
                DefaultDatabaseSettings unknownEcu = host.Provider.GetDefaultDatabaseSettings(new DiagnosticParameterConfiguration("Position", "Seat", "Seat_Base", "ReadWindowPosition", "Response", "", SymbolDataTypes.Integer));

                Assert.Equal(new object[] { SymbolCategories.SymbolCategoryInteger, 0.0, 100.0, 1.0, 0, AlarmValuesType.None }, Summary(position));
                Assert.Equal("%", position.UnitList.Single());
                // History is read through the same service as Position but is expected to be an
                // integer array.
                Assert.Equal(SymbolCategories.SymbolCategoryIntegerArray, history.SymbolCategory);
                Assert.Equal(new object[] { SymbolCategories.SymbolCategoryFloat, 0.0, 100.0, 1.0, 2, AlarmValuesType.None }, Summary(unknownEcu));
                Assert.True(unknownEcu.ReadOnly);
            }
        }

        /// <summary>
        /// Each row gives a service method, an optional parameter path, the data type stored in the
        /// configuration, and the expected category, bounds, step and decimal places. Every row
        /// uses the same service signal source on "ethernet", network Eth1, channel 3.
        /// </summary>
        [Theory]
        [InlineData("CabinTemp", "", SymbolDataTypes.Integer, SymbolCategories.SymbolCategoryFloat, 0.0, 0.0, 0.5, 1)]
        [InlineData("Mode", "", SymbolDataTypes.Integer, SymbolCategories.SymbolCategoryEnumeration, 1.0, 4.0, 0.0, 0)]
        [InlineData("Vents", "", SymbolDataTypes.Integer, SymbolCategories.SymbolCategoryInteger, 0.0, 0.0, 0.0, 0)]
        [InlineData("AutoOn", "", SymbolDataTypes.Integer, SymbolCategories.SymbolCategoryLogic, 0.0, 1.0, 0.0, 0)]
        [InlineData("Energy", "", SymbolDataTypes.LargeUnsignedInteger, SymbolCategories.SymbolCategoryInteger, 0.0, 0.0, 0.0, 0)]
        [InlineData("Torque", "", SymbolDataTypes.Integer, SymbolCategories.SymbolCategoryInteger, 0.0, 0.0, 0.0, 0)]
        [InlineData("FanChanged", "Speed", SymbolDataTypes.Integer, SymbolCategories.SymbolCategoryInteger, 0.0, 0.0, 0.0, 0)]
        [InlineData("SeatPosition", "x", SymbolDataTypes.Float, SymbolCategories.SymbolCategoryFloat, 0.0, 0.0, 0.0, 10)]
        [InlineData("Label", "", SymbolDataTypes.String, SymbolCategories.SymbolCategoryString, 0.0, 0.0, 0.0, 0)]
        public void ServiceSignalTypesAndRules(string method, string parameter, SymbolDataTypes dataType, SymbolCategories category,
                                               double min, double max, double step, int decimals)
        {
            using (Host host = Host.Loaded())
            {
                SymbolDataTypes databaseType;
                ServiceSignalConfiguration config = new ServiceSignalConfiguration(parameter, method, 3, 7, "Body::Comfort::Climate", "ethernet", "Eth1", "3", dataType, 0);

                // This must succeed and report the row's own type, so each row's dataType has to
                // match what the database declares for that method or parameter. Otherwise the
                // defaults checked below would not be the ones the test means.
                Assert.True(host.Provider.SymbolHasDatatypeOfDatabase(config, out databaseType));
                Assert.Equal(dataType, databaseType);
                DefaultDatabaseSettings settings = host.Provider.GetDefaultDatabaseSettings(config);
                // Take(5) drops the alarm display, so that setting is not checked for service
                // signals.
                Assert.Equal(new object[] { category, min, max, step, decimals }, Summary(settings).Take(5).ToArray());
                // Raw value display is expected for every data type except Float.
                Assert.Equal(dataType != SymbolDataTypes.Float, settings.RawValueDisplay);
            }
        }

        /// <summary>
        /// Each row gives the port kind, the port on object "Chassis", an optional member path such
        /// as "Position.y", the expected category, the expected bounds, the expected alarm display
        /// and whether it is read-only.
        /// </summary>
        [Theory]
        [InlineData(FBSymbolVeType.Signal, "Gear", "", SymbolCategories.SymbolCategoryEnumeration, 0.0, 0.0, AlarmValuesType.None, false)]
        [InlineData(FBSymbolVeType.Signal, "Position", "Position.y", SymbolCategories.SymbolCategoryFloat, -1.5, 1.5, AlarmValuesType.ValuesOnlyOnView, false)]
        [InlineData(FBSymbolVeType.Ready, "VehicleSpeed", "", SymbolCategories.SymbolCategoryEnumeration, 0.0, 0.0, AlarmValuesType.None, true)]
        [InlineData(FBSymbolVeType.PDU, "Frame", "", SymbolCategories.SymbolCategoryData, 0.0, 0.0, AlarmValuesType.None, false)]
        public void FunctionBusPortRules(FBSymbolVeType veType, string port, string member, SymbolCategories category, double min, double max,
                                         AlarmValuesType alarm, bool readOnly)
        {
            using (Host host = Host.Loaded())
            {
                // A ref argument must be definitely assigned before the call, hence the false
                // start value.
                bool isUnsigned = false;
                // The data type is read from the function bus library first and then put into the
                // configuration, so the defaults are asked for with the type the library reports.
                SymbolDataTypes dataType = host.Provider.GetFunctionBusPortSymbolDataType(veType, "Chassis", port, member, ref isUnsigned);
                DefaultDatabaseSettings settings = host.Provider.GetDefaultDatabaseSettings(new FunctionBusPortConfiguration(port, "Chassis", member, veType, dataType));

                // Unlike Summary, this compares ReadOnly and leaves out step and decimal places.
                Assert.Equal(new object[] { category, min, max, alarm, readOnly },
                             new object[] { settings.SymbolCategory, settings.Minimum, settings.Maximum, settings.AlarmDisplay, settings.ReadOnly });
            }
        }
    }
}
