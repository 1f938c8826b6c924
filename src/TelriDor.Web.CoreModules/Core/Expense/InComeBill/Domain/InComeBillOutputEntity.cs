using System;
using System.Collections.Generic;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Dto;

namespace TelriDor.Web.CoreModules.Core.Expense.InComeBill.Domain
{
    /// <summary>
    /// 收入单主单输出实体
    /// </summary>
    public class InComeBillOutputEntity
    {
        /// <summary>
        /// 单据号Id
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// 单据号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 附件数量
        /// </summary>
        public int WithFile { get; set; }
        /// <summary>
        /// 往来单位ID
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string BFullName { get; set; }
        /// <summary>
        /// 是否多条帐
        /// </summary>
        public bool IfMulAccount { get; set; }
        /// <summary>
        /// 会计科目Id
        /// </summary>
        public int AID { get; set; }
        /// <summary>
        /// 会计科目全称
        /// </summary>
        public string AFullName { get; set; }
        /// <summary>
        /// 对方往来ID
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// 对方往来名称
        /// </summary>
        public string DealBName { get; set; }
        /// <summary>
        /// 职员Id
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 职员名称
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 部门Id
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 部门名称
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// 仓库Id
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 仓库名称
        /// </summary>
        public string SFullName { get; set; }
        /// <summary>
        /// 币种Id
        /// </summary>
        public int CID { get; set; }
        /// <summary>
        /// 币种名称
        /// </summary>
        public string CFullName { get; set; }
        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }
        /// <summary>
        /// 建单人
        /// </summary>
        public int Maker { get; set; }
        /// <summary>
        /// 建单人姓名
        /// </summary>
        public string MakerName { get; set; }
        /// <summary>
        /// 修改人
        /// </summary>
        public int Reviser { get; set; }
        /// <summary>
        /// 修改人姓名
        /// </summary>
        public string ReviserName { get; set; }
        /// <summary>
        /// 过账人
        /// </summary>
        public int Poster { get; set; }
        /// <summary>
        /// 过账人姓名
        /// </summary>
        public string PosterName { get; set; }
        /// <summary>
        /// 制单日期
        /// </summary>
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// 修改日期
        /// </summary>
        public DateTime LastUpdateTime { get; set; }
        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime CheckTime { get; set; }
        /// <summary>
        /// 过账时间
        /// </summary>
        public DateTime PostTime { get; set; }
        /// <summary>
        /// 单据金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 本位币金额
        /// </summary>
        public decimal NTotalMoney { get; set; }
        /// <summary>
        /// 收入合计
        /// </summary>
        public decimal TotalInMoney { get; set; }
        /// <summary>
        /// 本位币收入合计
        /// </summary>
        public decimal NTotalInMoney { get; set; }
        /// <summary>
        /// 优惠合计
        /// </summary>
        public decimal PreferenceMoney { get; set; }
        /// <summary>
        /// 本位币优惠合计
        /// </summary>
        public decimal NPreferenceMoney { get; set; }
        /// <summary>
        /// 收款合计
        /// </summary>
        public decimal CompleteTotal { get; set; }
        /// <summary>
        /// 本位币收款合计
        /// </summary>
        public decimal NCompleteTotal { get; set; }
        /// <summary>
        /// 勾选往来Id
        /// </summary>
        public int ChargeOffBID { get; set; }
        /// <summary>
        /// 勾选类别
        /// </summary>
        public int ChargeOffType { get; set; }
        /// <summary>
        /// 本位币勾选金额
        /// </summary>
        public decimal NChargeOffTotal { get; set; }
        /// <summary>
        /// 勾选金额
        /// </summary>
        public decimal ChargeOffTotal { get; set; }
        /// <summary>
        /// 期初标志
        /// </summary>
        public int Period { get; set; }
        /// <summary>
        /// 提前提醒天数
        /// 9999:代表未输入不使用
        /// </summary>
        public int? AlertDay { get; set; } = 9999;
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 业务说明
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }
        /// <summary>
        /// 草稿
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 是否挂账
        /// </summary>
        public int IfStopMoney { get; set; }
        /// <summary>
        /// 审批状态
        /// </summary>
        public int IfAudit { get; set; }
        /// <summary>
        /// 是否红冲过账
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 是否年初化账表数据
        /// </summary>
        public int IfYearBill { get; set; }
        /// <summary>
        /// 是否初始化录入数据
        /// </summary>
        public bool IsIni { get; set; }
        /// <summary>
        /// 收款方式
        /// </summary>
        public int SettleStyle { get; set; }
        /// <summary>
        /// 单据明细
        /// </summary>
        public List<InComeBillOutputDetailEntity> Details { get; set; }
        /// <summary>
        /// 交易类型
        /// 0：默认交易
        /// 1：直接冲减
        /// 2：收款确认
        /// </summary>
        public int SettleState { get; set; }
        /// <summary>
        /// 应计AID
        /// 0：未找到
        /// </summary>
        public int Atid { get; set; }
        /// <summary>
        /// 核销应收记录表Id
        /// </summary>
        public int ARAPACID { get; set; }
        /// <summary>
        /// 是否核销过账
        /// 0:未核销
        /// 1：部分核销
        /// 2：核销完成
        /// </summary>
        public int WriteOff { get; set; }
        /// <summary>
        /// 核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        /// <summary>
        /// 对帐单是否生成
        /// </summary>
        public int IsCheckAccount { get; set; }
        /// <summary>
        /// 提交对帐
        /// 0：未提交对账
        /// 1：已提交对账
        /// </summary>
        public int Reconciliation { get; set; }

        /// <summary>
        /// 多条帐的会计科目列表
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }
        /// <summary>
        /// 自定义整单
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        /// <summary>
        /// 自定义详细
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }
        /// <summary>
        /// 导入Excel工作簿
        /// -999:代表未输入不使用
        /// </summary>
        public int ImportType { get; set; } = -999;
    }
}
