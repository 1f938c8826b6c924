/*
 * Builds a drop-down filter condition, as one text used for both SQL and in-memory filtering,
 * prefixed by GetAndOr() and empty when no condition applies.
 */
using System;

namespace Galbenia.Web.Script.DataMulFilterFactory
{
    [Serializable]
    class DataMulFilterOperationDropDown : DataMulFilterOperation
    {
        internal DataMulFilterOperationDropDown(Models.DataMulFilterItem dataMulFilterItem) : base(dataMulFilterItem) { }
        internal override string GetSQLStr()
        {
            string str = GetOperation();
            if (str == null) return "";
            return GetAndOr() + str;
        }

        internal override string GetMemoryStr()
        {
            string str = GetOperation();
            if (str == null) return "";
            return GetAndOr() + str;
        }

        string GetOperation()
        {
            // Value may be empty only for operators 2 and 3, which test ListValueItems instead;
            // any other operator with an empty Value adds no condition.
            if (string.IsNullOrEmpty(DataMulFilterItem.Value) && DataMulFilterItem.OperatorType != 2 && DataMulFilterItem.OperatorType != 3) return null;
            switch (DataMulFilterItem.OperatorType)
            {
                // Operator 1, like any unknown operator, matches the field converted by
                // GetMemoryConvertInt against the list in Value.
                case 1: return $" ( {GetMemoryConvertInt(DataMulFilterItem.DataField)} IN ({DataValueCheck(DataMulFilterItem.Value)}) ) ";
                // Operator 2 also keeps rows whose field is null or empty, while operator 3
                // requires a non-empty field that is in ListValueItems.
                case 2: return $" ( {DataMulFilterItem.DataField} IS NULL OR {GetMemoryConvertString(DataMulFilterItem.DataField)} = '' OR {GetMemoryConvertInt(DataMulFilterItem.DataField)} NOT IN ({DataValueCheck(DataMulFilterItem.ListValueItems)}) ) ";
                case 3: return $" ( {DataMulFilterItem.DataField} IS NOT NULL AND {GetMemoryConvertString(DataMulFilterItem.DataField)} <> '' AND {GetMemoryConvertInt(DataMulFilterItem.DataField)} IN ({DataValueCheck(DataMulFilterItem.ListValueItems)}) ) ";
                default: return $" ( {GetMemoryConvertInt(DataMulFilterItem.DataField)} IN ({DataValueCheck(DataMulFilterItem.Value)}) ) ";
            }
        }
    }

}
