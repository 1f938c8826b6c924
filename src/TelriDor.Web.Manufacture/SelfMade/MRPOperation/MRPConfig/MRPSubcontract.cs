/*
 * Loads and saves which outsourcing suppliers (Bas_BType rows with IsOutsourcing=1) an operator
 * limits MRP to, kept as a comma-separated ID string in the SubcontractBID column of that
 * operator's Bill_MRPConfigRecord row. Initialize builds a hash from either the page parameters or
 * the stored value. A value of "0" means all suppliers (btypeall = 1, no list). Any other value
 * returns every leaf, non-deleted outsourcing supplier, each marked selected when its BID is in
 * the list. GetSubcontract returns the same suppliers with none selected, and SaveMRPconfig
 * upserts the ID string.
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
    /// MRP委外设置
    /// </summary>
    /// <remarks><![CDATA[
    /// PageController，管理控制MRP委外设置
    /// ]]></remarks>
    public class MRPSubcontract : ReportBaseController<MRP_SubcontractPageParams> {
        /// <summary>
        /// 页面初始化
        /// </summary>
        public override void Initialize() {
            base.Initialize();

            Context["MRPSubcontract"] = GetMRPSubcontract(pageParams);
        }

        public override ReportPageInfo GetPageInfo() {
            return new ReportPageInfo();
        }
        /// <summary>
        /// 获取委外供应商设置
        /// </summary>
        private IHashObject GetMRPSubcontract(MRP_SubcontractPageParams pageParams) {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create()) {
                // Page parameters are used only when they claim data and actually hold an ID
                // string. An empty string falls through to the stored row.
                if (pageParams.HasDataSource && !string.IsNullOrEmpty(pageParams.SubcontractBIDs)) {
                    var data = new HashObject();
                    // "0" is the marker for all suppliers, and is also what SaveMRPconfig stores
                    // for "undefined".
                    if (pageParams.SubcontractBIDs == "0") {
                        data.Add("btypeall", 1);
                        data.Add("btypeinfos", null);
                    } else {
                        data.Add("btypeall", 0);
                        SqlDbParameters idParams = new SqlDbParameters();
                        // The query returns every candidate supplier, not just the chosen ones,
                        // with selected = 1 or 0, so the page can show the full list with the
                        // saved choices ticked. The IDs reach the SQL only as @id parameters built
                        // by BuildInClause.
                        IHashObjectList btypeinfos = dbContext.Select(@"SELECT BID SubcontractBID,UserCode,FullName,CASE WHEN BID IN (" + BuildInClause(pageParams.SubcontractBIDs, idParams) + @") THEN 1 ELSE 0 END AS selected FROM dbo.Bas_Btype WHERE sonnum=0 AND deleted=0 AND IsOutsourcing=1   AND ParID<>'root' ", idParams);
                        // An empty result is stored as null rather than as an empty list, the same
                        // shape as the all-suppliers case.
                        if (btypeinfos == null || btypeinfos.Count == 0) {
                            data.Add("btypeinfos", null);
                        } else {
                            data.Add("btypeinfos", btypeinfos);
                        }
                    }
                    return data;
                } else{
                    SqlDbParameters paramsList = new SqlDbParameters();
                    paramsList.Add("@operator", SessionManager.EID);
                    // The database row itself is returned, so besides btypeall and btypeinfos the
                    // page also receives the raw subcontractbid value.
                    var data = dbContext.SelectFirstRow("SELECT SubcontractBID FROM Bill_MRPConfigRecord WHERE Operator=@operator", paramsList);
                    // With no saved row, the operator is treated as having chosen all suppliers.
                    if (data == null || data.Count == 0) {
                        data = new HashObject();
                        data.Add("btypeall", 1);
                        data.Add("btypeinfos", null);
                    } else if (data.GetValue<string>("subcontractbid", String.Empty) == "0") {
                        data.Add("btypeall", 1);
                        data.Add("btypeinfos", null);
                    } else {
                        data.Add("btypeall", 0);
                        string d = data.GetValue<string>("subcontractbid", String.Empty);
                        SqlDbParameters idParams = new SqlDbParameters();
                        // The stored string goes through the same BuildInClause expansion, so a
                        // saved value like "12,15" marks those two BIDs as selected.
                        var subcontractbids = dbContext.Select(@"SELECT BID SubcontractBID,UserCode,FullName,CASE WHEN BID IN (" + BuildInClause(d, idParams) + @") THEN 1 ELSE 0 END AS selected FROM dbo.Bas_BType WHERE sonnum=0 AND deleted=0 AND IsOutsourcing=1  AND ParID<>'root' ", idParams);

                        if (subcontractbids == null || subcontractbids.Count == 0) {
                            data.Add("btypeinfos", null);
                        } else {
                            data.Add("btypeinfos", subcontractbids);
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
            // Splits the string on commas and adds one parameter per piece, named @id0, @id1 and
            // so on, with surrounding spaces and single quotes trimmed. It returns the names
            // joined by commas. For example, "'3', 7" gives "@id0,@id1" with values "3" and "7". A
            // null or empty string still yields one parameter holding "". Names restart at @id0 on
            // each call, so each caller passes a new parameter list.
            var names = new List<string>();
            foreach (var id in (ids ?? String.Empty).Split(',')) {
                string name = "@id" + names.Count;
                paramsList.Add(name, id.Trim(' ', '\''));
                names.Add(name);
            }
            return string.Join(",", names);
        }
        /// <summary>
        /// 获取委外供应商
        /// </summary>
        [WebMethod]
        public IHashObjectList GetSubcontract() {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create()) {
                SqlDbParameters paramsList = new SqlDbParameters();
                paramsList.Add("@operator", SessionManager.EID);
                IHashObjectList datas = dbContext.Select(@"SELECT BID SubcontractBID,UserCode,FullName,0 AS selected FROM dbo.Bas_BType WHERE sonnum=0 AND deleted=0 AND IsOutsourcing=1 AND ParID<>'root'", paramsList);
                // When no outsourcing supplier exists, null is returned rather than an empty list.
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
        public void SaveMRPconfig(string SubcontractBID) {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create()) {
                try {
                    if (!dbContext.HasBeginTransaction()) {
                        dbContext.BeginTransaction();
                    }

                    SqlDbParameters paramsList = new SqlDbParameters();
                    paramsList.Add("@operator", SessionManager.EID);
                    // The literal string "undefined" is saved as "0", which the readers above
                    // treat as all suppliers.
                    if (SubcontractBID == "undefined") {
                        SubcontractBID = "0";
                    }
                    paramsList.Add("@SubcontractBID", SubcontractBID);
                    // Upsert keyed on Operator that touches only SubcontractBID and
                    // LastUpdateTime. The flags saved by the available-stock page and the WID
                    // saved by the workshop page stay as they are.
                    dbContext.Execute(@" IF EXISTS(SELECT TOP 1 1 FROM dbo.Bill_MRPConfigRecord WHERE Operator=@operator)
    BEGIN
		UPDATE dbo.Bill_MRPConfigRecord
		SET LastUpdateTime=GETDATE(),
			SubcontractBID=@SubcontractBID			
		WHERE Operator=@operator
    END
    ELSE
    BEGIN
		INSERT INTO dbo.Bill_MRPConfigRecord
		        ( Operator ,
		          LastUpdateTime ,
		          SubcontractBID 
		        )
		VALUES  ( @operator , 
		          GETDATE() , 
		          @SubcontractBID  
		        )
    END", paramsList, dbContext.Transaction);
                    if (dbContext.HasBeginTransaction()) {
                        dbContext.Commit();
                    }
                } catch (Exception ex) {
                    // The error is logged and any open transaction is rolled back before
                    // rethrowing to the caller.
                    IocInstance.Log.Error("MRP保存指定委外设置异常：" + ex.Message);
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
    /// 定义了管理页面：MRPSubcontract 的业务参数
    /// ]]></remarks>
    [Serializable]
    public class MRP_SubcontractPageParams : PageBaseParams {
        /// <summary>
        /// 是否查看状态
        /// </summary>
        public bool IsView { get; set; }
        /// <summary>
        /// 是否有数据
        /// </summary>
        public bool HasDataSource { get; set; }
        /// <summary>
        /// 委外供应商BIDs
        /// </summary>
        public string SubcontractBIDs { get; set; }
    }
}
