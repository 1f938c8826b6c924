/*
 * Serves a page for editing an existing bill's header fields (date, code, handler, department,
 * contact, alert day, explanation, comment and user-defined index columns) and saves the edit.
 * Initialize reads the page parameters. SetContextValue fills Context with visibility and
 * read-only flags, and a DataSource hash is built from the parameters, the user-defined index row
 * from GetUserDefine and the stored alert day from GetAlertDay. ModifyBill is the web-callable
 * entry: it validates the input and checks the date against the latest accounting period end.
 * BillModify then checks for red-word rows and calls the Web_UpdateBill stored procedure in a
 * transaction, using GetDefineStr to pack the custom fields into one string. Each database helper
 * opens and disposes its own connection.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Caches;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using JalviTec.Standard;
using Galbenia.Web.Ajax;
using Newtonsoft.Json;
using TelriDor;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    /// 修改单据的单据编号和日期的页面
    /// </summary>
    public class BillIndexAuditModifiers : ParamsPagerController<BillIndexAuditModifiersPageParam>
    {
        /// <summary>
        /// Defaults to IocInstance.Log; the setter lets another logger be assigned.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        public override void Initialize()
        {
            base.Initialize();

            var billType = pageParams.BillType;
            long billNumberId = pageParams.BillNumberId;
            // For WLCancelAfterVerification this call also overwrites pageParams.ChargeOffType,
            // which its own readonlyalertday check then reads.
            SetContextValue();

            // Keys are lowercase names the page reads from DataSource; GetUserDefine may later add
            // keys or overwrite these with same-named index-table columns.
            var data = new HashObject();
            data["makername"] = pageParams.MakerName;
            data["billname"] = pageParams.BillName;
            data["sid"] = pageParams.Sid;
            data["bid"] = pageParams.Bid;
            data["dealbid"] = pageParams.DealBid;
            data["billnumberid"] = pageParams.BillNumberId;
            data["billtype"] = pageParams.BillType;
            data["billdate"] = pageParams.BillDate.ToString();
            data["billcode"] = pageParams.BillCode;
            data["eid"] = pageParams.Eid;
            data["efullname"] = pageParams.EFullName;
            data["did"] = pageParams.Did;
            data["dfullname"] = pageParams.DFullName;
            data["linkman"] = pageParams.LinkMan;
            data["linktel"] = pageParams.LinkTel;
            data["linkaddr"] = pageParams.LinkAddr;
            data["fixedeid"] = pageParams.FixedEID;
            data["errdes"] = pageParams.Errdes;
            var tableName = (BillType)billType;

            // User-defined fields load only when the bill type is not NOT_VCHTYPE and has a
            // non-blank user-defined index table; otherwise customControls is still set, as an
            // empty list.
            if (tableName != BillType.NOT_VCHTYPE && !string.IsNullOrWhiteSpace(BillTypeOfTable.GetUserdefineIndexTable(tableName)))
            {
                this.GetUserDefine(pageParams.BillType, pageParams.BillNumberId, data);
            }
            else
            {
                Context["customControls"] = new HashObjectList();
            }

            // Only these bill types show a stored alert day; a value of 9999 from GetAlertDay is
            // passed on as null, so the field shows empty.
            if (new List<int>() { 11, 45, 160, 12, 46, 34, 6, 161, 116, 115, 128, 129, 189, 190, 4, 66, 450, 36, 93,181,312,804,805,806 }.Contains(pageParams.BillType))
            {
                //alertday
                var modifiedAlertDay = GetAlertDay(pageParams.BillNumberId, pageParams.BillType);
                if (modifiedAlertDay == 9999)
                {
                    data["alertday"] = null;
                }
                else
                {
                    data["alertday"] = modifiedAlertDay;
                }
            }
            else
            {
                // Every other type gets null here, even where SetContextValue sets viewAlertDay
                // true (for example 85 or 148, which are in that list but not this one).
                data["alertday"] = null;
            }

            data["explain"] = pageParams.Explain;
            data["comment"] = pageParams.Comment;

            Context["DataSource"] = data;
            // Always true on this page.
            Context["ifedit"] = true;
        }

        /// <summary>
        /// Derives page flags from the bill type alone: alert-day visibility and read-only state,
        /// the pay label, bill-date editability and which department, contact, fixer and error
        /// sections show.
        /// </summary>
        private void SetContextValue()
        {
            Context["billtype"] = pageParams.BillType;
            Context["billnumberid"] = pageParams.BillNumberId;

            if (pageParams.BillType == (int)BillType.WLCancelAfterVerification)
            {
                pageParams.ChargeOffType = GetChargeOffType(pageParams.BillNumberId);
            }
            
            Context["readonlybillcode"] = UserConfigSetting.NoBillCode;
            // Starts true only for 310; the larger list below can only turn it on, and nothing
            // turns it back off.
            Context["viewAlertDay"] = new List<int>() { 310 }.Contains(pageParams.BillType);
            Context["pay"] = "";
            // The bill date is editable only when it is on or after the MonthProcDate setting and
            // the type is neither share-fee bill type.
            Context["isbilldate"] = (pageParams.BillDate >= DateTime.Parse(StypeMonthProcSetting.MonthProcDate) && pageParams.BillType != (int)BillType.SELFMADE_SHAREFEEBILL_VCHTYPE&&pageParams.BillType != (int)BillType.SUBCONTRACT_SHAREFEEBILL_VCHTYPE);

            if (new List<int>() { 12, 46, 11, 85, 45, 160, 148, 149, 141, 93, 167, 168, 172, 116, 115, 181, 212, 213,312,405,450,36,6,34,161,145,151,150,84,170,128,129, 404,804,805,806 }.Contains(pageParams.BillType))
            {
                Context["viewAlertDay"] = true;
            }
            // The first matching list sets the label, and types in no list keep the empty string
            // set above.
            if (new List<int>() { 6, 34, 161, 145, 151, 150, 84,170,128,129,404,804,805,806 }.Contains(pageParams.BillType))
            {
                Context["pay"] = "付";
            }
            else if (new List<int>() { 36, 450 }.Contains(pageParams.BillType))
            {
                Context["pay"] = "收付";
            }
            else if (new List<int>() { 11, 45, 160, 141, 12, 46, 116, 115, 148, 149, 93, 85, 167, 168, 172, 181, 213, 212,312,405}.Contains(pageParams.BillType))
            {
                Context["pay"] = "收";
            }
            Context["readonlyalertday"] = false;
            // The list holds int? so a null ChargeOffType simply does not match; for other bill
            // types ChargeOffType is not read from the database here.
            if (new List<int?>() { 0, 1 }.Contains(pageParams.ChargeOffType) && pageParams.BillType == (int)BillType.WLCancelAfterVerification)
            {
                Context["readonlyalertday"] = true;
            }
            // All section flags reset to false, then at most one branch turns a set on; the
            // 169–175 group and 172 turn on the same four flags.
            Context["viewDepartMent"] = false;
            Context["viewLink"] = false;
            Context["viewFixer"] = false;
            Context["viewLinkAddr"] = false;
            Context["viewErrorMsg"] = false;
            if (new List<int>() { 165, 167, 168, 171 }.Contains(pageParams.BillType))
            {
                Context["viewDepartMent"] = true;
                Context["viewLink"] = true;
                Context["viewLinkAddr"] = true;
            }
            else if (new List<int>() { 169, 170, 173, 174, 175 }.Contains(pageParams.BillType))
            {
                Context["viewDepartMent"] = true;
                Context["viewLink"] = true;
                Context["viewLinkAddr"] = true;
                Context["viewFixer"] = true;
            }
            else if (new List<int>() { 172 }.Contains(pageParams.BillType))
            {
                Context["viewDepartMent"] = true;
                Context["viewLink"] = true;
                Context["viewLinkAddr"] = true;
                Context["viewFixer"] = true;
            }
            else if (new List<int>() { 166 }.Contains(pageParams.BillType))
            {
                Context["viewDepartMent"] = true;
                Context["viewFixer"] = true;
                Context["viewErrorMsg"] = true;
            }
        }

        /// <summary>
        /// Runs two queries on one connection. The first lists the header (DetailPart=0)
        /// user-defined columns shown for this bill type, with ColumnID at most 137, in show order
        /// and with the billdiy_ prefix stripped, into customControls. The second reads the type's
        /// UserDefineIndexTable name. When that name is not empty, it runs dynamic SQL for this
        /// bill's row, adding full names for UD26–UD30 from Bas_Employee, Bas_PType, Bas_BType,
        /// Bas_Department and Bas_Stock. Every column of the first row is copied into data, and
        /// when there is no row data is left unchanged.
        /// </summary>
        private void GetUserDefine(int billtype, long BillNumberID, IHashObject data)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var sql = @"select uf.SelectorGroup,scr.FromColumn,scr.FromField,uf.DisplayName,uf.DefaultValue,uf.IsNullable,replace(ufName.ColumnName,'billdiy_','') as ColumnName,uf.IsMustInput,uf.IsTextSelector,uf.IsReadOnly,uf.DataTypeID From Sys_Column_ConfigMoudle scc 
left join  Sys_Column_UserDefine uf ON uf.ConfigModuleID = scc.ConfigModuleID  
LEFT JOIN Sys_Column_UserDefineDisplayName ufName ON uf.ColumnID= ufName.ColumnID 
LEFT JOIN Sys_Column_RelativeBaseInfo scr ON uf.FromColumnID=scr.FromColumnID
where scc.BillType=@billtype and scc.DetailPart=0 and uf.IsDisplay=1 and uf.ColumnID<=137 order by uf.showorder";
                var param = new SqlDbParameters();
                param.Add("@billtype", billtype);
                Context["customControls"] = db.Select(sql, param);

                sql = @"declare @indexdefine nvarchar(200),@sql nvarchar(max)
select @indexdefine = UserDefineIndexTable from Sys_BillName where BillType = @billtype
if ISNULL(@indexdefine, '') != ''

    begin
        set @sql = 'select bt.*,e.FullName as ud26name,p.FullName as ud27name,b.FullName as ud28name,d.FullName as ud29name, k.FullName as ud30name from ' + @indexdefine + ' bt left join Bas_Employee e on bt.UD26=e.EID left join Bas_PType p on bt.UD27=p.PID
left join Bas_BType b on bt.UD28=b.BID left join Bas_Department d on bt.UD29=d.DID left join Bas_Stock k on bt.UD30=k.KID where billnumberid=@billnumberid and billtype=@billtype';
                EXEC SP_EXECUTESQL @sql,N'@billnumberid INT,@billtype INT',@billnumberid,@billtype
                end";
                // The same parameter set is reused, so @billtype is already present; the batch
                // forwards both values to SP_EXECUTESQL.
                param.Add("@billnumberid", BillNumberID);
                var result = db.SelectFirstRow(sql, param);
                if (result != null)
                {
                    foreach (var r in result.Keys)
                    {
                        data[r] = result[r];
                    }
                }
            }
        }

        /// <summary>
        /// Reads ChargeOffType for bill type 450 with this number; QueryFirstOrDefault&lt;int&gt;
        /// yields 0 when no row exists, which the readonlyalertday check treats the same as a
        /// stored 0.
        /// </summary>
        private int GetChargeOffType(long BillNumberID)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var sql = @"SELECT ChargeOffType FROM Bill_ARAPIndex WHERE BillType=450 AND BillNumberId=@BillNumberID";
                var param = new SqlDbParameters();
                param.Add("@BillNumberID", BillNumberID);
                return db.QueryFirstOrDefault<int>(sql, param);
            }
        }

        /// <summary>
        /// First looks up the type's index table, accepting only the seven listed tables, then
        /// reads AlertDay from that table for this bill. The int result is widened to decimal, and
        /// a missing row gives 0.
        /// </summary>
        private decimal GetAlertDay(long BillNumberID,int BillType)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {

                var sql = @"SELECT IndexTable FROM dbo.Sys_BillName WHERE BillType=@BillType AND IndexTable IN('Bill_ARAPIndex','Bill_BuyIndex','Bill_FundIndex','Bill_SaleIndex','Bill_VIPChargeIndex','Bill_SubcontractIndex','Bill_SubcontractShareFeeIndex')";
                var param = new SqlDbParameters();
                param.Add("@BillType", BillType);
                string indexTable= db.QueryFirstOrDefault<string>(sql, param);
                // Reuses the set that already holds @BillType, which the second query also filters
                // on.
                param.Add("@BillNumberID", BillNumberID);
                return (decimal)db.QueryFirstOrDefault<int>($"SELECT AlertDay FROM {indexTable} WHERE BillNumberID= @BillNumberID AND BillType =@BillType", param);
            }
        }

        /// <summary>
        /// Checks run in order (date, code, handler Eid &gt; 0, date not beyond the latest period
        /// end), and each failure returns a Failed result instead of throwing. Only a null argument
        /// throws. A null result from BillModify is logged and reported as failure. Other
        /// exceptions are logged and their error id, when Logger.Error returns one, is added to the
        /// message.
        /// </summary>
        [WebMethod]
        [BillOperationLog(BillOperationType.Modify)]
        public BillResultOutput ModifyBill(BillIndexAuditModifiersPageParam BillModifyParamsInput)
        {
            if (BillModifyParamsInput == null)
            {
                throw new NullReferenceException(nameof(BillModifyParamsInput));
            }
            if (string.IsNullOrEmpty(BillModifyParamsInput.BillDate.ToShortDateString()))
            {
                return BillResultOutput.Failed("输入的新日期不能为空！");
            }
            if (string.IsNullOrEmpty(BillModifyParamsInput.BillCode))
            {
                return BillResultOutput.Failed("输入的单据编号不能为空！");
            }
            if (BillModifyParamsInput.Eid <= 0)
            {
                return BillResultOutput.Failed("输入的经手人不能为空！");
            }
            // The bound is the MAX(FEnd) string parsed as a date: a bill dated on the last period
            // end passes, and one a day later fails.
            if (BillModifyParamsInput.BillDate > DateTime.Parse(GetAcPeriodMaxDate()))
            {
                return BillResultOutput.Failed("单据日期不在设置的会计期间内，请在“系统管理→其他→会计期间维护”中（换行）通过点击【增加最大年度】进行最新会计期间的设置！");
            }
            try
            {
                var result = BillModify(BillModifyParamsInput);
                if (result != null)
                {
                    return new BillResultOutput(result);
                }
                else
                {
                    Logger.Error("修改单据失败，billcode：" + BillModifyParamsInput.BillCode);
                    return BillResultOutput.Failed("修改单据失败！");
                }
            }
            catch (BillHandleResultException ex)
            {
                Logger.Error(BillModifyParamsInput.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // Logger.Error returns an id string; an empty one leaves it out of the message.
                string errorLogId = Logger.Error("修改单据异常，billcode：" + BillModifyParamsInput.BillCode, ex);
                return BillResultOutput.Failed("修改单据失败！" + (!string.IsNullOrEmpty(errorLogId) ? "异常ID：" + errorLogId : string.Empty));
            }
        }

        /// <summary>
        /// 获取会计期间的最大时间
        /// </summary>
        /// <returns></returns>
        private string GetAcPeriodMaxDate()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    var sql = "SELECT MAX(FEnd) EndDate FROM dbo.Ac_Period";
                    return db.ExecuteScalar<string>(sql);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// 拼接自定义列字符串
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private string GetDefineStr(HashObject obj)
        {
            string definestr = "";
            if (obj == null)
                return definestr;

            bool issave = false; //是否进数据库修改
            foreach (var k in obj.Keys.Where(t => t.IndexOf("billdiyfullname") < 0))
            {
                if (!string.IsNullOrEmpty(obj.GetValue<string>(k)))
                {
                    // Single quotes in the value are doubled before it is wrapped in N'…'.
                    definestr += k + "=N'" + obj.GetValue<string>(k).Replace("'", "''") + "'>";
                    // A non-empty value marks the string worth saving if its number is below 26,
                    // or if it is not "0"; so {ud27:"0"} alone returns "".
                    if (Convert.ToInt32(k.Replace("ud", "")) < 26 || obj.GetValue<string>(k) != "0")
                    {
                        issave = true;
                    }
                }
                else
                {
                    // Empty values become null for ud16–ud25 and an empty string for all other
                    // numbers.
                    if (Convert.ToInt32(k.Replace("ud", "")) < 16 || Convert.ToInt32(k.Replace("ud", "")) > 25)
                    {
                        definestr += k + "=''>";
                    }
                    else
                    {
                        definestr += k + "=null>";
                    }
                }
            }

            if (!issave)
            {
                return "";
            }

            // Only the trailing separator is removed, since the string never starts with '>'.
            return definestr.Trim('>');
        }

        /// <summary>
        /// 调用数据库修改单据标题
        /// </summary>
        /// <param name="BillModifyParamsInput"></param>
        /// <returns></returns>
        private BillHandleResult BillModify(BillIndexAuditModifiersPageParam BillModifyParamsInput)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    var sql = $"SELECT 1 FROM {BillIndexHelper.GetIndexTableName((BillType)BillModifyParamsInput.BillType)} WHERE BillCode = @billcode";
                    var redsql = sql + $" FROM {BillIndexHelper.GetIndexTableName((BillType)BillModifyParamsInput.BillType)}";
   
                    if (BillModifyParamsInput.BillNumberId > 0)
                    {
                        sql += " AND BillNumberID = @billnumberid";
                        redsql = sql;
                    }
                    // Whatever was assigned before, redsql ends up as the bill-code query plus the
                    // RedWord filter.
                    redsql = sql;
                    redsql += " AND RedWord <> 0";
                    // A non-null row means a red-word record exists for this code (and number when
                    // it is above 0); that blocks the edit unless BillCodeAllowRepeat is on.
                    var redsqlcount = db.QueryFirstOrDefault(redsql, new { billcode = BillModifyParamsInput.BillCode, billnumberid = BillModifyParamsInput.BillNumberId });
                    db.QueryFirstOrDefault(sql, new { billcode = BillModifyParamsInput.BillCode, billnumberid = BillModifyParamsInput.BillNumberId });
                    //根据需求如果没配置可以进入
                    BillHandleResultException.ThrowError(redsqlcount != null && !UserConfigSetting.BillCodeAllowRepeat, $"该单据被红冲了不能修改");
                    db.BeginTransaction();
                    int intReturn = 0;
                    string strMsg = string.Empty;
                    var param = new SqlDbParameters();
                    param.Add("@OperatorID", SessionManager.EID);
                    param.Add("@BillNumberId", BillModifyParamsInput.BillNumberId);
                    param.Add("@BillDate", BillModifyParamsInput.BillDate);
                    param.Add("@BillCode", BillModifyParamsInput.BillCode);
                    param.Add("@EID", BillModifyParamsInput.Eid);
                    param.Add("@Explain", BillModifyParamsInput.Explain);
                    param.Add("@Comment", BillModifyParamsInput.Comment);
                    param.Add("@AlertDay", BillModifyParamsInput.AlertDay);
                    param.Add("@DID", BillModifyParamsInput.Did);
                    param.Add("@Linkman", BillModifyParamsInput.LinkMan);
                    param.Add("@Linktel", BillModifyParamsInput.LinkTel);
                    param.Add("@Linkaddr", BillModifyParamsInput.LinkAddr);
                    param.Add("@Wxman", BillModifyParamsInput.Wxman);
                    param.Add("@Errdes", BillModifyParamsInput.Errdes);
                    param.Add("@BillType", BillModifyParamsInput.BillType);
                    param.Add("@SID", BillModifyParamsInput.Sid);
                    param.Add("@Monthmodifyday", BillModifyParamsInput.Monthmodifyday);
                    // An empty string here means GetDefineStr found no custom value worth saving.
                    param.Add("@custormstr", GetDefineStr(BillModifyParamsInput.CustomObj));
                    // Both output parameters are read back through param.Get after the procedure
                    // runs.
                    param.Add("@intReturn", intReturn, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
                    param.Add("@strMsg", strMsg, System.Data.DbType.String, System.Data.ParameterDirection.Output);

                    db.Execute("Web_UpdateBill", param, db.Transaction, commandType: System.Data.CommandType.StoredProcedure);
                    intReturn = param.Get<int>("@intReturn");
                    strMsg = param.Get<string>("@strMsg");
                    // A negative return code means the procedure refused the change; throwing
                    // sends strMsg to the catch that rolls back.
                    if (intReturn < 0)
                    {
                        Logger.Error($"{intReturn}【{strMsg}】");
                        BillHandleResultException.ThrowError(true, $"【{strMsg}】");
                    }
                    db.Commit();
                    return new BillHandleResult()
                    {
                        BillNumberid = BillModifyParamsInput.BillNumberId,
                        Type = MsgType.WithOk,
                        Message = "修改单据成功！",
                    };

                }
                catch (BillHandleResultException ex)
                {
                    db.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    db.Rollback();
                    throw ex;
                }
            }
        }
    }
}
