/*
 * Transfer shape of a common voucher type: the entity's fields plus sfullname, explicit CreateDate
 * and ModifyDate, and the operationtype and Id inherited from EditParams.
 */
using System;
using SqlSugar;

namespace Models
{
    [Serializable]
    public class Ac_Bas_Common_Voucher_Dto : EditParams
    {
        public int Sid { get; set; }
        /// <summary>
        /// sfullname has no matching column on Ac_Bas_Common_Voucher_Db.
        /// </summary>
        public string sfullname { get; set; }
        /// <summary>
        /// 代码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 凭证类型
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// 单据张数
        /// </summary>
        public int AttachCount { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 停用
        /// </summary>
        public bool IsStop { get; set; }
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// Nullable to match the entity, whose constructor sets ModifyDate to null.
        /// </summary>
        public DateTime? ModifyDate { get; set; }
    }
}
