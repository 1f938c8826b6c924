/*
 * Builds a draft self-made task bill from the plan rows chosen in an ApiSelfMadeTaskInput.
 * GetPlanBill turns the chosen rows into comma-separated id lists, reads the plan quantities with
 * GetPlanBillList, loads a task bill through the task app service and converts it with ToEntity.
 * It then rescales each matched product's material lines to the requested quantity, renumbers rows
 * and fills the header. Last, GetBillCode asks the public service for a bill number. One database
 * context, opened in GetPlanBill, is passed to every query so they share a connection.
 */
using Galbenia;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Api.OtherParameterTask.SelfMadeTaskBill.Dto;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos.LoadBill;
using TelriDor.Web.Models;
using NPOI.HSSF.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.Api.OtherParameterTask.SelfMadeTaskBill
{
    /// <summary>
    /// Both services come in through the constructor, and the class is registered as transient, so
    /// each resolve gets its own instance.
    /// </summary>
    public class ApiSelfMadeTaskBill : GetInformation, IApiSelfMadeTaskBill, ITransientDependency
    {
        public ISelfMadeTaskAppService _appSerivce { get; }
        public IPublicAppService _PublicAppService { get; }
        public ApiSelfMadeTaskBill(ISelfMadeTaskAppService appSerivce, IPublicAppService PublicAppService)
        {
            _appSerivce = appSerivce;
            _PublicAppService = PublicAppService;
        }
        public SelfMadeTaskOrderIndex_SaveDto GetPlanBill(ApiSelfMadeTaskInput input)
        {
            // The context is disposed when GetPlanBill returns, so any helper that takes db must
            // finish its work inside this block.
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // The SQL side splits these strings on commas with f_split. details must hold at
                // least one row, because the first row's BillNumberId is read below.
                string PlanIds = string.Join(",", input.details.Select(s => s.BillNumberId).ToList());

                string PlanDetailIds = string.Join(",", input.details.Select(s => s.Id).ToList());

                List<SelfMadeResult> PlanResults = GetPlanBillList(PlanIds, PlanDetailIds, db);

                var loadDto = new SelfMadeTaskBill_LoadOrderBillDto();
                // Only the first row's plan bill number goes to LoadPlanBill, while the detail ids
                // of every row are passed.
                loadDto.BillNumberID = input.details.FirstOrDefault().BillNumberId;
                loadDto.DetailID = PlanDetailIds;
                SelfMadeTaskOrderIndex_LoadBillDto result = _appSerivce.LoadPlanBill(loadDto.BillNumberID, loadDto.DetailID, loadDto.IfGetLastMatr);

                var resultDto = ToEntity(result);

                List<SelfMadeResult> TaskResults = GetSelfMadeTaskList(PlanIds, PlanDetailIds, db);
                // PorductRowIndex and relativeID advance only for products that match an input
                // row. DetailRowIndex keeps counting across all products.
                int PorductRowIndex = 0;
                int DetailRowIndex = 0;
                int relativeID = 0;
                foreach (var product in resultDto.Products)
                {
                    // This is set on every product, but relativeID only grows after a match, so
                    // matched products and their details are linked as 0, 1, 2 and so on.
                    product.RelativeProductRowID = relativeID;
                    // GetPlanBillList returns only billtype 700 rows, so a product whose source
                    // type differs finds no plan row here.
                    var PlanResult = PlanResults.Where(s => s.PlanBillNumberID == product.FromBillNumberID && s.PlanBillID == product.FromBillID &&
                                                                s.PlanBillType == product.FromBillType).FirstOrDefault();
                    if (PlanResult != null)
                    {
                        // The 700 test is on the product's source type, and the input row is
                        // matched by plan bill number and row id.
                        var planProduct = input.details.Where(s => s.BillNumberId == product.FromBillNumberID && s.Id == product.FromBillID
                                                                    && product.FromBillType == 700).FirstOrDefault();
                        if (planProduct != null)
                        {
                            // Material lines are tied to the product by source row id and
                            // FinishType only, not by plan bill number.
                            List<SelfMadeTaskBillDetail_SaveDto> productDetails = resultDto.Details.Where(s => s.FromBillID == product.FromBillID &&
                                                      s.FinishType == product.FinishType).ToList();
                            foreach (var detail in productDetails)
                            {
                                detail.RelativeProductRowID = relativeID;
                                // When the requested Qty is zero or negative, the loaded
                                // quantities are kept as they are.
                                if (planProduct.Qty > decimal.Zero)
                                {
                                    // The material quantity is scaled by the ratio of requested to
                                    // planned product quantity. For example, 20 for a planned 10
                                    // with 5 requested gives 20/10*5 = 10, and with MUnitRate 2,
                                    // MQty becomes 5.
                                    detail.Qty = (detail.Qty / PlanResult.ProductQty * planProduct.Qty).ToQty();
                                    detail.MQty = (detail.Qty / detail.MUnitRate).ToQty();
                                    // A zero float rate gives zero instead of dividing.
                                    detail.FloatQty = detail.FloatUnitRate == decimal.Zero ? decimal.Zero : (detail.Qty / detail.FloatUnitRate).ToQty();
                                    detail.BomRefQty = detail.Qty;
                                }
                                detail.__RowIndex = DetailRowIndex;
                                DetailRowIndex++;
                            }

                            if (planProduct.Qty > decimal.Zero)
                            {
                                // This runs after the details are scaled, and the float rate below
                                // reads this updated Qty.
                                product.Qty = planProduct.Qty;
                            }

                            if (product.FloatUID <= 0)
                            {
                                // The product's id is looked up on the same open context when no
                                // float unit is set.
                                product.FloatUID = GetFolatUID(product.PID, db);
                            }

                            #region 换算率
                            if (planProduct.FloatQty > decimal.Zero)
                            {
                                product.FloatQty = planProduct.FloatQty;
                                // For example, Qty 10 with FloatQty 4 gives a rate of 2.5 before
                                // ToTranslateRateDecimal rounds it.
                                product.FloatUnitRate = (product.Qty / planProduct.FloatQty).ToTranslateRateDecimal();
                            }
                            #endregion

                            // Remarks is copied even when the input row has none, so it replaces
                            // whatever was loaded.
                            product.Remarks = planProduct.Remarks;
                            product.ProcedureType = 1;
                            product.__RowIndex = PorductRowIndex;
                            PorductRowIndex++;
                            relativeID++;
                        }
                    }
                }

                resultDto.Comment = input.Comment;
                // The sum covers every product in the list, including ones that matched no input
                // row and kept their loaded Qty.
                resultDto.TotalQty = resultDto.Products.Sum(s => s.Qty);
                // The date comes from the server's local clock as text in year-month-day form.
                resultDto.BillDate = DateTime.Now.ToString("yyyy-MM-dd");
                resultDto.SID = 2;
                resultDto.SFullName = "默认分支机构";
                // A Maker of 0 falls back to 2, the same value used for SID.
                resultDto.Maker = input.Maker == 0 ? 2 : input.Maker;
                resultDto.MakerName = GetMakerName(Convert.ToInt32(resultDto.Maker), db);
                resultDto.Draft = true;
                ((BillInputDto)resultDto).BillType = BillType.SELFMADE_TASKBILL_VCHTYPE;
                // This must come after BillDate, Maker and the other header fields are set,
                // because GetBillCode copies them into the request.
                GetBillCode(resultDto);
                return resultDto;
            }
        }

        /// <summary>
        /// 获取排产信息
        /// </summary>
        /// <returns></returns>
        public List<SelfMadeResult> GetSelfMadeTaskList(string PlanBillnumberIds, string PlanBillIDs, IDbContext db)
        {
            // Task product rows are joined to their material rows on bill number, bill type and
            // relative product row. The two id lists are filtered separately, so any number in the
            // first list pairs with any id in the second.
            var sql = $@"	select T1.FromBillNumberId,T1.FromBillID,T1.FromBillType,t1.RelativeProductRowID
							,T1.Qty as ProductQty 
							,t2.Qty as MaterialQty
	                        ,t2.MQty as MaterialMQty
							from Bill_SelfMadeTaskBill_Product T1
							INNER JOIN Bill_SelfMadeTaskBill t2 on t1.BillNumberID = t2.BillNumberID
							and t1.BillType = t2.BillType and t1.RelativeProductRowID = t2.RelativeProductRowID
							where t1.FromBillType = 700 and t1.FromBillNumberId IN (SELECT DISTINCT A FROM dbo.f_split(@PlanBillnumberIds, ',')) 
							and t1.FromBillID IN (SELECT DISTINCT A FROM dbo.f_split(@PlanBillIDs, ','))";
            return db.Query<SelfMadeResult>(sql, new { PlanBillnumberIds, PlanBillIDs }).ToList();
        }

        /// <summary>
        /// Reads task material rows with RedWord 0 and TaskBillType 701, filtered by the two comma
        /// lists in the same separate way.
        /// </summary>
        public List<SelfMadeResult> GetSelfMadeDetailList(string TaskBillnumberIds, string MaterielIDs, IDbContext db)
        {
            var detailSql = $@"select TaskBillNumberID,TaskBillID,Qty as ProductQty 
                            from Bill_SelfMadeTaskBill where RedWord = 0 
                            and TaskBillType = 701 and TaskBillNumberID IN (SELECT DISTINCT A FROM dbo.f_split(@TaskBillnumberIds, ',')) 
                            and TaskBillID IN (SELECT DISTINCT A FROM dbo.f_split(@MaterielIDs, ',')) ";

            return db.Query<SelfMadeResult>(detailSql, new { TaskBillnumberIds, MaterielIDs }).ToList();
        }
        /// <summary>
        /// 查询计划单排产
        /// </summary>
        /// <param name="BillNumberIDs"></param>
        /// <param name="ProductDetailIDs"></param>
        /// <returns></returns>
        public List<SelfMadeResult> GetPlanBillList(string BillNumberIDs, string ProductDetailIDs, IDbContext db)
        {
            // Returns the planned product quantity of each chosen plan row. As in the other
            // queries, the bill number and row id lists are tested independently.
            var sql = $@"select  t1.BillNumberID as PlanBillNumberID,t1.ID as PlanBillID,t1.billtype as PlanBillType
                                ,T1.Qty as ProductQty
                                from Bill_SelfMadePlanBill T1                                 
                                where t1.billtype = 700 and T1.BillNumberID IN (SELECT DISTINCT A FROM dbo.f_split(@BillNumberIDs, ','))
                                and T1.ID IN (SELECT DISTINCT A FROM dbo.f_split(@ProductDetailIDs, ','))";

            return db.Query<SelfMadeResult>(sql, new { BillNumberIDs, ProductDetailIDs }).ToList();
        }
        /// <summary>
        /// 生成单号
        /// </summary>
        /// <param name="input"></param>
        public void GetBillCode(SelfMadeTaskOrderIndex_SaveDto input)
        {
            // The code request is built from the header of the bill being made, with SID fixed at
            // 2 to match the header.
            var codeInput = new BillCodeDto();
            codeInput.BillDate = input.BillDate;
            codeInput.EID = input.EID;
            codeInput.Maker = input.Maker;
            codeInput.WID = input.WID;
            codeInput.DID = input.DID;
            codeInput.SID = 2;
            codeInput.BillType = BillType.SELFMADE_TASKBILL_VCHTYPE;
            input.BillCode = _PublicAppService.GetBillCode(codeInput);
        }

        /// <summary>
        /// 转换实体
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public SelfMadeTaskOrderIndex_SaveDto ToEntity(SelfMadeTaskOrderIndex_LoadBillDto dto)
        {

            // The top-level map gets nested maps for products, material lines and procedure flows,
            // plus self-maps that copy the user-defined index and detail DTOs. The mapper
            // configuration is built again on each call.
            var result = dto.MapTo<SelfMadeTaskOrderIndex_LoadBillDto, SelfMadeTaskOrderIndex_SaveDto>(new MapperconfigExpression(cfg =>
            {
                cfg.CreateMap<SelfMadeTaskBill_Product_LoadBillDto, SelfMadeTaskBill_Product_SaveDto>();
                cfg.CreateMap<SelfMadeTaskBill_LoadBillDto, SelfMadeTaskBillDetail_SaveDto>();
                cfg.CreateMap<SelfMadeTaskBill_ProcedureFlow_LoadBillDto, SelfMadeTaskBillProcedure_SaveDto>();
                cfg.CreateMap<UserDefineBillIndexDto, UserDefineBillIndexDto>();
                cfg.CreateMap<UserDefineBillDetailDto, UserDefineBillDetailDto>();
            }));
            return result;
        }
    }
    /// <summary>
    /// This row shape is shared by all three queries. Each query fills only the columns it selects
    /// by alias, and the other properties keep their defaults.
    /// </summary>
    public class SelfMadeResult
    {
        /// <summary>
        /// 计划单
        /// </summary>
        public long PlanBillNumberID { get; set; }
        public long PlanBillID { get; set; }
        public int PlanBillType { get; set; }

        /// <summary>
        /// 排产单
        /// </summary>
        public long FromBillNumberID { get; set; }
        public long FromBillID { get; set; }
        public int FromBillType { get; set; }
        public int RelativeProductRowID { get; set; }
        public int ProcedureType { get; set; }

        /// <summary>
        /// 物料ID
        /// </summary>
        public long MaterialID { get; set; }

        /// <summary>
        /// 产品数量
        /// </summary>
        public decimal ProductQty { get; set; }
        /// <summary>
        /// 物料数量
        /// </summary>
        public decimal MaterialQty { get; set; }

        /// <summary>
        /// 物料数量
        /// </summary>
        public decimal MaterialMQty { get; set; }

        /// <summary>
        /// 物料辅助单位
        /// </summary>
        public decimal MaterielFloatQty { get; set; }
    }
}
