using TelriDor.Web.CoreModules.Core.Expense.InComeBill.Domain;
using TelriDor.Web.Models;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Expense.InComeBill.Dtos
{
    /// <summary>
    /// Mapped onto InComeBillDetailEntity; lines are checked one by one by
    /// InComeBillDetailValidator through the parent input.
    /// </summary>
    [CreateMapTo(typeof(InComeBillDetailEntity))]
    public class InComeBillInputDetail
    {
        /// <summary>
        /// Zero-based row position from the client; error messages and error rows show it plus one,
        /// so row 0 reports as row 1.
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        /// Nullable here while the header's BillNumberID is not.
        /// </summary>
        public long? BillNumberId { get; set; }
        /// <summary>
        /// Bill type of this line, mapped with the rest onto the detail entity.
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 往来科目ID
        /// </summary>
        public int? AID { get; set; }
        /// <summary>
        /// 收入项目编码
        /// </summary>
        public string usercode { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string fullname { get; set; }
        /// <summary>
        /// 原币金额
        /// </summary>
        public decimal? Total { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 班组ID
        /// </summary>
        public string TeamNo { get; set; }
        /// <summary>
        /// ID
        /// </summary>
        public int? ID { get; set; }
        /// <summary>
        /// 机构ID
        /// </summary>
        public int? SID { get; set; }
        /// <summary>
        /// 总金额合计
        /// </summary>
        public decimal? NTotal { get; set; }
        /// <summary>
        /// 部门ID
        /// </summary>
        public int? DID { get; set; }
        /// <summary>
        /// 经手人ID
        /// </summary>
        public int? EID { get; set; }
        /// <summary>
        /// ShowOrder
        /// </summary>
        public int? ShowOrder { get; set; }
        /// <summary>
        /// 草稿标志
        /// </summary>
        public bool? Draft { get; set; }
        /// <summary>
        /// 期初数据标志
        /// </summary>
        public bool IsIni { get; set; }
        /// <summary>
        /// 红字
        /// </summary>
        public int? RedWord { get; set; }
        
    }
}
