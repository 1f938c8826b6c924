/*
 * Holds the Chinese user-facing message texts for general bill operations: success and failure
 * tips, argument errors, session expiry and forced logout, save, post, audit and delete results,
 * cost recalculation, MRP runs, and generating one bill from another. Most entries are composite
 * format strings whose {n} placeholders are filled by string.Format. The caller must pass at least
 * as many arguments as the highest index plus one, or string.Format throws a FormatException.
 * Multi-part texts, such as the month-end and year-end cost prompts, are joined with \r\n\r\n, and
 * the compiler folds those literal concatenations into one constant. The class has no methods.
 */
namespace TelriDor.Web.Languages
{
    /// <summary>
    /// Most members are const, so the compiler copies their text into each calling assembly, and a
    /// changed text reaches callers only after they are rebuilt. The bill-generation members
    /// declared static string are read from this class at run time instead. Example:
    /// Application_BillOrder_Genneic_Tip formatted with "采购订单" and "CG001" gives "自动生成采购订单:CG001",
    /// while Applocation_Bill_Generate_Comment needs five arguments for {0} to {4}.
    /// Application_DownOnlineLogin_Text takes the logout time as {0} and a second value as {1}.
    /// </summary>
    public class App_Lang
    {

        /// <summary>
        ///操作成功提示
        /// </summary>
        public const string Applocation_SUCCESS_Tip = "{0}成功！";

        /// <summary>
        ///操作失败提示
        /// </summary>
        public const string Applocation_Failure_Tip = "{0}失败！";

        /// <summary>
        ///失败原因：{0}
        /// </summary>
        public const string Applocation_Failure_Reason = "失败原因：{0}";

        /// <summary>
        ///错误原因：{0}
        /// </summary>
        public const string Applocation_Errpr_Reason = "错误原因：{0}";

        /// <summary>
        ///单据过账失败,请确认后重试！{0}
        /// </summary>
        public const string Applocation_Pass_Error = "单据过账失败,请确认后重试！{0}";

        /// <summary>
        ///单据保存失败,请确认后重试！
        /// </summary>
        public const string Applocation_Save_Error = "单据保存失败,请确认后重试！";

        /// <summary>
        ///参数错误原因：{0}
        /// </summary>
        public const string Applocation_Error_Args_List = "原因：{0}";

        /// <summary>
        ///参数错误
        /// </summary>
        public const string Applocation_Args_Error = "参数错误。";

        /// <summary>
        /// 参数错误（参数不能为空）
        /// </summary>
        public const string Applocation_Args_Not_Null = "参数不能为空";

        /// <summary>
        ///参数错误
        /// </summary>
        public const string Applocation_Args_Error_Format = "参数{0}错误。";

        /// <summary>
        ///参数错误
        /// </summary>
        public const string Applocation_Method_Args_Error_Format = "调用{0}方法时参数{1}错误。";

        /// <summary>
        /// 当前账户会话已失效，请重新登录
        /// </summary>
        public const string Application_NeedLogin_Text = "会话已失效，请重新登录({0})。";

        /// <summary>
        /// 当前账户于**时间被当前部门管理员强制下线，会话失效，请重新登录
        /// </summary>
        public const string Application_DownOnlineLogin_Text = "你于{0}被管理员强制下线，会话已失效，请重新登录({1})";

        /// <summary>
        ///日志ID：{0}
        /// </summary>
        public const string Applocation_LogID = "日志ID：{0}";

        /// <summary>
        ///数据异常：{0}
        /// </summary>
        public const string Applocation_Data_Error = "数据异常：{0}";

        /// <summary>
        ///应用程序调用时产生错误！方法来源：{0}
        /// </summary>
        public const string Applocation_ErrorID = "应用程序调用时产生错误！方法来源：{0}";

        /// <summary>
        ///编号为：{0}的单据保存成功！
        /// </summary>
        public const string Applocation_Bill_Success_MessageID = "编号为：{0}的单据保存成功！";

        /// <summary>
        ///编号为：{0}的单据过账成功！
        /// </summary>
        public const string Applocation_Bill_Pass_Success_MessageID = "编号为：{0}的单据过账成功！";

        /// <summary>
        ///编号为：{0}的单据审核成功！
        /// </summary>
        public const string Applocation_Bill_Audit_Success_MessageID = "编号为：{0}的单据审核成功！";

        /// <summary>
        ///编号为：{0}的单据反审核成功！
        /// </summary>
        public const string Applocation_Bill_ReverseAudit_Success_MessageID = "编号为：{0}的单据反审核成功！";

        /// <summary>
        ///编号为：{0}的单据删除成功！
        /// </summary>
        public const string Applocation_Bill_Delete_Success_MessageID = "编号为：{0}的单据删除成功！";

        /// <summary>
        ///编号为：{0}的单据已经保存为草稿
        ///
        ///提交审核时出现异常。异常原因：{1}
        /// </summary>
        public const string Applocation_Bill_Success_Message_AuditErrID = "编号为：{0}的单据已经保存为草稿，" + "\r\n\r\n" + "提交审核时出现异常。异常原因：{1}";

        /// <summary>
        ///单据不存在
        /// </summary>
        public const string Application_Bill_NotExists = "单据不存在";

        /// <summary>
        ///订金生成关联单据:{0}
        /// </summary>
        public const string Application_Bill_Genneic_Tip = "订金生成关联单据:{0}";

        /// <summary>
        ///自动生成{0}:{1}
        /// </summary>
        public const string Application_BillOrder_Genneic_Tip = "自动生成{0}:{1}";

        /// <summary>
        ///不支持的文件类型（仅支持jpg,png格式）
        /// </summary>
        public const string Application_UpLoadImage_FormatNotMatch = "不支持的文件类型（仅支持jpg,png格式）";

        /// <summary>
        ///保存成功
        /// </summary>
        public const string Application_SAVE_Success_Message = "保存成功";

        /// <summary>
        ///上传成功
        /// </summary>
        public const string Application_UpLoadImage_Success_Message = "上传成功";

        /// <summary>
        ///还原成功
        /// </summary>
        public const string Application_RestoreImage_Success_Message = "还原成功";

        /// <summary>
        ///删除成功
        /// </summary>
        public const string Application_DeleteImage_Success_Message = "删除成功";


        /// <summary>
        ///模板保存成功
        /// </summary>
        public const string Application_Model_Success_Message = "模板保存成功！";

        /// <summary>
        ///组装拆卸单，{0}按计划生产数量生成成功！
        /// </summary>
        public const string Application_ModelToDraft_Success_Message = "组装拆卸单，{0}按计划生产数量生成成功！";

        /// <summary>
        ///批量整单收货作废成功
        /// </summary>
        public const string Application_AllotReceiveCancel_Success_Message = "批量整单收货作废成功！";

        /// <summary>
        ///批量整单收货作废失败，请确认后重试
        /// </summary>
        public const string Application_AllotReceiveCancel_Failed_Message = "批量整单收货作废失败，请确认后重试！";

        /// <summary>
        ///批量整单收货作废失败！异常ID：{0}
        /// </summary>
        public const string Application_AllotReceiveCancel_Exception_Message = "批量整单收货作废失败！异常ID：{0}";


        /// <summary>
        ///成本计算成功！
        /// </summary>
        public const string Application_CostingRerun_Success_Message = "成本计算成功！";

        /// <summary>
        ///成本计算失败，请确认后重试！
        /// </summary>
        public const string Application_CostingRerun_Failed_Message = "成本计算失败，请确认后重试！";

        /// <summary>
        ///成本计算异常！异常ID：{0}
        /// </summary>
        public const string Application_CostingRerun_Exception_Message = "成本计算异常！异常ID：{0}";

        /// <summary>
        ///成本计算后数据校验失败，可能存在红冲或者补单或者验收作废操作，请确认后重试！
        /// </summary>
        public const string Application_CostingRerun_VerifyFailed_Message = "成本计算后数据校验失败，可能存在红冲或者补单或者验收作废操作，请确认后重试！";

        /// <summary>
        ///系统不需要进行成本重算！
        /// </summary>
        public const string Application_CostingRerun_NoNeed_Message = "系统不需要进行成本重算！";

        /// <summary>
        ///系统需要进行成本重算！
        /// </summary>
        public const string Application_CostingRerun_Need_Message = "系统需要进行成本重算！";

        /// <summary>
        ///系统检测到本期有未成本计算的单据，请成本计算后再月结！
        ///
        ///点击【确定】将开始成本计算，点击【取消】则取消月结。
        /// </summary>
        public const string Application_CostingRerun_Need_MonthEnd_Message = "系统检测到本期有未成本计算的单据，请成本计算后再月结！" + "\r\n\r\n" + "点击【确定】将开始成本计算，点击【取消】则取消月结。";

        /// <summary>
        ///系统检测到本期有未成本计算的单据，请成本计算后再年结存！
        ///
        ///点击【确定】将开始成本计算，点击【取消】则取消年结存。
        /// </summary>
        public const string Application_CostingRerun_Need_YearEnd_Message = "系统检测到本期有未成本计算的单据，请成本计算后再年结存！" + "\r\n\r\n" + "点击【确定】将开始成本计算，点击【取消】则取消年结存。";


        /// <summary>
        ///MRP计算成功！
        /// </summary>
        public const string Application_MRPCosting_Success_Message = "MRP计算成功！";

        /// <summary>
        ///MRP计算失败，请确认后重试！
        /// </summary>
        public const string Application_MRPCosting_Failed_Message = "MRP计算失败，请确认后重试！";

        /// <summary>
        ///MRP计算异常！异常ID：{0}
        /// </summary>
        public const string Application_MRPCosting_Exception_Message = "MRP计算异常！异常ID：{0}";

        /// <summary>
        ///保存成功！系统自动生成MRP运算单据编号{0}
        /// </summary>
        public const string Application_MRPBill_Success_MessageID = "保存成功！系统自动生成MRP运算单据编号{0}";

        /// <summary>
        ///单据第{0}行产成品【{1}】的成本算法不是移动加权或全月平均！
        /// </summary>
        public const string Application_Manufacture_Product_CostingType_MessageID = "单据第{0}行产成品【{1}】的成本算法不是移动加权或全月平均！";

        /// <summary>
        ///单据第{0}行物料【{1}】的成本算法不是移动加权或全月平均！
        /// </summary>
        public const string Application_Manufacture_Material_CostingType_MessageID = "单据第{0}行物料【{1}】的成本算法不是移动加权或全月平均！";

        /// <summary>
        ///编号为：{0}的{1}已生成！
        /// </summary>
        public const string Applocation_Bill_Generate_Success_MessageID = "编号为：{0}的{1}已生成！";

        /// <summary>
        ///生成{0}失败：
        /// </summary>
        public static string Applocation_Bill_Generate_Fail = "生成{0}失败：";


        /// <summary>
        ///生成{0}成功！单据编号为：{1}
        /// </summary>
        public static string Applocation_Bill_Generate_Success = "生成{0}成功！单据编号为：{1}";


        /// <summary>
        ///由{0}【{1}】生成【{2}】{3}：{4}
        /// </summary>
        public static string Applocation_Bill_Generate_Comment = "由{0}【{1}】生成【{2}】{3}：{4}";


        /// <summary>
        ///数据不能为空
        /// </summary>
        public const string Applocation_Bill_Data_IsNull = "数据不能为空";

        /// <summary>
        ///审核单据单据编号不能为空！
        /// </summary>
        public const string Applocation_Bill_Data_Audit_BillCodeIsEmpty = "审核单据单据编号不能为空！";

        /// <summary>
        ///对应委外任务单有多币种，请在报表中生成 或 通过委外验收单引入质检单!
        /// </summary>
        public const string Applocation_Bill_Generate_Subcontract_QCToReceive_NormalCid = "对应委外任务单有多币种，请在报表中生成 或 通过委外验收单引入质检单!";

        /// <summary>
        ///调入的生产任务单【{0}】【{1}】对应的生产任务单明细需要送检！请重新调单处理！
        /// </summary>
        public const string Applocation_ReceiveBill_SaveData_Verify_Selfmade_TaskPQType = "调入的生产任务单【{0}】【{1}】对应的生产任务单明细需要送检！请重新调单处理！";

        /// <summary>
        ///调入的委外任务单【{0}】【{1}】对应的委外任务单明细需要送检！请重新调单处理！
        /// </summary>
        public const string Applocation_ReceiveBill_SaveData_Verify_Subcontract_TaskPQType = "调入的委外任务单【{0}】【{1}】对应的委外任务单明细需要送检！请重新调单处理！";

        /// <summary>
        ///单据第【{0}】行商品没有对应的采购订单不能保存！
        /// </summary>
        public const string Applocation_PQSendBill_SaveData_Verify_OrderExists = "单据第【{0}】行商品没有对应的采购订单不能保存！";

        /// <summary>
        ///单据第【{0}】行商品对应的采购订单明细无需送检！请重新调单处理！
        /// </summary>
        public const string Applocation_PQSendBill_SaveData_Verify_OrderPQType = "单据第【{0}】行商品对应的采购订单明细无需送检！请重新调单处理！";

        /// <summary>
        ///单据第【{0}】行商品对应的生产任务明细无需送检！请重新调单处理！
        /// </summary>
        public const string Applocation_PQSendBill_SaveData_Verify_Selfmade_TaskPQType = "单据第【{0}】行商品对应的生产任务明细无需送检！请重新调单处理！";

        /// <summary>
        ///单据第【{0}】行商品对应的委外任务明细无需送检！请重新调单处理！
        /// </summary>
        public const string Applocation_PQSendBill_SaveData_Verify_Subcontract_TaskPQType = "单据第【{0}】行商品对应的委外任务明细无需送检！请重新调单处理！";

        /// <summary>
        ///单据第【{0}】行商品【{1}】的引用的任务单【{2}】未审核！
        /// </summary>
        public const string Applocation_PQSendBill_Data_Verify_TaskAudit = "单据第【{0}】行商品【{1}】的引用的任务单【{2}】未审核！";

        /// <summary>
        ///单据第【{0}】行商品【{1}】的引用的任务单【{2}】未审核！
        /// </summary>
        public const string Applocation_PQSendBill_Data_Verify_DispatchAudit = "单据第【{0}】行商品【{1}】的引用的任务单【{2}】未审核！";

        /// <summary>
        ///单据第【{0}】行商品【{1}】的送检基本数量不能大于派工单对应的工序交接单最后一次移交数量！
        /// </summary>
        public const string Applocation_PQSendBill_Data_Verify_HandOverQty = "单据第【{0}】行商品【{1}】的送检基本数量不能大于派工单对应的工序交接单最后一次移交数量！";


        /// <summary>
        ///生成{0}失败，单据不存在，无法生单!
        /// </summary>
        public static string Applocation_Bill_Generate_SourceData_NotFound = "单据不存在，无法生单!";

        /// <summary>
        ///生成{0}失败，单据未审核，无法生单!
        /// </summary>
        public static string Applocation_Bill_Generate_SourceData_NotAudit = "单据未审核，无法生单!";

        /// <summary>
        ///生成{0}失败，单据已中止，无法生单!
        /// </summary>
        public static string Applocation_Bill_Generate_SourceData_Stop = "单据已中止，无法生单!";

        /// <summary>
        ///生成{0}失败，已送检完成，无需生单！
        /// </summary>
        public static string Applocation_Bill_Generate_OrderToBuyPQ_NotNeed = "已送检完成，无需生单！";

        /// <summary>
        ///生成{0}失败，已采购完成，无需生单！
        /// </summary>
        public static string Applocation_Bill_Generate_OrderToBuy_NotNeed = "已采购完成，无需生单！";

        /// <summary>
        ///生成{0}失败，已派工完成，无需生单！
        /// </summary>
        public static string Applocation_Bill_Generate_TaskToDispatch_NotNeed = "已派工完成，无需生单！";

        /// <summary>
        ///生成{0}失败，已质检完成，无需生单！
        /// </summary>
        public static string Applocation_Bill_Generate_QCToBuy_NotNeed = "已质检完成，无需生单！";

        /// <summary>
        ///生成{0}失败，已验收完成，无需生单！
        /// </summary>
        public static string Applocation_Bill_Generate_QCToReceive_NotNeed = "已验收完成，无需生单！";

        /// <summary>
        ///生成{0}失败，【{1}】未审核，请审核后生单！
        /// </summary>
        public static string Applocation_Bill_Generate_TaskToPQSend_NotAudit = "【{0}】未审核，请审核后生单！";

        /// <summary>
        ///生成{0}失败，【{1}】暂无需要生成的明细！
        /// </summary>
        public static string Applocation_Bill_Generate_TaskToPQSend_NotGenData = "【{0}】暂无需要生成的明细！";

        /// <summary>
        ///生成{0}失败，【{1}】车间为空！不能生成单据！
        /// </summary>
        public static string Applocation_Bill_Generate_TaskToPQSend_NotWID = "【{0}】车间为空！不能生成单据！";

        /// <summary>
        ///生成{0}失败，领料单没有获取到业务类别！不能生成单据！
        /// </summary>
        public static string Applocation_Bill_Generate_TaskToMaterial_NotOtherInOutType = "领料单没有获取到业务类别！不能生成单据！";
    }
}
