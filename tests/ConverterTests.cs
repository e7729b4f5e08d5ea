/*
 * Tests that pass SymbolSelectionItem values through SymSelDataExchangeList and check the records
 * that come out. They cover how full names are split into database, message and symbol fields, how
 * item and data types are mapped, how a diagnostic service ID is unpacked into numbers, and how
 * duplicates are handled. The Convert helper always calls DataProcessingStarting before
 * ProcessSymbolicInfo and requires exactly one record.
 */
using System;
using Vector.CANalyzer.DataExchange;
using Vector.CANalyzer.Panels.Common;
using Xunit;
using SymbolDataTypes = Vector.CANalyzer.Panels.Common.SymbolDataTypes;
using SymbolTypes = Vector.CANalyzer.Panels.Common.SymbolTypes;

namespace Tests
{
    /// <summary>
    /// How chosen selection items become SymSelDataExchange records.
    /// </summary>
    public class ConverterTests
    {
        /// <summary>
        /// Uses a fresh list for each item, so no record from an earlier conversion can remain;
        /// Assert.Single fails unless the item produced exactly one record.
        /// </summary>
        private static SymSelDataExchange Convert(SymbolSelectionItem item)
        {
            SymSelDataExchangeList list = new SymSelDataExchangeList();
            list.DataProcessingStarting();
            list.ProcessSymbolicInfo(item, null, null, IntPtr.Zero);
            return (SymSelDataExchange)Assert.Single(list);
        }

        /// <summary>
        /// The cases expect the part before the last "::" to become the database, and the rest to
        /// split at '.' or '[' into message and symbol: "A::B::Msg.Sig" gives "A::B", "Msg", "Sig",
        /// while "Msg[2]" keeps "[2]" as the symbol. A name with no member part gives an empty
        /// message and SysVar instead of SysVarMember.
        /// </summary>
        [Theory]
        [InlineData("A::B::Msg.Sig", BusType.BusDefault, SymbolVariableType.Data, "A::B", "Msg", "Sig", SymbolTypes.SysVarMember, SymbolDataTypes.Data)]
        [InlineData("Msg[2]", BusType.None, SymbolVariableType.Data, "", "Msg", "[2]", SymbolTypes.SysVarMember, SymbolDataTypes.Integer)]
        [InlineData("Var", BusType.None, SymbolVariableType.Table, "", "", "Var", SymbolTypes.SysVar, SymbolDataTypes.FloatingPoint)]
        [InlineData("NS::Var", BusType.None, SymbolVariableType.Numeric, "NS", "", "Var", SymbolTypes.SysVar, SymbolDataTypes.Unknown)]
        public void SplitsSystemVariableNames(string fullName, BusType busType, SymbolVariableType variableType, string database,
                                              string message, string symbol, SymbolTypes symbolType, SymbolDataTypes dataType)
        {
            SymSelDataExchange record = Convert(new SymbolSelectionItem
            {
                ItemType = SymbolItemType.SystemVariableMessage, FullName = fullName, BusType = busType, VariableType = variableType
            });

            Assert.Equal(new[] { database, message, symbol }, new[] { record.DatabaseName, record.MessageName, record.SymbolName });
            Assert.Equal(symbolType, record.SymbolType);
            // The expected data type depends on both inputs: Data with BusDefault stays Data, but
            // Data with BusType.None becomes Integer; Table gives FloatingPoint and Numeric gives
            // Unknown.
            Assert.Equal(dataType, record.SymbolDataType);
            // The record's Index is expected to carry the bus type as its integer value.
            Assert.Equal((int)busType, record.Index);
        }

        [Fact]
        public void SplitsFunctionBusNames()
        {
            SymSelDataExchange element = Convert(new SymbolSelectionItem { ItemType = SymbolItemType.IFbVus, FullName = "NS::Sub::Var#Elem", FBVEType = SymbolFBVEType.Int });
            SymSelDataExchange inside = Convert(new SymbolSelectionItem
            {
                ItemType = SymbolItemType.IFbVus, FullName = "NS::Var.consumerSide[1].Value", FBVEType = SymbolFBVEType.Physical, BusType = BusType.ALL
            });
            SymSelDataExchange vccAdmin = Convert(new SymbolSelectionItem { ItemType = SymbolItemType.IFbVccPoint, FullName = "NS::Point", FBVEType = SymbolFBVEType.ConfigAdmin });
            SymSelDataExchange vusAdmin = Convert(new SymbolSelectionItem { ItemType = SymbolItemType.IFbVus, FullName = "NS::Point", FBVEType = SymbolFBVEType.ConfigAdmin });

            // For "NS::Sub::Var#Elem" the text after '#' is expected in MessageName, not
            // SymbolName.
            Assert.Equal(new[] { "NS::Sub", "Var", "Elem" }, new[] { element.DatabaseName, element.SymbolName, element.MessageName });
            Assert.Equal(SymbolTypes.FunctionVariable, element.SymbolType);
            Assert.Equal(FBSymbolVeType.Int, element.FBVEType);
            // A name with ".consumerSide[1]." is expected to select the inside-element type, with
            // the last segment "Value" as the message.
            Assert.Equal(SymbolTypes.FunctionVariableConsumerSideInsideVE, inside.SymbolType);
            Assert.Equal("Value", inside.MessageName);
            // ConfigAdmin is expected to become Signal for a VCC point but to stay ConfigAdmin for
            // a VUS item with the same name.
            Assert.Equal(FBSymbolVeType.Signal, vccAdmin.FBVEType);
            Assert.Equal(FBSymbolVeType.ConfigAdmin, vusAdmin.FBVEType);
        }

        [Fact]
        public void UnpacksServicesAndReusesFields()
        {
            SymSelDataExchange service = Convert(new SymbolSelectionItem
            {
                ItemType = SymbolItemType.DiagnosticsService, Name = "Level", DatabaseName = "DB", MessageName = "Pkg::Svc", SignalName = "Fan", ID = 0x05030007
            });
            SymSelDataExchange variable = Convert(new SymbolSelectionItem
            {
                ItemType = SymbolItemType.CANSignalVariable, Name = "V", SignalName = "Sig", EnvVarName = "Env", MessageName = "Msg"
            });

            // The single ID 0x05030007 is expected to yield instance 7, major version 3 and method
            // type 2.
            Assert.Equal(new[] { 7, 3, 2 }, new[] { service.InstanceID, service.MajorVersion, service.MethodType });
            // For a service, the fields are expected to shift: Name goes to SymbolName,
            // MessageName to NodeName and SignalName to MessageName.
            Assert.Equal(new[] { "Level", "Pkg::Svc", "Fan" }, new[] { service.SymbolName, service.NodeName, service.MessageName });
            Assert.Equal(SymbolTypes.ServiceSignal, service.SymbolType);
            // For a CAN signal variable, SignalName is expected in NodeName and EnvVarName in
            // NetworkName.
            Assert.Equal(new[] { "Sig", "Env", "Msg" }, new[] { variable.NodeName, variable.NetworkName, variable.MessageName });
            Assert.Equal(SymbolDataTypes.FloatingPoint, variable.SymbolDataType);
        }

        [Fact]
        public void ListDropsDuplicatesOfMessagesOnly()
        {
            SymSelDataExchangeList list = new SymSelDataExchangeList();
            // Every item shares the same message, database and node, so only the name and the item
            // type differ between calls.
            Func<string, SymbolItemType, SymbolSelectionItem> item = (name, type) =>
                new SymbolSelectionItem { ItemType = type, Name = name, MessageName = "Msg", DatabaseName = "DB", NodeName = "N" };

            list.DataProcessingStarting();
            list.ProcessSymbolicInfo(item("Sig", SymbolItemType.Signal), null, null, IntPtr.Zero);
            list.ProcessSymbolicInfo(item("Sig", SymbolItemType.Signal), null, null, IntPtr.Zero);
            // Two identical signals are both kept.
            Assert.Equal(2, list.Count);
            list.ProcessSymbolicInfo(item("Msg", SymbolItemType.SpecificBusMessage), null, null, IntPtr.Zero);
            // A message item added after signals of that message is expected to add nothing, and
            // neither is a null item.
            Assert.Equal(2, list.Count);
            list.ProcessSymbolicInfo(null, null, null, IntPtr.Zero);
            Assert.Equal(2, list.Count);

            // The second DataProcessingStarting is expected to clear the earlier records. After
            // the message is added, a different signal of the same message is then expected to be
            // left out.
            list.DataProcessingStarting();
            list.ProcessSymbolicInfo(item("Msg", SymbolItemType.SpecificBusMessage), null, null, IntPtr.Zero);
            list.ProcessSymbolicInfo(item("Other", SymbolItemType.Signal), null, null, IntPtr.Zero);
            Assert.Equal("Msg", ((SymSelDataExchange)Assert.Single(list)).SymbolName);
        }
    }
}
