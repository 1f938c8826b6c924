/*
 * Holds just a Filter string, which starts null; no constructor or defaults are set.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
	[Serializable]
	public class PriceBaseDataSelectorPageParams : PageBaseParams
	{
		/// <summary>
		/// ID列表
		/// </summary>
		public string Filter { get; set; }
	}
}
