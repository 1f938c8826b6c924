/*
 * Builds a draft subcontract task bill from plan-bill lines that an API caller selects.
 * GetPlanBill loads the plan bill through the subcontract task application service and maps it to
 * the save DTO. It then rescales each matching product's materials to the caller's quantity and
 * copies price and tax figures from the caller's line. Header fields come from the input and from
 * fixed defaults. The bill code is fetched last through the public app service, because it reads
 * header fields set before it. The SQL queries share one database context opened for each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Script;

using TelriDor.Web.Api.OtherParameterTask.SubcontractTaskBill;
using TelriDor.Web.Api.OtherParameterTask.SubcontractTaskBill.Dto;
using TelriDor.Web.BillPublicService.UserDefine.Dto;

using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Manufacture.Core;
using TelriDor.Web.Models;
using TelriDor.Web.Manufacture.Core.Application.SubcontractTask;
using TelriDor.Web.Manufacture.Core.Application.SubcontractTask.Dtos;
using TelriDor.Repository;
using TelriDor.DbConnection;
using TelriDor.Web.Manufacture.Core.Application.SubcontractTask.Dtos.LoadBill;

namespace TelriDor.Web.Api.OtherParameterTask.SelfMadeReceiveBill
{
    public class ApiSubcontractTaskBill : GetInformation, IApiSubcontractTaskBill, ITransientDependency
    {
        public ISubcontractTaskAppService _appSerivce { get; }
        public IPublicAppService _PublicAppService { get; }

        /// <summary>
        /// Both services are injected and are used only for loading the plan bill and generating
        /// the bill code.
        /// </summary>
        public ApiSubcontractTaskBill(ISubcontractTaskAppService appSerivce, IPublicAppService PublicAppService)
        {
            _appSerivce = appSerivce;
            _PublicAppService = PublicAppService;
        }

        public SubcontractTaskOrderIndex_SaveDto GetPlanBill(ApiSubcontractTaskInput input)
        {
            using (var db = FrameWorks.IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // The bill numbers and line IDs are joined into comma lists, which the SQL splits
                // with f_split.
                var billNumberIDs = string.Join(",", input.details.Select(s => s.BillNumberId).ToList());
                var detailIDs = string.Join(",", input.details.Select(s => s.Id).ToList());

                var result = GetPlanBillList(billNumberIDs, detailIDs, db);

                //计划单 加载
                SubcontractTaskBill_LoadOrderBillDto LoadPlanBillInput = new SubcontractTaskBill_LoadOrderBillDto()
                {
                    BillNumberID = input.details.FirstOrDefault().BillNumberId,
                    DetailID = detailIDs,
                };
                // input.details must be non-empty. Only the first detail's BillNumberId is passed
                // here, together with every selected detail ID.
                var PlanBilldto = _appSerivce.LoadPlanBill(LoadPlanBillInput.BillNumberID, LoadPlanBillInput.DetailID, LoadPlanBillInput.IfGetLastMatr);

                var data = ToEntity(PlanBilldto);

                //获取计划单多行 数量
                var MulitResult= GetSelfMadeTaskList(billNumberIDs, detailIDs, db);



                // rowindex and __rowidnex advance together, once for each product matched to a
                // caller line, so a matched product and its materials share a row number.
                int rowindex = 0;

                int Index = 0;

                int __rowidnex = 0;

                foreach (var product in data.Products)
                {
                    product.RelativeProductRowID = __rowidnex;
                    product.SubcontractType = 1;
                    // The product is matched on the exact plan bill number, line ID and type. The
                    // SQL filtered the numbers and IDs as separate lists, so it can also return
                    // rows whose pairing the caller never chose.
                    var PlanBill = result.Where(s => s.PlanBillNumberID == product.FromBillNumberID && s.PlanBillID == product.FromBillID && s.PlanBillType == product.FromBillType)
                       .FirstOrDefault();
                    if (PlanBill != null)
                    {
                        // A caller line applies only to products that came from bill type 800.
                        var mainProduct = input.details.Where(s => s.BillNumberId == product.FromBillNumberID && s.Id == product.FromBillID
                     && product.FromBillType == 800).FirstOrDefault();

                        if (mainProduct != null)
                        {
                            //找到物料的详细数量
                            var list = data.Details.Where(s => s.FromBillID == product.FromBillID && s.FinishType == product.FinishType).ToList();
                            // The materials belonging to this product are the details with the
                            // same source line and FinishType.
                            foreach (var item in list)
                            {


                                item.RelativeProductRowID = __rowidnex;

                                // A caller quantity of zero or less leaves the plan bill's
                                // material quantities unchanged.
                                if (mainProduct.Qty > 0)
                                {

                                    // The material amount per unit of planned product is scaled to
                                    // the caller's quantity. For example, 25 of a material for a
                                    // planned 10, with a requested 4, gives 25 / 10 * 4 = 10. MQty
                                    // and FloatQty are then derived from this scaled Qty.
                                    item.Qty = (item.Qty / PlanBill.ProductQty * mainProduct.Qty).ToQty();
                                    item.MQty = (item.Qty / item.MUnitRate).ToQty();
                                    // A zero auxiliary rate gives a FloatQty of 0 instead of
                                    // dividing by zero.
                                    item.FloatQty = item.FloatUnitRate == 0 ? 0 : (item.Qty / item.FloatUnitRate).ToQty();
                                    item.BomRefQty = item.Qty;
                                }
                                item.__RowIndex = rowindex;
                                Index++;


                            }
                            if (mainProduct.Qty > 0)
                            {
                                product.Qty = mainProduct.Qty;
                            }
                            if (product.FloatUID <= 0)
                            {
                                // A missing auxiliary unit is looked up from the product ID.
                                product.FloatUID = GetFolatUID(product.PID, db);
                            }

                            if (mainProduct.FloatQty > 0)
                            {
                                product.FloatQty = mainProduct.FloatQty;
                                // The rate is derived from the product quantity, which is the
                                // caller's or the planned one. For example, Qty 12 with FloatQty 3
                                // gives a rate of 4.
                                product.FloatUnitRate = (product.Qty / mainProduct.FloatQty).ToTranslateRateDecimal();
                            }
                            // Prices, tax and totals are copied exactly as the caller sent them
                            // and are not recomputed from the rescaled quantity.
                            product.Price = mainProduct.Price;
                            product.NPrice = mainProduct.NPrice;
                            product.Total = mainProduct.Total;
                            product.NTotal = mainProduct.NTotal;
                            product.Tax = mainProduct.Tax;
                            product.TaxPrice = mainProduct.TaxPrice;
                            product.NTaxPrice = mainProduct.NTaxPrice;
                            product.TaxMoney = mainProduct.TaxMoney;
                            product.NTaxMoney = mainProduct.NTaxMoney;
                            product.TaxTotal = mainProduct.TaxTotal;
                            product.NTaxTotal = mainProduct.NTaxTotal;
                            product.Remarks = mainProduct.Remarks;


                            product.__RowIndex = rowindex;




                            rowindex++;



                            __rowidnex++;
                        }
                    }
                }




                data.Comment = input.Comment;

                data.CID = input.CID;
                data.Rate = input.Rate;
                data.Tax = input.Tax;

             
                // The total sums every product, including those that matched no caller line.
                data.TotalQty = data.Products.Sum(s => s.Qty);

                // The bill date is the server's current date.
                data.BillDate = DateTime.Now.ToString("yyyy-MM-dd");

                data.SID = 2;
                data.SFullName = "默认分支机构";
                // A Maker of 0 defaults to 2, and the name lookup below uses the resolved value.
                data.Maker = input.Maker == 0 ? 2 : input.Maker;

                data.MakerName = GetMakerName(Convert.ToInt32(data.Maker), db);


                data.Draft = true;


                data.BillType = BillType.SUBCONTRACT_TASKBILL_VCHTYPE;

                // This must come after the header fields are set, because the code request reads
                // the date, maker and other header IDs.
                GetBillCode(data);


                return data;
            }
        }


        /// <summary>
        /// 获取计划单下推第二次后的数量
        /// </summary>
        /// <param name="PlanBillnumberIds"></param>
        /// <param name="PlanBillIDs"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public List<SelfMadeResult> GetSelfMadeTaskList(string PlanBillnumberIds, string PlanBillIDs, IDbContext db)
        {
            // Returns task-bill products that were pushed down from bill type 800 lines, joined to
            // their material rows by bill number, bill type and RelativeProductRowID. Each IN list
            // is filtered on its own.
            string cmdText = @"	select T1.FromBillNumberId,T1.FromBillID,T1.FromBillType,t1.RelativeProductRowID
							,T1.Qty as ProductQty 
							,t2.Qty as MaterialQty
	                        ,t2.MQty as MaterialMQty
							from Bill_SubcontractTaskBill_Product T1
							INNER JOIN Bill_SubcontractTaskBill t2 on t1.BillNumberID = t2.BillNumberID
							and t1.BillType = t2.BillType and t1.RelativeProductRowID = t2.RelativeProductRowID
							where t1.FromBillType = 800 and t1.FromBillNumberId IN (SELECT DISTINCT A FROM dbo.f_split(@PlanBillnumberIds, ',')) 
							and t1.FromBillID IN (SELECT DISTINCT A FROM dbo.f_split(@PlanBillIDs, ','))";

          




            return db.Query<SelfMadeResult>(cmdText, new { PlanBillnumberIds = PlanBillnumberIds, PlanBillIDs = PlanBillIDs }).ToList();

           

        }

        public List<SelfMadeResult> GetPlanBillList(string BillNumberIDs, string ProductDetailIDs, IDbContext db)
        {
            // Returns the listed plan-bill lines of type 800 with their planned quantity. Only the
            // PlanBill fields and ProductQty of each result are filled.
            string cmdText = @"select  t1.BillNumberID as PlanBillNumberID,t1.ID as PlanBillID,t1.billtype as PlanBillType
                                ,T1.Qty as ProductQty
                                from Bill_SubcontractPlanBill T1                                 
                                where t1.billtype = 800 and T1.BillNumberID IN (SELECT DISTINCT A FROM dbo.f_split(@BillNumberIDs, ','))
                                and T1.ID IN (SELECT DISTINCT A FROM dbo.f_split(@ProductDetailIDs, ','))";
            return db.Query<SelfMadeResult>(cmdText, new { BillNumberIDs = BillNumberIDs, ProductDetailIDs = ProductDetailIDs }).ToList();


        }





        /// <summary>
        /// Writes the generated code into input.BillCode. The request uses branch 2 and the
        /// subcontract task bill type.
        /// </summary>
        public void GetBillCode(SubcontractTaskOrderIndex_SaveDto input)
        {
            BillCodeDto billCode = new BillCodeDto();
            billCode.BillDate = input.BillDate;
            billCode.EID = input.EID;
            billCode.Maker = input.Maker;
            billCode.DealBID = input.DealBID;
            billCode.DID = input.DID;
            billCode.SID = 2;
            billCode.BillType = TelriDor.Web.Models.BillType.SUBCONTRACT_TASKBILL_VCHTYPE;
            input.BillCode = _PublicAppService.GetBillCode(billCode);

        }

        /// <summary>
        /// Maps the loaded bill to its save form. The product and detail DTOs map to their save
        /// counterparts, and the user-defined index and detail DTOs map to their own types.
        /// </summary>
        public SubcontractTaskOrderIndex_SaveDto ToEntity(SubcontractTaskOrderIndex_LoadBillDto dto)
        {          
            var data = dto.MapTo<SubcontractTaskOrderIndex_LoadBillDto, SubcontractTaskOrderIndex_SaveDto>(cfg =>
            {
                cfg.CreateMap<SubcontractTaskBill_Product_LoadBillDto, SubcontractTaskBill_Product_SaveDto>();
                cfg.CreateMap<SubcontractTaskBill_LoadBillDto, SubcontractTaskBillDetail_SaveDto>();
                cfg.CreateMap<UserDefineBillIndexDto, UserDefineBillIndexDto>();
                cfg.CreateMap<UserDefineBillDetailDto, UserDefineBillDetailDto>();
            });
            return data;
        }
    }
}
