/*
 * Controller for the workshop stock check report. Initialize publishes permission keys, a
 * serial-location flag and the data provider, and the web methods act on check bills. DisposeBill
 * runs a stored procedure that drafts bills from one check bill and maps its status codes through
 * ValidateBillOutput. ModiPass clears the done flag of one bill, and DelBill deletes drafts one at
 * a time through BillDeleteService, collecting a message for each failure. DelPassBill removes
 * every done bill, optionally limited to workshop branches, inside one transaction whose log, line
 * and index steps must run in that order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DbType = System.Data.DbType;
using System.Linq;
using System.Text;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.BillHelper;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture;
using TelriDor.Web.Models;
using TelriDor.Web.Core.Billings;
using JalviTec.ORM;
using TelriDor.Web.Config;


namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.StockCheck
{
    /// <summary>
    /// 车间盘点表
    /// </summary>
    [NeedLogin]
    public class SelfMadeStockCheckSearch
         : ReportBaseController<SelfMadeStockCheckParam>

    {

        public override void Initialize()
        {
            base.Initialize();
            //设置独有处理的权限

            this.Context["limit_isprint"] = LimitSetting.LIMIT_WORKSHOPCHECK_PRINT; //打印权限
            this.Context["limit_isimport"] = LimitSetting.LIMIT_WORKSHOPCHECK_EXPORT; //导出权限
            this.Context["limit_uncheck"] = LimitSetting.LIMIT_WORKSHOPNOTCHECKMATERIAL_SEARCH;//未盘点物料查询权限
            this.Context["limit_delete"] = LimitSetting.LIMIT_SELFMADESTOCKCHECK_BILL_DELETE;//删除权限
            this.Context["limit_modifystate"] = LimitSetting.LIMIT_WORKSHOPNOTCHECK_BILL_MODIFY;//修改盘点状态权限
            this.Context["limit_modify"] = LimitSetting.LIMIT_SELFMADESTOCKCHECK_BILL_MODIFY;//修改权限
            this.Context["limit_addbill"] = LimitSetting.LIMIT_SELFMADESTOCKCHECK_BILL;//编辑所选单据
            this.Context["limit_handle"] = LimitSetting.LIMIT_WORKSHOPCHECK_MANAGE;//处理权限
            this.Context["limit_summary"] = LimitSetting.LIMIT_WORKSHOPCHECK_COLLECT;//汇总权限
            this.Context["limit_deleteall"] = LimitSetting.LIMIT_WORKSHOPCHECK_BILL_DELETE;//批量删除已盘点权限
            this.Context["DataSource"] = new SelfMadeStockCheckDataProvider(this.pageParams);
            bool b = false;
            // goodstypevisvisible is true only when serial management and the serial-to-location
            // link are both on; otherwise it stays false.
            if (UserConfigSetting.mngSerial)
            { //启用序列号管理
                if (UserConfigSetting.serialRelation)
                {//是否将货位与序列号进行对应
                    //序列号与仓位管理   
                    b = true;
                }
            }
            this.Context["goodstypevisvisible"] = b;
        }

        public override ReportPageInfo GetPageInfo()
        {
            // PageID uses the name of the search permission key.
            return new ReportPageInfo()
            {
                PageID = "LIMIT_WORKSHOPCHECK_SEARCH",
                PageTitle = "车间库存盘点",

            };

        }

        /// <summary>
        /// 根据单据类型获取当前登陆状态下的单据编辑窗口的url
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// 盘点处理
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultInfo DisposeBill(DisposeBillDto dto)
        {
            // Both checks return an error result instead of throwing, so the page can show the
            // message.
            if (dto == null)
            {
                return new ResultInfo().ToError(string.Format("参数{0}错误。", "dto"));
            }
            if (dto.BillNumberID <= 0 || dto.BillType <= 0)
            {
                return new ResultInfo().ToError("单据编号为空");
            }

            var p = new SqlDbParameters();
            p.Add("@billNumberid", dto.BillNumberID);
            p.Add("@startdate", dto.StartDate);
            p.Add("@enddate", dto.EndDate);
            p.Add("@eid", TelriDor.Web.SessionManager.EID);
            // The three output parameters are declared as strings and converted to numbers after
            // the call.
            p.Add("@bcode", string.Empty, DbType.String, ParameterDirection.Output);
            p.Add("@autocount", string.Empty, DbType.String, ParameterDirection.Output);
            p.Add("@returnValue", string.Empty, DbType.String, ParameterDirection.Output);
            p.Add("@isserialcheck", dto.IsSerialCheck);
            p.Add("@billdatetype", dto.BillDateType);
            p.Add("@ip", BillOperationLogHandler.GetIP());
            string bcode = "";
            string autocount = "0";
            string returnValue = "0";


            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                try
                {
                    // Only the output parameters are read; the result table is ignored.
                    db.QueryDataTable("Gp_AutoSelfMadePanDianDraft", p, commandType: System.Data.CommandType.StoredProcedure);

                    bcode = p.Get<string>("@bcode");
                    autocount = p.Get<string>("@autocount");
                    returnValue = p.Get<string>("@returnValue");
                    // Convert.ToInt32 turns a null output into 0, so a null @autocount ends as the
                    // all-zero error; a non-numeric value throws and is replaced by the generic
                    // message below.
                    return ValidateBillOutput(Convert.ToInt32(returnValue), Convert.ToInt32(autocount), bcode);

                }
                catch (Exception ex)
                {
                    Log.Log(LogLevel.Error, ex.Message, ex);
                    // The cause goes to the log; callers only see the fixed text.
                    throw new Exception("执行盘点处理出错！");
                }
            }
        }

        /// <summary>
        /// 修改盘点状态
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultInfo ModiPass(StockCheckBillQueryDto dto)
        {
            if (dto == null)
            {
                return new ResultInfo().ToError(string.Format("参数{0}错误。", "dto"));
            }
            if (dto.BillNumberID <= 0 || dto.BillType <= 0)
            {
                return new ResultInfo().ToError("单据编号为空");
            }

            try
            {
                var p = new SqlDbParameters();
                p.Add("@billNumberid", dto.BillNumberID);
                p.Add("@billtype", dto.BillType);

                // Resets isdone to 0 on the single index row that matches both number and type,
                // which takes that bill out of the set DelPassBill deletes.
                string sql = @"UPDATE Bill_SelfMadeStockCheckIndex SET isdone=0 WHERE BillNumberID=@billnumberid and billtype=@billtype";
                using (var db = this.CreateDbContext())
                {
                    db.Execute(sql, p);
                }
                return new ResultInfo().ToSuccess("修改盘点状态成功");
            }
            catch (Exception ex)
            {
                // Failures come back as an error result carrying the exception message instead of
                // being thrown.
                return new ResultInfo().ToError("修改盘点状态失败" + "失败原因：{0}".FormatString(ex.Message));
            }
        }

        /// <summary>
        /// 删除单据
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        [WebMethod]
        public HashObjectList DelBill(List<StockCheckBillQueryDto> list)
        {
            // Only failed bills add an entry, so an empty result means every listed bill was
            // deleted.
            HashObjectList rlt = new HashObjectList();
            foreach (var dto in list)
            {
                if (dto == null)
                {
                    string text = string.Format("参数{0}错误。", "dto");
                    HashObject ht = new HashObject() { { "msg", "【" + dto?.BillCode + "】" + text } };
                    rlt.Add(ht);
                    continue;
                }
                if (dto.BillNumberID <= 0 || dto.BillType <= 0)
                {
                    string text = "单据编号为空";
                    HashObject ht = new HashObject() { { "msg", "【" + dto.BillCode + "】" + text } };
                    rlt.Add(ht);
                    continue;
                }
                // Each bill is deleted as a draft (Draft 1) in its own call, so a failure on one
                // bill does not stop the rest.
                BillResultOutput output = new BillDeleteService()
                                .DoDeleteBill(new BillDeleteService.BillAuditDeletePageParam()
                                {
                                    Draft = 1,
                                    BillNumberId = dto.BillNumberID,
                                    BillType = (BillType)dto.BillType,
                                    BillCode = dto.BillCode
                                }, false);
                // A non-OK result message takes priority; the first validation error is reported
                // only when there is no such message.
                if (output.Result != null && output.Result.Type != MsgType.WithOk)
                {
                    string text = output.Result.Message;
                    HashObject ht = new HashObject() { { "msg", "【" + dto.BillCode + "】" + text } };
                    rlt.Add(ht);
                    continue;
                }
                else if (output.Errors?.Count > 0)
                {
                    string text = output.Errors[0].ErrorMessage;
                    HashObject ht = new HashObject() { { "msg", "【" + dto.BillCode + "】" + text } };
                    rlt.Add(ht);

                }
            }
            return rlt;
        }

        /// <summary>
        /// autocount is the number of drafts produced; returnvalue 0 with autocount 0 means nothing
        /// needed drafting and is reported as an error.
        /// </summary>
        private ResultInfo ValidateBillOutput(int returnvalue, int autocount, string bcode)
        {
            var result = new ResultInfo();

            //-1 盘点单不存在，-2 获取单据编号错误，-3 写入单据主索引表出错，-4 获取版本信息出错，-5已达到试用版限制的单据张数
            if (returnvalue == 0)
            {
                if (autocount == 0)
                {
                    result.ToError(string.Format("此张盘点单明细所产生的盈亏数量都为0，无法生成报损、报溢单，请确认后重试！", autocount));
                }
                else
                {
                    result.ToSuccess(string.Format("盘点单生成草稿成功！\n\n生成下列编号的草稿\n\n{0}", bcode));
                }
            }
            else if (returnvalue == -100)
            {
                result.ToError("所选盘点单中部分商品未录入盘点数量，请先修改并录入盘点数量！");
            }
            else if (returnvalue == -1)
            {
                result.ToError("盘点单不存！");
            }
            else if (returnvalue == -2)
            {
                result.ToError("获取单据编号错误！");
            }
            else if (returnvalue == -3)
            {
                result.ToError("写入单据主索引表出错！");
            }
            else if (returnvalue == -4)
            {
                result.ToError("获取版本信息出错！");
            }
            else if (returnvalue == -5)
            {
                result.ToError("已达到试用版限制的单据张数！");
            }
            else
            {
                // Any code not listed above, including a positive one, is read as the row number
                // of a line without a batch; for example, 7 gives the message for row 7.
                result.ToError(string.Format("盘点单明细中的第 {0} 行商品，还没有选择批次，请确认后重试！\n", returnvalue));
            }

            return result;
        }
        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultInfo DelPassBill(DelDoneAllBill dto)
        {
            using (var db = this.CreateDbContext())
            {
                try
                {
                    // All three statements share this transaction, so a failure in any of them
                    // rolls back the log insert and any earlier deletes.
                    db.BeginTransaction();

                    // The log must be written first, because it selects from the index rows that
                    // a later step deletes.
                    WriteOperatorLog(db, dto);
                    // Lines go before index rows, because DeleteDoneBill matches lines only through
                    // index rows with isdone = 1.
                    DeleteDoneBill(db, dto);
                    DeleteDoneBillIndex(db, dto);

                    db.Commit();

                    return new ResultInfo().ToSuccess("{0}成功！".FormatString("批量删除已盘点的单据"));
                }
                catch (Exception ex)
                {
                    // The error result carries the exception message; nothing is rethrown.
                    db.Rollback();

                    return new ResultInfo().ToError("{0}失败！".FormatString("批量删除已盘点的单据").Append("失败原因：{0}".FormatString(ex.Message)));
                }
            }
        }

        /// <summary>
        /// Deletes every index row with isdone 1, across all workshops when WIDs is blank.
        /// </summary>
        private void DeleteDoneBillIndex(IDbContext db, DelDoneAllBill dto)
        {
            var builder = new StringBuilder();
            builder.AppendLine(@" DELETE bi  FROM dbo.Bill_SelfMadeStockCheckIndex bi");
            // With WIDs set, a workshop qualifies when its typeid starts with the typeid of a
            // listed workshop, so a listed workshop with typeid 0001 also covers a child workshop
            // with typeid 000100002.
            if (!string.IsNullOrWhiteSpace(dto.WIDs))
            {
                builder.AppendLine($@"   INNER JOIN  bas_workshop w1  ON bi.WID=W1.WID
                                    INNER JOIN (SELECT w.typeid FROM bas_workshop w  INNER JOIN dbo.f_split(@wids, ',') f  ON f.a=w.wid) a ON w1.typeid like a.typeid+'%'");
            }
            builder.AppendLine($@"   WHERE  bi.isdone = 1");
            SqlDbParameters p = new SqlDbParameters();
            // @wids is added even when the filter is not appended; the statement then simply does
            // not reference it.
            p.Add("@wids", dto.WIDs);
            db.Execute(builder.ToString(), p, db.Transaction);
        }
        private void DeleteDoneBill(IDbContext db, DelDoneAllBill dto)
        {
            var builder = new StringBuilder();
            // Lines are matched to index rows on both billnumberid and billtype, so only lines
            // that belong to done bills are removed.
            builder.AppendLine($@" DELETE bd  FROM  Bill_SelfMadeStockCheckBill bd   INNER JOIN   dbo.Bill_SelfMadeStockCheckIndex bi ON bi.billnumberid=bd.billnumberid AND bi.billtype=bd.billtype ");
            if (!string.IsNullOrWhiteSpace(dto.WIDs))
            {
                builder.AppendLine($@"   INNER JOIN  bas_workshop w1  ON bi.WID=W1.WID
                                    INNER JOIN (SELECT w.typeid FROM bas_workshop w  INNER JOIN dbo.f_split(@wids, ',') f  ON f.a=w.wid) a ON w1.typeid like a.typeid+'%'");
            }
            builder.AppendLine($@"  WHERE  bi.isdone = 1");
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@wids", dto.WIDs);
            db.Execute(builder.ToString(), p, db.Transaction);
        }
        private void WriteOperatorLog(IDbContext db, DelDoneAllBill dto)
        {
            var builder = new StringBuilder();
            builder.AppendLine(@"INSERT INTO dbo.Bill_DeleteOperateLog
            (OperateType,
              OperateEID,
              OperateTime,
              IP,
              BillnumberID,
              BillType,
              BillCode,
              BillDate,
              Draft
                ,WID
                ,EID
            )");
            // DISTINCT is needed because the prefix join can match one index row through several
            // listed workshops, for example when both a parent and its child are listed, which
            // would otherwise log the same bill twice.
            builder.AppendLine($@" SELECT DISTINCT
                    0,
			        @OperatoreId,
			        GETDATE(),
			        @Ip,
			        bi.BillNumberId,
			        bi.Billtype,
			        bi.Billcode,
			        bi.BillDate,
			        1
                    ,bi.WID
                    ,bi.EID
            FROM dbo.Bill_SelfMadeStockCheckIndex bi");
            if (!string.IsNullOrWhiteSpace(dto.WIDs))
            {
                builder.AppendLine($@"           INNER JOIN  bas_workshop w1  ON bi.WID=W1.WID
                    INNER JOIN (SELECT w.typeid FROM bas_workshop w  INNER JOIN dbo.f_split(@wids, ',') f  ON f.a=w.wid) a ON w1.typeid like a.typeid+'%'");
            }
            builder.AppendLine($@"   WHERE  bi.isdone = 1");

            SqlDbParameters p = new SqlDbParameters();
            p.Add("@wids", dto.WIDs);
            // Operator and IP come from the current session and request, while OperateTime uses
            // the database server's clock.
            p.Add("@OperatoreId", TelriDor.Web.SessionManager.EID);
            p.Add("@Ip", BillOperationLogHandler.GetIP());
            db.Execute(builder.ToString(), p, db.Transaction);
        }


    }
}
