using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
	/// <summary>
	/// Partner search selector; OperatorId is taken from the session when the object is built.
	/// </summary>
	[Serializable]
	public class SearchMoreInfoSelectorPageParam : PageBaseParams
	{
		public SearchMoreInfoSelectorPageParam()
		{
			// This reads the session in the constructor, so building the object needs a live user
			// session.
			this.OperatorId = SessionManager.EID;
		}

		/// <summary>
		/// 过滤关键字:CodeName
		/// </summary>
		public string Filter { get; set; }

		/// <summary>
		/// OperatorId is set by the constructor and can be overwritten later.
		/// </summary>
		public int OperatorId { get; set; }

		/// <summary>
		/// 是否启用多级权限
		/// </summary>
		public int IfMultLimit { get; set; }

		/// <summary>
		/// 1:进行了账面新增，0:未进行账面新增
		/// </summary>
		public string Flag { get; set; }


		/// <summary>
		/// 己经选择往来单位的ID列表
		/// </summary>
		public string ParId { get; set; }

		/// <summary>
		/// 1,2,3
		/// <para>只处理这三种情况，其它的不处理</para>
		/// </summary>
		public int NType { get; set; }

        /// <summary>
        /// 往来机构类型
        /// </summary>
        public string BTypeLx { get; set; }

		/// <summary>
		/// 往来单位查询的时候，查询到的类型
		/// </summary>
		public string ChrBTypeLx
		{
			// ChrBTypeLx passes through "1" or "2" only while UserConfigSetting.BtypeAll is off;
			// any other case, null included, gives "3".
			get
			{
				if (this.BTypeLx == "1" || this.BTypeLx == "2")
				{
					// When BtypeAll is on, even "1" or "2" falls through to "3", for example
					// BTypeLx "1" with BtypeAll on gives "3".
					if (!UserConfigSetting.BtypeAll)
					{
						return BTypeLx;
					}
				}
				return "3";
			}
		}

        /// <summary>
        /// 是否委外供应商，1为是，0为不是
        /// </summary>
        public string isoutsourcing { get; set; }
    }
}
