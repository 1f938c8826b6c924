using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos.GenBill
{
    /// <summary>
    /// Settings for turning selected task rows into material-issue documents. GenBillType and
    /// CollectType decide how the Details are grouped into output documents.
    /// </summary>
    public class SelfMadeTaskToSelfMadeMaterialParams
    {
        /// <summary>
        /// 生成方式
        /// </summary>
        public GenBillType GenBillType { get; set; }

        /// <summary>
        /// 自动通过
        /// </summary>
        public bool IsAutoPass { get; set; }

        /// <summary>
        /// 引单合并方式
        /// </summary>
        public CollectType CollectType { get; set; }

        /// <summary>
        /// The outbound (Kout) and inbound (Kin) IDs, each paired with its full name for display.
        /// </summary>
        public int KoutID { get; set; }

        public string KoutFullName { get; set; }

        public int KinID { get; set; }

        public string KinFullName { get; set; }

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
        /// 合并生成退料单时是否按颜色分单
        /// </summary>
        public bool ShowColorSpec { get; set; }

        /// <summary>
        /// The rows to generate from. Nothing here guards against null or empty, so callers need to
        /// check before iterating.
        /// </summary>
        public List<SelfMadeTaskToSelfMadeMaterialDetail> Details { get; set; }
    }

    /// <summary>
    /// Identifies one source row. What BillNumberID means depends on the source, as its own comment
    /// says, so read it together with how the generation was started.
    /// </summary>
    public class SelfMadeTaskToSelfMadeMaterialDetail
    {
        /// <summary>
        /// 当任务单引投料发料，这里是任务单行Module，当是投料发料参考，这里是SelfMadeMaterial的ID
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 任务单ID
        /// </summary>
        public long ID { get; set; }

        /// <summary>
        /// 任务单单号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 明细级生成（ShowType "0"）时选中的材料行（领料）和产品行（退料）
        /// </summary>
        public long DID { get; set; }
        public long DetailRowID { get; set; }
    }
}
