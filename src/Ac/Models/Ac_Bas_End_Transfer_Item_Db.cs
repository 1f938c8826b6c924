using Ac.Model.Enum.IntelligentTransfer;
using SqlSugar;
using System;

namespace Models
{
    /// <summary>
    /// 期末结转模板明细
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Bas_End_Transfer_Item")]
    public class Ac_Bas_End_Transfer_Item_Db
    {
        [SugarColumn(IsPrimaryKey = true)]
        public long Id { get; set; }
        /// <summary>
        /// The template (Ac_Bas_End_Transfer_Index) the row belongs to.
        /// </summary>
        public long Mid { get; set; }
        public int Sid { get; set; }
        public int Aid { get; set; }
        public int Cid { get; set; }
        /// <summary>
        /// 0 posts to the debit side, any other value to the credit side.
        /// </summary>
        public int Direction { get; set; }
        public TransferTypeEnum TransferType { get; set; }
        /// <summary>
        /// Percentage of the amount that is carried over.
        /// </summary>
        public decimal TransferRatio { get; set; }
        public string Comment { get; set; }
    }
}
