/*
 * Builds the data for a screen that edits function permissions, either for a user group or for one
 * or several operators. Initialize puts titles, the permission functions, the operation types of
 * function 1 and a first grid of limits into Context, and the [WebMethod] members return the same
 * kinds of data on later calls. Global configuration flags from UserConfigSetting, SysDataSetting
 * and CompanyConfigSettings decide which functions and operation types are offered. Reads use SQL
 * text or the procedures Web_GetLimitMenuList and Web_GetLimitMenuListAll. Writes run
 * GP_SaveLimitFunction or GP_SaveLimitFunctionAll in a transaction and then clear LimitSetting
 * caches, and every method opens and disposes its own database context.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.DataValidate;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.BillPublicService.UIServices;
using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.Logger;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations
{
    /// <summary>
    /// 功能权限设置
    /// </summary>
    public partial class LimitFunctionConfig : ParamsPagerController<LimitFunctionConfigPageParam>
    {
        public override void Initialize()
        {
            // The base call runs first; everything after it reads pageParams to choose the texts
            // and which limit grid to load.
            base.Initialize();
            // Flag -2 selects the user-group texts; every other value is handled as operator
            // editing.
            if (this.pageParams.Flag == -2)
            {//设置用户组
                this.Context["title"] = "设置用户组功能权限";
                this.Context["text"] = string.Format("设置用户组【{0}】的功能权限", this.pageParams.LimitGroupName);
            }
            else
            {
                this.Context["title"] = "设置操作员功能权限";
                // IsAll == 1 means the change covers every filtered operator, so no single
                // FullName is shown; otherwise the operator's name goes into the text.
                this.Context["text"] = this.pageParams.IsAll == 1 ? "设置所筛选操作员的权限" : string.Format("设置操作员【{0}】的功能权限", pageParams.FullName);
            }
            //参数
            this.Context["LimitGroupID"] = this.pageParams.LimitGroupID;
            this.Context["EID"] = this.pageParams.EID;
            // Functions hidden by configuration are already removed inside GetFunctionList, so
            // Context only ever holds the allowed ones.
            this.Context["FunctionList"] = GetFunctionList();
            // Operation types are loaded for function 1 only; types of other functions are
            // available through the GetFunctionTypeList web method.
            this.Context["FunctionTypeList"] = GetFunctionTypeList(1);
            //启用用户组时，操作员按用户组权限处理
            if (IsUserGroup() && pageParams.Flag != -2)
            {
                this.Context["getTagIsDisable"] = 1; //操作员的功能权限是否能编辑
                this.Context["Flag"] = -4;
                // When the IfUseUserGroup switch is on and an operator is being edited, the grid
                // is loaded with flag -4 instead of pageParams.Flag. Context also stores -4 as
                // Flag and 1 as getTagIsDisable, so anything reading these keys sees -4 rather
                // than the requested flag.
                this.Context["LimitList"] = GetLimitList(-4, this.pageParams.LimitGroupID, this.pageParams.EID, 1, 1);
            }
            else
            {
                this.Context["getTagIsDisable"] = 0;
                this.Context["Flag"] = this.pageParams.Flag;
                // Here the requested flag is passed through unchanged; both branches load function
                // 1 and type 1, matching the operation-type list set above.
                this.Context["LimitList"] = GetLimitList(this.pageParams.Flag, this.pageParams.LimitGroupID, this.pageParams.EID, 1, 1);
            }
            // EIDN and IsAll are copied as they are; they match the eidN and isall parameters that
            // Save and grantAll accept.
            this.Context["EIDN"] = this.pageParams.EIDN;
            this.Context["isall"] = this.pageParams.IsAll;
        }

        /// <summary>
        /// 是否设置用户组权限
        /// </summary>
        /// <returns></returns>
        private bool IsUserGroup()
        {
            // Reads the IfUseUserGroup row of Sys_Userconfig as an int.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var sql = "select s.Value from Sys_Userconfig s where s.ConfigName = 'IfUseUserGroup'";
                var val = db.ExecuteScalar<int>(sql);
                // Only a value above zero counts as enabled; zero or a negative value means
                // disabled.
                return val > 0;
            }
        }

        #region 菜单权限

        /// <summary>
        /// 功能权限
        /// </summary>
        /// <returns></returns>
        private DataTable GetFunctionList()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dt = new DataTable();
                // WHERE 1 = 1 lets every following condition be appended the same way as " AND
                // ...", whichever ones apply.
                string sql = "SELECT _ID AS LimitFunctionID,LimitFunctionName FROM Sys_LimitFunction WHERE 1 = 1";
                //是否启用记账系统权限
                if (!TelriDor.Web.Config.UserConfigSetting.isuseacsystem)
                {
                    // The exclusions add up: each disabled feature appends its own NOT IN clause,
                    // so with two features off the query carries both clauses.
                    sql = sql + " AND _ID NOT IN (6,7)";
                }
                //是否启用固定资产
                if (TelriDor.Web.Config.UserConfigSetting.Assets == 0)
                {
                    sql = sql + " AND _ID NOT IN (8)";
                }
                //是否启用零售系统
                if (TelriDor.Web.Config.SysDataSetting.ProdcutClassify != "1" && TelriDor.Web.Config.SysDataSetting.ProdcutClassify != "999")
                {
                    // ID 21 is kept only when ProdcutClassify is exactly "1" or "999"; any other
                    // value, including null, removes it.
                    sql = sql + " AND _ID NOT IN (21)";
                }
                // IDs 10 and 15 are always excluded, whatever the configuration.
                sql += " AND _ID NOT IN (10)";//统计
                sql += " AND _ID NOT IN (15)";//运输管理
                if (!UserConfigSetting.IsPosStart)
                {
                    sql += " AND _ID NOT IN (17)";//消费管理
                }
                // UseWLT is the same company switch that GetLimitListAll passes to its procedure.
                if (!CompanyConfigSettings.UseWLT)
                {
                    sql += " AND _ID NOT IN (19,20)";
                }
                if (!TelriDor.Web.Config.UserConfigSetting.IsUseApp)
                {
                    sql += " AND _ID NOT IN (24,25)";//App菜单
                }
                if (!TelriDor.Web.Config.UserConfigSetting.UseVipManage)
                {
                    sql += " AND _ID NOT IN (9)";//会员管理
                }
                // ORDER BY must stay after every appended AND clause, or later conditions would
                // follow it and break the statement.
                sql += " ORDER BY ShowOrder";
                // The empty DataTable created above is replaced by the query result.
                dt = db.QueryDataTable(sql);
                return dt;
            }
        }

        /// <summary>
        /// 操作类型
        /// </summary>
        /// <param name="limitfunctionid"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetFunctionTypeList(int limitfunctionid)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dt = new DataTable();
                // Only operation types that belong to the given function are returned.
                string sql = string.Format("SELECT _ID AS LimitFunctionTypeID,LimitFunctionTypeName FROM Sys_LimitFunctionType WHERE LimitFunctionID={0}", limitfunctionid);
                if (!UserConfigSetting.IsPosStart)
                {
                    sql += " AND _ID NOT IN (60)";//消费管理
                }
                // Types 18 and 44 are always removed, and type 60 only when IsPosStart is off.
                sql += " AND _ID NOT IN (18)";//积分换购
                sql += " AND _ID NOT IN (44)";//薪资单
                // As in GetFunctionList, the ordering clause comes after all filters.
                sql += " ORDER BY ShowOrder";
                dt = db.QueryDataTable(sql);
                return dt;
            }
        }

        /// <summary>
        /// 取消授权
        /// </summary>
        /// <param name="eid"></param>
        [WebMethod]
        public void doCancelGrantAll(int eid, int limitid)
        {
            // Sets HasAllRights to 0 on every Sys_Loginuser row with this EID; nothing else
            // changes and nothing is returned.
            var sql = string.Format("UPDATE dbo.Sys_Loginuser SET HasAllRights = 0 WHERE EID = {0}", eid);
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                db.Execute(sql);
            }
        }

        /// <summary>
        /// Reports whether a Sys_LoginUserLimit row exists for this operator and limit ID.
        /// </summary>
        [WebMethod]
        public bool getAllowedPosting(int eid, int limitid)
        {
            var param = HttpContext.Request["pageParams"];
            string sql = string.Format("select s._ID from Sys_LoginUserLimit s where s.EID={0} and LimitID={1}", eid, limitid);

            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var value = db.ExecuteScalar<int>(sql, commandType: CommandType.Text);
                // The scalar is the matching row's _ID, so only a positive ID gives true.
                return value > 0;
            }
        }

        /// <summary>
        /// 获得菜单权限列表
        /// </summary>
        /// <param name="flag"></param>
        /// <param name="limitgroupid"></param>
        /// <param name="eid"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetLimitListAll(int flag, int limitgroupid, int eid, string limitStr)
        {
            // Returns the procedure's table unchanged, unlike GetLimitList, which pivots its
            // result.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The parameter names must match those the stored procedure declares.
                var parameters = new SqlDbParameters();
                var dt = new DataTable();
                parameters.Add("@flag", flag);
                parameters.Add("@limitgroupid", limitgroupid);
                parameters.Add("@eid", eid);
                parameters.Add("@LimitStr", limitStr);
                // UseWLT is sent along so the procedure sees the same company switch that hides
                // functions 19 and 20 in GetFunctionList.
                parameters.Add("@UseWLT", CompanyConfigSettings.UseWLT);
                dt = db.QueryDataTable("Web_GetLimitMenuListAll", parameters, commandType: CommandType.StoredProcedure);
                return dt;
            }
        }

        /// <summary>
        /// 获得菜单权限列表
        /// </summary>
        /// <param name="flag"></param>
        /// <param name="limitgroupid"></param>
        /// <param name="eid"></param>
        /// <returns></returns>
        [WebMethod]
        public List<LimitDetail> GetLimitList(int flag, int limitgroupid, int eid, int limitfunctionid, int limitfunctiontypeid)
        {
            // Pivots the long result of Web_GetLimitMenuList, one row per module and limit type,
            // into one LimitDetail per limitmoduleid with up to twelve slots of limit ID, value
            // and type name.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                var dt = new DataTable();
                parameters.Add("@flag", flag);
                parameters.Add("@limitgroupid", limitgroupid);
                parameters.Add("@eid", eid);
                parameters.Add("@limitfunctionid", limitfunctionid);
                parameters.Add("@limitfunctiontypeid", limitfunctiontypeid);
                // The loops below read the columns limitmoduleid, limittypeid, limitid, limitvalue
                // and baslimittypename by name.
                dt = db.QueryDataTable("Web_GetLimitMenuList", parameters, commandType: CommandType.StoredProcedure);
                // LimitEntity only holds the LimitDetail list that is finally returned.
                LimitEntity result = new LimitEntity();
                LimitDetail limitDetail = new LimitDetail();
                // This first entry has all 36 fields explicitly null and is always added, so the
                // returned list is one element longer than the number of module groups, and index
                // 0 carries no data.
                limitDetail.LimitId1 = null; limitDetail.LimitId2 = null;
                limitDetail.LimitId3 = null; limitDetail.LimitId4 = null;
                limitDetail.LimitId5 = null; limitDetail.LimitId6 = null;
                limitDetail.LimitId7 = null; limitDetail.LimitId8 = null;
                limitDetail.LimitId9 = null; limitDetail.LimitId10 = null;
                limitDetail.LimitId11 = null; limitDetail.LimitId12 = null;
                limitDetail.LimitValue1 = null; limitDetail.LimitValue2 = null;
                limitDetail.LimitValue3 = null; limitDetail.LimitValue4 = null;
                limitDetail.LimitValue5 = null; limitDetail.LimitValue6 = null;
                limitDetail.LimitValue7 = null; limitDetail.LimitValue8 = null;
                limitDetail.LimitValue9 = null; limitDetail.LimitValue10 = null;
                limitDetail.LimitValue11 = null; limitDetail.LimitValue12 = null;
                limitDetail.BasLimitTypeName1 = null; limitDetail.BasLimitTypeName2 = null;
                limitDetail.BasLimitTypeName3 = null; limitDetail.BasLimitTypeName4 = null;
                limitDetail.BasLimitTypeName5 = null; limitDetail.BasLimitTypeName6 = null;
                limitDetail.BasLimitTypeName7 = null; limitDetail.BasLimitTypeName8 = null;
                limitDetail.BasLimitTypeName9 = null; limitDetail.BasLimitTypeName10 = null;
                limitDetail.BasLimitTypeName11 = null; limitDetail.BasLimitTypeName12 = null;
                result.LimitDetail.Add(limitDetail);
                //ToList需要添加using System.Linq;否则无法转为Lis
                var list = dt.AsEnumerable().GroupBy(item => item["limitmoduleid"]);
                // The first row's module sets the column layout: its limittypeid values, in row
                // order, become slots 1 to 12 for every module. Rows[0] needs at least one row, so
                // an empty result throws here, and a null limitmoduleid makes Field<int> throw.
                var limitTypeIds = dt.AsEnumerable().Where(item => item.Field<int>("limitmoduleid") == Convert.ToInt32(dt.Rows[0]["limitmoduleid"])).Select(item => item.Field<int?>("limittypeid")).ToList();
                // GroupBy keeps the order in which each limitmoduleid first appears, so the output
                // follows the procedure's row order.
                foreach (var item in list)
                {
                    // Selects this module's rows from the whole table; the group key is the boxed
                    // column value, so it is cast to int for the comparison.
                    var itemList = dt.AsEnumerable().Where(a => a.Field<int>("limitmoduleid") == (int)item.Key).Select(a => a);
                    // These are the limit types this module actually has, used to test each slot.
                    var itemLimitTypeIds = itemList.Select(a => a.Field<int?>("limittypeid")).ToList();
                    LimitDetail limitDetail1 = new LimitDetail();
                    // Twelve is the fixed width of LimitDetail. If the first module has more than
                    // twelve types, the extra ones never appear; if it has fewer, the remaining
                    // slots stay null.
                    for (int i = 0; i < 12; i++)
                    {
                        if (i == 0)
                        {
                            // A slot exists only when the first module has at least i + 1 types.
                            if (limitTypeIds.Count() > i)
                            {
                                // Example: the first module has types [5, 7, 9] and module B has
                                // rows for 7 and 9 only. Then B's slot 1 is null, slot 2 comes
                                // from type 7, slot 3 from type 9, and slots 4 to 12 are null.
                                if (itemLimitTypeIds.Where(a => a == limitTypeIds[i]).Count() > 0)
                                {
                                    // The check above guarantees a match, so row is never null
                                    // here; with duplicate rows of one type, only the first is
                                    // used. Two null limittypeid values compare equal under lifted
                                    // ==.
                                    DataRow row = itemList.Where(a => a.Field<int?>("limittypeid") == limitTypeIds[i]).FirstOrDefault();
                                    limitDetail1.LimitId1 = null;
                                    // A DBNull limitid or limitvalue leaves the field null rather
                                    // than zero.
                                    if (!row.IsNull("limitid")) { limitDetail1.LimitId1 = Convert.ToInt32(row["limitid"]); }
                                    limitDetail1.LimitValue1 = null;
                                    if (!row.IsNull("limitvalue")) { limitDetail1.LimitValue1 = Convert.ToInt32(row["limitvalue"]); }
                                    // ToString turns a DBNull name into an empty string, so a
                                    // filled slot's name is never null.
                                    limitDetail1.BasLimitTypeName1 = row["baslimittypename"].ToString();
                                }
                                else
                                {
                                    // This module lacks the slot's type, so all three fields stay
                                    // null.
                                    limitDetail1.LimitId1 = null; limitDetail1.LimitValue1 = null; limitDetail1.BasLimitTypeName1 = null;
                                }
                            }
                            else
                            {
                                // The first module has fewer than i + 1 types, so this slot is
                                // empty for every module.
                                limitDetail1.LimitId1 = null; limitDetail1.LimitValue1 = null; limitDetail1.BasLimitTypeName1 = null;
                            }
                        }
                        else if (i == 1)
                        {
                            // Same test as slot 1; this branch writes the fields with suffix 2,
                            // and each later branch writes the next suffix.
                            if (limitTypeIds.Count() > i)
                            {
                                if (itemLimitTypeIds.Where(a => a == limitTypeIds[i]).Count() > 0)
                                {
                                    DataRow row = itemList.Where(a => a.Field<int?>("limittypeid") == limitTypeIds[i]).FirstOrDefault();
                                    limitDetail1.LimitId2 = null;
                                    if (!row.IsNull("limitid")) { limitDetail1.LimitId2 = Convert.ToInt32(row["limitid"]); }
                                    limitDetail1.LimitValue2 = null;
                                    if (!row.IsNull("limitvalue")) { limitDetail1.LimitValue2 = Convert.ToInt32(row["limitvalue"]); }
                                    limitDetail1.BasLimitTypeName2 = row["baslimittypename"].ToString();
                                }
                                else
                                {
                                    limitDetail1.LimitId2 = null; limitDetail1.LimitValue2 = null; limitDetail1.BasLimitTypeName2 = null;
                                }
                            }
                            else
                            {
                                limitDetail1.LimitId2 = null; limitDetail1.LimitValue2 = null; limitDetail1.BasLimitTypeName2 = null;
                            }
                        }
                        else if (i == 2)
                        {
                            // Slot 3 follows the same rules, including null for missing rows and
                            // an empty string for a DBNull name.
                            if (limitTypeIds.Count() > i)
                            {
                                if (itemLimitTypeIds.Where(a => a == limitTypeIds[i]).Count() > 0)
                                {
                                    DataRow row = itemList.Where(a => a.Field<int?>("limittypeid") == limitTypeIds[i]).FirstOrDefault();
                                    limitDetail1.LimitId3 = null;
                                    if (!row.IsNull("limitid")) { limitDetail1.LimitId3 = Convert.ToInt32(row["limitid"]); }
                                    limitDetail1.LimitValue3 = null;
                                    if (!row.IsNull("limitvalue")) { limitDetail1.LimitValue3 = Convert.ToInt32(row["limitvalue"]); }
                                    limitDetail1.BasLimitTypeName3 = row["baslimittypename"].ToString();
                                }
                                else
                                {
                                    limitDetail1.LimitId3 = null; limitDetail1.LimitValue3 = null; limitDetail1.BasLimitTypeName3 = null;
                                }
                            }
                            else
                            {
                                limitDetail1.LimitId3 = null; limitDetail1.LimitValue3 = null; limitDetail1.BasLimitTypeName3 = null;
                            }
                        }
                        else if (i == 3)
                        {
                            if (limitTypeIds.Count() > i)
                            {
                                if (itemLimitTypeIds.Where(a => a == limitTypeIds[i]).Count() > 0)
                                {
                                    DataRow row = itemList.Where(a => a.Field<int?>("limittypeid") == limitTypeIds[i]).FirstOrDefault();
                                    limitDetail1.LimitId4 = null;
                                    if (!row.IsNull("limitid")) { limitDetail1.LimitId4 = Convert.ToInt32(row["limitid"]); }
                                    limitDetail1.LimitValue4 = null;
                                    if (!row.IsNull("limitvalue")) { limitDetail1.LimitValue4 = Convert.ToInt32(row["limitvalue"]); }
                                    limitDetail1.BasLimitTypeName4 = row["baslimittypename"].ToString();
                                }
                                else
                                {
                                    limitDetail1.LimitId4 = null; limitDetail1.LimitValue4 = null; limitDetail1.BasLimitTypeName4 = null;
                                }
                            }
                            else
                            {
                                limitDetail1.LimitId4 = null; limitDetail1.LimitValue4 = null; limitDetail1.BasLimitTypeName4 = null;
                            }
                        }
                        else if (i == 4)
                        {
                            // Slot 5 works the same way; the chain of branches only picks which
                            // numbered property receives the values.
                            if (limitTypeIds.Count() > i)
                            {
                                if (itemLimitTypeIds.Where(a => a == limitTypeIds[i]).Count() > 0)
                                {
                                    DataRow row = itemList.Where(a => a.Field<int?>("limittypeid") == limitTypeIds[i]).FirstOrDefault();
                                    limitDetail1.LimitId5 = null;
                                    if (!row.IsNull("limitid")) { limitDetail1.LimitId5 = Convert.ToInt32(row["limitid"]); }
                                    limitDetail1.LimitValue5 = null;
                                    if (!row.IsNull("limitvalue")) { limitDetail1.LimitValue5 = Convert.ToInt32(row["limitvalue"]); }
                                    limitDetail1.BasLimitTypeName5 = row["baslimittypename"].ToString();
                                }
                                else
                                {
                                    limitDetail1.LimitId5 = null; limitDetail1.LimitValue5 = null; limitDetail1.BasLimitTypeName5 = null;
                                }
                            }
                            else
                            {
                                limitDetail1.LimitId5 = null; limitDetail1.LimitValue5 = null; limitDetail1.BasLimitTypeName5 = null;
                            }
                        }
                        else if (i == 5)
                        {
                            if (limitTypeIds.Count() > i)
                            {
                                if (itemLimitTypeIds.Where(a => a == limitTypeIds[i]).Count() > 0)
                                {
                                    DataRow row = itemList.Where(a => a.Field<int?>("limittypeid") == limitTypeIds[i]).FirstOrDefault();
                                    limitDetail1.LimitId6 = null;
                                    if (!row.IsNull("limitid")) { limitDetail1.LimitId6 = Convert.ToInt32(row["limitid"]); }
                                    limitDetail1.LimitValue6 = null;
                                    if (!row.IsNull("limitvalue")) { limitDetail1.LimitValue6 = Convert.ToInt32(row["limitvalue"]); }
                                    limitDetail1.BasLimitTypeName6 = row["baslimittypename"].ToString();
                                }
                                else
                                {
                                    limitDetail1.LimitId6 = null; limitDetail1.LimitValue6 = null; limitDetail1.BasLimitTypeName6 = null;
                                }
                            }
                            else
                            {
                                limitDetail1.LimitId6 = null; limitDetail1.LimitValue6 = null; limitDetail1.BasLimitTypeName6 = null;
                            }
                        }
                        else if (i == 6)
                        {
                            if (limitTypeIds.Count() > i)
                            {
                                if (itemLimitTypeIds.Where(a => a == limitTypeIds[i]).Count() > 0)
                                {
                                    DataRow row = itemList.Where(a => a.Field<int?>("limittypeid") == limitTypeIds[i]).FirstOrDefault();
                                    limitDetail1.LimitId7 = null;
                                    if (!row.IsNull("limitid")) { limitDetail1.LimitId7 = Convert.ToInt32(row["limitid"]); }
                                    limitDetail1.LimitValue7 = null;
                                    if (!row.IsNull("limitvalue")) { limitDetail1.LimitValue7 = Convert.ToInt32(row["limitvalue"]); }
                                    limitDetail1.BasLimitTypeName7 = row["baslimittypename"].ToString();
                                }
                                else
                                {
                                    limitDetail1.LimitId7 = null; limitDetail1.LimitValue7 = null; limitDetail1.BasLimitTypeName7 = null;
                                }
                            }
                            else
                            {
                                limitDetail1.LimitId7 = null; limitDetail1.LimitValue7 = null; limitDetail1.BasLimitTypeName7 = null;
                            }
                        }
                        else if (i == 7)
                        {
                            if (limitTypeIds.Count() > i)
                            {
                                if (itemLimitTypeIds.Where(a => a == limitTypeIds[i]).Count() > 0)
                                {
                                    DataRow row = itemList.Where(a => a.Field<int?>("limittypeid") == limitTypeIds[i]).FirstOrDefault();
                                    limitDetail1.LimitId8 = null;
                                    if (!row.IsNull("limitid")) { limitDetail1.LimitId8 = Convert.ToInt32(row["limitid"]); }
                                    limitDetail1.LimitValue8 = null;
                                    if (!row.IsNull("limitvalue")) { limitDetail1.LimitValue8 = Convert.ToInt32(row["limitvalue"]); }
                                    limitDetail1.BasLimitTypeName8 = row["baslimittypename"].ToString();
                                }
                                else
                                {
                                    limitDetail1.LimitId8 = null; limitDetail1.LimitValue8 = null; limitDetail1.BasLimitTypeName8 = null;
                                }
                            }
                            else
                            {
                                limitDetail1.LimitId8 = null; limitDetail1.LimitValue8 = null; limitDetail1.BasLimitTypeName8 = null;
                            }
                        }
                        else if (i == 8)
                        {
                            // Slot 9 works the same way, filled only when this module has the
                            // first module's ninth type.
                            if (limitTypeIds.Count() > i)
                            {
                                if (itemLimitTypeIds.Where(a => a == limitTypeIds[i]).Count() > 0)
                                {
                                    DataRow row = itemList.Where(a => a.Field<int?>("limittypeid") == limitTypeIds[i]).FirstOrDefault();
                                    limitDetail1.LimitId9 = null;
                                    if (!row.IsNull("limitid")) { limitDetail1.LimitId9 = Convert.ToInt32(row["limitid"]); }
                                    limitDetail1.LimitValue9 = null;
                                    if (!row.IsNull("limitvalue")) { limitDetail1.LimitValue9 = Convert.ToInt32(row["limitvalue"]); }
                                    limitDetail1.BasLimitTypeName9 = row["baslimittypename"].ToString();
                                }
                                else
                                {
                                    limitDetail1.LimitId9 = null; limitDetail1.LimitValue9 = null; limitDetail1.BasLimitTypeName9 = null;
                                }
                            }
                            else
                            {
                                limitDetail1.LimitId9 = null; limitDetail1.LimitValue9 = null; limitDetail1.BasLimitTypeName9 = null;
                            }
                        }
                        else if (i == 9)
                        {
                            if (limitTypeIds.Count() > i)
                            {
                                if (itemLimitTypeIds.Where(a => a == limitTypeIds[i]).Count() > 0)
                                {
                                    DataRow row = itemList.Where(a => a.Field<int?>("limittypeid") == limitTypeIds[i]).FirstOrDefault();
                                    limitDetail1.LimitId10 = null;
                                    if (!row.IsNull("limitid")) { limitDetail1.LimitId10 = Convert.ToInt32(row["limitid"]); }
                                    limitDetail1.LimitValue10 = null;
                                    if (!row.IsNull("limitvalue")) { limitDetail1.LimitValue10 = Convert.ToInt32(row["limitvalue"]); }
                                    limitDetail1.BasLimitTypeName10 = row["baslimittypename"].ToString();
                                }
                                else
                                {
                                    limitDetail1.LimitId10 = null; limitDetail1.LimitValue10 = null; limitDetail1.BasLimitTypeName10 = null;
                                }
                            }
                            else
                            {
                                limitDetail1.LimitId10 = null; limitDetail1.LimitValue10 = null; limitDetail1.BasLimitTypeName10 = null;
                            }
                        }
                        else if (i == 10)
                        {
                            if (limitTypeIds.Count() > i)
                            {
                                if (itemLimitTypeIds.Where(a => a == limitTypeIds[i]).Count() > 0)
                                {
                                    DataRow row = itemList.Where(a => a.Field<int?>("limittypeid") == limitTypeIds[i]).FirstOrDefault();
                                    limitDetail1.LimitId11 = null;
                                    if (!row.IsNull("limitid")) { limitDetail1.LimitId11 = Convert.ToInt32(row["limitid"]); }
                                    limitDetail1.LimitValue11 = null;
                                    if (!row.IsNull("limitvalue")) { limitDetail1.LimitValue11 = Convert.ToInt32(row["limitvalue"]); }
                                    limitDetail1.BasLimitTypeName11 = row["baslimittypename"].ToString();
                                }
                                else
                                {
                                    limitDetail1.LimitId11 = null; limitDetail1.LimitValue11 = null; limitDetail1.BasLimitTypeName11 = null;
                                }
                            }
                            else
                            {
                                limitDetail1.LimitId11 = null; limitDetail1.LimitValue11 = null; limitDetail1.BasLimitTypeName11 = null;
                            }
                        }
                        else
                        {
                            // The final else covers i == 11, the twelfth slot, because the loop
                            // never goes past 11.
                            if (limitTypeIds.Count() > i)
                            {
                                if (itemLimitTypeIds.Where(a => a == limitTypeIds[i]).Count() > 0)
                                {
                                    DataRow row = itemList.Where(a => a.Field<int?>("limittypeid") == limitTypeIds[i]).FirstOrDefault();
                                    limitDetail1.LimitId12 = null;
                                    if (!row.IsNull("limitid")) { limitDetail1.LimitId12 = Convert.ToInt32(row["limitid"]); }
                                    limitDetail1.LimitValue12 = null;
                                    if (!row.IsNull("limitvalue")) { limitDetail1.LimitValue12 = Convert.ToInt32(row["limitvalue"]); }
                                    limitDetail1.BasLimitTypeName12 = row["baslimittypename"].ToString();
                                }
                                else
                                {
                                    limitDetail1.LimitId12 = null; limitDetail1.LimitValue12 = null; limitDetail1.BasLimitTypeName12 = null;
                                }
                            }
                            else
                            {
                                limitDetail1.LimitId12 = null; limitDetail1.LimitValue12 = null; limitDetail1.BasLimitTypeName12 = null;
                            }
                        }
                    }

                    // Every module group adds exactly one entry, even when all twelve slots stay
                    // null.
                    result.LimitDetail.Add(limitDetail1);
                }

                // The result is the null first entry followed by one entry per module; for
                // example, two modules give three elements.
                return result.LimitDetail;
            }
        }

        //选择全部
        [WebMethod]
        public bool grantAll(int flag, int limitgroupid, int eid, int IsCheckAll, string eidN, int isAll)
        {
            // Runs GP_SaveLimitFunctionAll with IsCheckAll passed through. It returns true on
            // success, or false after logging and rolling back on any exception.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                try
                {
                    // tran is opened inside the try, so a failure to begin also ends in the catch;
                    // it is passed to the procedure so the call joins the transaction.
                    var tran = db.BeginTransaction();
                    parameters.Add("@flag", flag);
                    parameters.Add("@limitgroupid", limitgroupid);
                    parameters.Add("@eid", eid);
                    parameters.Add("@IsCheckAll", IsCheckAll);
                    parameters.Add("@isall", isAll);
                    parameters.Add("@EidN", eidN);
                    db.ExecuteReturnValueProcedure("GP_SaveLimitFunctionAll", parameters, tran);
                    // Commit is called only while HasBeginTransaction reports an open transaction.
                    if (db.HasBeginTransaction())
                        db.Commit();

                    // Caches are cleared only after the commit. A batch (isAll == 1) removes
                    // cached limits for the current tenant and company from SessionManager, while
                    // a single edit invalidates only eid's cache.
                    if (isAll == 1)
                    {
                        LimitSetting.RemoveAll(SessionManager.TenantId, SessionManager.CompanyID);//批量修改操作员的时候，删除全部缓存
                    }
                    else
                    {
                        LimitSetting.InvalidateUserCache(eid);//修改操作员的时候，删除缓存
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    // The caller only receives false; the exception details exist only in the log.
                    LogWrite.Exception(ex);
                    if (db.HasBeginTransaction())
                        db.Rollback();
                    return false;
                }
            }
        }

        [WebMethod]
        public bool Save(int flag, int limitgroupid, int eid, List<int> limitchecked, List<int> limitunchecked, string eidN, int isall)
        {
            // Save follows the same transaction, commit and rollback pattern as grantAll, with
            // GP_SaveLimitFunction.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                try
                {
                    var tran = db.BeginTransaction();
                    parameters.Add("@flag", flag);
                    parameters.Add("@limitgroupid", limitgroupid);
                    parameters.Add("@eid", eid);
                    // The ID lists are sent as comma-separated strings, e.g. [3, 8, 12] becomes
                    // "3,8,12", and an empty list becomes an empty string. A null list makes
                    // String.Join throw inside the try, so the method returns false.
                    parameters.Add("@limitchecked", String.Join(",", limitchecked));
                    parameters.Add("@limitunchecked", String.Join(",", limitunchecked));
                    parameters.Add("@isall", isall);
                    parameters.Add("@EidN", eidN);
                    db.ExecuteReturnValueProcedure("GP_SaveLimitFunction", parameters, tran);
                    if (db.HasBeginTransaction())
                    {
                        db.Commit();
                    }

                    if (isall == 1)
                    {
                        // A batch save calls LimitSetting.Clear(), while grantAll's batch path
                        // calls RemoveAll for the tenant and company; a single save invalidates
                        // just eid's cache in both methods.
                        LimitSetting.Clear(); //批量修改操作员的时候，删除全部缓存
                    }
                    else
                    {
                        LimitSetting.InvalidateUserCache(eid);//修改操作员的时候，删除缓存
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    LogWrite.Exception(ex);
                    if (db.HasBeginTransaction())
                        db.Rollback();
                    return false;
                }

            }
        }

        #endregion 菜单权限

        /// <summary>
        /// 获得配置信息
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public IHashObject GetErpSetting()
        {
            // Collects four configuration dictionaries and the signed-in user's record into one
            // HashObject under the keys limitsetting, digitsetting, usersetting, syssetting and
            // user.
            var result = new HashObject();

            //权限列表
            var limit = new HashObject();
            foreach (var item in LimitSetting.Setting)
            {
                // Enum.Parse accepts a member name or a numeric string, and ToString returns the
                // member name, so keys become names. A number with no matching member stays
                // numeric, and a key that is neither throws ArgumentException.
                var key = Enum.Parse(typeof(OperatorLimit), item.Key);
                limit[key.ToString()] = item.Value;
            }
            result["limitsetting"] = limit;

            //小数
            var digit = new HashObject();
            // The other three settings are copied key by key with no conversion.
            foreach (var item in DigitConfigSetting.Setting)
            {
                digit[item.Key] = item.Value;
            }
            result["digitsetting"] = digit;

            //用户配置
            var user = new HashObject();
            foreach (var item in UserConfigSetting.Setting)
            {
                user[item.Key] = item.Value;
            }
            result["usersetting"] = user;

            //系统设置
            var sys = new HashObject();
            foreach (var item in SysDataSetting.Setting)
            {
                sys[item.Key] = item.Value;
            }
            result["syssetting"] = sys;

            //默认操作员信息
            result["user"] = GetERPUserInfo(SessionManager.EID);

            // The user entry always describes the signed-in operator from SessionManager.EID,
            // never an EID chosen by the caller.
            return result;
        }

        /// <summary>
        /// 获得操作员信息
        /// </summary>
        protected object GetERPUserInfo(int EID)
        {
            // Joins Bas_Employee with sys_loginuser on eid, keeps the first row for EID, then adds
            // a url entry.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var ub = new BillUISearchUtil();
                var sp = new SqlDbParameters();
                sp.Add("@EID", EID);
                sp.Add("@accountid", SessionManager.AccountId());
                // TOP 1 keeps a single row even if the join matches several.
                var sql = "SELECT TOP 1 * FROM Bas_Employee a inner join sys_loginuser b on a.eid = b.eid Where a.EID = @EID ";
                var user = db.SelectFirstRow(sql, sp);
                // url is added after the query, next to the columns of both joined tables, from
                // BillUISearchUtil.GetImageUrlE for the same EID.
                user["url"] = ub.GetImageUrlE(EID);
                return user;
            }
        }
    }
}
