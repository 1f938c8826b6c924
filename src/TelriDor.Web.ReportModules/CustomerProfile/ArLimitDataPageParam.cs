using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.CustomerProfile
{
	/// <summary>
	/// 用于页面上进行post的参数类
	/// 用于封装所有的参数，通过ajax传到后台
	/// 注意：该类持有了当前页面的查询条件，服务器端根据这些类来查询特定的数据
	/// </summary>

    [Serializable]
	public class ArLimitDataPageParam : PageBaseParams
	{
        /// <summary>
        /// 往来单位bid
        /// </summary>
		public int BID { get; set; }
	}
}
