using Ac.Model.Enum.IntelligentTransfer;
using System;

namespace Ac.Model.Accounting.IntelligentTransfer
{
    /// <summary>
    /// 期末结转模板明细,传输对象
    /// </summary>
    [Serializable]
    public class Ac_Bas_End_Transfer_Item_Dto
    {
        public long Id { get; set; }
        public long Mid { get; set; }
        public int Aid { get; set; }
        public int Cid { get; set; }
        /// <summary>
        /// 0 posts to the debit side, any other value to the credit side.
        /// </summary>
        public int Direction { get; set; }
        public TransferTypeEnum TransferType { get; set; }
        public decimal TransferRatio { get; set; }
        public string Comment { get; set; }
        public int Sid { get; set; }
        /// <summary>
        /// 会计科目全名
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// Text of the grid's formula link ("设置" when the row is carried over by formula).
        /// </summary>
        public string SetFormula { get; set; }
        /// <summary>
        /// The page's key joining a row to its formulas before the row has an Id.
        /// </summary>
        public string RowGuid { get; set; }
    }
}
