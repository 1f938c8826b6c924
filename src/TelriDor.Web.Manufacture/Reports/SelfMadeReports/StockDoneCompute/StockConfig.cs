/*
 * Builds and saves a per-report warehouse selection. Initialize stores the result of the private
 * GetStock in Context["StockConfig"]. GetStock takes the comma-separated KIDs from the page
 * parameters when HasDataSource is set, and otherwise reads the KID string saved in
 * Report_StockConfig for the ReportType. Either way it returns a hash with "ktypeall" (1 for all
 * warehouses, 0 for a chosen list) and "ktypeinfos" (leaf, undeleted Bas_Stock rows flagged as
 * selected, or null). The web methods list every warehouse unselected and upsert the chosen KID
 * string for a report type.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.StockDoneCompute
{
    public class StockConfig : ReportBaseController<StockConfigPageParams>, TelriDor.Web.Core.Pages.ILimitPageID
    {

        //初始化PAGE
        public override void Initialize()
        {
            base.Initialize();

            // The lookup runs once at page load, so the client starts from either the passed-in
            // selection or the saved one.
            Context["StockConfig"] = GetStock(pageParams);
        }

        //页面定义
        public override TelriDor.Web.Core.Pages.ReportPageInfo GetPageInfo()
        {
            ReportPageInfo pageInfo = new ReportPageInfo();
            return pageInfo;
        }

        #region 需要保存指定仓库设置，必须要加上以下方法

        //获取PageID，权限用到
        public string GetLimitPageID()
        {
            // The key is the stock selector's, so the permission check uses that key rather than
            // one for this report.
            return "SELECTOR.KtypeSelector";
        }
        #endregion

        #region WebMethod

        /// <summary>
        /// 将逗号分隔的仓库ID转为参数列表
        /// </summary>
        private static string BuildKidParameters(string kids, SqlDbParameters parameters)
        {
            // Turns the id list into numbered SQL parameters so the values are never concatenated
            // into the query text. For example, " 3, ,7" splits into "3", "7" after blanks are
            // dropped, adds @kid0='3' and @kid1='7', and returns "@kid0,@kid1". A null list is
            // treated as empty.
            List<string> names = new List<string>();
            foreach (string id in (kids ?? string.Empty).Split(','))
            {
                string value = id.Trim();
                if (value.Length == 0)
                {
                    continue;
                }
                // The name is taken from the count of names already added, so skipped blanks leave
                // no gaps in the numbering.
                string name = "@kid" + names.Count;
                parameters.Add(name, value);
                names.Add(name);
            }
            // With no ids, the literal NULL makes "KID IN (NULL)" match no row, so every row comes
            // back with selected = 0 instead of the SQL failing on an empty IN list.
            return names.Count == 0 ? "NULL" : string.Join(",", names);
        }

        /// <summary>
        /// Both branches produce the same two keys, so the client can read either result the same
        /// way. A "0" value short-circuits to "all warehouses" without querying Bas_Stock.
        /// </summary>
        private IHashObject GetStock(StockConfigPageParams pageParams)
        {
            IHashObject rs;
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Ids passed by the caller take precedence only when HasDataSource is true and
                // KIDs is non-empty. In any other case the saved setting for ReportType is used.
                if (pageParams.HasDataSource && !string.IsNullOrEmpty(pageParams.KIDs))
                {
                    var aa = new HashObject();
                    // "0" is the marker for "all warehouses", matching what SaveStockconfig stores
                    // for an undefined selection.
                    if (pageParams.KIDs == "0")
                    {
                        aa.Add("ktypeall", 1);
                        aa.Add("ktypeinfos", null);
                    }
                    else
                    {
                        aa.Add("ktypeall", 0);
                        SqlDbParameters kidParameters = new SqlDbParameters();
                        string kidList = BuildKidParameters(pageParams.KIDs, kidParameters);
                        // Every leaf (sonnum=0), undeleted warehouse is returned, not just the
                        // chosen ones. The CASE expression marks the chosen ones with selected =
                        // 1.
                        IHashObjectList ktypeinfos = dbContext.Select(
                            "SELECT KID,UserCode,FullName,CASE WHEN KID IN (" + kidList + ") THEN 1 ELSE 0 END AS selected " +
                            "FROM dbo.Bas_Stock WHERE sonnum=0 AND deleted=0 ",
                            kidParameters
                            );
                        // An empty result is stored as null rather than as an empty list.
                        if (ktypeinfos == null || ktypeinfos.Count == 0)
                        {
                            aa.Add("ktypeinfos", null);

                        }
                        else
                        {
                            aa.Add("ktypeinfos", ktypeinfos);
                        }
                    }
                    rs = aa;
                }
                else
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@reporttype", pageParams.ReportType);
                    // Only the first row is read, so a single saved KID string is expected for
                    // each report type.
                    var rsf = dbContext.SelectFirstRow(
                                "SELECT KID FROM Report_StockConfig WHERE ReportType=@reporttype",
                        parameters);
                    // No saved setting for this report type means all warehouses.
                    if (rsf == null || rsf.Count == 0)
                    {
                        // The null or empty row is replaced by a new hash so the two keys can be
                        // added.
                        rsf = new HashObject();

                        rsf.Add("ktypeall", 1);
                        rsf.Add("ktypeinfos", null);
                    }
                    else
                    {
                        if (rsf.GetValue<string>("kid", string.Empty) == "0")
                        {
                            rsf.Add("ktypeall", 1);
                            rsf.Add("ktypeinfos", null);
                        }
                        else
                        {
                            // The flags are added to the row just read, so the returned hash also
                            // keeps its saved kid value.
                            rsf.Add("ktypeall", 0);
                            var str = rsf.GetValue<string>("kid", string.Empty);
                            SqlDbParameters kidParameters = new SqlDbParameters();
                            string kidList = BuildKidParameters(str, kidParameters);
                            // Unlike the passed-in branch, this query also leaves out rows whose
                            // ParID is 'root'.
                            IHashObjectList ktypeinfos = dbContext.Select(
                                            "SELECT KID,UserCode,FullName,CASE WHEN KID IN (" + kidList + ") THEN 1 ELSE 0 END AS selected " +
                                            "FROM dbo.Bas_Stock WHERE sonnum=0 AND deleted=0 AND ParID<>'root' ",
                                            kidParameters);
                            if (ktypeinfos == null || ktypeinfos.Count == 0)
                            {
                                rsf.Add("ktypeinfos", null);
                            }
                            else
                            {
                                rsf.Add("ktypeinfos", ktypeinfos);
                            }
                        }
                    }
                    rs = rsf;
                }
            }
            return rs;
        }


        /// <summary>
        /// Lists every leaf, undeleted warehouse with selected fixed at 0. It returns null instead
        /// of an empty list when there are none.
        /// </summary>
        [WebMethod("", false)]
        public IHashObjectList GetStock()
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                IHashObjectList rs = dbContext.Select(
                    "SELECT KID,UserCode,FullName,0 AS selected " +
                    "FROM dbo.Bas_Stock WHERE sonnum=0 AND deleted=0 ",
                    parameters
                    );

                if (rs == null || rs.Count == 0)
                {
                    return null;
                }
                return rs;
            }
        }

        [WebMethod("", false)]
        public void SaveStockconfig(string kid, StockConfigPageParams pageParams)
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // A transaction is started only if the context has none, so the Commit and
                    // Rollback checks below act on whichever one is active.
                    if (!dbContext.HasBeginTransaction())
                    {
                        dbContext.BeginTransaction();
                    }
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@reporttype", pageParams.ReportType);
                    // A client value of "undefined" is saved as "0", which GetStock reads back as
                    // "all warehouses".
                    if (kid == "undefined")
                    {
                        kid = "0";
                    }
                    parameters.Add("@kid", kid);
                    // This is an upsert keyed on ReportType: an existing row gets the new KID and
                    // timestamp, and a new row is inserted otherwise. The KID list is stored as a
                    // single string.
                    dbContext.Execute(@" IF EXISTS(SELECT TOP 1 1 FROM dbo.Report_StockConfig WHERE ReportType=@reporttype)
                    BEGIN
		                UPDATE dbo.Report_StockConfig
		                SET LastUpdateTime=GETDATE(),
			                KID=@kid			
		                WHERE ReportType=@reporttype
                    END
                    ELSE
                    BEGIN
		                INSERT INTO dbo.Report_StockConfig
		                        ( ReportType ,
		                          LastUpdateTime ,
		                          KID 
		                        )
		                VALUES  ( @reporttype , 
		                          GETDATE() , 
		                          @kid  
		                        )
                    END",
                   parameters, dbContext.Transaction, commandType: CommandType.Text);
                    if (dbContext.HasBeginTransaction())
                    {
                        dbContext.Commit();
                    }
                }

                catch (Exception ex)
                {

                    // A failure is logged and rolled back without being rethrown, so the web call
                    // returns normally.
                    var rs = IocInstance.Log.Error("保存指定仓库设置异常：" + ex.Message);

                    if (dbContext.HasBeginTransaction())
                    {

                        dbContext.Rollback();
                    }
                }


            }
        }
        #endregion
    }

}
