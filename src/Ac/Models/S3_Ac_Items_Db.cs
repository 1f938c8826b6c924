using System;
using SqlSugar;

namespace Models
{
    /// <summary>
    /// 会计科目
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Items")]
    public class S3_Ac_Items_Db 
    {
        #region 属性集

		/// <summary>
		/// ID
        /// 0
        /// </summary>
        [SugarColumn(IsPrimaryKey = true,IsIdentity = true)]
        public int aid { get; set; }

		/// <summary>
		/// 会计科目类型
        /// 0
        /// </summary>
        public string typeid { get; set; }

		/// <summary>
		/// 上级Id
        /// 0
        /// </summary>
        public string parid { get; set; }

		/// <summary>
		/// 科目级次
        /// 0
        /// </summary>
        public int level { get; set; }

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
		/// 代码
        /// 0
        /// </summary>
        public string usercode { get; set; }

		/// <summary>
		/// 全称
        /// 0
        /// </summary>
        public string fullname { get; set; }

		/// <summary>
		/// 别名
        /// 0
        /// </summary>
        public string name { get; set; }

		/// <summary>
		/// 开户银行
        /// 0
        /// </summary>
        public string createbank { get; set; }

		/// <summary>
		/// 银行帐号
        /// 0
        /// </summary>
        public string banktype { get; set; }

		/// <summary>
		/// 银行科目
        /// 0
        /// </summary>
        public bool isbank { get; set; }

		/// <summary>
		/// 备注
        /// 0
        /// </summary>
        public string comment { get; set; }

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

		/// <summary>
		/// 类型名称
        /// 0
        /// </summary>
        public string typename { get; set; }

		/// <summary>
		/// 系统行
        /// 0
        /// </summary>
        public byte sysrow { get; set; }

		/// <summary>
		/// 是否修改
        /// 0
        /// </summary>
        public bool ismodify { get; set; }

		/// <summary>
		/// 无单数据同步标识
        /// 0
        /// </summary>
        public bool wdsyncflag { get; set; }

        #endregion
    }
}
