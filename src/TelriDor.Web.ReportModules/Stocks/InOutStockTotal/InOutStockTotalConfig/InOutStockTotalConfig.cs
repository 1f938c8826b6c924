/*
 * Lets a user choose which bill types and display options the in/out stock total report shows,
 * kept per operator in Sys_StockTotal_Config. GetUserStockConfig reads the user's row by session
 * EID. Initialize turns that row into Context flags, shows every bill type when no row exists, and
 * allows manufacturing bill types only for certain product classifications. Save maps the checkbox
 * keys posted by the page back to bill type codes, joins them with commas and replaces the user's
 * row by deleting and inserting it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Dapper;
using TelriDor.DbConnection;
using System.Data;
using TelriDor.Versions;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using Newtonsoft.Json;
namespace TelriDor.Web.ReportModules.Stocks.InOutStockTotal.InOutStockTotalConfig
{
	public class InOutStockTotalConfig : ParamsPagerController<InOutStockTotalConfigPageParam>
	{
		public override void Initialize()
		{
			base.Initialize();
			bool showSku = true;
			bool showMoney = true;
			int showXSPrice = 0;
			var linOut = new List<int>();
			// Manufacturing bill types are kept and shown only when ProdcutClassify is "1" or
			// "999".
			var useMFQ = SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999";
			var list = GetUserStockConfig();

			if (list != null)
			{
				// The leading comma keeps every code at index 1 or later, so the "> 0" test means
				// found. Example: "703" is at index 1, so it is kept only when useMFQ is true,
				// while "34" gives -1 and is always kept.
				string manufactureBillTypes = ",703,704,705,802,803,804,805";
				// BillTypeList holds comma-separated codes, and empty pieces from an empty list or
				// a trailing comma are skipped. A non-numeric piece makes Convert.ToInt32 throw.
				var block = list["BillTypeList"].ToString().Split(',');
				for (int j = 0; j < block.Length; j++)
				{
					if (!String.IsNullOrEmpty(block[j]))
					{
						if (manufactureBillTypes.IndexOf(block[j]) < 0 ||
						   (useMFQ && manufactureBillTypes.IndexOf(block[j]) > 0))
						{
							linOut.Add(Convert.ToInt32(block[j]));
						}
					}
				}
				// Only a stored value that converts to false hides amounts; any other value leaves
				// showMoney true.
				if (!Convert.ToBoolean(list["IsShowMoney"])) { showMoney = false; }

				// IsShowPType indexes the array {1, 0, 2}, so stored 0 gives 1, 1 gives 0 and 2
				// gives 2. Any value outside 0 to 2 throws IndexOutOfRangeException.
				showXSPrice = (new int[] { 1, 0, 2 })[int.Parse(list["IsShowPType"].ToString())];
			}
			Context["showsp"] = showSku;
			Context["xsspChecked"] = showXSPrice;
			Context["showJe"] = showMoney;
			// Each flag is true when its code survived into linOut or when the user has no saved
			// row. The codes match those Save writes for the same checkbox, with negative codes as
			// the outbound side of a transfer type.
			Context["showcg"] = linOut.Contains(34) || list == null;
			Context["showxsth"] = linOut.Contains(45) || list == null;
			Context["showlsth"] = linOut.Contains(215) || list == null;
			Context["showby"] = linOut.Contains(14) || list == null;
			Context["showtjdbrk"] = linOut.Contains(17) || list == null;
			Context["showbjdbrk"] = linOut.Contains(21) || list == null;
			Context["showdbthrk"] = linOut.Contains(23) || list == null;
			Context["showpacketrk"] = linOut.Contains(16) || list == null;
            Context["showcghhrk"] = linOut.Contains(161) || list == null;
            Context["showxshhrk"] = linOut.Contains(160) || list == null;
            Context["showotherinstock"] = linOut.Contains(201) || list == null;

			Context["showxs"] = linOut.Contains(11) || list == null;
			Context["showls"] = linOut.Contains(305) || list == null;
			Context["showcgth"] = linOut.Contains(6) || list == null;
			Context["showbs"] = linOut.Contains(9) || list == null;
			Context["showtjdbck"] = linOut.Contains(-17) || list == null;
			Context["showbjdbck"] = linOut.Contains(-21) || list == null;
            Context["showcghhck"] = linOut.Contains(-161) || list == null;
            Context["showxshhck"] = linOut.Contains(-160) || list == null;
			Context["showpacketck"] = linOut.Contains(-16) || list == null;
			Context["showIntegralOut"] = linOut.Contains(183) || list == null;
			Context["showotheroutstock"] = linOut.Contains(202) || list == null;

			// showkcchange is assigned again below from IsIncludeStockAdjust, and that later value
			// is the one that stays in Context.
			Context["showkcchange"] = linOut.Contains(57) || list == null;
			Context["showcxs"] = linOut.Contains(12) || list == null;
			Context["showchpth"] = linOut.Contains(46) || list == null;
			// Manufacturing flags also need useMFQ, so they are false without it even when no
			// configuration row exists.
			Context["showmaterialback"] = useMFQ && (linOut.Contains(704) || list == null);
			Context["showrecieve"] = useMFQ && (linOut.Contains(705) || list == null);
			Context["showsubmaterialback"] = useMFQ && (linOut.Contains(803) || list == null);
			Context["showsubrecieve"] = useMFQ && (linOut.Contains(804) || list == null);
			Context["showmaterial"] = useMFQ && (linOut.Contains(703) || list == null);
			Context["showsubmaterial"] = useMFQ && (linOut.Contains(802) || list == null);
			Context["showsubback"] = useMFQ && (linOut.Contains(805) || list == null);
			// With a saved row, the raw IsIncludeStockAdjust column value is stored rather than a
			// converted bool.
			Context["showkcchange"] = list == null ? true : list["IsIncludeStockAdjust"];
			Context["ismanufacture"] = useMFQ;
		}


		[WebMethod]
		public string Save(string[] list)
		{
			// Each recognised key adds one code. Keys ending in _R are inbound and keys ending in
			// _C are outbound, and kcchange both adds 57 and sets IsIncludeStockAdjust.
			List<string> billtypelist = new List<string>();
			if (list.Contains("cg_R"))
			{
				billtypelist.Add("34");
			}
			if (list.Contains("xsth_R"))
			{
				billtypelist.Add("45");
			}
			if (list.Contains("chpth_R"))
			{
				billtypelist.Add("46");
			}
			if (list.Contains("lsth_R"))
			{
				billtypelist.Add("215");
			}
			if (list.Contains("by_R"))
			{
				billtypelist.Add("14");
			}
			if (list.Contains("tjdbrk_R"))
			{
				billtypelist.Add("17");
			}
			if (list.Contains("bjdbrk_R"))
			{
				billtypelist.Add("21");
			}
			if (list.Contains("dbthrk_R"))
			{
				billtypelist.Add("23");
			}
            if (list.Contains("cghhrk_R"))
            {
                billtypelist.Add("161");
            }
            if (list.Contains("xshhrk_R"))
            {
                billtypelist.Add("160");
            }
			if (list.Contains("packet_R"))
			{
				billtypelist.Add("16");
			}
			if (list.Contains("xs_C"))
			{
				billtypelist.Add("11");
			}
			if (list.Contains("cxs_C"))
			{
				billtypelist.Add("12");
			}
			if (list.Contains("ls_C"))
			{
				billtypelist.Add("305");
			}
			if (list.Contains("cgth_C"))
			{
				billtypelist.Add("6");
			}
			if (list.Contains("bs_C"))
			{
				billtypelist.Add("9");
			}
			if (list.Contains("tjdbck_C"))
			{
				billtypelist.Add("-17");
			}
			if (list.Contains("bjdbck_C"))
			{
				billtypelist.Add("-21");
			}
            if (list.Contains("cghhck_C"))
            {
                billtypelist.Add("-161");
            }
            if (list.Contains("xshhck_C"))
            {
                billtypelist.Add("-160");
            }
			if (list.Contains("integralout_C"))
			{
				billtypelist.Add("183");//积分
			}
			if (list.Contains("packet_C"))
			{
				billtypelist.Add("-16");
			}
			if (list.Contains("kcchange"))
			{
				billtypelist.Add("57");
			}
			if (list.Contains("otheroutstock_C"))
			{
				billtypelist.Add("202");
			}
			if (list.Contains("otherinstock_R"))
			{
				billtypelist.Add("201");
			}
			if (list.Contains("material_C"))
			{
				billtypelist.Add("703");
			}
			if (list.Contains("submaterial_C"))
			{
				billtypelist.Add("802");
			}
			if (list.Contains("subback_C"))
			{
				billtypelist.Add("805");
			}
			if (list.Contains("materialback_R"))
			{
				billtypelist.Add("704");
			}
			if (list.Contains("recieve_R"))
			{
				billtypelist.Add("705");
			}
			if (list.Contains("submaterialback_R"))
			{
				billtypelist.Add("803");
			}
			if (list.Contains("subrecieve_R"))
			{
				billtypelist.Add("804");
			}

			// Codes follow the fixed order of the checks above, so posting cg_R and xs_C stores
			// "34,11".
			string resultBill = string.Join(",", billtypelist);
			int showMoney = list.Contains("xsje") ? 1 : 0;
			// The page must post an entry that starts with "xssp" and has the form "xssp,n", for
			// example "xssp,2", which stores 2. With no such entry First throws
			// InvalidOperationException, and with no part after the comma the index throws
			// IndexOutOfRangeException.
			int showPrice = Convert.ToInt32(list.Where(k => k.IndexOf("xssp") == 0).First().Split(',')[1]);
			int showckAsk = list.Contains("kcchange") ? 1 : 0;
			// The context factory is resolved from the IoC container under an empty name.
			using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
			{
				SqlDbParameters param = new SqlDbParameters();
				param.Add("@EID", SessionManager.EID);
				param.Add("@billtype", resultBill);
				param.Add("@showmoney", showMoney);
				param.Add("@showptype", showPrice);
				param.Add("@showadjust", showckAsk);
				// Deleting before inserting leaves one configuration row for the user, and the
				// method returns the value Execute reports, as a string.
				var result = db.Execute(@"
                        delete from Sys_StockTotal_Config where eid=@eid
                        insert into Sys_StockTotal_Config (eid,BillTypeList,IsShowMoney,IsShowPType,IsIncludeStockAdjust)
                        values (@eid,@billtype,@showmoney,@showptype,@showadjust)", param);


				return result.ToString();

			}
		}


		/// <summary>
		/// Returns the first configuration row for the session's EID. Initialize treats a null
		/// result as "no saved configuration".
		/// </summary>
		DataRow GetUserStockConfig()
		{
			using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
			{
				SqlDbParameters param = new SqlDbParameters();
				param.Add("@eid", SessionManager.EID);
				return db.ExecuteFirstRowSQL("select * from Sys_StockTotal_Config where eid=@eid", param);
			}
		}
	}
}
