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
