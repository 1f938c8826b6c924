/*
 * Serves a paged picker over Bas_BType rows. Initialize fills the page parameters and client
 * context, and the web methods answer the client's follow-up calls: column configuration, child
 * rows under a parent, the highest user code under a parent, an add-limit check, and saving or
 * reading the operator's last pick. For single-select pages with no filter, Initialize reads the
 * last pick through GetLastSelectBtypeInfo and copies its parent id and row index into pageParams
 * before the data provider is built from them, so that read must stay ahead of the provider's
 * creation. Each web method resolves the context factory and opens and disposes its own context.
 */
using System.Data;
using DbType = System.Data.DbType;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using Newtonsoft.Json;
using Galbenia.Web.Script.UI;
using System;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class BTypeSelector : ParamsPagerController<BTypeSelectorPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The last pick is restored only for single-select pages with no filter text;
            // multi-select or a typed filter keeps the incoming ParId and SelectedIndex.
            if (!pageParams.IfMult && string.IsNullOrEmpty(pageParams.Filter))
            {
                // GetLastSelectBtypeInfo returns an empty hash rather than null when no row
                // matches, so this branch still runs and the GetValue defaults reset ParId to ""
                // and SelectedIndex to -1.
                IHashObject btypeInfo = GetLastSelectBtypeInfo((int)pageParams.BillType);
                if (btypeInfo != null)
                {
                    pageParams.ParId = btypeInfo.GetValue("parid", "");
                    pageParams.SelectedIndex = btypeInfo.GetValue("selectedindex", -1);
                }
            }

            // ParId is sent after the possible restore, so the client gets the same parent the
            // data provider below is built with.
            AddClientContext("parid", pageParams.ParId);
            Context["PagerNumericButtonCount"] = 5;
            Context["PagerDataSource"] = new BTypeSelectorDataProvider(pageParams);
            // By default adding is allowed if either flag is set. ChrBTypeLx "1" uses only the
            // client flag and "2" only the supply flag; any other value keeps the combined result.
            // Example: client false, supply true and ChrBTypeLx "1" give false.
            bool limit = LimitSetting.LIMIT_SUPPLY_BASE_ADD || LimitSetting.LIMIT_CLIENT_BASE_ADD;
            if (pageParams.ChrBTypeLx == "1")
            {
                limit = LimitSetting.LIMIT_CLIENT_BASE_ADD;
            }
            else if (pageParams.ChrBTypeLx == "2")
            {
                limit = LimitSetting.LIMIT_SUPPLY_BASE_ADD;
            }

            Context["AddAvailable"] = limit; //运营数据是否可以添加
            Context["IsGridColumn"] = pageParams.IsGridColumn; //是否是表列
            Context["IsShowCol"] = false;
            // The select-all box needs both multi-select and grid-column mode; either alone hides
            // it.
            Context["ShowHeaderCheckBox"] = pageParams.IfMult && pageParams.IsGridColumn; //是否显示全选框
            Context["IsOutsourcing"] = pageParams.IsOutsourcing; //外部协作单位
        }

        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            // The entity is ignored, so every caller gets the same id,
            // "LIMIT_BTYPE_COLUMN_SELECTOR_0".
            var idTemp = "LIMIT_BTYPE_COLUMN_SELECTOR";
            return string.Format("{0}_{1}", idTemp, 0);
        }

        /// <summary>
        /// 获取弹出列表列配置信息
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string GetGridColumnConfig()
        {
            DataTable dt = new DataTable();

            var dbContextFactory = IocInstance.Resolve<IDbContextFactory>("");
            using (var dbContext = dbContextFactory.Create())
            {
                // Only the operator varies between calls; IsReport 0 and BaseInfoType 2 are fixed.
                // The result table is serialized by Json.NET as an array of row objects.
                SqlDbParameters Parameters = new SqlDbParameters();
                Parameters.Add("@OperatorID", SessionManager.EID);
                Parameters.Add("@IsReport", 0);
                Parameters.Add("@BaseInfoType", 2);
                dt = dbContext.QueryDataTable("Web_SearchSelectorConfig", Parameters, commandType: CommandType.StoredProcedure);
            }

            //取出数据转成Json
            return JsonConvert.SerializeObject(dt);
        }

        /// <summary>
        /// 联系人类别查询子级类别
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetChildBtype(int billtype, string typeid, string IsOutsourcing)
        {
            string json = string.Empty;
            var dbContextFactory = IocInstance.Resolve<IDbContextFactory>("");
            using (var dbContext = dbContextFactory.Create())
            {
                SqlDbParameters Parameters = new SqlDbParameters();
                // Page 1 with a size of 99999 fetches all children in one page; the output row
                // count is never read back.
                Parameters.Add("@intPageNo", 1);
                Parameters.Add("@intPageSize", 99999);
                Parameters.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);
                Parameters.Add("@Filter", "");
                // A null or empty typeid falls back to "00000". ChrBTypeLx is always 3 here,
                // whatever the page parameters hold.
                Parameters.Add("@ParID", typeid.IsNullOrEmpty() ? "00000" : typeid);
                Parameters.Add("@ChrBTypeLx", 3);
                Parameters.Add("@OperatorID", SessionManager.EID);
                Parameters.Add("@SID", 2); //查询类别下级传2
                Parameters.Add("@Cid", "");
                Parameters.Add("@ShowAllChild", 1);
                Parameters.Add("@BillType", billtype);
                Parameters.Add("@IsOutsourcing", IsOutsourcing);


                DataTable dt = dbContext.QueryDataTable("Web_SearchOneB_T", Parameters, commandType: CommandType.StoredProcedure);
                json = JsonConvert.SerializeObject(dt);
            }

            return json;
        }

        [WebMethod]
        public string GetMaxUsercode(string partypeId)
        {
            // Picks the greatest UserCode among rows whose ParId equals partypeId.
            var sql = @"select top 1 UserCode from Bas_BType where ParId=@partypeId order by UserCode desc";
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@partypeId", partypeId);

            string resultNum = "";
            var dbContextFactory = IocInstance.Resolve<IDbContextFactory>("");
            using (var dbContext = dbContextFactory.Create())
            {
                resultNum = dbContext.ExecuteScalar<string>(sql, parameters);
            }

            // A null scalar, meaning no child rows, becomes "".
            if (resultNum != null)
            {
                return resultNum;
            }

            return "";
        }

        /// <summary>
        /// 校验复制新建行业分类选项是否超出限制
        /// </summary>
        /// <param name="typeName"></param>
        /// <param name="type">1 表示为客户端  2表示供应商端</param>
        [WebMethod]
        public void CheckLimitAddCopyCategory(string parid, string typeName, int type)
        {
            var dbContextFactory = IocInstance.Resolve<IDbContextFactory>("");
            using (var dbContext = dbContextFactory.Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@parid", parid);
                parameters.Add("@baseType", typeName);
                parameters.Add("@Type", type);
                parameters.Add("@OperatorID", SessionManager.EID);
                // The method returns nothing and reads nothing back, so the caller learns the
                // outcome only if executing the procedure throws.
                dbContext.ExecuteNonQueryProcedure("Web_CheckLimitAddCopyCategory", parameters);
            }
        }


        /// <summary>
        /// 保存最后选择
        /// </summary>
        /// <param name="btypeInfo"></param>
        /// <remarks>
        ///     1：客户端
        ///     2：供应商端
        ///     3：员工
        ///     4：仓库
        /// </remarks>
        [WebMethod, NeedSyncProxy]
        public void SaveLastSelectBtypeinfo(IHashObject btypeInfo, int selectedIndex)
        {
            var dbContextFactory = IocInstance.Resolve<IDbContextFactory>("");
            using (var dbContext = dbContextFactory.Create())
            {
                SqlDbParameters parameter = new SqlDbParameters();
                // Each typed string value is read from the client's hash. billtype and id are
                // passed as they come, and the SelectedIndex column is filled from "id", which
                // GetLastSelectBtypeInfo later returns as "selectedindex".
                parameter.Add("@BID", btypeInfo.GetValue<string>("bid"));
                parameter.Add("@parid", btypeInfo.GetValue<string>("parid"));
                parameter.Add("@usercode", btypeInfo.GetValue<string>("usercode"));
                parameter.Add("@fullname", btypeInfo.GetValue<string>("fullname"));
                parameter.Add("@operatorid", SessionManager.EID);
                parameter.Add("@intBillType", btypeInfo["billtype"]);
                parameter.Add("@SelectedIndex", btypeInfo["id"]);

                dbContext.ExecuteNonQueryProcedure("GP_SaveLastSelectBtype", parameter);
            }
        }

        /// <summary>
        /// 得到最后选择信息。
        /// </summary>
        /// <remarks>
        ///     1：客户端
        ///     2：供应商端
        ///     3：员工
        ///     4：仓库--目前不能获取到仓库类别的默认值
        /// </remarks>
        [WebMethod, NeedSyncProxy]
        public IHashObject GetLastSelectBtypeInfo(int billtype)
        {
            var dbContextFactory = IocInstance.Resolve<IDbContextFactory>("");
            using (var dbContext = dbContextFactory.Create())
            {
                IHashObject result = new HashObject();
                SqlDbParameters parameter = new SqlDbParameters();
                parameter.Add("@operatorid", SessionManager.EID);
                // ChrBTypeLx "2" reads the mangerproviderbid column and any other value reads
                // mangerclientbid. Only these two literals are concatenated into the query.
                string mangerTypeID = "mangerclientbid";
                if (pageParams.ChrBTypeLx == "2")
                {
                    mangerTypeID = "mangerproviderbid";
                }

                var manageSql = "SELECT " + mangerTypeID + " FROM dbo.Sys_Loginuser WHERE EID = @operatorid";
                var manageRow = dbContext.ExecuteFirstRowSQL(manageSql, parameter);

                parameter.Add("@operatorid", SessionManager.EID);
                parameter.Add("@BillType", billtype);

                var sql = @"SELECT TOP 1
                                            rb.BID ,
                                            b.ParId ,
                                            b.UserCode ,
                                            b.FullName ,
                                            rb.OperatorId ,
                                            rb.SelectedIndex
                                    FROM    Sys_RecordLastSelectBType rb
                                            INNER JOIN dbo.Bas_BType b ON b.BID = rb.BID";

                // When the operator's value is neither "00001" nor "00002", the join limits the
                // result to rows that F_BaseGetManDetailBType returns for that operator.
                if (manageRow[mangerTypeID].ToString() != "00001" && manageRow[mangerTypeID].ToString() != "00002")
                {
                    sql += "   INNER JOIN dbo.F_BaseGetManDetailBType(@operatorid) fb ON fb.BID = rb.BID ";
                }

                // The module comes from F_GetBtypeModuleId(@BillType), and deleted rows are
                // excluded.
                sql += " WHERE rb.OperatorId = @operatorid AND ModuleId = (SELECT  dbo.F_GetBtypeModuleId(@BillType)) AND b.deleted = 0  ";
                // The IsClient filter is added only for "1" or "2", and that value is appended
                // directly.
                if (pageParams.ChrBTypeLx == "1" || pageParams.ChrBTypeLx == "2")
                {
                    sql = sql + " and b.IsClient= " + pageParams.ChrBTypeLx;
                }

                DataRow dr = dbContext.ExecuteFirstRowSQL(sql, parameter);
                if (dr != null)
                {
                    result["bid"] = dr["bid"];
                    result["parid"] = dr["parid"];
                    result["usercode"] = dr["usercode"];
                    result["fullname"] = dr["fullname"];
                    result["operatorid"] = dr["operatorid"];
                    result["selectedindex"] = dr["selectedindex"];
                }

                // A remembered parent is kept only if at least one Bas_BType row still has it as
                // ParId. For example, if the stored parid has no children, it becomes "" and
                // Initialize gets an empty ParId.
                if (result.ContainsKey("parid") && !string.IsNullOrEmpty(result.GetValue("parid", "")))
                {
                    sql = "SELECT TOP 1 1 FROM bas_btype WHERE parid=@parid";
                    SqlDbParameters parIdParameter = new SqlDbParameters();
                    parIdParameter.Add("@parid", result.GetValue("parid", ""));
                    object value = dbContext.ExecuteFirstRowSQL(sql, parIdParameter);
                    if (value == null || value == DBNull.Value || string.IsNullOrEmpty(value.ToString()))
                    {
                        result["parid"] = "";
                    }
                }

                return result;
            }
        }
    }
}
