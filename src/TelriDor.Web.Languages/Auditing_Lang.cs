/*
 * Holds the Chinese message texts for the bill approval workflow: submitting for audit, approving,
 * revoking a submission and reverse-auditing, their batch variants, and the condition descriptions
 * shown for audit rules. Each batch text repeats a single-bill reason behind a 单据编号【{0}】失败原因：
 * prefix, so {0} takes the bill number. The batch summaries take the success count as {0} and the
 * failure count as {1}. Texts that list several possible causes number them and join them with \n,
 * and the compiler folds those pieces into one constant. Every member is a const string, and the
 * class has no methods.
 */
namespace TelriDor.Web.Languages
{
    /// <summary>
    /// Entries that begin with \n, such as AuditingResult_Error and the two submitted-for-audit and
    /// no-audit-needed texts, start on a new line when appended after another message. The region
    /// tips describe numeric ranges: Auditing_Region_BEGIN_END_Tip with "金额", 100 and 500 gives
    /// "金额从100至500审核", while the BEGIN and End variants state only a lower bound (大于等于) or an upper
    /// bound (小于等于). The TextUserDefine tips put a comma after {0} before the comparison word. For
    /// a batch summary, BatchAuditingBill_AuditBill_SucessInfo with 8 and 2 gives
    /// "已有8张单据审核成功，2张单据未审核成功！".
    /// </summary>
    public class Auditing_Lang
    {
        /// <summary>
        ///
        /// 审核结果:{0}
        /// </summary>
        public const string AuditingResult_Error = "\n" + "审核结果:{0}";

        /// <summary>
        ///设置的审核数据异常,共查询出{0}条
        /// </summary>
        public const string AuditingEntity_Count_Error = "设置的审核数据异常,共查询出{0}条";

        /// <summary>
        ///单据必须全部审核
        /// </summary>
        public const string Auditing_Is_All = "单据必须全部审核";

        /// <summary>
        ///审核条件与“单据必须全部审核”不匹配
        /// </summary>
        public const string Auditing_Is_All_ERROR = "审核条件与“单据必须全部审核”不匹配";

        /// <summary>
        ///商品：{0},扣率{1}
        /// </summary>
        public const string Auditing_BillDiscount_Tip = "商品：{0},扣率{1}";

        /// <summary>
        ///商品：{0},差额率{1}
        /// </summary>
        public const string Auditing_BillRecPrice_Tip = "商品：{0},差额率{1}";

        /// <summary>
        /// 客户，合计欠款：{0}元
        /// </summary>
        public const string Auditing_CreditLimit_Tip = "合计欠款：{0}元";

        /// <summary>
        ///赠品：{0}
        /// </summary>
        public const string Auditing_BillPtypeIsGift_Tip = "赠品：{0}";

        /// <summary>
        ///商品：{0},{1}：{2},{3}：{4}
        /// </summary>
        public const string Auditing_ApplyMoney_Tip = "商品：{0},{1}：{2},{3}：{4}";

        /// <summary>
        ///仓库：{0},商品：{1}
        /// </summary>
        public const string Auditing_SuperiorStockLimit_Tip = "仓库：{0},商品：{1}";

        /// <summary>
        ///{0},超额数量{1}
        /// </summary>
        public const string Auditing_GoodsExcessPicking_Tip = "{0},超额数量{1}";

        /// <summary>
        ///{0}大于等于{1}审核
        /// </summary>
        public const string Auditing_Region_BEGIN_Tip = "{0}大于等于{1}审核";

        /// <summary>
        ///{0}小于等于{1}审核
        /// </summary>
        public const string Auditing_Region_End_Tip = "{0}小于等于{1}审核";

        /// <summary>
        ///{0}从{1}至{2}审核
        /// </summary>
        public const string Auditing_Region_BEGIN_END_Tip = "{0}从{1}至{2}审核";


        /// <summary>
        ///当前单据已经存在审核数据,请勿重复提交
        /// </summary>
        public const string Auditing_EXISTS_BillData = "当前单据已经存在审核数据,请勿重复提交";

        /// <summary>
        ///更新单据审核状态时异常
        /// </summary>
        public const string Auditing_Update_BillStatus_Tip = "更新单据审核状态时异常";

        /// <summary>
        ///更新单据审核状态时失败
        /// </summary>
        public const string Auditing_Update_BillStatus_Errpr = "更新单据审核状态时失败";


        /// <summary>
        ///编号为：{0}的单据目前正在审核，不允许此操作！
        /// </summary>
        public const string Auditing_Update_BillStatus_Auditing_NotPass = "编号为：{0}的单据目前正在审核，不允许此操作！";

        /// <summary>
        ///编号为：{0}的单据已经审核通过，不允许此操作！
        /// </summary>
        public const string Auditing_Update_BillStatus_Auditing_Pass = "编号为：{0}的单据已经审核通过，不允许此操作！";

        /// <summary>
        ///编号为：{0}的单据已经被引用且存在审核条件，不允许保存！
        /// </summary>
        public const string Auditing_BillStatus_IsGoodsBillrefer_Pass = "编号为：{0}的单据已经被引用且存在审核条件，不允许保存！";

        /// <summary>
        ///单据已经提交审核！
        /// </summary>
        public const string Applocation_Bill_Success_Auditing_MessageID = "\n 单据已经提交审核！";

        /// <summary>
        ///单据无需审核！
        /// </summary>
        public const string Applocation_Bill_Success_Auditing_NoNeedAudit_MessageID = "\n 单据无需审核！";

        /// <summary>
        ///提交审核的单据必须已经保存
        /// </summary>
        public const string Application_Audit_BillnumberID_NotExits = "提交审核的单据必须已经保存";


        /// <summary>
        ///当前操作员不是该单据的制单人，不能撤销审核！
        /// </summary>
        public const string Auditing_RevokeAuditBill_Not_Maker = "当前操作员不是该单据的制单人，不能撤销审核！";

        /// <summary>
        ///此单据的审核提交记录不存在，不能撤销审核！
        /// </summary>
        public const string Auditing_RevokeAuditBill_NotExits = "此单据的审核提交记录不存在，不能撤销审核！";

        /// <summary>
        ///该单据已经有人审核了,不能撤销审核！
        /// </summary>
        public const string Auditing_RevokeAuditBill_Pass_ERROR = "该单据已经有人审核了,不能撤销审核！";


        /// <summary>
        ///您没有修改自己草稿的权限,不能撤销审核！
        /// </summary>
        public const string Auditing_RevokeAuditBill_Not_Modify_OwnDraft_Limit = "您没有修改自己草稿的权限,不能撤销审核！";


        /// <summary>
        ///订单已经被调用过，不能撤销审核！
        /// </summary>
        public const string Auditing_RevokeAuditBill__OrderQuoted = "订单已经被调用过，不能撤销审核！";

        /// <summary>
        ///调拨申请单已经被调用过，不能撤销审核！
        /// </summary>
        public const string Auditing_RevokeAuditBill__AllotRequestQuoted = "调拨申请单已经被调用过，不能撤销审核！";


        /// <summary>
        ///该单据已经过账，不能撤销审核！
        /// </summary>
        public const string Auditing_RevokeAuditBill_Posted = "该单据已经过账，不能撤销审核！";

        /// <summary>
        ///单据撤销审核完成!
        /// </summary>
        public const string Auditing_RevokeAuditBill_Pass_Success = "单据撤销审核完成!";


        /// <summary>
        ///此单据已审核通过，无需再审核！
        /// </summary>
        public const string BillAuditService_AuditBill_BillPassed = "此单据已审核通过，无需再审核！";

        /// <summary>
        ///没有审核此类单据的权限！
        /// </summary>
        public const string BillAuditService_AuditBill_NoLimit = "没有审核此类单据的权限！";

        /// <summary>
        ///此单据审核类型为“顺序审批”，必须按顺序进行审核！原因可能如下：
        ///
        ///1) 还没有到您审核的级数
        ///2) 您没有审核此类单据的权限
        ///3) 此单据不满足您所在级别的审核原因
        ///4) 本级审核已完成，不可重复审核！
        /// </summary>
        public const string BillAuditService_AuditBill_Level = "此单据审核类型为“顺序审批”，必须按顺序进行审核！原因可能如下：" + "\n\n" + "1) 还没有到您审核的级数" + "\n" + "2) 您没有审核此类单据的权限" + "\n" + "3) 此单据不满足您所在级别的审核原因" + "\n" + "4) 本级审核已完成，不可重复审核！";

        /// <summary>
        ///单据审核不通过，无需再审核！
        /// </summary>
        public const string BillAuditService_AuditBill_Pass_ERROR = "单据审核不通过，无需再审核！";

        /// <summary>
        ///此单据的审核记录不存在！
        /// </summary>
        public const string BillAuditService_AuditBill_NotExits = "此单据的审核记录不存在！";

        /// <summary>
        ///您已经审核，无需再审核！
        /// </summary>
        public const string BillAuditService_AuditBill_OperatorPassed = "您已经审核，无需再审核！";

        /// <summary>
        ///此单据是原始草稿，请先提交审核！
        /// </summary>
        public const string BillAuditService_AuditBill_IsDraft = "此单据是原始草稿，请先提交审核！";

        /// <summary>
        ///单据审核完成！
        /// </summary>
        public const string BillAuditService_AuditBill_Pass_Success = "单据审核完成！";



        /// <summary>
        ///此单据审核类型为“会签审批”原因可能如下：
        ///
        ///1) 您没有审核此类单据的权限
        ///2) 此单据不满足您所在级别的审核原因
        ///3) 本级审核已完成，不可重复审核！
        ///4) 启用了出入库审核，还没有到您审核的级数！
        /// </summary>
        public const string BillAuditServer_AuditBill_AuditFinish = "此单据审核类型为“会签审批”原因可能如下：" + "\n\n" + "1) 您没有审核此类单据的权限" + "\n" + "2) 此单据不满足您所在级别的审核原因" + "\n" + "3) 本级审核已完成，不可重复审核！" + "\n" + "4) 启用了出入库审核，还没有到您审核的级数！";

        /// <summary>
        ///此单据无需审核！
        /// </summary>
        public const string Audit_BillAuditing_NOT_Audit = "此单据无需审核！";

        /// <summary>
        ///此单据无需审核，原因可能如下：
        ///
        ///1) 此单据已审核通过
        ///2) 此单据审核不通过
        ///3) 此单据是原始草稿，请先提交审核
        ///4) 此单据无需审核
        /// </summary>
        public const string Audit_BillAuditing_NOTNEED_Audit = "此单据无需审核，原因可能如下：" + "\n\n" + "1) 此单据已审核通过" + "\n" + "2) 此单据审核不通过" + "\n" + "3) 此单据是原始草稿，请先提交审核" + "\n" + "4) 此单据无需审核";

        /// <summary>
        ///单据审核失败！
        /// </summary>
        public const string Audit_BillAuditing_Pass_ERROR = "单据审核失败！";


        /// <summary>
        ///单据反审核失败！
        /// </summary>
        public const string Audit_BillReverseAuditing_Pass_ERROR = "单据反审核失败！";

        /// <summary>
        ///审核不通过的草稿无需反审核！
        /// </summary>
        public const string BillAuditServices_ReverseAuditing_Pass_ERROR = "审核不通过的草稿无需反审核！";

        /// <summary>
        ///您不是审核人，不能进行反审核！
        /// </summary>
        public const string BillAuditServices_ReverseAuditing_Not_Auditer = "您不是审核人，不能进行反审核！";

        /// <summary>
        ///该单据已经过账，不能进行反审核！
        /// </summary>
        public const string BillAuditServices_ReverseAuditing_Posted = "该单据已经过账，不能进行反审核！";


        /// <summary>
        ///订单已经被调用过，不能进行反审核！
        /// </summary>
        public const string BillAuditServices_ReverseAuditing_OrderQuoted = "订单已经被调用过，不能进行反审核！";

        /// <summary>
        ///调拨申请单已经被调用过，不能进行反审核！
        /// </summary>
        public const string BillAuditServices_ReverseAuditing_AllotRequestQuoted = "调拨申请单已经被调用过，不能进行反审核！";

        /// <summary>
        ///请购单已经被调用过，不能进行反审核！
        /// </summary>
        public const string BillAuditServices_ReverseAuditing_BuyRequestQuoted = "请购单已经被调用过，不能进行反审核！";

        /// <summary>
        ///该种单据没有设置审核，无需进行反审核！
        /// </summary>
        public const string BillAuditServices_ReverseAuditing_NotSetAudit = "该种单据没有设置审核，无需进行反审核！";

        /// <summary>
        ///该单据没有提交审核，没有审核记录，无需进行反审核！
        /// </summary>
        public const string BillAuditServices_ReverseAuditing_NotSubmit = "该单据没有提交审核，没有审核记录，无需进行反审核！";

        /// <summary>
        ///单据反审核完成！
        /// </summary>
        public const string BillAuditServices_ReverseAuditing_Pass_Success = "单据反审核完成！";

        /// <summary>
        ///已有{0}张单据审核成功，{1}张单据未审核成功！
        /// </summary>
        public const string BatchAuditingBill_AuditBill_SucessInfo = "已有{0}张单据审核成功，{1}张单据未审核成功！";

        /// <summary>
        ///已有{0}张单据审核成功，{1}张单据未审核成功，请确认后重试！
        /// </summary>
        public const string BatchAuditingBill_AuditBill_ErrorInfo = "已有{0}张单据审核成功，{1}张单据未审核成功，请确认后重试！";

        /// <summary>
        ///单据编号【{0}】失败原因：此单据已审核通过，无需再审核！
        /// </summary>
        public const string BatchAuditingBill_AuditBill_BillPassed = "单据编号【{0}】失败原因：此单据已审核通过，无需再审核！";

        /// <summary>
        ///单据编号【{0}】失败原因：没有审核此类单据的权限！
        /// </summary>
        public const string BatchAuditingBill_AuditBill_NoLimit = "单据编号【{0}】失败原因：没有审核此类单据的权限！";

        /// <summary>
        ///单据编号【{0}】失败原因：此单据审核类型为“顺序审批”，必须按顺序进行审核！原因可能如下：
        ///
        ///1) 还没有到您审核的级数
        ///2) 您没有审核此类单据的权限
        ///3) 此单据不满足您所在级别) 本级审核已完成，不可重复审核！
        /// </summary>
        public const string BatchAuditingBill_AuditBill_Level = "单据编号【{0}】失败原因：此单据审核类型为“顺序审批”，必须按顺序进行审核！原因可能如下：" + "\n\n" + "1) 还没有到您审核的级数" + "\n" + "2) 您没有审核此类单据的权限" + "\n" + "3) 此单据不满足您所在级别) 本级审核已完成，不可重复审核！";

        /// <summary>
        ///单据编号【{0}】失败原因：单据审核不通过，无需再审核！
        /// </summary>
        public const string BatchAuditingBill_AuditBill_Pass_ERROR = "单据编号【{0}】失败原因：单据审核不通过，无需再审核！";

        /// <summary>
        ///单据编号【{0}】失败原因：此单据的审核记录不存在！
        /// </summary>
        public const string BatchAuditingBill_AuditBill_NotExits = "单据编号【{0}】失败原因：此单据的审核记录不存在！";

        /// <summary>
        ///单据编号【{0}】失败原因：您已经审核，无需再审核！
        /// </summary>
        public const string BatchAuditingBill_AuditBill_OperatorPassed = "单据编号【{0}】失败原因：您已经审核，无需再审核！";

        /// <summary>
        ///单据编号【{0}】失败原因：调拨申请单已经被调用过，不能进行反审核！
        /// </summary>
        public const string BatchAuditServices_ReverseAuditing_AllotRequestQuoted = "单据编号【{0}】失败原因：调拨申请单已经被调用过，不能进行反审核！";

        /// <summary>
        ///单据批量审核完成！
        /// </summary>
        public const string BatchAuditingBill_AuditBill_Pass_Success = "单据批量审核完成！";

        /// <summary>
        ///单据编号【{0}】失败原因：此单据审核类型为“会签审批”原因可能如下：
        ///
        ///1) 您没有审核此类单据的权限
        ///2) 此单据不满足您所在级别的审核原因
        ///3) 本级审核已完成，不可重复审核！
        /// 4)启用了出入库审核，还没有到您审核的级数！
        /// </summary>
        public const string BatchAuditingBill_AuditBill_AuditFinish = "单据编号【{0}】失败原因：此单据审核类型为“会签审批”原因可能如下：" + "\n\n" + "1) 您没有审核此类单据的权限" + "\n" + "2) 此单据不满足您所在级别的审核原因" + "\n" + "3) 本级审核已完成，不可重复审核！" + "\n" + " 4)启用了出入库审核，还没有到您审核的级数！";

        /// <summary>
        ///单据编号【{0}】失败原因：此单据是原始草稿，请先提交审核！
        /// </summary>
        public const string BatchAuditingBill_AuditBill_IsDraft = "单据编号【{0}】失败原因：此单据是原始草稿，请先提交审核！";

        /// <summary>
        ///单据编号【{0}】失败原因：此单据无需审核！
        /// </summary>
        public const string BatchAuditingBill_NOT_Audit = "单据编号【{0}】失败原因：此单据无需审核！";

        /// <summary>
        ///单据编号【{0}】失败原因：此单据无需审核，原因可能如下：
        ///
        ///1) 此单据已审核通过
        ///2) 此单据审核不通过
        ///3) 此单据是原始草稿，请先提交审核
        ///4) 此单据无需审核
        /// </summary>
        public const string BatchAuditingBill_NOTNEED_Audit = "单据编号【{0}】失败原因：此单据无需审核，原因可能如下：" + "\n\n" + "1) 此单据已审核通过" + "\n" + "2) 此单据审核不通过" + "\n" + "3) 此单据是原始草稿，请先提交审核" + "\n" + "4) 此单据无需审核";







        /// <summary>
        ///已有{0}张单据反审核成功，{1}张单据未反审核成功！
        /// </summary>
        public const string BatchReverseAuditingBill_ReverseAuditingBill_SucessInfo = "已有{0}张单据反审核成功，{1}张单据未反审核成功！";

        /// <summary>
        ///已有{0}张单据反审核成功，{1}张单据未反审核成功，请确认后重试！
        /// </summary>
        public const string BatchReverseAuditingBill_ReverseAuditingBill_ErrorInfo = "已有{0}张单据反审核成功，{1}张单据未反审核成功，请确认后重试！";

        /// <summary>
        ///单据编号【{0}】失败原因：审核不通过的草稿无需反审核！
        /// </summary>
        public const string BatchReverseAuditingBill_ReverseAuditingBill_Pass_ERROR = "单据编号【{0}】失败原因：审核不通过的草稿无需反审核！";

        /// <summary>
        ///单据编号【{0}】失败原因：您不是审核人，不能进行反审核！
        /// </summary>
        public const string BatchReverseAuditingBill_ReverseAuditingBill_Not_Auditer = "单据编号【{0}】失败原因：您不是审核人，不能进行反审核！";

        /// <summary>
        ///单据编号【{0}】失败原因：该单据已经过账，不能进行反审核！
        /// </summary>
        public const string BatchReverseAuditingBill_ReverseAuditingBill_Posted = "单据编号【{0}】失败原因：该单据已经过账，不能进行反审核！";

        /// <summary>
        ///单据编号【{0}】失败原因：单据已经被调用过，不能进行反审核！
        /// </summary>
        public const string BatchReverseAuditingBill_ReverseAuditingBill_OrderQuoted = "单据编号【{0}】失败原因：单据已经被调用过，不能进行反审核！";

        /// <summary>
        ///单据编号【{0}】失败原因：请购单已经被调用过，不能进行反审核！
        /// </summary>
        public const string BatchReverseAuditingBill_ReverseAuditingBill_RequestQuoted = "单据编号【{0}】失败原因：请购单已经被调用过，不能进行反审核！";

        /// <summary>
        ///单据编号【{0}】失败原因：该单据没有提交审核，没有审核记录，无需进行反审核！
        /// </summary>
        public const string BatchReverseAuditingBill_ReverseAuditingBill_NotSubmit = "单据编号【{0}】失败原因：该单据没有提交审核，没有审核记录，无需进行反审核！";

        /// <summary>
        ///单据反审核完成！
        /// </summary>
        public const string BatchReverseAuditingBill_ReverseAuditingBill_Pass_Success = "单据反审核完成！";
        #region 审核队列信息改造

        /// <summary>
        ///启用了“制单人同审核人相同单据自动审核通过”，系统自动审核通过
        /// </summary>
        public const string Auditing_Maker_AutoPass = "启用了“制单人同审核人相同单据自动审核通过”，系统自动审核通过";

        /// <summary>
        ///审核数据不存在
        /// </summary>
        public const string Auditing_NotData = "审核数据不存在";

        /// <summary>
        ///当前单据不存在审核人数据
        /// </summary>
        public const string Auditing_NotData_QueryBillAuditingParson = "当前单据不存在审核人数据";


        /// <summary>
        ///此单据审核类型为“会签审批”原因可能如下：
        ///
        ///1) 您没有审核此类单据的权限
        ///2) 此单据不满足您所在级别的审核原因
        ///3) 本级审核已完成，不可重复审核
        /// 4)启用了出入路审核还没有到您审核的级数
        /// </summary>
        public const string Auditing_NotData_QueryBillAuditingParsonInOrOut = "此单据审核类型为“会签审批”原因可能如下：" + "\n\n" + "1) 您没有审核此类单据的权限" + "\n" + "2) 此单据不满足您所在级别的审核原因" + "\n" + "3) 本级审核已完成，不可重复审核" + "\n" + " 4)启用了出入路审核还没有到您审核的级数";

        /// <summary>
        ///当前不是待审核或审核中的单据
        /// </summary>
        public const string Auditing_Status_NotMatch = "当前不是待审核或审核中的单据";

        /// <summary>
        ///当前层级无审核人数据
        /// </summary>
        public const string Auditing_Step_NotData_Level = "当前层级无审核人数据";

        /// <summary>
        ///当前审核人已经审核
        /// </summary>
        public const string Auditing_Step_NotNeedAudit = "当前审核人已经审核";

        /// <summary>
        ///商品：{0}，超额数量：{1}
        /// </summary>
        public const string Auditing_Region_ThanOrderQty = "商品：{0}，超额数量：{1}";

        /// <summary>
        ///{0}大于等于{1}审核
        /// </summary>
        public const string Auditing_UserDefine_Region_BEGIN_Tip = "{0}大于等于{1}审核";

        /// <summary>
        ///{0}小于等于{1}审核
        /// </summary>
        public const string Auditing_UserDefine_Region_End_Tip = "{0}小于等于{1}审核";

        /// <summary>
        ///{0}从{1}至{2}审核
        /// </summary>
        public const string Auditing_UserDefine_Region_BEGIN_END_Tip = "{0}从{1}至{2}审核";

        /// <summary>
        ///{0}等于自定义审核内容【{1}】审核
        /// </summary>
        public const string Auditing_TextUserDefine_Equal_Tip = "{0},等于自定义审核内容【{1}】审核";

        /// <summary>
        ///{0}不等于自定义审核内容【{1}】审核
        /// </summary>
        public const string Auditing_TextUserDefine_NotEqual_Tip = "{0},不等于自定义审核内容【{1}】审核";

        /// <summary>
        ///{0}包含自定义审核内容【{1}】审核
        /// </summary>
        public const string Auditing_TextUserDefine_Contain_Tip = "{0},包含自定义审核内容【{1}】审核";

        /// <summary>
        ///{0}不包含自定义审核内容【{1}】审核
        /// </summary>
        public const string Auditing_TextUserDefine_NotContain_Tip = "{0},不包含自定义审核内容【{1}】审核";

        #endregion
    }
}
