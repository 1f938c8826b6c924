/*
 * Imports inquiry price bills from spreadsheet data, where each WholeAskResponseIndexModelDto is
 * one bill that spans DetailNum consecutive result rows. Verify checks each bill's details with
 * VerifyDetaiData and records the first failure in the bill's ErrMsg and ErrNum. It then emits one
 * ResultData per detail row, with ReturnID 0 for success and -2 for failure. SaveExcelData skips
 * bills that carry an ErrMsg. It maps each remaining bill onto a new AskPriceBillEntity, fills
 * defaults through PackageModel, saves it through the domain service and overwrites that bill's
 * rows in the result list.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.Import.Model.WholeInfo;
using TelriDor.Web.Core.Import.WholeBillImport;
using TelriDor.Web.CoreModules.Core.Buy.AskPriceBill.Domain;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;

namespace TelriDor.Web.CoreModules.Application.Buy.AskPriceBill
{
    /// <summary>
    /// 询价单
    /// </summary>
    [IocServiceNamed("AskPriceBillImportProvider")]
    public class AskPriceBillImportProvider : WholeBillImport, ITransientDependency
    {
        IAskPriceBillDomainService domainService;
        private ICreateMapper mapper { get; set; }
        public AskPriceBillImportProvider(IAskPriceBillDomainService domainService, ICreateMapper mapper)
        {
            this.domainService = domainService;
            this.mapper = mapper;
        }
        /// <summary>
        /// index is the position of the current bill's first row in resultList, so resultList must
        /// already hold one entry per detail row in bill order, as Verify returns it; with bills of
        /// 2 and 3 rows, the second bill writes entries 2 to 4.
        /// </summary>
        public override void SaveExcelData(object data, List<ResultData> resultList)
        {
            int index = 0;
            List<WholeAskResponseIndexModelDto> list = (data as List<WholeAskResponseIndexModelDto>);
            AskPriceBillEntity bill = new AskPriceBillEntity();
            bill.Details = new List<AskPriceBillDetailEntity>();
            bill.UserDefineDetail = new List<BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity>();
            bill.UserDefineIndex = new BillPublicService.UserDefine.Entity.UserDefineBillIndexEntity();
            try
            {
                for (int i = 0; i < list.Count; i++)
                {
                    WholeAskResponseIndexModelDto dto = list[i];
                    // A failed bill is not saved, but index still moves past its rows so later
                    // bills stay aligned.
                    if (!string.IsNullOrEmpty(dto.ErrMsg))
                    {
                        index += dto.DetailNum;
                        continue;
                    }
                    // A fresh entity per bill keeps the details and user-defined rows of one bill
                    // out of the next.
                    bill = new AskPriceBillEntity();
                    bill.Details = new List<AskPriceBillDetailEntity>();
                    bill.UserDefineDetail = new List<BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity>();
                    bill.UserDefineIndex = new BillPublicService.UserDefine.Entity.UserDefineBillIndexEntity();
                    // The map pairs the header DTO with the bill entity and the nested detail and
                    // user-defined DTOs with their entity types.
                    mapper.Map(dto, bill, ex =>
                    {
                        ex.CreateMap<WholeAskResponseIndexModelDto, AskPriceBillEntity>();
                        ex.CreateMap<WholeAskResponseBillModelDto, AskPriceBillDetailEntity>();
                        ex.CreateMap<WholeAskResponseUserDefineIndexDto, BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity>();
                        ex.CreateMap<WholeAskResponseUserDefineIndexDto, BillPublicService.UserDefine.Entity.UserDefineBillIndexEntity>();
                    });
                    //组装主表
                    //组装明细
                    PackageModel(bill);
                    var result = domainService.ImportBill(dbContext, bill);
                    string msg = "导入验证失败!";
                    if (result.IsSuccess())
                    {
                        msg = "";
                    }
                    else
                    {
                        msg = result.Msg;
                    }
                    for (int j = 0; j < dto.DetailNum; j++)
                    {
                        // Every row of the bill gets the domain service's message, ReturnID 0 on
                        // success or -2 on failure, and its position in resultList as RowID.
                        resultList[index] = new ResultData() { ErrMsg = result.Msg, ReturnID = result.IsSuccess() ? 0 : -2, RowID = index };
                        index++;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception marks every row from the current bill onward as failed; rows of
                // bills handled earlier in the loop keep their results.
                for (int k = index; k < resultList.Count; k++)
                {
                    resultList[k].ErrMsg = ex.Message;
                    resultList[k].ReturnID = -2;
                }
            }

        }

        /// <summary>
        /// 组装model
        /// </summary>
        /// <param name="bill"></param>
        public void PackageModel(AskPriceBillEntity bill)
        {
            if (bill == null) return;
            // Header defaults are a BillNumberId of -1, the maker from the session, the SID from
            // user settings and a price period count of 1.
            bill.BillNumberId = -1;
            bill.Maker = SessionManager.EID;
            bill.SID = TelriDor.Web.Config.UserInfoSetting.SID;
            bill.PrePriceNum = 1; //价格期数
            int i = 0;
            foreach (var item in bill.Details)
            {
                item.MUnitMsg = "";//单位最新变化
                // __RowIndex and ShowOrder both become the detail's 0-based position, so the third
                // detail gets 2.
                item.__RowIndex = i++;
                item.FloatUnitMsg = "";
                item.StopReason = "";//停供原因
                item.PriceSource = "excel导入";//价格来源
                // A FloatUID of 0 is stored as -1, and any other value is kept; each detail also
                // takes the header's ARType.
                item.FloatUID = (item.FloatUID) == 0 ? -1 : item.FloatUID;//浮动标准                
                item.SID = TelriDor.Web.Config.UserInfoSetting.SID;
                item.ARType = bill.ARType;
                item.ShowOrder = item.__RowIndex;
            }
            int j = 0;
            foreach (var ud in bill.UserDefineDetail)
            {
                // User-defined detail rows get InOrOut 0 and their own 0-based row index.
                ud.InOrOut = 0;
                ud.__RowIndex = j;
                j++;
            }
        }

        /// <summary>
        /// 验证数据
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public ValidationResult VerifyDetaiData(List<WholeAskResponseBillModelDto> list, WholeAskResponseIndexModelDto dto)
        {
            // index is the 0-based position in list and is written to dto.ErrNum on failure; the
            // first failing rule ends the check, and null means every row passed.
            int index = 0;
            foreach (var item in list)
            {
                // A null EndDate skips the date-order check.
                if (item.EndDate != null && item.EndDate < item.StartDate)
                {
                    dto.ErrNum = index;
                    return new ValidationResult("表体失效日期不能小于表体生效日期！");
                }
                //校验上下行不能相同
                if (item.ARType != "单一")
                {
                    // Rows with equal start date, end date, PID, ItemID and MUID form one
                    // quantity-range group; the descending sort makes the first row below the
                    // current __RowIndex the nearest earlier row.
                    var result = list.Where(a => a.StartDate == item.StartDate && a.EndDate == item.EndDate && a.PID == item.PID && a.ItemID == item.ItemID && a.MUID == item.MUID).OrderByDescending(a => a.__RowIndex);
                    if (result.Count() > 1)
                    {
                        var lastModel = result.Where(a => a.__RowIndex < item.__RowIndex).FirstOrDefault();
                        // The first row of a group has no earlier row and is not checked; if the
                        // earlier row has MaxQty 100, this row passes with MinQty 100 and fails
                        // with 50 or null.
                        if (lastModel != null)
                        {
                            if (lastModel.MaxQty != null)
                            {
                                if (item.MinQty == null)
                                {
                                    dto.ErrNum = index;
                                    return new ValidationResult("区间模式下本行下限不能为空！");
                                }
                                if (item.MinQty.Value != lastModel.MaxQty.Value)
                                {
                                    dto.ErrNum = index;
                                    return new ValidationResult("区间模式下本行下限必须为上一行的数量上限！");
                                }
                            }
                            else
                            {
                                // An earlier row without an upper limit gives this row no lower
                                // limit to match, so it fails.
                                dto.ErrNum = index;
                                return new ValidationResult("区间模式下本行下限必须为上一行的数量上限！");
                            }
                        }
                    }
                }
                index++;
            }
            return null;
        }
        /// <summary>
        /// rowId counts bills from 1, so all detail rows of one bill share it.
        /// </summary>
        public override List<ResultData> Verify(object data)
        {
            List<ResultData> resultList = new List<ResultData>();
            List<WholeAskResponseIndexModelDto> list = (data as List<WholeAskResponseIndexModelDto>);
            int rowId = 1;
            foreach (var item in list)
            {
                if (string.IsNullOrEmpty(item.ErrMsg))
                {
                    ValidationResult result = VerifyDetaiData(item.Details, item);
                    // Writing ErrMsg here lets SaveExcelData skip this bill when it receives the
                    // same list.
                    item.ErrMsg = result != null ? result.ErrorMessage : "";
                    AddValidResult(resultList, result, rowId, item.DetailNum, item.ErrNum);
                }
                else
                {
                    for (int i = 0; i < item.DetailNum; i++)
                    {
                        // For a bill that arrived with an error, every row shows that error when
                        // ErrNum is null; otherwise only row ErrNum shows it and the other rows
                        // show a generic failure.
                        string msg = item.ErrNum == null ? item.ErrMsg : "导入验证失败!";
                        if (item.ErrNum != null && i == item.ErrNum)
                        {
                            msg = item.ErrMsg;
                        }
                        ResultData rd = new ResultData(rowId, -2, msg);
                        resultList.Add(rd);
                    }
                }
                rowId++;
            }

            return resultList;
        }


        private void AddValidResult(List<ResultData> output, ValidationResult input, int rowId, int detailNum, int? errorNum)
        {
            // A null result means the bill passed, so every row gets ReturnID 0 and an empty
            // message.
            if (input == null)
            {
                for (int i = 0; i < detailNum; i++)
                {
                    output.Add(new ResultData(rowId, 0, ""));
                }
                return;
            }
            for (int i = 0; i < detailNum; i++)
            {
                // The row at errorNum gets the specific message and the others get a generic one;
                // with no errorNum, every row gets the specific message.
                string msg = errorNum == null ? input.ErrorMessage : "导入验证失败";
                output.Add(new ResultData(rowId, -2, ((i == errorNum) ? input.ErrorMessage : msg)));
            }
        }

    }

}
