/*
 * Posts a subcontract receive bill and undoes or regenerates linked data when a posted bill is
 * fully modified. PassCore reloads the stored index and validates it. It then runs pre-checks,
 * clears draft rows and updates the task bill, stock, price tracking, serial numbers and list
 * table, all through the caller's dbContext and its transaction. PassCore_After and
 * PassCoreCommit_After add follow-up work: price and QC updates with the context, and a cache
 * refresh without one. The IsAllModify flag from the request picks the all-modify serial routines
 * and skips the price updates.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.BillPublicService.PassVch;
using TelriDor.Web.CommonModules.BillHelper;
using static TelriDor.Web.CommonModules.BillHelper.BillDeleteService;
using TelriDor.Web.Config;
using TelriDor.Web.Config.BaseInfoCache.Ptype;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.GoodsStocks;
using TelriDor.Web.Core.Billings.ListTable;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.Languages;
using TelriDor.Web.Manufacture.Core.Application.SubcontractMaterial;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractMaterial;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractReceive;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractReceive
{
    public partial class SubContract_ReceiveBillSavePassProvider : SubcontractBaseBillPassVchProvider<SubcontractReceiveBillIndex_SaveDto, Bill_SubcontractIndex_Entity>, IPerThreadDependency
    {
        protected override BillHandleResult PassCore(IDbContext dbContext, PassBillIndexEntity entity)
        {
            // The index is re-read from the database by bill type and number, so every later step
            // uses the stored date, SID, warehouse and partner values rather than the request's.
            var indexEntity = indexPassValidator.Query<Bill_SubcontractIndex_Entity>(new DomainEntityContext<BillIndexEntity>(dbContext, new BillIndexEntity(entity.BillType, entity.BillNumberID)));
            // IsAllModify is not a stored column; it is copied from the request so the validator
            // and the mapped stock and serial entities see it.
            indexEntity.IsAllModify = entity.IsAllModify;

            // The constant false and -999 arguments are passed through unchanged; the check is
            // keyed on the stored date, type, SID and bill number.
            new CommonDomainValidator(dbContext)
                .BeforeModifySaveIndexValidate(indexEntity.BillDate.LongDateFormatCN(), (BillType)indexEntity.BillType, indexEntity.SID, false,
            -999, indexEntity.BillNumberID, indexEntity.IsAllModify);
            //判断日期
            var billChecModel = indexEntity.MapTo<CheckBillDateEntity>();
            // The date check works on a mapped copy, so it cannot alter indexEntity.
            indexPassValidator.CheckBillDate(dbContext, billChecModel);
            //判断是否已审核
            indexPassValidator.Pass_CheckAuditState(indexEntity.IfAudit);

            // Domain pre-checks run before any write in this method; if they throw, none of the
            // draft, stock, serial or list-table updates below happen.
            Post_Before_CheckSubContract(dbContext, entity);

            //删除草稿
            subcontractPass.Pass_UpdateDraft(dbContext, new UpdateDraftEntity(entity.BillType, entity.BillNumberID)
            {
                IndexTableName = "Bill_SubcontractIndex",
                Poster = entity.Poster,
                PostTime = entity.PostTime,
                DetailsTableName = "Bill_SubcontractReceiveBill",
                ProductTableName = "Bill_SubcontractReceiveBill_Product"
            });

            // Runs after the draft tables are cleared and before stock, so the task bill is
            // updated from the posted rows.
            subcontractPass.Pass_UpdateSubcontractTaskBill(dbContext, entity);
            #region 更新库存
            // Entity must be assigned before Execute; the stock manager reads only what is mapped
            // from the reloaded index.
            var goodsStockManager = configuration.CreateProvider<IGoodsStockManager, Subcontract_ReceiveBill_GoodsStockManager>(dbContext);
            goodsStockManager.Entity = indexEntity.MapTo<GoodsStockEntity>();
            goodsStockManager.Execute();
            #endregion

            // Price tracking writes nothing unless one of its two config switches is on.
            SavePriceTrack(dbContext, indexEntity);

            #region 计算序列号
            // Product serials are posted before material serials; both use the warehouse from
            // KInID.
            Post_Serial_Product(dbContext, entity, indexEntity);
            Post_Serial_Material(dbContext, entity, indexEntity);
            #endregion
            var listTableManager = configuration.CreateProvider<IListTableManager, SubContractReceive_ListTableManager>(dbContext);
            // A list-table failure is reported as an Error result carrying its message instead of
            // an exception.
            var opret = listTableManager.Execute(indexEntity);
            if (opret.IsSuccess() == false)
            {
                return new BillHandleResult
                {
                    BillNumberid = indexEntity.BillNumberID,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = opret.Msg
                };

            }
            return new BillHandleResult
            {
                BillNumberid = indexEntity.BillNumberID,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据过账成功！", indexEntity.BillCode)
            };
        }

        protected override void PassCore_After(IDbContext dbContext, PassBillIndexEntity input)
        {
            base.PassCore_After(dbContext, input);
            // On a full modify, the purchase-price update on products is skipped.
            if (!input.IsAllModify)
            {
                new BaseDomainService(dbContext).BuyBillUpdatePtypePreSalePrice(input.BillNumberID, (BillType)input.BillType);
            }
            // QC data is handled whether or not the bill is being fully modified.
            domainService.Post_Write_QCBillDataHandle(dbContext, input);
        }

        protected override void PassCoreCommit_After(PassBillIndexEntity input)
        {
            base.PassCoreCommit_After(input);
            // The same not-all-modify rule as PassCore_After applies here, plus the receive-bill
            // type and the auto-update-sale-price setting; only then is the product cache
            // refreshed.
            if (input.BillType == (int)BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE && UserConfigSetting.PacketAndReceiveBillPassAutoUpdateSalePrice && !input.IsAllModify)
            {
                PtypeBaseInfoSetting.RefreshPartCacheBaseInfoWrap();
            }
        }

        #region 过账序列号协同for加工入库单

        /// <summary>
        /// 过账加工入库单产品序列号
        /// </summary>
        /// <param name="entity"></param>
        private void Post_Serial_Product(IDbContext db, PassBillIndexEntity entity, Bill_SubcontractIndex_Entity indexEntity)
        {
            // Unlike the material version, DetailsTableName is not set here.
            SubcontractSerialPostEntity serialPostEntity = new SubcontractSerialPostEntity();
            serialPostEntity.BillDate = indexEntity.BillDate;
            serialPostEntity.BillNumberID = indexEntity.BillNumberID;
            serialPostEntity.BillType = indexEntity.BillType;
            serialPostEntity.KID = indexEntity.KInID;
            serialPostEntity.Poster = entity.Poster;
            serialPostEntity.PostTime = entity.PostTime;
            serialPostEntity.SID = indexEntity.SID;
            serialPostEntity.EID = indexEntity.EID;
            serialPostEntity.DealBID = indexEntity.DealBID;

            // A full modify uses a separate serial routine and returns early, so the normal
            // routine never runs for it.
            if (entity.IsAllModify)
            {
                subcontractPass.Post_AllModify_Serial_SubcontractProduct(db, serialPostEntity);
                return;
            }

            subcontractPass.Post_Serial_SubcontractProduct(db, serialPostEntity);
        }

        /// <summary>
        /// 过账加工入库单物料序列号
        /// </summary>
        /// <param name="entity"></param>
        private void Post_Serial_Material(IDbContext db, PassBillIndexEntity entity, Bill_SubcontractIndex_Entity indexEntity)
        {
            SubcontractSerialPostEntity serialPostEntity = new SubcontractSerialPostEntity();
            serialPostEntity.BillDate = indexEntity.BillDate;
            serialPostEntity.BillNumberID = indexEntity.BillNumberID;
            serialPostEntity.BillType = indexEntity.BillType;
            // Material serials are read from the receive-bill details table named here.
            serialPostEntity.DetailsTableName = "Bill_SubcontractReceiveBill";
            serialPostEntity.KID = indexEntity.KInID;
            serialPostEntity.Poster = entity.Poster;
            serialPostEntity.PostTime = entity.PostTime;
            serialPostEntity.SID = indexEntity.SID;
            serialPostEntity.DealBID = indexEntity.DealBID;
            serialPostEntity.EID = indexEntity.EID;

            if (entity.IsAllModify)
            {
                subcontractPass.Post_AllModify_Serial_SubcontractMaterial(db, serialPostEntity);
                return;
            }

            subcontractPass.Post_Serial_SubcontractMaterial(db, serialPostEntity);
        }

        #endregion

        private void Post_Before_CheckSubContract(IDbContext db, PassBillIndexEntity entity)
        {
            // Delegates unchanged to the domain service's pre-post check.
            domainService.Post_Before_Check(db, entity);
        }

        //草稿表
        protected override IList<string> BillDraftTable()
        {
            // These are the same three tables named in PassCore's draft update.
            return new List<string>()
            {
                "Bill_SubcontractIndex",
                "Bill_SubcontractReceiveBill_Product",
                "Bill_SubcontractReceiveBill"
            };
        }

        public void SavePriceTrack(IDbContext dbContext, Bill_SubcontractIndex_Entity input)
        {
            // Either setting alone turns tracking on.
            if (UserConfigSetting.enableentrustprocessingpricetracking || UserConfigSetting.NotPriceTrackUnderPassWritePriceTrack)
            {
                // The product rows come from a stored procedure run inside the current
                // transaction, so rows written earlier in this pass are visible.
                var products = dbContext.Query<Bill_SubcontractReceiveBill_Product_Entity>("[Web_SubcontractReceiveProductsQuery]", new { BillNumberID = input.BillNumberID, Type = input.BillType }, dbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure).ToList();
                // Only rows with Price > 0 are grouped by PID and UID, and each group's highest
                // ShowOrder is taken. Rows whose ShowOrder appears in that combined set are kept.
                // Example: P1/U1 rows at ShowOrder 1 (price 5), 3 (price 6) and 4 (price 0) give
                // max 3, so only the ShowOrder 3 row is tracked. BID gets the index CID, and CID
                // is DealBID when the track type is 1, otherwise BID.
                var productslist = products.Where(a => products.Where(b => b.Price > 0).ToLookup(b => new { b.PID, b.UID }).Select(b => b.Max(c => c.ShowOrder)).Contains(a.ShowOrder))
                    .Select(a => new { BID = input.CID, CID = UserConfigSetting.entrustprocessingricetracktype == 1 ? input.DealBID : input.BID, TRACKTIME = DateTime.Now, BTYPEFLAG = UserConfigSetting.entrustprocessingricetracktype, a.PID, a.UID, Price = a.Price, Tax = a.Tax, TaxPrice = a.TaxPrice, SID = a.SID }).ToList();
                // Nothing is written unless the Bas_BType row matching @bid has PriceTrackEnable =
                // 1. The last-price table is upserted on pid, bid, uid, cid and BTypeFlag. The
                // per-SID table is upserted on the same keys plus sid. Both tables get the same
                // price, tax, tax price and time.
                int num11 = dbContext.Execute(@"if exists (select top 1 1 from Bas_BType where bid=@bid and PriceTrackEnable=1)
                             begin
                              if exists(select top 1 1 from Bas_PriceTrack_Last_Subcontract where pid=@pid and bid=@bid and uid=@uid and cid=@cid and BTypeFlag=@btypeflag)
                              BEGIN
                                UPDATE Bas_PriceTrack_Last_Subcontract SET PRICE=@price,TAX=@tax,TAXPRICE=@taxprice,TRACKTIME=@tracktime where pid=@pid and bid=@bid and uid=@uid and cid=@cid and BTypeFlag=@btypeflag
                              END
                              ELSE
                              BEGIN
                                INSERT INTO Bas_PriceTrack_Last_Subcontract (PID,BID,UID,CID,PRICE,TAX,TAXPRICE,TRACKTIME,BTypeFlag) VALUES (@pid,@bid,@uid,@cid,@price,@tax,@taxprice,@tracktime,@btypeflag);
                              END;

                              if exists(select top 1 1 from Bas_PriceTrack_Subcontract where pid=@pid and bid=@bid and uid=@uid and cid=@cid and sid=@sid and BTypeFlag=@btypeflag)
                              BEGIN
                                UPDATE Bas_PriceTrack_Subcontract SET PRICE = @price,TAX = @tax,TAXPRICE = @taxprice,TRACKTIME = @tracktime where pid=@pid and bid=@bid and uid=@uid and cid=@cid and sid=@sid and BTypeFlag=@btypeflag
                              END
                              ELSE
                              BEGIN
                                INSERT INTO Bas_PriceTrack_Subcontract (PID,BID,UID,CID,SID,PRICE,TAX,TAXPRICE,TRACKTIME,BTypeFlag) VALUES (@pid,@bid,@uid,@cid,@sid,@price,@tax,@taxprice,@tracktime,@btypeflag);
                              END
                            end;", productslist, dbContext.Transaction);
            }
        }

        protected override void AllModifyCoreFields()
        {
            // Names are upper case; PRODUCTS. and DETAILS. prefixes refer to fields of the product
            // and detail child rows.
            _AllModifyCoreFields = new List<string>()
            {"DEALBID","BID","AID","RATE","KINID","ISAUTOGENERATEMATERBILL","KOUTID","CARGOID","IFTRASHINSTOCK","MULTATYPE","MULTATYPE.AID","MULTATYPE.NTOTALINMONEY","NTOTALINMONEY","NPREFERENCEMONEY","PRODUCTS","PRODUCTS.ID","PRODUCTS.BILLNUMBERID","PRODUCTS.BILLTYPE","PRODUCTS.KID","PRODUCTS.CARGOID","PRODUCTS.PID","PRODUCTS.ITEMID","PRODUCTS.TAX","PRODUCTS.NTAXPRICE","PRODUCTS.NTAXMONEY","PRODUCTS.NTAXTOTAL","PRODUCTS.SUBCONTRACTTYPE","PRODUCTS.FINISHTYPE","PRODUCTS.QTY","PRODUCTS.OTHERFEE","PRODUCTS.PRICE","PRODUCTS.TOTAL","PRODUCTS.SHARERATE","PRODUCTS.FLOATUNITRATE","PRODUCTS.FLOATUID","PRODUCTS.FLOATQTY","PRODUCTS.SERIAL","PRODUCTS.REMARKS1","PRODUCTS.REMARKS2","PRODUCTS.UID","PRODUCTS.GOODSNUMBER","PRODUCTS.PRODUCEDATE","PRODUCTS.VALIDDATE","DETAILS","DETAILS.ID","DETAILS.BILLNUMBERID","DETAILS.BILLTYPE","DETAILS.WID","DETAILS.SERIAL","DETAILS.PID","DETAILS.ITEMID","DETAILS.GOODSNUMBER","DETAILS.PRODUCEDATE","DETAILS.VALIDDATE","DETAILS.UID","DETAILS.MUID","DETAILS.QTY","DETAILS.MQTY","DETAILS.FLOATUNITRATE","DETAILS.FLOATUID","DETAILS.FLOATQTY"};
        }

        protected override void AllModifyCoreModifyPassBefore(SubcontractReceiveBillIndex_SaveDto input, DomainEntityContext<Bill_SubcontractIndex_Entity> context)
        {
            base.AllModifyCoreModifyPassBefore(input, context);

            // The block runs only for a full modify whose AllModifyInput has
            // IsAutoGenerateMaterBill set.
            if (input.IsAllModify && (input.AllModifyInput as SubcontractReceiveBillIndex_SaveDto).IsAutoGenerateMaterBill)
            {
                if (input.IsAutoGenerateMaterBill)
                {
                    // When the incoming input also requests auto generation, the material bill is
                    // rebuilt by the material provider in the same context and nothing is deleted.
                    _subcontractMaterialBillSavePassProvider.AllModifyAutoGenerateMaterBill(context.dbContext, new PassBillIndexEntity { BillNumberID = context.Entity.BillNumberID, BillType = context.Entity.BillType, IsAllModify = true });
                    return;
                }

                // Otherwise the linked material bill is found as the index row whose from-bill
                // number and type point to this bill with importtype -609.
                var deletePageParam = context.dbContext.QueryFirstOrDefault<BillAuditDeletePageParam>("select * from Bill_SubcontractIndex where frombillnumberid=@billnumberid and frombilltype=@billtype and importtype=-609", new { billnumberid = context.Entity.BillNumberID, billtype = context.Entity.BillType }, context.dbContext.Transaction);
                var deleteResult = new BillDeleteService().DeleteWithTran(deletePageParam, SessionManager.EID, context.dbContext, false);
                if (deleteResult.State != BillHandleState.Success)
                {
                    // A failed delete throws, which stops the modify.
                    BillHandleResultException.ThrowError(true, deleteResult.Message);
                }
            }
        }
    }
}
