using Ac.Model.Enum.IntelligentTransfer;
using SqlSugar;
using System;

namespace Models
{
    /// <summary>
    /// 期末结转模板明细的取数公式
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Bas_End_Transfer_Item_Formula")]
    public class Ac_Bas_End_Transfer_Item_Formula_Db
    {
        [SugarColumn(IsPrimaryKey = true)]
        public long Id { get; set; }
        /// <summary>
        /// The template the formula belongs to.
        /// </summary>
        public long Mid { get; set; }
        public int Sid { get; set; }
        /// <summary>
        /// The template row (Ac_Bas_End_Transfer_Item) the formula belongs to.
        /// </summary>
        public long ItemId { get; set; }
        /// <summary>
        /// 1 adds the term, any other value subtracts it.
        /// </summary>
        public int Operator { get; set; }
        public int Aid { get; set; }
        public ValueRuleEnum ValueRule { get; set; }
        public decimal TransferRatio { get; set; }
    }
}
