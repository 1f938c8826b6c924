using System;
using SqlSugar;

namespace Models
{
    /// <summary>
    /// 品牌
    /// </summary>
    [Serializable]
    [SugarTable("Bas_Brand")]
    public class S3_Bas_Brand_Db 
    {
        #region 属性集

		/// <summary>
		/// Id
        /// 0
        /// </summary>
        [SugarColumn(IsPrimaryKey = true,IsIdentity = true)]
        public int brandid { get; set; }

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
        public short level { get; set; }

		/// <summary>
		/// 步长数
        /// 0
        /// </summary>
        public int sonnum { get; set; }

		/// <summary>
		/// 子级数量
        /// 0
        /// </summary>
        public int soncount { get; set; }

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
        /// 图片
        /// 0
        /// </summary>
        public bool withpic { get; set; }

		/// <summary>
		/// 备注
        /// 0
        /// </summary>
        public string comment { get; set; }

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
