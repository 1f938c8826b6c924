/*
 * Lets each operator choose which warehouses MRP uses, stored as a comma-separated KID value in
 * the operator's Bill_MRPConfigRecord row, where 0 means all warehouses. Initialize builds the
 * view model through GetMRPStock, using either KIDs passed in the page parameters or the saved
 * row, and marks each leaf warehouse as selected or not. GetStock lists warehouses for the page,
 * and SaveMRPconfig stores the chosen KID string. BuildKidInClause turns a KID list into bound
 * parameters for the SQL IN list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.SelfMade.MRPOperation.MRPConfig
{
    public class MRP_Stock : ReportBaseController<MRP_StockPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["MRPStock"] = GetMRPStock(pageParams);
        }

        public override Web.Core.Pages.ReportPageInfo GetPageInfo()
        {
            return new TelriDor.Web.Core.Pages.ReportPageInfo(); ;
        }

        /// <summary>
        /// Returns ktypeall 1 with no list when all warehouses apply. Otherwise it returns ktypeall
        /// 0 and ktypeinfos holding every non-deleted leaf warehouse, with selected 1 for the
        /// listed KIDs, or null when there are none.
        /// </summary>
        private IHashObject GetMRPStock(MRP_StockPageParams pageParams)
        {
            using (var dbCtx = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // Passed-in KIDs are used only when HasDataSource is set and the string is
                // non-empty; otherwise the saved configuration decides.
                if (pageParams.HasDataSource && !string.IsNullOrEmpty(pageParams.KIDs))
                {
                    var resultParam = new HashObject();
                    if (pageParams.KIDs == "0")
                    {
                        resultParam.Add("ktypeall", 1);
                        resultParam.Add("ktypeinfos", null);
                    }
                    else
                    {
                        resultParam.Add("ktypeall", 0);
                        var kidParams = new SqlDbParameters();
                        // Here warehouses whose ParID is root are included, while the
                        // saved-configuration query below excludes them, so the two lists can
                        // differ.
                        var storeResult = dbCtx.Select(@"SELECT KID,UserCode,FullName,CASE WHEN KID IN (" + BuildKidInClause(pageParams.KIDs, kidParams) + @") THEN 1 ELSE 0 END AS selected FROM dbo.Bas_Stock WHERE sonnum=0 AND deleted=0 ", kidParams);
                        if (storeResult == null || storeResult.Count == 0)
                        {
                            resultParam.Add("ktypeinfos", null);
                        }
                        else
                        {
                            resultParam.Add("ktypeinfos", storeResult);
                        }
                    }

                    return resultParam;
                }
                else
                {
                    var sqlDbParams = new SqlDbParameters();
                    sqlDbParams.Add("@operator", SessionManager.EID);

                    var configResult = dbCtx.SelectFirstRow(@"SELECT KID FROM Bill_MRPConfigRecord WHERE Operator=@operator",
                        sqlDbParams);
                    // No saved row is treated as all warehouses.
                    if (configResult == null || configResult.Count == 0)
                    {
                        configResult = new HashObject();
                        configResult.Add("ktypeall", 1);
                        configResult.Add("ktypeinfos", null);
                    }
                    else if (configResult.GetValue<string>("kid", string.Empty) == "0")
                    {
                        // The flags are added to the row read from the database, so the returned
                        // object also carries its KID.
                        configResult.Add("ktypeall", 1);
                        configResult.Add("ktypeinfos", null);
                    }
                    else
                    {
                        configResult.Add("ktypeall", 0);
                        var kids = configResult.GetValue<string>("kid", string.Empty);
                        var kidParams = new SqlDbParameters();
                        var storeResult = dbCtx.Select(@"SELECT KID,UserCode,FullName,CASE WHEN KID IN (" + BuildKidInClause(kids, kidParams) + @") THEN 1 ELSE 0 END AS selected FROM dbo.Bas_Stock WHERE sonnum=0 AND deleted=0 AND ParID<>'root' ", kidParams);
                        if (storeResult == null || storeResult.Count == 0)
                        {
                            configResult.Add("ktypeinfos", null);
                        }
                        else
                        {
                            configResult.Add("ktypeinfos", storeResult);
                        }
                    }

                    return configResult;
                }
            }
        }

        private static string BuildKidInClause(string kids, SqlDbParameters sqlDbParams)
        {
            var names = new List<string>();
            foreach (var item in (kids ?? string.Empty).Split(','))
            {
                var value = item.Trim().Trim('\'');
                if (value.Length == 0)
                {
                    continue;
                }
                // Names use the current count, so they stay unique within this parameter set even
                // when values repeat.
                var name = "@kid" + names.Count;
                sqlDbParams.Add(name, value);
                names.Add(name);
            }
            return names.Count == 0 ? "NULL" : string.Join(",", names);
        }

        [WebMethod]
        public IHashObjectList GetStock()
        {
            using (var dbCtx = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var sqlDbParams = new SqlDbParameters();
                sqlDbParams.Add("@operator", SessionManager.EID);

                var storeResult = dbCtx.Select(@"SELECT KID,UserCode,FullName,0 AS selected FROM dbo.Bas_Stock WHERE sonnum=0 AND deleted=0 ", sqlDbParams);
                if (storeResult == null || storeResult.Count == 0)
                {
                    return null;
                }
                return storeResult;
            }
        }

        [WebMethod]
        public void SaveMRPconfig(string kid)
        {
            using (var dbCtx = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                try
                {
                    if (!dbCtx.HasBeginTransaction())
                    {
                        dbCtx.BeginTransaction();
                    }

                    var sqlDbParams = new SqlDbParameters();
                    sqlDbParams.Add("@operator", SessionManager.EID);
                    // The text undefined is stored as 0, which means all warehouses.
                    if (kid == "undefined")
                    {
                        kid = "0";
                    }
                    sqlDbParams.Add("@kid", kid);

                    // Same upsert pattern as the settings page, but only KID and LastUpdateTime
                    // change, so the other MRP settings stay in place.
                    dbCtx.Execute(@" IF EXISTS(SELECT TOP 1 1 FROM dbo.Bill_MRPConfigRecord WHERE Operator=@operator)
    BEGIN
		UPDATE dbo.Bill_MRPConfigRecord
		SET LastUpdateTime=GETDATE(),
			KID=@kid			
		WHERE Operator=@operator
    END
    ELSE
    BEGIN
		INSERT INTO dbo.Bill_MRPConfigRecord
		        ( Operator ,
		          LastUpdateTime ,
		          KID 
		        )
		VALUES  ( @operator , 
		          GETDATE() , 
		          @kid  
		        )
    END", sqlDbParams, dbCtx.Transaction);

                    if (dbCtx.HasBeginTransaction())
                    {
                        dbCtx.Commit();
                    }
                }
                catch (Exception e)
                {
                    // Logs, rolls back any open transaction and rethrows.
                    IocInstance.Log.Error(@"MRP保存指定仓库设置异常：" + e.Message);
                    if (dbCtx.HasBeginTransaction())
                    {
                        dbCtx.Rollback();
                    }
                    throw;
                }
            }
        }
    }

    /// <summary>
    /// HasDataSource and KIDs let the opener preset the selection in place of the saved one.
    /// </summary>
    [Serializable]
    public class MRP_StockPageParams : PageBaseParams
    {
        public bool IsView
        {
            get;
            set;
        }

        public bool HasDataSource
        {
            get;
            set;
        }

        public string KIDs
        {
            get;
            set;
        }
    }
}
