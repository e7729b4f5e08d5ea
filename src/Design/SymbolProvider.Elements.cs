using System.Collections.Generic;
using Vector.CANalyzer.Panels.Common;
using Vector.CANoe.FunctionBus;
using Vector.CANoe.SystemVariables;
using Vector.COMdbLib;
using SymbolDataTypes = Vector.CANalyzer.Panels.Common.SymbolDataTypes;
using IDataType = Vector.COMdbLib.IDataType;
using IElement = Vector.CANoe.SystemVariables.IElement;

namespace Vector.CANalyzer.Panels.Design
{
    /// <summary>
    /// Data types of function bus values and database declarations, and system variable elements.
    /// </summary>
    public partial class SymbolProvider
    {
        /// <summary>
        /// members[0] names the value itself (parameter, "ReturnValue", the port's value). The other
        /// parts walk down struct members by name; a number steps into the element type of an array,
        /// and empty parts are skipped. An unknown member gives null.
        /// </summary>
        private static ISemanticDataType GetMemberSemanticDataType(ISemanticDataType type, string[] members)
        {
            for (int i = 1; i < members.Length && type != null; ++i)
            {
                int arrayIndex;
                ISemanticDataType memberType = null;
                if (members[i].Length == 0)
                    continue;
                if (int.TryParse(members[i], out arrayIndex))
                    type = type.ElementType;
                else
                    type = type.Members.TryGetValue(members[i], out memberType) ? memberType : null;
            }
            return type;
        }

        /// <summary>
        /// Integers give Integer, above 32 bits LargeUnsignedInteger; floating point gives Float,
        /// strings String, bytes, structs and arrays Data, and a missing or void type None.
        /// </summary>
        private static SymbolDataTypes GetFunctionBusPortSymbolDataType(ISemanticDataType type, ref bool isUnsigned)
        {
            if (type == null)
                return SymbolDataTypes.None;
            switch (type.Kind)
            {
                case DataTypeKind.Integer:
                    isUnsigned = !type.IsSigned;
                    return type.BitLength > 32 ? SymbolDataTypes.LargeUnsignedInteger : SymbolDataTypes.Integer;
                case DataTypeKind.Float:
                    return SymbolDataTypes.Float;
                case DataTypeKind.String:
                    return SymbolDataTypes.String;
                case DataTypeKind.Bytes:
                case DataTypeKind.Struct:
                case DataTypeKind.Array:
                    return SymbolDataTypes.Data;
                default:
                    return SymbolDataTypes.None;
            }
        }

        /// <summary>
        /// Follows alias data types to their target.
        /// </summary>
        private static IDataType FollowAliases(IDataType dataType)
        {
            while (dataType is IAliasDataType)
                dataType = ((IAliasDataType)dataType).TargetDataType;
            return dataType;
        }

        /// <summary>
        /// An index below 0 stands for the whole element. Otherwise the element has to be an array
        /// and the index inside its length.
        /// </summary>
        private static bool CheckSysVarArrayIndex(IElement element, int index)
        {
            if (index < 0)
                return true;
            return element != null &&
                   (element.DataType == SVDataType.SVDataIntArray || element.DataType == SVDataType.SVDataDoubleArray) &&
                   index < element.ArrayLength;
        }

        /// <summary>
        /// The defaults of a system variable or member from its type, range, unit and value table. Min
        /// and Max both 0 are read as no range given.
        /// </summary>
        private DefaultDatabaseSettings GetSysVarElementDefaults(IElement element, int index)
        {
            if (element == null)
                return null;
            DefaultDatabaseSettings ret = new DefaultDatabaseSettings();
            ret.DecimalPlaces = 0;
            ret.UnitList = new List<string>();
            ret.UnitList.Add(element.Unit);
            bool hasRange = (element.Max != 0) || (element.Min != 0);
            switch (MapSysVarTypeToSymbolDataType(element.DataType, index))
            {
                case SymbolDataTypes.Integer:
                    ret.SymbolCategory = element.HasValueTable ? SymbolCategories.SymbolCategoryEnumeration
                                                               : SymbolCategories.SymbolCategoryInteger;
                    ret.Step = 1;
                    break;
                case SymbolDataTypes.Float:
                    ret.SymbolCategory = SymbolCategories.SymbolCategoryFloat;
                    ret.DecimalPlaces = 2;
                    ret.Step = hasRange ? (element.Max - element.Min) / 100 : 1.0;
                    break;
                case SymbolDataTypes.String:
                    ret.SymbolCategory = SymbolCategories.SymbolCategoryString;
                    return ret;
                case SymbolDataTypes.IntegerArray:
                    ret.SymbolCategory = SymbolCategories.SymbolCategoryIntegerArray;
                    return ret;
                case SymbolDataTypes.FloatArray:
                    ret.SymbolCategory = SymbolCategories.SymbolCategoryFloatArray;
                    return ret;
                default:
                    ret.SymbolCategory = SymbolCategories.SymbolCategoryData;
                    return ret;
            }
            ret.Minimum = element.Min;
            ret.Maximum = element.Max;
            ret.AlarmDisplay = hasRange ? AlarmValuesType.ValuesOnlyOnView : AlarmValuesType.None;
            return ret;
        }
    }
}
