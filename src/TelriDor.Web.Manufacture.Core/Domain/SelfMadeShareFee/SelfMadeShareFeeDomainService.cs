/*
 * Loads, imports, saves and posts self-made share-fee bills, always through stored procedures run
 * on the caller's db context and its transaction. Save first checks that the tenant's account is
 * active, then runs the authorization checks. It then calls SaveCore, which inserts or updates the
 * header before writing the fee rows and the share rows as table parameters. Header first is
 * required because every detail row carries the header's BillNumberID. Each Post_* method runs one
 * procedure and turns a nonzero @intReturn into a PromptException carrying @strMsg, so the
 * caller's transaction can be abandoned.
 */
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Dogs;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Galbenia;
using Galbenia.Dependency;
using AutoMapper;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeShareFee.Entity;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeShareFee.Dto.OutDto;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeShareFee.Dto.InDto;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.Models;
using TelriDor.Repository;
using TelriDor.Web.BillPublicService.UserDefine;
using System.Data;
namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeShareFee
{
  public class SelfMadeShareFeeDomainService : BillBaseDominService, ISelfMadeShareFeeDomainService, ISaveBillDomainProvider<SelfMadeShareFeeIndexEntity>, ITransientDependency
  {
    /// <summary>
    /// Supplies TenantId for the account check, UserId as reviser on update, and UserId as poster
    /// in Post_SelfMadeShareFee.
    /// </summary>
    private readonly ITelriDorSession _session;
    public SelfMadeShareFeeDomainService(IDogsAppService dog, ITelriDorSession session) : base(dog)
    {
      _session = session;
    }
    /// <summary>
    /// 单据修改时查询单据
    /// </summary>
    /// <param name="context"></param>
    /// <param name="billNumberId"></param>
    /// <returns></returns>
    public SelfMadeShareFeeIndexOutputDto LoadBill(DomainEntityContext context, long billNumberId)
    {
      var db = context.dbContext;
      // The header, share rows and fee rows come from three procedures keyed by the same
      // BillNumberId. Both detail lists are attached to the header object, so a header row must
      // exist for the id.
      var result = db.QueryFirstOrDefault<SelfMadeShareFeeIndexOutputDto>("Gp_LoadSelfMadeShareFeeIndex", new { BillNumberId = billNumberId }, db.Transaction, commandType: CommandType.StoredProcedure);
      var data = db.Query<SelfMadeShareFeeBillOutputDto>("Gp_LoadSelfMadeShareFeeDetail", new { BillNumberId = billNumberId }, db.Transaction, commandType: CommandType.StoredProcedure).ToList();
      result.Details = data;
      var fee = db.Query<SelfMadeFeeBillOutputDto>("Gp_LoadSelfMadeShareFee", new { BillNumberId = billNumberId }, db.Transaction, commandType: CommandType.StoredProcedure).ToList();
      result.FeeDetails = fee;
      return result;
    }
    /// <summary>
    /// 导入收益费用分摊查询
    /// </summary>
    /// <param name="context"></param>
    /// <param name="ids"></param>
    /// <returns></returns>
    public SelfMadeShareFeeIndexOutputDto IntroduceReceiveByShareFeeBill(DomainEntityContext context, string ids)
    {
      var result = new SelfMadeShareFeeIndexOutputDto();
      var db = context.dbContext;

      // ids is passed through unchanged as one comma-separated string under the parameter name
      // idsArrary.
      var data = db.Query<SelfMadeShareFeeBillOutputDto>("Gp_IntroduceReceiveByShareFeeBill", new { idsArrary = ids}, db.Transaction, commandType: CommandType.StoredProcedure).ToList();
      result.Details = data;


      QueryBillUserDefineDataProvider provider = new QueryBillUserDefineDataProvider();
      // Each imported row is re-keyed to its source receive bill, using its number, its row id and
      // type 705 as written. The user-defined detail fields are then fetched for that source bill
      // and bound onto the row.
      result.Details.ForEach(item =>
      {
        //查询自定义从表数据
        QueryBillUserDefineDetailsDto queryBillUserDefineDetailsDto = new QueryBillUserDefineDetailsDto();
        queryBillUserDefineDetailsDto.BillNumberId = item.ReceiveBillNumberId;
        item.BillNumberID = item.ReceiveBillNumberId;
        item.BillType = 705;
        item.ID = item.ReceiveBillId;
        queryBillUserDefineDetailsDto.BillType = (BillType)705;//出库
        // The same id string is re-parsed for every row; int.Parse throws FormatException on an
        // empty or non-numeric entry, so "12,,13" fails while "12,13" gives [12, 13].
        queryBillUserDefineDetailsDto.Ids = ids.Split(',').Select(t => int.Parse(t)).ToList();//用Id来过滤相应数据
        var userDetails = provider.GetDetailsData(queryBillUserDefineDetailsDto);
        //自定义绑定到从表
        provider.SetUserDefineDetailsDataBinder(userDetails,item);       
      });
      return result;
    }
    /// <summary>
    /// 保存收益费用分摊
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    public BillHandleResult Save(DomainEntityContext<SelfMadeShareFeeIndexEntity> context)
    {
      var db = context.dbContext;
      var entity = context.Entity;
      if (db == null || entity == null)
      {
        // Both the connection and the entity are required; the exception message is only the
        // method name "Save".
        throw new NullReferenceException(nameof(Save));
      }
      //防写象
      CommonDomainValidator validator = new CommonDomainValidator(context.dbContext);
      validator.CheckAccountActived(_session.TenantId);
      //校验
      CheckBillIndex(context);
      //明细数据校验
      CheckBillDetails(context);

      //保存
      SaveCore(context);

      var message = $"编号为：{entity.BillCode}的单据保存成功！";
      // BillNumberid is read after SaveCore, so a new bill returns the id produced by the header
      // insert rather than its original value of zero or less.
      return new BillHandleResult
      {
        BillNumberid = entity.BillNumberID,
        Type = MsgType.WithOk,
        Message = message,
        State = BillHandleState.Success
      };

    }

    public void Post_Before_CheckShareFee(IDbContext db, PassBillIndexEntity entity)
    {

      var paras = new SqlDbParameters();
      paras.Add("@intBillNumberID", entity.BillNumberID);
      paras.Add("@intBillType", entity.BillType);
      // The output parameters start as 0 and an empty string and are read back only after Execute;
      // any nonzero code aborts.
      paras.AddOutParams("@intReturn", 0, DbType.Int32);
      paras.AddOutParams("@strMsg", string.Empty, DbType.String);
      db.Execute("GP_Post_Before_CheckSelfMadeShareFee", paras, db.Transaction, commandType: CommandType.StoredProcedure);
      var intReturn = paras.Get<int>("@intReturn");
      var strMsg = paras.Get<string>("@strMsg");
      if (intReturn != 0)
      {
        throw new PromptException(intReturn, strMsg);
      }
    }


    /// <summary>
    /// Same call-and-check pattern as the pre-post check, but it runs the receive-update procedure
    /// for the posted bill.
    /// </summary>
    public void Post_ShareFee_UpdateReceive(IDbContext db, PassBillIndexEntity entity)
    {

      var paras = new SqlDbParameters();
      paras.Add("@intBillNumberID", entity.BillNumberID);
      paras.Add("@intBillType", entity.BillType);
      paras.AddOutParams("@intReturn", 0, DbType.Int32);
      paras.AddOutParams("@strMsg", string.Empty, DbType.String);
      db.Execute("GP_Post_SelfMadeShareFee_UpdateReceive", paras, db.Transaction, commandType: CommandType.StoredProcedure);
      var intReturn = paras.Get<int>("@intReturn");
      var strMsg = paras.Get<string>("@strMsg");
      if (intReturn != 0)
      {
        throw new PromptException(intReturn, strMsg);
      }
    }

    public void Post_SelfMadeShareFee(IDbContext db, SelfMadeShareFeeIndexEntity entity)
    {

      var paras = new SqlDbParameters();
      paras.Add("@Poster", _session.UserId);
      paras.Add("@intBillNumberID", entity.BillNumberID);
      paras.Add("@intBillType", entity.BillType);
      paras.Add("@datBillDate", entity.BillDate);
      paras.Add("@intDID", entity.DID);
      paras.Add("@intEID", entity.EID);
      paras.Add("@intSID", entity.SID);
      paras.Add("@intPeriod", entity.Period);
      paras.Add("@decTotalMoney", entity.TotalMoney);
      // Both money parameters receive TotalMoney from the header entity.
      paras.Add("@decNTotalMoney", entity.TotalMoney);
      paras.AddOutParams("@intReturn", 0, DbType.Int32);
      paras.AddOutParams("@strMsg", string.Empty, DbType.String);
      db.Execute("GP_Post_SelfMadeShareFee", paras, db.Transaction, commandType: CommandType.StoredProcedure);
      var intReturn = paras.Get<int>("@intReturn");
      var strMsg = paras.Get<string>("@strMsg");
      if (intReturn != 0)
      {
        throw new PromptException(intReturn, strMsg);
      }
    }


    /// <summary>
    /// Same call-and-check pattern, here for the stock in/out procedure of the posted bill.
    /// </summary>
    public void Post_SelfMadeShareFee_InOutStockTable(IDbContext db, PassBillIndexEntity entity)
    {
      var paras = new SqlDbParameters();
      paras.Add("@intBillNumberID", entity.BillNumberID);
      paras.Add("@intBillType", entity.BillType);
      paras.AddOutParams("@intReturn", 0, DbType.Int32);
      paras.AddOutParams("@strMsg", string.Empty, DbType.String);
      db.Execute("GP_Post_SelfMadeShareFee_InOutStockTable", paras, db.Transaction, commandType: CommandType.StoredProcedure);
      var intReturn = paras.Get<int>("@intReturn");
      var strMsg = paras.Get<string>("@strMsg");
      if (intReturn != 0)
      {
        throw new PromptException(intReturn, strMsg);
      }
    }




    /// <summary>
    /// 判断是否可以保存单据
    /// </summary> 
    /// <param name="context"></param>
    private void CheckBillDetails(DomainEntityContext<SelfMadeShareFeeIndexEntity> context)
    {
    }

    /// <summary>
    /// 单据校验
    /// </summary>
    /// <param name="context"></param>
    private void CheckBillIndex(DomainEntityContext<SelfMadeShareFeeIndexEntity> context)
    {
      if (context == null)
      {
        throw new ArgumentNullException(nameof(context));
      }

      var db = context.dbContext;
      //校验授权锁
      var rvalue = dog.ValidateDogInfo(db);
      BillHandleResultException.ThrowError(rvalue.Code != "SUCCESS", rvalue.Msg);
      //校验省份能力
      rvalue = dog.ValidateToken(db);
      BillHandleResultException.ThrowError(rvalue.Code != "SUCCESS", rvalue.Msg);
      //校验账套
      rvalue = dog.ValidateAccount(db, ConnectionUtils.GetFxMasterDBName);
      BillHandleResultException.ThrowError(rvalue.Code != "SUCCESS", rvalue.Msg);
    }

    /// <summary>
    /// 保存单据
    /// </summary>
    private void SaveCore(DomainEntityContext<SelfMadeShareFeeIndexEntity> context)
    {


      var entity = context.Entity;

      // An id of zero or less means the bill has never been saved. The insert's returned id is
      // written back onto the entity so the detail rows below can reference it.
      if (entity.BillNumberID <= 0)  //新单
      {
        // 产生新单单号
        entity.Draft = true;
        entity.BillNumberID =  BillIndexSave(context);

      }
      else  //修改单据
      {
        // An existing bill keeps its id and has its header fields overwritten.
        BillIndexUpdate(context);
      }

      // Both detail writes run after either branch and depend on BillNumberID having been set
      // above.
      FeeDetailsSave(context);
      DetailsSave(context);
    }

    /// <summary>
    /// 修改单据
    /// </summary>
    /// <param name="context"></param>
    private void BillIndexUpdate(DomainEntityContext<SelfMadeShareFeeIndexEntity> context)
    {
      var db = context.dbContext;
      var entity = context.Entity;
      var paras = new SqlDbParameters();
      paras.Add("@BillNumberId", entity.BillNumberID);
      paras.Add("@BillType", entity.BillType);
      paras.Add("@BillDate", entity.BillDate);
      paras.Add("@BillCode", entity.BillCode);
      paras.Add("@SID", entity.SID);
      paras.Add("@DID", entity.DID);
      paras.Add("@EID", entity.EID);
      paras.Add("@Explain", entity.Explain);
      paras.Add("@Comment", entity.Comment);
      // Header totals are recomputed from the share details rather than taken from the entity. For
      // example, rows with Fee 100 and 50 give TotalMoney 150, and fee rows are not included.
      // Details must not be null, or Sum throws.
      paras.Add("@TotalQty", entity.Details.Sum(item => item.Qty)); ;
      paras.Add("@ImportType", entity.ImportType);
      paras.Add("@Reviser", _session.UserId);
      // The update stamp uses the server's local time.
      paras.Add("@LastUpdateTime", DateTime.Now);
      paras.Add("@SelfModeType", entity.SelfModeType);
      paras.Add("@TotalMoney", entity.Details.Sum(item =>item.Fee));
      paras.Add("@Period", entity.Period);
      paras.Add("@RedWord", entity.RedWord);
      db.Execute("GP_UpdateSelfMadeShareFeeIndex", paras, db.Transaction, commandType: CommandType.StoredProcedure);
    }

    /// <summary>
    /// 保存单据到表头
    /// </summary>
    /// <param name="context"></param>
    private long BillIndexSave(DomainEntityContext<SelfMadeShareFeeIndexEntity> context)
    {
      var db = context.dbContext;
      var entity = context.Entity;
      var paras = new SqlDbParameters();
      paras.Add("@BillType", entity.BillType);
      paras.Add("@BillDate", entity.BillDate);
      paras.Add("@BillCode", entity.BillCode);
      paras.Add("@SID", entity.SID);
      paras.Add("@DID", entity.DID);
      paras.Add("@EID", entity.EID);
      paras.Add("@Explain", entity.Explain);
      paras.Add("@Comment", entity.Comment);
      paras.Add("@TotalQty", entity.Details.Sum(item => item.Qty)); ;
      // IfAudit is fixed at 4 for every inserted header.
      paras.Add("@IfAudit", 4);
      paras.Add("@ImportType", entity.ImportType);
      paras.Add("@BillTime", entity.BillDate.ToDayAppendNowTime()); ;
      paras.Add("@Maker", entity.Maker);
      paras.Add("@CreateDate", DateTime.Now);
      paras.Add("@CheckTime", DateTime.Now);
      paras.Add("@SelfModeType", entity.SelfModeType);
      paras.Add("@TotalMoney", entity.Details.Sum(item => item.Fee));
      paras.Add("@Period", entity.Period);
      paras.Add("@RedWord", entity.RedWord);
      // This output parameter returns the new header's BillNumberID, which is read after Execute
      // and returned to SaveCore.
      paras.Add("@returnValue", 0, DbType.Int64, ParameterDirection.Output);
      db.Execute("GP_InsertSelfMadeShareFeeIndex", paras, db.Transaction, commandType: CommandType.StoredProcedure);
      return paras.Get<long>("@returnValue");
    }


    /// <summary>
    /// 保存费用明细
    /// </summary>
    /// <param name="context"></param>
    private void FeeDetailsSave(DomainEntityContext<SelfMadeShareFeeIndexEntity> context)
    {
      // Columns added by name alone are string-typed in DataTable, so every value below is
      // converted to text before the procedure receives it.
      var columns = new[]
{
               "BillNumberId", "BillType", "AID", "Total",
                 "NTotal", "BID", "FeeType", "Remarks", "SID", "Draft",
               "RedWord",
                   "ShowOrder"
      };
      DataTable dt = new DataTable();
      foreach (var c in columns) dt.Columns.Add(c);
      // One row per fee detail; an empty list still sends an empty table to the procedure.
      foreach (var sku in context.Entity.FeeDetails)
      {
        var r = dt.NewRow();
        r["BillNumberId"] = context.Entity.BillNumberID;
        r["BillType"] = context.Entity.BillType;
        r["AID"] = sku.AId;
        r["Total"] = sku.Total;
        // NTotal is given the same value as Total, and Draft is set to true for every row
        // regardless of the entity's own values.
        r["NTotal"] = sku.Total;
        r["BID"] = sku.Bid;
        r["FeeType"] = sku.FeeType;
        r["Remarks"] = sku.Remarks;
        r["SID"] = sku.Sid;
        r["Draft"] = true;
        r["RedWord"] = sku.RedWord;
        r["ShowOrder"] =sku.ShowOrder;
        dt.Rows.Add(r);
      }

      var db = context.dbContext;
      var paras = new SqlDbParameters();
      paras.Add("@detail", dt);
      db.Execute("Gp_InsertSelfMadeFeeDetailDT", paras, db.Transaction, commandType: CommandType.StoredProcedure);
    }


    /// <summary>
    /// 保存单据明细
    /// </summary>
    /// <param name="context"></param>
    private void DetailsSave(DomainEntityContext<SelfMadeShareFeeIndexEntity> context)
    {
      // These names, including "FatoryBurden", are the layout the insert procedure receives, so a
      // renamed column no longer lines up with it.
      var columns = new[]
{
               "BillNumberId", "BillType", "AID", "PID", "ReceiveBillNumberID",
                 "ReceiveBillType", "ReceiveBillID", "WID", "Qty", "DirectLabour",
                 "AidedProduction", "FatoryBurden", "OtherFee", "Fee", "Remarks", "SID", "Draft",
               "RedWord",
                   "ShowOrder"
      };
      DataTable dt = new DataTable();
      foreach (var c in columns) dt.Columns.Add(c);
      // Each share row keeps its source receive bill's number, type and row id alongside the
      // header's number and type.
      foreach (var sku in context.Entity.Details)
      {
        var r = dt.NewRow();
        r["BillNumberId"] = context.Entity.BillNumberID;
        r["BillType"] = context.Entity.BillType;
        r["AID"] = sku.Aid;
        r["PID"] = sku.Pid;
        r["ReceiveBillNumberID"] =sku.ReceiveBillNumberId;
        r["ReceiveBillType"] = sku.ReceiveBillType;
        r["ReceiveBillID"] = sku.ReceiveBillId;
        r["WID"] =sku.Wid;
        r["Qty"] = sku.Qty;
        r["DirectLabour"] = sku.DirectLabour;
        r["AidedProduction"] = sku.AidedProduction;
        r["FatoryBurden"] = sku.FatoryBurden;
        r["OtherFee"] = sku.OtherFee;
        r["Fee"] = sku.Fee;
        r["Remarks"] = sku.Remarks;
        r["SID"] = sku.Sid;
        // Draft is set to true here too, whatever the detail row holds.
        r["Draft"] = true;
        r["RedWord"] = sku.RedWord;
        r["ShowOrder"] =sku.ShowOrder;
        dt.Rows.Add(r);
      }

      var db = context.dbContext;
      var paras = new SqlDbParameters();
      paras.Add("@detail", dt);
      db.Execute("Gp_InsertSelfMadeShareFeeDetailDT", paras, db.Transaction, commandType: CommandType.StoredProcedure);
    }
  }
}
