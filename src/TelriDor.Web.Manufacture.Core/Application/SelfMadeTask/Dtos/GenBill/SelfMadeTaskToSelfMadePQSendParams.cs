using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos.GenBill
{
    /// <summary>
    /// Settings for turning task rows into inspection-request documents. Same shape as the
    /// material-issue params, except IsAutoAudit takes the place of IsAutoPass and there are no
    /// Kout/Kin fields.
    /// </summary>
    public class SelfMadeTaskToSelfMadePQSendParams
    {
        /// <summary>
        /// 生成方式
        /// </summary>
        public GenBillType GenBillType { get; set; }

        /// <summary>
        /// 是否生成后直接审批
        /// </summary>
        public bool IsAutoAudit { get; set; }

        /// <summary>
        /// 引单合并方式
        /// </summary>
        public CollectType CollectType { get; set; }

        /// <summary>
        /// 员工ID
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// Display name paired with EID. The DFullName below is paired with DID in the same way.
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public int DID { get; set; }

        public string DFullName { get; set; }
        /// <summary>
        /// 引单时显示按生成方式引单
        /// </summary>
        public string ShowType { get; set; }
        /// <summary>
        /// 共生成或合并生成单据张数
        /// </summary>
        public int CollectCount { get; set; }
        /// <summary>
        /// 用户id
        /// </summary>
        public long UserId { get; set; }
        /// <summary>
        /// 用户名称
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// The source rows. There is no null or empty default.
        /// </summary>
        public List<SelfMadeTaskToSelfMadePQSendDetail> Details { get; set; }
    }

    public class SelfMadeTaskToSelfMadePQSendDetail
    {
        /// <summary>
        /// BillNumberID and ID together identify the source task row.
        /// </summary>
        public long BillNumberID { get; set; }

        public long ID { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 明细级生成（ShowType "0"）时按它去掉选中的行
        /// </summary>
        public int SID { get; set; }
    }
}
