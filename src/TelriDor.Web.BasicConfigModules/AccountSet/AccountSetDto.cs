/*
 * Serializable record holding one account set's fields as a page displays them: product type,
 * database name, name, code, and int flags for visibility and activation, where Actived uses 1 for
 * enabled and 0 for disabled.
 */
using System;

namespace TelriDor.Web.BasicConfigModules.AccountSet
{
    /// <summary>
    /// 账套设置界面
    /// </summary>
    [Serializable]
    public class AccountSetDto
    {
        /// <summary>
        /// id
        /// </summary>
        public int Id { set; get; }

       /// <summary>
       ///账套产品类型
       /// </summary>
        public int ProdcutClassify { set; get; }
        /// <summary>
        /// 账套数据库名称
        /// </summary>
		public string DBName { set; get; }
       /// <summary>
       /// 账套名称
       /// </summary>
		public string AName { set; get; }
       /// <summary>
       /// 账套编号
       /// </summary>
		public string Acode { set; get; }
       /// <summary>
       ///  账套是否可见
       /// </summary>
        public int Display { set; get; }
       /// <summary>
       /// 账套启动 1 是 停用0
       /// </summary>
		public int Actived { set; get; }

		/// <summary>
		/// Held as an int like the other flags; no range is enforced here.
		/// </summary>
		public int IsDeleted { set; get; }

		public int Used { set; get; }

	}
}
