/*
 * Holds user-defined values for a bill header, identified by BillNumberID and BillType. The fifty
 * slots are typed in blocks: UD1 to UD15 are strings, UD16 to UD25 decimals, UD26 to UD31 ints,
 * UD32 a DateTime, and UD33 to UD50 strings again.
 */
using System;

namespace TelriDor.Web.Manufacture.Core.Entitys
{
    /// <summary>
    /// Serializable and implements TelriDor.IEntity. The empty constructor leaves every slot at its
    /// type default.
    /// </summary>
    [Serializable]
    public class Bill_SelfMadeOrderIndex_UserDefine_Entity : TelriDor.IEntity
    {
        public Bill_SelfMadeOrderIndex_UserDefine_Entity()
        {
        }

        public long BillNumberID { get; set; }

        public int BillType { get; set; }

        public string UD1 { get; set; }

        public string UD2 { get; set; }

        public string UD3 { get; set; }

        public string UD4 { get; set; }

        public string UD5 { get; set; }

        public string UD6 { get; set; }

        public string UD7 { get; set; }

        public string UD8 { get; set; }

        public string UD9 { get; set; }

        public string UD10 { get; set; }

        public string UD11 { get; set; }

        public string UD12 { get; set; }

        public string UD13 { get; set; }

        public string UD14 { get; set; }

        public string UD15 { get; set; }

        /// <summary>
        /// The decimal and int slots are non-nullable, so an unset slot and a stored 0 look the
        /// same.
        /// </summary>
        public decimal UD16 { get; set; }

        public decimal UD17 { get; set; }

        public decimal UD18 { get; set; }

        public decimal UD19 { get; set; }

        public decimal UD20 { get; set; }

        public decimal UD21 { get; set; }

        public decimal UD22 { get; set; }

        public decimal UD23 { get; set; }

        public decimal UD24 { get; set; }

        public decimal UD25 { get; set; }

        public int UD26 { get; set; }

        public int UD27 { get; set; }

        public int UD28 { get; set; }

        public int UD29 { get; set; }

        public int UD30 { get; set; }

        public int UD31 { get; set; }

        /// <summary>
        /// UD32 is non-nullable, so when unset it holds DateTime.MinValue rather than null.
        /// </summary>
        public DateTime UD32 { get; set; }

        public string UD33 { get; set; }

        public string UD34 { get; set; }

        public string UD35 { get; set; }

        public string UD36 { get; set; }

        public string UD37 { get; set; }

        public string UD38 { get; set; }

        public string UD39 { get; set; }

        public string UD40 { get; set; }

        public string UD41 { get; set; }

        public string UD42 { get; set; }

        public string UD43 { get; set; }

        public string UD44 { get; set; }

        public string UD45 { get; set; }

        public string UD46 { get; set; }

        public string UD47 { get; set; }

        public string UD48 { get; set; }

        public string UD49 { get; set; }

        public string UD50 { get; set; }

    }

}
