	/*
	 * Registers the branch price information page with an empty permission profile. It lists no
	 * limit items, shows no menu entry and reports no page owners.
	 */
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.DataAnnotations;
	using TelriDor.DbConnection;
	using TelriDor.Web.Core.Pages;
	using TelriDor.Web.BasicConfigModules.Base.PtypePriceInfo.DataSources;
	using Galbenia.Web.Ajax;
	using Galbenia.Web.UI;
	using Galbenia.Web.Script;
	using System.Web;
	using TelriDor.Web.BasicConfigModules.Base.PtypePriceInfo.PageRefrences;
	using TelriDor.Web.Models;
	using AutoMapper;
	using TelriDor.Web.Core.Operator.Power;
	using TelriDor.Web.Config;

namespace TelriDor.Web.BasicConfigModules.Base.PtypePriceInfo.PageRefrences
{
	/// <summary>
	/// 分支机构物价信息Action
	/// </summary>
	[Power("分支机构物价信息",false)]
	public class PmPriceInfoPageAction : IPageLimit
	{
		public Type PageActionType
		{			
			get 
			{ 
				throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Builds a new empty list on each call, so no sub-permissions exist for this page.
		/// </summary>
		public List<LimitItem> GetLimitItem()
		{
			return new List<LimitItem>();
		}

		/// <summary>
		/// Both ShowMenu and IsMenu return false, so the page stays out of the menu.
		/// </summary>
		public bool ShowMenu()
		{
			return false;
		}

		public bool IsMenu
		{			
			get 
			{ 
				return false; 
			}
		}

		/// <summary>
		/// Ignores penum and returns an empty list for any input.
		/// </summary>
		public List<Enum> GetPageOwner(Enum penum)
		{			
			return new List<Enum>();
		}

	}
}
