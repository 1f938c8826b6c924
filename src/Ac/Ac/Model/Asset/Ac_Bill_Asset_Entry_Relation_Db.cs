using System;
using Ac.Model.Asset;
using SqlSugar;

namespace Ac.Model.Asset
{
    /// <summary>
    /// 1452-固定资产期初数据-转出凭证Ac_Bill_Asset_Entry_Relation_Db
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Bill_Asset_Entry_Relation")]
    public class Ac_Bill_Asset_Entry_Relation_Db : BaseDb
    {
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
