using TelriDor.Web.Models;
using System.Web;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.CoreModules.Application.Common.Dtos
{
    /// <summary>
    /// 单据赋码返回值对象
    /// </summary>
    public class BillCodeDto
    {
        /// <summary>
        ///     单据Id
        /// </summary>
        public long BillnumberId { get; set; }
        /// <summary>
        /// 单据类型编码
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 科目名称
        /// </summary>
        public string KFullName { get; set; }
        /// <summary>
        ///     经办人
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 业务日期
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        ///     部门
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// Like EID and BillnumberId, this reads 0 when not set, and NeedUpdateCodeSeed reads
        /// false. Unlike the other DTOs here, this class has no EntityClass(LowerCaseKey = true)
        /// attribute, and BillDate is held as a string, not a date.
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        ///     员工id
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        ///     单据编码
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        ///     生成方式
        /// </summary>
        public string TriggerKey { get; set; }
        /// <summary>
        ///     制单人名称
        /// </summary>
        public string MakerName { get; set; }
        /// <summary>
        ///     往来单位名称
        /// </summary>
        public string DealBFullName { get; set; }
        /// <summary>
        ///     是否需要更新单据生成种子
        /// </summary>
        public bool NeedUpdateCodeSeed { get; set; }
    }
}
