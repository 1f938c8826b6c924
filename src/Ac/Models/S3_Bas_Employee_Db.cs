using System;
using SqlSugar;

namespace Models
{
    /// <summary>
    /// 职员
    /// </summary>
    [Serializable]
    [SugarTable("Bas_Employee")]
    public class S3_Bas_Employee_Db 
    {
        #region 属性集

		/// <summary>
		/// ID
        /// 0
        /// </summary>
        [SugarColumn(IsIdentity = true)]
        public int eid { get; set; }

		/// <summary>
		/// 类型Id
        /// 0
        /// </summary>
        public string typeid { get; set; }

		/// <summary>
		/// 上级Id
        /// 0
        /// </summary>
        public string parid { get; set; }

		/// <summary>
		/// 级次
        /// 0
        /// </summary>
        public byte level { get; set; }

		/// <summary>
		/// 步长数
        /// 0
        /// </summary>
        public int soncount { get; set; }

		/// <summary>
		/// 子级数
        /// 0
        /// </summary>
        public int sonnum { get; set; }

		/// <summary>
		/// 名称
        /// 0
        /// </summary>
        public string fullname { get; set; }

		/// <summary>
		/// 别名
        /// 0
        /// </summary>
        public string name { get; set; }

		/// <summary>
		/// 代码
        /// 0
        /// </summary>
        public string usercode { get; set; }

		/// <summary>
		/// 部门Id
        /// 0
        /// </summary>
        public int did { get; set; }

		/// <summary>
		/// 帐套Id
        /// 0
        /// </summary>
        public int sid { get; set; }

		/// <summary>
		/// 拼音简称
        /// 0
        /// </summary>
        public string pycode { get; set; }

		/// <summary>
		/// 删除
        /// 0
        /// </summary>
        public bool deleted { get; set; }

        #endregion
    }
}
