/*
 * Loads and saves which workshops (Bas_WorkShop) an operator limits MRP to, kept as a
 * comma-separated ID string in the WID column of that operator's Bill_MRPConfigRecord row.
 * Initialize takes the IDs from the page parameters when present and otherwise from the stored
 * row. "0" yields wtypeall = 1 with no list. Other values yield the leaf, non-deleted workshops,
 * each with a selected flag set when its WID is in the string. GetWorkShop lists workshops with
 * none selected, and SaveMRPconfig upserts the WID string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.SelfMade.MRPOperation.MRPConfig {
    /// <summary>
    /// MRP指定车间
    /// </summary>
    /// <remarks><![CDATA[
    /// PageController，管理控制MRP指定车间
    /// ]]></remarks>
    public class MRPWorkShop : ReportBaseController<MRP_WorkShopPageParams> {
        /// <summary>
        /// 页面初始化
        /// </summary>
        public override void Initialize() {
            base.Initialize();

            Context["MRPWorkShop"] = GetMRPWorkShop(pageParams);
        }

        public override ReportPageInfo GetPageInfo() {
            return new ReportPageInfo();
        }
        /// <summary>
        /// 获取车间设置
        /// </summary>
        private IHashObject GetMRPWorkShop(MRP_WorkShopPageParams pageParams) {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create()) {
                // The page parameters win only if HasDataSource is set and WIDs is non-empty.
                // Otherwise the stored value is read.
                if (pageParams.HasDataSource && !string.IsNullOrEmpty(pageParams.WIDs)) {
                    var data = new HashObject();
                    // "0" is the all-workshops marker, matching what SaveMRPconfig writes for
                    // "undefined".
                    if (pageParams.WIDs == "0") {
                        data.Add("wtypeall", 1);
                        data.Add("wtypeinfos", null);
                    } else {
                        data.Add("wtypeall", 0);
                        SqlDbParameters idParams = new SqlDbParameters();
                        // The IDs are passed as @id parameters from BuildInClause. Every matching
                        // workshop comes back with selected 1 or 0 so the page can tick the saved
                        // ones. This query also excludes ParID 'root'.
                        IHashObjectList btypeinfos = dbContext.Select(@"SELECT WID,UserCode,FullName,CASE WHEN WID IN (" + BuildInClause(pageParams.WIDs, idParams) + @") THEN 1 ELSE 0 END AS selected FROM dbo.Bas_WorkShop WHERE sonnum=0 AND deleted=0 AND ParID<>'root' ", idParams);
                        // No matching workshops gives a null list rather than an empty one.
                        if (btypeinfos == null || btypeinfos.Count == 0) {
                            data.Add("wtypeinfos", null);
                        } else {
                            data.Add("wtypeinfos", btypeinfos);
                        }
                    }
                    return data;
                } else{
                    SqlDbParameters paramsList = new SqlDbParameters();
                    paramsList.Add("@operator", SessionManager.EID);
                    // The returned hash is the database row itself, so the raw wid value travels
                    // to the page along with wtypeall and wtypeinfos.
                    var data = dbContext.SelectFirstRow("SELECT WID FROM Bill_MRPConfigRecord WHERE Operator=@operator", paramsList);
                    // Without a saved row the operator gets all workshops.
                    if (data == null || data.Count == 0) {
                        data = new HashObject();
                        data.Add("wtypeall", 1);
                        data.Add("wtypeinfos", null);
                    } else if (data.GetValue<string>("wid", String.Empty) == "0") {
                        data.Add("wtypeall", 1);
                        data.Add("wtypeinfos", null);
                    } else {
                        data.Add("wtypeall", 0);
                        string d = data.GetValue<string>("wid", String.Empty);
                        SqlDbParameters idParams = new SqlDbParameters();
                        // The list built from the stored value filters only on sonnum and deleted,
                        // covering every leaf, non-deleted workshop.
                        var wids = dbContext.Select(@"SELECT WID,UserCode,FullName,CASE WHEN WID IN (" + BuildInClause(d, idParams) + @") THEN 1 ELSE 0 END AS selected FROM dbo.Bas_WorkShop WHERE sonnum=0 AND deleted=0 ", idParams);

                        if (wids == null || wids.Count == 0) {
                            data.Add("wtypeinfos", null);
                        } else {
                            data.Add("wtypeinfos", wids);
                        }
                    }
                    return data;
                }
            }
        }
        /// <summary>
        /// 将逗号分隔的ID列表转换为参数化的IN列表
        /// </summary>
        private static string BuildInClause(string ids, SqlDbParameters paramsList) {
            // Each comma-separated piece becomes its own parameter, @id0, @id1 and so on, trimmed
            // of spaces and single quotes. For example, "5,9" gives "@id0,@id1". Null becomes a
            // single empty-string parameter. Numbering starts at 0 on every call, so each call
            // needs a new parameter list.
            var names = new List<string>();
            foreach (var id in (ids ?? String.Empty).Split(',')) {
                string name = "@id" + names.Count;
                paramsList.Add(name, id.Trim(' ', '\''));
                names.Add(name);
            }
            return string.Join(",", names);
        }
        /// <summary>
        /// 获取车间
        /// </summary>
        [WebMethod]
        public IHashObjectList GetWorkShop() {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create()) {
                SqlDbParameters paramsList = new SqlDbParameters();
                paramsList.Add("@operator", SessionManager.EID);
                IHashObjectList datas = dbContext.Select(@"SELECT WID,UserCode,FullName,0 AS selected FROM dbo.Bas_WorkShop WHERE sonnum=0 AND deleted=0 ", paramsList);
                // An empty workshop table returns null instead of an empty list.
                if (datas == null || datas.Count == 0) {
                    return null;
                }
                return datas;
            }
        }
        /// <summary>
        /// 保存MRP设置
        /// </summary>
        [WebMethod]
        public void SaveMRPconfig(string WID) {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create()) {
                try {
                    if (!dbContext.HasBeginTransaction()) {
                        dbContext.BeginTransaction();
                    }

                    SqlDbParameters paramsList = new SqlDbParameters();
                    paramsList.Add("@operator", SessionManager.EID);
                    // "undefined" is saved as "0", meaning all workshops.
                    if (WID == "undefined") {
                        WID = "0";
                    }
                    paramsList.Add("@WID", WID);
                    // Upsert keyed on Operator that changes only WID and LastUpdateTime, leaving
                    // the other pages' columns in the same row untouched.
                    dbContext.Execute(@" IF EXISTS(SELECT TOP 1 1 FROM dbo.Bill_MRPConfigRecord WHERE Operator=@operator)
    BEGIN
		UPDATE dbo.Bill_MRPConfigRecord
		SET LastUpdateTime=GETDATE(),
			WID=@WID			
		WHERE Operator=@operator
    END
    ELSE
    BEGIN
		INSERT INTO dbo.Bill_MRPConfigRecord
		        ( Operator ,
		          LastUpdateTime ,
		          WID 
		        )
		VALUES  ( @operator , 
		          GETDATE() , 
		          @WID  
		        )
    END", paramsList, dbContext.Transaction);
                    if (dbContext.HasBeginTransaction()) {
                        dbContext.Commit();
                    }
                } catch (Exception ex) {
                    // The error is logged and any open transaction is rolled back, then the
                    // exception is rethrown to the caller.
                    IocInstance.Log.Error("MRP保存指定车间设置异常：" + ex.Message);
                    if (dbContext.HasBeginTransaction()) {
                        dbContext.Rollback();
                    }
                    throw;
                }
            }
        }
    }

    /// <summary>
    /// 页面参数定义
    /// </summary>
    /// <remarks><![CDATA[
    /// 定义了管理页面：MRPWorkShop 的业务参数
    /// ]]></remarks>
    [Serializable]
    public class MRP_WorkShopPageParams : PageBaseParams {
        /// <summary>
        /// 是否查看状态
        /// </summary>
        public bool IsView { get; set; }
        /// <summary>
        /// 是否有数据
        /// </summary>
        public bool HasDataSource { get; set; }
        /// <summary>
        /// 车间WIDs
        /// </summary>
        public string WIDs { get; set; }
    }
}
