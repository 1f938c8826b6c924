using Ac.Model.Enum.IntelligentTransfer;
using System;

namespace Ac.Model.Accounting.IntelligentTransfer
{
    /// <summary>
    /// 期末结转模板明细的取数公式,传输对象
    /// </summary>
    [Serializable]
    public class Ac_Bas_End_Transfer_Item_Formula_Dto
    {
        public long Id { get; set; }
        public long Mid { get; set; }
        public long ItemId { get; set; }
        public int Sid { get; set; }
        /// <summary>
        /// The page's key of the template row the formula belongs to.
        /// </summary>
        public string RowGuid { get; set; }
        /// <summary>
        /// 会计科目全名
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 1 adds the term, any other value subtracts it.
        /// </summary>
        public int Operator { get; set; }
        public int Aid { get; set; }
        public ValueRuleEnum ValueRule { get; set; }
        public decimal TransferRatio { get; set; }
    }
}
