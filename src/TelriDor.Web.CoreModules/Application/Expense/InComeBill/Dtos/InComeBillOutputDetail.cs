using TelriDor.Web.CoreModules.Core.Expense.InComeBill.Domain;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.CoreModules.Application.Expense.InComeBill.Dtos
{
    /// <summary>
    /// Filled from InComeBillOutputDetailEntity with lower-case keys for the client, as the header
    /// output is.
    /// </summary>
    [CreateMapFrom(true, typeof(InComeBillOutputDetailEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class InComeBillOutputDetail : BillBase_DetailsModel
    {
        /// <summary>
        /// Bill type of this line, read back with the line.
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 往来科目ID
        /// </summary>
        public int AID { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 编号
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 原币金额
        /// </summary>
        public decimal Total { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 班组ID
        /// </summary>
        public string TeamNo { get; set; }
        /// <summary>
        /// 机构ID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 机构名称
        /// </summary>
        public string SFullName { get; set; }
        /// <summary>
        /// 总金额合计
        /// </summary>
        public decimal NTotal { get; set; }
        /// <summary>
        /// 部门ID
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 部门名称
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// 经手人ID
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 经手人名称
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 草稿标志
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 红字
        /// </summary>
        public int RedWord { get; set; }
    }
}
