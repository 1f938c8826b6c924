/*
 * Selector parameters whose constructor seeds OperatorId from UserInfoSetting.UserTypeID; every
 * other member is a string that starts null until the page sets it.
 */
using System;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
	[Serializable]
	public class MultStypeSelectorPageParam : PageBaseParams
	{
		public MultStypeSelectorPageParam()
		{
			// Read once at construction; a later assignment to OperatorId replaces it.
			this.OperatorId = TelriDor.Web.Config.UserInfoSetting.UserTypeID;
		}

		/// <summary>
		/// 父合作伙伴类型
		/// </summary>
		public string ParId { get;  set; }

		/// <summary>
		/// 过滤关键字:CodeName
		/// </summary>
		public string Filter { get; set; }

		/// <summary>
		/// 合作伙伴类型
		/// </summary>
		public string OperatorId { get; set; }

		public string IsVoucherBill { get; set; }
		public string UserCode { get; set;  }
		public string FullName { get; set; }
	}
}
