/*
 * Transfer copy of a currency record: the columns of S3_Ac_Currency_Db, with the same SugarColumn
 * key marking on cid, plus rateadjust. It has no SugarTable attribute and no constructor, so its
 * strings start null and its numbers start at 0.
 */
using System;
using SqlSugar;

namespace Models
{
    /// <summary>
    /// 币别
    /// </summary>
    [Serializable]
    public class S3_Ac_Currency_Dto 
    {
        #region 属性集

		/// <summary>
		/// ID
        /// 0
        /// </summary>
        [SugarColumn(IsPrimaryKey = true,IsIdentity = true)]
        public int cid { get; set; }

		/// <summary>
		/// 代码
        /// 0
        /// </summary>
        public string usercode { get; set; }

		/// <summary>
		/// 名称
        /// 0
        /// </summary>
        public string fullname { get; set; }

		/// <summary>
		/// 汇率
        /// 1
        /// </summary>
        public decimal rate { get; set; }

		/// <summary>
		/// 本币
        /// 0
        /// </summary>
        public int basistype { get; set; }

		/// <summary>
		/// 首拼
        /// 0
        /// </summary>
        public string pycode { get; set; }

		/// <summary>
		/// 删除
        /// 0
        /// </summary>
        public bool deleted { get; set; }

		/// <summary>
		/// 禁止编辑
        /// 0
        /// </summary>
        public bool sysrow { get; set; }
        /// <summary>
        /// rateadjust has no counterpart on S3_Ac_Currency_Db, so it stays 0 unless it is set on
        /// the Dto directly.
        /// </summary>
        public decimal rateadjust { get; set; }
        #endregion
    }
}
