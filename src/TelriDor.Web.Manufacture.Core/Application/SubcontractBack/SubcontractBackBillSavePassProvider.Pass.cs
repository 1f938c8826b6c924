/*
 * Posts a subcontract-back bill inside the caller's database context. PassCore reloads the bill
 * index, runs the date, audit and subcontract checks, and marks the draft tables as posted. It
 * then updates the related receive bill and posts serial numbers for materials and products. Last,
 * it updates goods stock and the list tables. Which serial-posting pair runs depends on the
 * request's IsAllModify flag, and every step shares the same dbContext and its transaction.
 */
using Galbenia.Dependency;
using TelriDor;
using Galbenia.AutoMappers;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.BillPublicService.PassVch;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.GoodsStocks;
using TelriDor.Web.Core.Billings.ListTable;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractBack;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractBack
{
    public partial class SubcontractBackBillSavePassProvider : SubcontractBaseBillPassVchProvider<Dtos.Save.SubcontractBackBillIndex_SaveDto, SubcontractBackBillIndex_Entity>, IPerThreadDependency
    {
        /// <summary>
        /// Runs the posting steps in a fixed order: load, validate, mark drafts, update the receive
        /// bill, post serials, update stock, then update list tables. Failures in the earlier steps
        /// surface as exceptions from the called helpers. A list-table failure is the only one
        /// turned into an error result here.
        /// </summary>
        protected override BillHandleResult PassCore(IDbContext dbContext, PassBillIndexEntity entity)
        {
            // The index is re-read from the store by bill type and number, so later steps work on
            // stored values such as BillDate, SID, KOutID and DealBID rather than on the pass
            // request.
            var _entity = indexPassValidator.Query<SubcontractBackBillIndex_Entity>(new DomainEntityContext<BillIndexEntity>(dbContext, new BillIndexEntity(entity.BillType,
                entity.BillNumberID)));
            // The reloaded entity takes the request's all-modify flag so the validator and the
            // list-table step see the same mode as the serial-posting branch below.
            _entity.IsAllModify = entity.IsAllModify;


            // Runs before any draft or stock update, so rejecting the bill here leaves those
            // tables untouched.
            new CommonDomainValidator(dbContext).BeforeModifySaveIndexValidate(_entity.BillDate, (BillType)_entity.BillType, _entity.SID, false, -999,
           _entity.BillNumberID, _entity.IsAllModify);

            // The date check takes a CheckBillDateEntity mapped from the reloaded index rather
            // than from the request.
            var param = _entity.MapTo<CheckBillDateEntity>();

            indexPassValidator.CheckBillDate(dbContext, param);      
            // The audit check looks only at the stored IfAudit value of the reloaded bill.
            indexPassValidator.Pass_CheckAuditState(_entity.IfAudit);

            // Runs after validation but before the first write.
            Post_Before_CheckSubcontract(dbContext, entity);

            // The three table names here are the same ones BillDraftTable returns. Poster and
            // PostTime come from the request, not the stored bill.
            subcontractPass.Pass_UpdateDraft(dbContext, new UpdateDraftEntity(entity.BillType, entity.BillNumberID)
            {
                IndexTableName = "Bill_SubcontractIndex",
                Poster = entity.Poster,
                PostTime = entity.PostTime,
                DetailsTableName = "Bill_SubcontractBackBill",
                ProductTableName = "Bill_SubcontractBackBill_Product"
            });

            // Runs before serial posting, in the same transaction as the rest of the steps.
            domainService.Pass_UpdateSubcontractReceiveBill(dbContext, entity);

            // In both branches materials are posted before products, and each branch uses its own
            // helper pair.
            if (entity.IsAllModify)
            {
                Post_Serial_AllModify_Material(dbContext, entity, _entity);
                Post_Serial_AllModify_Product(dbContext, entity, _entity);
            }
            else
            {
                Post_Serial_Material(dbContext, entity, _entity);
                Post_Serial_Product(dbContext, entity, _entity);
            }

            // Stock is updated only after serials are posted. Its input is mapped from the
            // reloaded index entity.
            var goodsStock = configuration.CreateProvider<IGoodsStockManager, SubcontractBackBill_GoodsStockManager>(dbContext);

            goodsStock.Entity = _entity.MapTo<GoodsStockEntity>();

            goodsStock.Execute();

            var listTableProvider = configuration.CreateProvider<IListTableManager, SubContractBackBill_ListTableManager>(dbContext);

            // The list-table manager gets the full reloaded entity, including the copied
            // IsAllModify flag.
            ResultOutput result = listTableProvider.Execute(_entity);
            // On failure the manager's message is returned with State set to Error. The success
            // branch leaves State at whatever BillHandleResult sets by default.
            if (!result.IsSuccess())
                return new BillHandleResult
                {
                    BillNumberid = _entity.BillNumberID,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = result.Msg,
                };
            else
                return new BillHandleResult
                {
                    BillNumberid = _entity.BillNumberID,
                    Type = MsgType.WithOk,
                    Message = string.Format("编号为：{0}的单据过账成功！", _entity.BillCode),
                };
        }

        /// <summary>
        /// Thin wrapper that hands the request to domainService's pre-post check.
        /// </summary>
        private void Post_Before_CheckSubcontract(IDbContext db, PassBillIndexEntity entity)
        {
            domainService.Post_Before_Check(db, entity);
        }

        /// <summary>
        /// Posts product serial numbers through a stored procedure using the bill's stored keys.
        /// KID is filled from the index's KOutID.
        /// </summary>
        private void Post_Serial_Product(IDbContext db, PassBillIndexEntity entity, SubcontractBackBillIndex_Entity indexEntity)
        {
            SubcontractSerialPostEntity entity_SerialPost = new SubcontractSerialPostEntity();
            // ConverterDate is called with DateTime.MinValue as its second argument.
            entity_SerialPost.BillDate = indexEntity.BillDate.ConverterDate(DateTime.MinValue);
            entity_SerialPost.BillNumberID = indexEntity.BillNumberID;
            entity_SerialPost.BillType = indexEntity.BillType;
            entity_SerialPost.DetailsTableName = "Bill_SubcontractBackBill_Product";
            entity_SerialPost.KID = indexEntity.KOutID;
            entity_SerialPost.Poster = entity.Poster;
            entity_SerialPost.PostTime = entity.PostTime;
            entity_SerialPost.SID = indexEntity.SID;
            entity_SerialPost.DealBID = indexEntity.DealBID;

            // Only Poster, number, type, date, KID, SID and DealBID are sent. DetailsTableName and
            // PostTime on the entity are not passed to the procedure.
            SqlDbParameters sqlParam = new SqlDbParameters();
            sqlParam.Add("@Poster", entity_SerialPost.Poster);
            sqlParam.Add("@intBillNumberID", entity_SerialPost.BillNumberID);
            sqlParam.Add("@intBillType", entity_SerialPost.BillType);
            sqlParam.Add("@datBillDate", entity_SerialPost.BillDate);
            sqlParam.Add("@intKID", entity_SerialPost.KID);
            sqlParam.Add("@intSID", entity_SerialPost.SID);
            sqlParam.Add("@intDealBID", entity_SerialPost.DealBID);
            // The two output parameters carry the procedure's status code and message back to the
            // caller.
            sqlParam.AddOutParams("@intReturn", 0, System.Data.DbType.Int32);
            sqlParam.AddOutParams("@strMsg", "", System.Data.DbType.String);

            // Runs on db.Transaction, so the call commits or rolls back together with the rest of
            // PassCore.
            db.Execute("GP_Serial_SubcontractBackBill_Product",
                sqlParam, db.Transaction, 
                commandType: CommandType.StoredProcedure);

            int intReturn = sqlParam.Get<int>("@intReturn");
            string strMsg = sqlParam.Get<string>("@strMsg");
            // Zero means success. Any other code, for example 1, throws PromptException carrying
            // that code and the procedure's message.
            if (intReturn != 0)
                throw new PromptException(intReturn, strMsg);
        }

        /// <summary>
        /// Same inputs and status handling as Post_Serial_Product. Only the stored procedure
        /// differs, being the all-modify variant.
        /// </summary>
        private void Post_Serial_AllModify_Product(IDbContext db, PassBillIndexEntity entity, SubcontractBackBillIndex_Entity indexEntity)
        {
            SubcontractSerialPostEntity entity_SerialPost = new SubcontractSerialPostEntity();
            entity_SerialPost.BillDate = indexEntity.BillDate.ConverterDate(DateTime.MinValue);
            entity_SerialPost.BillNumberID = indexEntity.BillNumberID;
            entity_SerialPost.BillType = indexEntity.BillType;
            entity_SerialPost.DetailsTableName = "Bill_SubcontractBackBill_Product";
            entity_SerialPost.KID = indexEntity.KOutID;
            entity_SerialPost.Poster = entity.Poster;
            entity_SerialPost.PostTime = entity.PostTime;
            entity_SerialPost.SID = indexEntity.SID;
            entity_SerialPost.DealBID = indexEntity.DealBID;

            SqlDbParameters sqlParam = new SqlDbParameters();
            sqlParam.Add("@Poster", entity_SerialPost.Poster);
            sqlParam.Add("@intBillNumberID", entity_SerialPost.BillNumberID);
            sqlParam.Add("@intBillType", entity_SerialPost.BillType);
            sqlParam.Add("@datBillDate", entity_SerialPost.BillDate);
            sqlParam.Add("@intKID", entity_SerialPost.KID);
            sqlParam.Add("@intSID", entity_SerialPost.SID);
            sqlParam.Add("@intDealBID", entity_SerialPost.DealBID);
            sqlParam.AddOutParams("@intReturn", 0, System.Data.DbType.Int32);
            sqlParam.AddOutParams("@strMsg", "", System.Data.DbType.String);

            // The all-modify procedure name is the only difference from the normal product path.
            db.Execute("GP_Serial_AllModify_SubcontractBackBill_Product",
                sqlParam, db.Transaction, 
                commandType: CommandType.StoredProcedure);

            int intReturn = sqlParam.Get<int>("@intReturn");
            string strMsg = sqlParam.Get<string>("@strMsg");
            // As on the normal path, a nonzero status aborts the pass with the procedure's
            // message.
            if (intReturn != 0)
                throw new PromptException(intReturn, strMsg);
        }

        /// <summary>
        /// Builds the same kind of post entity as the product path but names the material details
        /// table. It then delegates posting to subcontractPass instead of calling a procedure here.
        /// </summary>
        private void Post_Serial_Material(IDbContext db, PassBillIndexEntity entity, SubcontractBackBillIndex_Entity indexEntity)
        {
            var entity_SerialPost = new SubcontractSerialPostEntity();
            entity_SerialPost.BillDate = indexEntity.BillDate.ConverterDate(DateTime.MinValue);
            entity_SerialPost.BillNumberID = indexEntity.BillNumberID;
            entity_SerialPost.BillType = indexEntity.BillType;
            entity_SerialPost.DetailsTableName = "Bill_SubcontractBackBill";
            entity_SerialPost.KID = indexEntity.KOutID;
            entity_SerialPost.Poster = entity.Poster;
            entity_SerialPost.PostTime = entity.PostTime;
            entity_SerialPost.SID = indexEntity.SID;
            entity_SerialPost.DealBID = indexEntity.DealBID;

            // How failures are reported is left to subcontractPass.
            subcontractPass.Post_Serial_SubcontractMaterial(db, entity_SerialPost);
        }

        /// <summary>
        /// All-modify counterpart of Post_Serial_Material. It builds an identical entity but calls
        /// subcontractPass's all-modify material method.
        /// </summary>
        private void Post_Serial_AllModify_Material(IDbContext db, PassBillIndexEntity entity, SubcontractBackBillIndex_Entity indexEntity)
        {
            var entity_SerialPost = new SubcontractSerialPostEntity();
            entity_SerialPost.BillDate = indexEntity.BillDate.ConverterDate(DateTime.MinValue);
            entity_SerialPost.BillNumberID = indexEntity.BillNumberID;
            entity_SerialPost.BillType = indexEntity.BillType;
            entity_SerialPost.DetailsTableName = "Bill_SubcontractBackBill";
            entity_SerialPost.KID = indexEntity.KOutID;
            entity_SerialPost.Poster = entity.Poster;
            entity_SerialPost.PostTime = entity.PostTime;
            entity_SerialPost.SID = indexEntity.SID;
            entity_SerialPost.DealBID = indexEntity.DealBID;

            // Reached only when IsAllModify is set on the request.
            subcontractPass.Post_AllModify_Serial_SubcontractMaterial(db, entity_SerialPost);
        }

        /// <summary>
        /// Lists the draft tables for this bill type: the index, product and material details
        /// tables, matching those given to Pass_UpdateDraft.
        /// </summary>
        protected override IList<string> BillDraftTable()
        {
            return new List<string>()
            {
                "Bill_SubcontractIndex",
                "Bill_SubcontractBackBill_Product",
                "Bill_SubcontractBackBill"
            };
        }

        /// <summary>
        /// Fills _AllModifyCoreFields with upper-cased field paths. A dotted name such as
        /// Products.Qty refers to a member of the Products collection.
        /// </summary>
        protected override void AllModifyCoreFields()
        {
            // Every entry is upper-cased, so code matching against this list has to compare
            // upper-case names; a mixed-case "Rate" would not equal "RATE".
            _AllModifyCoreFields = new List<string>
            {
                "DealBID".ToUpper(),
                "BID".ToUpper(),
                "KOutID".ToUpper(),
                "AID".ToUpper(),
                "Rate".ToUpper(),
                "MultAType".ToUpper(),
                "MultAType.AID".ToUpper(),
                "MultAType.NTotalInMoney".ToUpper(),
                "NTotalInMoney".ToUpper(),
                "NPreferenceMoney".ToUpper(),
                "Products".ToUpper(),
                "Products.ID".ToUpper(),
                "Products.BillNumberID".ToUpper(),
                "Products.BillType".ToUpper(),
                "Products.KID".ToUpper(),
                "Products.CargoID".ToUpper(),
                "Products.Qty".ToUpper(),
                "Products.NPrice".ToUpper(),
                "Products.NTotal".ToUpper(),
                "Products.NOtherFee".ToUpper(),
                "Products.Qty".ToUpper(),
                "Products.Serial".ToUpper(),
                "Products.ItemID".ToUpper(),
                "Products.GoodsNumber".ToUpper(),
                "Products.ProduceDate".ToUpper(),
                "Products.ValidDate".ToUpper(),
                "Products.FloatQty".ToUpper(),
                "Products.FloatUnitRate".ToUpper(),
                "Details".ToUpper(),
                "Details.ID".ToUpper(),
                "Details.BillNumberID".ToUpper(),
                "Details.BillType".ToUpper(),
                "Details.Serial".ToUpper(),
                "Details.UID".ToUpper(),
                "Details.MUID".ToUpper(),
                "Details.Qty".ToUpper(),
                "Details.MQty".ToUpper(),
                "Details.FloatUnitRate".ToUpper(),
                "Details.FloatUID".ToUpper(),
                "Details.FloatQty".ToUpper(),
            };
        }
    }
}
