/*
 * Maps one row of the Ac_Bas_Common_Voucher table through SqlSugar: a voucher type's code, name,
 * numeric type, attachment count, summary, comment and stop flag, keyed by account set Sid.
 */
using System;
using SqlSugar;

namespace Models
{
    /// <summary>
    /// 会计收据
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Bas_Common_Voucher")]
    public class Ac_Bas_Common_Voucher_Db : BasicsDb   
    {
        /// <summary>
        /// 实体类构造方法
        /// </summary>
        public Ac_Bas_Common_Voucher_Db()
        {
            // Every string column starts as an empty string, so a freshly built entity writes
            // empty text rather than null unless a caller assigns null later.
            UserCode = string.Empty;
            FullName = string.Empty;
            Explain = string.Empty;
            Comment = string.Empty;
            // ModifyDate comes from BasicsDb and must be nullable for this line to compile; a new
            // record starts with no modification time.
            ModifyDate = null; 
        }
        public int Sid { get; set; }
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
    }
}
