using Galbenia.Web.Script;

namespace TelriDor.Web.OpManage.AccountManagement.AccountManage.Dto
{
	public class AccountManageDto
	{
		/// <summary>
		/// 账套ID
		/// </summary>
		public int ID { get; set; } = -1;
		/// <summary>
		/// 账套数据库
		/// </summary>
		public string DbName { get; set; }
		/// <summary>
		/// 账套编号
		/// </summary>
		public string ACode { get; set; }
		/// <summary>
		/// 账套名
		/// </summary>
		public string AName { get; set; }
		/// <summary>
		/// 账套显示,0不显示,1显示
		/// </summary>
		public string Display { get; set; }
		/// <summary>
		/// 账套状态,0：停用，1：正常
		/// </summary>
		public string Actived { get; set; }
		/// <summary>
		/// 账套创建时间
		/// </summary>
		public string CreateTime { get; set; }
		/// <summary>
		/// 账套排序
		/// </summary>
		public string DisplayOrder { get; set; }
		/// <summary>
		/// 账套产品版本
		/// </summary>
		public string Ver { get; set; }
		/// <summary>
		/// 账套产品类型
		/// </summary>
		public string Pro { get; set; }
		/// <summary>
		/// 账套产品分类 0 老版本 1 新版本 2 云产品
		/// </summary>
		public int ProdcutClassify { get; set; }
        /// <summary>
        /// 云账套号
        /// </summary>
        public string YunCID { get; set; }
        /// <summary>
        /// 云唯一GUID
        /// </summary>
        public string AGUID { get; set; }
	}
}
