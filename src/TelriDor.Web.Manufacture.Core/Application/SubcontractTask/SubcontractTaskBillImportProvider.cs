/*
 * Imports whole subcontract task bills from parsed spreadsheet data in two passes. Verify walks
 * each bill, checks its product rows and then, if those pass, its material rows through
 * CommonAppValidator. It records the first error on the bill's ErrMsg and ErrNum and builds one
 * result entry per detail row. SaveExcelData then skips bills that carry an ErrMsg, maps every
 * other bill onto a single reused save DTO through PackageModel and its helpers, and passes it to
 * the subcontract task service's ImportBill. Both passes use each bill's DetailNum to know how
 * many spreadsheet rows the bill spans, which keeps the results aligned with the sheet.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.Import.Model.WholeInfo.Subcontract;
using TelriDor.Web.Core.Import.Model.WholeInfo;
using TelriDor.Web.Core.Import.WholeBillImport;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Languages;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractTask
{
    /// <summary>
    /// SaveExcelData skips any bill whose ErrMsg is already set, whether by parsing or by Verify.
    /// Running Verify on the same list first therefore keeps bills that fail validation out of the
    /// save.
    /// </summary>
    [IocServiceNamed("SubcontractTaskBillImportProvider")]
    public class SubcontractTaskBillImportProvider : WholeBillImport, ITransientDependency
    {
        /// <summary>
        /// Service whose ImportBill saves one packaged bill and returns a result that reports
        /// success or carries a message in Msg.
        /// </summary>
        private ISubcontractTaskAppService domainService;
        private ICreateMapper mapper { get; set; }

        public SubcontractTaskBillImportProvider(ISubcontractTaskAppService domainService, ICreateMapper mapper)
        {
            this.domainService = domainService;
            this.mapper = mapper;
        }

        /// <summary>
        /// Writes one ResultData per spreadsheet detail row into resultList by index, so resultList
        /// must already hold at least as many entries as all DetailNum values add up to. rowId is a
        /// running 0-based row position across all bills: a bill with DetailNum 3 that follows one
        /// with DetailNum 2 fills positions 2 to 4.
        /// </summary>
        public override void SaveExcelData(object data, List<TelriDor.Web.Core.Import.Model.ResultData> resultList)
        {
            // One DTO is reused for every bill. PackageModel resets the header, the product list,
            // the material list and the custom detail list, and sets UserDefineIndex to null
            // when the bill has no custom header.
            SubcontractTaskOrderIndex_SaveDto bill = new SubcontractTaskOrderIndex_SaveDto();
            // data must be a List<WholeSubcontractTaskIndexModel>; the as cast yields null for any
            // other type, and the loop then fails on Count.
            List<WholeSubcontractTaskIndexModel> dataList = data as List<WholeSubcontractTaskIndexModel>;
            int rowId = 0;
            for (int c = 0; c < dataList.Count; c++)
            {
                WholeSubcontractTaskIndexModel item = dataList[c];
                // A bill already marked as failed is not saved, and its rows keep whatever entries
                // resultList already holds. rowId still advances past them so that later bills
                // stay aligned.
                if (!string.IsNullOrEmpty(item.ErrMsg))
                {
                    rowId += item.DetailNum;
                }
                else
                {
                    string errMsg = "";
                    PackageModel(bill, item);

                    bool isSuccess = false;
                    if (string.IsNullOrEmpty(errMsg))
                    {
                        // Preset failure text that ImportBill's outcome replaces: an empty string
                        // on success, or the service's own message on failure.
                        errMsg = "导入验证失败!";
                        var result = domainService.ImportBill(dbContext, bill);
                        if (result.IsSuccess())
                        {
                            errMsg = "";
                            isSuccess = true;
                        }
                        else
                        {
                            errMsg = result.Msg;
                        }
                    }
                    // Every row of the bill gets the same outcome, ReturnID 0 on success and -2 on
                    // failure, because the bill is saved or rejected as one unit.
                    for (int t = 0; t < item.DetailNum; t++)
                    {
                        resultList[rowId] = new ResultData
                        {
                            ErrMsg = errMsg,
                            ReturnID = isSuccess ? 0 : -2,
                            RowID = rowId,
                        };
                        rowId++;
                    }
                }
            }
        }

        /// <summary>
        /// Copies one parsed bill into the save DTO and replaces every list on it, so nothing from
        /// the previous bill remains. BillNumberID is set to -1, a value for which
        /// SubcontractTaskSaveValidator.CheckStatus skips its stored-state lookup. A null bill
        /// returns at once and leaves the DTO as it was.
        /// </summary>
        public void PackageModel(SubcontractTaskOrderIndex_SaveDto bill,
    WholeSubcontractTaskIndexModel billdata)
        {
            if (null == billdata)
                return;
            //单据数据表头
            bill.BillNumberID = -1;
            bill.BillDate = billdata.BillDate;
            bill.BillCode = billdata.BillCode;
            // The bill type is fixed here whatever the sheet holds; the nullable ids CID, EID and
            // DID fall back to 0.
            bill.BillType = BillType.SUBCONTRACT_TASKBILL_VCHTYPE;
            bill.CID = billdata.CID ?? 0;
            bill.EID = billdata.EID ?? 0;
            bill.DID = billdata.DID ?? 0;
            bill.DealBID = billdata.DealBID;
            // Header tax comes from the first product row, even when that row has PID 0 and is
            // dropped below; with no rows it is 0.
            bill.Tax = billdata.Details.Count > 0 ? Convert.ToDecimal(billdata.Details[0].Tax) : 0;
            bill.Rate = billdata.Rate ?? 0;
            bill.Explain = billdata.Explain;
            // Imported bills are saved as unaudited drafts, with the current session's EID as
            // maker and the configured SID.
            bill.Draft = true;
            bill.Comment = billdata.Comment;
            bill.Maker = SessionManager.EID;
            bill.IfAudit = 0;
            bill.SID = UserInfoSetting.SID;
            bill.Products = new List<SubcontractTaskBill_Product_SaveDto>();
            bill.Details = new List<SubcontractTaskBillDetail_SaveDto>();
            bill.UserDefineDetail = new List<TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillDetailDto>();
            //自定义表头
            bill.UserDefineIndex = null;
            // Custom header fields 1 to 15 turn null into an empty string, while fields 16 onward
            // are copied as they are; ConvertUserDefine uses the same split for detail rows.
            if (null != billdata.UserDefineIndex)
            {
                bill.UserDefineIndex = new Web.BillPublicService.UserDefine.Dto.UserDefineBillIndexDto()
                {
                    BillDIY_Ud1 = billdata.UserDefineIndex.BillDIY_Ud1 ?? "",
                    BillDIY_Ud2 = billdata.UserDefineIndex.BillDIY_Ud2 ?? "",
                    BillDIY_Ud3 = billdata.UserDefineIndex.BillDIY_Ud3 ?? "",
                    BillDIY_Ud4 = billdata.UserDefineIndex.BillDIY_Ud4 ?? "",
                    BillDIY_Ud5 = billdata.UserDefineIndex.BillDIY_Ud5 ?? "",
                    BillDIY_Ud6 = billdata.UserDefineIndex.BillDIY_Ud6 ?? "",
                    BillDIY_Ud7 = billdata.UserDefineIndex.BillDIY_Ud7 ?? "",
                    BillDIY_Ud8 = billdata.UserDefineIndex.BillDIY_Ud8 ?? "",
                    BillDIY_Ud9 = billdata.UserDefineIndex.BillDIY_Ud9 ?? "",
                    BillDIY_Ud10 = billdata.UserDefineIndex.BillDIY_Ud10 ?? "",
                    BillDIY_Ud11 = billdata.UserDefineIndex.BillDIY_Ud11 ?? "",
                    BillDIY_Ud12 = billdata.UserDefineIndex.BillDIY_Ud12 ?? "",
                    BillDIY_Ud13 = billdata.UserDefineIndex.BillDIY_Ud13 ?? "",
                    BillDIY_Ud14 = billdata.UserDefineIndex.BillDIY_Ud14 ?? "",
                    BillDIY_Ud15 = billdata.UserDefineIndex.BillDIY_Ud15 ?? "",
                    BillDIY_Ud16 = billdata.UserDefineIndex.BillDIY_Ud16,
                    BillDIY_Ud17 = billdata.UserDefineIndex.BillDIY_Ud17,
                    BillDIY_Ud18 = billdata.UserDefineIndex.BillDIY_Ud18,
                    BillDIY_Ud19 = billdata.UserDefineIndex.BillDIY_Ud19,
                    BillDIY_Ud20 = billdata.UserDefineIndex.BillDIY_Ud20,
                    BillDIY_Ud21 = billdata.UserDefineIndex.BillDIY_Ud21,
                    BillDIY_Ud22 = billdata.UserDefineIndex.BillDIY_Ud22,
                    BillDIY_Ud23 = billdata.UserDefineIndex.BillDIY_Ud23,
                    BillDIY_Ud24 = billdata.UserDefineIndex.BillDIY_Ud24,
                    BillDIY_Ud25 = billdata.UserDefineIndex.BillDIY_Ud25,
                    BillDIY_Ud26 = billdata.UserDefineIndex.BillDIY_Ud26,
                    BillDIY_Ud27 = billdata.UserDefineIndex.BillDIY_Ud27,
                    BillDIY_Ud28 = billdata.UserDefineIndex.BillDIY_Ud28,
                    BillDIY_Ud29 = billdata.UserDefineIndex.BillDIY_Ud29,
                    BillDIY_Ud30 = billdata.UserDefineIndex.BillDIY_Ud30,
                    BillDIY_Ud32 = billdata.UserDefineIndex.BillDIY_Ud32,
                };
            }
            //生产货品数据
            int rowId = 0;
            // Rows with PID 0 or less are dropped, and __RowIndex counts only the rows kept: rows
            // with PIDs 5, 0 and 7 get indexes 0 and 1.
            foreach (WholeSubcontractTaskProductBillModel detail in billdata.Details)
            {
                if (detail.PID <= 0)
                    continue;
                SubcontractTaskBill_Product_SaveDto temp = new SubcontractTaskBill_Product_SaveDto();
                temp.__RowIndex = rowId++;
                PackageProductData(temp, detail);
                bill.Products.Add(temp);
            }

            int DetailID = 0;
            // Materials are sorted by the product row they belong to before numbering, so
            // __RowIndex follows that order rather than sheet order. OrderBy is stable, so rows
            // for the same product keep their relative order.
            foreach (WholeSubcontractTaskMaterialBillModel detail in billdata.Material.OrderBy(s => s.RelativeProductRowID))
            {
                if (detail.PID <= 0)
                    continue;
                SubcontractTaskBillDetail_SaveDto material = new SubcontractTaskBillDetail_SaveDto();
                material.__RowIndex = DetailID++;
                PackageDetailData(material, detail);
                bill.Details.Add(material);
            }
            //自定义-外框架
            int OutIndex = 0;
            // Outer custom rows come from UserDefineDetail and inner ones from
            // MaterialUserDefineDetail. Each group is numbered from 0 and both go into one list,
            // so __RowIndex repeats and only InOrOut, copied by ConvertUserDefine, tells the
            // groups apart.
            foreach (var out_item in billdata.UserDefineDetail.Where(t => t.InOrOut == 0))
            {
                TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillDetailDto detail = new Web.BillPublicService.UserDefine.Dto.UserDefineBillDetailDto();
                detail.__RowIndex = OutIndex;
                OutIndex++;
                ConvertUserDefine(detail, out_item);
                bill.UserDefineDetail.Add(detail);
            }
            //自定义-内框架
            int InIndex = 0;
            foreach (var in_item in billdata.MaterialUserDefineDetail.Where(t => t.InOrOut == 1))
            {
                TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillDetailDto detail = new Web.BillPublicService.UserDefine.Dto.UserDefineBillDetailDto();
                detail.__RowIndex = InIndex;
                InIndex++;
                ConvertUserDefine(detail, in_item);
                bill.UserDefineDetail.Add(detail);
            }
        }

        /// <summary>
        /// Missing unit and quantity values become 0, except FloatUID, which becomes -1. The
        /// sheet's BID is stored as ClientBID, and PriceSource marks the price as coming from
        /// whole-bill Excel import.
        /// </summary>
        public void PackageProductData(SubcontractTaskBill_Product_SaveDto Product, WholeSubcontractTaskProductBillModel detail)
        {
            Product.PID = detail.PID;
            Product.UID = detail.UID ?? 0;
            Product.FloatUID = detail.FloatUID ?? -1;
            Product.FloatQty = detail.FloatQty ?? 0;
            Product.FloatUnitRate = detail.FloatUnitRate ?? 0;
            Product.SubcontractType = detail.SubcontractTypeID;
            Product.DealBID = detail.DealBID;
            Product.Tax = detail.Tax;
            Product.Price = detail.Price;
            Product.NPrice = detail.NPrice;
            Product.Total = detail.Total;
            Product.NTotal = detail.NTotal;
            Product.TaxPrice = detail.TaxPrice;
            Product.NTaxPrice = detail.NTaxPrice;
            Product.NTaxMoney = detail.NTaxMoney;
            Product.TaxMoney = detail.TaxMoney;
            Product.TaxTotal = detail.TaxTotal;
            Product.NTaxTotal = detail.NTaxTotal;
            Product.ItemID = detail.ItemID;
            Product.GoodsNumber = detail.GoodsNumber;
            Product.Qty = detail.Qty ?? 0;
            Product.ClientBID = detail.BID;
            Product.PQType = detail.PQType;
            Product.PQRatio = detail.PQRatio ?? 0;
            Product.PriceSource = "Excel整单导入";
            // Dates are parsed with Convert.ToDateTime, which uses the current culture and throws
            // FormatException on text it cannot read. An empty cell leaves the DTO's default
            // value.
            if (!string.IsNullOrEmpty(detail.StartDate))
                Product.StartDate = Convert.ToDateTime(detail.StartDate);
            if (!string.IsNullOrEmpty(detail.EndDate))
                Product.EndDate = Convert.ToDateTime(detail.EndDate);
            Product.TaskTime = detail.TaskTime;
            Product.Remarks = detail.Remarks;
            Product.RelativeProductRowID = detail.RelativeProductRowID;
        }

        /// <summary>
        /// Mirrors PackageProductData for material rows, taking GoodsNumber and Remarks from the
        /// sheet's material columns. MUnitRate defaults to 1 rather than 0 when the sheet leaves it
        /// empty, and MaterialSource tags the row as whole-bill Excel import.
        /// </summary>
        public void PackageDetailData(SubcontractTaskBillDetail_SaveDto material, WholeSubcontractTaskMaterialBillModel detail)
        {
            material.PID = detail.PID;
            material.KID = detail.KID;
            material.CargoID = detail.CargoID;
            material.ItemID = detail.ItemID;
            material.ProduceDate = detail.ProduceDate;
            material.ValidDate = detail.ValidDate;
            material.GoodsNumber = detail.GoodsNumber_Material;
            material.UID = detail.UID ?? 0;
            material.FloatUID = detail.FloatUID ?? -1;
            material.FloatQty = detail.FloatQty ?? 0;
            material.FloatUnitRate = detail.FloatUnitRate ?? 0;
            material.ProduceDate = detail.ProduceDate;
            material.ValidDate = detail.ValidDate;
            material.GoodsNumber = detail.GoodsNumber_Material;
            material.MUnitRate = detail.MUnitRate ?? 1;
            material.MUID = detail.MUID ?? 0;
            material.Qty = detail.Qty ?? 0;
            material.MQty = detail.MQty ?? 0;
            material.Remarks = detail.Remarks_Material;
            material.RelativeProductRowID = detail.RelativeProductRowID;
            material.MaterialSource = "Excel整单导入";
        }

        /// <summary>
        /// 自定义字段赋值
        /// </summary>
        /// <param name="define"></param>
        /// <param name="model"></param>
        public void ConvertUserDefine(UserDefineBillDetailDto define, WholeUserDefineIndex model)
        {
            // Fields 1 to 15 are text and default to an empty string; the rest are copied
            // unchanged. InOrOut keeps each row's outer or inner grouping once both groups share
            // one list.
            define.BillDIY_Ud1 = model.BillDIY_Ud1 ?? "";
            define.BillDIY_Ud2 = model.BillDIY_Ud2 ?? "";
            define.BillDIY_Ud3 = model.BillDIY_Ud3 ?? "";
            define.BillDIY_Ud4 = model.BillDIY_Ud4 ?? "";
            define.BillDIY_Ud5 = model.BillDIY_Ud5 ?? "";
            define.BillDIY_Ud6 = model.BillDIY_Ud6 ?? "";
            define.BillDIY_Ud7 = model.BillDIY_Ud7 ?? "";
            define.BillDIY_Ud8 = model.BillDIY_Ud8 ?? "";
            define.BillDIY_Ud9 = model.BillDIY_Ud9 ?? "";
            define.BillDIY_Ud10 = model.BillDIY_Ud10 ?? "";
            define.BillDIY_Ud11 = model.BillDIY_Ud11 ?? "";
            define.BillDIY_Ud12 = model.BillDIY_Ud12 ?? "";
            define.BillDIY_Ud13 = model.BillDIY_Ud13 ?? "";
            define.BillDIY_Ud14 = model.BillDIY_Ud14 ?? "";
            define.BillDIY_Ud15 = model.BillDIY_Ud15 ?? "";
            define.BillDIY_Ud16 = model.BillDIY_Ud16;
            define.BillDIY_Ud17 = model.BillDIY_Ud17;
            define.BillDIY_Ud18 = model.BillDIY_Ud18;
            define.BillDIY_Ud19 = model.BillDIY_Ud19;
            define.BillDIY_Ud20 = model.BillDIY_Ud20;
            define.BillDIY_Ud21 = model.BillDIY_Ud21;
            define.BillDIY_Ud22 = model.BillDIY_Ud22;
            define.BillDIY_Ud23 = model.BillDIY_Ud23;
            define.BillDIY_Ud24 = model.BillDIY_Ud24;
            define.BillDIY_Ud25 = model.BillDIY_Ud25;
            define.BillDIY_Ud26 = model.BillDIY_Ud26;
            define.BillDIY_Ud27 = model.BillDIY_Ud27;
            define.BillDIY_Ud28 = model.BillDIY_Ud28;
            define.BillDIY_Ud29 = model.BillDIY_Ud29;
            define.BillDIY_Ud30 = model.BillDIY_Ud30;
            define.BillDIY_Ud32 = model.BillDIY_Ud32;
            define.InOrOut = model.InOrOut;
        }

        /// <summary>
        ///  获取默认仓位
        /// </summary>
        /// <param name="kid"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public CargoStockDto GetDefaultCargo(int kid, IDbContext db)
        {
            // Finds the cargo location flagged IsDefault for the given warehouse id through a
            // parameterized query. FirstOrDefault returns null when no location is flagged and the
            // first row when several are.
            string sql = "SELECT fullname as cargofullname,cargoid FROM Bas_cargotype WHERE  Kid = @kid " +
                         " AND  IsDefault=1 ";
            var firstCargo = db.Query<CargoStockDto>(sql, new { kid = kid }).FirstOrDefault();

            return firstCargo;
        }

        /// <summary>
        /// Builds the result list bill by bill, using a 1-based bill counter as RowID, unlike the
        /// 0-based per-row positions SaveExcelData uses. Each bill adds DetailNum entries.
        /// </summary>
        public override List<ResultData> Verify(object data)
        {
            List<ResultData> result = new List<ResultData>();
            List<WholeSubcontractTaskIndexModel> dataList = data as List<WholeSubcontractTaskIndexModel>;
            int rowId = 1;
            foreach (WholeSubcontractTaskIndexModel item in dataList)
            {
                if (string.IsNullOrEmpty(item.ErrMsg))
                {
                    // Product rows are checked first, and the material check below runs only when
                    // they pass. Its AddValidResult call removes the entries this call added for
                    // the same RowID, so each bill ends with one set of entries.
                    ValidationResult valid = VerifyDetaiData(item.Details, item);
                    item.ErrMsg = valid != null ? valid.ErrorMessage : "";
                    AddValidResult(result, valid, rowId, item.DetailNum, item.ErrNum);
                    //进行非生产货品校验
                    if (string.IsNullOrEmpty(item.ErrMsg))
                    {
                        valid = VerifyMaterialDetaiData(item.Material, item);
                        item.ErrMsg = valid != null ? valid.ErrorMessage : "";
                        AddValidResult(result, valid, rowId, item.DetailNum, item.ErrNum);
                    }
                }
                else
                {
                    //清空原有错误内容，并返回错误内容，以便产生统一提示
                    for (int i = 0; i < item.DetailNum; i++)
                    {
                        // For a bill that arrived with an error and a known failing row index
                        // ErrNum, that row gets the real message and the other rows get the
                        // generic failure text; without ErrNum every row gets the message.
                        // Example: DetailNum 3 and ErrNum 1 give generic, message, generic.
                        string err = item.ErrNum != null ? "导入验证失败!" : item.ErrMsg;
                        //赋予具体货品错误内容
                        if (item.ErrNum != null && i == (item.ErrNum.GetValueOrDefault()))
                        {
                            err = item.ErrMsg;
                        }
                        var dto = new ResultData(rowId, -2, err);
                        result.Add(dto);
                    }
                }
                rowId++;
            }
            return result;
        }

        /// <summary>
        /// Checks only rows with PID above 0 but counts every row, so ErrNum is the row's position
        /// in the full list, and the validator receives that position plus 1. Returns the first
        /// result with a message from the first failing row, or null when every row passes.
        /// </summary>
        public ValidationResult VerifyDetaiData(List<WholeSubcontractTaskProductBillModel> list, WholeSubcontractTaskIndexModel dto)
        {
            int rowId = 0;
            foreach (var item in list)
            {
                if (item.PID > 0)
                {
                    var valid = CommonAppValidator.CheckProduceValiGoods(dbContext, item.PID, "", item.GoodsNumber, "", rowId + 1);
                    if (valid.HasError())//有错误
                    {
                        dto.ErrNum = rowId;
                        return valid.FirstOrDefault(t => { return !string.IsNullOrEmpty(t.ErrorMessage); });
                    }
                }
                rowId++;
            }
            return null;
        }

        /// <summary>
        /// Same walk as VerifyDetaiData, here over material rows, with each row's production and
        /// validity dates also passed to the check.
        /// </summary>
        public ValidationResult VerifyMaterialDetaiData(List<WholeSubcontractTaskMaterialBillModel> list, WholeSubcontractTaskIndexModel dto)
        {
            int rowId = 0;
            foreach (var item in list)
            {
                if (item.PID > 0)
                {
                    var valid = CommonAppValidator.CheckProduceValiGoods(dbContext, item.PID, item.ProduceDate, item.GoodsNumber_Material, item.ValidDate, rowId + 1);
                    if (valid.HasError())//有错误
                    {
                        dto.ErrNum = rowId;
                        return valid.FirstOrDefault(t => { return !string.IsNullOrEmpty(t.ErrorMessage); });
                    }
                }
                rowId++;
            }
            return null;
        }
        /// <summary>
        /// 添加校验结果
        /// </summary>
        /// <param name="output"></param>
        /// <param name="input"></param>
        /// <param name="rowId"></param>
        /// <param name="detailNum"></param>
        /// <param name="errorNum"></param>
        private void AddValidResult(List<ResultData> output, ValidationResult input, int rowId, int detailNum, int? errorNum)
        {
            //清空原有错误内容
            foreach (var t in output.Where(s => { return s.RowID == rowId; }).ToList())
                output.Remove(t);
            // Earlier entries for this RowID are removed above, so the latest call for a bill
            // wins. With no error every row gets ReturnID 0. With an error every row gets -2: the
            // row at errorNum gets the real message and the rest the generic text, or every row
            // gets the message when errorNum is null.
            if (input == null)
            {
                for (int i = 0; i < detailNum; i++)
                    output.Add(new ResultData(rowId, 0, ""));
            }
            else
            {
                for (int i = 0; i < detailNum; i++)
                {
                    string cdErr = errorNum != null ? "导入验证失败" : input.ErrorMessage;
                    output.Add(new ResultData(rowId, -2, i == (errorNum ?? -1) ? input.ErrorMessage : cdErr));
                }
            }
        }
    }





}
