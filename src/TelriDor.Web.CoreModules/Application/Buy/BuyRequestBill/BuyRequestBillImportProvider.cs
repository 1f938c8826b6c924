/*
 * Imports whole bills from parsed spreadsheet data, where each WholeIndexModelDto is one bill
 * header whose DetailNum detail rows sit in consecutive rows. Verify runs first-pass checks on
 * each bill and emits one ResultData per detail row, writing any error back into the bill's
 * ErrMsg. SaveExcelData then skips bills that carry an ErrMsg. It maps each remaining bill to a
 * BuyRequestBillEntity, fills defaults through PackageModel and hands the bill to the domain
 * service. It then overwrites the entries of a result list that must already hold one entry per
 * row.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.Import.Model.WholeInfo;
using TelriDor.Web.Core.Import.WholeBillImport;
using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyRequestBill.Domain;
using TelriDor.Web.CoreModules.Core.Buy.BuyRequestBill.Domain;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyRequestBill
{
    /// <summary>
    /// 请购单整单导入
    /// </summary>
    [IocServiceNamed("BuyRequestBillImportProvider")]
    public class BuyRequestBillImportProvider : WholeBillImport, ITransientDependency
    {
        /// <summary>
        /// Performs the actual import of each mapped bill; SaveExcelData passes it the inherited
        /// dbContext.
        /// </summary>
        private IBuyRequestBillDomainService domainService;

        private ICreateMapper mapper { get; set; }

        public BuyRequestBillImportProvider(IBuyRequestBillDomainService domainService,
            ICreateMapper mapper)
        {
            this.domainService = domainService;
            this.mapper = mapper;
        }

        /// <summary>
        /// 保存验证数据
        /// </summary>
        public override void SaveExcelData(object data, List<ResultData> resultList)
        {
            // Flat index into resultList across all bills. It advances by each bill's DetailNum
            // whether the bill is skipped or imported, so entries stay aligned with spreadsheet
            // rows: bills of 2, 3 and 1 rows start at indexes 0, 2 and 5.
            int rowId = 0;
            // If data is not a List<WholeIndexModelDto>, jsonData is null and the Count access
            // throws inside the try, so the catch marks every row from index 0 as failed.
            var jsonData = data as List<WholeIndexModelDto>;
            var model = new BuyRequestBillEntity();
            model.Details = new List<BuyRequestBillDetailEntity>();
            model.UserDefineDetail = new List<UserDefineBillDetailEntity>();
            model.UserDefineIndex = new UserDefineBillIndexEntity();
            try
            {
                for (int i = 0; i < jsonData.Count; i++)
                {
                    var item = jsonData[i];

                    // Bills already carrying an error, such as one written by Verify, are not
                    // imported, and their existing result entries are left untouched.
                    if (!string.IsNullOrEmpty(item.ErrMsg))
                    {
                        //验证失败的数据
                        rowId = rowId + item.DetailNum;
                        continue;
                    }

                    // A fresh entity with empty collections is built for each bill, so nothing
                    // mapped for one bill reaches ImportBill for the next.
                    model = new BuyRequestBillEntity();
                    model.Details = new List<BuyRequestBillDetailEntity>();
                    model.UserDefineDetail = new List<UserDefineBillDetailEntity>();
                    model.UserDefineIndex = new UserDefineBillIndexEntity();
                    // The configuration covers the header, its detail rows and both user-defined
                    // targets, which are built from the same WholeUserDefineIndexDto type.
                    mapper.Map<WholeIndexModelDto, BuyRequestBillEntity>(item, model, ex =>
                    {
                        ex.CreateMap<WholeIndexModelDto, BuyRequestBillEntity>();
                        ex.CreateMap<WholeBillModelDto, BuyRequestBillDetailEntity>();
                        ex.CreateMap<WholeUserDefineIndexDto, UserDefineBillDetailEntity>();
                        ex.CreateMap<WholeUserDefineIndexDto, UserDefineBillIndexEntity>();
                    });
                    PackageModel(model);
                    var result = domainService.ImportBill(this.dbContext, model);
                    string msg = "导入验证失败!";
                    if (result.IsSuccess()) {
                        msg = "";
                    } else {
                        msg = result.Msg;
                    }
                    // Every detail row of the bill gets the same outcome: ReturnID 0 on success or
                    // -2 on failure, with the service message. The indexer replaces existing
                    // entries, so resultList must already hold these rows.
                    for (int j = 0; j < item.DetailNum; j++)
                    {
                        resultList[rowId] = new ResultData()
                        {
                            ErrMsg = result.Msg,
                            ReturnID = result.IsSuccess() ? 0 : -2,
                            RowID = rowId
                        };
                        rowId++;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception marks every row from the current bill onward as failed; rows of
                // bills handled earlier in the loop keep their results.
                for (int i = rowId; i < resultList.Count; i++)
                {
                    resultList[i].ErrMsg = ex.Message;
                    resultList[i].ReturnID = -2;
                }
            }
        }

        /// <summary>
        /// 封装model
        /// </summary>
        public void PackageModel(BuyRequestBillEntity bill)
        {
            if (bill == null)
            {
                return;
            }
            // Header defaults for every imported bill: BillNumberId -1, the maker from the
            // session, the SID from user settings and PrePriceNum 1.
            bill.BillNumberId = -1;
            bill.Maker = SessionManager.EID;
            bill.SID = UserInfoSetting.SID;

            bill.PrePriceNum = 1;
            int i = 0;
            foreach (var item in bill.Details)
            {
                item.MUnitMsg = "";
                // Rows are numbered from 0 in list order and ShowOrder copies that number, so
                // display order follows the spreadsheet order.
                item.__RowIndex = i++;
                item.FloatUnitMsg= "";
                item.StopReason = "";
                item.PriceSource = "excel导入";
                item.PlanState = BuyRequestStateEnum.BuyRequestBill;
                // A FloatUID of 0 becomes -1; any other value, such as 5, is kept.
                item.FloatUID = item.FloatUID == 0 ? -1 : item.FloatUID;

                item.SID = UserInfoSetting.SID;
                item.ShowOrder = item.__RowIndex;
            }
            int j = 0;
            foreach (var item in bill.UserDefineDetail)
            {
                item.InOrOut = 0;
                item.__RowIndex = j;
                j++;
            }
        }

        /// <summary>
        /// 验证明细数据
        /// </summary>
        /// <param name="list"></param>
        /// <param name="dto"></param>
        /// <returns></returns>
        public ValidationResult VerifyDetaiData(List<WholeBillModelDto> list, WholeIndexModelDto dto)
        {
            //验证交货时间
            if (!string.IsNullOrEmpty(dto.ReachDate))
            {
                // Only the delivery date is checked against the bill date, and only when ReachDate
                // is non-empty, so a reach date one day before the bill date fails.
                // Convert.ToDateTime throws FormatException on text it cannot parse. A null
                // BillDate converts to DateTime.MinValue, so the check passes.
                if (Convert.ToDateTime(dto.ReachDate) < Convert.ToDateTime(dto.BillDate))
                {
                    return new ValidationResult("交货时间不能小于单据日期！");
                }
            }

            // Null means the bill passed.
            return null;
        }

        public override List<ResultData> Verify(object data)
        {
            var result = new List<ResultData>();
            var javaScriptSerializer = data as List<WholeIndexModelDto>;
            // One-based bill counter used as the RowID for every detail row of the bill, unlike
            // SaveExcelData, which uses flat row indexes.
            int num = 1;
            foreach (var item in javaScriptSerializer)
            {
                if (string.IsNullOrEmpty(item.ErrMsg))
                {
                    var validResult = VerifyDetaiData(item.Details, item);
                    // Writing the message back onto the item lets SaveExcelData skip this bill
                    // when it receives the same list.
                    item.ErrMsg = validResult?.ErrorMessage ?? "";
                    AddValidResult(result, validResult, num, item.DetailNum, item.ErrNum);
                    
                }
                else
                {
                    for (int j = 0; j < item.DetailNum; j++)
                    {
                        // With no ErrNum, every row shows the bill's ErrMsg. With ErrNum set, only
                        // the row at that zero-based position shows it and the others get a
                        // generic failure: DetailNum 3 and ErrNum 1 give generic, ErrMsg, generic.
                        string msg = item.ErrNum != null ? "导入验证失败!" : item.ErrMsg;
                        if (item.ErrNum != null && j == item.ErrNum)
                        {
                            msg = item.ErrMsg;
                        }

                        var res = new ResultData(num, -2, msg);
                        result.Add(res);
                    }
                }

                num++;
            }

            return result;
        }

        private void AddValidResult(List<ResultData> output, ValidationResult input, int rowId, int detailNum, int? errorNum)
        {
            // A null result yields detailNum success entries with ReturnID 0 and an empty message.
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
                    string msg = errorNum != null ? "导入验证失败" : input.ErrorMessage;
                    // Comparing i with a null errorNum is always false, so without an ErrNum every
                    // row carries the validation message; otherwise only the row at errorNum does.
                    output.Add(new ResultData(rowId, -2, i == errorNum ? input.ErrorMessage : msg));
                }
            }
        }
    }
}
