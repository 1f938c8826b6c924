using Galbenia.Web.Script;
using TelriDor.Web.Core.Operator.Common;
using System;

namespace TelriDor.Web.DataValidate
{
    /// <summary>
    /// Outcome codes of bill processing. Only Success is 0. Failures use both negative and positive
    /// values, so a caller cannot judge success by the sign.
    /// </summary>
    public enum BillHandleState
    {
        /// <summary>
        /// The only value that means success. It is also the default of the enum, so an unset State
        /// reads as Success.
        /// </summary>
        Success = 0,

        #region 数据处理
        /// <summary>
        /// 数据操作异常
        /// </summary>
        Exception = -99999,
        #endregion

        #region 库存不足
        /// <summary>
        /// 出现负库存
        /// </summary>
        NegativeStock = -1,

        /// <summary>
        /// 锁货数不足（退货加工单）
        /// </summary>
        LockQtyInsufficient = -1001,

        /// <summary>
        /// 维修单生产负库存
        /// </summary>
        WxNegativeStock =-61,
        /// <summary>
        /// 业务系统设置为不允许负库存
        /// </summary>
        BusinessSystemNotBilling = 3,

        #endregion

        #region  成本价不能小于0
        /// <summary>
        /// 成本价<0
        /// </summary>
        CostPriceLessThanOrEqualZero = -460,

        /// <summary>
        /// 如果成本价不允许小于0，但是业务系统允许负库存，出现该提示
        /// </summary>
        LedgerSystemNotBilling = 4,

        #endregion

        #region  联营单
        /// <summary>
        /// 联营入库数量不足出现负库存
        /// </summary>
        ConsignmentNegativeStock = -7,

        /// <summary>
        /// 数量为0金额异常
        /// </summary>
        ConsigmentQtyEqualZeroButMoneyNotEqualZero = -1234,
        #endregion

        #region 退货单没关联到原单据，数量不匹配

        /// <summary>
        /// 退货业务单不存在对应原单
        /// </summary>
        BackRelationOriginBillNotExists = -4010,
        /// <summary>
        /// 票货业务单不存在对应原单
        /// </summary>
        InvoiceRealtionOriginBillNotExists = -4040,
        
        #endregion

        #region  预交预支

        /// <summary>
        /// 操作总人数超过授权
        /// </summary>
        OperatorCountMoreThanLicense = 1688,

        #endregion

        #region 单据日期必须在会计期间、外挂期间范围内

        /// <summary>
        /// 单据日期不在菜单期间
        /// </summary>
        BillDateNotMatchGridCardPeriod = 300,

        /// <summary>
        /// 单据日期>=当前期间会计开始日期
        /// </summary>
        BillDateMustMorethanCurrentPeriodStartDate = 301,

        /// <summary>
        /// 单据日期不在当前期间内
        /// </summary>
        BillDateNotInCurrentPeriodRange = 302,

        /// <summary>
        /// 外挂系统
        /// </summary>
        BillDateNotInCashierSystemCurrentPeriodRange = 303,

        /// <summary>
        /// 外挂系统
        /// </summary>
        CashierSystemNotInitlization = 304,

        #endregion
        #region 审核/反审核

        #region 审核
        /// <summary>
        /// 您没有权限审核
        /// </summary>
        NoRightToPass = 1000,

        /// <summary>
        /// 单据不存在或已审核
        /// </summary>
        BillNotExistsOrHasPassed = 1111,

        /// <summary>
        /// 单据需要审核
        /// </summary>
        BillNeedAudit = 1122,
        #endregion

        #region 反审核

        /// <summary>
        /// 红冲出现负充值面额审核，需要密码框重新审核，审核时验证，禁止保存时提示
        /// </summary>
        TheCarhgeBillPassedLeadVipCardMoneyNegative = -333,

        /// <summary>
        /// 拣货红冲单红冲单据红冲维修
        /// </summary>
        PickingBackBillRelationWxBillHasCompleted = -403,

        /// <summary>
        /// 拣货
        /// </summary>
        PickingBillRelationWxBillHasCompleted = -401,

        /// <summary>
        /// 退货单数量大于原单剩余数量
        /// </summary>
        PickingBackBillQtyMoreThanOriginBillRemainQty = -402,

        /// <summary>
        /// 3包单据关联维修单
        /// </summary>
        ThreePackChaimBillRelationWxBillHasChaimed = -410,
        /// <summary>
        /// 3包单据关联维修单
        /// </summary>
        PartOfThreePackChaimBillHasChaimed = -410,

        /// <summary>
        /// 保单单据关联维修单
        /// </summary>
        InsuranceClaimBillRelationWxBillHasChaimed = -411,
        /// <summary>
        /// 保单单据关联红冲维修单
        /// </summary>
        InsuranceClaimBillRelationWxBillHasRedworded = -420,
        /// <summary>
        /// 拣货红冲单红冲单据红冲维修
        /// </summary>
        PickingBackBillRelationOrginBillHasRedworded = -412,
        /// <summary>
        /// 维修汇总单红冲关联明细单
        /// </summary>
        DetailOfWxBalanceBillHasRedworded = -418,

        /// <summary>
        /// 销售分成单红冲需要判断被关联销售单是否有修改或删除
        /// </summary>
        SaleShareFeeBillRefBillHasShared = -450,

        /// <summary>
        /// 采购结算分成单红冲需要判断进货单是否有修改，删除
        /// </summary>
        BuyShareFeeBillRefBillHasShared = -451,

        /// <summary>
        /// 销售分成单关联销售单是否有参与其他分成单
        /// </summary>
        SaleShareFeeBillRefBillHasRedworded = -452,

        /// <summary>
        /// 采购结算分成单被审核时进货单是否被参加其他结算分成单
        /// </summary>
        BuyShareFeeBillRefBillHasRedworded = -453,

        /// <summary>
        /// 销售分成关联时销售单不在当前期间
        /// </summary>
        ShareFeeBillRefBillNotInCurrentPeriod = -454,

        #endregion

        #endregion

        #region 储值卡付款
        /// <summary>
        /// 储值卡不存在，或未入账
        /// </summary>
        InputedVipCardIsInvalid = 701,

        /// <summary>
        /// 储值卡充值更改储值卡付款之前选择的储值卡
        /// </summary>
        InputedVipCardIsNotRechargeCard = 702,

        /// <summary>
        /// 用户合计收款 < 0时，储值卡付款金额清零
        /// </summary>
        TotalInmonyCannotNegativeWhenAccountExistsVipCard = 703,

        /// <summary>
        /// 储值卡余额不足储值卡付款
        /// </summary>
        VipcardBalanceInsufficient = 704,
        /// <summary>
        /// 储值卡收入不能为负
        /// </summary>
        ChargemonyCannotNegative=705,

        /// <summary>
        /// 账户余额不足
        /// </summary>
        AccountBalanceWillNegative = 918,
        #endregion

        #region 单据结款检验失败
        /// <summary>
        /// Separate from BillHandleState.BillNeedScoreMorethanCurrentVipCardScore (-300) and from
        /// BillDateNotMatchGridCardPeriod (300).
        /// </summary>
        BillCompletionCheckFaild = 818,

        #region 积分

        /// <summary>
        /// 现有储值卡积分不够抵扣
        /// </summary>
        BillNeedScoreMorethanCurrentVipCardScore = -300,

        /// <summary>
        /// 扣除消费基数可兑换卡积分 < 0
        /// </summary>
        VipCardScoreMustMoreThanConsumptionBase = -350,
        #endregion
        #endregion

        #region 生成凭证
        /// <summary>
        /// 出入库单存在凭证
        /// </summary>
        AfterInOutBillExistsVoucher = -215,
        #endregion

        #region 生成不成功的其他错误代码

        /// <summary>
        /// 储值卡净值为负数：需排除储值卡充值单对应的储值卡
        /// </summary>
        CardNetValueNegative = -10,
        /// <summary>
        /// 应付余额冲抵出单已被红冲
        /// </summary>
        ChargeOffRefBillHasRedworded = -800,

        /// <summary>
        /// 应付余额冲抵余额表该往来单已经平账
        /// </summary>
        ChargeOffRefBillPTypeHasBalanced = -801,

        /// <summary>
        /// 应付余额冲抵总金额大于余额表总金额
        /// </summary>
        ChargeOffTotalMoreThanRefBillUnBalancemoney = -802,

        /// <summary>
        /// 拆装上架单数量不能大于引用入单数量
        /// </summary>
        ShelveQtyMoreThanRefInBillQty = 4121,

        /// <summary>
        /// 拣货单的数量不能大于被引用的出库单数量
        /// </summary>
        PickQtyMoreThanRefOutBillQty = 4131,

        /// <summary>
        /// 过户单的数量大于被引用的出库单数量
        /// </summary>
        TransportQtyMoreThanRefOutBillQty = 4141,

        /// <summary>
        /// 调拨申请单禁止保存/复制
        /// </summary>
        RefAllotApplyBillStateIsInValid = -499,
           /// <summary>
        /// 上架单需要关联入库单
        /// </summary>
        FactInBillMustRefBill = 4181,
        /// <summary>
        /// 拆装上架单数量不能大于引用入单数量
        /// </summary>
        FactInBillQtyMoreThanRefOriginBillQty = 4182,
        /// <summary>
        /// 拣货单需要关联入库单
        /// </summary>
        FactOutBillMustRefBill = 4191,
        /// <summary>
        /// 拣货单的数量不能大于被引用的出库单数量
        /// </summary>
        FactOutBillQtyMoreThanRefOriginBillQty = 4192,
        /// <summary>
        /// 表体产品数量为空出错
        /// </summary>
        GoodsNumberOrCargoOrCustomItemOrNQtyNegative = -18,

        /// <summary>
        /// Shares the lend and borrow range with LendSerialError at -711.
        /// </summary>
        PTypeNotLendOrBorrow = -712,

        /// <summary>
        /// 借出单需要和归还单
        /// </summary>
        LendSerialError = -711,
        #endregion
        /// <summary>
        /// 请先填写成本价后再生成
        /// </summary>
        AlertInputCostPrice=-5,

        #region 草稿单暂存、生成、审核
        /// <summary>
        /// 单据日期必须等于系统日期
        /// </summary>
        BillDateMustEqualCurrentDate = 1001,

        /// <summary>
        /// 同时生成的单据已经审核
        /// </summary>
        DraftHasPassed = 1002,

        /// <summary>
        /// 单据日期不能小于当前日期
        /// </summary>
        BilldateLessThanCurrentPeriodStartDate = 1003,

        /// <summary>
        /// 单据日期必须>=当前会计期间开始日期
        /// </summary>
        IniBillDateMoreThanCurrentPeriodStartDate = 1004,

        /// <summary>
        /// 单据已删除或已作废
        /// </summary>
        BillIsInvalidOrHasDeleted = 1005,

        /// <summary>
        /// 一个账套同时有多个初始化暂存
        /// </summary>
        ActivedAccountSetsMoreThanLicenseLimit = 1006,

        /// <summary>
        /// 编辑草稿单储存前进行归档
        /// </summary>
        UpdateBillIndexFaield = 1007,

        /// <summary>
        /// 检查是否有草稿单
        /// </summary>
        SaveCheckFaield = 1008,
        #endregion

    }

    /// <summary>
    /// How the client shows Message. WithMsg is 0, so it is what an unset MsgFlag gives.
    /// </summary>
    public enum MsgType
    {
        WithMsg = 0,
        /// <summary>
        /// The client asks the user to confirm.
        /// </summary>
        WithConfirm = 1,
        /// <summary>
        /// The client asks the user for a value.
        /// </summary>
        WithCustomerInput = 2,
    }

}
