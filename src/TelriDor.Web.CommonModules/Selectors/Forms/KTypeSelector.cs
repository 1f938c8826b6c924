/*
 * Drives a selector page over Bas_Stock rows. Initialize builds the pager data source and client
 * settings, and when no filter was passed it first restores the parent id from the operator's last
 * pick. The web methods read grid column settings, fetch the highest user code under a parent, run
 * a permission check for adding or copying a category, and save and reload the operator's last
 * selection. GetLastSelectKtypeInfo is both a web method and the lookup Initialize calls, so the
 * lowercase "parid" key it writes is the one Initialize reads.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Linq;
using System.Web;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class KTypeSelector: ParamsPagerController<KTypeSelecotrPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Only an unfiltered open restores the last selection; a caller-supplied Filter keeps
            // whatever ParId came in the page parameters.
            if (string.IsNullOrEmpty(pageParams.Filter))
            {
                var lastSelectKtypeInfo = GetLastSelectKtypeInfo();
                // GetLastSelectKtypeInfo returns an empty hash when the operator has no saved row,
                // so the key check skips that case and ParId is left unchanged.
                if (null != lastSelectKtypeInfo && lastSelectKtypeInfo.ContainsKey("parid"))
                {
                    pageParams.ParId = lastSelectKtypeInfo.GetValue<string>("parid", "");
                }
            }
            // The provider is given pageParams after ParId may have been replaced above, so moving
            // this line earlier would page from the unrestored parent.
            Context["PagerDataSource"] = new KTypeSelectorDataProvider(pageParams);
            AddClientContext("parid", pageParams.ParId, true);
            Context["PagerNumericButtonCount"] = 5;
            Context["IsMult"] = pageParams.IsMult;
            Context["IsGrid"] = pageParams.IsGrid;
            // Float quantities are shown only in grid mode and only when the double-unit setting
            // is on; if either is false they are hidden.
            Context["IsShowFloatQty"] = pageParams.IsGrid && UserConfigSetting.DoubleUnit;
            Context["CanAddKType"] = LimitSetting.LIMIT_STOCK_BASE_ADD;
        }

        /// <summary>
        /// 读取高级查询配置的列
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string GetGridColumnConfig()
        {
            DataTable dtGridConfigColumns = new DataTable();
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var sqlParam = new SqlDbParameters() {
                    { "@OperatorID",SessionManager.EID},
                    { "@IsReport",0},
                    {"@BaseInfoType",5 }
                };
                // Runs Web_SearchSelectorConfig for the current operator with IsReport 0 and
                // BaseInfoType 5. Json.NET writes the DataTable as an array of objects, one per
                // row, keyed by column name.
                dtGridConfigColumns = context.QueryDataTable("Web_SearchSelectorConfig", sqlParam, commandType: CommandType.StoredProcedure);
            }
            return JsonConvert.SerializeObject(dtGridConfigColumns);
        }

        /// <summary>
        /// 获取当前编码
        /// </summary>
        /// <param name="partypeId"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetMaxUsercode(string partypeId)
        {
            // Takes the first UserCode of the parent's children sorted descending, so the result
            // is the largest code by the column's own ordering, not a count.
            var strSql = "select top 1 UserCode from Bas_Stock where ParId=@partypeId order by UserCode desc";
            var sqlParameters = new SqlDbParameters() {
                { "@partypeId",partypeId}
            };
            string currentCode = "";
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                currentCode = context.ExecuteScalar<string>(strSql, sqlParameters);
            }
            // ExecuteScalar yields null when the parent has no children; that becomes an empty
            // string, so the client always receives a string.
            return currentCode == null ? "" : currentCode;
        }

        /// <summary>
        /// 检查新增/复制类别的权限
        /// </summary>
        /// <param name="parid"></param>
        /// <param name="typeName"></param>
        /// <param name="type"></param>
        [WebMethod]
        public void CheckLimitAddCopyCategory(string parid,string typeName,int type)
        {
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var sqlParam = new SqlDbParameters() {
                    { "@parid" ,parid},
                    { "@baseType", typeName},
                    { "@Type",type},
                    { "@OperatorID",SessionManager.EID },
                };
                // Passes the parent id, base type name, operation type and operator to the
                // procedure. The method returns nothing, so the client can learn of a refusal only
                // through an exception coming out of this call.
                context.ExecuteNonQueryProcedure("Web_CheckLimitAddCopyCategory", sqlParam);
            }
        }


        /// <summary>
        /// 保存最后一次选择的仓库
        /// </summary>
        /// <param name="ktypeInfo"></param>
        /// <param name="selectedIndex"></param>
        [WebMethod]
        [NeedSyncProxy]
        public void SaveLastSelectPtypeinfo(IHashObject ktypeInfo,int selectedIndex)
        {
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The saved index comes from the hash's "rown_no" entry, not from the
                // selectedIndex argument. The other values come from the lowercase keys kid,
                // parid, usercode and fullname.
                var sqlParam = new SqlDbParameters() {
                    { "@KID" , ktypeInfo.GetValue<string>("kid") },
                    { "@parid", ktypeInfo.GetValue<string>("parid") },
                    { "@usercode", ktypeInfo.GetValue<string>("usercode") },
                    { "@fullname" ,ktypeInfo.GetValue<string>("fullname")},
                    { "@operatorid", SessionManager.EID},
                    {"@SelectedIndex",ktypeInfo.GetValue<int>("rown_no") }
                };
                context.ExecuteNonQueryProcedure("GP_SaveLastSelectKtype", sqlParam);
            }
        }


        /// <summary>
        /// 读取最后一次选择的仓库信息
        /// </summary>
        [WebMethod]
        [NeedSyncProxy]
        public IHashObject GetLastSelectKtypeInfo()
        {
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                IHashObject ktypeHash = new HashObject();
                var sqlParam = new SqlDbParameters() {
                    { "@operatorid", SessionManager.EID}
                };
                // First reads the operator's MangerKTypeID from Sys_Loginuser. Its value decides
                // whether the query below is narrowed by F_GetManDetailAllKType.
                var limitTopType = "SELECT MangerKTypeID FROM dbo.Sys_Loginuser WHERE EID = @operatorid";
                var lastSelectKtype = context.ExecuteFirstRowSQL(limitTopType, sqlParam);
                sqlParam.Add("@operatorid", SessionManager.EID);
                // Inner-joins the saved selection to Bas_Stock, so a saved KID whose row is
                // missing or marked deleted yields no row and an empty hash.
                var strSql = @"SELECT TOP 1
                                            RK.KID ,
                                            K.ParId ,
                                            K.UserCode ,
                                            K.FullName ,
                                            RK.OperatorId ,
                                            RK.SelectedIndex
                                    FROM     dbo.Sys_RecordLastSelectKType RK
                                            INNER JOIN dbo.Bas_Stock K ON RK.KID = K.KID";
                // Any value other than "00000" adds the join, which limits the result to stock
                // rows whose TypeId F_GetManDetailAllKType returns for this operator.
                if (lastSelectKtype["mangerktypeid"].ToString() != "00000")
                {
                    strSql += @"   INNER JOIN dbo.F_GetManDetailAllKType(@operatorid) FK ON FK.TypeId = k.typeId ";
                }
                strSql += " WHERE RK.OperatorId = @operatorid AND K.deleted = 0; ";
                DataRow dr = context.ExecuteFirstRowSQL(strSql, sqlParam);

                if (dr != null)
                {
                    // Keys are written in lowercase, and Initialize reads "parid" by this exact
                    // name.
                    ktypeHash["kid"] = dr["kid"];
                    ktypeHash["parid"] = dr["parid"];
                    ktypeHash["usercode"] = dr["usercode"];
                    ktypeHash["fullname"] = dr["fullname"];
                    ktypeHash["operatorid"] = dr["operatorid"];
                    ktypeHash["selectedindex"] = dr["selectedindex"];
                }

                // When a parent id was found, this checks whether any Bas_Stock row still uses it
                // as its parent. If none does, parid is reset to the literal "00000".
                if (ktypeHash.ContainsKey("parid") && !string.IsNullOrEmpty(ktypeHash.GetValue<string>("parid", "")))
                {
                    strSql = "SELECT TOP 1 1 FROM Bas_Stock WHERE parid=@parid";
                    var parIdParam = new SqlDbParameters() {
                        { "@parid", ktypeHash.GetValue<string>("parid", "") }
                    };
                    object tmpObj = context.ExecuteFirstRowSQL(strSql, parIdParam);
                    // A null result means no row matched; the DBNull and empty-text checks send
                    // those results down the same reset path.
                    if (null == tmpObj || tmpObj == DBNull.Value || string.IsNullOrEmpty(tmpObj.ToString()))
                    {
                        ktypeHash["parid"] = "00000";
                    }
                }
                return ktypeHash;
            }
        }
    }
}
