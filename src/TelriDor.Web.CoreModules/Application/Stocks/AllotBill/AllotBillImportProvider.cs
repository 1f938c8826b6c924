/*
 * Imports allot bills from parsed spreadsheet data in two passes. Verify walks the bill headers,
 * checks each detail line's production and validity dates, stores any message in the header's
 * ErrMsg and emits one ResultData per detail row. SaveExcelData then skips headers whose ErrMsg is
 * set, maps the rest onto bill entities, fills draft defaults and cost prices through
 * PackageModel, and passes each bill to the domain service. It writes results back into the same
 * per-row list by position, so both passes must agree on each bill's DetailNum.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.CoreModules.Core.Stocks.AllotBill;
using TelriDor.Web.CoreModules.Core.Stocks.AllotBill.Domain;
using TelriDor.Web.Core.Import;
using TelriDor.Web.Core.Import.WholeBillImport;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.Import.Model.WholeInfo;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Dynamic;
using System.Linq;
using System.Transactions;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Application.Stocks.AllotBill
{
    [IocServiceNamed("AllotBillImportProvider")]
    public class AllotBillImportProvider : WholeBillImport, ITransientDependency
    {
        public ILogger Logger { get; set; } = IocInstance.Log;

        private IAllotBillDomainService domainService;

        private ICreateMapper mapper { get; set; }


        public AllotBillImportProvider(IAllotBillDomainService domainService, ICreateMapper mapper)
        {
            this.domainService = domainService;
            this.mapper = mapper;
        }


        /// <summary>
        /// Expects resultList to already hold one entry per detail row in bill order, the shape
        /// Verify builds, because it overwrites entries by index rather than adding them.
        /// </summary>
        public override void SaveExcelData(object data, List<ResultData> resultList)
        {
            // Position of the current bill's first detail row in resultList. For example, bills of
            // 3, 2 and 4 rows start at 0, 3 and 5, even when the middle bill is skipped.
            int index = 0;
            try
            {
                // If data is not this list type the cast yields null, Count throws, and the catch
                // marks every row as failed.
                List<WholeAllotIndexModelDto> categoryModel = data as List<WholeAllotIndexModelDto>;
                for (int i = 0; i < categoryModel.Count; i++)
                {
                    AllotBillEntity bill = new AllotBillEntity();

                    bill.Details = new List<AllotBillDetailEntity>();
                    bill.UserDefineDetail = new List<UserDefineBillDetailEntity>();
                    bill.UserDefineIndex = new UserDefineBillIndexEntity();

                    var dto = categoryModel[i];


                    // A message set by Verify means the bill failed validation. Its rows keep
                    // their Verify results, and index still advances past them so later bills line
                    // up.
                    if (!string.IsNullOrEmpty(dto.ErrMsg))
                    {
                        index += dto.DetailNum;
                        continue;
                    }

                    // The configuration registers the header map and the maps for detail and
                    // user-defined types, so nested collections are mapped along with the header.
                    mapper.Map<WholeAllotIndexModelDto, AllotBillEntity>(dto, bill, (ex) =>
                    {
                        ex.CreateMap<WholeAllotIndexModelDto, AllotBillEntity>();
                        ex.CreateMap<WholeAllotBillModelDto, AllotBillDetailEntity>();
                        ex.CreateMap<WholeAllotUserDefineIndexDto, UserDefineBillIndexEntity>();
                        ex.CreateMap<WholeAllotUserDefineIndexDto, UserDefineBillDetailEntity>();
                    });
                    // Set after mapping so the warehouse ids come from InKID and KID regardless of
                    // what the mapping produced.
                    bill.KInID = dto.InKID;
                    bill.KOutID = dto.KID;
                    //调拨算法
                    PackageModel(bill);
                    // Uses the provider's dbContext, the same one PackageModel queries for cost
                    // prices.
                    ResultInfo result = domainService.ImportBill(this.dbContext, bill);
                    string msg = "导入验证失败!";
                    if (result.IsSuccess())
                    {
                        msg = "";
                    }
                    else
                    {
                        msg = result.Msg;
                    }
                    // Every detail row of the bill gets the same outcome: ReturnID 0 with an empty
                    // message on success, or -2 with the service's message.
                    for (int j = 0; j < dto.DetailNum; j++)
                    {

                        resultList[index] = new ResultData() { ErrMsg = msg, ReturnID = result.IsSuccess() ? 0 : -2, RowID = index };

                        index++;
                    }


                }
            }
            catch (Exception ex)
            {
                // An exception marks as failed only the rows from the current bill onward, so
                // rows of bills already saved keep their results.
                for (int j = index; j < resultList.Count; j++)
                {


                    resultList[j].ErrMsg = ex.Message;
                    resultList[j].ReturnID = -2;
                }
            }
        }

        /// <summary>
        /// Prepares a mapped bill for import as an unaudited draft and derives each detail's price
        /// and totals. It must run before ImportBill, since the header totals depend on the detail
        /// totals set here.
        /// </summary>
        public void PackageModel(AllotBillEntity bill)
        {
            if (bill == null)
            {
                return;
            }

            bill.BillNumberId = -1;
            bill.Draft = true;
            bill.Maker = SessionManager.EID;
            bill.RedReason = bill.RedReason ?? "";
            bill.IfAudit = IfAuditStatus.OriginalDraft;
            bill.SID = UserInfoSetting.SID;
            bill.PrePriceNum = 0;

            bill.IsImport = true;
            int j = 0;
            // Details are numbered from zero in list order.
            foreach (var d in bill.Details)
            {

                d.__RowIndex = j++;

                SqlDbParameters p = new SqlDbParameters();
                p.Add("@pid", d.PID);
                p.Add("@kid", d.KOutID);
                p.Add("@qty", d.Qty);

                //如果是库存成本变动批次(或者是库存成本变动串号)方式计成本的话
                if (UserConfigSetting.Costing == 3 || (UserConfigSetting.Costing == 4 && d.CostingMethod == 3))
                {
                    // Under these costing modes the goods' own cost price is used directly, with
                    // no database lookup.
                    d.Price = d.GoodsCostPrice;
                }
                else
                {
                    // The query takes the product, the detail's outgoing warehouse and the
                    // quantity. A null result becomes a price of 0.
                    IHashObject g = dbContext.SelectFirstRow("SELECT dbo.F_GetCostingPrice(@pid,@kid,@qty) AS costprice", p);
                    d.Price = !g.GetValue<decimal?>("costprice").HasValue ? 0 : g.GetValue<decimal>("costprice");
                }

                d.CostPrice = d.Price;
                // Qty 5 at Price 2.4 gives 12, which ToTotal then normalises; Total copies the
                // cost total.
                d.CostTotal = (d.Qty * d.Price).ToTotal();
                d.Total = d.CostTotal;

                // Price scaled by the unit rate, e.g. 2.4 × 10 = 24 before ToPrice.
                d.MPrice = (d.Price * d.MUnitRate).ToPrice();
                d.MUnitMsg = "";
                d.FloatUnitMsg = "";

                // A zero unit id is stored as -1.
                d.FloatUID = d.FloatUID == 0 ? -1 : d.FloatUID;

                // A new draft has nothing received or refunded yet, so these quantities are reset
                // whatever the mapping supplied.
                d.ReceiveQty = 0;
                d.ReceiveMQty = 0;
                d.ReceiveFloatQty = 0;
                d.RefundQty = 0;
                d.RefundMQty = 0;
                d.RefundFloatQty = 0;

            }


            bill.TotalQty = bill.Details.Sum(it => it.Qty);


            // Computed after the loop because each detail's Total is only set inside it.
            bill.TotalMoney = bill.Details.Sum(it => it.Total);



            int i = 0;
            foreach (var d in bill.UserDefineDetail)
            {
                d.__RowIndex = i;
                i++;
            }

        }

        /// <summary>
        /// Produces DetailNum entries per bill, and every row of a bill gets the same RowID,
        /// counted from 1 per bill rather than per row.
        /// </summary>
        public override List<ResultData> Verify(object data)
        {
            List<ResultData> resultList = new List<ResultData>();

            List<WholeAllotIndexModelDto> categoryModel = data as List<WholeAllotIndexModelDto>;
            int rowId = 1;
            foreach (var dto in categoryModel)
            {

                if (string.IsNullOrEmpty(dto.ErrMsg))
                {
                    //调拨单验证
                    var error = VerifyDetaiData(dto.Details, dto);

                    // An empty ErrMsg lets SaveExcelData import the bill; any message makes it
                    // skip the bill.
                    dto.ErrMsg = error == null ? "" : error.ErrorMessage;
                    //将调拨单验证结果转换成ResultData
                    AddValidResult(resultList, error, rowId, dto.DetailNum, dto.ErrNum);

                }
                else //如果错误信息中包含errorNum errMsg  则是含有fieldkey 或者是 非空或空约束
                {
                    //约束验证
                    for (int i = 0; i < dto.DetailNum; i++)
                    {
                        // With no failing row recorded, every row shows the bill's message.
                        // Otherwise only the row at ErrNum shows it and the rest get the generic
                        // text; for 3 rows with ErrNum 1, rows 0 and 2 are generic.
                        string errorMsg = dto.ErrNum == null ? dto.ErrMsg : "导入验证失败!";
                        if (dto.ErrNum != null && i == dto.ErrNum)
                        {
                            errorMsg = dto.ErrMsg;
                        }
                        ResultData data1 = new ResultData(rowId, -2, errorMsg);
                        resultList.Add(data1);
                    }

                }
                rowId++;
            }

            return resultList;
        }
        /// <summary>
        /// 将调拨单验证结果转换成ResultData
        /// </summary>
        /// <param name="output"></param>
        /// <param name="input"></param>
        /// <param name="rowId"></param>
        private void AddValidResult(List<ResultData> output, ValidationResult input, int rowId, int detailNum, int? errorNum)
        {
            // A null result means the bill passed, so each row gets ReturnID 0 and an empty
            // message. With detailNum 0 nothing is added.
            if (input == null)
            {
                for (int i = 0; i < detailNum; i++)
                {
                    output.Add(new ResultData(rowId, 0, ""));
                }
            }
            else
            {
                for (int i = 0; i < detailNum; i++)
                {

                    // When VerifyDetaiData finds an error it sets ErrNum, so the failing row gets
                    // the specific message and the other rows get the generic one.
                    string errMsg = errorNum == null ? input.ErrorMessage : "导入验证失败";

                    output.Add(new ResultData(rowId, -2, (i == errorNum) ? input.ErrorMessage : errMsg));
                }
            }
        }

        /// <summary>
        /// 调拨单验证
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public ValidationResult VerifyDetaiData(List<WholeAllotBillModelDto> list, WholeAllotIndexModelDto dto)
        {
            // Zero-based detail position. The first check receives it as i + 1, the second as i.
            int i = 0;
            foreach (var model in list)
            {

                //校验商品生产效期的正确性        
                List<ValidationResult> result = CommonAppValidator.CheckProduceValiGoods(dbContext, model.PID.Value, model.ProduceDate, model.GoodsNumber, model.ValidDate, i + 1);
                if (result.HasError())
                {
                    // Records which detail failed so the error can be shown on that row. Checking
                    // stops at the first failing detail.
                    dto.ErrNum = i;

                    //返回第一个错误信息
                    return result.FirstOrDefault(t => !string.IsNullOrEmpty(t.ErrorMessage));
                }

                //校验商品有效期（效期不能为-1）
                List<ValidationResult> result2 = CommonAppValidator.CheckPtypeValidate(model.ValidDate, i, "", "usercode");
                if (result2.HasError())
                {
                    dto.ErrNum = i;

                    //返回第一个错误信息
                    return result2.FirstOrDefault(t => !string.IsNullOrEmpty(t.ErrorMessage));
                }


                i++;
            }

            // Null means every detail passed, including an empty list.
            return null;
        }
    }
}
