/*
 * Saves and reads the 32 user-defined fields attached to a bill's header, its detail lines and, in
 * one save overload, its fee lines, using stored procedures plus one direct DELETE, all run on a
 * database context the caller supplies. A save sends the header as 34 named parameters. It then
 * groups detail lines by InOrOut value, drops lines whose fields all count as empty, and sends
 * each group as a DataTable along with its InOrOut value. The fee overload sends fee lines as one
 * table, or deletes the stored ones when no list is given. Each write passes the context's current
 * transaction, so the caller decides whether to commit or roll back. Reading queries the header
 * and the detail lines of kinds 0 and 1, then assigns them by reflection to two properties on a
 * target object.
 */
using AutoMapper;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.BillPublicService.UserDefine
{
    /// <summary>
    /// Two CustomColumnsSave overloads write data and two Get methods read it. Every database call
    /// goes through the IDbContext argument of the method being called, not through anything stored
    /// on the instance. The private doCheck helpers decide which lines count as empty and are left
    /// out of the tables.
    /// </summary>
    public class BillUserDefineManager : IBillUserDefineManager
    {
        #region internal parts
        /// <summary>
        /// Assigned once in the constructor and never reassigned afterwards.
        /// </summary>
        private ITelriDorSession session;

        /// <summary>
        /// The logger defaults to the shared container instance and can be replaced through the
        /// setter.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// The session is only stored here and is not read by the methods shown.
        /// </summary>
        public BillUserDefineManager(ITelriDorSession session)
        {
            // The constructor does not check for null, so a null session is accepted and stored as
            // is.
            this.session = session;

        }
        #endregion 

        #region 保存自定义Index、Detail
        /// <summary>
        /// 单据自定义录入保存
        /// </summary>
        /// <param name="billnumberid">单据ID</param>
        /// <param name="billtype">单据类型</param>
        /// <param name="index">单据自定义录入表头</param>
        /// <param name="details">单据自定义录入表体</param>
        public void CustomColumnsSave(long billnumberid, int billtype, UserDefineBillIndexEntity index, List<UserDefineBillDetailEntity> details,IDbContext IDbContext)
        {
            // This stays 0 if the header is skipped, so the -5 check below can only fire after an
            // actual call.
            int result = 0;
            #region 自定义表头
            // A null header skips the header save entirely and leaves any stored header fields
            // untouched.
            if (index != null)
            {
                // This try covers the date parse, every parameter and the procedure call. Any
                // exception from them is logged and then replaced by one generic header message,
                // so the caller's text does not say which step failed.
                try
                {
                    // A fresh parameter set is built for the header call and is not shared with
                    // the detail calls below.
                    var param = new SqlDbParameters();
                    // Field 32 is normalised to a yyyy-MM-dd date string, and empty becomes null.
                    // For example, "2020/3/7 10:15" is stored as "2020-03-07". DateTime.Parse uses
                    // the current culture, and unparsable text throws. Inside this try block that
                    // exception becomes the user-facing header error.
                    index.BillDIY_Ud32 = string.IsNullOrEmpty(index.BillDIY_Ud32) ? null : DateTime.Parse(index.BillDIY_Ud32).ToString("yyyy-MM-dd");
                    // The bill number and type come straight from the method arguments, not from
                    // the header entity. Fields 1 to 32 follow with one named parameter each,
                    // passed unchanged apart from field 32, which was normalised above.
                    param.Add("@BillnumberId", billnumberid);
                    param.Add("@BillType", billtype);
                    param.Add("@BillDIY_Ud1", index.BillDIY_Ud1);
                    param.Add("@BillDIY_Ud2", index.BillDIY_Ud2);
                    param.Add("@BillDIY_Ud3", index.BillDIY_Ud3);
                    param.Add("@BillDIY_Ud4", index.BillDIY_Ud4);
                    param.Add("@BillDIY_Ud5", index.BillDIY_Ud5);
                    param.Add("@BillDIY_Ud6", index.BillDIY_Ud6);
                    param.Add("@BillDIY_Ud7", index.BillDIY_Ud7);
                    param.Add("@BillDIY_Ud8", index.BillDIY_Ud8);
                    param.Add("@BillDIY_Ud9", index.BillDIY_Ud9);
                    param.Add("@BillDIY_Ud10", index.BillDIY_Ud10);
                    param.Add("@BillDIY_Ud11", index.BillDIY_Ud11);
                    param.Add("@BillDIY_Ud12", index.BillDIY_Ud12);
                    param.Add("@BillDIY_Ud13", index.BillDIY_Ud13);
                    param.Add("@BillDIY_Ud14", index.BillDIY_Ud14);
                    param.Add("@BillDIY_Ud15", index.BillDIY_Ud15);
                    param.Add("@BillDIY_Ud16", index.BillDIY_Ud16);
                    param.Add("@BillDIY_Ud17", index.BillDIY_Ud17);
                    param.Add("@BillDIY_Ud18", index.BillDIY_Ud18);
                    param.Add("@BillDIY_Ud19", index.BillDIY_Ud19);
                    param.Add("@BillDIY_Ud20", index.BillDIY_Ud20);
                    param.Add("@BillDIY_Ud21", index.BillDIY_Ud21);
                    param.Add("@BillDIY_Ud22", index.BillDIY_Ud22);
                    param.Add("@BillDIY_Ud23", index.BillDIY_Ud23);
                    param.Add("@BillDIY_Ud24", index.BillDIY_Ud24);
                    param.Add("@BillDIY_Ud25", index.BillDIY_Ud25);
                    param.Add("@BillDIY_Ud26", index.BillDIY_Ud26);
                    param.Add("@BillDIY_Ud27", index.BillDIY_Ud27);
                    param.Add("@BillDIY_Ud28", index.BillDIY_Ud28);
                    param.Add("@BillDIY_Ud29", index.BillDIY_Ud29);
                    param.Add("@BillDIY_Ud30", index.BillDIY_Ud30);
                    param.Add("@BillDIY_Ud31", index.BillDIY_Ud31);
                    param.Add("@BillDIY_Ud32", index.BillDIY_Ud32);
                    // The header call runs inside the caller's transaction, so rolling back that
                    // transaction also discards this write.
                    result = IDbContext.Execute("GP_InsertCustom_BillIndex",param, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                }
                catch (Exception ex) {                    
                    // The full exception, stack trace included, is logged here before the generic
                    // message replaces it. This log entry is the only record of the real cause.
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "单据自定义表头保存失败，请确认后重试！");
                }
                // A return value of -5 from the procedure is treated as failure even though no
                // exception was thrown. Any other value, including 0, is accepted.
                if (result == -5)
                {                  
                    // This check sits outside the try, so the error it raises is not caught and
                    // re-wrapped by the catch above.
                    BillHandleResultException.ThrowError(true, "单据自定义表头保存失败，请确认后重试！");
                }
            }
            #endregion

            #region 自定义表体
            // A null detail list skips all detail calls. Lines of a kind that is absent from the
            // list are also left untouched.
            if (details != null)
            {
                //字段Check（基础字段及自定义字段）
                string[] columns = new string[] { "ID", "InOrOut", "BillDIY_Ud1", "BillDIY_Ud2", "BillDIY_Ud3", "BillDIY_Ud4",
                        "BillDIY_Ud5", "BillDIY_Ud6", "BillDIY_Ud7", "BillDIY_Ud8", "BillDIY_Ud9", "BillDIY_Ud10", "BillDIY_Ud11", "BillDIY_Ud12", "BillDIY_Ud13",
                        "BillDIY_Ud14","BillDIY_Ud15","BillDIY_Ud16","BillDIY_Ud17","BillDIY_Ud18","BillDIY_Ud19","BillDIY_Ud20",
                        "BillDIY_Ud21","BillDIY_Ud22","BillDIY_Ud23","BillDIY_Ud24","BillDIY_Ud25","BillDIY_Ud26","BillDIY_Ud27","BillDIY_Ud28","BillDIY_Ud29",
                        "BillDIY_Ud30","BillDIY_Ud31","BillDIY_Ud32"};
                // Columns are added without a type, so each value is held as a string in the
                // DataTable.
                DataTable dt = new DataTable();
                // The DataTable gets 34 columns in the order of the array: ID, InOrOut, then
                // fields 1 to 32. Every detail row in this method uses this one schema.
                foreach (string cl in columns)
                {
                    dt.Columns.Add(cl);
                }
                // All the detail calls share this variable. Each call overwrites it, and it is
                // compared with -5 straight after that call, before the next group is built.
                int result2 = 0;
                // Detail lines are saved in separate procedure calls per InOrOut value: 0, then 1,
                // then 2. Each call gets only the rows of its own kind together with that kind as
                // @InorOut. Lines with any other InOrOut value are never saved.
                var ml = details.Where(item => item.InOrOut == 0);
                // The procedure is called only when at least one line of this kind exists, even if
                // all of those lines turn out empty. In that case the call is made with a table
                // that has no rows.
                if (ml != null && ml.Count() > 0)
                {
                    // ml is a deferred Where query. Count() already walked details once, and this
                    // loop filters the list again, so details must not change between the two
                    // passes.
                    foreach (var item in ml)
                    {
                        DataRow dr = dt.NewRow();
                        // The empty-line check runs before any field is copied. A skipped line
                        // still allocated a row above, but that row is never added to the table.
                        var checkanything = doCheckUserDefineDetail(item);
                        if (checkanything == null) continue;

                        // The date normalisation writes back into the caller's entity, not just
                        // into the row. It sits outside the try block, so an unparsable date
                        // surfaces as a raw FormatException rather than the readable save error.
                        item.BillDIY_Ud32 = string.IsNullOrEmpty(item.BillDIY_Ud32) ? null : DateTime.Parse(item.BillDIY_Ud32).ToString("yyyy-MM-dd");
                        // ID carries the client-side row index so the procedure can match each
                        // stored row to its detail line. Skipped empty lines leave gaps in these
                        // IDs.
                        dr["ID"] = item.__RowIndex;
                        // The InOrOut cell holds this group's constant rather than a value copied
                        // from the item. Because of the filter, the two are equal for every row in
                        // this loop.
                        dr["InOrOut"] = 0;                        
                        // Fields 1 to 31 are copied as they are, with no trimming or conversion
                        // beyond what the untyped string columns do when a value is assigned.
                        dr["BillDIY_Ud1"] = item.BillDIY_Ud1;
                        dr["BillDIY_Ud2"] = item.BillDIY_Ud2;
                        dr["BillDIY_Ud3"] = item.BillDIY_Ud3;
                        dr["BillDIY_Ud4"] = item.BillDIY_Ud4;
                        dr["BillDIY_Ud5"] = item.BillDIY_Ud5;
                        dr["BillDIY_Ud6"] = item.BillDIY_Ud6;
                        dr["BillDIY_Ud7"] = item.BillDIY_Ud7;
                        dr["BillDIY_Ud8"] = item.BillDIY_Ud8;
                        dr["BillDIY_Ud9"] = item.BillDIY_Ud9;
                        dr["BillDIY_Ud10"] = item.BillDIY_Ud10;
                        dr["BillDIY_Ud11"] = item.BillDIY_Ud11;
                        dr["BillDIY_Ud12"] = item.BillDIY_Ud12;
                        dr["BillDIY_Ud13"] = item.BillDIY_Ud13;
                        dr["BillDIY_Ud14"] = item.BillDIY_Ud14;
                        dr["BillDIY_Ud15"] = item.BillDIY_Ud15;
                        dr["BillDIY_Ud16"] = item.BillDIY_Ud16;
                        dr["BillDIY_Ud17"] = item.BillDIY_Ud17;
                        dr["BillDIY_Ud18"] = item.BillDIY_Ud18;
                        dr["BillDIY_Ud19"] = item.BillDIY_Ud19;
                        dr["BillDIY_Ud20"] = item.BillDIY_Ud20;
                        dr["BillDIY_Ud21"] = item.BillDIY_Ud21;
                        dr["BillDIY_Ud22"] = item.BillDIY_Ud22;
                        dr["BillDIY_Ud23"] = item.BillDIY_Ud23;
                        dr["BillDIY_Ud24"] = item.BillDIY_Ud24;
                        dr["BillDIY_Ud25"] = item.BillDIY_Ud25;
                        dr["BillDIY_Ud26"] = item.BillDIY_Ud26;
                        dr["BillDIY_Ud27"] = item.BillDIY_Ud27;
                        dr["BillDIY_Ud28"] = item.BillDIY_Ud28;
                        dr["BillDIY_Ud29"] = item.BillDIY_Ud29;
                        dr["BillDIY_Ud30"] = item.BillDIY_Ud30;
                        dr["BillDIY_Ud31"] = item.BillDIY_Ud31;
                        dr["BillDIY_Ud32"] = item.BillDIY_Ud32;                        
                        // The row joins the table only after every cell is set, so a row that was
                        // created but skipped never shows up in @tb.
                        dt.Rows.Add(dr);
                    }
                    // Only the parameter building and the procedure call are inside this try. The
                    // rows were built before it, so an error while building them does not reach
                    // this catch.
                    try
                    {
                        SqlDbParameters param = new SqlDbParameters();
                        param.Add("@BillnumberId", billnumberid);
                        param.Add("@BillType", billtype);
                        // The whole table goes to the procedure as @tb, including the ID and
                        // InOrOut columns, along with the bill number and type as separate
                        // parameters.
                        param.Add("@tb", dt);
                        param.Add("@InorOut", 0);
                        // The call runs under the caller's transaction, like the header call, so
                        // the header and all detail groups succeed or roll back together at the
                        // caller's choice.
                        result2 = IDbContext.Execute("GP_InsertCustom_BillDetail", param, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    }
                    catch (Exception e)
                    {
                        // The exception is logged before the message is built, so the stack trace
                        // survives even though only e.Message is placed in the text for the user.
                        Logger.Error(e);
                        // Here the database message is appended to the user-facing error. The
                        // kind-1 branch below shows only the generic text.
                        BillHandleResultException.ThrowError(true, string.Format("单据自定义表体保存失败！失败原因：{0}", e.Message));
                    }
                    if (result2 == -5)
                    {                        
                        // A -5 result comes with no exception, so there is no reason to append and
                        // the generic detail text is used.
                        BillHandleResultException.ThrowError(true, "单据自定义表体保存失败，请确认后重试！");
                    }
                }

                // Kind 1 lines are chosen the same way. The DataTable from kind 0 is reused, with
                // the same 34 columns.
                var lf = details.Where(item => item.InOrOut == 1);
                if (lf != null && lf.Count() > 0)
                {
                    // The same table is reused for the next kind of line. It is cleared first so
                    // that rows from the previous call are not sent again with the wrong @InorOut.
                    dt.Clear();
                    // Unlike the kind 0 and kind 2 loops, this one creates the DataRow only after
                    // the empty check, so a skipped line creates no row at all.
                    foreach (var item in lf)
                    {
                        var checkanything = doCheckUserDefineDetail(item);
                        if (checkanything == null) continue;

                        // As in kind 0, field 32 is rewritten on the caller's entity before it is
                        // copied into the row, and a text that cannot be parsed throws here,
                        // outside the try.
                        item.BillDIY_Ud32 = string.IsNullOrEmpty(item.BillDIY_Ud32) ? null : DateTime.Parse(item.BillDIY_Ud32).ToString("yyyy-MM-dd");
                        DataRow dr = dt.NewRow();
                        dr["ID"] = item.__RowIndex;
                        // The constant 1 marks every row in this table as kind 1, matching the
                        // filter above.
                        dr["InOrOut"] = 1;
                        dr["BillDIY_Ud1"] = item.BillDIY_Ud1;
                        dr["BillDIY_Ud2"] = item.BillDIY_Ud2;
                        dr["BillDIY_Ud3"] = item.BillDIY_Ud3;
                        dr["BillDIY_Ud4"] = item.BillDIY_Ud4;
                        dr["BillDIY_Ud5"] = item.BillDIY_Ud5;
                        dr["BillDIY_Ud6"] = item.BillDIY_Ud6;
                        dr["BillDIY_Ud7"] = item.BillDIY_Ud7;
                        dr["BillDIY_Ud8"] = item.BillDIY_Ud8;
                        dr["BillDIY_Ud9"] = item.BillDIY_Ud9;
                        dr["BillDIY_Ud10"] = item.BillDIY_Ud10;
                        dr["BillDIY_Ud11"] = item.BillDIY_Ud11;
                        dr["BillDIY_Ud12"] = item.BillDIY_Ud12;
                        dr["BillDIY_Ud13"] = item.BillDIY_Ud13;
                        dr["BillDIY_Ud14"] = item.BillDIY_Ud14;
                        dr["BillDIY_Ud15"] = item.BillDIY_Ud15;
                        dr["BillDIY_Ud16"] = item.BillDIY_Ud16;
                        dr["BillDIY_Ud17"] = item.BillDIY_Ud17;
                        dr["BillDIY_Ud18"] = item.BillDIY_Ud18;
                        dr["BillDIY_Ud19"] = item.BillDIY_Ud19;
                        dr["BillDIY_Ud20"] = item.BillDIY_Ud20;
                        dr["BillDIY_Ud21"] = item.BillDIY_Ud21;
                        dr["BillDIY_Ud22"] = item.BillDIY_Ud22;
                        dr["BillDIY_Ud23"] = item.BillDIY_Ud23;
                        dr["BillDIY_Ud24"] = item.BillDIY_Ud24;
                        dr["BillDIY_Ud25"] = item.BillDIY_Ud25;
                        dr["BillDIY_Ud26"] = item.BillDIY_Ud26;
                        dr["BillDIY_Ud27"] = item.BillDIY_Ud27;
                        dr["BillDIY_Ud28"] = item.BillDIY_Ud28;
                        dr["BillDIY_Ud29"] = item.BillDIY_Ud29;
                        dr["BillDIY_Ud30"] = item.BillDIY_Ud30;
                        dr["BillDIY_Ud31"] = item.BillDIY_Ud31;
                        dr["BillDIY_Ud32"] = item.BillDIY_Ud32;                        
                        dt.Rows.Add(dr);
                    }
                    // This call sends the cleared table, holding only kind 1 rows, and passes 1 as
                    // @InorOut.
                    try
                    {
                        SqlDbParameters param = new SqlDbParameters();
                        param.Add("@BillnumberId", billnumberid);
                        param.Add("@BillType", billtype);
                        param.Add("@tb", dt);
                        param.Add("@InorOut", 1);
                        result2 = IDbContext.Execute("GP_InsertCustom_BillDetail", param, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    }
                    catch (Exception e)
                    {
                        // Only this log entry keeps the database's message for a kind 1 failure.
                        Logger.Error(e);
                        BillHandleResultException.ThrowError(true, "单据自定义表体保存失败，请确认后重试！");
                    }
                    // result2 now holds the kind 1 result alone, because this call overwrote the
                    // kind 0 value.
                    if (result2 == -5)
                    {
                        
                        BillHandleResultException.ThrowError(true, "单据自定义表体保存失败，请确认后重试！");
                    }
                }

                // Kind 2 lines are saved only by this overload. The fee-line overload handles
                // kinds 0 and 1, so kind 2 lines passed to it are not written.
                var bzf = details.Where(item => item.InOrOut == 2);
                if (bzf != null && bzf.Count() > 0)
                {
                    // Clearing keeps inbound and outbound rows out of the call for kind 2.
                    dt.Clear();
                    foreach (var item in bzf)
                    {
                        // As in kind 0, the row is created before the empty check, and a line
                        // found empty leaves it unused.
                        DataRow dr = dt.NewRow();
                        var checkanything = doCheckUserDefineDetail(item);
                        if (checkanything == null) continue;

                        item.BillDIY_Ud32 = string.IsNullOrEmpty(item.BillDIY_Ud32) ? null : DateTime.Parse(item.BillDIY_Ud32).ToString("yyyy-MM-dd");
                        dr["ID"] = item.__RowIndex;
                        // The constant 2 tags each row of this last group. Any line whose InOrOut
                        // is not 0, 1 or 2 matched none of the three filters and was never sent.
                        dr["InOrOut"] = 2;
                        dr["BillDIY_Ud1"] = item.BillDIY_Ud1;
                        dr["BillDIY_Ud2"] = item.BillDIY_Ud2;
                        dr["BillDIY_Ud3"] = item.BillDIY_Ud3;
                        dr["BillDIY_Ud4"] = item.BillDIY_Ud4;
                        dr["BillDIY_Ud5"] = item.BillDIY_Ud5;
                        dr["BillDIY_Ud6"] = item.BillDIY_Ud6;
                        dr["BillDIY_Ud7"] = item.BillDIY_Ud7;
                        dr["BillDIY_Ud8"] = item.BillDIY_Ud8;
                        dr["BillDIY_Ud9"] = item.BillDIY_Ud9;
                        dr["BillDIY_Ud10"] = item.BillDIY_Ud10;
                        dr["BillDIY_Ud11"] = item.BillDIY_Ud11;
                        dr["BillDIY_Ud12"] = item.BillDIY_Ud12;
                        dr["BillDIY_Ud13"] = item.BillDIY_Ud13;
                        dr["BillDIY_Ud14"] = item.BillDIY_Ud14;
                        dr["BillDIY_Ud15"] = item.BillDIY_Ud15;
                        dr["BillDIY_Ud16"] = item.BillDIY_Ud16;
                        dr["BillDIY_Ud17"] = item.BillDIY_Ud17;
                        dr["BillDIY_Ud18"] = item.BillDIY_Ud18;
                        dr["BillDIY_Ud19"] = item.BillDIY_Ud19;
                        dr["BillDIY_Ud20"] = item.BillDIY_Ud20;
                        dr["BillDIY_Ud21"] = item.BillDIY_Ud21;
                        dr["BillDIY_Ud22"] = item.BillDIY_Ud22;
                        dr["BillDIY_Ud23"] = item.BillDIY_Ud23;
                        dr["BillDIY_Ud24"] = item.BillDIY_Ud24;
                        dr["BillDIY_Ud25"] = item.BillDIY_Ud25;
                        dr["BillDIY_Ud26"] = item.BillDIY_Ud26;
                        dr["BillDIY_Ud27"] = item.BillDIY_Ud27;
                        dr["BillDIY_Ud28"] = item.BillDIY_Ud28;
                        dr["BillDIY_Ud29"] = item.BillDIY_Ud29;
                        dr["BillDIY_Ud30"] = item.BillDIY_Ud30;
                        dr["BillDIY_Ud31"] = item.BillDIY_Ud31;
                        dr["BillDIY_Ud32"] = item.BillDIY_Ud32;
                        dt.Rows.Add(dr);
                    }
                    try
                    {
                        SqlDbParameters param = new SqlDbParameters();
                        param.Add("@BillnumberId", billnumberid);
                        param.Add("@BillType", billtype);
                        param.Add("@tb", dt);
                        param.Add("@InorOut", 2);
                        // This is the last detail call. If all three groups are absent from the
                        // list, the detail procedure is not called at all, even though details is
                        // not null.
                        result2 = IDbContext.Execute("GP_InsertCustom_BillDetail", param, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e);
                        // Like kind 0, and unlike kind 1, the database message is appended to the
                        // user-facing text.
                        BillHandleResultException.ThrowError(true,string.Format("单据自定义表体保存失败！失败原因：{0}",e.Message));
                    }
                    if (result2 == -5)
                    {
                        
                        BillHandleResultException.ThrowError(true, "单据自定义表体保存失败，请确认后重试！");
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// 单据自定义录入保存（包含费用行自定义录入）
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <param name="index"></param>
        /// <param name="details"></param>
        /// <param name="feeaccounts"></param>
        public void CustomColumnsSave(long billnumberid, int billtype, UserDefineBillIndexEntity index,
                                        List<UserDefineBillDetailEntity> details, List<UserDefineFeeAccountEntity> feeaccounts, IDbContext IDbContext)
        {
            // The header and detail handling repeat the other overload, except that kind 2 is not
            // saved and kind 1 gets a freshly built table. Fee lines are handled last, after both.
            int result = 0;
            #region 自定义表头
            // A null header skips the header procedure here too, and the stored header fields keep
            // their values.
            if (index != null)
            {
                try
                {
                    var param = new SqlDbParameters();
                    // The normalised date is written back onto the caller's header object, so
                    // after the call index.BillDIY_Ud32 holds either the yyyy-MM-dd form or null.
                    index.BillDIY_Ud32 = string.IsNullOrEmpty(index.BillDIY_Ud32) ? null : DateTime.Parse(index.BillDIY_Ud32).ToString("yyyy-MM-dd");
                    param.Add("@BillnumberId", billnumberid);
                    param.Add("@BillType", billtype);
                    param.Add("@BillDIY_Ud1", index.BillDIY_Ud1);
                    param.Add("@BillDIY_Ud2", index.BillDIY_Ud2);
                    param.Add("@BillDIY_Ud3", index.BillDIY_Ud3);
                    param.Add("@BillDIY_Ud4", index.BillDIY_Ud4);
                    param.Add("@BillDIY_Ud5", index.BillDIY_Ud5);
                    param.Add("@BillDIY_Ud6", index.BillDIY_Ud6);
                    param.Add("@BillDIY_Ud7", index.BillDIY_Ud7);
                    param.Add("@BillDIY_Ud8", index.BillDIY_Ud8);
                    param.Add("@BillDIY_Ud9", index.BillDIY_Ud9);
                    param.Add("@BillDIY_Ud10", index.BillDIY_Ud10);
                    param.Add("@BillDIY_Ud11", index.BillDIY_Ud11);
                    param.Add("@BillDIY_Ud12", index.BillDIY_Ud12);
                    param.Add("@BillDIY_Ud13", index.BillDIY_Ud13);
                    param.Add("@BillDIY_Ud14", index.BillDIY_Ud14);
                    param.Add("@BillDIY_Ud15", index.BillDIY_Ud15);
                    param.Add("@BillDIY_Ud16", index.BillDIY_Ud16);
                    param.Add("@BillDIY_Ud17", index.BillDIY_Ud17);
                    param.Add("@BillDIY_Ud18", index.BillDIY_Ud18);
                    param.Add("@BillDIY_Ud19", index.BillDIY_Ud19);
                    param.Add("@BillDIY_Ud20", index.BillDIY_Ud20);
                    param.Add("@BillDIY_Ud21", index.BillDIY_Ud21);
                    param.Add("@BillDIY_Ud22", index.BillDIY_Ud22);
                    param.Add("@BillDIY_Ud23", index.BillDIY_Ud23);
                    param.Add("@BillDIY_Ud24", index.BillDIY_Ud24);
                    param.Add("@BillDIY_Ud25", index.BillDIY_Ud25);
                    param.Add("@BillDIY_Ud26", index.BillDIY_Ud26);
                    param.Add("@BillDIY_Ud27", index.BillDIY_Ud27);
                    param.Add("@BillDIY_Ud28", index.BillDIY_Ud28);
                    param.Add("@BillDIY_Ud29", index.BillDIY_Ud29);
                    param.Add("@BillDIY_Ud30", index.BillDIY_Ud30);
                    param.Add("@BillDIY_Ud31", index.BillDIY_Ud31);
                    param.Add("@BillDIY_Ud32", index.BillDIY_Ud32);
                    // The header write joins the caller's transaction, as do the detail and fee
                    // writes below.
                    result = IDbContext.Execute("GP_InsertCustom_BillIndex", param, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {
                    // The exception is logged before the generic header message takes its place.
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "单据自定义表头保存失败，请确认后重试！");
                }
                // Any result other than -5, including 0, counts as success here.
                if (result == -5)
                {                   
                    BillHandleResultException.ThrowError(true, "单据自定义表头保存失败，请确认后重试！");
                }
            }
            #endregion

            #region 自定义表体
            // With a null detail list, neither detail procedure call is made. The fee-line section
            // below still runs.
            if (details != null)
            {
                //字段Check（基础字段及自定义字段）
                string[] columns = new string[] { "ID", "InOrOut", "BillDIY_Ud1", "BillDIY_Ud2", "BillDIY_Ud3", "BillDIY_Ud4",
                        "BillDIY_Ud5", "BillDIY_Ud6", "BillDIY_Ud7", "BillDIY_Ud8", "BillDIY_Ud9", "BillDIY_Ud10", "BillDIY_Ud11", "BillDIY_Ud12", "BillDIY_Ud13",
                        "BillDIY_Ud14","BillDIY_Ud15","BillDIY_Ud16","BillDIY_Ud17","BillDIY_Ud18","BillDIY_Ud19","BillDIY_Ud20",
                        "BillDIY_Ud21","BillDIY_Ud22","BillDIY_Ud23","BillDIY_Ud24","BillDIY_Ud25","BillDIY_Ud26","BillDIY_Ud27","BillDIY_Ud28","BillDIY_Ud29",
                        "BillDIY_Ud30","BillDIY_Ud31","BillDIY_Ud32"};
                // This table holds only the kind 0 rows. Kind 1 gets a new table below rather than
                // clearing this one.
                DataTable dt = new DataTable();
                foreach (string cl in columns)
                {
                    dt.Columns.Add(cl);
                }
                // result2 is shared by the kind 0 and kind 1 calls, and each value is checked
                // straight after the call that set it.
                int result2 = 0;
                var ml = details.Where(item => item.InOrOut == 0);
                // The kind 0 call is made only when at least one kind 0 line exists. That holds
                // even if every such line is empty and the table stays without rows.
                if (ml != null && ml.Count() > 0)
                {
                    foreach (var item in ml)
                    {
                        // The row is created before the empty check. If the check then finds the
                        // line empty, the row is left unused.
                        DataRow dr = dt.NewRow();
                        var checkanything = doCheckUserDefineDetail(item);
                        if (checkanything == null) continue;

                        // This rewrites field 32 on the caller's detail entity as well as
                        // preparing it for the row, and a date that cannot be parsed throws
                        // outside the try.
                        item.BillDIY_Ud32 = string.IsNullOrEmpty(item.BillDIY_Ud32) ? null : DateTime.Parse(item.BillDIY_Ud32).ToString("yyyy-MM-dd");
                        // ID keeps the client row index. For example, if the lines at indexes 0, 1
                        // and 2 are sent and 1 is empty, the table holds IDs 0 and 2.
                        dr["ID"] = item.__RowIndex;
                        dr["InOrOut"] = 0;                        
                        dr["BillDIY_Ud1"] = item.BillDIY_Ud1;
                        dr["BillDIY_Ud2"] = item.BillDIY_Ud2;
                        dr["BillDIY_Ud3"] = item.BillDIY_Ud3;
                        dr["BillDIY_Ud4"] = item.BillDIY_Ud4;
                        dr["BillDIY_Ud5"] = item.BillDIY_Ud5;
                        dr["BillDIY_Ud6"] = item.BillDIY_Ud6;
                        dr["BillDIY_Ud7"] = item.BillDIY_Ud7;
                        dr["BillDIY_Ud8"] = item.BillDIY_Ud8;
                        dr["BillDIY_Ud9"] = item.BillDIY_Ud9;
                        dr["BillDIY_Ud10"] = item.BillDIY_Ud10;
                        dr["BillDIY_Ud11"] = item.BillDIY_Ud11;
                        dr["BillDIY_Ud12"] = item.BillDIY_Ud12;
                        dr["BillDIY_Ud13"] = item.BillDIY_Ud13;
                        dr["BillDIY_Ud14"] = item.BillDIY_Ud14;
                        dr["BillDIY_Ud15"] = item.BillDIY_Ud15;
                        dr["BillDIY_Ud16"] = item.BillDIY_Ud16;
                        dr["BillDIY_Ud17"] = item.BillDIY_Ud17;
                        dr["BillDIY_Ud18"] = item.BillDIY_Ud18;
                        dr["BillDIY_Ud19"] = item.BillDIY_Ud19;
                        dr["BillDIY_Ud20"] = item.BillDIY_Ud20;
                        dr["BillDIY_Ud21"] = item.BillDIY_Ud21;
                        dr["BillDIY_Ud22"] = item.BillDIY_Ud22;
                        dr["BillDIY_Ud23"] = item.BillDIY_Ud23;
                        dr["BillDIY_Ud24"] = item.BillDIY_Ud24;
                        dr["BillDIY_Ud25"] = item.BillDIY_Ud25;
                        dr["BillDIY_Ud26"] = item.BillDIY_Ud26;
                        dr["BillDIY_Ud27"] = item.BillDIY_Ud27;
                        dr["BillDIY_Ud28"] = item.BillDIY_Ud28;
                        dr["BillDIY_Ud29"] = item.BillDIY_Ud29;
                        dr["BillDIY_Ud30"] = item.BillDIY_Ud30;
                        dr["BillDIY_Ud31"] = item.BillDIY_Ud31;
                        dr["BillDIY_Ud32"] = item.BillDIY_Ud32;                       
                        dt.Rows.Add(dr);
                    }
                    try
                    {
                        SqlDbParameters param = new SqlDbParameters();
                        param.Add("@BillnumberId", billnumberid);
                        param.Add("@BillType", billtype);
                        param.Add("@tb", dt);
                        param.Add("@InorOut", 0);
                        // The kind 0 call sends only kind 0 rows with @InorOut set to 0, under the
                        // caller's transaction.
                        result2 = IDbContext.Execute("GP_InsertCustom_BillDetail", param, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e);
                        // The database message is placed in the user-facing text for kind 0
                        // failures.
                        BillHandleResultException.ThrowError(true, string.Format("单据自定义表体保存失败！失败原因：{0}", e.Message));
                    }
                    // A -5 from the procedure triggers the generic detail error even though
                    // nothing was thrown.
                    if (result2 == -5)
                    {                        
                        BillHandleResultException.ThrowError(true, "单据自定义表体保存失败，请确认后重试！");
                    }
                }

                // Kind 1 is the second and last detail group in this overload.
                var lf = details.Where(item => item.InOrOut == 1);
                if (lf != null && lf.Count() > 0)
                {
                    // A fresh table with the same columns replaces the one used for kind 0, so
                    // none of its rows are carried into this call.
                    dt = new DataTable();
                    // The same column array rebuilds the 34-column schema, so the kind 1 table
                    // matches the kind 0 table column for column.
                    foreach (string cl in columns)
                    {
                        dt.Columns.Add(cl);
                    }
                    foreach (var item in lf)
                    {
                        var checkanything = doCheckUserDefineDetail(item);
                        if (checkanything == null) continue;

                        item.BillDIY_Ud32 = string.IsNullOrEmpty(item.BillDIY_Ud32) ? null : DateTime.Parse(item.BillDIY_Ud32).ToString("yyyy-MM-dd");
                        // Here the row is created only after the empty check, so skipped kind 1
                        // lines create no row.
                        DataRow dr = dt.NewRow();
                        dr["ID"] = item.__RowIndex;
                        dr["InOrOut"] = 1;
                        dr["BillDIY_Ud1"] = item.BillDIY_Ud1;
                        dr["BillDIY_Ud2"] = item.BillDIY_Ud2;
                        dr["BillDIY_Ud3"] = item.BillDIY_Ud3;
                        dr["BillDIY_Ud4"] = item.BillDIY_Ud4;
                        dr["BillDIY_Ud5"] = item.BillDIY_Ud5;
                        dr["BillDIY_Ud6"] = item.BillDIY_Ud6;
                        dr["BillDIY_Ud7"] = item.BillDIY_Ud7;
                        dr["BillDIY_Ud8"] = item.BillDIY_Ud8;
                        dr["BillDIY_Ud9"] = item.BillDIY_Ud9;
                        dr["BillDIY_Ud10"] = item.BillDIY_Ud10;
                        dr["BillDIY_Ud11"] = item.BillDIY_Ud11;
                        dr["BillDIY_Ud12"] = item.BillDIY_Ud12;
                        dr["BillDIY_Ud13"] = item.BillDIY_Ud13;
                        dr["BillDIY_Ud14"] = item.BillDIY_Ud14;
                        dr["BillDIY_Ud15"] = item.BillDIY_Ud15;
                        dr["BillDIY_Ud16"] = item.BillDIY_Ud16;
                        dr["BillDIY_Ud17"] = item.BillDIY_Ud17;
                        dr["BillDIY_Ud18"] = item.BillDIY_Ud18;
                        dr["BillDIY_Ud19"] = item.BillDIY_Ud19;
                        dr["BillDIY_Ud20"] = item.BillDIY_Ud20;
                        dr["BillDIY_Ud21"] = item.BillDIY_Ud21;
                        dr["BillDIY_Ud22"] = item.BillDIY_Ud22;
                        dr["BillDIY_Ud23"] = item.BillDIY_Ud23;
                        dr["BillDIY_Ud24"] = item.BillDIY_Ud24;
                        dr["BillDIY_Ud25"] = item.BillDIY_Ud25;
                        dr["BillDIY_Ud26"] = item.BillDIY_Ud26;
                        dr["BillDIY_Ud27"] = item.BillDIY_Ud27;
                        dr["BillDIY_Ud28"] = item.BillDIY_Ud28;
                        dr["BillDIY_Ud29"] = item.BillDIY_Ud29;
                        dr["BillDIY_Ud30"] = item.BillDIY_Ud30;
                        dr["BillDIY_Ud31"] = item.BillDIY_Ud31;
                        dr["BillDIY_Ud32"] = item.BillDIY_Ud32;                        
                        dt.Rows.Add(dr);
                    }
                    try
                    {
                        SqlDbParameters param = new SqlDbParameters();
                        param.Add("@BillnumberId", billnumberid);
                        param.Add("@BillType", billtype);
                        param.Add("@tb", dt);
                        param.Add("@InorOut", 1);
                        // Only kind 1 rows go in this call, with @InorOut set to 1.
                        result2 = IDbContext.Execute("GP_InsertCustom_BillDetail", param, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e);
                        // Only the generic text is shown for a kind 1 failure, and the cause stays
                        // in the log.
                        BillHandleResultException.ThrowError(true, "单据自定义表体保存失败，请确认后重试！");
                    }
                    if (result2 == -5)
                    {                        
                        // This -5 check covers only the kind 1 call, because result2 was
                        // overwritten.
                        BillHandleResultException.ThrowError(true, "单据自定义表体保存失败，请确认后重试！");
                    }
                }
            }
            #endregion

            #region 费用行
            // A null list and an empty list behave differently. Null falls to the delete branch
            // below. An empty list still calls the fee-line procedure, with a table that has
            // columns but no rows.
            if (feeaccounts != null)
            {
                //字段Check（基础字段及自定义字段）
                string[] columns = new string[] {"ShowOrder",  "BillNumberID", "BillType",  "BillDIY_Ud1", "BillDIY_Ud2", "BillDIY_Ud3", "BillDIY_Ud4",
                        "BillDIY_Ud5", "BillDIY_Ud6", "BillDIY_Ud7", "BillDIY_Ud8", "BillDIY_Ud9", "BillDIY_Ud10", "BillDIY_Ud11", "BillDIY_Ud12", "BillDIY_Ud13",
                        "BillDIY_Ud14","BillDIY_Ud15","BillDIY_Ud16","BillDIY_Ud17","BillDIY_Ud18","BillDIY_Ud19","BillDIY_Ud20",
                        "BillDIY_Ud21","BillDIY_Ud22","BillDIY_Ud23","BillDIY_Ud24","BillDIY_Ud25","BillDIY_Ud26","BillDIY_Ud27","BillDIY_Ud28","BillDIY_Ud29",
                        "BillDIY_Ud30","BillDIY_Ud31","BillDIY_Ud32"};
                // The fee table has 35 columns: ShowOrder, BillNumberID, BillType, then fields 1
                // to 32. Unlike the detail table, it carries the bill identity in every row and
                // has no InOrOut column.
                DataTable dt = new DataTable();
                foreach (string cl in columns)
                {
                    dt.Columns.Add(cl);
                }

                // This stays 0 unless the procedure ran, so the -5 check reflects only this call.
                int result2 = 0;
                // There is no InOrOut filter on fee lines, so every line in the list is checked
                // and, if not empty, added to the one table.
                foreach (var item in feeaccounts)
                {
                    // The row is created before the empty check, so an empty fee line leaves one
                    // row unused.
                    DataRow dr = dt.NewRow();
                    // Overload resolution picks the fee-entity version of doCheckUserDefineDetail
                    // here, because item is a UserDefineFeeAccountEntity.
                    var checkanything = doCheckUserDefineDetail(item);
                    if (checkanything == null) continue;

                    // Field 32 of the caller's fee entity is rewritten in place, and a date that
                    // cannot be parsed throws outside the try below.
                    item.BillDIY_Ud32 = string.IsNullOrEmpty(item.BillDIY_Ud32) ? null : DateTime.Parse(item.BillDIY_Ud32).ToString("yyyy-MM-dd");
                    // ShowOrder is one-based while __RowIndex is zero-based. For example, the fee
                    // line at __RowIndex 0 is stored with ShowOrder 1, and the one at index 4 with
                    // ShowOrder 5.
                    dr["ShowOrder"] = item.__RowIndex+1;
                    // The bill number and type are written into every row as well as passed as
                    // parameters. Both come from the method arguments, so every row names the same
                    // bill.
                    dr["BillNumberID"] = billnumberid;
                    dr["BillType"] = billtype;                    
                    dr["BillDIY_Ud1"] = item.BillDIY_Ud1;
                    dr["BillDIY_Ud2"] = item.BillDIY_Ud2;
                    dr["BillDIY_Ud3"] = item.BillDIY_Ud3;
                    dr["BillDIY_Ud4"] = item.BillDIY_Ud4;
                    dr["BillDIY_Ud5"] = item.BillDIY_Ud5;
                    dr["BillDIY_Ud6"] = item.BillDIY_Ud6;
                    dr["BillDIY_Ud7"] = item.BillDIY_Ud7;
                    dr["BillDIY_Ud8"] = item.BillDIY_Ud8;
                    dr["BillDIY_Ud9"] = item.BillDIY_Ud9;
                    dr["BillDIY_Ud10"] = item.BillDIY_Ud10;
                    dr["BillDIY_Ud11"] = item.BillDIY_Ud11;
                    dr["BillDIY_Ud12"] = item.BillDIY_Ud12;
                    dr["BillDIY_Ud13"] = item.BillDIY_Ud13;
                    dr["BillDIY_Ud14"] = item.BillDIY_Ud14;
                    dr["BillDIY_Ud15"] = item.BillDIY_Ud15;
                    dr["BillDIY_Ud16"] = item.BillDIY_Ud16;
                    dr["BillDIY_Ud17"] = item.BillDIY_Ud17;
                    dr["BillDIY_Ud18"] = item.BillDIY_Ud18;
                    dr["BillDIY_Ud19"] = item.BillDIY_Ud19;
                    dr["BillDIY_Ud20"] = item.BillDIY_Ud20;
                    dr["BillDIY_Ud21"] = item.BillDIY_Ud21;
                    dr["BillDIY_Ud22"] = item.BillDIY_Ud22;
                    dr["BillDIY_Ud23"] = item.BillDIY_Ud23;
                    dr["BillDIY_Ud24"] = item.BillDIY_Ud24;
                    dr["BillDIY_Ud25"] = item.BillDIY_Ud25;
                    dr["BillDIY_Ud26"] = item.BillDIY_Ud26;
                    dr["BillDIY_Ud27"] = item.BillDIY_Ud27;
                    dr["BillDIY_Ud28"] = item.BillDIY_Ud28;
                    dr["BillDIY_Ud29"] = item.BillDIY_Ud29;
                    dr["BillDIY_Ud30"] = item.BillDIY_Ud30;
                    dr["BillDIY_Ud31"] = item.BillDIY_Ud31;
                    dr["BillDIY_Ud32"] = item.BillDIY_Ud32;                    
                    // The row is added only after all 35 cells are set.
                    dt.Rows.Add(dr);
                }
                // The procedure is called even when the table has no rows, for example when every
                // fee line was empty or the list was empty.
                try
                {
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@BillnumberId", billnumberid);
                    param.Add("@BillType", billtype);
                    // The table goes in as @tb with the bill number and type. There is no
                    // @InorOut, unlike the detail calls.
                    param.Add("@tb", dt);
                    // Fee lines are sent in a single call with no InOrOut split. A -5 result below
                    // is treated as failure.
                    result2 = IDbContext.Execute("GP_InsertCustom_FeeAccount", param, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                }
                catch (Exception e)
                {
                    // The exception is logged in full before its message is folded into the
                    // fee-line error text.
                    Logger.Error(e);
                    // The database message is appended, as for detail kinds 0 and 2.
                    BillHandleResultException.ThrowError(true, string.Format("费用项目自定义保存失败！失败原因：{0}", e.Message));
                }
                // As elsewhere, only -5 counts as a failure result. Any other value is accepted.
                if (result2 == -5)
                {                    
                    BillHandleResultException.ThrowError(true, "费用项目自定义保存失败，请确认后重试！");
                }
            }
            else {
                // The delete branch builds its own parameter set, holding only the bill number and
                // type.
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@BillnumberId", billnumberid);
                // The same two values that identify the bill in the procedure calls pick out which
                // rows the DELETE removes.
                param.Add("@BillType", billtype);
                // With no fee-line list at all, the stored fee-line fields of this bill are
                // deleted outright rather than left as they were. This runs outside any try block,
                // so a failure here propagates as the raw database exception and is not turned
                // into a user-facing message.
                IDbContext.Execute("DELETE FROM Bill_FeeAccount_UserDefine WHERE BillnumberId=@BillnumberId AND BILLTYPE=@BillType", param, IDbContext.Transaction);
            }
            #endregion
        }



        /// <summary>
        /// Returns null when every one of the 32 fields counts as empty, and the callers then skip
        /// that line. Fields 1–15 and 32 count as empty when null or empty, 16–25 when null, and
        /// 26–31 when equal to zero. A line whose only value is a zero in fields 26–31 is therefore
        /// treated as empty and never saved.
        /// </summary>
        private UserDefineBillDetailEntity doCheckUserDefineDetail(UserDefineBillDetailEntity userdefine)
        {
            // The && chain stops at the first field with content. For example, a line whose only
            // value is BillDIY_Ud27 = 3 fails the == 0 test and is returned, and so is a line
            // whose only value is a non-null BillDIY_Ud16.
            if (string.IsNullOrEmpty(userdefine.BillDIY_Ud1) && string.IsNullOrEmpty(userdefine.BillDIY_Ud2)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud3) && string.IsNullOrEmpty(userdefine.BillDIY_Ud4)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud5) && string.IsNullOrEmpty(userdefine.BillDIY_Ud6)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud7) && string.IsNullOrEmpty(userdefine.BillDIY_Ud8)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud9) && string.IsNullOrEmpty(userdefine.BillDIY_Ud10)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud11) && string.IsNullOrEmpty(userdefine.BillDIY_Ud12)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud13) && string.IsNullOrEmpty(userdefine.BillDIY_Ud14)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud15) && userdefine.BillDIY_Ud16 == null
                && userdefine.BillDIY_Ud17 == null && userdefine.BillDIY_Ud18 == null && userdefine.BillDIY_Ud19 == null
                && userdefine.BillDIY_Ud20 == null && userdefine.BillDIY_Ud21 == null && userdefine.BillDIY_Ud22 == null
                && userdefine.BillDIY_Ud23 == null && userdefine.BillDIY_Ud24 == null && userdefine.BillDIY_Ud25 == null
                && userdefine.BillDIY_Ud26 == 0 && userdefine.BillDIY_Ud27 == 0 && userdefine.BillDIY_Ud28 == 0
                 && userdefine.BillDIY_Ud29 == 0 && userdefine.BillDIY_Ud30 == 0 && userdefine.BillDIY_Ud31 == 0 
                 && string.IsNullOrEmpty(userdefine.BillDIY_Ud32) )
            {
                // Null is the only signal of an empty line. Callers test for null and do not use
                // the returned reference.
                return null;
            }
            // The same instance that was passed in is returned, not a copy.
            return userdefine;
        }

        /// <summary>
        /// This applies the same emptiness rule to a header. The save methods here check the header
        /// only for null, not through this rule, so an all-empty header is still sent to the header
        /// procedure.
        /// </summary>
        private UserDefineBillIndexEntity doCheckUserDefineIndex(UserDefineBillIndexEntity userdefine)
        {
            // The condition is the same 32-field test as the detail version, written against the
            // header entity's fields.
            if (string.IsNullOrEmpty(userdefine.BillDIY_Ud1) && string.IsNullOrEmpty(userdefine.BillDIY_Ud2)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud3) && string.IsNullOrEmpty(userdefine.BillDIY_Ud4)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud5) && string.IsNullOrEmpty(userdefine.BillDIY_Ud6)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud7) && string.IsNullOrEmpty(userdefine.BillDIY_Ud8)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud9) && string.IsNullOrEmpty(userdefine.BillDIY_Ud10)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud11) && string.IsNullOrEmpty(userdefine.BillDIY_Ud12)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud13) && string.IsNullOrEmpty(userdefine.BillDIY_Ud14)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud15) && userdefine.BillDIY_Ud16 == null
                && userdefine.BillDIY_Ud17 == null && userdefine.BillDIY_Ud18 == null && userdefine.BillDIY_Ud19 == null
                && userdefine.BillDIY_Ud20 == null && userdefine.BillDIY_Ud21 == null && userdefine.BillDIY_Ud22 == null
                && userdefine.BillDIY_Ud23 == null && userdefine.BillDIY_Ud24 == null && userdefine.BillDIY_Ud25 == null
                && userdefine.BillDIY_Ud26 == 0 && userdefine.BillDIY_Ud27 == 0 && userdefine.BillDIY_Ud28 == 0
                 && userdefine.BillDIY_Ud29 == 0 && userdefine.BillDIY_Ud30 == 0 && userdefine.BillDIY_Ud31 == 0
                 && string.IsNullOrEmpty(userdefine.BillDIY_Ud32))
            {
                // As with lines, null means every field counts as empty.
                return null;
            }
            // A header with content comes back as the same instance.
            return userdefine;
        }

        /// <summary>
        /// This overload has the same emptiness rule as the detail-line version, applied to fee
        /// lines, so an all-empty fee line is dropped before it reaches the table.
        /// </summary>
        private UserDefineFeeAccountEntity doCheckUserDefineDetail(UserDefineFeeAccountEntity userdefine)
        {
            // The test is the same as for detail lines, written against the fee entity, which has
            // the same 32 field names.
            if (string.IsNullOrEmpty(userdefine.BillDIY_Ud1) && string.IsNullOrEmpty(userdefine.BillDIY_Ud2)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud3) && string.IsNullOrEmpty(userdefine.BillDIY_Ud4)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud5) && string.IsNullOrEmpty(userdefine.BillDIY_Ud6)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud7) && string.IsNullOrEmpty(userdefine.BillDIY_Ud8)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud9) && string.IsNullOrEmpty(userdefine.BillDIY_Ud10)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud11) && string.IsNullOrEmpty(userdefine.BillDIY_Ud12)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud13) && string.IsNullOrEmpty(userdefine.BillDIY_Ud14)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud15) && userdefine.BillDIY_Ud16 == null
                && userdefine.BillDIY_Ud17 == null && userdefine.BillDIY_Ud18 == null && userdefine.BillDIY_Ud19 == null
                && userdefine.BillDIY_Ud20 == null && userdefine.BillDIY_Ud21 == null && userdefine.BillDIY_Ud22 == null
                && userdefine.BillDIY_Ud23 == null && userdefine.BillDIY_Ud24 == null && userdefine.BillDIY_Ud25 == null
                && userdefine.BillDIY_Ud26 == 0 && userdefine.BillDIY_Ud27 == 0 && userdefine.BillDIY_Ud28 == 0
                 && userdefine.BillDIY_Ud29 == 0 && userdefine.BillDIY_Ud30 == 0 && userdefine.BillDIY_Ud31 == 0
                 && string.IsNullOrEmpty(userdefine.BillDIY_Ud32))
            {
                // Null tells the fee loop to skip this line, which then gets no ShowOrder in the
                // table.
                return null;
            }
            // The fee entity itself is returned, and the caller only checks it for null.
            return userdefine;
        }


        #endregion

        #region 获取自定义Index、Detail
        /// <summary>
        /// 获取自定义录入信息(自动寻找并设置指定类型的字段信息)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <param name="obj"></param>
        public void GetCustomColumns<T>(long billnumberid, BillType billtype, T obj, IDbContext IDbContext)
        {
            // One parameter set is shared by all three queries, and values added later stay in it
            // for the queries after them.
            var param = new SqlDbParameters();
            param.Add("@billNumberID", billnumberid);
            // Here billtype is the BillType enum, while both save overloads take it as an int.
            param.Add("@BillType", billtype);            
            // QueryFirstOrDefault gives the first header row or null if there is none. Unlike the
            // saves, the reads pass no transaction argument.
            var index = IDbContext.QueryFirstOrDefault<UserDefineBillIndexEntity>("[GP_QueryCustom_BillIndex]", param, commandType: CommandType.StoredProcedure);
            // The InOrOut parameter is added only after the header query, because that procedure
            // is called with the bill number and type alone.
            param.Add("@InOrOut", 0);            
            // buffered: true with ToList loads the kind 0 lines into a list straight away, before
            // the parameter set is changed for the next query.
            var details = IDbContext.Query<UserDefineBillDetailEntity>("[GP_QueryCustom_BillDetail]", param, buffered: true, commandType: CommandType.StoredProcedure).ToList();
            // The second detail query runs with @InOrOut added again as 1. Kind 2 lines, which the
            // first save overload can write, are not read by this method.
            param.Add("@InOrOut", 1);            
            // Lines of kind 1 are appended after those of kind 0, so the list holds all inbound
            // lines first.
            details.AddRange(IDbContext.Query<UserDefineBillDetailEntity>("[GP_QueryCustom_BillDetail]", param, buffered: true, commandType: CommandType.StoredProcedure).ToList());
            // GetProperty with only a name finds public instance properties, and the match is
            // case-sensitive. obj must not be null, because GetType is called on it after the
            // queries have run.
            var indexPro = obj.GetType().GetProperty("UserDefineIndex");
            var detailsPro = obj.GetType().GetProperty("UserDefineDetail");
            // Both properties must exist before either is set. If one is missing, the object is
            // left unchanged, although the queries have already run.
            if (indexPro != null && detailsPro != null)
            {
                // The header may be null when no header row is found, and null is then assigned.
                obj.GetType().InvokeMember(indexPro.Name, System.Reflection.BindingFlags.SetProperty, null, obj, new object[] { index });
                // The list holds kind 0 lines then kind 1 lines, and the property type must accept
                // a List of UserDefineBillDetailEntity, or the reflection call throws.
                obj.GetType().InvokeMember(detailsPro.Name, System.Reflection.BindingFlags.SetProperty, null, obj, new object[] { details });
            }
        }

        /// <summary>
        /// This does the same as GetCustomColumns but reads through the BeforePromo procedures,
        /// with the same ordering of kind 0 then kind 1 and the same requirement that both
        /// properties exist.
        /// </summary>
        public void GetBeforePromoCustomColumns<T>(long billnumberid, BillType billtype, T obj, IDbContext IDbContext)
        {
            // A new parameter set is built, so nothing is shared with GetCustomColumns.
            var param = new SqlDbParameters();
            param.Add("@billNumberID", billnumberid);
            param.Add("@BillType", billtype);
            // The header comes from the BeforePromo header procedure, and is null when it returns
            // no row.
            var index = IDbContext.QueryFirstOrDefault<UserDefineBillIndexEntity>("[GP_QueryBeforePromoCustom_BillIndex]", param, commandType: CommandType.StoredProcedure);
            param.Add("@InOrOut", 0);
            // The kind 0 lines are loaded into a list before @InOrOut is changed.
            var details = IDbContext.Query<UserDefineBillDetailEntity>("[GP_QueryBeforePromoCustom_BillDetail]", param, buffered: true, commandType: CommandType.StoredProcedure).ToList();
            param.Add("@InOrOut", 1);
            // The kind 1 lines are appended, so the order is kind 0 then kind 1, and kind 2 is not
            // read.
            details.AddRange(IDbContext.Query<UserDefineBillDetailEntity>("[GP_QueryBeforePromoCustom_BillDetail]", param, buffered: true, commandType: CommandType.StoredProcedure).ToList());
            var indexPro = obj.GetType().GetProperty("UserDefineIndex");
            var detailsPro = obj.GetType().GetProperty("UserDefineDetail");
            // If either property is missing, nothing is assigned and the query results are
            // dropped.
            if (indexPro != null && detailsPro != null)
            {
                // Reflection invokes the property setter, which assigns the header as it is, null
                // included. The property type must accept a UserDefineBillIndexEntity.
                obj.GetType().InvokeMember(indexPro.Name, System.Reflection.BindingFlags.SetProperty, null, obj, new object[] { index });
                obj.GetType().InvokeMember(detailsPro.Name, System.Reflection.BindingFlags.SetProperty, null, obj, new object[] { details });
            }
        }
        #endregion
    }
}
