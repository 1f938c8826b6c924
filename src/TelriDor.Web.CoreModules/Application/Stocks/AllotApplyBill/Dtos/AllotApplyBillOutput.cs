using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CoreModules.Core.Stocks.AllotApplyBill.Domain;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Bill.StocksModules;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Stocks.AllotApplyBill.Dtos
{
    /// <summary>
    /// 调拨申请单
    /// <para>输出</para>
    /// </summary>
    [CreateMapFrom(typeof(AllotApplyBillOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class AllotApplyBillOutput : BillBase_IndexModel
    {
        /// <summary>
        /// Non-nullable here, unlike the input, so a missing value reads back as 0.
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// 预达日期
        /// </summary>
        public string ReachDate { get; set; }
        /// <summary>
        /// 是否有附件[1=有  2=没有]
        /// </summary>
        public int WithFile { get; set; }
        /// <summary>
        /// 成本对象ID
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 成本对象
        /// </summary>
        public string BFullName { get; set; }
        /// <summary>
        /// 订货单位ID
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// 订货机构名
        /// </summary>
        public string DealBFullName { get; set; }

        /// <summary>
        /// 职员ID
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 职员名
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 调入仓库ID
        /// </summary>
        public int KInID { get; set; }
        /// <summary>
        /// 调入仓库名
        /// </summary>
        public string KInFullName { get; set; }
        /// <summary>
        /// 调出仓库ID
        /// </summary>
        public int KOutID { get; set; }
        /// <summary>
        /// 调出仓库名
        /// </summary>
        public string KOutFullName { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 部门名
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// 机构
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 机构名
        /// </summary>
        public string SFullName { get; set; }
        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime AuditDate { get; set; }
        /// <summary>
        /// 数量合计
        /// </summary>
        public decimal TotalQty { get; set; }
        /// <summary>
        /// 账期
        /// </summary>
        public int Period { get; set; }
        /// <summary>
        /// 是否审核[1=是  2=不是]
        /// </summary>
        public int IfAudit { get; set; }
        /// <summary>
        /// 单据状态[0正常 1锁定 ]
        /// </summary>
        public int BillStatus { get; set; }
        /// <summary>
        /// 是否自动生成
        /// </summary>
        public bool IsAutoGenerate { get; set; }
        /// <summary>
        /// 是否已终止
        /// </summary>
        public bool IsStop { get; set; }
        /// <summary>
        /// 终止原因
        /// </summary>
        public string StopReason { get; set; }
        /// <summary>
        /// 是否已完成
        /// </summary>
        public bool IsDone { get; set; }
        /// <summary>
        /// 已被单据占用
        /// </summary>
        public bool IsBillRefer { get; set; }
        /// <summary>
        /// 单据明细列表
        /// </summary>
        public List<AllotApplyBillDetailOutput> Details { get; set; }

        #region 单据的自定义数据

        /// <summary>
        /// 单据自定义项账户
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 单据自定义项s
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        #endregion



        /// <summary>
        /// Same -999 default as the input, so a round trip keeps the sentinel when the source
        /// leaves it unset.
        /// </summary>
        public int ImportType { get; set; } = -999;
    }

    /// <summary>
    /// 调拨申请单（单据）明细列表
    /// <para>输出</para>
    /// </summary>
    [CreateMapFrom(typeof(AllotApplyBillDetailOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class AllotApplyBillDetailOutput : StocksModules_DetailsBaseModel
    {
        /// <summary>
        /// Nullable on detail rows, matching AllotApplyBillInputDetail, so rows without a bill
        /// number key map without error.
        /// </summary>
        public long? BillNumberId { get; set; }
        /// <summary>
        /// 预达日期
        /// </summary>
        public string ReachDate { get; set; }
        /// <summary>
        /// 确认数量
        /// </summary>
        public decimal? VerifyQty { get; set; }
        /// <summary>
        /// 到货调拨数量
        /// </summary>
        public decimal? ReachAllotQty { get; set; }
        /// <summary>
        /// 单位确认数量
        /// </summary>
        public decimal? VerifyMQty { get; set; }
        /// <summary>
        /// 附属单位确认数量
        /// </summary>
        public decimal? VerifyFloatQty { get; set; }
        /// <summary>
        /// 单价
        /// </summary>
        public decimal? Price { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public decimal? Total { get; set; }
        /// <summary>
        /// 主单价
        /// </summary>
        public decimal? MPrice { get; set; }
        /// <summary>
        /// 调入仓库ID
        /// </summary>
        public int? KInID { get; set; }
        /// <summary>
        /// 调入仓库名 
        /// </summary>
        public string KInFullName { get; set; }
        /// <summary>
        /// 调出仓库ID
        /// </summary>
        public int? KOutID { get; set; }
        /// <summary>
        /// 调出仓库名 
        /// </summary>
        public string KOutFullName { get; set; }
        /// <summary>
        /// 调入货位ID
        /// </summary>
        public int? InCargoID { get; set; }
        /// <summary>
        /// 调入货位名
        /// </summary>
        public string InCargoFullName { get; set; }

        /// <summary>
        /// 是否自由货位
        /// </summary>
        public bool IfCargo { get; set; }
        /// <summary>
        /// 明细需求量编号
        /// </summary>
        public int? ItemId { get; set; }
        /// <summary>
        /// 终止标识：0-未终止；1-终止
        /// </summary>
        public int IsStop { get; set; }
        /// <summary>
        /// 终止原因
        /// </summary>
        public string StopReason { get; set; }
        /// <summary>
        /// 完成标识
        /// </summary>
        public bool IsDone { get; set; }
        /// <summary>
        /// 已被其他单据占用
        /// </summary>
        public bool IsBillRefer { get; set; }
        /// <summary>
        /// 异地调货数量
        /// </summary>
        public decimal? CallQty { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 来源单据类型
        /// </summary>
        public int OrderBillType { get; set; }
        /// <summary>
        /// 来源单据ID
        /// </summary>
        public int OrderBillID { get; set; } = -1;
        /// <summary>
        /// 来源单据编号ID
        /// </summary>
        public long OrderBillNumberID { get; set; } = -1;
        /// <summary>
        /// 销售订单单位订单数量
        /// </summary>
        public decimal SaleOrderMQty { get; set; }
        /// <summary>
        /// 销售订单附属单位订单数量
        /// </summary>
        public decimal SaleOrderQty { get; set; }

        /// <summary>
        /// 调拨数量
        /// </summary>
        public decimal AllotQty { get; set; }
    }
}
