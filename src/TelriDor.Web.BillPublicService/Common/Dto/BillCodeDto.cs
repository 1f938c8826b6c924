using TelriDor.Web.Models;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    /// <summary>
    /// Carries no EntityClass attribute, so its keys are not forced to lower case.
    /// </summary>
    public class BillCodeDto
    {
        /// <summary>
        /// 单据ID
        /// </summary>
        public long BillnumberId { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 客户全称
        /// </summary>
        public string KFullName { get; set; }

        /// <summary>
        /// 职员全称
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 部门全称
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 仓库ID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 职员ID
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 单据编码
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 触发时机key
        /// </summary>
        public string TriggerKey { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public string MakerName { get; set; }

        /// <summary>
        /// Holds a name as a string and no ID, unlike SID and EID.
        /// </summary>
        public string DealBFullName { get; set; }

        /// <summary>
        /// The lower-case name is kept as written, since callers may rely on this exact spelling.
        /// </summary>
        public string wfullname { get; set; }

        /// <summary>
        /// 需要更新单据编码规则种子
        /// </summary>
        public bool NeedUpdateCodeSeed { get; set; }
        /// <summary>
        /// 制单人ID
        /// </summary>
        public int Maker { get; set; }
        /// <summary>
        /// 往来单位ID
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// 仓库ID
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 部门ID
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 车间ID
        /// </summary>
        public int WID { get; set; }
    }
}
