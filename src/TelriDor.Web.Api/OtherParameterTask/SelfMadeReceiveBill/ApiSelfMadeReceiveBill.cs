/*
 * Builds a draft self-made receive bill from production task lines. GetTaskBill joins the
 * requested ids into comma lists and queries the task products with their materials through
 * GetTaskBillList. It asks the receive app service to load a bill for those ids and maps it to a
 * save dto with ToEntity. It then recomputes product and material quantities from the requested
 * quantity and from what earlier receive bills already took. Finally it fills header totals and
 * fixed values and gets a bill code from the public service. All queries in one call share a
 * single database context.
 */
using System;
using System.Collections.Generic;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Web.Api.OtherParameterTask.SelfMadeReceiveBill.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Models;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive;
using TelriDor.Web.FrameWorks;
using System.Linq;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask;

namespace TelriDor.Web.Api.OtherParameterTask.SelfMadeReceiveBill
{
    public class ApiSelfMadeReceiveBill: GetInformation, IApiSelfMadeReceiveBill, Galbenia.Dependency.ITransientDependency
    {
        /// <summary>
        /// 自制领料单服务
        /// </summary>
        public ISelfMadeReceiveAppService _appSerivce { get; }

        /// <summary>
        /// 单据头公共服务
        /// </summary>
        public IPublicAppService _PublicAppService { get; }

        /// <summary>
        /// 自制领用单接口
        /// </summary>
        /// <param name="appSerivce"></param>
        /// <param name="PublicAppService"></param>
        public ApiSelfMadeReceiveBill(ISelfMadeReceiveAppService appSerivce, IPublicAppService PublicAppService)
        {
            // Both services come in through the constructor: the receive app service loads the
            // bill and the public service issues bill codes.
            this._appSerivce = appSerivce;
            this._PublicAppService = PublicAppService;
        }
       
        /// <summary>
        /// 生成自制领料单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public SelfMadeReceiveBillIndex_SaveDto GetTaskBill(SelfMadeReceiveinput input)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Ids are passed to SQL as comma-separated strings and split by dbo.f_split on the
                // server, for example task ids 5 and 8 become "5,8".
                var taskBillnumberIds = string.Join(",", input.details.Select(s => s.BillNumberId).ToList());
                var taskBillIDs = string.Join(",", input.details.Select(s => s.Id).ToList());
                var materielResult = GetTaskBillList(taskBillnumberIds, taskBillIDs, db);
                // The material ids come from the task query, so the load and the already-received
                // query below only cover materials linked to the requested products.
                var taskBillMaterielIds = string.Join(",", materielResult.Select(s => s.MaterielID).ToList());
                //通过服务生成发料单
                SelfMadeReceiveBillIndex_LoadBillDto dto = this._appSerivce.LoadTaskBill(taskBillnumberIds, taskBillMaterielIds, taskBillIDs);
                SelfMadeReceiveBillIndex_SaveDto bill = ToEntity(dto) as SelfMadeReceiveBillIndex_SaveDto;
                //发料单已发料数量
                var receiveProductlist = GetReceiveProductList(taskBillnumberIds, taskBillIDs, db);
                var receiveDetaillist = GetReceiveDetailList(taskBillnumberIds, taskBillMaterielIds, db);
                // This counter advances only for products that are adjusted below, while rowindex1
                // restarts at zero for each product's materials.
                int rowindex = 0;
                bill.KInId = input.KID;         //转入仓库
                bill.KInFullName = input.KID <= 0 ? "" : GetStockName(input.KID, db);
                foreach (var product in bill.Products)
                {
                    // The task query returns one row per product and material pair, so this takes
                    // the first row for the product only to read its planned quantity and
                    // ProcedureType.
                    var productResult = materielResult.Where(s => s.TaskBillNumberID == product.TaskBillNumberID
                                                                  && s.TaskBillID == product.TaskBillID).FirstOrDefault();
                    // Only products whose task row has ProcedureType 1 and that match a requested
                    // line are recalculated, and any others keep the values loaded by the service.
                    if (productResult!=null && productResult.ProcedureType==1)
                    {
                        var detailinput= input.details.Where(s => s.BillNumberId == product.TaskBillNumberID
                                                                  && s.Id == product.TaskBillID).FirstOrDefault();
                        if (detailinput != null)
                        {
                            var receiveproduct = receiveProductlist.Where(s => s.TaskBillNumberID == product.TaskBillNumberID
                                                                               && s.TaskBillID == product.TaskBillID).ToList();
                            // This is the product quantity already received against this task line
                            // on earlier bills.
                            decimal productqty = receiveproduct.Sum(s => s.ProductQty);
                            // A material belongs to this product when it has the same task bill
                            // and the same RelativeProductRowID.
                            var materiels = bill.Details.Where(s=>s.TaskBillNumberID== product.TaskBillNumberID
                                                                 &&s.RelativeProductRowID == product.RelativeProductRowID).ToList();

                            int rowindex1 = 0;
                            foreach (var materiel in materiels)
                            {
                                // The material row's TaskBillID holds the task material id, which
                                // is why it is compared with MaterielID from the task query.
                                var onemateriel = materielResult.Where(s => s.TaskBillNumberID == materiel.TaskBillNumberID
                                                                           && s.MaterielID == materiel.TaskBillID).FirstOrDefault();
                                if (onemateriel != null)
                                {
                                    // If this request plus what was already received completes the
                                    // planned product quantity, the material takes exactly what is
                                    // left. For example, with 10 planned and 3.33 already issued
                                    // it takes 6.67, so the amounts still add up to the plan after
                                    // earlier rounding.
                                    if (detailinput.Qty + productqty == onemateriel.ProductQty)
                                    {
                                        var receiveMateriel = receiveDetaillist.Where(s => s.TaskBillNumberID ==materiel.TaskBillNumberID
                                                                               && s.TaskBillID ==materiel.TaskBillID).ToList();
                                        materiel.Qty = onemateriel.MaterielQty - receiveMateriel.Sum(s=>s.MaterielQty);
                                        materiel.MQty = onemateriel.MaterielMQty - receiveMateriel.Sum(s => s.MaterielMQty);
                                        materiel.FloatQty = onemateriel.MaterielFloatQty - receiveMateriel.Sum(s => s.MaterielFloatQty);
                                    }
                                    else
                                    {
                                        // Otherwise the material is scaled in proportion to the
                                        // requested quantity. For example, with 10 units of
                                        // material for 5 products and a request of 2, the result
                                        // is 10 / 5 * 2 = 4. The secondary and float quantities
                                        // are derived from unit rates, and a rate of zero gives 0.
                                        materiel.Qty = (onemateriel.MaterielQty / onemateriel.ProductQty * detailinput.Qty).ToQty();
                                        materiel.MQty = materiel.MUnitRate == 0 ? 0 : (materiel.Qty / materiel.MUnitRate).ToQty();
                                        materiel.FloatQty = (materiel.FloatUnitRate==0?0: (materiel.Qty / materiel.FloatUnitRate)).ToQty();
                                    }
                                    // Material cost is quantity times cost price, and these line
                                    // totals are summed into the product total below.
                                    materiel.CostTotal = (materiel.Qty * materiel.CostPrice).ToTotal();
                                    materiel.__RowIndex = rowindex1;
                                    rowindex1++;
                                }                                    
                            }
                            product.Qty = detailinput.Qty;
                            product.FloatQty = (product.FloatUnitRate==0?0:(product.Qty / product.FloatUnitRate)).ToQty();                            
                            // The product total is the material cost plus the requested other fee,
                            // and the price is total divided by quantity, or 0 when quantity is 0.
                            // For example, a total of 50 over a quantity of 4 gives a price of
                            // 12.5.
                            product.Total = materiels.Sum(s => s.CostTotal) + detailinput.OtherFee;
                            product.Price = (product.Qty==0?0:( product.Total.Value / product.Qty)).ToPrice();
                            product.OtherFee = detailinput.OtherFee;
                            product.Remarks = detailinput.Remarks;
                            product.KID = input.KID;
                            product.KFullName = bill.KInFullName;
                            // Passing 0 as the cargo id asks for a cargo slot in the target
                            // warehouse.
                            var cargo = GetCargoInfo(0, product.KID, db);
                            if (cargo != null)
                            {
                                product.CargoID = cargo.GetValue<int>("cargoid", 0);
                                product.CargoFullName = cargo.GetValue<string>("fullname", "");
                            }
                            product.MainProductPID = product.PID;
                            product.ProcedureType = 1;
                            product.__RowIndex = rowindex;
                            rowindex++;
                        }
                    }
                }
                bill.Comment = input.Comment;
                // The header totals add up every product, including any that were not recalculated
                // above.
                bill.TotalQty = bill.Products.Sum(s => s.Qty);
                bill.TotalMoney = bill.Products.Sum(s => s.Total.Value);
                // The date is set to today before GetBillCode is called, because the code request
                // reads it.
                bill.BillDate = System.DateTime.Now.ToString("yyyy-MM-dd");
                bill.SID = 2;
                bill.SFullName = "默认分支机构";
                // A maker of 0 falls back to id 2, and the maker name is then looked up from
                // whichever id was chosen.
                bill.Maker = input.Maker == 0 ? 2 : input.Maker;//业务员
                bill.MakerName = GetMakerName(Convert.ToInt32(bill.Maker), db);//业务员
                bill.OtherInOutType = 7;//其他出入库类型
                bill.Draft = true;
                GetBillCode(bill);
                return bill;
            }
        }
        /// <summary>
        /// 发料单已发料数量
        /// </summary>
        /// <param name="TaskBillnumberIds"></param>
        /// <param name="TaskBillIDs"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public List<ReceiveResult> GetReceiveProductList(string TaskBillnumberIds,string TaskBillIDs, IDbContext db)
        {
            // This query counts only receive bill product rows with RedWord 0 and TaskBillType
            // 701, and both id lists are passed as parameters.
            string sql = @"select TaskBillNumberID,TaskBillID,Qty as ProductQty 
                            from Bill_SelfMadeReceiveBill_Product where RedWord = 0 
                            and TaskBillType = 701 and TaskBillNumberID in (SELECT DISTINCT A FROM dbo.f_split(@TaskBillnumberIds, ',')) 
                            and TaskBillID IN (SELECT DISTINCT A FROM dbo.f_split(@TaskBillIDs, ',')) ";
            return db.Query<ReceiveResult>(sql, new { TaskBillnumberIds=TaskBillnumberIds,TaskBillIDs=TaskBillIDs }).ToList();
        }
        /// <summary>
        ///  发料单已发料数量
        /// </summary>
        /// <param name="TaskBillnumberIds"></param>
        /// <param name="MaterielIDs"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public List<ReceiveResult> GetReceiveDetailList(string TaskBillnumberIds, string MaterielIDs, IDbContext db)
        {
            // Same filters as the product query, but on material rows, so TaskBillID here is
            // compared with the task material ids.
            string sql = @"select TaskBillNumberID,TaskBillID,Qty as MaterielQty,MQty as MaterielMQty,FloatQty as MaterielFloatQty 
                            from Bill_SelfMadeReceiveBill where RedWord = 0 
                            and TaskBillType = 701 and TaskBillNumberID IN (SELECT DISTINCT A FROM dbo.f_split(@TaskBillnumberIds, ',')) 
                            and TaskBillID IN (SELECT DISTINCT A FROM dbo.f_split(@MaterielIDs, ',')) ";
            return db.Query<ReceiveResult>(sql, new { TaskBillnumberIds = TaskBillnumberIds, MaterielIDs = MaterielIDs }).ToList();
        }
        /// <summary>
        /// 自制任务单查询
        /// </summary>
        /// <param name="BillNumberIDs"></param>
        /// <param name="ProductDetailIDs"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public List<ReceiveResult> GetTaskBillList(string BillNumberIDs, string ProductDetailIDs, IDbContext db)
        {
            // The task products are joined to their materials by BillType 701 and
            // RelativeProductRowID, which gives one row per product and material pair.
            string sql = @"select  t1.BillNumberID as TaskBillNumberID,t1.ID as TaskBillID,T1.Qty as ProductQty,t1.ProcedureType
                                        ,T2.ID as MaterielID,T2.Qty as MaterielQty,T2.MQty as MaterielMQty,T2.FloatQty  as MaterielFloatQty
                                from Bill_SelfMadeTaskBill_Product T1 
                                INNER JOIN Bill_SelfMadeTaskBill T2 ON T1.BillType = T2.BillType AND T2.BillType = 701
                                and T1.RelativeProductRowID = T2.RelativeProductRowID 
                                where T2.BillNumberID IN (SELECT DISTINCT A FROM dbo.f_split(@BillNumberIDs, ','))
                                and T1.ID IN (SELECT DISTINCT A FROM dbo.f_split(@ProductDetailIDs, ','))";
            return db.Query<ReceiveResult>(sql,new { BillNumberIDs = BillNumberIDs ,ProductDetailIDs = ProductDetailIDs }).ToList();
        }
        /// <summary>
        ///单据编码
        /// </summary>
        /// <param name="input"></param>
        public void GetBillCode(SelfMadeReceiveBillIndex_SaveDto input)
        {
            //调用公共服务获取单据编码
            var codeInput = new BillCodeDto();
            codeInput.BillDate = input.BillDate;
            codeInput.EFullName = input.EFullName;
            codeInput.MakerName = input.MakerName;
            codeInput.KFullName = input.KInFullName;
            codeInput.DFullName = input.DFullName;
            codeInput.SID = 2;
            codeInput.BillType = BillType.SELFMADE_RECEIVEBILL_VCHTYPE;
            // The code request uses the receiving warehouse name as its warehouse and the fixed
            // branch id 2.
            input.BillCode = _PublicAppService.GetBillCode(codeInput);
        }
        /// <summary>
        /// 对象转换
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public SelfMadeReceiveBillIndex_SaveDto ToEntity(SelfMadeReceiveBillIndex_LoadBillDto dto)
        {
            // The mapping setup covers the nested product and material rows, and maps the
            // user-defined header and detail dtos onto their own type.
            return dto.MapTo<SelfMadeReceiveBillIndex_LoadBillDto, SelfMadeReceiveBillIndex_SaveDto>(cfg =>
            {
                cfg.CreateMap<SelfMadeReceiveBill_Product_LoadBillDto, SelfMadeReceiveBill_Product_SaveDto>();
                cfg.CreateMap<SelfMadeReceiveBill_Material_LoadBillDto, SelfMadeReceiveBill_Material_SaveDto>();
                cfg.CreateMap<TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillIndexDto, TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillIndexDto>();
                cfg.CreateMap<TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillDetailDto, TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillDetailDto>();
            });
        }
    }
}
