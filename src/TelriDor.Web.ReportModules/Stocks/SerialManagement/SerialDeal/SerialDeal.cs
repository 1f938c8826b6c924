/*
 * Backs the serial number handling report page. Initialize fills the view context with display and
 * permission flags. It then hands a data provider the same page parameter object, so the SID set
 * there reaches every later query. DelSerial removes one serial through a stored procedure after a
 * permission check. writeData flattens grid rows, plus per-product custom columns, into a title,
 * width and data set for printing. Both web methods open their own database context and dispose it
 * before returning.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using JalviTec.ORM;
using System.Collections;
using System.Data.SqlClient;
using System.Data.Common;
using System.Linq.Expressions;
using TelriDor.Web.BasicConfigModules.Base.CustomDesign;

namespace TelriDor.Web.ReportModules.Stocks.SerialManagement.SerialDeal {
    public class SerialDeal : ReportBaseController<SerialDealPageParam> {
        public override void Initialize() {
            base.Initialize();
            // SID must be set before the provider is built, because the provider keeps this
            // pageParams object and its Query sends SID as @sid.
            this.pageParams.SID = TelriDor.Web.Config.UserInfoSetting.SID.ToString();
            this.Context["SerialDealDataSource"] = new SerialDealDataProvider(this.pageParams);
            // Each serial detail column shows only when serialRelation is on and its own feature
            // setting is on; with serialRelation off all of them stay hidden.
            this.Context["shoproducedate"] = TelriDor.Web.Config.UserConfigSetting.serialRelation && TelriDor.Web.Config.UserConfigSetting.IfUseProduceDate;
            this.Context["showvalidate"] = TelriDor.Web.Config.UserConfigSetting.serialRelation && TelriDor.Web.Config.UserConfigSetting.IfUseValidDate;
            this.Context["showitem"] = TelriDor.Web.Config.UserConfigSetting.serialRelation && TelriDor.Web.Config.UserConfigSetting.IsFreeItem;
            this.Context["showcargoid"] = TelriDor.Web.Config.UserConfigSetting.serialRelation && TelriDor.Web.Config.UserConfigSetting.mngcargospace;
            // Cost price is shown only for Costing values 3 or 4, and still requires
            // serialRelation.
            this.Context["showcostprice"] = (TelriDor.Web.Config.UserConfigSetting.Costing == 3 || TelriDor.Web.Config.UserConfigSetting.Costing == 4) && TelriDor.Web.Config.UserConfigSetting.serialRelation;
            this.Context["showgoodsnumber"] = TelriDor.Web.Config.UserConfigSetting.serialRelation && TelriDor.Web.Config.UserConfigSetting.IifUseGoodsNumber;
            //序列号反查单据权限
            this.Context["showbill"] = TelriDor.Web.Config.LimitSetting.LIMIT_SERIAL_SEARCH;
            this.Context["ReportSettings_StartDate"] = "1990-01-01";
            this.Context["allowPrint"] = TelriDor.Web.Config.LimitSetting.LIMIT_SERIAL_DEAL_PRINT;
            this.Context["allowExport"] = TelriDor.Web.Config.LimitSetting.LIMIT_SERIAL_DEAL_EXPORT;
            this.Context["deleteSerial"] = TelriDor.Web.Config.LimitSetting.LIMIT_SERIAL_DELETE;
            //成本密文
            this.Context["passWordText"] = TelriDor.Web.Config.LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
            // True only for the ProdcutClassify settings "1" and "999"; any other value, including
            // empty, gives false.
            this.Context["ProdcutClassify"] = (TelriDor.Web.Config.SysDataSetting.ProdcutClassify == "1" || TelriDor.Web.Config.SysDataSetting.ProdcutClassify == "999");
            
        }

        public override ReportPageInfo GetPageInfo() {
            return new ReportPageInfo {
                PageID = "LIMIT_SERIAL_DEAL",
                PageTitle = "序列号处理"
            };
        }

        [WebMethod]
        //删除串号
        public int DelSerial(string serial) {
            // The permission is checked before any connection is opened, so a refused call touches
            // no data.
            if (!TelriDor.Web.Config.LimitSetting.LIMIT_SERIAL_DELETE) {
                throw new Exception("没有删除序列号的权限！");
            }
            int ret = 0;
            using (IDbContext dbcontext = IocInstance.Resolve<IDbContextFactory>().Create()) {
                SqlDbParameters sqlParameters = new SqlDbParameters();
                sqlParameters.Add("@serial", serial);
                try {
                    // The procedure's first value becomes the return value; ret starts at 0.
                    ret = dbcontext.QueryFirstOrDefault<int>("Gp_DelCruSerial", sqlParameters, dbcontext.Transaction, null, CommandType.StoredProcedure);
                } catch (Exception ex) {
                    // The original error is logged with its exception, and the caller sees only
                    // the fixed message.
                    this.Log.Log(TelriDor.LogLevel.Error, ex.Message, ex);
                    throw new Exception("执行删除序列号的算法出错！");
                }
            }
            return ret;
        }

        [WebMethod]
         //写入打印数据
        public Dictionary<string, List<string>> writeData(string pids,List<IHashObject> griddata)
        {
            Dictionary<string, List<string>> iReturn = new Dictionary<string, List<string>>();

            IHashObjectList dataSource = new HashObjectList();
            IDictionary<string, string> cols = new Dictionary<string, string>();
            // Custom product columns are read with category "1". Only entries with a non-empty
            // userdefinecolumnname become print columns, mapped from column name to display name.
            IHashObjectList basUserDefineCols = CustomDesignHelper.GetCustomControls("1");
            if (basUserDefineCols != null && basUserDefineCols.Count > 0)
            {
                var defineCols = basUserDefineCols.ToList().Where(item => { return !string.IsNullOrEmpty(item.GetValue("userdefinecolumnname", string.Empty)); }).ToList();
                if (defineCols.Count > 0)
                {
                    // Dictionary.Add throws on a duplicate key, so two entries with the same
                    // column name stop the whole call.
                    defineCols.ForEach(item => { cols.Add(item.GetValue("userdefinecolumnname", string.Empty), item.GetValue("displayname", string.Empty)); });

                    // Selects the custom column values for every product id in the comma-separated
                    // pids list, split with F_SPLIT.
                    string defineSQL = "SELECT " + string.Join(",", cols.Keys.ToList()) + " " +
                                        "FROM dbo.Bas_Ptype_UserDefine " +
                                        "WHERE PID IN (SELECT A FROM F_SPLIT(@PIDS,','))";
                    using (IDbContext dbcontext = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        SqlDbParameters parameters = new SqlDbParameters();
                        parameters.Add("@PIDS", pids);
                        dataSource = dbcontext.Select(defineSQL, parameters);
                    }
                }

            }

            ArrayList arr = new ArrayList();
            // Each grid row is appended as a fixed run of fields in print order. That is 19
            // values, or 20 when IsFreeItem adds the item name, followed by one value per custom
            // column when custom data was loaded. Example: 2 rows, IsFreeItem off and 3 custom
            // columns give 2 × (19 + 3) = 44 entries.
            for (int i = 0; i < griddata.Count; i++)
            {
                IHashObject rowData = griddata[i];
                arr.Add(rowData.GetValue("usercode", "").AsEmptyIfNull());
                arr.Add(rowData.GetValue("pfullname", "").AsEmptyIfNull());
                arr.Add(rowData.GetValue("name", "").AsEmptyIfNull());
                arr.Add(rowData.GetValue("entrycode", "").AsEmptyIfNull());
                arr.Add(rowData.GetValue("standard", "").AsEmptyIfNull());
                arr.Add(rowData.GetValue("area", "").AsEmptyIfNull());
                arr.Add(rowData.GetValue("type", "").AsEmptyIfNull());
                arr.Add(rowData.GetValue("usefullifeday", "").AsEmptyIfNull());
                if (TelriDor.Web.Config.UserConfigSetting.IsFreeItem)
                {
                    arr.Add(rowData.GetValue("itemname", "").AsEmptyIfNull());
                }
                arr.Add(rowData.GetValue("kfullname", "").AsEmptyIfNull());
                arr.Add(rowData.GetValue("cargoname", "").AsEmptyIfNull());
                arr.Add(rowData.GetValue("goodsnumber", "").AsEmptyIfNull());
                arr.Add(rowData.GetValue("unit", "").AsEmptyIfNull());
                arr.Add(rowData.GetValue("inktypetime", "").AsEmptyIfNull());
                arr.Add(rowData.GetValue("nxfullname", "").AsEmptyIfNull());
                arr.Add(rowData.GetValue("nxusercode", "").AsEmptyIfNull());
                arr.Add(rowData.GetValue("outktypetime", "").AsEmptyIfNull());
                arr.Add(rowData.GetValue("serial", "").AsEmptyIfNull());
                arr.Add(rowData.GetValue("remarks1", "").AsEmptyIfNull());
                arr.Add(rowData.GetValue("remarks2", "").AsEmptyIfNull());
                // Custom values are appended only when the query returned rows, the same condition
                // that adds custom titles below, so titles and values stay aligned.
                if (dataSource != null && dataSource.Count > 0)
                {
                    // Custom rows are matched to the grid row by pid. A product with no custom row
                    // still gets one empty string per custom column, so its run keeps the same
                    // length; with several matches the first is used.
                    var pc = dataSource.Where(item => { return item.GetValue("pid", 0) == rowData.GetValue("pid", 0); });
                    if (pc == null || pc.Count() < 1)
                    {
                        cols.Keys.ToList().ForEach(item =>
                       {
                           arr.Add("");
                       });
                    }
                    else
                    {
                        cols.Keys.ToList().ForEach(item => { arr.Add(pc.First().GetValue(item, "").AsEmptyIfNull()); });
                    }
                }
            }
            // Every row adds at least 19 entries, so this error is raised only when griddata is
            // empty.
            if (arr.Count == 0)
            {
                BillHandleResultException.ThrowError("所选择的商品【打印的条码】都为空，请检查！");
            }
            // Concatenating with "" turns any null entry into an empty string.
            string[] m = new string[arr.Count];
            for (int i = 0; i < arr.Count; i++)
            {
                m[i] = "" + arr[i];
            }

            string[] colTitles;
            string[] colWidths;
            // Titles must follow the same order and count as the values appended per row above,
            // including the optional 自由项 column, and each title has a width of "255".
            if (TelriDor.Web.Config.UserConfigSetting.IsFreeItem)
            {
                colTitles = new string[] { "编号", "品名", "简称", "条码", "规格", "产地", "型号", "有效期", "自由项", "仓库", "货位", "批号", "计量单位", "入库时间", "往来单位", "往来单位编号", "出库时间", "序列号", "备注1", "备注2" };
                colWidths = new string[] { "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255" };

            }
            else
            {
                colTitles = new string[] { "编号", "品名", "简称", "条码", "规格", "产地", "型号", "有效期", "仓库", "货位", "批号", "计量单位", "入库时间", "往来单位", "往来单位编号", "出库时间", "序列号", "备注1", "备注2" };
                colWidths = new string[] { "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255", "255"};
            }
            List<string> colTitleresult = new List<string>(colTitles);
            List<string> colWidthsresult = new List<string>(colWidths);
            // Custom titles are added in cols order, the same key order used when appending row
            // values, each with width "255".
            if (dataSource != null && dataSource.Count > 0)
            {
                colTitleresult.AddRange(cols.Values);
                colWidthsresult.AddRange(cols.Keys.Select(item => "255"));
            }
            iReturn.Add("title", colTitleresult);
            iReturn.Add("width", colWidthsresult);
            // data is one flat list whose length is the row count times the number of titles.
            iReturn.Add("data", TelriDor.DbConnection.DapperExtensions.AsList((IEnumerable<string>)m));

            return iReturn;
        }

        /// <summary>
        /// Copies the given titles and widths into new lists under the keys "colTitles" and
        /// "colWidths"; the arrays passed in are not changed.
        /// </summary>
        Dictionary<string, List<string>> BuySaleColDeal(string[] colTitles, string[] colWidths)
        {
            List<string> colTitlesc = new List<string>(colTitles);
            List<string> colWidthsc = new List<string>(colWidths);
            return new Dictionary<string, List<string>>()
                   {
                   { "colTitles", colTitlesc },
                   { "colWidths", colWidthsc }
                   };
        }
    }
}
