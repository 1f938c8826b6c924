using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Sale.SaleOrderNotCompleteQuery
{
	/// <summary>
	/// 销售订单未完成查询 作业参数
	/// </summary>
	[Serializable]
	public class SaleOrderNotCompleteQueryPageParams : PageBaseParams
	{
	/// <summary>
	/// 时间起
	/// </summary>
    public string StartDate { get; set; }
	/// <summary>
	/// 时间止
	/// </summary>
    public string EndDate { get; set; }
		
	/// <summary>
	/// 到货日期开始
	/// </summary>
    public string ReachStartDate { get; set; }
	/// <summary>
	/// 到货日期结束
	/// </summary>
    public string ReachEndDate { get; set; }

		
	/// <summary>
	/// 单据编号
	/// </summary>
    public string BillCode { get; set; }
	/// <summary>
	/// 分店
	/// </summary>
    public string SID { get; set; }
	/// <summary>
	/// 门店
	/// </summary>
    public string DealBID { get; set; }
	/// <summary>
	/// 门店业务组织
	/// </summary>
    public string BID { get; set; }
	/// <summary>
	/// 本单操作员
	/// </summary>
    public string EID { get; set; }
	/// <summary>
	/// 客户
	/// </summary>
    public string KID { get; set; }
		
	/// <summary>
	/// 商品类别
	/// </summary>
    public string PtypeID { get; set; }
	/// <summary>
	/// 商品
	/// </summary>
    public string PID { get; set; }
	/// <summary>
	/// 商品品牌
	/// </summary>
    public string BrandID { get; set; }
		
	/// <summary>
	/// 商品资料备注
	/// </summary>
    public string Explain { get; set; }
	/// <summary>
	/// 单据备注
	/// </summary>
    public string Comment { get; set; }
	/// <summary>
	/// 审核状态
	/// </summary>
    public string AuditStatus { get; set; }
	/// <summary>
	/// 显示明细账面库存比例
	/// </summary>
    public int IsShowStock { get; set; }
	/// <summary>
	/// 包含草稿单据
	/// </summary>
    public int IncludeDraft { get; set; }
	/// <summary>
	/// 操作员
	/// </summary>
        public int OperatorID { get; set; } = SessionManager.EID;
	}
}
