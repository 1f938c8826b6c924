/*
 * Holds one column setting of a grid. Most display fields start at -1 or an empty string rather
 * than 0. Equality and hashing depend only on DataField, KeyID and EID, so two rows for the same
 * field, key and EID count as one item in a set or dictionary, whatever their other values.
 */
using System;


namespace TelriDor.Web.BillPublicService.GridConfigProvider
{
    #region  [Model类]
    public class Bill_GridConfig_Entity
    {
        public int ID { get; set; }
        public string DataField { get; set; }
        public int BillType { get; set; }
        public string KeyID { get; set; }
        public int EID { get; set; }
        public DateTime CreateDate { get; set; }
        public int FrozenCount { get; set; }
        public int IsVisible { get; set; } = -1;
        public string DisplayName { get; set; } = "";
        public int ShowOrder { get; set; } = -1;
        public decimal Width { get; set; } = -1;
        public int IsBaseInfoExpand { get; set; } = 0;
        public int IsReportFormula { get; set; } = 0;

        public string DataType { get; set; } = "";
        public string ColumnTypeName { get; set; } = "";
        public string Align { get; set; } = "";
        public string Format { get; set; } = "";
        public int PageSize { get; set; } = 0;

        public override bool Equals(object obj)
        {
            // The type test also returns false for null.
            if(!(obj is Bill_GridConfig_Entity))return false;
            var eq = obj as Bill_GridConfig_Entity;
            // Width, ShowOrder, IsVisible and the other settings are ignored, so rows that differ
            // only in those compare equal.
            return eq.DataField == this.DataField
                && eq.KeyID == this.KeyID
                && eq.EID == this.EID;
        }

        /// <summary>
        /// The hash comes from DataField, KeyID and EID, the same fields that Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            // unchecked lets the multiply-and-add wrap on overflow instead of throwing.
            unchecked
            {
                int hash = 17;
                hash = hash * 31 + (DataField != null ? DataField.GetHashCode() : 0);
                hash = hash * 31 + (KeyID != null ? KeyID.GetHashCode() : 0);
                hash = hash * 31 + EID.GetHashCode();
                return hash;
            }
        }
    }
    #endregion

}
