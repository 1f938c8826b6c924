/*
 * Saves subcontract task bill headers and loads bill data for turning one bill type into another,
 * running all of its own queries inside the caller's transaction. Save runs the checks (the three
 * dog validations, an active account and the bill code), then inserts or updates the header,
 * passes the same context to the material and product domain services, and finally writes quantity
 * adjustments back to source task rows and QC completion flags. The three Load methods call stored
 * procedures and fill a SubcontractTaskOrderIndex_LoadBillDto with product rows and material
 * detail rows. SaveAfterValidator and SavePriceTrack are public steps that Save itself does not
 * call. Every query and command issued directly here passes dbContext.Transaction, so it commits
 * or rolls back together with the rest of the caller's work.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.Models;
using System.Linq;
using System;
using System.Data;
using TelriDor.Web.Core.Billings.Exceptions;
using System.Text;
using TelriDor.Web.Manufacture.Core.Application.SubcontractTask;
using TelriDor.Web.Manufacture.Core.Application.SubcontractTask.Dtos;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractTask
{
    /// <summary>
    /// Domain service for the subcontract task bill. It also acts as the save provider for
    /// Bill_SubcontractTaskOrderIndex_Entity, and its marker interface registers it as a transient
    /// dependency.
    /// </summary>
    public class SubcontractTaskDoMainService : BillBaseDominService, ISubcontractTaskDoMainService, ISaveBillDomainProvider<Bill_SubcontractTaskOrderIndex_Entity>, ITransientDependency
    {
        /// <summary>
        /// Both helper services are created in the constructor rather than injected. SaveCore hands
        /// them the context only after the header has a BillNumberID.
        /// </summary>
        private readonly SubcontractTaskMaterialDomainService materialDomain;
        private readonly SubcontractTaskProductDomainService productDomain;
        /// <summary>
        /// The session supplies TenantId for the account check and UserId for the auditor column
        /// and for the validator's operator parameter.
        /// </summary>
        private readonly ITelriDorSession session;

        public SubcontractTaskDoMainService(ITelriDorSession session, IDogsAppService dog)
            : base(dog)
        {
            this.session = session;
            materialDomain = new SubcontractTaskMaterialDomainService();
            productDomain = new SubcontractTaskProductDomainService();
        }

        /// <summary>
        /// Runs the gatekeeping checks in a fixed order. Each dog call returns a result whose Code
        /// must equal "SUCCESS"; otherwise ThrowError raises with that result's Msg. The first
        /// failure therefore stops the save before anything is written.
        /// </summary>
        private void CheckBillIndex(DomainEntityContext<Bill_SubcontractTaskOrderIndex_Entity> context)
        {
            var dbContext = context.dbContext;
            var Entity = context.Entity;
            var dogResult = dog.ValidateDogInfo(dbContext);
            BillHandleResultException.ThrowError(dogResult.Code != "SUCCESS", dogResult.Msg);

            dogResult = dog.ValidateToken(dbContext);
            BillHandleResultException.ThrowError(dogResult.Code != "SUCCESS", dogResult.Msg);

            // The account check runs against the master database name taken from ConnectionUtils,
            // not against the bill's own database.
            dogResult = dog.ValidateAccount(dbContext, ConnectionUtils.GetFxMasterDBName);
            BillHandleResultException.ThrowError(dogResult.Code != "SUCCESS", dogResult.Msg);

            var comoonDomain = new CommonDomainValidator(context.dbContext);
            comoonDomain.CheckAccountActived(session.TenantId); //验证账套是否可用

            // The UserConfigSetting.IfBillCode flag chooses the check: CheckBillCode when it is
            // off, CheckBillCodeWithConfirm when it is on. Both receive the BillNumberID, so an
            // existing bill can be told apart from a new one.
            if (!UserConfigSetting.IfBillCode)
            {
                comoonDomain.CheckBillCode((BillType)Entity.BillType, Entity.BillCode, Entity.BillNumberID);
                return;
            }

            comoonDomain.CheckBillCodeWithConfirm((BillType)Entity.BillType, Entity.BillCode, Entity.BillNumberID);
        }

        private void CheckBillDetails(DomainEntityContext<Bill_SubcontractTaskOrderIndex_Entity> context)
        {
        }

        /// <summary>
        ///     生产加工任务单保存
        /// </summary>
        /// <param name="context">单据上下文</param>
        /// <returns>保存之后后台状态和提示</returns>
        public BillHandleResult Save(DomainEntityContext<Bill_SubcontractTaskOrderIndex_Entity> context)
        {
            var dbContext = context.dbContext;
            var Entity = context.Entity;
            // Fails before any validation or write when the context lacks a database context or an
            // entity. The exception message is only the method name.
            if (dbContext == null || Entity == null)
            {
                throw new NullReferenceException(nameof(Save));
            }

            var comoonDomain = new CommonDomainValidator(context.dbContext);
            comoonDomain.CheckAccountActived(session.TenantId); //验证账套是否可用
            // The checks must finish before SaveCore writes anything, and SaveCore must run before
            // After_SaveCore, because the after-save steps read the BillNumberID that SaveCore
            // assigns to a new bill.
            CheckBillIndex(context);
            CheckBillDetails(context);

            //单据保存之前的公共业务操作

            Before_SaveCore(context);

            //执行保存操作

            SaveCore(context);

            //单据保存之后的公共业务操作

            After_SaveCore(context);

            // For a new bill, the BillNumberID returned to the caller is the id produced by the
            // insert in BillIndexSave.
            var msg = $"编号为：{Entity.BillCode}的单据保存成功！";
            return new BillHandleResult { BillNumberid = Entity.BillNumberID, Type = MsgType.WithOk, Message = msg };
        }

        /// <summary>
        /// Decides between insert and update, then saves the child rows. The header is written
        /// first so that the material and product services see the final BillNumberID.
        /// </summary>
        private void SaveCore(DomainEntityContext<Bill_SubcontractTaskOrderIndex_Entity> context)
        {
            var dbContext = context.dbContext;
            var Entity = context.Entity;

            // A BillNumberID of zero or less marks a bill that is not stored yet. The new id is
            // written back onto the entity so that later steps can key on it.
            if (Entity.BillNumberID <= 0)
            {
                Entity.BillNumberID = BillIndexSave(context);
            }
            else
            {
                BillIndexUpdate(context);
            }

            //保存单据材料信息

            materialDomain.Save(context);

            //保存单据成品信息

            productDomain.Save(context);
        }

        /// <summary>
        ///     保存生产加工任务单
        /// </summary>
        /// <param name="context">单据上下文</param>
        private long BillIndexSave(DomainEntityContext<Bill_SubcontractTaskOrderIndex_Entity> context)
        {
            var dbContext = context.dbContext;
            var Entity = context.Entity;
            // CreateDate is set only here, so an update keeps the creation time it already has.
            Entity.CreateDate = DateTime.Now;
            // BillTime keeps the day of BillDate and adds the current time of day, which matches
            // what the UPDATE computes in SQL.
            Entity.BillTime = Entity.BillDate.ToDayAppendNowTime();
            // The value returned by the insert becomes the new BillNumberID.
            return dbContext.Insert(Entity, dbContext.Transaction);
        }

        /// <summary>
        ///     更新生产加工任务单
        /// </summary>
        /// <param name="context">单据上下文</param>
        private void BillIndexUpdate(DomainEntityContext<Bill_SubcontractTaskOrderIndex_Entity> context)
        {
            // Overwrites the stored header row that matches both BillNumberID and BillType. Maker
            // and CreateDate are left out of the SET list, so an edit does not change them.
            var dbContext = context.dbContext;
            var Entity = context.Entity;
            var updateSql = new StringBuilder();
            updateSql.AppendLine("UPDATE dbo.Bill_SubcontractOrderIndex SET ");
            // BillTime is rebuilt in SQL from two parts. Style 23 of @BillDate gives the
            // yyyy-mm-dd date, and style 14 of getdate() gives the hh:mi:ss:mmm time; the two are
            // joined with a space.
            updateSql.AppendLine(@"[BillDate] =@BillDate
                            ,[BillCode] =@BillCode
                            ,[SID] =@SID
                            ,[DealBID] =@DealBID
                            ,[EID] =@EID
                            ,CID=@CID
                            ,Rate=@Rate
                            ,Tax=@Tax
                            ,[Explain] =@Explain 
                            ,[Comment] =@Comment 
                            ,[TotalQty] =@TotalQty 
                            ,[ImportType] =@ImportType
                            ,[BillTime] =convert(datetime,CONVERT(varchar(100), @BillDate, 23)+' '+convert(varchar(100),getdate(),14),101)
                           --,[Maker] =@Maker 
                            ,[Reviser] =@Reviser
                            ,[LastUpdateTime] =@LastUpdateTime 
                            ,[DID] =@DID
                            ,Auditor=@Auditor
                            ,IsReceive=@IsReceive
                            ,prepricenum=@prepricenum
                            ,[IfGetLastMatr] = @IfGetLastMatr
                            ,SubcontractType=@SubcontractType");
            // Updates are keyed on BillType as well as BillNumberID, so rows of another bill type
            // that share the same id are not touched.
            updateSql.AppendLine("WHERE BillnumberID=@billnumberid AND Billtype=@billtype");
            var updateParam = new SqlDbParameters();
            updateParam.Add("@billnumberid", Entity.BillNumberID);
            updateParam.Add("@billtype", Entity.BillType);
            updateParam.Add("@BillDate", Entity.BillDate);
            updateParam.Add("@BillCode", Entity.BillCode);
            updateParam.Add("@SID", Entity.SID);
            updateParam.Add("@DealBID", Entity.DealBID);
            updateParam.Add("@EID", Entity.EID);
            updateParam.Add("@CID", Entity.CID);
            updateParam.Add("@Rate", Entity.Rate);
            updateParam.Add("@Tax", Entity.Tax);
            updateParam.Add("@IfGetLastMatr", Entity.IfGetLastMatr);
            // The auditor is recorded as the current user only when IfAudit is 1; otherwise the
            // column is set to 0.
            var auditor = Entity.IfAudit == 1 ? session.UserId : 0;
            updateParam.Add("@Auditor", auditor);
            updateParam.AddString("@Explain", Entity.Explain, "");
            updateParam.AddString("@Comment", Entity.Comment, "");
            updateParam.Add("@TotalQty", Entity.TotalQty);
            updateParam.AddInt("@ImportType", Entity.ImportType);
            updateParam.Add("@Reviser", Entity.Reviser);
            updateParam.Add("@LastUpdateTime", DateTime.Now);
            updateParam.Add("@DID", Entity.DID);
            updateParam.Add("@prepricenum", Entity.PrePriceNum);
            updateParam.Add("@SubcontractType", Entity.SubcontractType);
            // IsReceive is stored as true only when no product row is unreceived. An empty
            // Products list therefore also gives true, because Any returns false.
            if (Entity.Products.Any(s => !s.IsReceive))
            {
                updateParam.Add("@IsReceive", false);

            }
            else
            {
                updateParam.Add("@IsReceive", true);
            }
            dbContext.Execute(updateSql.ToString(), updateParam, dbContext.Transaction);
        }

        /// <summary>
        /// 单据加载，计划任务单单据转单
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <param name="DetailID"></param>
        /// <returns></returns>
        public SubcontractTaskOrderIndex_LoadBillDto LoadPlanBill(DomainEntityContext context, long BillNumberID, string DetailID, int IfGetLastMatr)
        {
            // Loads a plan bill (SUBCONTRACT_PLAYBILL_VCHTYPE) so it can be converted into a task
            // bill. First it loads the product rows, then the material details selected by
            // DetailID.
            var resultDto = new SubcontractTaskOrderIndex_LoadBillDto();
            var dbContext = context.dbContext;
            var param = new SqlDbParameters();
            param.Add("@BillNumberID", BillNumberID);
            param.Add("@DetailID", DetailID);
            param.Add("@BillType", BillType.SUBCONTRACT_PLAYBILL_VCHTYPE);
            var list_product = dbContext.Query<SubcontractTaskBill_Product_LoadBillDto>("[Gp_LoadUpBill_PlanBillIndex]", param, dbContext.Transaction, true, null, CommandType.StoredProcedure).ToList();
            // When the first procedure returns no product rows, the load stops with a
            // MessageException, and the detail query never runs.
            if (list_product == null || list_product.Count <= 0)
            {
                throw new MessageException("单据不存在或单据产成品明细不匹配,请确认后重试!");
            }
            resultDto.Products = list_product;
            // Header fields are copied from the first product row only, so the procedure is
            // expected to repeat the same header values on every row.
            resultDto.EID = list_product[0].EID;
            resultDto.EFullName = list_product[0].EFullName;
            resultDto.DealBID = list_product[0].DealBID;
            resultDto.DealBName = list_product[0].DealBName;
            resultDto.DID = list_product[0].DID;
            resultDto.DFullName = list_product[0].DFullName;
            resultDto.EFullName = list_product[0].EFullName;

            // The members of the anonymous object become the procedure's parameters. DetailID is
            // passed under the name SelectDetailID, and IfGetLastMatr is passed as an int.
            var list_details = dbContext.Query<SubcontractTaskBill_LoadBillDto>("[Gp_LoadUpBill_PlanBillDetail]", new { SelectDetailID = DetailID, BillType = BillType.SUBCONTRACT_PLAYBILL_VCHTYPE, IfGetLastMatr }, dbContext.Transaction, true, null, CommandType.StoredProcedure).ToList();
            resultDto.Details = list_details;
            return resultDto;
        }

        /// <summary>
        /// 单据加载，加工任务单到出入库
        /// </summary>
        public SubcontractTaskOrderIndex_LoadBillDto LoadTaskBill(DomainEntityContext context, long BillNumberID, string DetailID, bool IfGetLastMatr)
        {
            // Loads task bill products for stock in and out. Unlike the other two Load methods, it
            // does not throw when no product rows are found; Products is then an empty list.
            var resultDto = new SubcontractTaskOrderIndex_LoadBillDto();
            var dbContext = context.dbContext;
            var param = new SqlDbParameters();
            param.Add("@BillNumberID", BillNumberID);
            param.Add("@BillType", (int)BillType.SUBCONTRACT_TASKBILL_VCHTYPE);
            param.Add("@DetailID", DetailID);
            var list_product = dbContext.Query<SubcontractTaskBill_Product_LoadBillDto>("Web_LoadBill_Product_SubcontractTaskBillDetail", param, dbContext.Transaction, true, null, CommandType.StoredProcedure).ToList();
            resultDto.Products = list_product;
            // Material detail rows are queried only when IfGetLastMatr is true. Otherwise Details
            // keeps whatever value the DTO was created with.
            if (IfGetLastMatr)
            {
                var list_details = dbContext.Query<SubcontractTaskBill_LoadBillDto>("Web_LoadBill_Material_SubcontractTaskBillDetail", new { SelectDetailID = DetailID, BillType = (int)BillType.SUBCONTRACT_TASKBILL_VCHTYPE }, dbContext.Transaction, true, null, CommandType.StoredProcedure).ToList();
                resultDto.Details = list_details;
            }
            return resultDto;
        }

        /// <summary>
        /// 单据加载，加工任务单单据转单
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <param name="DetailID"></param>
        /// <returns></returns>
        public SubcontractTaskOrderIndex_LoadBillDto LoadOrderBill(DomainEntityContext context, long BillNumberID, string DetailID, int IfGetLastMatr)
        {
            // Converts an existing task bill in the same way as LoadPlanBill, but with the
            // task-bill procedures. It copies no header fields from the product rows and does not
            // send BillType to the detail procedure.
            var resultDto = new SubcontractTaskOrderIndex_LoadBillDto();
            var dbContext = context.dbContext;
            var param = new SqlDbParameters();
            param.Add("@BillNumberID", BillNumberID);
            param.Add("@DetailID", DetailID);
            param.Add("@BillType", BillType.SUBCONTRACT_TASKBILL_VCHTYPE);
            // An empty product result ends the load with a MessageException before the material
            // details are queried.
            var list_product = dbContext.Query<SubcontractTaskBill_Product_LoadBillDto>("[Gp_TaskLoadUpBill_OrderBillIndex]", param, dbContext.Transaction, true, null, CommandType.StoredProcedure).ToList();
            if (list_product == null || list_product.Count <= 0)
            {
                throw new MessageException("单据不存在");
            }

            resultDto.Products = list_product;

            var list_details = dbContext.Query<SubcontractTaskBill_LoadBillDto>("[Gp_TaskLoadUpBill_OrderBillDetail]", new { SelectDetailID = DetailID, IfGetLastMatr }, dbContext.Transaction, true, null, CommandType.StoredProcedure).ToList();
            resultDto.Details = list_details;
            return resultDto;
        }

        /// <summary>
        /// 保存后验证有效性
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="dbContext"></param>
        /// <returns></returns>
        public bool SaveAfterValidator(BillIndexEntity entity, IDbContext dbContext)
        {
            // Hands post-save validation to a stored procedure, identified by the current user,
            // the bill id and the bill type. The procedure reports back through two output
            // parameters.
            var dbParameter = new SqlDbParameters();
            dbParameter.Add("@OperatorId", session.UserId);
            dbParameter.Add("@BillNumberID", entity.BillNumberID);
            dbParameter.Add("@BillType", entity.BillType);
            // @intReturn reports the result, where 0 means the bill passed. @strMsg holds up to
            // 600 characters of explanation.
            dbParameter.AddOutParams("@intReturn", 0, DbType.Int32);
            dbParameter.AddOutParams("@strMsg", "", DbType.String, 600);

            dbContext.Execute("GP_SubcontractTaskBill_SaveAfterValidator", dbParameter, dbContext.Transaction, null, CommandType.StoredProcedure);
            // A nonzero @intReturn makes ThrowStateError raise the procedure's message. A zero
            // result returns true.
            if (dbParameter.Get<int>("@intReturn") != 0)
            {
                BillHandleResultException.ThrowStateError(dbParameter.Get<string>("@strMsg"));
                return false;
            }
            return true;
        }

        /// <summary>
        /// 保存价格跟踪
        /// </summary>
        /// <param name="context"></param>
        public void SavePriceTrack(DomainEntityContext<Bill_SubcontractTaskOrderIndex_Entity> context)
        {
            // Price tracking runs only when at least one of the two configuration flags is set.
            if (UserConfigSetting.enableentrustprocessingpricetracking || UserConfigSetting.NotPriceTrackUnderPassWritePriceTrack)
            {
                // Among the products priced above zero, the rows are grouped by PID, DealBID and
                // UID, and the highest ShowOrder of each group is kept; only products with those
                // ShowOrders are tracked. For example, priced rows with ShowOrder 0 and 3 that
                // share PID, DealBID and UID produce one entry, from row 3. The bid sent is the
                // header's DealBID, not the product's own.
                var priceInfo = context.Entity.Products.Where(a => context.Entity.Products.Where(b => b.Price > 0).ToLookup(b => new { b.PID, b.DealBID, b.UID }).Select(b => b.Max(c => c.ShowOrder)).Contains(a.ShowOrder)).Select(a => new { context.Entity.CID, bid = context.Entity.DealBID, tracktime = DateTime.Now, a.PID, a.UID, a.Price, a.Tax, a.TaxPrice, a.SID }).ToList();

                // Does nothing unless the Bas_BType row for @bid has PriceTrackEnable = 1.
                // Otherwise it upserts the latest price keyed by pid, bid, uid and cid, and
                // separately upserts a second table keyed by those four plus sid.
                var sql = @"if exists (select top 1 1 from Bas_BType where bid=@bid and PriceTrackEnable=1)
                             begin
                                 if exists(select top 1 1 from Bas_PriceTrack_Last_SubcontractOrder where pid=@pid and bid=@bid and uid=@uid and cid=@cid)
                                  BEGIN
                                    UPDATE Bas_PriceTrack_Last_SubcontractOrder SET PRICE=@price,TAX=@tax,TAXPRICE=@taxprice,TRACKTIME=@tracktime where pid=@pid and bid=@bid and uid=@uid and cid=@cid
                                  END
                                  ELSE
                                  BEGIN
                                    INSERT INTO Bas_PriceTrack_Last_SubcontractOrder (PID,BID,UID,CID,PRICE,TAX,TAXPRICE,TRACKTIME) VALUES (@pid,@bid,@uid,@cid,@price,@tax,@taxprice,@tracktime);
                                  END;

                                  if exists(select top 1 1 from Bas_PriceTrack_SubcontractOrder where pid=@pid and bid=@bid and uid=@uid and cid=@cid and sid=@sid)
                                  BEGIN
                                    UPDATE Bas_PriceTrack_SubcontractOrder SET PRICE = @price,TAX = @tax,TAXPRICE = @taxprice,TRACKTIME = @tracktime where pid=@pid and bid=@bid and uid=@uid and cid=@cid and sid=@sid
                                  END
                                  ELSE
                                  BEGIN
                                    INSERT INTO Bas_PriceTrack_SubcontractOrder (PID,BID,UID,CID,SID,PRICE,TAX,TAXPRICE,TRACKTIME) VALUES (@pid,@bid,@uid,@cid,@sid,@price,@tax,@taxprice,@tracktime);
                                  END
                             end;";
                // The list of anonymous objects is passed as the parameters, and each element
                // supplies @cid, @bid, @tracktime, @pid, @uid, @price, @tax, @taxprice and @sid.
                context.dbContext.Execute(sql, priceInfo, context.dbContext.Transaction);
            }
        }

        /// <summary>
        ///     保存之前
        /// </summary>
        /// <param name="context"></param>
        private void Before_SaveCore(DomainEntityContext<Bill_SubcontractTaskOrderIndex_Entity> context)
        {
        }

        /// <summary>
        ///     保存之后
        /// </summary>
        /// <param name="context"></param>
        private void After_SaveCore(DomainEntityContext<Bill_SubcontractTaskOrderIndex_Entity> context)
        {
            //写主任务单数量
            WriteMainTaskHandle(context, false);
            //写品检不合格状态
            WriteQCRejectState(context);
            //写品检任务数量状态
            WriteQCTaskHandle(context);
        }

        /// <summary>
        /// 写主任务数量
        /// </summary>
        /// <param name="context"></param>
        /// <param name="isdeductions"></param>
        private void WriteMainTaskHandle(DomainEntityContext<Bill_SubcontractTaskOrderIndex_Entity> context, bool isdeductions)
        {
            // Only a bill whose IsMain is false pushes its quantities back onto the main task
            // bill's product rows that it was created from.
            if (context.Entity.IsMain == false)
            {
                var sqlQCWrite = "";
                var param = new SqlDbParameters();
                // The isdeductions flag picks the sign: "+" adds this bill's quantities to the
                // source rows and "-" takes them back out. After_SaveCore always passes false.
                var str = isdeductions == true ? "-" : "+";
                // When the call is not a deduction and the bill is not audited, str2 adds " and
                // 0=1 ". That makes every subquery select nothing, so both overflow checks pass
                // and the update changes no rows. For example, IfAudit 0 with isdeductions false
                // leaves the source rows unchanged.
                var str2 = isdeductions == true || context.Entity.IfAudit == 1 ? "" : " and 0=1 ";
                // sqlQCWrite is filled only for a bill that has an id, so nothing runs for a bill
                // without one.
                if (context.Entity.BillNumberID > 0)
                {
                    param.Add("@billnumberid", context.Entity.BillNumberID);
                    param.Add("@billtype", context.Entity.BillType);
                    //单据要保存成功验证数量（如果是新增修改）
                    if (isdeductions == false)
                    {
                        // Checks defective quantities (FinishType 1) before writing. It sums this
                        // bill's rows per source row, counting only rows whose ReachQty and
                        // ReachFloatQty are both 0 or less, and flags a sum above DPQty −
                        // UndoneDPQty − BackDPQty. For example, DPQty 10, UndoneDPQty 3 and
                        // BackDPQty 2 allow 5, so a sum of 6 fails.
                        var OverflowShowOrder = context.dbContext.QueryFirstOrDefault(string.Format(@"Select TOP 1 b.showorder
                              from Bill_SubcontractTaskBill_Product A
                              inner join (select frombillnumberid, frombilltype, frombillid, Sum(case FinishType when 1 then qty else 0 end) dqty,Sum(case FinishType when 1 then floatqty else 0 end) dfqty,
                              min(showorder) showorder
                              from Bill_SubcontractTaskBill_Product
                              where billnumberid = @billnumberid and billtype = @billtype and frombilltype = {0} and FinishType=1 AND ReachQty<=0 and ReachFloatQty<=0 {1}
                              Group by frombillnumberid,frombilltype,frombillid) b on A.billnumberid = b.frombillnumberid and A.billtype = b.frombilltype and A.id = b.frombillid
                              where B.dqty > A.DPQty-a.UndoneDPQty-a.BackDPQty;", BillType.SUBCONTRACT_TASKBILL_VCHTYPE.ToInt(), str2), param, context.dbContext.Transaction);
                        if (OverflowShowOrder != null)
                        {
                            // showorder is zero-based, so 1 is added to report the row number a
                            // user sees. The lowest ShowOrder of the offending group is the one
                            // reported.
                            throw new BillHandleResultException(string.Format("第{0}行，产成品次品的数量超过了主任务单的数量", OverflowShowOrder.showorder + 1));
                        }
                        // The same check for scrap quantities (FinishType 2). The limit here is
                        // TrashInStockQty − UndoneTrashQty − BackTrashQty.
                        OverflowShowOrder = context.dbContext.QueryFirstOrDefault(string.Format(@"Select TOP 1 b.showorder
                              from Bill_SubcontractTaskBill_Product A
                              inner join (select frombillnumberid, frombilltype, frombillid,
                              Sum(case FinishType when 2 then qty else 0 end) tqty,Sum(case FinishType when 2 then floatqty else 0 end) tfqty,min(showorder) showorder
                              from Bill_SubcontractTaskBill_Product
                              where billnumberid = @billnumberid and billtype = @billtype and frombilltype = {0} and FinishType=2 AND ReachQty<=0 and ReachFloatQty<=0 {1}
                              Group by frombillnumberid,frombilltype,frombillid) b on A.billnumberid = b.frombillnumberid and A.billtype = b.frombilltype and A.id = b.frombillid
                              where B.tqty>A.TrashInStockQty-a.UndoneTrashQty-a.BackTrashQty; ", BillType.SUBCONTRACT_TASKBILL_VCHTYPE.ToInt(), str2), param, context.dbContext.Transaction);
                        if (OverflowShowOrder != null)
                        {
                            throw new BillHandleResultException(string.Format("第{0}行，产成品废品的数量超过了主任务单入库废品的数量", OverflowShowOrder.showorder + 1));
                        }
                    }

                    // Applies the same sign to all eight columns. FinishType 1 sums go into the
                    // RedoDP and UndoneDP quantities, and FinishType 2 sums go into the RedoTrash
                    // and UndoneTrash quantities, each in both the whole and the float form.
                    // Unlike the checks, this query does not filter on ReachQty, so every row of
                    // this bill that points to a task bill counts.
                    sqlQCWrite += string.Format(@"update A set a.RedoDPQty=a.RedoDPQty{0}b.dqty,a.RedoDPFloatQty=a.RedoDPFloatQty{1}b.dfqty,
                              a.RedoTrashQty=a.RedoTrashQty{2}b.tqty,a.RedoTrashFloatQty=a.RedoTrashFloatQty{3}b.tfqty,
                              a.UndoneDPQty=a.UndoneDPQty{4}b.dqty,a.UndoneDPFloatQty=a.UndoneDPFloatQty{5}b.dfqty,
                              a.UndoneTrashQty=a.UndoneTrashQty{6}b.tqty,a.UndoneTrashFloatQty=a.UndoneTrashFloatQty{7}b.tfqty
                              from Bill_SubcontractTaskBill_Product A
                              inner join 
                              (select frombillnumberid,frombilltype,frombillid,Sum(case FinishType when 1 then qty else 0 end) dqty,Sum(case FinishType when 1 then floatqty else 0 end) dfqty,
                              Sum(case FinishType when 2 then qty else 0 end) tqty,Sum(case FinishType when 2 then floatqty else 0 end) tfqty
                              from Bill_SubcontractTaskBill_Product 
                              where billnumberid=@billnumberid and billtype=@billtype and frombilltype={8} {9}
                              Group by frombillnumberid,frombilltype,frombillid) b on A.billnumberid=b.frombillnumberid and A.billtype=b.frombilltype and A.id=b.frombillid;",
                        str, str, str, str, str, str, str, str, BillType.SUBCONTRACT_TASKBILL_VCHTYPE.ToInt(), str2);
                }
                // The statement runs only when it was built, which means the bill is not the main
                // one and has a BillNumberID.
                if (!string.IsNullOrEmpty(sqlQCWrite))
                {
                    context.dbContext.Execute(sqlQCWrite, param, context.dbContext.Transaction);
                }
            }
        }

        /// <summary>
        /// 写品检任务数量
        /// </summary>
        /// <param name="context"></param>
        private void WriteQCTaskHandle(DomainEntityContext<Bill_SubcontractTaskOrderIndex_Entity> context)
        {
            // Recomputes the QC completion flags for this bill's product rows and then rolls them
            // up to the header.
            var sql = new StringBuilder();
            // A row counts as done when its Qty is no more than the matching reached quantity,
            // with a null reached quantity read as 0. For example, Qty 5 with PQReachQty 5 gives
            // IsPQDone 1, and with PQReachQty null it gives 0.
            sql.Append("update Bill_SubcontractTaskBill_Product set IsPQDone=case when Qty<=ISNULL(PQReachQty,0) then 1 else 0 end,IsQCDone=case when Qty<=ISNULL(QCReachQty,0) then 1 else 0 end ");
            sql.Append("where BillnumberId=@billnumberid and Billtype=@billtype; ");
            sql.Append("update A set A.IsQCDone=b.IsQCDone,A.IsPQDone=b.IsPQDone ");
            sql.Append("from Bill_SubcontractOrderIndex A ");
            // The header flag becomes 1 only when every product row with PQType 1 or 2 is done.
            // For example, two done rows out of three give 0. When the bill has no such rows, the
            // inner join matches nothing and the header flags keep their stored values.
            sql.Append(@"inner join (select BillNumberID,BillType,case when count(*) = sum(case when IsPQDone=1 then 1 else 0 end) then 1 else 0 end IsPQDone,
                        case when count(*) = sum(case when IsQCDone=1 then 1 else 0 end) then 1 else 0 end IsQCDone from Bill_SubcontractTaskBill_Product 
                where BillnumberId=@billnumberid and Billtype=@billtype and (PQType=1 or PQType=2)  Group By BillnumberId,Billtype) ");
            sql.Append("b on A.BillNumberID = b.BillNumberID and A.BillType = b.BillType; ");
            // The anonymous members BillNumberID and BillType fill @billnumberid and @billtype,
            // because SQL Server parameter names are matched without regard to case.
            context.dbContext.Execute(sql.ToString(), new { context.Entity.BillNumberID, context.Entity.BillType }, context.dbContext.Transaction);
        }

        /// <summary>
        /// 写品检不合格状态
        /// </summary>
        /// <param name="context"></param>
        private void WriteQCRejectState(DomainEntityContext<Bill_SubcontractTaskOrderIndex_Entity> context)
        {
            if (context.Entity.Products.Any(a => a.FromBillID > 0 && a.FromBillNumberId > 0 && a.FromBillType > 0))
            {
            }
        }
    }
}
