using System;
using SqlSugar;

namespace Models
{
    /// <summary>
    /// 部门
    /// </summary>
    [Serializable]
    [SugarTable("Bas_Department")]
    public class S3_Bas_Department_Db 
    {
        #region 属性集

		/// <summary>
		/// ID
        /// 0
        /// </summary>
        [SugarColumn(IsPrimaryKey = true,IsIdentity = true)]
        public int did { get; set; }

		/// <summary>
		///  部门类型
        /// 0
        /// </summary>
        public string typeid { get; set; }

		/// <summary>
		/// 上级Id
        /// 0
        /// </summary>
        public string parid { get; set; }

		/// <summary>
		///  科目级次
        /// 0
        /// </summary>
        public int level { get; set; }

		/// <summary>
		/// 子级数量
        /// 0
        /// </summary>
        public int soncount { get; set; }

		/// <summary>
		/// 步长数
        /// 0
        /// </summary>
        public int sonnum { get; set; }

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
		/// 别名
        /// 0
        /// </summary>
        public string name { get; set; }

		/// <summary>
		/// 删除
        /// 0
        /// </summary>
        public bool deleted { get; set; }

		/// <summary>
		/// 拼音简称
        /// 0
        /// </summary>
        public string pycode { get; set; }

        #endregion
    }
}
