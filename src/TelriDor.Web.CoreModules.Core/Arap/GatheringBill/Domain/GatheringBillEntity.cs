using System;
using System.Collections.Generic;

using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.BillPublicService.MultipleAccount;

using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;

namespace TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Domain
{
    /// <summary>
    /// 收款单明细对象
    /// </summary>
    public class GatheringBillEntity
    {
        /// <summary>
        /// 单据ID
        /// </summary>
        public Int64 BillNumberId { get; set; }

        /// <summary>
        /// 开票日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 单据模型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 客户
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// 客户名称
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 结算方
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 经手人
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 仓库
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 账户
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 资金去向
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 制单
        /// </summary>
        public int Maker { get; set; }

        /// <summary>
        /// 修改
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// 审核
        /// </summary>
        public int Poster { get; set; }

        /// <summary>
        /// 单据修改人
        /// </summary>
        public string ReviserName { get; set; }

        /// <summary>
        /// 单据修改 审核人
        /// </summary>
        public string PosterName { get; set; }

        /// <summary>
        /// 最后更新时间
        /// </summary>
        public DateTime LastUpdateTime { get; set; }

        /// <summary>
        /// 审核日期
        /// </summary>
        public DateTime CheckTime { get; set; }

        /// <summary>
        /// 单据审核日期
        /// </summary>
        public DateTime Posttime { get; set; }

        /// <summary>
        /// 单据合计金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 单据合计外币金额
        /// </summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal PreferenceMoney { get; set; }

        /// <summary>
        /// 优惠外币金额
        /// </summary>
        public decimal NPreferenceMoney { get; set; }

        /// <summary>
        /// 所属期间
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }


        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        /// 是否存为草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 单据审核状态标记
        /// </summary>
        public IfAuditStatus IfAudit { get; set; }

        /// <summary>
        /// 期初单据
        /// </summary>
        public bool IfYearBill { get; set; }



        /// <summary>
        /// 期初标记
        /// </summary>
        public bool IsIni { get; set; } = false;

        /// <summary>
        /// 核销状态（应收款有效）
        /// </summary>
        public int SettleStyle { get; set; }

        /// <summary>
        /// 	核销状态（应收款有效）
        /// </summary>
        public int SettleState { get; set; }

        /// <summary>
        /// 收款方式
        /// </summary>
        public int ATID { get; set; }

        /// <summary>
        /// 往来科目ID
        /// </summary>
        public int ARAPACID { get; set; }

        /// <summary>
        /// 未冲费用金额（非导出数据，冲费用时有效）
        /// </summary>
        public int WriteOff { get; set; }

        /// <summary>
        /// 单据冲费用日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        /// 冲销方
        /// </summary>
        public int ChargeOffBID { get; set; }

        /// <summary>
        /// 收款单冲销类型
        /// </summary>
        public int ChargeOffType { get; set; }

        /// <summary>
        /// 冲销金额
        /// </summary>
        public decimal ChargeOffTotal { get; set; }

        /// <summary>
        /// 外币冲销金额
        /// </summary>
        public decimal NChargeOffTotal { get; set; }

        /// <summary>
        /// 本币核销金额
        /// </summary>
        public decimal CompleteTotal { get; set; }

        /// <summary>
        /// 外币核销金额
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// 是否做过对账，收款单中勾选了“是否做过对账”
        /// </summary>
        public bool IsCheckAccount { get; set; }

        /// <summary>
        /// 是否出需要卸货    是否发货出库    标记, 0 保存出库    1 不保存出库 不可操作 ,2 不需要操作
        /// </summary>
        public int Reconciliation { get; set; }

        /// <summary>
        /// 多账户收款单从表
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// 收款单细表
        /// </summary>
        public List<GatheringBillDetailEntity> Details { get; set; }
        /// <summary>
        /// 按商品核销记录
        /// </summary>
        public List<CompleteTotalByGoodsEntity> GoodsDetails { get; set; }
        /// <summary>
        /// 按单据核销记录
        /// </summary>
        public List<CompleteTotalByBillEntity> BillDetails { get; set; }
        /// <summary>
        /// 自定义表头
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        /// <summary>
        /// 自定义明细
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        // 辅助数据字段

        /// <summary>
        /// Excel附件ID列表(有,分隔)
        /// </summary>
        public string FileIDList { get; set; }

        /// <summary>
        /// 导入类型
        /// 0：单据物流导入（灰度期间暂缓不使用）
        /// 1：单据报销导入
        /// 2：灰度导入
        /// </summary>
        public int ImportType { get; set; } = -999;

    }
}
