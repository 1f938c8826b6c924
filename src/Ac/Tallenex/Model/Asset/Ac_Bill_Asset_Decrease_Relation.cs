/*
 * Maps rows of Ac_Bill_Asset_Decrease_Relation, each linking a BillId to a BillNumberId under a
 * BillType; the Dto repeats the three values for transfer.
 */
using SqlSugar;
using System;

namespace Tallenex.Model.Asset
{
    [Serializable]
    [SugarTable("Ac_Bill_Asset_Decrease_Relation")]
    public class Ac_Bill_Asset_Decrease_Relation_Db:BaseDb
    {
        /// <summary>
        /// 资产变动 没有记录结算方式，需要关联查询方能获取
        /// </summary>
        public long BillId { get; set; }

        public int BillType { set; get; }

        public long BillNumberId { get; set; }
    }

    [Serializable]
    public class Ac_Bill_Asset_Decrease_Relation_Dto
    {
        /// <summary>
        /// The Dto has no base class, so it declares Id itself.
        /// </summary>
        public Int64 Id { get; set; }
        /// <summary>
        /// 资产变动 没有记录结算方式，需要关联查询方能获取
        /// </summary>
        public long BillId { get; set; }

        public int BillType { set; get; }

        public long BillNumberId { get; set; }
    }
}
