/*
 * Holds a BillType, a Filter string and Sid; Sid has an internal setter, so only code inside this
 * assembly can assign it.
 */
using System;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
	[Serializable]
	public class OtherInOutTypeSelectorPageParam : PageBaseParams
	{


		public BillType BillType { get; set; }

	    /// <summary>
	    /// ID列表
	    /// </summary>
	    public string Filter { get; set; }

	    /// <summary>
	    /// 机构Id
	    /// </summary>
	    public int Sid { get; internal set; }
	}
}
