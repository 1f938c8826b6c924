/*
 * Prepares a page that imports rows from existing bills into a new bill. Initialize requires a
 * comma-separated list of bill type codes, sets today as both ends of the date range and the first
 * code as the selected type, and writes these values into the page parameters. It then hands that
 * same parameter object to two in-memory data providers. One lists matching bills through
 * Qp_ImportDataToBill, and the other loads detail rows for the bills named in nbillids through
 * Qp_ImportDataToBillMxNew. Initialize also sets display flags from user settings and builds the
 * price-type list offered for the import.
 */
using System;
using System.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System.Collections.Generic;

namespace TelriDor.Web.CommonModules.BillHelper
{
    public class ImportBill : ParamsPagerController<ImportBillPageParam>
    {
        public override void Initialize()
        {
            // Base initialization runs first, so pageParams is read only after it.
            base.Initialize();

            // A null or empty BillTypes stops the page with an exception before any context value
            // is set.
            if (string.IsNullOrEmpty(this.pageParams.BillTypes))
            {
                throw new Exception("未传入单据类型或者传入单据类型为空！");
            }

            string startdate = ApplicationUtil.GetCruDate();
            string enddate = ApplicationUtil.GetCruDate();
            // Only the first listed code becomes the selected type; for example, "11,34" selects
            // "11".
            string selectvalue = this.pageParams.BillTypes.Split(',')[0];

            this.Context["startdate"] = startdate;
            this.Context["enddate"] = enddate;
            this.Context["billTypes"] = this.GetBillTypeNames(this.pageParams.BillTypes);
            this.Context["selvalue"] = selectvalue;
            this.Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            // Goods numbers need both the user setting and a costing mode accepted by Costing023.
            this.Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && this.Costing023();
            this.Context["ShowStype"] = UserConfigSetting.IfSType;
            this.Context["ShowCHK"] = true;
            if (this.pageParams.ispack == 1)
            {
                this.Context["ShowCHK"] = false;
            }
            // Price-type selection is shown only when db is exactly 1.
            this.Context["ShowPriceType"] = this.pageParams.db == 1 ? true : false;
            // These values go into the same object that the data providers receive below, so their
            // first queries use today's dates, draft state "9", no chosen bills and the selected
            // type.
            this.pageParams.startdate = startdate;
            this.pageParams.enddate = enddate;
            this.pageParams.nbillids = "";
            this.pageParams.isdraft = "9";
            this.pageParams.billtype = selectvalue;
            //批次//有效期
            List<string> noProduceDateBillTypes = new List<string>() {"184", "185", "178", "191", "196", "197", "204", "408" };
            this.Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && this.Costing023() && !noProduceDateBillTypes.Contains(this.pageParams.billtype) ;
            this.Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && this.Costing023() && !noProduceDateBillTypes.Contains(this.pageParams.billtype);
            // This is an exact string match, so it applies only when BillTypes is "185" alone, not
            // a list that contains it.
            if (this.pageParams.BillTypes == "185")
            {
                this.Context["ShowCHK"] = false;
                this.Context["IfUseProduceDate"] = false;
                this.Context["IfUseValidDate"] = false;
            }

            this.Context["btypename"] = "rtbtype";
            int gridType = UserConfigSetting.Gridtype;
            
            // The nested conditions reduce to this: showsl is true for grid types 4 and 1 and
            // showzk is true for grid types 4 and 2; any other value turns both off.
            this.Context["showsl"] = (gridType == 4) ? true : (gridType == 3 ? false : (gridType == 1 ? true : false));
            this.Context["showzk"] = (gridType == 4) ? true : (gridType == 3 ? false : (gridType == 2 ? true : false));
            this.Context["gridtype"] = gridType;
            this.Context["showbtypename"] = this.pageParams.BillTypes == "185" ? true : false;
            // This constructor clears billcode and sets SID to 0 on the shared pageParams, so the
            // page's store selection starts empty.
            this.Context["ImportBillDataSource1"] = new ImportBill1DataProvider(this.pageParams);
            // This constructor rewrites billtype "7689" to "305" on the same shared object.
            this.Context["ImportBillDataSource2"] = new ImportBill2DataProvider(this.pageParams);
            int dealbid = this.pageParams.DealBID;
            this.Context["dealbid"] = dealbid;
            this.Context["showImportSerial"] = UserConfigSetting.SerialNumberFunction;




            #region 导入价格方式增加

            string billpricetype = string.Empty;
            string tempprice = string.Empty;
            string tempspriceprice = string.Empty;
            // Both service results are comma-separated lists of code=name entries, and empty
            // pieces are dropped.
            string[] PriceType = Resolve<IPublicAppService>().GetPriceTypeList().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            string[] buyPriceType = Resolve<IPublicAppService>().GetBuyPriceTypeList().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            // Each sale entry gets the prefix "sale"; for example, "1=X" becomes "sale1=X". The
            // buy loop below does the same with "buy".
            for (int i = 0; i < PriceType.Length; i++)
            {
                string desc = "sale" + PriceType[i];
                tempprice = tempprice + desc + ",";
            }
            for (int j = 0; j < buyPriceType.Length; j++)
            {
                string desc = "buy" + buyPriceType[j];
                tempspriceprice = tempspriceprice + desc + ",";
            }
            // Removes the trailing comma left by the loop, once the list holds anything.
            if (tempprice.Length > 0)
            {
                tempprice = tempprice.Remove(tempprice.Length - 1);
            }
            if (tempspriceprice.Length > 0)
            {
                tempspriceprice = tempspriceprice.Remove(tempspriceprice.Length - 1);
            }
            billpricetype += tempprice;
            string Buypice = tempspriceprice;
            if (billpricetype.Length > 0 && Buypice.Length > 0)
            {
                billpricetype = billpricetype + "," + Buypice;
            }
            string[] PriceTypes = billpricetype.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            string list = string.Empty;
            System.Collections.ArrayList aliList1 = new System.Collections.ArrayList();
            System.Collections.ArrayList aliList2 = new System.Collections.ArrayList();
            // Keeps the first entry for each name, meaning the text after '='. For example,
            // "sale1=X,buy1=X,buy2=Y" keeps "sale1=X,buy2=Y".
            for (int n = 0; n < PriceTypes.Length; n++)
            {
                string tempsplit4 = PriceTypes[n].Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries)[1];
                if (!aliList1.Contains(tempsplit4))
                {
                    aliList1.Add(tempsplit4);
                    aliList2.Add(PriceTypes[n]);
                }
            }
            for (int n = 0; n < aliList2.Count; n++)
            {
                list += aliList2[n] + ",";
            }
            if (list.Length > 0)
            {
                list = list.Remove(list.Length - 1);
                // The "100" entry for the original bill price always comes first, before the
                // merged sale and buy price types.
                this.Context["PriceTypeList"] = "100=原单据价格," + list;
            }
            else
            {
                this.Context["PriceTypeList"] = "100=原单据价格";
            }

            #endregion

        }
             
        /// <summary>
        /// 必须打开成本以后再查询
        /// </summary>
        /// <returns></returns>
        public bool Costing023()
        {
            // Returns true for costing modes 0, 2 and 3 and false for any other mode; batch, date
            // and goods-number columns depend on this result.
            return UserConfigSetting.Costing == 0 || UserConfigSetting.Costing == 2 || UserConfigSetting.Costing == 3;
        }

        /// <param name="noIncludebilltypes"></param>
        /// <returns></returns>
        public IHashObjectList GetBillTypeNames(String noIncludebilltypes)
        {
            // The codes pass through ToNumberList, so only integer tokens reach the SQL text.
            string strSql = "select * from Sys_BillName where billtype in (" + ToNumberList(noIncludebilltypes) + ") ";
            if (VersionInfo.IsS6Version() || VersionInfo.IsS9Version())
            {
                strSql += " and billtype not in (178,191,196,197)";
            }
            if (UserConfigSetting.IfSType == false)
            {
                 strSql += " and billtype not in (187,188)"; 
            }                   
            if (VersionInfo.IsS1OrS3Version())
            {
                strSql += " and billtype not in (126,139)";
            }
            // Types 184 and 185 are always excluded from the names list. For example, "185,11"
            // returns a row only for 11.
            strSql += " and billtype not in (184,185)";


            // The context is disposed when the using block ends, after Select has returned its
            // rows.
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                return db.Select(strSql, null);
            }

        }

        private static string ToNumberList(string values)
        {
            // Splits on commas, trims each token and keeps only tokens that parse as integers, in
            // order. For example, " 11, x ,34" becomes "11,34", and null becomes an empty string.
            List<string> numbers = new List<string>();
            foreach (string value in (values ?? string.Empty).Split(','))
            {
                int number;
                if (int.TryParse(value.Trim(), out number))
                {
                    numbers.Add(number.ToString());
                }
            }
            return string.Join(",", numbers);
        }
    }


	/// <summary>
	/// Runs Qp_ImportDataToBill once per query and serves the resulting table from memory.
	/// </summary>
	[Serializable]
	public class ImportBill1DataProvider : MemoryDataProviderBase<ImportBillPageParam>
	{
		public ImportBill1DataProvider(ImportBillPageParam queryParams)
			: base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
		{  
           // Clears the bill code and store id on the parameter object it is given, which the page
           // also uses.
           queryParams.billcode = "";
           queryParams.SID=0;

        }
		protected override System.Data.DataTable Query()
		{
           
			// Zero ids and the store id are sent as empty strings, and null strings are sent as
			// empty; EID comes from the current session.
			var sqlparams = new SqlDbParameters();
                sqlparams
							.Add("@OperatorId", SessionManager.EID)
							.Add("@StartDate", this.queryParams.startdate.AsEmptyIfNull())
							.Add("@EndDate", queryParams.enddate.AsEmptyIfNull())
							.Add("@IsDraft", this.queryParams.isdraft.AsEmptyIfNull())
							.Add("@BillType", this.queryParams.billtype.AsEmptyIfNull())
							.Add("@BillCode", this.queryParams.billcode.AsEmptyIfNull())
                            .Add("@SID", this.queryParams.SID == 0 ? "" : this.queryParams.SID.ToString())
                            .Add("@BtypeId", this.queryParams.DealBID == 0 ? "" : this.queryParams.DealBID.ToString());
                
			using (var db = DbContextFactory.Create())
			{
				return db.QueryDataTable("Qp_ImportDataToBill", sqlparams, null, null, CommandType.StoredProcedure);
			}
			

		}

		/// <summary>
		/// Replaces the parameter object used by later Query calls.
		/// </summary>
		public override void SetQueryParams(ImportBillPageParam queryParams)
		{
            this.queryParams = queryParams;
		}
	}


	/// <summary>
	/// Loads the detail rows of the bills chosen in nbillids and fills refercostprice for each row.
	/// </summary>
	[Serializable]
	public class ImportBill2DataProvider : MemoryDataProviderBase<ImportBillPageParam>
    {

        public ImportBill2DataProvider(ImportBillPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
            // Type 7689 is queried as 305. The change is made on the caller's object, so the page
            // sees it too.
            if (queryParams.billtype == "7689")
            {
                queryParams.billtype = "305";
            }
        }

        protected override System.Data.DataTable Query()
        {
            SqlDbParameters sqlparams = new SqlDbParameters();
            sqlparams.Add("@OperatorId", SessionManager.EID)
                .Add("@IsDraft", this.queryParams.isdraft.AsEmptyIfNull())
                .Add("@BillType", this.queryParams.billtype.AsEmptyIfNull())
                .Add("@nBillIds", this.queryParams.nbillids.AsEmptyIfNull())
                .Add("@DealBtypeId", this.queryParams.DealBID == 0 ? "" : this.queryParams.DealBID.ToString())
                .Add("@Ktypeid", this.queryParams.KID == 0 ? "" : this.queryParams.KID.ToString())
                .Add("@isservice",this.queryParams.IsService.ToString())
                .Add("@IsIni", 0)
                .Add("@sale", this.queryParams.IsSale.ToString())
                .Add("@stypeid", this.queryParams.SID == 0 ? "" : this.queryParams.SID.ToString());

            // With no bills chosen, returns an empty table without calling the database;
            // Initialize clears nbillids, so the first load is always empty.
            if (string.IsNullOrEmpty(this.queryParams.nbillids))
            {
                DataTable dt = new DataTable();
                return GetResultTable(dt);
            }

            using (var db = DbContextFactory.Create())
            {
                // IsIni is always sent as 0, and IsService and IsSale are sent as text.
                return GetResultTable(db.QueryDataTable("Qp_ImportDataToBillMxNew", sqlparams, null, null,
                    CommandType.StoredProcedure));

            }


        }
        /// <summary>
        /// Sets refercostprice in every row. With the IfSType setting on and pricetype "1", it
        /// takes sreferprice when that is above zero and otherwise preferprice; in all other cases
        /// it takes preferprice. For example, sreferprice 0 and preferprice 12.5 give 12.5.
        /// </summary>
        public DataTable GetResultTable(DataTable dt)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (UserConfigSetting.IfSType)
                {
                    if (dt.Rows[i]["pricetype"].ToString() == "1")
                    {
                        if (dt.Rows[i]["sreferprice"] != null)
                        {
                            dt.Rows[i]["refercostprice"] = decimal.Parse(dt.Rows[i]["sreferprice"].ToString()) > 0 ? dt.Rows[i]["sreferprice"] : dt.Rows[i]["preferprice"];
                        }
                    }
                    else
                    {
                        dt.Rows[i]["refercostprice"] = dt.Rows[i]["preferprice"];
                    }
                }
                else
                {
                    dt.Rows[i]["refercostprice"] = dt.Rows[i]["preferprice"];
                }
            }
            return dt;
        }
        public override void SetQueryParams(ImportBillPageParam queryParams)
        {
            this.queryParams = queryParams;
        }
    }

}
