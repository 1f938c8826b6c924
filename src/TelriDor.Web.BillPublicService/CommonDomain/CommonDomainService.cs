/*
 * Holds shared steps used while saving bills: running the audit check for one bill through a
 * stored procedure, writing an operation log entry when the named logger allows it, reading the
 * client IP from the current HTTP request, and copying custom-field values from source bills into
 * a newly generated bill. The database methods pass the caller's IDbContext transaction, so their
 * work joins the caller's unit of work. BatchGenerateCopyUserDefine expects the new bill's detail
 * rows to exist already, since it finds them through their source-reference columns.
 */
using System.Linq;
using System.Web;
using System.Text.RegularExpressions;
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using Galbenia.Web.Script;
using TelriDor.Web.Caches;
using TelriDor.Web.Languages;
using System.Data;
using System.Transactions;
using TelriDor.Web.Logger;

namespace TelriDor.Web.BillPublicService.CommonDomain
{
    /// <summary>
    /// 公共的service
    /// </summary>
    public class CommonDomainService
    {
        /// <summary>
        /// 更新单据审核状态
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="billnumberId"></param>
        /// <param name="billType"></param>
        /// <param name="did"></param>
        public void UpdateBillAuditState(IDbContext dbContext, long billnumberId, BillType billType, int did)
        {
            // Sends the bill number id, bill type, DID and the bill type's index table name to the
            // GP_BillAuditCheck stored procedure under the context's current transaction; what
            // changes is decided by the procedure.
            SqlDbParameters dbParameters = new SqlDbParameters();

            dbParameters.Add("@BillNumberId", billnumberId);
            dbParameters.Add("@BillType", billType);
            dbParameters.Add("@DID", did);

            dbParameters.Add("@TableName", BillTypeOfTable.GetIndexTable(billType));
            dbContext.Execute("GP_BillAuditCheck", dbParameters, dbContext.Transaction, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// 单据操作日志记录
        /// </summary>
        /// <param name="keyValues"></param>
        public void RecordBillOperationLog(HashObject keyValues)
        {
            // The logger is resolved by name on every call. An entry is written only when a logger
            // is registered under that name and its IsWrite check for the same name passes.
            ILoggerAction loggerExecute = FrameWorks.IocInstance.Resolve<ILoggerAction>("BillOperationLogExecute");
            if (loggerExecute != null && loggerExecute.IsWrite("BillOperationLogExecute"))
            {
                LogWrite.BillOperation(keyValues);
            }
        }

        /// <summary>
        /// 获取IP
        /// </summary>
        /// <returns></returns>
        public string GetIP()
        {
            // With no current HTTP context or request an empty string is returned, not the
            // loopback address.
            if (HttpContext.Current == null) return string.Empty;
            HttpRequest Request = HttpContext.Current.Request;
            if (Request == null) return string.Empty;

            // Sources are tried in order: X-Forwarded-For, then REMOTE_ADDR, then UserHostAddress.
            // A later one is read only when the earlier gave null or empty.
            string strIp = Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (string.IsNullOrEmpty(strIp))
            {
                strIp = Request.ServerVariables["REMOTE_ADDR"];
            }
            if (string.IsNullOrEmpty(strIp))
            {
                strIp = Request.UserHostAddress;
            }

            string check = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";
            if (!string.IsNullOrEmpty(strIp) && Regex.IsMatch(strIp, check))
            {
                return strIp;
            }

            return "127.0.0.1";
        }

        /// <summary>
        /// 复制 单据自定义项字段
        /// </summary>
        /// <param name="dbContext">数据源</param>
        /// <param name="dto">实体</param>
        /// <param name="isTwoGrid">是否显示调出调拨</param>
        /// <param name="isTaskGen">是否任务生产生成</param>
        public void BatchGenerateCopyUserDefine(IDbContext dbContext, AutoGenBillUserDefineDto dto, bool isTwoGrid = false, bool isTaskGen = false)
        {
            // The prefix picks the new detail rows' source-reference columns: frombillnumberid,
            // frombilltype and frombillid normally, or Taskbillnumberid, Taskbilltype and
            // Taskbillid for the material-back bill.
            string fromID = "from";
            if (dto.BillType == BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE)
            {
                fromID = "Task";
            }
            // Copies the source bill's header row of UD1 to UD50 under the new bill number and
            // type. The insert names no target columns, so the index table must list BillNumberID,
            // BillType and UD1 to UD50 in that order. If the source has no header row, nothing is
            // inserted.
            string sqlstr = $@"insert into {BillTypeOfTable.GetUserdefineIndexTable(dto.BillType)} 
                       select @billnumberid as BillNumberID,@billtype as BillType,UD1,UD2,UD3,UD4,UD5,UD6,UD7,UD8,UD9,UD10,UD11,UD12,UD13,UD14,UD15,UD16,UD17,UD18,UD19,UD20,UD21,UD22,UD23,UD24,UD25,UD26,UD27,UD28,UD29,UD30,UD31,UD32,UD33,UD34,UD35,UD36,UD37,UD38,UD39,UD40,UD41,UD42,UD43,UD44,UD45,UD46,UD47,UD48,UD49,UD50 
                       from {BillTypeOfTable.GetUserdefineIndexTable(dto.FromBillType)} where billnumberid=@frombillnumberid and billtype=@frombilltype;

                       ";
            // Each source detail row's values go to the new detail row whose source-reference
            // columns point at it. With isTaskGen the source rows are joined through the source
            // bill's second detail table, otherwise through its main one. Ids, types and bill
            // numbers are each filtered against their own comma-separated list, split by
            // dbo.f_split.
            if (isTaskGen)
            {
                sqlstr += $@"insert into {BillTypeOfTable.GetUserDefineDetailTable(dto.BillType)} (BillNumberID,BillType,ID,InOrOut,UD1,UD2,UD3,UD4,UD5,UD6,UD7,UD8,UD9,UD10,UD11,UD12,UD13,UD14,UD15,UD16,UD17,UD18,UD19,UD20,UD21,UD22,UD23,UD24,UD25,UD26,UD27,UD28,UD29,UD30,UD31,UD32,UD33,UD34,UD35,UD36,UD37,UD38,UD39,UD40,UD41,UD42,UD43,UD44,UD45,UD46,UD47,UD48,UD49,UD50 )
                       select @billnumberid as BillNumberID,@billtype as BillType,c.ID,@inorout,UD1,UD2,UD3,UD4,UD5,UD6,UD7,UD8,UD9,UD10,UD11,UD12,UD13,UD14,UD15,UD16,UD17,UD18,UD19,UD20,UD21,UD22,UD23,UD24,UD25,UD26,UD27,UD28,UD29,UD30,UD31,UD32,UD33,UD34,UD35,UD36,UD37,UD38,UD39,UD40,UD41,UD42,UD43,UD44,UD45,UD46,UD47,UD48,UD49,UD50 
                       from {BillTypeOfTable.GetUserDefineDetailTable(dto.FromBillType)} a
                       inner join {BillTypeOfTable.GetDetailTable2(dto.FromBillType)} b on a.Billnumberid=b.billnumberid and a.billtype=b.billtype and a.id=b.id
                       inner join (select * from {BillTypeOfTable.GetDetailTable(dto.BillType)} where billnumberid=@billnumberid and billtype=@billtype) c on c.{fromID}billnumberid=b.billnumberid and c.{fromID}billtype=b.billtype and c.{fromID}billid=b.id
                       where a.id in (select a from dbo.f_split(@frombillids,',')) and a.billtype in (select a from dbo.f_split(@frombilltypes,',')) and a.billnumberid in (select a from dbo.f_split(@frombillnumberids,','));";
            }
            else
            {
                sqlstr += $@"insert into {BillTypeOfTable.GetUserDefineDetailTable(dto.BillType)} (BillNumberID,BillType,ID,InOrOut,UD1,UD2,UD3,UD4,UD5,UD6,UD7,UD8,UD9,UD10,UD11,UD12,UD13,UD14,UD15,UD16,UD17,UD18,UD19,UD20,UD21,UD22,UD23,UD24,UD25,UD26,UD27,UD28,UD29,UD30,UD31,UD32,UD33,UD34,UD35,UD36,UD37,UD38,UD39,UD40,UD41,UD42,UD43,UD44,UD45,UD46,UD47,UD48,UD49,UD50 )
                       select @billnumberid as BillNumberID,@billtype as BillType,c.ID,@inorout,UD1,UD2,UD3,UD4,UD5,UD6,UD7,UD8,UD9,UD10,UD11,UD12,UD13,UD14,UD15,UD16,UD17,UD18,UD19,UD20,UD21,UD22,UD23,UD24,UD25,UD26,UD27,UD28,UD29,UD30,UD31,UD32,UD33,UD34,UD35,UD36,UD37,UD38,UD39,UD40,UD41,UD42,UD43,UD44,UD45,UD46,UD47,UD48,UD49,UD50 
                       from {BillTypeOfTable.GetUserDefineDetailTable(dto.FromBillType)} a
                       inner join {BillTypeOfTable.GetDetailTable(dto.FromBillType)} b on a.Billnumberid=b.billnumberid and a.billtype=b.billtype and a.id=b.id
                       inner join (select * from {BillTypeOfTable.GetDetailTable(dto.BillType)} where billnumberid=@billnumberid and billtype=@billtype) c on c.{fromID}billnumberid=b.billnumberid and c.{fromID}billtype=b.billtype and c.{fromID}billid=b.id
                       where a.id in (select a from dbo.f_split(@frombillids,',')) and a.billtype in (select a from dbo.f_split(@frombilltypes,',')) and a.billnumberid in (select a from dbo.f_split(@frombillnumberids,','));";
            }
            // The two grids take different InOrOut values: the requisition bill keeps its
            // materials (first grid) as 1 and its products as 0, other bills the other way round.
            var inOrOut = isTwoGrid && dto.BillType == BillType.SELFMADE_MATERIALBILL_VCHTYPE ? 1 : 0;
            // The second grid matches rows through the second detail tables of both bills and
            // filters by the lists ending in 2. When isTwoGrid is false this statement is not
            // added and those three lists are passed as empty strings.
            if (isTwoGrid)
            {
                sqlstr += $@"insert into {BillTypeOfTable.GetUserDefineDetailTable(dto.BillType)} (BillNumberID,BillType,ID,InOrOut,UD1,UD2,UD3,UD4,UD5,UD6,UD7,UD8,UD9,UD10,UD11,UD12,UD13,UD14,UD15,UD16,UD17,UD18,UD19,UD20,UD21,UD22,UD23,UD24,UD25,UD26,UD27,UD28,UD29,UD30,UD31,UD32,UD33,UD34,UD35,UD36,UD37,UD38,UD39,UD40,UD41,UD42,UD43,UD44,UD45,UD46,UD47,UD48,UD49,UD50 )
                       select @billnumberid as BillNumberID,@billtype as BillType,c.ID,1-@inorout,UD1,UD2,UD3,UD4,UD5,UD6,UD7,UD8,UD9,UD10,UD11,UD12,UD13,UD14,UD15,UD16,UD17,UD18,UD19,UD20,UD21,UD22,UD23,UD24,UD25,UD26,UD27,UD28,UD29,UD30,UD31,UD32,UD33,UD34,UD35,UD36,UD37,UD38,UD39,UD40,UD41,UD42,UD43,UD44,UD45,UD46,UD47,UD48,UD49,UD50 
                       from {BillTypeOfTable.GetUserDefineDetailTable(dto.FromBillType)} a
                       inner join {BillTypeOfTable.GetDetailTable2(dto.FromBillType)} b on a.Billnumberid=b.billnumberid and a.billtype=b.billtype and a.id=b.id
                       inner join (select * from {BillTypeOfTable.GetDetailTable2(dto.BillType)} where billnumberid=@billnumberid and billtype=@billtype) c on c.{fromID}billnumberid=b.billnumberid and c.{fromID}billtype=b.billtype and c.{fromID}billid=b.id
                       where a.id in (select a from dbo.f_split(@frombillids2,',')) and a.billtype in (select a from dbo.f_split(@frombilltypes2,',')) and a.billnumberid in (select a from dbo.f_split(@frombillnumberids2,','));";
            }

            // All the statements run as a single batch in the caller's transaction. First-grid detail
            // rows are inserted with InOrOut set to @inorout, second-grid rows with the other value.
            dbContext.Execute(sqlstr,
                new
                {
                    billnumberid = dto.BillNumberID,
                    billtype = dto.BillType,
                    inorout = inOrOut,
                    frombillnumberid = dto.FromBillnumberID,
                    frombilltype = dto.FromBillType,
                    frombillids = string.Join(",", dto.FromBillIDs),
                    frombillnumberids = string.Join(",", dto.FromBillnumberIDs),
                    frombilltypes = string.Join(",", dto.FromBillTypes),
                    frombillids2 = isTwoGrid ? string.Join(",", dto.FromBillIDs2) : "",
                    frombillnumberids2 = isTwoGrid ? string.Join(",", dto.FromBillnumberIDs2) : "",
                    frombilltypes2 = isTwoGrid ? string.Join(",", dto.FromBillTypes2) : "",
                }, dbContext.Transaction);
        }
    }
}
