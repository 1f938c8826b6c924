/*
 * Validates and imports spreadsheet data for price-allotment bills, where each input item is one
 * bill header carrying a number of detail rows. Verify runs first: it checks each bill's details,
 * writes any failure into the bill's ErrMsg and ErrNum, and emits one result per detail row.
 * SaveExcelData then reads ErrMsg to skip failed bills, maps the rest onto entities, fills
 * defaults and totals through PackageModel, and hands each bill to the domain service. Both
 * methods keep row results aligned by stepping through DetailNum rows per bill, with ReturnID 0
 * for success and -2 for failure.
 */
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.Import.Model.WholeInfo;
using TelriDor.Web.Core.Import.WholeBillImport;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.CoreModules.Core.Stocks.AllotPriceBill.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;


namespace TelriDor.Web.CoreModules.Application.Stocks.AllotPriceBill
{
    /// <summary>
    /// 调价单批量验收及导入
    /// </summary>
    [IocServiceNamed("AllotPriceBillImportProvider")]

    public class AllotPriceBillImportProvider : WholeBillImport, ITransientDependency
    {
        private IAllotPriceBillDomainService domainService;
        /// <summary>
        /// Defaults to the shared log instance from IocInstance and can be replaced through the
        /// setter.
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;
        ICreateMapper mapper { get; set; }
        public AllotPriceBillImportProvider(IAllotPriceBillDomainService domainService,
            ICreateMapper mapper)
        {
            this.domainService = domainService;
            this.mapper = mapper;

        }
        /// <summary>
        /// Results are written into resultList by index rather than appended, so the list must
        /// already hold an entry for every detail row of every bill; errNum is the running row
        /// offset.
        /// </summary>
        public override void SaveExcelData(Object data, List<ResultData> resultList)
        {
            int errNum = 0;
            try
            {
                // If data is not this list type, dataList is null, the Count access throws, and
                // the catch marks every row from 0 as failed.
                List<WholeAllotIndexModelDto> dataList = data as List<WholeAllotIndexModelDto>;
                for (int i = 0; i < dataList.Count; i++)
                {
                    AllotPriceBillEntity contract = new AllotPriceBillEntity();
                    contract.Details = new List<AllotPriceBillDetailEntity>();
                    contract.UserDefineDetail = new List<UserDefineBillDetailEntity>();
                    contract.UserDefineIndex = new UserDefineBillIndexEntity();
                    var dto = dataList[i];
                    // Bills that failed Verify are skipped, but their rows are still counted so
                    // later bills' results land at the right positions; their entries in
                    // resultList are left as they were.
                    if (!string.IsNullOrEmpty(dto.ErrMsg))
                    {
                        errNum += dto.DetailNum;
                        continue;
                    }
                    // The mapping configuration is passed on every call and covers the header,
                    // detail and both user-defined types.
                    mapper.Map(dto, contract, p =>
                    {
                        p.CreateMap<WholeAllotIndexModelDto, AllotPriceBillEntity>();
                        p.CreateMap<WholeAllotBillModelDto, AllotPriceBillDetailEntity>();
                        p.CreateMap<WholeAllotUserDefineIndexDto, UserDefineBillIndexEntity>();
                        p.CreateMap<WholeAllotUserDefineIndexDto, UserDefineBillDetailEntity>();
                    });
                    // These ids are set after mapping so they win over anything the mapper wrote:
                    // InKID goes to KInID and KID to KOutID.
                    contract.KInID = dto.InKID;
                    contract.KOutID = dto.KID;
                    PackageModel(contract);
                    // dbContext comes from the WholeBillImport base.
                    var result = domainService.ImportBill(dbContext, contract);
                    var msg = "导入验证失败!";
                    if (result.IsSuccess())
                    {
                        msg = "";
                    }
                    else
                    {
                        msg = result.Msg;
                    }
                    // Every detail row of the bill gets the same message, since the bill is saved
                    // or rejected as a whole; after a first bill of 3 rows, the second bill writes
                    // rows 3, 4 and onward.
                    for (int j = 0; j < dto.DetailNum; j++)
                    {
                        resultList[errNum] = new ResultData()
                        {
                            ErrMsg = msg,
                            ReturnID = result.IsSuccess() ? 0 : -2,
                            RowID = errNum
                        };
                        errNum++;
                    }
                }

            }
            catch (System.Exception ex)
            {
                // An exception marks as failed only the rows from the current bill onward, so
                // rows of bills already saved keep their results.
                for (int i = errNum; i < resultList.Count; i++)
                {
                    resultList[i].ErrMsg = ex.Message;
                    resultList[i].ReturnID = -2;
                }
            }
        }

        /// <summary>
        /// Sets the defaults an imported bill needs: an unnumbered draft in original-draft audit
        /// state, with maker and SID taken from the current session settings and the import flag
        /// set. Returns without change on null.
        /// </summary>
        public void PackageModel(AllotPriceBillEntity bill)
        {
            if (bill == null) return;

            bill.BillNumberId = -1;
            bill.Draft = true;
            bill.AllotAccepterID = "0";
            bill.Maker = SessionManager.EID;
            bill.RedReason = bill.RedReason ?? "";
            bill.IfAudit = IfAuditStatus.OriginalDraft;
            bill.SID = UserInfoSetting.SID;
            bill.PrePriceNum = 0;
            bill.ImImport = true;
            var index = 0;
            foreach (var it in bill.Details)
            {
                it.__RowIndex = index++;
                // The unit price is the package price divided by the unit rate, so MPrice 12 with
                // MUnitRate 6 gives Price 2, and Qty 5 then gives Total 10, each value passed
                // through its rounding helper.
                it.Price = (it.MPrice / it.MUnitRate).ToPrice();
                it.Total = (it.Qty * it.Price).ToTotal();
                it.MUnitMsg = "";
                it.FloatUnitMsg = "";
                // A FloatUID of 0 is stored as -1.
                it.FloatUID = it.FloatUID == 0 ? -1 : it.FloatUID;
                // Received and refunded quantities start at zero for a new bill.
                it.ReceiveQty = 0;
                it.ReceiveMQty = 0;
                it.ReceiveFloatQty = 0;
                it.RefundQty = 0;
                it.RefundMQty = 0;
                it.RefundFloatQty = 0;
            }

            //计算表头汇总
            bill.TotalQty = bill.Details.Sum(it => it.Qty);
            // The header totals are summed after the loop, so they use the Total just computed for
            // each line.
            bill.TotalMoney = bill.Details.Sum(it => it.Total);

            index = 0;
            // User-defined rows are numbered from 0 on their own, apart from the detail rows.
            foreach (var item in bill.UserDefineDetail)
            {
                item.__RowIndex = index;
                index++;
            }
        }
        /// <summary>
        /// 进行数据校验
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override List<ResultData> Verify(Object data)
        {
            // Output holds one entry per detail row, but RowID is the 1-based position of the
            // bill, so all rows of one bill share a RowID.
            List<ResultData> output = new List<ResultData>();

            List<WholeAllotIndexModelDto> dataList = data as List<WholeAllotIndexModelDto>;
            var rowNum = 1;
            foreach (var dto in dataList)
            {
                if (string.IsNullOrEmpty(dto.ErrMsg))
                {

                    var result1 = VerifyDetaiData(dto.Details, dto);
                    // Storing the message on the dto is what lets SaveExcelData skip this bill
                    // later; an empty string marks it as valid.
                    dto.ErrMsg = result1 != null ? result1.ErrorMessage : "";
                    AddValidResult(output, result1, rowNum, dto.DetailNum, dto.ErrNum);
                }
                else
                {
                    for (int i = 0; i < dto.DetailNum; i++)
                    {
                        // For a bill that already carries an error, the row named by ErrNum shows
                        // the specific ErrMsg and the other rows a generic failure message;
                        // DetailNum 3 with ErrNum 1 gives generic, specific, generic. Without
                        // ErrNum, every row shows ErrMsg.
                        var msg = dto.ErrNum != null ? "导入验证失败!" : dto.ErrMsg;
                        if (dto.ErrNum != null && i == dto.ErrNum)
                        {
                            msg = dto.ErrMsg;
                        }
                        var result = new ResultData(rowNum, -2, msg);
                        output.Add(result);
                    }
                }
                rowNum++;
            }
            return output;
        }
        /// <summary>
        /// A null input means the bill passed and yields detailNum success rows; otherwise the row
        /// at errorNum gets the specific message and the other rows the generic one, or every row
        /// gets the specific one when errorNum is null.
        /// </summary>
        private void AddValidResult(List<ResultData> output, ValidationResult input, int rowId, int detailNum, int? errorNum)
        {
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
                var errormsg = errorNum != null ? "导入验证失败" : input.ErrorMessage;
                output.Add(new ResultData(rowId, -2, i == errorNum ? input.ErrorMessage : errormsg));
            }
        }

        /// <summary>
        /// 检查明细的批号、生产日期及保质期
        /// </summary>
        public ValidationResult VerifyDetaiData(List<WholeAllotBillModelDto> list, WholeAllotIndexModelDto dto)
        {
            // erroRow is the zero-based index of the current detail. Checking stops at the first
            // failing row, whose index is stored in dto.ErrNum and whose first non-empty message
            // is returned; an empty list, or one where all rows pass, returns null.
            var erroRow = 0;
            foreach (var item in list)
            {
                // This check gets a 1-based row number, while the second check below gets the
                // zero-based index.
                var result2 = CommonAppValidator.CheckProduceValiGoods(dbContext, item.PID.Value, item.ProduceDate, item.GoodsNumber, item.ValidDate, erroRow + 1);
                if (result2.HasError())
                {
                    dto.ErrNum = erroRow;
                    return result2.FirstOrDefault(t => !string.IsNullOrEmpty(t.ErrorMessage));
                }


                var result1 = CommonAppValidator.CheckPtypeValidate(item.ValidDate, erroRow, "", "usercode");
                if (result1.HasError())
                {
                    dto.ErrNum = erroRow;
                    return result1.FirstOrDefault(t => !string.IsNullOrEmpty(t.ErrorMessage));
                }
                erroRow++;
            }
            return null;
        }

    }
}
