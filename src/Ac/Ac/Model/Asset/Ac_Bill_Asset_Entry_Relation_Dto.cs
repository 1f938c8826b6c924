using System;
using Ac.Model.Enum;

namespace Ac.Model.Asset
{
    /// <summary>
    /// 1452-固定资产期初数据-转出凭证Ac_Bill_Asset_Entry_Relation_Dto
    /// </summary>
    [Serializable]
    public class Ac_Bill_Asset_Entry_Relation_Dto
    {
        /// <summary>
        /// Id is declared here because the Db type gets it from BaseDb; the other three fields copy
        /// the Db type one to one.
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 业务单据编号
        /// </summary>
        public long BillId { get; set; }

        /// <summary>
        /// 固定资产操作类型类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 业务单据编号
        /// </summary>
        public long BillNumberId { get; set; }
    }
}
