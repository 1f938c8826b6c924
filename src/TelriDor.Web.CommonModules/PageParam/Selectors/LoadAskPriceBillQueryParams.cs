using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// List query parameters for ask price bills; the fields match the price response list query.
    /// </summary>
    [Serializable]
    public class LoadAskPriceBillQueryParams
    {
        /// <summary>
        /// 起始日期
        /// </summary>
        public string StartDate { get; set; }

        /// <summary>
        /// 终止日期
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// 询价状态
        /// </summary>
        public string OrderState { get; set; }

        /// <summary>
        /// 供应商ID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 单据编号 
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 源业务类型
        /// </summary>
        public BillType OrderBillType { get; set; }

        /// <summary>
        /// 业务类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 业务员ID
        /// </summary>
        public string EID { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public string DID { get; set; }

        /// <summary>
        /// 库房ID
        /// </summary>
        public string BID { get; set; }

        /// <summary>
        /// 往来单位ID
        /// </summary>
        public string DealBID { get; set; }

        /// <summary>
        /// 客户ID
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 是否已经审核  1已经审核  0没有审核  -1不用查询
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 是否指定供应商询价
        /// </summary>
        public int BillProperty { get; set; }

        /// <summary>
        /// 制单人ID
        /// </summary>
        public string CheckEID { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public string PID { get; set; }

        /// <summary>
        /// 生效开始时间
        /// </summary>
        public string EffectStartDate { get; set; }

        /// <summary>
        /// 生效结束时间
        /// </summary>
        public string EffectEndDate { get; set; }

        /// <summary>
        /// 失效开始时间
        /// </summary>
        public string InvalidStartDate { get; set; }

        /// <summary>
        /// 失效结束时间
        /// </summary>
        public string InvalidEndDate { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 查询条件（Hash格式的String，需要先解码）
        /// </summary>
        public string DiyConditon { get; set; }
    }
}
