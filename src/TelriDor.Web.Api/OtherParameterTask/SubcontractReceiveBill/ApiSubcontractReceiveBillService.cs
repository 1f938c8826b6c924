/*
 * Builds an unsaved subcontract receipt bill from outside input by loading the referenced
 * subcontract task bills and overlaying the quantities and prices sent in. GetTaskBill drives the
 * whole flow on one database context: GetTaskBillList reads each task product with its material
 * rows, the application service loads the bill, ToEntity maps it to the save shape, and the two
 * receipt queries report what earlier receipts already took. Material quantities are either scaled
 * to the received product quantity or, on the receipt that completes a product, set to the
 * unreceived remainder. Header defaults are then filled in, and GetBillCode runs last because it
 * reads those header values.
 */
using Galbenia.Dependency;
using Galbenia.AutoMappers;
using TelriDor.DbConnection;
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web.Api.OtherParameterTask.SubcontractReceiveBill.Dto;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.Save;
using TelriDor.Web.Models;
using System.Data;
using System.Reflection.Metadata;

namespace TelriDor.Web.Api.OtherParameterTask.SubcontractReceiveBill
{
    /// <summary>
    /// Resolved per request as a transient service; it keeps no state between calls apart from the
    /// two injected services.
    /// </summary>
    public class ApiSubcontractReceiveBill : GetInformation, IApiSubcontractReceiveBill, ITransientDependency
    {
        public ISubcontractReceiveAppService _appSerivce { get;}
        public IPublicAppService _PublicAppService { get; }
        public ApiSubcontractReceiveBill(
            ISubcontractReceiveAppService appSerivce
            , IPublicAppService PublicAppService)
        {
            _appSerivce = appSerivce;
            _PublicAppService = PublicAppService;
        }
        public SubcontractReceiveBillIndex_SaveDto GetTaskBill(ApiSubcontractReceiveBillInput input)
        {
            // The context comes from the IoC container and is disposed when the using block ends,
            // so every query helper below must be handed this same instance and not keep it.
            using (var db = FrameWorks.IocInstance.Resolve<DbConnection.IDbContextFactory>().Create())
            {
                // Both id lists are comma-joined strings that the SQL splits with dbo.f_split; a
                // null details list makes Select throw ArgumentNullException.
                string TaskBillnumberIds = string.Join(",", input.details.Select(s => s.BillNumberId).ToList());
                string TaskProductDetailIds = string.Join(",", input.details.Select(s => s.Id).ToList());
                var saveList = GetTaskBillList(TaskBillnumberIds, TaskProductDetailIds,db);
                string MaterielIDsIds = string.Join(",", saveList.Select(s => s.MaterielID).ToList());
                // The material ids come from GetTaskBillList, so the loaded bill covers only
                // materials joined to the requested product rows.
                var taskbill = _appSerivce.LoadTaskBill(TaskBillnumberIds, MaterielIDsIds, TaskProductDetailIds);
                var entity = ToEntity(taskbill);
                var receiveproductList = GetReceiveProductList(TaskBillnumberIds, TaskProductDetailIds,db);
                var ReceiveDetailList = GetReceiveDetailList(TaskBillnumberIds, MaterielIDsIds,db);
                // Counts only products that are matched below, so skipped products leave no gaps
                // in __RowIndex.
                int currRowIndex = 0;
                entity.DealBID = input.DealBID;
                // A supplier or warehouse id of zero or less gives an empty name and skips the
                // lookup.
                entity.DealBName = input.DealBID <= 0 ? "" : GetBFullName(input.DealBID,db);
                entity.KInId = input.KID;
                entity.KInFullName = input.KID <= 0 ? "" : GetStockName(input.KID,db);

                foreach (var product in entity.Products)
                {
                    // A product with no task row here, for example one with no material rows in
                    // the join, is left with its loaded values and gets no row index.
                    var SaveListItem = saveList.Where(s => s.TaskBillNumberID == product.TaskBillNumberID && s.TaskBillID == product.TaskBillID).FirstOrDefault();
                    if (SaveListItem != null)
                    {
                        // Products the caller did not send are likewise left unchanged.
                        var RecveProduct = input.details.Where(s => s.BillNumberId == product.TaskBillNumberID && s.Id == product.TaskBillID).FirstOrDefault();
                        if (RecveProduct != null)
                        {
                            var ReceiveProductItem = receiveproductList.Where(s => s.TaskBillNumberID == product.TaskBillNumberID && s.TaskBillID == product.TaskBillID).ToList();
                            // Earlier receipts for the product; with none the sum is 0.
                            decimal ReceiveProductQty = ReceiveProductItem.Sum(s => s.ProductQty);
                            // Materials are tied to their product through RelativeProductRowID
                            // within the same task bill.
                            var taskMaterials = entity.Details.Where(s => s.TaskBillNumberID == product.TaskBillNumberID && s.RelativeProductRowID == product.RelativeProductRowID).ToList();
                            // Material row indexes restart at 0 for each product.
                            int RowIndex = 0;
                            foreach (var materiel in taskMaterials)
                            {
                                // In the receive detail rows TaskBillID holds the material row id,
                                // which is why it is compared with MaterielID.
                                var MaterielItem = saveList.Where(s => s.TaskBillNumberID == materiel.TaskBillNumberID && s.MaterielID == materiel.TaskBillID).FirstOrDefault();
                                if (MaterielItem != null)
                                {
                                    // The receipt completes the product: for example, task
                                    // quantity 100, earlier receipts 60 and 40 now gives 160 equal
                                    // to 100 + 60? No: 40 + 60 = 100 matches, so the materials get
                                    // what is left instead of a rounded share.
                                    if (RecveProduct.Qty + ReceiveProductQty == MaterielItem.ProductQty)
                                    {
                                        var ReceiveMerList = ReceiveDetailList.Where(s => s.TaskBillNumberID == materiel.TaskBillNumberID && s.TaskBillID == materiel.TaskBillID).ToList();
                                        // Remainder against earlier material receipts: with task
                                        // material 250 and 150 already received, this receipt gets
                                        // 100, so rounding in earlier shares never leaves material
                                        // behind.
                                        materiel.Qty = MaterielItem.MaterielQty - ReceiveMerList.Sum(s => s.MaterielQty);
                                        materiel.MQty = MaterielItem.MaterielMQty - ReceiveMerList.Sum(s => s.MaterielMQty);
                                        materiel.FloatQty = MaterielItem.MaterielFloatQty - ReceiveMerList.Sum(s => s.MaterielFloatQty);
                                    }
                                    else
                                    {
                                        // Proportional share: with 250 of material for 100
                                        // products and 40 received, 250 / 100 * 40 = 100. A zero
                                        // task ProductQty that reaches this line throws
                                        // DivideByZeroException.
                                        materiel.Qty = (MaterielItem.MaterielQty / MaterielItem.ProductQty * RecveProduct.Qty).ToQty();
                                        // As with the float rate below, a zero MUnitRate gives
                                        // zero.
                                        materiel.MQty = materiel.MUnitRate == 0 ? 0 : (materiel.Qty / materiel.MUnitRate).ToQty();
                                        materiel.FloatQty = materiel.FloatUnitRate == 0 ? 0 : (materiel.Qty / materiel.FloatUnitRate).ToQty();
                                    }
                                    // The BOM reference quantity follows the computed quantity,
                                    // not the loaded one.
                                    materiel.BomRefQty = materiel.Qty;
                                    // Materials with no task row keep their loaded quantities and
                                    // get no index.
                                    materiel.__RowIndex = RowIndex;
                                    RowIndex++;
                                }
                            }
                            // Price, tax and total figures are taken from the input as sent; none
                            // are recomputed here.
                            product.Price = RecveProduct.Price;
                            product.NPrice = RecveProduct.NPrice;
                            product.Total = RecveProduct.Total;
                            product.NTotal = RecveProduct.NTotal;
                            product.Tax = RecveProduct.Tax;
                            product.TaxPrice = RecveProduct.TaxPrice;
                            product.NTaxPrice = RecveProduct.NTaxPrice;
                            product.TaxMoney = RecveProduct.TaxMoney;
                            product.NTaxMoney = RecveProduct.NTaxMoney;
                            product.TaxTotal = RecveProduct.TaxTotal;
                            product.NTaxTotal = RecveProduct.NTaxTotal;
                            product.Remarks = RecveProduct.Remarks;
                            product.Qty = RecveProduct.Qty;
                            // Fills the float unit from the product only when the loaded bill has
                            // none.
                            if (product.FloatUID <= 0)
                            {
                                product.FloatUID = GetFolatUID(product.PID,db);
                            }
                            // A float quantity of zero keeps the loaded float quantity and rate.
                            // Otherwise the rate is main over float: 120 main and 10 float gives
                            // 12.
                            if (RecveProduct.FloatQty > 0)
                            {
                                product.FloatQty = RecveProduct.FloatQty;
                                product.FloatUnitRate = (product.Qty / RecveProduct.FloatQty).ToTranslateRateDecimal();
                            }
                            product.OtherFee = RecveProduct.OtherFee;
                            product.Remarks = RecveProduct.Remarks;
                            // Every product goes into the warehouse from the input, whatever the
                            // task bill held.
                            product.KID = input.KID;
                            product.KFullName = entity.KInFullName;
                            // Cargo is looked up by the warehouse; when nothing is found, the
                            // loaded cargo fields stay.
                            var ksInfo = GetCargoInfo(0, product.KID,db);
                            if (ksInfo != null)
                            {
                                product.CargoID = ksInfo.GetValue<int>("cargoid");
                                product.CargoFullName = ksInfo.GetValue<string>("fullname");
                            }
                            product.MainProductPID = product.PID;
                            product.__RowIndex = currRowIndex;
                            // An empty or null GoodsNumber keeps the loaded value.
                            if (!string.IsNullOrEmpty(RecveProduct.GoodsNumber)) product.GoodsNumber = RecveProduct.GoodsNumber;
                            currRowIndex++;
                        }
                    }
                }
                entity.CID = input.CID;
                entity.Rate = input.Rate;
                entity.Tax = input.Tax;
                entity.Comment = input.Comment;
                // Totals sum all products, including those skipped above with their loaded
                // quantity, and a null Total counts as 0.
                entity.TotalQty = entity.Products.Sum(s => s.Qty);
                entity.TotalMoney = entity.Products.Sum(s => s.Total.GetValueOrDefault());
                // Uses the server's local clock.
                entity.BillDate = DateTime.Now.ToString("yyyy-MM-dd");
                // The branch id and its name are fixed, and GetBillCode also passes 2.
                entity.SID = 2;
                entity.SFullName = "默认分支机构";
                // A Maker of 0 falls back to user 2, whose name is then looked up.
                entity.Maker = input.Maker == 0 ? 2 : input.Maker;
                entity.MakerName = GetMakerName(Convert.ToInt32(entity.Maker),db);
                entity.OtherInOutType = input.OtherInOutType;
                // The bill is returned as a draft; nothing is saved here.
                entity.Draft = true;
                GetBillCode(entity);
                return entity;
            }
            
        }

        /// <summary>
        /// 获取收货量
        /// </summary>
        public List<ReceiveResult> GetReceiveProductList(string TaskBillnumberIds,string TaskBillIDs,DbConnection.IDbContext db)
        {
            // Sums no quantities; several earlier receipts for one product give several rows, and
            // the caller sums them. Only blue-word receipts of task type 801
            // count.
            var sql = @"select TaskBillNumberID,TaskBillID,Qty as ProductQty 
                            from Bill_SubcontractReceiveBill_Product where RedWord = 0 
                            and TaskBillType = 801 and TaskBillNumberID in (SELECT DISTINCT A FROM dbo.f_split(@TaskBillnumberIds, ',')) 
                            and TaskBillID IN (SELECT DISTINCT A FROM dbo.f_split(@TaskBillIDs, ',')) ";
            return db.Query<ReceiveResult>(sql, new { TaskBillnumberIds, TaskBillIDs }).ToList();
        }

        /// <summary>
        /// Material receipt rows, one per earlier blue-word receipt of type 801, keyed by material
        /// row id in TaskBillID; GetTaskBill sums them per material.
        /// </summary>
        public List<ReceiveResult> GetReceiveDetailList(string TaskBillnumberIds, string MaterielIDs, DbConnection.IDbContext db)
        {
            var sql = @"select TaskBillNumberID,TaskBillID
                            ,Qty as MaterielQty,MQty as MaterielMQty,FloatQty  as MaterielFloatQty
                            from Bill_SubcontractReceiveBill where RedWord = 0 
                            and TaskBillType = 801 and TaskBillNumberID IN (SELECT DISTINCT A FROM dbo.f_split(@TaskBillnumberIds, ',')) 
                            and TaskBillID IN (SELECT DISTINCT A FROM dbo.f_split(@MaterielIDs, ',')) ";
            return db.Query<ReceiveResult>(sql, new { TaskBillnumberIds, MaterielIDs }).ToList();
        }

        /// <summary>
        /// One row per product and material pair joined by RelativeProductRowID, so the product
        /// quantity repeats on each of its material rows; a product without materials yields no
        /// row.
        /// </summary>
        public List<ReceiveResult> GetTaskBillList(string BillNumberIDs,string ProductDetailIDs, DbConnection.IDbContext db)
        {
            var sql = @"select  t1.BillNumberID as TaskBillNumberID,t1.ID as TaskBillID,T1.Qty as ProductQty
                                        ,T2.ID as MaterielID,T2.Qty as MaterielQty,T2.MQty as MaterielMQty,T2.FloatQty  as MaterielFloatQty
                                from Bill_SubcontractTaskBill_Product T1 
                                INNER JOIN Bill_SubcontractTaskBill T2 ON T1.BillType = T2.BillType AND T2.BillType = 801
                                and T1.RelativeProductRowID = T2.RelativeProductRowID 
                                where T2.BillNumberID IN (SELECT DISTINCT A FROM dbo.f_split(@BillNumberIDs, ','))
                                and T1.ID IN (SELECT DISTINCT A FROM dbo.f_split(@ProductDetailIDs, ','))";
            return db.Query<ReceiveResult>(sql, new { BillNumberIDs, ProductDetailIDs }).ToList();
        }

        /// <summary>
        /// Copies the header fields into the code request and writes the generated code back onto
        /// the bill, so BillDate, Maker, DealBID and KInId must already be set.
        /// </summary>
        public void GetBillCode(SubcontractReceiveBillIndex_SaveDto input)
        {
            var opt = new BillCodeDto();
            opt.BillDate = input.BillDate;
            opt.EID = input.EID;
            opt.Maker = input.Maker;
            opt.DealBID = input.DealBID.GetValueOrDefault();
            opt.KID = input.KInId;
            opt.DID = input.DID;
            opt.SID = 2;
            opt.BillType = BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE;
            input.BillCode = _PublicAppService.GetBillCode(opt);
        }

        /// <summary>
        /// Maps the loaded bill to the save DTO with an inline configuration; the user-define DTOs
        /// are mapped to their own types so those nested values carry over.
        /// </summary>
        public SubcontractReceiveBillIndex_SaveDto ToEntity(SubcontractReceiveBillIndex_LoadBillDto dto)
        {
            var entity = dto.MapTo<SubcontractReceiveBillIndex_SaveDto>(cfg =>
            {
                cfg.CreateMap<SubcontractReceiveBill_Product_LoadBillDto, SubcontractReceiveBill_Product_SaveDto>();
                cfg.CreateMap<SubcontractReceiveBill_Material_LoadBillDto, SubcontractReceiveBill_Material_SaveDto>();
                cfg.CreateMap<TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillIndexDto, TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillIndexDto>();
                cfg.CreateMap<TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillDetailDto, TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillDetailDto>();

            });
            return entity;
        }

    }

    /// <summary>
    /// Shared row shape for all three queries; each query fills only the columns it selects, and
    /// the rest stay 0.
    /// </summary>
    public class ReceiveResult
    {
        public long TaskBillNumberID { get; set; }
        public long TaskBillID { get; set; }
        public long MaterielID { get; set; }
        public decimal ProductQty { get; set; }
        public decimal MaterielQty { get; set; }
        public decimal MaterielMQty { get; set; }
        public decimal MaterielFloatQty { get; set; }
    }
}
