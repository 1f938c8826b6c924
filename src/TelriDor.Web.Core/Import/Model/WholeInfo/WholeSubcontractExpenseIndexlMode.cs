using System;
using System.Collections.Generic;

namespace TelriDor.Web.Core.Import.Model.WholeInfo
{
    /// <summary>
    /// 委外加工
    /// </summary>
    [Serializable]
    public class WholeSubcontractExpenseIndexlMode: WholeIndexModelBase
    {
        /// <summary>
        /// Header of one outsourcing bill; its rows are in list.
        /// </summary>
        public int IndexId { get; set; }

        /// <summary>
        /// 实体数量
        /// </summary>
        public int DetailNum { get; set; }

        /// <summary>
        /// 对方单位ID
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// 职员ID
        /// </summary>
        public int? EID { get; set; }

        /// <summary>
        /// 仓库ID
        /// </summary>
        public int? KID { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>
        public int? DealBID { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public int? DID { get; set; }

        /// <summary>
        /// GID
        /// </summary>
        public int? CID { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal? Rate { get; set; }

        /// <summary>
        /// 金额按本位币计算 是(1)｜否(0)
        /// </summary>
        public int? IsStandardMoney { get; set; }

        /// <summary>
        /// Nullable, so an unset value stays apart from zero.
        /// </summary>
        public int? calcType { get; set; }

        /// <summary>
        /// 是否录入多账户 |否(false)是(true)
        /// </summary>
        public bool IfMulAccount { get; set; }

        /// <summary>
        /// Used as the single account when IfMulAccount is false.
        /// </summary>
        public int? AID { get; set; }

        /// <summary>
        /// Nullable, so a missing discount stays distinct from zero.
        /// </summary>
        public decimal? NPreferenceMoney { get; set; }

        /// <summary>
        /// 多账户分别设置值
        /// </summary>
        public List<WholeImportAccount> MultATypeList { get; set; }

        /// <summary>
        /// A public field initialised to an empty list, so it is never null unless set so.
        /// </summary>
        public List<WholeSubcontractExpenseBillModel> list = new List<WholeSubcontractExpenseBillModel>();



    }
}
