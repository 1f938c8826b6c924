using TelriDor.Web.Models;
using System;
namespace TelriDor.Web.BillPublicService.PassVch
{
    [Serializable]
    /// <summary>
    /// 暂存单号保存前置交易验证实体
    /// </summary>
    public class BillIndexSaveValidationEntity : IBillIndexEntity
    {
        /// <summary>
        /// Used to look up the current period's start date for this account set.
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// Marks an opening-balance bill, which must not be dated after the period start and is
        /// exempt from the same-day rule.
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// Parsed with Convert.ToDateTime, so a null value becomes DateTime.MinValue and an
        /// unparseable value throws.
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// 是否暂存单据
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 单据ID
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 单据类型,<see cref="TelriDor.Web.Models.BillType"/>
        /// </summary>
        public int BillType { get; set; }
        
		/// <summary>
        /// 全部字段修改，用于检查录单日期是否被修改
        /// </summary>
        public bool IsAllModify { get; set; } = false;
	}
}
