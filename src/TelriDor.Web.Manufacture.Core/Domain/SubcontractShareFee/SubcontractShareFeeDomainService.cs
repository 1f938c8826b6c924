/*
 * Loads, imports and saves a subcontract share-fee bill, and runs the posting steps for it. The
 * bill is made of an index row, processing-cost detail rows and fee rows, and all work goes
 * through stored procedures on the caller's database context and transaction. Save checks the
 * account and runs the dog, token and account checks, then SaveCore inserts or updates the index
 * before writing the fee rows and then the detail rows as table parameters. LoadBill and the two
 * Introduce methods only read data and fill output DTOs. Each Post_ method calls one procedure and
 * turns a nonzero return code into a PromptException.
 */
#region

using System;
using System.Data;
using System.Linq;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Languages;
using TelriDor.Web.Manufacture.Core.Application.SubcontractShareFee.Dto.InDto;
using TelriDor.Web.Manufacture.Core.Application.SubcontractShareFee.Dto.OutDto;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractShareFee.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using JalviTec.ORM;

#endregion

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractShareFee
{
    /// <summary>
    /// Besides the injected session and the dog service handed to BillBaseDominService, the class
    /// keeps no fields of its own, so each method works only from the context or database passed
    /// in.
    /// </summary>
    public class SubcontractShareFeeDomainService : BillBaseDominService, ISubcontractShareFeeDomainService,
        ISaveBillDomainProvider<SubcontractShareFeeIndexEntity>, ITransientDependency
    {
        /// <summary>
        /// Session of the current user. Save reads its TenantId for the account check, and the
        /// index insert, index update and list-table posting read its UserId as maker, reviser and
        /// poster.
        /// </summary>
        private readonly ITelriDorSession _session;

        /// <summary>
        /// 构造函数注入
        /// </summary>
        /// <param name="dog"></param>
        /// <param name="session"></param>
        public SubcontractShareFeeDomainService(
            IDogsAppService dog, ITelriDorSession session) : base(dog)
        {
            // The dog service goes to the base constructor and is read back later as base.dog in
            // CheckBillIndex.
            this._session = session;
        }

        /// <summary>
        /// 加载页面所有信息
        /// </summary>
        /// <returns></returns>
        public SubcontractShareFeeIndexOutPutDto LoadBill(DomainEntityContext context, long billNumberId)
        {
            // All three queries run on the same connection inside the context's current
            // transaction, so a load made within a saving transaction sees that transaction's
            // uncommitted rows.
            var db = context.dbContext;
            // The index row comes back as the header DTO, and the detail and fee lists are
            // attached to it below.
            var dto = db.QueryFirstOrDefault<SubcontractShareFeeIndexOutPutDto>("Gp_LoadSubcontractShareFeeIndex", new { BillNumberId = billNumberId }, db.Transaction, null, CommandType.StoredProcedure);
            // Detail lines of the same bill, keyed by the same BillNumberId parameter, become
            // dto.Details.
            var details = db.Query<SubcontractShareFeeBillOutPutDto>("Gp_LoadSubcontractShareFeeDetail", new { BillNumberId = billNumberId }, db.Transaction, true, null, CommandType.StoredProcedure).ToList();
            dto.Details = details;
            // Fee rows come from a third procedure and fill FeeDetails, so the returned DTO
            // carries header, details and fees together.
            var feeDetails = db.Query<SubcontractFeeBillOutPutDto>("Gp_LoadSubcontractShareFee", new { BillNumberId = billNumberId }, db.Transaction, true, null, CommandType.StoredProcedure).ToList();
            dto.FeeDetails = feeDetails;
            return dto;
        }

        /// <summary>
        /// 引入外协收货明细
        /// </summary>
        /// <param name="context"></param>
        /// <param name="ids"></param>
        /// <returns></returns>
        public SubcontractShareFeeIndexOutPutDto IntroduceSubcontractReceive(DomainEntityContext context, string ids)
        {
            // A fresh DTO with only Details filled. Its header fields stay at their defaults
            // because the lines come from receive bills, not from a saved share-fee bill.
            var dto = new SubcontractShareFeeIndexOutPutDto();
            var db = context.dbContext;

            // ids is passed to the procedure unchanged as one comma-separated string, for example
            // "12,15".
            var details = db.Query<SubcontractShareFeeBillOutPutDto>("Gp_IntroduceSubcontractReceive", new { Ids = ids }, db.Transaction, true, null, CommandType.StoredProcedure).ToList();
            dto.Details = details;

            //导入用户自定义第三区数据
            var userDefineProvider = new QueryBillUserDefineDataProvider();
            // For each imported line, user-defined detail data is fetched and bound onto the line,
            // one lookup per line.
            dto.Details.ForEach(item =>
            {
                // The same ids string is split on commas and parsed to ints for every line, so
                // "12,15" gives the list [12, 15]. An empty or non-numeric entry, as in "12,,15",
                // makes int.Parse throw FormatException and stops the import.
                var queryUserDefineDto = new QueryBillUserDefineDetailsDto()
                {
                    Ids = ids.Split(',').Select(t => int.Parse(t)).ToList()
                };
                // The lookup is keyed by the receive bill this line came from.
                queryUserDefineDto.BillNumberId = item.ReceiveBillNumberId;
                // The line's own BillNumberID, BillType and ID are overwritten with the source
                // receive bill's number, the receive bill type and the receive line id, so these
                // fields describe the receive bill rather than the share-fee bill.
                item.BillNumberID = item.ReceiveBillNumberId;
                item.BillType = (int)BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE;
                item.ID = item.ReceiveBillId;
                // The query asks with the share-fee bill type while the item carries the receive
                // bill type. The binder then copies the fetched data onto the item.
                queryUserDefineDto.BillType = BillType.SUBCONTRACT_SHAREFEEBILL_VCHTYPE;
                var result = userDefineProvider.GetDetailsData(queryUserDefineDto);
                userDefineProvider.SetUserDefineDetailsDataBinder(result, item);
            });

            return dto;
        }

        /// <summary>
        /// 引入加工费专用
        /// </summary>
        /// <param name="context"></param>
        /// <param name="ids"></param>
        /// <returns></returns>
        public SubcontractShareFeeIndexOutPutDto IntroduceSubcontractFee(DomainEntityContext context, string ids)
        {

            // Mirrors the receive import but fills only FeeDetails and binds no user-defined data.
            var dto = new SubcontractShareFeeIndexOutPutDto();
            var db = context.dbContext;
            // As in the receive import, ids goes to the procedure as one comma-separated string.
            var feeDetails = db.Query<SubcontractFeeBillOutPutDto>("Gp_IntroduceSubcontractFee", new { Ids = ids }, db.Transaction, true, null, CommandType.StoredProcedure).ToList();
            dto.FeeDetails = feeDetails;
            return dto;
        }

        #region 保存
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public BillHandleResult Save(DomainEntityContext<SubcontractShareFeeIndexEntity> context)
        {
            // The order here matters: null inputs are rejected, then the tenant's account is
            // checked, then the dog checks run, and only after those calls return does SaveCore
            // write anything.
            var db = context.dbContext;
            var model = context.Entity;
            // A missing database context or a missing entity aborts with a NullReferenceException
            // whose message is "Save".
            if (db == null || model == null)
            {
                throw new NullReferenceException("Save");
            }
            //检查数据录入的合法性
            var commonDomain = new CommonDomainValidator(context.dbContext);
            //服务是否过期
            commonDomain.CheckAccountActived(_session.TenantId);
            //依赖检测
            CheckBillIndex(context);
            CheckBIllDetails(context);
            //保存单据
            SaveCore(context);
            // Built after SaveCore so that BillNumberid holds the id of a newly inserted bill
            // rather than the zero or negative value it arrived with. The message embeds BillCode.
            var result = new BillHandleResult
            {
                BillNumberid = model.BillNumberID,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据保存成功！", model.BillCode),
                State = BillHandleState.Success
            };
            return result;
        }
        /// <summary>
        /// 判断是保存，则执行保存方法
        /// </summary>
        private void SaveCore(DomainEntityContext<SubcontractShareFeeIndexEntity> context)
        {
            var dto = context.Entity;
            // An id of zero or below marks a new bill. For 0, BillIndexSave inserts the index and
            // its returned id, say 57, is written back onto the entity; an id of 57 instead runs
            // BillIndexUpdate.
            if (dto.BillNumberID <= 0)
            {
                dto.BillNumberID = BillIndexSave(context);
            }
            else
            {
                BillIndexUpdate(context);
            }
            // The index must be written first, because both detail writers copy
            // context.Entity.BillNumberID into every row and a new bill only gets that id from the
            // insert. Fee rows are written before detail rows.
            FeeDetailsSave(context);
            DetailsSave(context);
        }
        /// <summary>
        /// SID,DetailStockBill详细表     
        /// </summary>
        private void DetailsSave(DomainEntityContext<SubcontractShareFeeIndexEntity> context)
        {
            // This column list sets the columns of the DataTable sent as @detail. Adding, renaming
            // or moving a name here changes the table the procedure receives.
            var cols = new[] {"BillNumberId" , "BillType" , "AID" , "PID", "ReceiveBillNumberID" , "ReceiveBillType" , "ReceiveBillID" , "Qty" , "ProcessingCosts" , "OtherFee" , "NProcessingCosts" , "NOtherFee" , "Fee" , "NFee" , "Remarks" , "SID" , "Draft" , "RedWord" , "ShowOrder" };
            // Columns added by name alone get the DataTable default type of string, so each
            // assigned value is stored in text form.
            DataTable dt = new DataTable();
            foreach (var col in cols)
            {
                dt.Columns.Add(col);
            }

            // One row per detail. An empty Details list sends an empty table, and the procedure is
            // still called.
            foreach (var entity in context.Entity.Details)
            {
                var dr = dt.NewRow();
                // BillNumberId, BillType and SID come from the header, so every row points at the
                // bill just inserted or updated.
                dr["BillNumberId"] = context.Entity.BillNumberID;
                dr["BillType"] = context.Entity.BillType;
                dr["AID"] = entity.Aid;
                dr["PID"] = entity.Pid;
                dr["ReceiveBillNumberID"] = entity.ReceiveBillNumberId;
                dr["ReceiveBillType"] = entity.ReceiveBillType;
                dr["ReceiveBillID"] = entity.ReceiveBillId;
                dr["Qty"] = entity.Qty;
                dr["ProcessingCosts"] = entity.ProcessingCosts;
                dr["OtherFee"] = entity.OtherFee;
                // The N columns get the same values as their plain counterparts.
                dr["NProcessingCosts"] = entity.ProcessingCosts;
                dr["NOtherFee"] = entity.OtherFee;
                // Fee is derived here rather than read from the line: ProcessingCosts 120 and
                // OtherFee 30 give Fee 150 and NFee 150.
                dr["Fee"] = entity.ProcessingCosts + entity.OtherFee;
                dr["NFee"] = entity.ProcessingCosts + entity.OtherFee;
                dr["Remarks"] = entity.Remarks;
                dr["SID"] = context.Entity.SID;
                // Every detail row is written with Draft set to 1.
                dr["Draft"] = 1;
                dr["RedWord"] = entity.RedWord;
                dr["ShowOrder"] = entity.ShowOrder;
                dt.Rows.Add(dr);
            }
            var db = context.dbContext;
            var parameter = new SqlDbParameters();
            parameter.Add("@detail", dt);
            // All rows go in one call, on the context's transaction.
            db.Execute("Gp_InsertSubcontractShareFeeDetailDT", parameter, db.Transaction, commandType: CommandType.StoredProcedure);

        }

        /// <summary>
        ///  SID,DetailStockBill费用表 
        /// </summary>
        private void FeeDetailsSave(DomainEntityContext<SubcontractShareFeeIndexEntity> context)
        {
            // Same pattern as DetailsSave, for the fee rows and Gp_InsertSubcontractFeeDetailDT.
            // Here too the untyped columns hold the values as strings.
            var cols = new[] { "BillNumberId", "BillType", "AID", "Total", "NTotal", "FromBillNumberID", "FromBillType", "FromBillID", "Remarks", "DealBID", "BID", "SID", "Draft", "RedWord", "ShowOrder", "FeeType" };
            DataTable dt = new DataTable();
            foreach (var col in cols)
            {
                dt.Columns.Add(col);
            }
            // An empty FeeDetails list still calls the procedure, with an empty table.
            foreach (var entity in context.Entity.FeeDetails)
            {
                var dr = dt.NewRow();
                dr["BillNumberId"] = context.Entity.BillNumberID;
                dr["BillType"] = context.Entity.BillType;
                dr["AID"] = entity.AId;
                dr["Total"] = entity.Total;
                // NTotal copies Total.
                dr["NTotal"] = entity.Total;
                dr["FromBillNumberID"] = entity.FromBillNumberId;
                dr["FromBillType"] = entity.FromBillType;
                dr["FromBillID"] = entity.FromBillId;
                dr["Remarks"] = entity.Remarks;
                dr["DealBID"] = entity.DealBId;
                dr["BID"] = entity.BId;
                dr["SID"] = context.Entity.SID;
                // Draft is 1 on every fee row as well.
                dr["Draft"] = 1;
                dr["RedWord"] = entity.RedWord;
                dr["ShowOrder"] = entity.ShowOrder;
                dr["FeeType"] = entity.FeeType;
                dt.Rows.Add(dr);
            }
            var db = context.dbContext;
            var parameter = new SqlDbParameters();
            parameter.Add("@detail", dt);
            db.Execute("Gp_InsertSubcontractFeeDetailDT", parameter, db.Transaction, commandType: CommandType.StoredProcedure);
        }
        /// <summary>
        /// DetailStockBill索引修改
        /// </summary>
        /// <returns></returns>
        private void BillIndexUpdate(DomainEntityContext<SubcontractShareFeeIndexEntity> context)
        {
            // Update path. It sends the existing BillNumberId with the header fields, plus the
            // reviser and revision time; audit state, maker, creation time and bill time are not
            // sent.
            var db = context.dbContext;
            var entity = context.Entity;
            var parameter = new SqlDbParameters();
            parameter.Add("@BillNumberId", entity.BillNumberID);
            parameter.Add("@BillType", entity.BillType);
            parameter.Add("@BillDate", entity.BillDate);
            parameter.Add("@BillCode", entity.BillCode);
            parameter.Add("@BID", entity.BID);
            parameter.Add("@DealBID", entity.DealBID);
            parameter.Add("@SID", entity.SID);
            parameter.Add("@DID", entity.DID);
            // CID and Rate are fixed at 1 on both update and insert, whatever the entity holds.
            parameter.Add("@CID", 1);
            parameter.Add("@Rate", 1);
            parameter.Add("@EID", entity.EID);
            parameter.Add("@Explain", entity.Explain);
            parameter.Add("@Comment", entity.Comment);
            // The header quantity is recomputed from the details: quantities 2 and 3 give TotalQty
            // 5.
            parameter.Add("@TotalQty", entity.Details.Sum(item => item.Qty));
            parameter.Add("@ImportType", entity.ImportType);

            //修订人
            parameter.Add("@Reviser", this._session.UserId);
            //修订时间
            parameter.Add("@LastUpdateTime", DateTime.Now);
            // TotalMoney and NTotalMoney both sum each detail's Fee as it stands on the entity, so
            // lines with Fee 150 and 40 give 190 for each.
            parameter.Add("@TotalMoney", entity.Details.Sum(item => item.Fee));
            parameter.Add("@NTotalMoney", entity.Details.Sum(item => item.Fee));
            parameter.Add("@Period", entity.Period);
            parameter.Add("@IfYearBill", entity.IfYearBill);
            parameter.Add("@IsIni", entity.IsIni);
            parameter.Add("@RedWord", entity.RedWord);
            parameter.Add("@TotalInMoney", entity.TotalInMoney);
            parameter.Add("@NTotalInMoney", entity.NTotalInMoney);
            parameter.Add("@IfMulAccount", entity.IfMulAccount);
            parameter.Add("@AID", entity.AID);
            parameter.Add("@SettleState", entity.SettleState);
            parameter.Add("@SettleStyle", entity.SettleStyle);
            parameter.Add("@CompleteTotal", entity.CompleteTotal);
            parameter.Add("@NCompleteTotal", entity.NCompleteTotal);
            parameter.Add("@IniCompleteTotal", entity.IniCompleteTotal);
            parameter.Add("@IniNCompleteTotal", entity.IniNCompleteTotal);
            parameter.Add("@PreferenceMoney", entity.PreferenceMoney);
            parameter.Add("@NPreferenceMoney", entity.NPreferenceMoney);
            parameter.Add("@AlertDay", entity.AlertDay);
            parameter.Add("@IsCheckAccount", entity.IsCheckAccount);
            parameter.Add("@Reconciliation", entity.Reconciliation);
            parameter.Add("@IsRevisedAfterChecked", entity.IsRevisedAfterChecked);
            //本单是否已追加数据,后面已经生成下游单据
            parameter.Add("@IsAppended", entity.IsAppended);
            //班组
            parameter.Add("@TeamNo", entity.TeamNo);
            //财务复核人
            parameter.Add("@FinanceReview", entity.FinanceReview);
            //出纳
            parameter.Add("@FinancialAuditor", entity.FinancialAuditor);
            //红冲原因
            parameter.Add("@RedReason", entity.RedReason);

            // IsAllModify is sent only on update; the insert has no such parameter.
            parameter.Add("@IsAllModify", entity.IsAllModify);

            // Runs in the same transaction as the detail writes that follow in SaveCore.
            db.Execute("Gp_UpdateSubcontractShareFeeIndex", parameter, db.Transaction, commandType: CommandType.StoredProcedure);
        }


        /// <summary>
        /// 新增DetailStockBill索引
        /// </summary>
        /// <returns></returns>
        private long BillIndexSave(DomainEntityContext<SubcontractShareFeeIndexEntity> context)
        {
            // Insert path. It sends the same header fields as BillIndexUpdate minus BillNumberId,
            // the reviser and IsAllModify, and adds audit state, bill time, maker, and creation
            // and check times.
            var db = context.dbContext;
            var entity = context.Entity;
            var parameter = new SqlDbParameters();
            parameter.Add("@BillType", entity.BillType);
            parameter.Add("@BillDate", entity.BillDate);
            parameter.Add("@BillCode", entity.BillCode);
            parameter.Add("@BID", entity.BID);
            parameter.Add("@DealBID", entity.DealBID);
            parameter.Add("@SID", entity.SID);
            parameter.Add("@DID", entity.DID);
            parameter.Add("@CID", 1);
            parameter.Add("@Rate", 1);
            parameter.Add("@EID", entity.EID);
            parameter.Add("@Explain", entity.Explain);
            parameter.Add("@Comment", entity.Comment);
            parameter.Add("@TotalQty", entity.Details.Sum(item => item.Qty));
            // A new bill always starts as IfAuditStatus.OriginalDraft.
            parameter.Add("@IfAudit", (int)IfAuditStatus.OriginalDraft);
            parameter.Add("@ImportType", entity.ImportType);
            // BillTime combines the chosen BillDate with the current time through
            // ToDayAppendNowTime.
            parameter.Add("@BillTime", entity.BillDate.ToDayAppendNowTime());
            //制单人
            parameter.Add("@Maker", _session.UserId);
            //制单时间
            parameter.Add("@CreateDate", DateTime.Now);
            //审核时间
            parameter.Add("@CheckTime", DateTime.Now);
            parameter.Add("@TotalMoney", entity.Details.Sum(item => item.Fee));
            parameter.Add("@NTotalMoney", entity.Details.Sum(item => item.Fee));
            parameter.Add("@Period", entity.Period);
            parameter.Add("@IfYearBill", entity.IfYearBill);
            parameter.Add("@IsIni", entity.IsIni);
            parameter.Add("@RedWord", entity.RedWord);
            parameter.Add("@TotalInMoney", entity.TotalInMoney);
            parameter.Add("@NTotalInMoney", entity.NTotalInMoney);
            parameter.Add("@IfMulAccount", entity.IfMulAccount);
            parameter.Add("@AID", entity.AID);
            parameter.Add("@SettleState", entity.SettleState);
            parameter.Add("@SettleStyle", entity.SettleStyle);
            parameter.Add("@CompleteTotal", entity.CompleteTotal);
            parameter.Add("@NCompleteTotal", entity.NCompleteTotal);
            parameter.Add("@IniCompleteTotal", entity.IniCompleteTotal);
            parameter.Add("@IniNCompleteTotal", entity.IniNCompleteTotal);
            parameter.Add("@PreferenceMoney", entity.PreferenceMoney);
            parameter.Add("@NPreferenceMoney", entity.NPreferenceMoney);
            parameter.Add("@AlertDay", entity.AlertDay);
            parameter.Add("@IsCheckAccount", entity.IsCheckAccount);
            parameter.Add("@Reconciliation", entity.Reconciliation);
            parameter.Add("@IsRevisedAfterChecked", entity.IsRevisedAfterChecked);
            //本单是否已追加数据,后面已经生成下游单据
            parameter.Add("@IsAppended", entity.IsAppended);
            //班组
            parameter.Add("@TeamNo", entity.TeamNo);
            //财务复核人
            parameter.Add("@FinanceReview", entity.FinanceReview);
            //出纳
            parameter.Add("@FinancialAuditor", entity.FinancialAuditor);
            //红冲原因
            parameter.Add("@RedReason", entity.RedReason);

            //返回单据编号
            parameter.Add("@returnValue", 0, DbType.Int64, ParameterDirection.Output);
            //插入DetailStockBill索引
            db.Execute("Gp_InsertSubcontractShareFeeIndex", parameter, db.Transaction, commandType: CommandType.StoredProcedure);
            // The new id comes back through the @returnValue output parameter, declared as Int64
            // with an initial 0. SaveCore stores it on the entity.
            return parameter.Get<long>("@returnValue");
        }


        /// <summary>
        /// 判断数据是否合法
        /// </summary>
        private void CheckBIllDetails(DomainEntityContext<SubcontractShareFeeIndexEntity> context)
        {
        }

        /// <summary>
        /// 保存入库检测索引基本信息
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        private void CheckBillIndex(DomainEntityContext<SubcontractShareFeeIndexEntity> context)
        {
            // Throws ArgumentNullException when context is null.
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }
            var db = context.dbContext;
            // Three dog service checks run in order: dog info, token, then account against the
            // master database name from ConnectionUtils. Each result's Code is compared with
            // ResultCode.SUCCESS as a string, and that mismatch flag goes with the result's Msg to
            // BillHandleResultException.ThrowError before the next check runs.
            var dogResult = base.dog.ValidateDogInfo(db);
            BillHandleResultException.ThrowError(dogResult.Code != ResultCode.SUCCESS.ToString(), dogResult.Msg);
            dogResult = base.dog.ValidateToken(db);
            BillHandleResultException.ThrowError(dogResult.Code != ResultCode.SUCCESS.ToString(), dogResult.Msg);
            dogResult = base.dog.ValidateAccount(db, ConnectionUtils.GetFxMasterDBName);
            BillHandleResultException.ThrowError(dogResult.Code != ResultCode.SUCCESS.ToString(), dogResult.Msg);
        }
        #endregion


        public void Post_Before_CheckShareFee(IDbContext db, PassBillIndexEntity entity)
        {
            var parameter = new SqlDbParameters();
            parameter.Add("@intBillNumberID", entity.BillNumberID);
            parameter.Add("@intBillType", entity.BillType);
            parameter.AddOutParams("@intReturn", 0, DbType.Int32);
            // @strMsg starts empty and is read back after the call as the procedure's message.
            parameter.AddOutParams("@strMsg", "", DbType.String);
            db.Execute("GP_Post_Before_CheckSubcontractShareFee", parameter, db.Transaction, commandType: CommandType.StoredProcedure);
            int intReturn = parameter.Get<int>("@intReturn");
            string msg = parameter.Get<string>("@strMsg");
            if (intReturn != 0)
            {
                throw new PromptException(intReturn, msg);
            }
        }

        public void Post_SubContractShareFee_ListTable(IDbContext dbContext, SubcontractShareFeeIndexEntity entity)
        {
            var para = new SqlDbParameters();
            para.Add("@Poster", this._session.UserId);
            para.Add("@intBillNumberID", entity.BillNumberID);
            para.Add("@intBillType", entity.BillType);
            para.Add("@datBillDate", entity.BillDate);
            para.Add("@intCID", entity.CID);
            para.Add("@intDID", entity.DID);
            para.Add("@intEID", entity.EID);
            para.Add("@intSID", entity.SID);
            para.Add("@intPeriod", entity.Period);
            para.Add("@decTotalMoney", entity.TotalMoney);
            // Both money parameters receive entity.TotalMoney, so with TotalMoney 190 each one is
            // 190.
            para.Add("@decNTotalMoney", entity.TotalMoney);
            para.AddOutParams("@intReturn", 0, DbType.Int32);
            para.AddOutParams("@strMsg", "", DbType.String);
            dbContext.Execute("GP_Post_SubcontractShareFee", para, dbContext.Transaction, commandType: CommandType.StoredProcedure);
            int intReturn = para.Get<int>("@intReturn");
            string msg = para.Get<string>("@strMsg");
            if (intReturn != 0)
            {
                throw new PromptException(intReturn, msg);
            }
        }

        /// <summary>
        /// 回写转单依赖信息
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="entity"></param>
        public void Post_SubContract_Writeback(IDbContext dbContext, SubcontractShareFeeIndexEntity entity)
        {
            // Only the bill number and type are passed, and the result follows the same
            // return-code rule as the other posting calls.
            var para = new SqlDbParameters();
            para.Add("@intBillNumberID", entity.BillNumberID);
            para.Add("@intBillType", entity.BillType);
            para.AddOutParams("@intReturn", 0, DbType.Int32);
            para.AddOutParams("@strMsg", "", DbType.String);
            dbContext.Execute("GP_Post_SubContractShareFee_WriteBack", para, dbContext.Transaction, commandType: CommandType.StoredProcedure);
            int intReturn = para.Get<int>("@intReturn");
            string msg = para.Get<string>("@strMsg");
            if (intReturn != 0)
            {
                throw new PromptException(intReturn, msg);
            }
        }
        /// <summary>
        /// Same shape as Post_Before_CheckShareFee but calls the in/out stock procedure. Like that
        /// method it takes a PassBillIndexEntity, while the list-table and write-back calls take
        /// the full SubcontractShareFeeIndexEntity.
        /// </summary>
        public void Post_ShareFee_InOutStockTable(IDbContext db, PassBillIndexEntity entity)
        {
            var parameter = new SqlDbParameters();
            parameter.Add("@intBillNumberID", entity.BillNumberID);
            parameter.Add("@intBillType", entity.BillType);
            parameter.AddOutParams("@intReturn", 0, DbType.Int32);
            parameter.AddOutParams("@strMsg", "", DbType.String);
            db.Execute("GP_Post_SubContractShareFee_InOutStockTable", parameter, db.Transaction, commandType: CommandType.StoredProcedure);
            int intReturn = parameter.Get<int>("@intReturn");
            string msg = parameter.Get<string>("@strMsg");
            if (intReturn != 0)
            {
                throw new PromptException(intReturn, msg);
            }
        }
    }
}
