using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 采购订单审核弹出窗
    /// </summary>
    [Serializable]
    public class BillIndexAuditModifiersPageParam : PageBaseParams
    {
        #region 属性
        
        /// <summary>
        /// 单据ID
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 单据名称
        /// </summary>
        public string BillName { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime BillDate { get; set; }

        /// <summary>
        /// 制单人Id
        /// </summary>
        public int Eid { get; set; }

        /// <summary>
        /// 部门Id
        /// </summary>
        public int Did { get; set; }

        /// <summary>
        /// 往来单位Id
        /// </summary>
        public int Bid { get; set; }

        /// <summary>
        /// 相关业务人员Id
        /// </summary>
        public int DealBid { get; set; }

        /// <summary>
        /// 往来商家Id
        /// </summary>
        public int Sid { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 制单人名称
        /// </summary>
        public string MakerName { get; set; }

        /// <summary>
        /// 制单人名称
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 联系人
        /// </summary>
        public string LinkMan { get; set; }

        /// <summary>
        /// 电话
        /// </summary>
        public string LinkTel { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        public string LinkAddr { get; set; }
        
        /// <summary>
        /// 人员编号
        /// </summary>
        public string FixedEID { get; set; }

        /// <summary>
        /// 人员姓名
        /// </summary>
        public string FixedEFullName { get; set; }
        
        /// <summary>
        /// 允许调整天数
        /// </summary>
        public int? AlertDay { get; set; }
        
        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }
        
        /// <summary>
        /// 说明
        /// </summary>
        public string Comment { get; set; }
        
        /// <summary>
        /// 物流商
        /// </summary>
        public string Wxman { get; set; }
        
        /// <summary>
        /// 月修改日期(采购订单)
        /// </summary>
        public int Monthmodifyday { get; set; }

        /// <summary>
        /// 出错原因
        /// </summary>
        public string Errdes { get; set; }

        /// <summary>
        /// 关账类型
        /// </summary>
        public int? ChargeOffType { get; set; }

        /// <summary>
        /// 是否业务流程入口过来的
        /// 添加的业务流程新增模块如果有自己独立的修改包之前是业务流程重写了的 这边增加个是否单据入口过来的参数
        /// 后续可以流程弃用
        /// 参考apply/biz_approval.js
        /// </summary>
        public bool FromBusinessProcess { get; set; }

        /// <summary>
        /// 1是PT  2咕咚咚 3是易流
        /// </summary>
        public int FrompPage { get; set; }

        /// <summary>
        /// Free-form key/value payload from the caller; it travels with the page parameters as it
        /// is.
        /// </summary>
        public HashObject CustomObj { get; set; }
        #endregion
    }
}
