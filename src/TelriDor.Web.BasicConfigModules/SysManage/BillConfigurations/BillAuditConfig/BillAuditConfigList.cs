/*
 * Backs the audit-scheme list page. Initialize fills the page context with a bill-category tree, a
 * list data provider built from the page parameters, permission constants and two user
 * configuration flags. DoStart, DoStop and DoDelete act on a batch of schemes in two stages: a
 * first call with skipvalidate false counts affected bills through Web_QueryAuditBillList and may
 * return CONFIRM. A call with skipvalidate true, or one that finds nothing to confirm, runs the
 * matching stored procedure inside a transaction. DoStart also rejects overlapping departments
 * before any count. Two more web methods write single Sys_Userconfig flags and clear the cached
 * user configuration.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.Web.Config;
using System.Text;
using JalviTec.ORM;
using TelriDor.Web.Core;

namespace TelriDor.Web.BasicConfigModules.SysManage.BillConfigurations.BillAuditConfig
{
    /// <summary>
    /// The generic argument ties the inherited pageParams to BillAuditConfigListPageParams, and
    /// Initialize passes that object to the list data provider.
    /// </summary>
    public class BillAuditConfigList : ParamsPagerController<BillAuditConfigListPageParams>
    {
        /// <summary>
        /// Resolved from the IoC container with an empty name when the controller is created; every
        /// web method's catch block logs through it.
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = IocInstance.Resolve<TelriDor.ILogger>("");

        /// <summary>
        /// Runs the base initialization first, then stores the tree data source, the list provider,
        /// the three permission constants and the two configuration flags in Context under fixed
        /// keys.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            this.Context["ifstype"] = UserConfigSetting.IfSType;
            // Columns billname, id and parid come from GetTreeViewData as text, key and parent
            // key; "00000" is the id of the query's top row, whose own parid is 'root'.
            this.Context["Categories"] = new DbTreeDataSource(GetTreeViewData(), "billname", "id", "parid", "00000"); //树型结构 
            // The provider is built from the current pageParams, so whatever list filters they
            // carry apply to the grid data.
            this.Context["AuditSettings"] = new BillAuditConfigListDataProvider(this.pageParams);

            //权限设置
            this.Context["LIMIT_BILLAUDIT_SETTING"] = LimitSetting.LIMIT_BILLAUDIT_SETTING;        //审核设置
            this.Context["LIMIT_BILLAUDIT_COPY"] = LimitSetting.LIMIT_BILLAUDIT_COPY;            //复制
            this.Context["LIMIT_BILLAUDIT_DELETE"] = LimitSetting.LIMIT_BILLAUDIT_DELETE;        //删除
            // Current flag values are put in Context here; the AuditMsgSend and
            // EqMakerAsAutoAuditChange web methods write them back.
            this.Context["auditmsgsend"] = UserConfigSetting.AuditMsgSend; //制单人同审核人相同单据，启用审核方案后自动审核消息发送 

            this.Context["eqmakerasautoaudit"] = UserConfigSetting.EqMakerAsAutoAudit; //制单人同审核人相同单据，启用审核方案后自动审核 
        }

        /// <summary>
        /// Picks one of four SQL texts from two switches: VersionInfo.IsS1Version and whether
        /// SysDataSetting.ProdcutClassify is "0". Each text is a UNION ALL of a fixed root row,
        /// fixed category rows whose parent is '00000', and Sys_BillName rows. In those rows a CASE
        /// maps the numeric BillModule to a category code, and the cast BillType becomes the id.
        /// For example, a row with BillModule=2 and BillType=15 becomes parid '00002', id '15'. A
        /// BillModule the CASE does not list yields a NULL parid.
        /// </summary>
        private System.Data.DataTable GetTreeViewData() //获取树型结构的数据源
        {
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string sqlcommand = "";

                // The S1 texts use longer NOT IN lists of excluded bill types than the non-S1
                // texts with the same classify setting.
                if (VersionInfo.IsS1Version() == false)
                {
                    // With classify "0" there is no '00100' category row and no BillModule=100
                    // mapping. The other branch adds both, plus more excluded bill types.
                    if (SysDataSetting.ProdcutClassify == "0")
                    {
                        sqlcommand = @"SELECT A.BillModule AS parid,A.BillType AS id,A.BillName FROM 
                        (SELECT 'root' AS BillModule,'00000' AS BillType,'所有单据' AS BillName,1 AS SortId 
                        UNION ALL SELECT '00000' AS BillModule,'00001' AS BillType,'销售类' AS BillName,1 AS SortId 
                        UNION ALL SELECT '00000' AS BillModule,'00002' AS BillType,'采购类' AS BillName,1 AS SortId 
                        UNION ALL SELECT '00000' AS BillModule,'00003' AS BillType,'仓储类' AS BillName,1 AS SortId 
                        UNION ALL SELECT '00000' AS BillModule,'00005' AS BillType,'往来类' AS BillName,1 AS SortId 
                        UNION ALL SELECT '00000' AS BillModule,'00006' AS BillType,'财务类' AS BillName,1 AS SortId 
                        UNION ALL SELECT '00000' AS BillModule,'00007' AS BillType,'会员类' AS BillName,1 AS SortId 
                        UNION ALL SELECT CASE WHEN BillModule=1 THEN '00001' WHEN BillModule=2 THEN '00002' WHEN BillModule=3 THEN '00003' 
                        WHEN BillModule=5 THEN '00005' WHEN BillModule=6 THEN '00006' WHEN BillModule=7 THEN '00007' END AS BillModule
                        ,cast(BillType as varchar) AS BillType,BillName,SortId FROM Sys_BillName 
                        WHERE BillType not in (313,12,46,306,601,602,23,107,108,109,130,131,162,163))A";
                    }
                    else
                    {
                        sqlcommand = @"SELECT A.BillModule AS parid,A.BillType AS id,A.BillName FROM (SELECT 'root' AS BillModule,'00000' AS BillType,'所有单据' AS BillName
                        ,1 AS SortId UNION ALL SELECT '00000' AS BillModule,'00001' AS BillType,'销售类' AS BillName
                        ,1 AS SortId UNION ALL SELECT '00000' AS BillModule,'00002' AS BillType,'采购类' AS BillName
                        ,1 AS SortId UNION ALL SELECT '00000' AS BillModule,'00003' AS BillType,'仓储类' AS BillName
                        ,1 AS SortId UNION ALL SELECT '00000' AS BillModule,'00100' AS BillType,'生产类' AS BillName
                        ,1 AS SortId UNION ALL SELECT '00000' AS BillModule,'00005' AS BillType,'往来类' AS BillName
                        ,1 AS SortId UNION ALL SELECT '00000' AS BillModule,'00006' AS BillType,'财务类' AS BillName
                        ,1 AS SortId UNION ALL SELECT '00000' AS BillModule,'00007' AS BillType,'会员类' AS BillName
                        ,1 AS SortId UNION ALL SELECT CASE WHEN BillModule=1 THEN '00001' WHEN BillModule=2 THEN '00002' 
                        WHEN BillModule=3 THEN '00003' WHEN BillModule=5 THEN '00005' WHEN BillModule=6 THEN '00006' 
                        WHEN BillModule=7 THEN '00007' WHEN BillModule=100 THEN '00100' END AS BillModule
                        ,cast(BillType as varchar) AS BillType,BillName,SortId FROM Sys_BillName
                        WHERE BillType not in (313,12,46,306,601,602,23,107,108,109,130,131,162,163,700,701,702,800,801,707,708,710,808,727,728,729,827,828,829))A";
                    }
                }
                else
                {
                    if (SysDataSetting.ProdcutClassify == "0")
                    {
                        sqlcommand = @"SELECT A.BillModule AS parid,A.BillType AS id,A.BillName FROM (SELECT 'root' AS BillModule,'00000' AS BillType
                        ,'所有单据' AS BillName,1 AS SortId UNION ALL SELECT '00000' AS BillModule,'00001' AS BillType
                        ,'销售类' AS BillName,1 AS SortId UNION ALL SELECT '00000' AS BillModule,'00002' AS BillType
                        ,'采购类' AS BillName,1 AS SortId UNION ALL SELECT '00000' AS BillModule,'00003' AS BillType
                        ,'仓储类' AS BillName,1 AS SortId UNION ALL SELECT '00000' AS BillModule,'00005' AS BillType
                        ,'往来类' AS BillName,1 AS SortId UNION ALL SELECT '00000' AS BillModule,'00006' AS BillType
                        ,'财务类' AS BillName,1 AS SortId UNION ALL SELECT '00000' AS BillModule,'00007' AS BillType
                        ,'会员类' AS BillName,1 AS SortId UNION ALL SELECT CASE WHEN BillModule=1 THEN '00001' WHEN 
                        BillModule=2 THEN '00002' WHEN BillModule=3 THEN '00003' WHEN BillModule=5 THEN '00005' WHEN 
                        BillModule=6 THEN '00006' WHEN BillModule=7 THEN '00007' END AS BillModule
                        ,cast(BillType as varchar) AS BillType,BillName,SortId FROM Sys_BillName 
                        WHERE BillType not in (313,12,46,306,601,602,23,107,108,109,130,131,162,163,184,185,204))A";
                    }
                    else
                    {
                        sqlcommand = @"SELECT A.BillModule AS parid,A.BillType AS id,A.BillName FROM (SELECT 'root' AS BillModule,'00000' AS BillType
                    ,'所有单据' AS BillName,1 AS SortId UNION ALL SELECT '00000' AS BillModule,'00001' AS BillType
                    ,'销售类' AS BillName,1 AS SortId UNION ALL SELECT '00000' AS BillModule,'00002' AS BillType
                    ,'采购类' AS BillName,1 AS SortId UNION ALL SELECT '00000' AS BillModule,'00003' AS BillType
                    ,'仓储类' AS BillName,1 AS SortId UNION ALL SELECT '00000' AS BillModule,'00100' AS BillType
                    ,'生产类' AS BillName,1 AS SortId UNION ALL SELECT '00000' AS BillModule,'00005' AS BillType
                    ,'往来类' AS BillName,1 AS SortId UNION ALL SELECT '00000' AS BillModule,'00006' AS BillType
                    ,'财务类' AS BillName,1 AS SortId UNION ALL SELECT '00000' AS BillModule,'00007' AS BillType
                    ,'会员类' AS BillName,1 AS SortId UNION ALL SELECT CASE WHEN BillModule=1 THEN '00001' WHEN 
                    BillModule=2 THEN '00002' WHEN BillModule=3 THEN '00003' WHEN BillModule=5 THEN '00005' WHEN 
                    BillModule=6 THEN '00006' WHEN BillModule=7 THEN '00007' WHEN BillModule=100 THEN '00100' END AS BillModule
                    ,cast(BillType as varchar) AS BillType,BillName,SortId FROM Sys_BillName 
                    WHERE BillType not in (313,12,46,306,601,602,23,107,108,109,130,131,162,163,184,185,204,700,701,702,800,801,707,708,710,727,728,729,808,827,828,829))A";
                    }
                }

                // The filter is on the derived table's BillType column, which is the tree id. It
                // removes the row whose id is '00007'.
                if (UserConfigSetting.UseVipManage == false)
                {
                    // The VIP filter and the ORDER BY are appended after the closing alias A, so
                    // every one of the four texts must end with ")A" for this to stay valid.
                    sqlcommand += " where A.BillType<>'00007' ORDER BY A.SortId";
                }
                else
                {
                    // All fixed category rows share SortId 1, so their order among themselves is
                    // not fixed by this ORDER BY.
                    sqlcommand += " ORDER BY A.SortId";
                }

                // Runs as plain text with no parameters and returns a DataTable with columns
                // parid, id and BillName.
                return context.QueryDataTable(sqlcommand, null, null, null, CommandType.Text, true);
            }
        }

        #region 启用

        /// <summary>
        /// 启用操作
        /// </summary>
        /// <param name="auditings">审核方案</param>
        /// <returns></returns>
        [WebMethod]
        public TelriDor.ResultOutput DoStart(List<AuditingEntityInput> auditings, bool skipvalidate = false)
        {
            // Returns ERROR when any scheme's departments clash with another enabled scheme, even
            // when skipvalidate is true. Otherwise it returns CONFIRM with the total of affected
            // bills when skipvalidate is false and that total is positive. Failing both, it
            // returns SUCCESS or ERROR from Gp_StartAuditingConfig. An empty list runs no checks
            // and passes an empty id string to the procedure.
            TelriDor.ResultOutput result = new TelriDor.ResultOutput();

            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                StringBuilder sqlcmd = new StringBuilder();
                string confirmMessages = string.Empty;
                // All ids in the batch are used in the overlap queries, so a stopped scheme that
                // is being started in the same batch still counts as a possible conflict for the
                // others.
                string auditingIds = string.Join(",", auditings.Select(i => i.AuditingID));

                foreach (var ar in auditings)
                {
                    //审核方案适用部门必须唯一判断
                    if (ar.IsApplyDepart == 1)
                    {
                        sqlcmd.Clear();
                        sqlcmd.Append("SELECT TOP 1 AuditingName FROM Sys_Auditing WHERE (IsStop=0 OR AuditingID IN (" + auditingIds + ")) AND IsHistory=0 AND SID=" + ar.SID.ToString());
                        sqlcmd.Append(" AND BillType=" + Convert.ToInt32(ar.BillType).ToString() + " AND AuditingID <> " + ar.AuditingID.ToString());
                        sqlcmd.Append(" AND (AuditingID in (SELECT AuditingID FROM Sys_AuditingDepartment WHERE AuditingID <> " + ar.AuditingID.ToString() + ") OR IsApplyDepart=1)");
                    }
                    else //不适用所有部门判断
                    {
                        // Keeps only integer entries of the comma-separated DID value. For example
                        // "3, x,12" becomes "3,12".
                        string dids = string.Join(",", (Convert.ToString(ar.DID) ?? string.Empty).Split(',').Select(d => d.Trim()).Where(d => { int n; return int.TryParse(d, out n); }));

                        sqlcmd.Clear();
                        sqlcmd.Append("SELECT typeid FROM Bas_Department WHERE DID IN (" + dids + ")");
                        // Only the first returned department's typeid is used for the prefix test
                        // below, even when several DIDs are listed.
                        IHashObject hdepartment = dbContext.SelectFirstRow(sqlcmd.ToString(), null, null, null, CommandType.Text, true); //当前单据适用部门的级别标志码
                        // A missing row gives an empty string, and single quotes are doubled
                        // because the value is placed inside a SQL string literal.
                        string typeids = (hdepartment?.GetValue<string>("typeid", string.Empty) ?? string.Empty).Replace("'", "''");

                        sqlcmd.Clear();
                        sqlcmd.Append("SELECT TOP 1 AuditingName FROM Sys_Auditing WHERE (IsStop=0 OR AuditingID IN (" + auditingIds + ")) AND IsHistory=0 AND SID=" + ar.SID.ToString());
                        sqlcmd.Append(" AND BillType=" + Convert.ToInt32(ar.BillType).ToString() + " AND AuditingID <> " + ar.AuditingID.ToString());
                        // Two departments overlap when either typeid is a prefix of the other. For
                        // example '0102' LIKE '01' + '%' matches, so a parent and its child
                        // department clash. Any candidate scheme with IsApplyDepart=1 also counts
                        // as a clash.
                        sqlcmd.Append(" AND (AuditingID in (SELECT A.AuditingID FROM Sys_AuditingDepartment A INNER JOIN Bas_Department B ON A.DID = B.DID AND ('" + typeids + "' LIKE B.typeid + '%' OR B.typeid LIKE '" + typeids + "' + '%') WHERE A.AuditingID IN (SELECT AuditingID FROM Sys_Auditing WHERE (IsStop=0 OR AuditingID IN (" + auditingIds + ")) AND IsHistory = 0 AND SID = " + ar.SID.ToString() + " AND BillType = " + Convert.ToInt32(ar.BillType).ToString() + " AND AuditingID <> " + ar.AuditingID.ToString() + ")) OR IsApplyDepart=1)");
                    }
                    // One row is enough to mark a clash; only that row's scheme name is shown,
                    // even if several schemes overlap.
                    IHashObject alsohave = dbContext.SelectFirstRow(sqlcmd.ToString(), null, null, null, CommandType.Text, true); //已启用的审核方案，判断是否有审核方案的适用部门虚重叠
                    if (alsohave != null)
                    {
                        // Messages pile up over the whole batch before returning, so one response
                        // names every scheme that clashes.
                        confirmMessages += string.Format("审核方案【{0}】适用部门必须唯一且只有一个方案为启用，该适用部门和方案【{1}】冲突", ar.AuditingName, alsohave.GetValue<string>("auditingname", string.Empty)) + "\n";
                    }
                }

                // This check sits outside the skipvalidate branch, so a confirmed retry is still
                // blocked by overlapping departments.
                if (!string.IsNullOrEmpty(confirmMessages))
                {
                    result.Code = "ERROR";
                    result.Msg = confirmMessages + "请确认后重试！";
                    return result;
                }

                confirmMessages = string.Empty;
                if (skipvalidate == false)
                {
                    //审核方案启用时，系统与审核方案相关的所有未审核单据中有多少单据与该审核方案相关，则将弹出提示：“启用该审核方案后将会改变500张单据的状态，请确认？”，如果选择“是”，
                    //启用该审核方案，否则返回审核方案适用单据列表界面。
                    int countnum = 0;
                    // Only rows with ifaudit 4 are summed. For example, scheme A returns (4, 300)
                    // and (0, 10), and scheme B returns (4, 200). The message names A and B and
                    // reports 500 bills; a scheme whose sum is zero is not named.
                    foreach (var andto in auditings)
                    {
                        SqlDbParameters parameters = new SqlDbParameters();
                        parameters.Add("@AuditingID", andto.AuditingID);
                        parameters.Add("@BillType", Convert.ToInt32(andto.BillType));
                        IHashObjectList ihobjs = dbContext.Select("Web_QueryAuditBillList", parameters, null, null, CommandType.StoredProcedure, true);

                        if (ihobjs != null && ihobjs.Count() > 0)
                        {
                            int totalnum = 0;
                            foreach (IHashObject h in ihobjs)
                            {
                                if (h.GetValue<int>("ifaudit", 0) == 4 && h.GetValue<int>("countnum", 0) > 0)
                                {
                                    totalnum += h.GetValue<int>("countnum", 0);
                                }
                            }

                            if (totalnum > 0)
                            {
                                countnum += totalnum;
                                confirmMessages += string.Format("审核方案【{0}】", andto.AuditingName) + "\n\n";
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(confirmMessages))
                    {
                        result.Code = "CONFIRM";
                        result.Msg = string.Format(confirmMessages + "启用后将会改变{0}张相关单据的状态，请确认？", countnum.ToString());
                        return result;
                    }
                }

                try
                {
                    // A transaction is started only if the context has none open, and commit and
                    // rollback are each guarded by HasBeginTransaction. The procedure receives the
                    // operator's EID and the comma list of ids, and makes the actual change.
                    if (!dbContext.HasBeginTransaction()) { dbContext.BeginTransaction(); }

                    SqlDbParameters dc = new SqlDbParameters();
                    dc.Add("@OperatorID", SessionManager.EID);
                    dc.Add("@AuditingIDs", string.Join(",", auditings.Select(i => i.AuditingID)));

                    dbContext.Execute("Gp_StartAuditingConfig", dc, dbContext.Transaction, null, System.Data.CommandType.StoredProcedure); //更新

                    if (dbContext.HasBeginTransaction()) { dbContext.Commit(); }

                    result.Code = "SUCCESS";
                    // Names are wrapped in brackets and joined. For example, schemes X and Y give
                    // 【X】,【Y】.
                    result.Msg = string.Format("审核方案：{0}，已被设置为启用状态！", ("【" + string.Join("】,【", auditings.Select(i => i.AuditingName)) + "】"));
                }
                catch (Exception ex)
                {
                    // Any exception rolls back, is logged in full, and returns only a generic
                    // ERROR message to the caller.
                    if (dbContext.HasBeginTransaction()) { dbContext.Rollback(); }

                    Logger.Error(ex);
                    result.Code = "ERROR";
                    result.Msg = string.Format("审核启用失败，请确认后重试！");
                }
            }

            return result;
        }

        #endregion

        #region 停用

        /// <summary>
        /// 停用操作
        /// </summary>
        /// <param name="auditings">审核方案</param>
        /// <returns></returns>
        [WebMethod]
        public TelriDor.ResultOutput DoStop(List<AuditingEntityInput> auditings, bool skipvalidate = false)
        {
            // Follows the same confirm-then-execute flow as DoStart but has no department check.
            // It calls Gp_StopAuditingConfig and also passes skipvalidate to it as
            // @NeedChangeBillStatus.
            TelriDor.ResultOutput result = new TelriDor.ResultOutput();

            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                StringBuilder sqlcmd = new StringBuilder();
                string confirmMessages = string.Empty;

                if (skipvalidate == false)
                {
                    //审核方案停止审核时，有多少单据的状态为“待提交，不通过，审核中”与该审核方案相关，则将弹出提示：“停止审核后将会改变25单据的状态，请确认？”，如果选择“是”，停止
                    //该审核方案，否则返回审核方案适用单据列表界面。
                    int countnum = 0;
                    foreach (var andto in auditings)
                    {
                        SqlDbParameters parameters = new SqlDbParameters();
                        parameters.Add("@AuditingID", andto.AuditingID);
                        parameters.Add("@BillType", Convert.ToInt32(andto.BillType));
                        IHashObjectList ihobjs = dbContext.Select("Web_QueryAuditBillList", parameters, null, null, CommandType.StoredProcedure, true);

                        if (ihobjs != null && ihobjs.Count() > 0)
                        {
                            int totalnum = 0;
                            foreach (IHashObject h in ihobjs)
                            {
                                // Rows with ifaudit 0, 2 and 3 are summed and others are ignored.
                                // For example, rows (0,5), (2,8), (3,12) and (4,100) give 25.
                                if (h.GetValue<int>("ifaudit", 0) == 0 && h.GetValue<int>("countnum", 0) > 0)
                                {
                                    totalnum += h.GetValue<int>("countnum", 0);
                                }
                                if (h.GetValue<int>("ifaudit", 0) == 2 && h.GetValue<int>("countnum", 0) > 0)
                                {
                                    totalnum += h.GetValue<int>("countnum", 0);
                                }
                                if (h.GetValue<int>("ifaudit", 0) == 3 && h.GetValue<int>("countnum", 0) > 0)
                                {
                                    totalnum += h.GetValue<int>("countnum", 0);
                                }
                            }

                            if (totalnum > 0)
                            {
                                countnum += totalnum;
                                confirmMessages += string.Format("审核方案【{0}】", andto.AuditingName) + "\n\n";
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(confirmMessages))
                    {
                        result.Code = "CONFIRM";
                        result.Msg = string.Format(confirmMessages + "停用后将会改变{0}张相关单据的状态，请确认？", countnum.ToString());
                        return result;
                    }
                }

                try
                {
                    if (!dbContext.HasBeginTransaction()) { dbContext.BeginTransaction(); }

                    SqlDbParameters dc = new SqlDbParameters();
                    dc.Add("@OperatorID", SessionManager.EID);
                    dc.Add("@AuditingIDs", string.Join(",", auditings.Select(i => i.AuditingID)));
                    // The flag is true only on a call made with skipvalidate true. A first call
                    // that found nothing to confirm reaches here with false.
                    dc.Add("@NeedChangeBillStatus", skipvalidate);

                    dbContext.Execute("Gp_StopAuditingConfig", dc, dbContext.Transaction, null, System.Data.CommandType.StoredProcedure); //更新

                    if (dbContext.HasBeginTransaction()) { dbContext.Commit(); }

                    result.Code = "SUCCESS";
                    result.Msg = string.Format("审核方案：{0}，已被设置为停用状态！", ("【" + string.Join("】,【", auditings.Select(i => i.AuditingName)) + "】"));
                }
                catch (Exception ex)
                {
                    if (dbContext.HasBeginTransaction()) { dbContext.Rollback(); }

                    Logger.Error(ex);
                    result.Code = "ERROR";
                    result.Msg = string.Format("审核停用失败，请确认后重试！");
                }
            }

            return result;
        }

        #endregion

        #region 删除

        /// <summary>
        /// 删除审核方案
        /// </summary>
        /// <param name="auditings">审核方案</param>
        /// <returns></returns>
        [WebMethod]
        public TelriDor.ResultOutput DoDelete(List<AuditingEntityInput> auditings, bool skipvalidate = false)
        {
            // Follows the same confirm-then-execute flow and calls Gp_DeleteAuditingConfig with
            // the same three parameters as DoStop. Only schemes with IsStop == 0 are counted.
            TelriDor.ResultOutput result = new TelriDor.ResultOutput();

            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                StringBuilder sqlcmd = new StringBuilder();
                string confirmMessages = string.Empty;

                if (skipvalidate == false)
                {
                    //有多少单据已审核（审核中、通过、不通过）
                    int countnum = 0;
                    foreach (var andto in auditings)
                    {
                        // Stopped schemes add nothing to the count. A batch made only of stopped
                        // schemes therefore goes straight to the procedure, with
                        // @NeedChangeBillStatus false when skipvalidate is false.
                        if (andto.IsStop == 0)
                        {
                            SqlDbParameters parameters = new SqlDbParameters();
                            parameters.Add("@AuditingID", andto.AuditingID);
                            parameters.Add("@BillType", Convert.ToInt32(andto.BillType));
                            IHashObjectList ihobjs = dbContext.Select("Web_QueryAuditBillList", parameters, null, null, CommandType.StoredProcedure, true);

                            // Unlike DoStart and DoStop there is no Count() test here; an empty
                            // result just leaves totalnum at zero.
                            if (ihobjs != null)
                            {
                                int totalnum = 0;
                                foreach (IHashObject h in ihobjs)
                                {
                                    // Every ifaudit value from 0 to 4 with a positive countnum is
                                    // added. For example, rows (1,3) and (4,7) give 10.
                                    if (h.GetValue<int>("ifaudit", 0) == 0 && h.GetValue<int>("countnum", 0) > 0)
                                    {
                                        totalnum += h.GetValue<int>("countnum", 0);
                                    }
                                    if (h.GetValue<int>("ifaudit", 0) == 1 && h.GetValue<int>("countnum", 0) > 0)
                                    {
                                        totalnum += h.GetValue<int>("countnum", 0);
                                    }
                                    if (h.GetValue<int>("ifaudit", 0) == 2 && h.GetValue<int>("countnum", 0) > 0)
                                    {
                                        totalnum += h.GetValue<int>("countnum", 0);
                                    }
                                    if (h.GetValue<int>("ifaudit", 0) == 3 && h.GetValue<int>("countnum", 0) > 0)
                                    {
                                        totalnum += h.GetValue<int>("countnum", 0);
                                    }
                                    if (h.GetValue<int>("ifaudit", 0) == 4 && h.GetValue<int>("countnum", 0) > 0)
                                    {
                                        totalnum += h.GetValue<int>("countnum", 0);
                                    }
                                }

                                if (totalnum > 0)
                                {
                                    countnum += totalnum;
                                    confirmMessages += string.Format("审核方案【{0}】", andto.AuditingName) + "\n\n";
                                }
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(confirmMessages))
                    {
                        result.Code = "CONFIRM";
                        result.Msg = string.Format(confirmMessages + "删除后将会改变{0}张相关单据的状态，请确认？", countnum.ToString());
                        return result;
                    }
                }

                try
                {
                    if (!dbContext.HasBeginTransaction()) { dbContext.BeginTransaction(); }

                    SqlDbParameters dc = new SqlDbParameters();
                    dc.Add("@OperatorID", SessionManager.EID);
                    dc.Add("@AuditingIDs", string.Join(",", auditings.Select(i => i.AuditingID)));
                    // As in DoStop, this is true only on a call made with skipvalidate true.
                    dc.Add("@NeedChangeBillStatus", skipvalidate);

                    dbContext.Execute("Gp_DeleteAuditingConfig", dc, dbContext.Transaction, null, System.Data.CommandType.StoredProcedure); //更新

                    if (dbContext.HasBeginTransaction()) { dbContext.Commit(); }

                    result.Code = "SUCCESS";
                    result.Msg = string.Format("审核方案：{0}，删除成功！", ("【" + string.Join("】,【", auditings.Select(i => i.AuditingName)) + "】"));
                }
                catch (Exception ex)
                {
                    if (dbContext.HasBeginTransaction()) { dbContext.Rollback(); }

                    Logger.Error(ex);
                    result.Code = "ERROR";
                    result.Msg = string.Format("审核删除失败，请确认后重试！");
                }
            }

            return result;
        }

        #endregion

        #region 审核启用制单人同审核人相同单据，审核方案启用后自动审核消息发送

        /// <summary>
        /// Writes configValue into the Sys_Userconfig row named 'auditmsgsend' inside a
        /// transaction. Errors are logged and not returned, since the method is void.
        /// </summary>
        [WebMethod]
        public void AuditMsgSend(bool configValue)
        {
            //启用制单人同审核人相同单据，审核方案启用后自动审核消息发送
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    if (!dbContext.HasBeginTransaction()) { dbContext.BeginTransaction(); }

                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@value", configValue);

                    string sql = @"UPDATE Sys_Userconfig SET Value=@value WHERE ConfigName='auditmsgsend'";
                    dbContext.Execute(sql, parameters, dbContext.Transaction, null, System.Data.CommandType.Text); //更新  

                    if (dbContext.HasBeginTransaction()) { dbContext.Commit(); }
                    // The cache is cleared only after a successful commit, so the next read of
                    // UserConfigSetting sees the new value. After an exception the cached value is
                    // left as it was.
                    UserConfigSetting.InvalidateCache();
                }
                catch (Exception ex)
                {
                    if (dbContext.HasBeginTransaction()) { dbContext.Rollback(); }
                    Logger.Error("启用审核自动发送消息失败：", ex);
                }
            }
        }

        #endregion

        #region 制单人同审核人相同单据，启用审核方案后自动审核

        /// <summary>
        /// Does the same as AuditMsgSend, but for the row named 'EqMakerAsAutoAudit', which
        /// Initialize reads back through UserConfigSetting.EqMakerAsAutoAudit.
        /// </summary>
        [WebMethod]
        public void EqMakerAsAutoAuditChange(bool configValue)
        {
            //启用制单人同审核人相同单据，审核方案启用后自动审核
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    if (!dbContext.HasBeginTransaction()) { dbContext.BeginTransaction(); }

                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@value", configValue);

                    string sql = @"UPDATE Sys_Userconfig SET Value=@value WHERE ConfigName='EqMakerAsAutoAudit'";
                    dbContext.Execute(sql, parameters, dbContext.Transaction, null, System.Data.CommandType.Text); //更新  

                    if (dbContext.HasBeginTransaction()) { dbContext.Commit(); }
                    // As in AuditMsgSend, the cache is cleared only on the success path, after the
                    // commit.
                    UserConfigSetting.InvalidateCache();
                }
                catch (Exception ex)
                {
                    if (dbContext.HasBeginTransaction()) { dbContext.Rollback(); }
                    Logger.Error("启用制单人同审核人相同单据自动审核通过失败：", ex);
                }
            }
        }

        #endregion

    }
}
