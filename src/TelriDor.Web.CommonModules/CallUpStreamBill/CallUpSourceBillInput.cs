using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CommonModules.CallUpStreamBill
{
    /// <summary>
    /// Input for pulling source bills into a new bill; the K/B/C/D/E ids pick the tables involved.
    /// </summary>
    [Serializable]
    public class CallUpSourceBillInput: ICallUpSourceBillInput
    {
        public long BillNumberId { get; set; }
        /// <summary>
        /// 所选源头单据ID
        /// </summary>
        public List<int> Ids { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }


        /// <summary>
        /// 是否初跳：0-否，1-是
        /// </summary>
        public int Isini { get; set; }
        /// <summary>
        /// 源头单据类型
        /// </summary>
        public int SourceBillType { get; set; }
        /// <summary>
        /// 源头单据数据库表
        /// </summary>
        public int KId { get; set; }
        /// <summary>
        /// 源头单据表体表
        /// </summary>
        public int BId { get; set; }

        public int DealBId { get; set; }
        /// <summary>
        /// 已生成表体表
        /// </summary>
        public int CId { get; set; }
        /// <summary>
        /// 已生成单据批次表体表
        /// </summary>
        public int EId { get; set; }
        /// <summary>
        /// 已生成单据序号表体表
        /// </summary>
        public int DId { get; set; }
        /// <summary>
        /// 是否出虚单
        /// </summary>
        public int HasVirtualQty { get; set; }
        /// <summary>
        /// 是否冲销单
        /// </summary>
        public int HasAccountQty { get; set; }
    }
}
