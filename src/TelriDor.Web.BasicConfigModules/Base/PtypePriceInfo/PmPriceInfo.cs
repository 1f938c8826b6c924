/*
 * Serves the price information report page and fills the shared Context dictionary that the page
 * reads. Initialize runs the base pipeline step, then builds the context: the data source,
 * per-price mask strings, two action flags, the display name of each price, and a selector list of
 * the prices the user may see. SetPriceNameShow must run before the selector list is built,
 * because the list reads the *ShowName entries that method stores. Display names come from
 * Bas_PriceNameSet in ID order and are read by row position. The SavePtypeInfo web method clears
 * the pager's cache and then passes the save to the application service.
 */
namespace TelriDor.Web.BasicConfigModules.Base.PtypePriceInfo
{
	using System;
	using System.ComponentModel.DataAnnotations;
	using System.Data;
	using TelriDor.DbConnection;
	using TelriDor.Web.BasicConfigModules.Base.PtypePriceInfo.DataSources;
	using TelriDor.Web.BasicConfigModules.Base.PtypePriceInfo.PageRefrences;
	using TelriDor.Web.BasicConfigModules.Application.Services.PtypePriceInfo;
	using TelriDor.Web.BasicConfigModules.Application.Dto;
	using TelriDor.Web.BasicConfigModules.Application.Dto.PtypePriceInfo;
	using TelriDor.Web.Core.Pages;
	using TelriDor.Web.Core;
	using TelriDor.Web.FrameWorks;
	using Galbenia.Web;
	using Galbenia.Web.Ajax;
	using Galbenia.Web.UI;
	using Galbenia.Web.Script;
	using System.Web;
	using TelriDor.Web.Models;
	using AutoMapper;
	using TelriDor.Web.Core.Operator.Power;
	using TelriDor.Web.Config;

	/// <summary>
	/// PmPriceInfo
	/// </summary>
	[NeedLogin]
	public class PmPriceInfo : ReportBaseController<PmPriceInfoPageParams>
	{   
		/// <summary>
		/// Used only by SavePtypeInfo. It is set once in the constructor and is read-only after
		/// that.
		/// </summary>
		public IPmPriceAppService PmPriceAppService { get; }
		public PmPriceInfo()
		{
			// Resolves the concrete PmPriceAppService type and exposes it through the
			// interface-typed property.
			PmPriceAppService = Resolve<PmPriceAppService>();
		}
		#region 当前页主要事件:Initialize、GetPageInfo、InitializeContext
		///<summary>
		///Controller初始化管道中的第一个事件
		///</summary>
		public override void Initialize()
        {
            // The base step runs first; InitializeContext then adds this page's own keys on top.
            base.Initialize();				
			//报表页Context初始化。
			InitializeContext();
        }

		///<summary>
		///获取页面信息。
		///</summary>
		public override ReportPageInfo GetPageInfo()
		{
			// PageID is the same string that IdentityID returns, so both name the page by one key.
			return new ReportPageInfo
			{
				PageID = "LIMIT_PRICE_MANAGE_INFO_SEARCH",
				PageTitle = "物价信息"
			};
		}

		private void InitializeContext()
		{
			// The data source is built from the current pageParams, so the filters held in
			// PmPriceInfoPageParams reach it.
			Context["PmPriceInfoDataSource"] = new PmPriceInfoDataSource(pageParams);
			Context["UsedDoubleUnit"] = UserConfigSetting.DoubleUnit;
			SetContextLimit();
			SetContextButton();
			// This call must stay ahead of the list below, because every label appended there
			// comes from the *ShowName entries this call stores.
			SetPriceNameShow();
			Context["Import"] = LimitSetting.LIMIT_PRICE_MANAGE_INFO_IMPORT;
			// Builds a comma-separated list of field=label pairs that starts with a placeholder
			// pair. Each price is appended only when its permission is held. Example: the user
			// holds only sale price 1 and retail price, and at least 19 name rows exist with empty
			// SetName values. The result is "0=请选择价格=,presaleprice1=预设售价1,retailprice=零售价".
			string priceShowName = "0=请选择价格=";
			if (LimitSetting.LIMIT_DEFAULT_SALEPRICE1)
			{
				priceShowName = priceShowName + ",presaleprice1=" + Context["preSalePrice1ShowName"].ToString();
			}
			if (LimitSetting.LIMIT_DEFAULT_SALEPRICE2)
			{
				priceShowName = priceShowName + ",presaleprice2=" + Context["preSalePrice2ShowName"].ToString();
			}
			if (LimitSetting.LIMIT_DEFAULT_SALEPRICE3)
			{
				priceShowName = priceShowName + ",presaleprice3=" + Context["preSalePrice3ShowName"].ToString();
			}
			if (LimitSetting.LIMIT_DEFAULT_SALEPRICE4)
			{
				priceShowName = priceShowName + ",presaleprice4=" + Context["preSalePrice4ShowName"].ToString();
			}
			if (LimitSetting.LIMIT_DEFAULT_SALEPRICE5)
			{
				priceShowName = priceShowName + ",presaleprice5=" + Context["preSalePrice5ShowName"].ToString();
			}
			if (LimitSetting.LIMIT_DEFAULT_SALEPRICE6)
			{
				priceShowName = priceShowName + ",presaleprice6=" + Context["preSalePrice6ShowName"].ToString();
			}
			if (LimitSetting.LIMIT_DEFAULT_SALEPRICE7)
			{
				priceShowName = priceShowName + ",presaleprice7=" + Context["preSalePrice7ShowName"].ToString();
			}
			if (LimitSetting.LIMIT_DEFAULT_SALEPRICE8)
			{
				priceShowName = priceShowName + ",presaleprice8=" + Context["preSalePrice8ShowName"].ToString();
			}
			if (LimitSetting.LIMIT_DEFAULT_SALEPRICE9)
			{
				priceShowName = priceShowName + ",presaleprice9=" + Context["preSalePrice9ShowName"].ToString();
			}
			if (LimitSetting.LIMIT_DEFAULT_SALEPRICE10)
			{
				priceShowName = priceShowName + ",presaleprice10=" + Context["preSalePrice10ShowName"].ToString();
			}

			// Buy prices are appended after the sale prices. The order is sale 1-10, buy 1-5, top
			// buy, then recent, retail, top sale and low sale.
			if (LimitSetting.LIMIT_DEFAULT_BUYPRICE1)
			{
				priceShowName = priceShowName + ",prebuyprice1=" + Context["preBuyPrice1ShowName"].ToString();
			}
			if (LimitSetting.LIMIT_DEFAULT_BUYPRICE2)
			{
				priceShowName = priceShowName + ",prebuyprice2=" + Context["preBuyPrice2ShowName"].ToString();
			}
			if (LimitSetting.LIMIT_DEFAULT_BUYPRICE3)
			{
				priceShowName = priceShowName + ",prebuyprice3=" + Context["preBuyPrice3ShowName"].ToString();
			}
			if (LimitSetting.LIMIT_DEFAULT_BUYPRICE4)
			{
				priceShowName = priceShowName + ",prebuyprice4=" + Context["preBuyPrice4ShowName"].ToString();
			}
			if (LimitSetting.LIMIT_DEFAULT_BUYPRICE5)
			{
				priceShowName = priceShowName + ",prebuyprice5=" + Context["preBuyPrice5ShowName"].ToString();
			}
			if (LimitSetting.LIMIT_DEFAULT_TOPBUYPRICE)
			{
				priceShowName = priceShowName + ",topbuyprice=" + Context["topBuyPriceShowName"].ToString();
			}
			// Recent purchase price needs both IfSType off and the LIMIT_CHECKRECPRICE permission.
			// Its label is fixed text rather than a stored name.
			if (!UserConfigSetting.IfSType)
			{
				priceShowName += LimitSetting.LIMIT_CHECKRECPRICE ? ",recprice=最近进价" : "";
			}
			// Recent sale price also uses a fixed label and does not depend on IfSType.
			if (LimitSetting.LIMIT_CHECKREC_SALE_PRICE)
			{
				priceShowName += ",recsaleprice=最近售价";
			}
			if (LimitSetting.LIMIT_DEFAULT_RETAILPRICE)
			{
				priceShowName = priceShowName + ",retailprice=" + Context["retailPriceShowName"].ToString();
			}
			if (LimitSetting.LIMIT_DEFAULT_TOPSALEPRICE)
			{
				priceShowName = priceShowName + ",topsaleprice=" + Context["topSalePriceShowName"].ToString();
			}
			if (LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE)
			{
				priceShowName = priceShowName + ",lowsaleprice=" + Context["lowSalePriceShowName"].ToString();
			}
			// Reference cost price has no entry in this list, although SetPriceNameShow stores a
			// name for it.
			Context["pricelist"] = priceShowName;
		}

		/// <summary>
		/// Each *Text key holds "" when its permission is held and "****" otherwise, so the page
		/// gets one mask string per price column.
		/// </summary>
		private void SetContextLimit()
		{
			Context["prebuyprice1Text"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE1 ? "" : "****";
			Context["prebuyprice2Text"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE2 ? "" : "****";
			Context["prebuyprice3Text"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE3 ? "" : "****";
			Context["prebuyprice4Text"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE4 ? "" : "****";
			Context["prebuyprice5Text"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE5 ? "" : "****";
			Context["topbuypriceText"] = LimitSetting.LIMIT_DEFAULT_TOPBUYPRICE ? "" : "****";
			Context["presaleprice1Text"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE1 ? "" : "****";
			Context["presaleprice2Text"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE2 ? "" : "****";
			Context["presaleprice3Text"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE3 ? "" : "****";
			Context["presaleprice4Text"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE4 ? "" : "****";
			Context["presaleprice5Text"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE5 ? "" : "****";
			Context["presaleprice6Text"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE6 ? "" : "****";
			Context["presaleprice7Text"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE7 ? "" : "****";
			Context["presaleprice8Text"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE8 ? "" : "****";
			Context["presaleprice9Text"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE9 ? "" : "****";
			Context["presaleprice10Text"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE10 ? "" : "****";
			Context["referpriceText"] = LimitSetting.LIMIT_REFERENCE_COSTPRICE ? "" : "****";
			Context["retailpriceText"] = LimitSetting.LIMIT_DEFAULT_RETAILPRICE ? "" : "****";
			Context["topsalepriceText"] = LimitSetting.LIMIT_DEFAULT_TOPSALEPRICE ? "" : "****";
			Context["lowsalepriceText"] = LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE ? "" : "****";
			// gprofitText uses the same cost-price permission as costpriceText.
			Context["costpriceText"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
			Context["gprofitText"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
			Context["recpriceText"] = LimitSetting.LIMIT_CHECKRECPRICE ? "" : "****";
			Context["recsalepriceText"] = LimitSetting.LIMIT_CHECKREC_SALE_PRICE ? "" : "****";
			Context["referpriceText"] = LimitSetting.LIMIT_REFERENCE_COSTPRICE ? "" : "****";
			Context["costpriceText"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
			Context["recpriceText"] = LimitSetting.LIMIT_CHECKRECPRICE ? "" : "****";

			// Print and export are stored as the raw permission booleans, not as mask strings.
			Context["isPrint"] = LimitSetting.LIMIT_PRICE_MANAGE_INFO_PRINT;
			Context["isExport"] = LimitSetting.LIMIT_PRICE_MANAGE_INFO_EXPORT;
		}

		/// <summary>
		/// Sets the showmod and sbgen flags from the user's permissions. Each price permission is
		/// read into a local first and then combined below.
		/// </summary>
		private void SetContextButton()
		{
			bool l_PreBuyPrice1 = LimitSetting.LIMIT_DEFAULT_BUYPRICE1;
			bool l_PreBuyPrice2 = LimitSetting.LIMIT_DEFAULT_BUYPRICE2;
			bool l_PreBuyPrice3 = LimitSetting.LIMIT_DEFAULT_BUYPRICE3;
			bool l_PreBuyPrice4 = LimitSetting.LIMIT_DEFAULT_BUYPRICE4;
			bool l_PreBuyPrice5 = LimitSetting.LIMIT_DEFAULT_BUYPRICE5;
			bool l_TopBuyPrice = LimitSetting.LIMIT_DEFAULT_TOPBUYPRICE;
			bool l_PreSalePrice1 = LimitSetting.LIMIT_DEFAULT_SALEPRICE1;
			bool l_PreSalePrice2 = LimitSetting.LIMIT_DEFAULT_SALEPRICE2;
			bool l_PreSalePrice3 = LimitSetting.LIMIT_DEFAULT_SALEPRICE3;
			bool l_PreSalePrice4 = LimitSetting.LIMIT_DEFAULT_SALEPRICE4;
			bool l_PreSalePrice5 = LimitSetting.LIMIT_DEFAULT_SALEPRICE5;
			bool l_PreSalePrice6 = LimitSetting.LIMIT_DEFAULT_SALEPRICE6;
			bool l_PreSalePrice7 = LimitSetting.LIMIT_DEFAULT_SALEPRICE7;
			bool l_PreSalePrice8 = LimitSetting.LIMIT_DEFAULT_SALEPRICE8;
			bool l_PreSalePrice9 = LimitSetting.LIMIT_DEFAULT_SALEPRICE9;
			bool l_PreSalePrice10 = LimitSetting.LIMIT_DEFAULT_SALEPRICE10;
			bool l_RetailPrice = LimitSetting.LIMIT_DEFAULT_RETAILPRICE;
			bool l_TopSalePrice = LimitSetting.LIMIT_DEFAULT_TOPSALEPRICE;
			bool l_LowSalePrice = LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE;
			bool l_RecPrice = LimitSetting.LIMIT_CHECKRECPRICE;

			bool l_showGen = LimitSetting.LIMIT_PRICEINFO_GENERATE; //物价生成权限
			// Without the base modify permission, both flags are false and none of the price
			// permissions are checked.
			if (!LimitSetting.LIMIT_PTYPE_BASE_MODIFY)
            {
				Context["showmod"] = false;
				Context["sbgen"] = false;
				return;
			}
			
			// showmod is true when any one of the twenty listed permissions is held. The reference
			// cost price and recent sale price permissions are not among them.
			Context["showmod"] = l_PreBuyPrice1 || l_PreBuyPrice2 || l_PreBuyPrice3 || l_PreBuyPrice4 || l_PreBuyPrice5 || l_TopBuyPrice ||
								 l_PreSalePrice1 || l_PreSalePrice2 || l_PreSalePrice3 || l_PreSalePrice4 || l_PreSalePrice5 || l_PreSalePrice6 || l_PreSalePrice7 ||
								 l_PreSalePrice8 || l_PreSalePrice9 || l_PreSalePrice10 || l_RetailPrice || l_TopSalePrice || l_LowSalePrice || l_RecPrice; 			
			// sbgen takes the generate permission only when the base modify check above has
			// passed.
			Context["sbgen"] = l_showGen;
			return;
		}


		/// <summary>
		/// 设置价格名称显示
		/// </summary>
		private void SetPriceNameShow()
		{
			// Reads column 2 (SetName) by row position. Rows 0-4 are buy prices 1-5, row 5 is the
			// top buy price, rows 6-15 are sale prices 1-10, and rows 16-18 are retail, top sale
			// and low sale. Row 19 is not read.
			DataTable dt = serachPriceNames();
			// At least 19 rows are needed to index rows 0-18. An empty SetName in any of them
			// falls back to a default label that carries the price's number.
			if (dt.Rows.Count >= 19)
			{
				Context["preBuyPrice1ShowName"] = !string.IsNullOrEmpty(dt.Rows[0][2].ToString()) ? dt.Rows[0][2].ToString() : "预设进价1";
				Context["preBuyPrice2ShowName"] = !string.IsNullOrEmpty(dt.Rows[1][2].ToString()) ? dt.Rows[1][2].ToString() : "预设进价2";
				Context["preBuyPrice3ShowName"] = !string.IsNullOrEmpty(dt.Rows[2][2].ToString()) ? dt.Rows[2][2].ToString() : "预设进价3";
				Context["preBuyPrice4ShowName"] = !string.IsNullOrEmpty(dt.Rows[3][2].ToString()) ? dt.Rows[3][2].ToString() : "预设进价4";
				Context["preBuyPrice5ShowName"] = !string.IsNullOrEmpty(dt.Rows[4][2].ToString()) ? dt.Rows[4][2].ToString() : "预设进价5";
				Context["preSalePrice1ShowName"] = !string.IsNullOrEmpty(dt.Rows[6][2].ToString()) ? dt.Rows[6][2].ToString() : "预设售价1";
				Context["preSalePrice2ShowName"] = !string.IsNullOrEmpty(dt.Rows[7][2].ToString()) ? dt.Rows[7][2].ToString() : "预设售价2";
				Context["preSalePrice3ShowName"] = !string.IsNullOrEmpty(dt.Rows[8][2].ToString()) ? dt.Rows[8][2].ToString() : "预设售价3";
				Context["preSalePrice4ShowName"] = !string.IsNullOrEmpty(dt.Rows[9][2].ToString()) ? dt.Rows[9][2].ToString() : "预设售价4";
				Context["preSalePrice5ShowName"] = !string.IsNullOrEmpty(dt.Rows[10][2].ToString()) ? dt.Rows[10][2].ToString() : "预设售价5";
				Context["preSalePrice6ShowName"] = !string.IsNullOrEmpty(dt.Rows[11][2].ToString()) ? dt.Rows[11][2].ToString() : "预设售价6";
				Context["preSalePrice7ShowName"] = !string.IsNullOrEmpty(dt.Rows[12][2].ToString()) ? dt.Rows[12][2].ToString() : "预设售价7";
				Context["preSalePrice8ShowName"] = !string.IsNullOrEmpty(dt.Rows[13][2].ToString()) ? dt.Rows[13][2].ToString() : "预设售价8";
				Context["preSalePrice9ShowName"] = !string.IsNullOrEmpty(dt.Rows[14][2].ToString()) ? dt.Rows[14][2].ToString() : "预设售价9";
				Context["preSalePrice10ShowName"] = !string.IsNullOrEmpty(dt.Rows[15][2].ToString()) ? dt.Rows[15][2].ToString() : "预设售价10";
				Context["retailPriceShowName"] = !string.IsNullOrEmpty(dt.Rows[16][2].ToString()) ? dt.Rows[16][2].ToString() : "零售价";
				Context["topSalePriceShowName"] = !string.IsNullOrEmpty(dt.Rows[17][2].ToString()) ? dt.Rows[17][2].ToString() : "最高售价";
				Context["lowSalePriceShowName"] = !string.IsNullOrEmpty(dt.Rows[18][2].ToString()) ? dt.Rows[18][2].ToString() : "最低售价";
				Context["topBuyPriceShowName"] = !string.IsNullOrEmpty(dt.Rows[5][2].ToString()) ? dt.Rows[5][2].ToString() : "最高进价";
				// Row 20 is read only when more than 20 rows exist. With 19 or 20 rows, the
				// default label is used.
				Context["referCostPriceShowName"] = dt.Rows.Count > 20 && !string.IsNullOrEmpty(dt.Rows[20][2].ToString()) ? dt.Rows[20][2].ToString() : "参考成本价";
			}
			else
            {
				// With fewer than 19 rows, no stored name is used. The numbered prices get a
				// generic label without their number.
				Context["preBuyPrice1ShowName"] = "预设进价";
				Context["preBuyPrice2ShowName"] = "预设进价";
				Context["preBuyPrice3ShowName"] = "预设进价";
				Context["preBuyPrice4ShowName"] = "预设进价";
				Context["preBuyPrice5ShowName"] = "预设进价";
				Context["preSalePrice1ShowName"] = "预设售价";
				Context["preSalePrice2ShowName"] = "预设售价";
				Context["preSalePrice3ShowName"] = "预设售价";
				Context["preSalePrice4ShowName"] = "预设售价";
				Context["preSalePrice5ShowName"] = "预设售价";
				Context["preSalePrice6ShowName"] = "预设售价";
				Context["preSalePrice7ShowName"] = "预设售价";
				Context["preSalePrice8ShowName"] = "预设售价";
				Context["preSalePrice9ShowName"] = "预设售价";
				Context["preSalePrice10ShowName"] = "预设售价";
				Context["retailPriceShowName"] = "零售价";
				Context["topSalePriceShowName"] = "最高售价";
				Context["lowSalePriceShowName"] = "最低售价";
				Context["topBuyPriceShowName"] = "最高进价";
				Context["referCostPriceShowName"] = "参考成本价";
			}
		}


		/// <summary>
		/// The rows are ordered by id, the row order that SetPriceNameShow depends on.
		/// </summary>
		private DataTable serachPriceNames()
		{
			// The context is disposed when the block exits; the returned DataTable object remains
			// usable after that.
			using (IDbContext l_dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
			{
				// The column order is FiledName, DefaultName, SetName, so index 2 in
				// SetPriceNameShow is SetName.
				DataTable dt = l_dbContext.QueryDataTable(
					@" SELECT ps.FiledName,ps.DefaultName,ps.SetName FROM  Bas_PriceNameSet ps ORDER BY ps.ID ");
				return dt;
			}
		}

		#endregion

		#region PopMenus Settings

		/// <summary>
		/// Returns the same key as GetPageInfo's PageID.
		/// </summary>
		public override string IdentityID()
		{
			return "LIMIT_PRICE_MANAGE_INFO_SEARCH";
		}
		#endregion

		[WebMethod]
		public void Test()
		{
		}

		[WebMethod]
		public int SavePtypeInfo(SavePTypeInfoInput input)
		{
			// Clears the cache of the pager named by input.PagerId before the save is called. The
			// cache is therefore already cleared even if the save throws.
			GetPagerDataSource(input.PagerId).InvalidateCache();
			// Returns the service's integer result unchanged.
			return PmPriceAppService.SavePtypeInfo(input);
		}
	}
}

namespace TelriDor.Web.BasicConfigModules.Base.PtypePriceInfo.PageRefrences
{
	using System;
	using System.ComponentModel.DataAnnotations;
	using System.Data;
	using TelriDor.DbConnection;
	using TelriDor.Web.Core.Pages;
	using TelriDor.Web.Core;
	using Galbenia.Web;
	using Galbenia.Web.Ajax;
	using Galbenia.Web.UI;
	using Galbenia.Web.Script;
	using System.Web;
	using TelriDor.Web.Models;
	using TelriDor.Web.Core.Operator.Power;
	using TelriDor.Web.Config;

	#region PageParams class
	/// <summary>
	///【分支机构物价信息PageParams】封装Pages/PmPriceInfo/Index.aspx?参数
	/// </summary>
	[Serializable]
	public class PmPriceInfoPageParams : PageBaseParams
	{
		/// <summary>
		/// 单位。
		/// </summary>
		public string Units { get; set; }

		/// <summary>
		/// 货品ID。
		/// </summary>
		public string Pid { get; set; }

		/// <summary>
		/// 品牌ID
		/// </summary>
		public string BrandID { get; set; }

		/// <summary>
		/// 供应商ID。
		/// </summary>
		public string Pcid { get; set; }

		/// <summary>
		/// 编码。
		/// </summary>
		public string Usercode { get; set; }

		/// <summary>
		/// 助记码
		/// </summary>
		public string Entrycode { get; set; }

		/// <summary>
		/// 规格
		/// </summary>
		public string Standard { get; set; }

		/// <summary>
		/// 类别。
		/// </summary>
		public string Type { get; set; }

		/// <summary>
		/// 主单位。
		/// </summary>
		public string Unit { get; set; }

		/// <summary>
		/// 产地。
		/// </summary>
		public string Area { get; set; }
		
		/// <summary>
		/// 包含零库存。
		/// </summary>
		public int Displayzero { get; set; }

		/// <summary>
		/// 排序字段。
		/// </summary>
		public string Sortfield { get; set; }

		/// <summary>
		/// 排序类型。
		/// </summary>
		public string Sorttype { get; set; }
		
		/// <summary>
		/// 包含停用。
		/// </summary>
		public int ShowStop { get; set; }
		/// <summary>
		/// 是否组合货品
		/// </summary>
		public string IsComb { get; set; }

		/// <summary>
		/// 价格类型
		/// </summary>
		public string PriceType { get; set; }

		/// <summary>
		/// 最低价格
		/// </summary>
		public decimal? MinPrice { get; set; }

		/// <summary>
		/// 最高价格
		/// </summary>
		public decimal? MaxPrice { get; set; }

		public string Kid { get; set; }

		/// <summary>
		/// 设置登陆者的ID
		/// </summary>
		public int OperatorId { get; set; } = SessionManager.EID;

	}
	#endregion
}
