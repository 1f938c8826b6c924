/*
 * Saves, reverse-audits and loads self-made profit bills through a database context passed in by
 * the caller. Save runs the validator, writes the header row first so the bill number exists, then
 * syncs four child collections (products, consumed materials, procedure flows, fees) with the same
 * delete, update, insert pattern, all on the context's current transaction. Reverse auditing
 * rewrites only the audit fields of a header row. The two load methods build a load DTO from
 * stored procedures for an order or a plan bill, fill material cost prices from the public app
 * service, and fetch procedure flows only when a user configuration flag is on.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.Caches;
using TelriDor.Web.CommonModules;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.Logger;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeProfit;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeProfit.Dtos.LoadBill;
using TelriDor.Web.Models;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeProfit
{
    /// <summary>
    /// Also serves as the save provider for the header entity type. It is registered as transient,
    /// so each resolution gets its own instance and its own ProfitBillEntity and BaseUtil slots.
    /// </summary>
    internal class SelfMadeProfitDomainService : BillBaseDominService, ISelfMadeProfitDomainService, ISaveBillDomainProvider<Bill_SelfMadeProfitIndex_Entity>, ITransientDependency
    {
        private readonly ICacheDefineManager defineManager;
        protected IDbContextFactory DbContextFacotry { get; }
        protected BaseDomainService BaseUtil { get; set; }
        protected Bill_SelfMadeProfitIndex_Entity ProfitBillEntity { get; set; }
        private readonly ITelriDorSession session;
        protected CommonDomainService commonDomainService { get; }

        public IPublicAppService PublicAppService { get; }

        public SelfMadeProfitDomainService(
            ICacheDefineManager defineManager,
            ITelriDorSession session,
            IDbContextFactory dbContextFacotry,
            IDogsAppService dog,
            IPublicAppService publicservice

            ) : base(dog)
        {
            // The injected dog service goes to the base class, and SaveCore later reads it back as
            // dog when it builds the validator.
            this.session = session;
            this.defineManager = defineManager;
            DbContextFacotry = dbContextFacotry;
            PublicAppService = publicservice;
            // Created directly here rather than injected, so each service instance has its own
            // CommonDomainService.
            commonDomainService = new CommonDomainService();
        }


        #region 单据保存 


        /// <summary>
        /// 单据保存
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public BillHandleResult Save(DomainEntityContext<Bill_SelfMadeProfitIndex_Entity> context)
        {

            // Both the connection and the bill come from the caller's context. Every write below
            // goes through dbContext.Transaction, and nothing in this class commits or rolls it
            // back.
            var dbContext = context.dbContext;
            var entity = context.Entity;
            if (dbContext == null || entity == null)
            {
                // The exception message is only the method name, so callers cannot tell whether
                // the context or the entity was null.
                throw new NullReferenceException(nameof(Save));
            }
            // BillNumberID is read only after SaveCore. For a new bill the header insert has
            // replaced it by then, so the result carries the stored number and not the incoming
            // value.
            SaveCore(context);
            string message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode);
            var result = new BillHandleResult()
            {
                BillNumberid = entity.BillNumberID,
                Type = MsgType.WithOk,
                Message = message,
            };

            return result;
        }

        /// <summary>
        /// 保存前操作
        /// </summary>
        private void Before_SaveCore(DomainEntityContext<Bill_SelfMadeProfitIndex_Entity> doMainContext)
        {

        }
        /// <summary>
        /// 保存后
        /// </summary>
        /// <param name="doMainContext"></param>
        private void After_SaveCore(DomainEntityContext<Bill_SelfMadeProfitIndex_Entity> doMainContext)
        {

        }
        /// <summary>
        /// 保存操作
        /// </summary>
        /// <param name="context"></param>
        private void SaveCore(DomainEntityContext<Bill_SelfMadeProfitIndex_Entity> context)
        {


            // A new validator is built on every save with the current session and the dog service
            // from the base class. CheckBill runs before any write, so a bill that fails it leaves
            // the database untouched.
            var validator = new SelfMadeProfitDomainValidator(session, dog);

            //严重
            validator.CheckBill(context);
            //保存前操作
            Before_SaveCore(context);

            //保存表头表主表
            BillIndexSave(context);

            //保存表体
            BillProductDTSave(context);


            //保存表体
            BillDetailDTSave(context);

            //保存表体
            BillProcedureFlowDTSave(context);
            //保存表体
            BillFeeDTSave(context);

            //保存后
            After_SaveCore(context);
        }
        /// <summary>
        /// 保存表头表主表
        /// </summary>
        /// <param name="doMainContext"></param>
        private void BillIndexSave(DomainEntityContext<Bill_SelfMadeProfitIndex_Entity> doMainContext)
        {

            // The header must be saved before any child collection, because each child saver
            // copies Entity.BillNumberID onto its rows.
            var entind = doMainContext.Entity;
            // Every save marks the bill as a draft again, and Draft is in the update column list,
            // so re-saving an existing bill also resets it to draft.
            entind.Draft = true;
            // CreateDate is refreshed on every call, but it is not in the update column list, so
            // only an insert stores it.
            entind.CreateDate = DateTime.Now;
            // BillTime is recomputed from BillDate on each save through ToDayAppendNowTime.
            entind.BillTime = entind.BillDate.ToDayAppendNowTime();

            // A positive BillNumberID means the bill already exists and is updated. Zero or a
            // negative value means a new header row is inserted.
            if (entind.BillNumberID > 0)
            {
                // Reviser and LastUpdateTime are set only on this update path, so a freshly
                // inserted bill leaves them at whatever the caller supplied.
                entind.Reviser = doMainContext.EID;
                entind.LastUpdateTime = DateTime.Now;
                // Only the listed columns are written, and only rows that match both BillNumberID
                // and BillType. Fields such as CreateDate keep their stored values.
                doMainContext.dbContext.Updateable(entind, doMainContext.dbContext.Transaction)
                .UpdateColumns(a => new { a.BillDate, a.BillTime, a.BillCode, a.EID, a.DID, a.BID, a.DealBID, a.KID, a.SID, a.Reviser, a.Explain, a.Comment, a.Auditor, a.AuditTime, a.IfAudit, a.ImportType, a.LastUpdateTime, a.TotalQty, a.Draft, a.CostTotal, a.Profit, a.ProfitRate, a.NTotalMoney, a.TotalMoney, a.CID, a.Rate, a.Tax, a.Discount })
                .WhereColumns(a => new { a.BillNumberID, a.BillType })
              .Execute();
            }
            else
            {
                // The value returned by the insert becomes the bill number, and the child savers
                // that follow stamp it onto every row.
                doMainContext.Entity.BillNumberID = doMainContext.dbContext.Insertable(entind, doMainContext.dbContext.Transaction).Execute();
            }
        }

        /// <summary>
        /// 保存详情表Dt
        /// </summary>
        /// <param name="doMainContext"></param>
        private void BillDetailDTSave(DomainEntityContext<Bill_SelfMadeProfitIndex_Entity> doMainContext)
        {
            // Each child saver works on the full current set of rows for its collection. The list
            // is taken as the complete desired state of that table for this bill.
            var list = doMainContext.Entity.Details;

            // Rows inserted from a new bill or from a load DTO arrive without the header keys, so
            // the keys are copied in before any query runs.
            list.ForEach(a =>
            {
                a.BillNumberID = doMainContext.Entity.BillNumberID;
                a.BillType = doMainContext.Entity.BillType;
            });
            //删除那些不存在的ID
            var ids = list.Select(b => b.ID).ToList();//赋值ID为0的是导入的,单据无关
            // Stored rows of this bill whose ID is not in the incoming list are deleted. For
            // example, with stored IDs 5, 6 and 7 and an incoming list of 5, 7 and 0, row 6 is
            // deleted, rows 5 and 7 are updated and the 0 row is inserted. The delete runs before
            // the insert, so the new rows cannot be removed by it.
            doMainContext.dbContext.Deleteable<Bill_SelfMadeProfitBill_Entity>(doMainContext.dbContext.Transaction)
                .Where(a => a.BillNumberID == doMainContext.Entity.BillNumberID && a.BillType == doMainContext.Entity.BillType && !ids.Contains(a.ID)).Execute();

            // Rows with a positive ID already exist and only get their listed columns rewritten,
            // matched on bill number, bill type and row ID.
            if (list.Any(a => a.ID > 0))
            {
                var updates = list.Where(a => a.ID > 0).ToList();

                doMainContext.dbContext.UpdateableRange(updates, doMainContext.dbContext.Transaction)
                .UpdateColumns(a => new { a.Qty, a.PID, a.LossRate, a.UseQty, a.CostPrice, a.CostTotal, a.Remarks, a.ShowOrder, a.BomID, a.BomType, a.RelativeProductRowID, a.PriceSource })
                .WhereColumns(a => new { a.BillNumberID, a.BillType, a.ID })
              .Execute();
            }
            // Rows with an ID of zero or less are new and are inserted as a batch.
            if (list.Any(a => a.ID <= 0))
            {
                doMainContext.dbContext.InsertableRange(list.Where(a => a.ID <= 0).ToList(), doMainContext.dbContext.Transaction).Execute();
            }
        }


        /// <summary>
        /// 保存详情表Dt
        /// </summary>
        /// <param name="doMainContext"></param>
        private void BillProductDTSave(DomainEntityContext<Bill_SelfMadeProfitIndex_Entity> doMainContext)
        {
            // Same sync as for the consumed materials, applied to the finished-product rows. The
            // update covers the full pricing, tax, discount, unit and source-bill columns.
            var list = doMainContext.Entity.Products;

            list.ForEach(a =>
            {
                a.BillNumberID = doMainContext.Entity.BillNumberID;
                a.BillType = doMainContext.Entity.BillType;
            });
            //删除那些不存在的ID
            var ids = list.Select(b => b.ID).ToList();//赋值ID为0的是导入的,单据无关
            doMainContext.dbContext.Deleteable<Bill_SelfMadeProfitProduct_Entity>(doMainContext.dbContext.Transaction)
                .Where(a => a.BillNumberID == doMainContext.Entity.BillNumberID && a.BillType == doMainContext.Entity.BillType && !ids.Contains(a.ID)).Execute();

            // Existing product rows are matched on BillNumberID, BillType and ID, so a row ID from
            // another bill does not update anything here.
            if (list.Any(a => a.ID > 0))
            {
                var updates = list.Where(a => a.ID > 0).ToList();

                doMainContext.dbContext.UpdateableRange(updates, doMainContext.dbContext.Transaction)
                .UpdateColumns(a => new { a.Qty, a.MQty, a.PID, a.CostPrice, a.CostTotal, a.MaterialCostPrice, a.MaterialCostTotal, a.ProcedureCostPrice, a.ProcedureCostTotal, a.FeeCostPrice, a.FeeCostTotal, a.Remarks, a.ShowOrder, a.BomID, a.BomType, a.Discount, a.Tax, a.FromBillID, a.FromBillType, a.FromBillNumberID, a.Price, a.NPrice, a.MPrice, a.NMPrice, a.DiscountPrice, a.MDiscountPrice, a.NDiscountPrice, a.NMDiscountPrice, a.TaxPrice, a.MTaxPrice, a.NTaxPrice, a.NMTaxPrice, a.TaxMoney, a.NTaxMoney, a.RelativeProductRowID, a.Profit, a.ProfitRate, a.MUID, a.MUnitRate, a.UID, a.Total, a.NTotal, a.DiscountTotal, a.NDiscountTotal, a.TaxTotal, a.NTaxTotal })
                .WhereColumns(a => new { a.BillNumberID, a.BillType, a.ID })
              .Execute();
            }
            if (list.Any(a => a.ID <= 0))
            {
                doMainContext.dbContext.InsertableRange(list.Where(a => a.ID <= 0).ToList(), doMainContext.dbContext.Transaction).Execute();
            }
        }
        /// <summary>
        /// 保存详情表Dt
        /// </summary>
        /// <param name="doMainContext"></param>
        private void BillProcedureFlowDTSave(DomainEntityContext<Bill_SelfMadeProfitIndex_Entity> doMainContext)
        {
            // Same sync applied to the procedure flow rows. Only quantity, hours, pricing type,
            // product, cost and ordering columns are updated.
            var list = doMainContext.Entity.ProcedureFlows;

            list.ForEach(a =>
            {
                a.BillNumberID = doMainContext.Entity.BillNumberID;
                a.BillType = doMainContext.Entity.BillType;
            });
            //删除那些不存在的ID
            var ids = list.Select(b => b.ID).ToList();//赋值ID为0的是导入的,单据无关
            doMainContext.dbContext.Deleteable<Bill_SelfMadeProfitProcedureFlow_Entity>(doMainContext.dbContext.Transaction)
                .Where(a => a.BillNumberID == doMainContext.Entity.BillNumberID && a.BillType == doMainContext.Entity.BillType && !ids.Contains(a.ID)).Execute();

            if (list.Any(a => a.ID > 0))
            {
                var updates = list.Where(a => a.ID > 0).ToList();

                doMainContext.dbContext.UpdateableRange(updates, doMainContext.dbContext.Transaction)
                .UpdateColumns(a => new { a.Qty, a.Hour, a.PricingType, a.PID, a.CostPrice, a.CostTotal, a.Remarks, a.ShowOrder, a.ProcedureID, a.RelativeProductRowID })
                .WhereColumns(a => new { a.BillNumberID, a.BillType, a.ID })
              .Execute();
            }
            if (list.Any(a => a.ID <= 0))
            {
                doMainContext.dbContext.InsertableRange(list.Where(a => a.ID <= 0).ToList(), doMainContext.dbContext.Transaction).Execute();
            }
        }
        /// <summary>
        /// 保存详情表Dt
        /// </summary>
        /// <param name="doMainContext"></param>
        private void BillFeeDTSave(DomainEntityContext<Bill_SelfMadeProfitIndex_Entity> doMainContext)
        {
            // Same sync applied to the fee rows. AID is the only column that the fee update writes
            // beyond the shared cost and ordering fields.
            var list = doMainContext.Entity.Fees;

            list.ForEach(a =>
            {
                a.BillNumberID = doMainContext.Entity.BillNumberID;
                a.BillType = doMainContext.Entity.BillType;
            });
            //删除那些不存在的ID
            var ids = list.Select(b => b.ID).ToList();//赋值ID为0的是导入的,单据无关
            doMainContext.dbContext.Deleteable<Bill_SelfMadeProfitFee_Entity>(doMainContext.dbContext.Transaction)
                .Where(a => a.BillNumberID == doMainContext.Entity.BillNumberID && a.BillType == doMainContext.Entity.BillType && !ids.Contains(a.ID)).Execute();

            if (list.Any(a => a.ID > 0))
            {
                var updates = list.Where(a => a.ID > 0).ToList();

                doMainContext.dbContext.UpdateableRange(updates, doMainContext.dbContext.Transaction)
                .UpdateColumns(a => new { a.Qty, a.PID, a.CostPrice, a.CostTotal, a.Remarks, a.ShowOrder, a.AID, a.RelativeProductRowID })
                .WhereColumns(a => new { a.BillNumberID, a.BillType, a.ID })
              .Execute();
            }
            if (list.Any(a => a.ID <= 0))
            {
                doMainContext.dbContext.InsertableRange(list.Where(a => a.ID <= 0).ToList(), doMainContext.dbContext.Transaction).Execute();
            }
        }
        /// <summary>
        /// 反审核
        /// </summary>
        /// <returns></returns>
        public ResultOutput ReverseAudit(IDbContext dbContext, long billnumberid, BillType billType, string billCode, int EID)
        {
            // Only the key fields and the audit fields are filled. The update below writes just
            // the five listed columns, so the other header values in the database are left alone.
            var entity = new Bill_SelfMadeProfitIndex_Entity
            {
                BillNumberID = billnumberid,
                BillType = billType.ToInt(),
                IfAudit = 0,
                AuditTime = null,
                Reviser = EID.ParseToInt(),
                LastUpdateTime = DateTime.Now,
                Auditor = 0
            };
            // The context is built and discarded. The update uses the dbContext parameter
            // directly.
            _ = new DomainEntityContext<Bill_SelfMadeProfitIndex_Entity>(dbContext, entity, EID);


            // res is whatever the update returns, and it is passed back unchanged as ResultData.
            var res = dbContext.Updateable(entity, dbContext.Transaction)
                .UpdateColumns(it => new { it.IfAudit, it.AuditTime, it.Reviser, it.LastUpdateTime, it.Auditor })
                .Execute();


            string msg = "";
            // IfAudit is always set to 0 a few lines above, so this method returns the
            // reverse-audit success text.
            if (entity.IfAudit == 1)
            {
                msg = string.Format("编号为：{0}的单据审核成功！", billCode);

            }
            else
            {
                msg = string.Format("编号为：{0}的单据反审核成功！", billCode);
            }

            // The message is already formatted, so the second string.Format call changes it only
            // if billCode itself contains format placeholders.
            var result = new ResultOutput
            {
                Code = "SUCCESS",
                Msg = string.Format(msg, billCode),
                ResultData = res
            };

            return result;
        }


        /// <summary>
        /// 非月包加工订单加载单据
        /// </summary>
        /// <returns></returns>
        public SelfMadeProfitBillIndex_LoadBillDto LoadOrderBill(DomainEntityContext context, long BillNumberID, string DetailID, int IfGetLastMatr)
        {


            // Header fields come from the first product row the stored procedure returns, so the
            // procedure is expected to repeat header columns on every product row.
            var result = new SelfMadeProfitBillIndex_LoadBillDto();
            var dbContext = context.dbContext;
            //产成品明细
            SqlDbParameters dbp = new SqlDbParameters();
            // One parameter set is shared by the product query and the procedure flow query, with
            // the bill type fixed to SELFMADEPROFIT.
            dbp.Add("@BillNumberID", BillNumberID);
            dbp.Add("@DetailID", DetailID);
            dbp.Add("@BillType", BillType.SELFMADEPROFIT);
            // An empty result from the order product procedure means the bill is not found, and
            // the method throws before any other query runs.
            var prods = dbContext.Query<SelfMadeProfitBillProduct_LoadBillDto>("[Gp_ProfitLoadUpBill_OrderBillIndex]", dbp, dbContext.Transaction, commandType: CommandType.StoredProcedure).ToList();
            if (prods == null || prods.Count == 0)
            {

                throw new MessageException("单据不存在");
            }
            result.Products = prods;
            // Only this order-bill load copies the code, warehouse, business unit, currency, rate
            // and header discount and tax. The plan-bill load copies just the employee and
            // department fields.
            result.BillCode = prods[0].BillCode;
            result.EID = prods[0].EID;
            result.EFullName = prods[0].EFullName;
            result.EDeleted = prods[0].EDeleted;
            result.DID = prods[0].DID;
            result.DFullName = prods[0].DFullName;
            result.DDeleted = prods[0].DDeleted;
            result.KID = prods[0].KID;
            result.KFullName = prods[0].KFullName;
            result.BID = prods[0].BID;
            result.BFullName = prods[0].BFullName;
            result.DealBID = prods[0].DealBID;
            result.DealBFullName = prods[0].DealBFullName;
            result.CID = prods[0].CID;
            result.Rate = prods[0].Rate;
            result.Discount = prods[0].HeadDiscount;
            result.Tax = prods[0].HeadTax;
            //耗用明细
            var details = dbContext.Query<SelfMadeProfitBillDetail_LoadBillDto>("[Gp_ProfitLoadUpBill_OrderBillDetail]", new { DetailID, Iflastbomcost = IfGetLastMatr }, dbContext.Transaction, commandType: CommandType.StoredProcedure).ToList();
            result.Details = details;
            // Cost prices returned by the stored procedure are overwritten for every material that
            // the public service prices.
            GetCostPrice(result.Details);

            // When the process function setting is off, ProcedureFlows is not assigned and keeps
            // the DTO's default.
            if (Config.UserConfigSetting.allowprocessfunction)
            {
                var procedureFlows = dbContext.Query<SelfMadeProfitBillProcedureFlow_LoadBillDto>("[Gp_ProfitLoadUpOrderBill_ProcedureFlow]", dbp, dbContext.Transaction, commandType: CommandType.StoredProcedure).ToList();
                result.ProcedureFlows = procedureFlows;
            }
            return result;
        }


        /// <summary>
        /// Prices consumed materials in one batch. There is one request per detail row, with
        /// CostPrice left null so the service fills it. Results are matched back by the PID and UID
        /// pair.
        /// </summary>
        private void GetCostPrice(List<SelfMadeProfitBillDetail_LoadBillDto> list)
        {
            var models = list.Select(t => new PtypeCostPriceDto
            {
                PID = t.PID,
                UID = t.UID,

                CostPrice = null,
            }).ToList();

            // The service may return fewer entries than requested. Details without a match keep
            // the CostPrice and PriceSource they already had.
            var result = PublicAppService.GetProfitCostPrice(models);

            foreach (var material in list)
            {

                // Find takes the first matching entry, so detail rows that share a PID and UID
                // pair all receive the same price and source.
                var rst = result.Find(t => t.PID == material.PID && t.UID == material.UID);
                if (rst != null)
                {
                    material.CostPrice = rst.CostPrice;
                    material.PriceSource = rst.PriceSource;

                }
            }
        }

        /// <summary>
        /// 产成品生产计划单加载单据
        /// </summary>
        /// <returns></returns>
        public SelfMadeProfitBillIndex_LoadBillDto LoadPlanBill(DomainEntityContext context, long BillNumberID, string DetailID, int IfGetLastMatr)
        {
            // Same flow as the order load, but over plan-bill procedures, with the bill type fixed
            // to SELFMADE_PLAYBILL_VCHTYPE.
            var result = new SelfMadeProfitBillIndex_LoadBillDto();
            var dbContext = context.dbContext;
            //产成品明细
            SqlDbParameters dbp = new SqlDbParameters();
            dbp.Add("@BillNumberID", BillNumberID);
            dbp.Add("@DetailID", DetailID);
            dbp.Add("@BillType", BillType.SELFMADE_PLAYBILL_VCHTYPE);
            var prods = dbContext.Query<SelfMadeProfitBillProduct_LoadBillDto>("[Gp_LoadUpBill_PlanBillIndex]", dbp, dbContext.Transaction, commandType: CommandType.StoredProcedure).ToList();


            // A plan bill with no product rows is reported the same way as one that does not
            // exist.
            if (prods == null || prods.Count <= 0)
            {

                throw new MessageException("单据不存在或单据产成品明细不匹配,请确认后重试!");
            }

            foreach (var dt in prods)
            {
                // The plan quantity becomes both the quantity and the M quantity, and the M unit
                // is set equal to the base unit. For example, PlanQty 50 in unit U gives Qty 50
                // and MQty 50, both in U.
                dt.Qty = dt.PlanQty;
                dt.MQty = dt.PlanQty;
                dt.MUID = dt.UID;
                dt.MUnit = dt.Unit;


            }
            result.EID = prods[0].EID;
            result.EFullName = prods[0].EFullName;
            result.EDeleted = prods[0].EDeleted;
            result.DID = prods[0].DID;
            result.DFullName = prods[0].DFullName;
            result.DDeleted = prods[0].DDeleted;
            result.Products = prods;
            //耗用明细
            var details = dbContext.Query<SelfMadeProfitBillDetail_LoadBillDto>("[Gp_LoadUpBill_PlanBillDetail]", new { DetailID, Billtype = BillType.SELFMADE_PLAYBILL_VCHTYPE, Iflastbomcost = IfGetLastMatr, BomBillType = BillType.BOM_ING }, dbContext.Transaction, commandType: CommandType.StoredProcedure).ToList();


            result.Details = details;
            GetCostPrice(result.Details);

            if (Config.UserConfigSetting.allowprocessfunction)
            {
                var procedureFlows = dbContext.Query<SelfMadeProfitBillProcedureFlow_LoadBillDto>("[Gp_LoadUpBill_PlanBill_ProcedureFlow]", dbp, dbContext.Transaction, commandType: CommandType.StoredProcedure).ToList();


                foreach (var item in procedureFlows)
                {
                    // PricingType 1 prices by the hour. For example, SalaryHor 20, Hour 1.5 and
                    // Qty 4 give CostPrice 20 and CostTotal 120. Any other pricing type uses
                    // Salary times Qty, so Salary 3 and Qty 4 give 12.
                    if (item.PricingType == 1)
                    {
                        item.CostPrice = item.SalaryHor;
                        item.CostTotal = item.CostPrice * item.Hour * item.Qty;
                    }
                    else
                    {
                        item.CostPrice = item.Salary;
                        item.CostTotal = item.CostPrice * item.Qty;
                    }
                    // If any operand in the product is null, the lifted arithmetic leaves
                    // CostTotal null, and ToTotal is skipped for that row.
                    if (item.CostTotal != null)
                    {
                        item.CostTotal = item.CostTotal.Value.ToTotal();
                    }
                }
                result.ProcedureFlows = procedureFlows;
            }
            return result;
        }




        #endregion

    }
}
