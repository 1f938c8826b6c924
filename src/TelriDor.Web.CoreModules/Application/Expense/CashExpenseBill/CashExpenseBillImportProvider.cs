/*
 * Imports whole cash expense bills from spreadsheet data that arrives already grouped, one
 * WholeIndexModelExpense per bill with its detail rows in list and its account split in
 * MultATypeList. Verify checks each group, records any failure on the group's ErrMsg, and emits
 * one ResultData per detail row. SaveExcelData then skips groups whose ErrMsg is set, turns each
 * remaining group into a CashExpenseBillEntity through PackageModel and ConvertUserDefine, and
 * hands it to the domain service. SaveExcelData writes results by position, so resultList must
 * already hold one entry per detail row in group order, as Verify's output does. MapperModel
 * builds a general ExpenseBillEntity from a group through the injected mapper instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CoreModules.Core.Expense.CashExpenseBill.Domain;
using TelriDor.Web.CoreModules.Core.Expense.ExpenseBill.Domain;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.Import.Model.WholeInfo;
using TelriDor.Web.Core.Import.WholeBillImport;
using TelriDor.Web.Models;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.Application.Expense.CashExpenseBill
{
    /// <summary>
    /// Registered under this name as an import provider; the marker interface asks the container
    /// for a new instance per resolution.
    /// </summary>
    [IocServiceNamed("CashExpenseBillImportProvider")]
    public class CashExpenseBillImportProvider : WholeBillImport, ITransientDependency
    {
        /// <summary>
        /// Used only by SaveExcelData, which passes the inherited dbContext and a packaged bill to
        /// ImportBill.
        /// </summary>
        public ICashExpenseBillDomainService domainService { get; set; }
        /// <summary>
        /// Used only by MapperModel; the constructor sets it, and the public setter also allows
        /// property injection.
        /// </summary>
        public ICreateMapper mapper { get; set; }

        public CashExpenseBillImportProvider(ICashExpenseBillDomainService domainService, ICreateMapper mapper)
        {
            this.domainService = domainService;
            this.mapper = mapper;
        }

        /// <summary>
        /// Imports each verified group and overwrites the matching resultList slots with the
        /// outcome. A ReturnID of 0 marks success and -2 failure. Positions are flat across all
        /// groups: with groups of 2 and 3 detail rows where the first has ErrMsg set, the first
        /// group's slots 0–1 are left as they were, and the second group writes slots 2, 3 and 4.
        /// </summary>
        public override void SaveExcelData(object data, List<ResultData> resultList)
        {
            try
            {
                // Running position in resultList across every detail row of every group, not the
                // group number.
                var index = 0;
                // The `as` cast yields null for any other type, so list.Count then throws and the
                // catch block marks every result as failed.
                var list = data as List<WholeIndexModelExpense>;
                for (int i = 0; i < list.Count; i++)
                {
                    var model = new CashExpenseBillEntity();
                    var billdata = list[i];
                    // A group that failed verification is not imported, but the position still
                    // advances by its DetailNum so that later groups land on their own rows.
                    if (!String.IsNullOrEmpty(list[i].ErrMsg))
                    {
                        index = index + list[i].DetailNum;
                        continue;
                    }

                    PackageModel(model, billdata);

                    // The dbContext comes from the WholeBillImport base class; each group is
                    // imported in its own call.
                    var result = domainService.ImportBill(dbContext, model);
                    // Both branches below replace this value, leaving an empty string on success
                    // or the service's message on failure.
                    var err = "导入验证失败!";
                    if (result.IsSuccess())
                    {
                        err = "";
                    }
                    else
                    {
                        err = result.Msg;
                    }
                    // A bill succeeds or fails as a whole, so every one of its detail rows gets
                    // the same message and code. RowID here is the flat position, whereas Verify
                    // used the 1-based group number.
                    for (int j = 0; j < list[i].DetailNum; j++)
                    {
                        resultList[index] = new ResultData()
                        {
                            ErrMsg = err,
                            ReturnID = result.IsSuccess() ? 0 : -2,
                            RowID = index,
                        };
                        index++;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, from the cast, packaging or the service, overwrites every entry,
                // including rows already reported as imported earlier in the loop. RowID is left
                // untouched.
                for (int i = 0; i < resultList.Count; i++)
                {
                    resultList[i].ErrMsg = e.Message;
                    resultList[i].ReturnID = -2;
                };
            }
        }

        /// <summary>
        /// Fills a cash expense bill from one group: header fields and totals, header custom
        /// fields, one detail plus one custom-detail entry per row, and the account split. A null
        /// bill returns without doing anything; billdata is assumed non-null with non-null list and
        /// MultATypeList.
        /// </summary>
        public void PackageModel(CashExpenseBillEntity bill, WholeIndexModelExpense billdata)
        {
            if (bill == null) { return; };
            // Fixed value for every imported bill; PackageModel reads no bill number from the row
            // for this field.
            bill.BillNumberID = -1;
            bill.BillDate = billdata.BillDate;
            bill.BillCode = billdata.BillCode;
            bill.BillType = BillType.EXPENSE_CASH_VCHTYPE;
            // Imported bills are created as drafts.
            bill.Draft = true;
            // The maker is the signed-in session's EID, independent of the EID column read from
            // the row on the next line.
            bill.Maker = SessionManager.EID;
            // Missing ids in the row become 0; the detail loop later treats 0 as "inherit from
            // header".
            bill.EID = billdata.EID.GetValueOrDefault();
            bill.DID = billdata.DID.GetValueOrDefault();
            bill.AID = billdata.AID.GetValueOrDefault();
            bill.CID = billdata.CID.GetValueOrDefault();
            bill.Rate = billdata.Rate.GetValueOrDefault();
            bill.Comment = billdata.Comment.AsEmptyIfNull();
            bill.Explain = billdata.Explain.AsEmptyIfNull();
            // Fixed marker value set on every bill built here.
            bill.ImportType = -989;
            // These in-money totals include account entries with zero NTotalInMoney, even though
            // those entries are dropped from MultAType below. For example, entries of 100 and 0
            // give TotalInMoney 100 and a single split item.
            bill.TotalInMoney = billdata.MultATypeList.Sum(t => t.TotalInMoney);
            bill.NTotalInMoney = billdata.MultATypeList.Sum(t => t.NTotalInMoney);
            // Sum over nullable values ignores nulls and yields 0 for an empty list, so details
            // with totals 50, null and 30 give 80.
            bill.NTotalMoney = billdata.list.Sum(t => t.NTotal).GetValueOrDefault();
            bill.TotalMoney = billdata.list.Sum(t => t.Total).GetValueOrDefault();
            // SID comes from the static user settings rather than from the imported row.
            bill.SID = UserInfoSetting.SID;

            // Details and UserDefineDetail are built in step and tied together by __RowIndex, so
            // both lists must keep the same order.
            bill.Details = new List<CashExpenseBillDetailEntity>();
            bill.UserDefineDetail = new List<UserDefineBillDetailEntity>();
            // Header custom fields fall into three groups: text fields (1–15, 100–134) pass
            // through AsEmptyIfNull, fields 16–25, 200–219, 32 and 500–508 are copied unchanged,
            // and fields 26–31 and 300–363 are unwrapped with GetValueOrDefault.
            UserDefineBillIndexEntity dto = new UserDefineBillIndexEntity();
            dto.BillDIY_Ud1 = billdata.BillDIY_Ud1.AsEmptyIfNull();
            dto.BillDIY_Ud2 = billdata.BillDIY_Ud2.AsEmptyIfNull();
            dto.BillDIY_Ud3 = billdata.BillDIY_Ud3.AsEmptyIfNull();
            dto.BillDIY_Ud4 = billdata.BillDIY_Ud4.AsEmptyIfNull();
            dto.BillDIY_Ud5 = billdata.BillDIY_Ud5.AsEmptyIfNull();
            dto.BillDIY_Ud6 = billdata.BillDIY_Ud6.AsEmptyIfNull();
            dto.BillDIY_Ud7 = billdata.BillDIY_Ud7.AsEmptyIfNull();
            dto.BillDIY_Ud8 = billdata.BillDIY_Ud8.AsEmptyIfNull();
            dto.BillDIY_Ud9 = billdata.BillDIY_Ud9.AsEmptyIfNull();
            dto.BillDIY_Ud10 = billdata.BillDIY_Ud10.AsEmptyIfNull();
            dto.BillDIY_Ud11 = billdata.BillDIY_Ud11.AsEmptyIfNull();
            dto.BillDIY_Ud12 = billdata.BillDIY_Ud12.AsEmptyIfNull();
            dto.BillDIY_Ud13 = billdata.BillDIY_Ud13.AsEmptyIfNull();
            dto.BillDIY_Ud14 = billdata.BillDIY_Ud14.AsEmptyIfNull();
            dto.BillDIY_Ud15 = billdata.BillDIY_Ud15.AsEmptyIfNull();
            dto.BillDIY_Ud1 = billdata.BillDIY_Ud1.AsEmptyIfNull();
            dto.BillDIY_Ud2 = billdata.BillDIY_Ud2.AsEmptyIfNull();
            dto.BillDIY_Ud3 = billdata.BillDIY_Ud3.AsEmptyIfNull();
            dto.BillDIY_Ud4 = billdata.BillDIY_Ud4.AsEmptyIfNull();
            dto.BillDIY_Ud5 = billdata.BillDIY_Ud5.AsEmptyIfNull();
            dto.BillDIY_Ud6 = billdata.BillDIY_Ud6.AsEmptyIfNull();
            dto.BillDIY_Ud7 = billdata.BillDIY_Ud7.AsEmptyIfNull();
            dto.BillDIY_Ud8 = billdata.BillDIY_Ud8.AsEmptyIfNull();
            dto.BillDIY_Ud9 = billdata.BillDIY_Ud9.AsEmptyIfNull();
            dto.BillDIY_Ud10 = billdata.BillDIY_Ud10.AsEmptyIfNull();
            dto.BillDIY_Ud11 = billdata.BillDIY_Ud11.AsEmptyIfNull();
            dto.BillDIY_Ud12 = billdata.BillDIY_Ud12.AsEmptyIfNull();
            dto.BillDIY_Ud13 = billdata.BillDIY_Ud13.AsEmptyIfNull();
            dto.BillDIY_Ud14 = billdata.BillDIY_Ud14.AsEmptyIfNull();
            dto.BillDIY_Ud15 = billdata.BillDIY_Ud15.AsEmptyIfNull();
            dto.BillDIY_Ud100 = billdata.BillDIY_Ud100.AsEmptyIfNull();
            dto.BillDIY_Ud101 = billdata.BillDIY_Ud101.AsEmptyIfNull();
            dto.BillDIY_Ud102 = billdata.BillDIY_Ud102.AsEmptyIfNull();
            dto.BillDIY_Ud103 = billdata.BillDIY_Ud103.AsEmptyIfNull();
            dto.BillDIY_Ud104 = billdata.BillDIY_Ud104.AsEmptyIfNull();
            dto.BillDIY_Ud105 = billdata.BillDIY_Ud105.AsEmptyIfNull();
            dto.BillDIY_Ud106 = billdata.BillDIY_Ud106.AsEmptyIfNull();
            dto.BillDIY_Ud107 = billdata.BillDIY_Ud107.AsEmptyIfNull();
            dto.BillDIY_Ud108 = billdata.BillDIY_Ud108.AsEmptyIfNull();
            dto.BillDIY_Ud109 = billdata.BillDIY_Ud109.AsEmptyIfNull();
            dto.BillDIY_Ud110 = billdata.BillDIY_Ud110.AsEmptyIfNull();
            dto.BillDIY_Ud111 = billdata.BillDIY_Ud111.AsEmptyIfNull();
            dto.BillDIY_Ud112 = billdata.BillDIY_Ud112.AsEmptyIfNull();
            dto.BillDIY_Ud113 = billdata.BillDIY_Ud113.AsEmptyIfNull();
            dto.BillDIY_Ud114 = billdata.BillDIY_Ud114.AsEmptyIfNull();
            dto.BillDIY_Ud115 = billdata.BillDIY_Ud115.AsEmptyIfNull();
            dto.BillDIY_Ud116 = billdata.BillDIY_Ud116.AsEmptyIfNull();
            dto.BillDIY_Ud117 = billdata.BillDIY_Ud117.AsEmptyIfNull();
            dto.BillDIY_Ud118 = billdata.BillDIY_Ud118.AsEmptyIfNull();
            dto.BillDIY_Ud119 = billdata.BillDIY_Ud119.AsEmptyIfNull();
            dto.BillDIY_Ud120 = billdata.BillDIY_Ud120.AsEmptyIfNull();
            dto.BillDIY_Ud121 = billdata.BillDIY_Ud121.AsEmptyIfNull();
            dto.BillDIY_Ud122 = billdata.BillDIY_Ud122.AsEmptyIfNull();
            dto.BillDIY_Ud123 = billdata.BillDIY_Ud123.AsEmptyIfNull();
            dto.BillDIY_Ud124 = billdata.BillDIY_Ud124.AsEmptyIfNull();
            dto.BillDIY_Ud125 = billdata.BillDIY_Ud125.AsEmptyIfNull();
            dto.BillDIY_Ud126 = billdata.BillDIY_Ud126.AsEmptyIfNull();
            dto.BillDIY_Ud127 = billdata.BillDIY_Ud127.AsEmptyIfNull();
            dto.BillDIY_Ud128 = billdata.BillDIY_Ud128.AsEmptyIfNull();
            dto.BillDIY_Ud129 = billdata.BillDIY_Ud129.AsEmptyIfNull();
            dto.BillDIY_Ud130 = billdata.BillDIY_Ud130.AsEmptyIfNull();
            dto.BillDIY_Ud131 = billdata.BillDIY_Ud131.AsEmptyIfNull();
            dto.BillDIY_Ud132 = billdata.BillDIY_Ud132.AsEmptyIfNull();
            dto.BillDIY_Ud133 = billdata.BillDIY_Ud133.AsEmptyIfNull();
            dto.BillDIY_Ud134 = billdata.BillDIY_Ud134.AsEmptyIfNull();
            // Copied as-is, so a null value in the row stays null on the bill.
            dto.BillDIY_Ud16 = billdata.BillDIY_Ud16;
            dto.BillDIY_Ud17 = billdata.BillDIY_Ud17;
            dto.BillDIY_Ud18 = billdata.BillDIY_Ud18;
            dto.BillDIY_Ud19 = billdata.BillDIY_Ud19;
            dto.BillDIY_Ud20 = billdata.BillDIY_Ud20;
            dto.BillDIY_Ud21 = billdata.BillDIY_Ud21;
            dto.BillDIY_Ud22 = billdata.BillDIY_Ud22;
            dto.BillDIY_Ud23 = billdata.BillDIY_Ud23;
            dto.BillDIY_Ud24 = billdata.BillDIY_Ud24;
            dto.BillDIY_Ud25 = billdata.BillDIY_Ud25;
            dto.BillDIY_Ud200 = billdata.BillDIY_Ud200;
            dto.BillDIY_Ud201 = billdata.BillDIY_Ud201;
            dto.BillDIY_Ud202 = billdata.BillDIY_Ud202;
            dto.BillDIY_Ud203 = billdata.BillDIY_Ud203;
            dto.BillDIY_Ud204 = billdata.BillDIY_Ud204;
            dto.BillDIY_Ud205 = billdata.BillDIY_Ud205;
            dto.BillDIY_Ud206 = billdata.BillDIY_Ud206;
            dto.BillDIY_Ud207 = billdata.BillDIY_Ud207;
            dto.BillDIY_Ud208 = billdata.BillDIY_Ud208;
            dto.BillDIY_Ud209 = billdata.BillDIY_Ud209;
            dto.BillDIY_Ud210 = billdata.BillDIY_Ud210;
            dto.BillDIY_Ud211 = billdata.BillDIY_Ud211;
            dto.BillDIY_Ud212 = billdata.BillDIY_Ud212;
            dto.BillDIY_Ud213 = billdata.BillDIY_Ud213;
            dto.BillDIY_Ud214 = billdata.BillDIY_Ud214;
            dto.BillDIY_Ud215 = billdata.BillDIY_Ud215;
            dto.BillDIY_Ud216 = billdata.BillDIY_Ud216;
            dto.BillDIY_Ud217 = billdata.BillDIY_Ud217;
            dto.BillDIY_Ud218 = billdata.BillDIY_Ud218;
            dto.BillDIY_Ud219 = billdata.BillDIY_Ud219;
            // These nullable values become their type's default when absent in the row.
            dto.BillDIY_Ud26 = billdata.BillDIY_Ud26.GetValueOrDefault();
            dto.BillDIY_Ud300 = billdata.BillDIY_Ud300.GetValueOrDefault();
            dto.BillDIY_Ud301 = billdata.BillDIY_Ud301.GetValueOrDefault();
            dto.BillDIY_Ud302 = billdata.BillDIY_Ud302.GetValueOrDefault();
            dto.BillDIY_Ud303 = billdata.BillDIY_Ud303.GetValueOrDefault();
            dto.BillDIY_Ud27 = billdata.BillDIY_Ud27.GetValueOrDefault();
            dto.BillDIY_Ud310 = billdata.BillDIY_Ud310.GetValueOrDefault();
            dto.BillDIY_Ud311 = billdata.BillDIY_Ud311.GetValueOrDefault();
            dto.BillDIY_Ud312 = billdata.BillDIY_Ud312.GetValueOrDefault();
            dto.BillDIY_Ud313 = billdata.BillDIY_Ud313.GetValueOrDefault();
            dto.BillDIY_Ud28 = billdata.BillDIY_Ud28.GetValueOrDefault();
            dto.BillDIY_Ud320 = billdata.BillDIY_Ud320.GetValueOrDefault();
            dto.BillDIY_Ud321 = billdata.BillDIY_Ud321.GetValueOrDefault();
            dto.BillDIY_Ud322 = billdata.BillDIY_Ud322.GetValueOrDefault();
            dto.BillDIY_Ud323 = billdata.BillDIY_Ud323.GetValueOrDefault();
            dto.BillDIY_Ud29 = billdata.BillDIY_Ud29.GetValueOrDefault();
            dto.BillDIY_Ud330 = billdata.BillDIY_Ud330.GetValueOrDefault();
            dto.BillDIY_Ud331 = billdata.BillDIY_Ud331.GetValueOrDefault();
            dto.BillDIY_Ud332 = billdata.BillDIY_Ud332.GetValueOrDefault();
            dto.BillDIY_Ud333 = billdata.BillDIY_Ud333.GetValueOrDefault();
            dto.BillDIY_Ud30 = billdata.BillDIY_Ud30.GetValueOrDefault();
            dto.BillDIY_Ud340 = billdata.BillDIY_Ud340.GetValueOrDefault();
            dto.BillDIY_Ud341 = billdata.BillDIY_Ud341.GetValueOrDefault();
            dto.BillDIY_Ud342 = billdata.BillDIY_Ud342.GetValueOrDefault();
            dto.BillDIY_Ud343 = billdata.BillDIY_Ud343.GetValueOrDefault();
            dto.BillDIY_Ud350 = billdata.BillDIY_Ud350.GetValueOrDefault();
            dto.BillDIY_Ud351 = billdata.BillDIY_Ud351.GetValueOrDefault();
            dto.BillDIY_Ud352 = billdata.BillDIY_Ud352.GetValueOrDefault();
            dto.BillDIY_Ud353 = billdata.BillDIY_Ud353.GetValueOrDefault();
            dto.BillDIY_Ud354 = billdata.BillDIY_Ud354.GetValueOrDefault();
            dto.BillDIY_Ud31 = billdata.BillDIY_Ud31.GetValueOrDefault();
            dto.BillDIY_Ud360 = billdata.BillDIY_Ud360.GetValueOrDefault();
            dto.BillDIY_Ud361 = billdata.BillDIY_Ud361.GetValueOrDefault();
            dto.BillDIY_Ud362 = billdata.BillDIY_Ud362.GetValueOrDefault();
            dto.BillDIY_Ud363 = billdata.BillDIY_Ud363.GetValueOrDefault();
            dto.BillDIY_Ud32 = billdata.BillDIY_Ud32;
            dto.BillDIY_Ud500 = billdata.BillDIY_Ud500;
            dto.BillDIY_Ud501 = billdata.BillDIY_Ud501;
            dto.BillDIY_Ud502 = billdata.BillDIY_Ud502;
            dto.BillDIY_Ud503 = billdata.BillDIY_Ud503;
            dto.BillDIY_Ud504 = billdata.BillDIY_Ud504;
            dto.BillDIY_Ud505 = billdata.BillDIY_Ud505;
            dto.BillDIY_Ud506 = billdata.BillDIY_Ud506;
            dto.BillDIY_Ud507 = billdata.BillDIY_Ud507;
            dto.BillDIY_Ud508 = billdata.BillDIY_Ud508;
            // The header custom-field record is attached only after all of its fields are set.
            bill.UserDefineIndex = dto;

            // Zero-based row number within this bill, shared by the detail and its custom-detail
            // entry.
            int index = 0;
            foreach (WholeBillModelExpense model in billdata.list)
            {
                CashExpenseBillDetailEntity detail = new CashExpenseBillDetailEntity();
                detail.__RowIndex = index;
                detail.AID = model.AId;
                // A detail DID or EID of 0 inherits the header value. With header DID 7, a detail
                // with 0 gets 7 and a detail with 3 keeps 3. AID is never inherited.
                detail.DID = model.DID == 0 ? bill.DID : model.DID;
                detail.EID = model.EID == 0 ? bill.EID : model.EID;
                detail.Total = model.Total.GetValueOrDefault();
                detail.NTotal = model.NTotal.GetValueOrDefault();
                // Every imported detail gets the fixed team number "0".
                detail.TeamNo = "0";
                detail.Remarks = model.Remarks;
                bill.Details.Add(detail);

                UserDefineBillDetailEntity detailDto = new UserDefineBillDetailEntity();
                detailDto.__RowIndex = index;
                // Detail custom fields come from the same row model, with the rules set out in
                // ConvertUserDefine.
                ConvertUserDefine(detailDto, model);
                bill.UserDefineDetail.Add(detailDto);
                index++;
            };

            // Builds the account split from MultATypeList, keeping only entries whose
            // NTotalInMoney is non-zero.
            List<ATypeDetailEntity> items = new List<ATypeDetailEntity>();
            foreach (WholeImportAccount model in billdata.MultATypeList)
            {
                if (model.NTotalInMoney == 0) { continue; };
                // Total and TotalInMoney both take the row's TotalInMoney.
                items.Add(new ATypeDetailEntity()
                {
                    AID = model.AID,
                    NTotalInMoney = model.NTotalInMoney,
                    Total = model.TotalInMoney,
                    TotalInMoney = model.TotalInMoney,
                });
            };
            bill.MultAType = items;

            // With exactly one remaining account, the header AID becomes that account and the bill
            // is marked single-account. With zero or several, AID keeps the row value set earlier
            // and IfMulAccount is left at whatever the entity holds. Entries of 0 and 100 leave
            // one item, so AID becomes the 100 entry's account.
            if (items.Count == 1)
            {
                bill.AID = items[0].AID;
                bill.IfMulAccount = false;
            }
        }

        //明细表自定义信息转换
        public void ConvertUserDefine(UserDefineBillDetailEntity define, WholeBillModelExpense model)
        {
            // Copies one detail row's custom fields onto its custom-detail entry. Text fields use
            // AsEmptyIfNull as in PackageModel.
            define.BillDIY_Ud1 = model.BillDIY_Ud1.AsEmptyIfNull();
            define.BillDIY_Ud2 = model.BillDIY_Ud2.AsEmptyIfNull();
            define.BillDIY_Ud3 = model.BillDIY_Ud3.AsEmptyIfNull();
            define.BillDIY_Ud4 = model.BillDIY_Ud4.AsEmptyIfNull();
            define.BillDIY_Ud5 = model.BillDIY_Ud5.AsEmptyIfNull();
            define.BillDIY_Ud6 = model.BillDIY_Ud6.AsEmptyIfNull();
            define.BillDIY_Ud7 = model.BillDIY_Ud7.AsEmptyIfNull();
            define.BillDIY_Ud8 = model.BillDIY_Ud8.AsEmptyIfNull();
            define.BillDIY_Ud9 = model.BillDIY_Ud9.AsEmptyIfNull();
            define.BillDIY_Ud10 = model.BillDIY_Ud10.AsEmptyIfNull();
            define.BillDIY_Ud11 = model.BillDIY_Ud11.AsEmptyIfNull();
            define.BillDIY_Ud12 = model.BillDIY_Ud12.AsEmptyIfNull();
            define.BillDIY_Ud13 = model.BillDIY_Ud13.AsEmptyIfNull();
            define.BillDIY_Ud14 = model.BillDIY_Ud14.AsEmptyIfNull();
            define.BillDIY_Ud15 = model.BillDIY_Ud15.AsEmptyIfNull();
            define.BillDIY_Ud1 = model.BillDIY_Ud1.AsEmptyIfNull();
            define.BillDIY_Ud2 = model.BillDIY_Ud2.AsEmptyIfNull();
            define.BillDIY_Ud3 = model.BillDIY_Ud3.AsEmptyIfNull();
            define.BillDIY_Ud4 = model.BillDIY_Ud4.AsEmptyIfNull();
            define.BillDIY_Ud5 = model.BillDIY_Ud5.AsEmptyIfNull();
            define.BillDIY_Ud6 = model.BillDIY_Ud6.AsEmptyIfNull();
            define.BillDIY_Ud7 = model.BillDIY_Ud7.AsEmptyIfNull();
            define.BillDIY_Ud8 = model.BillDIY_Ud8.AsEmptyIfNull();
            define.BillDIY_Ud9 = model.BillDIY_Ud9.AsEmptyIfNull();
            define.BillDIY_Ud10 = model.BillDIY_Ud10.AsEmptyIfNull();
            define.BillDIY_Ud11 = model.BillDIY_Ud11.AsEmptyIfNull();
            define.BillDIY_Ud12 = model.BillDIY_Ud12.AsEmptyIfNull();
            define.BillDIY_Ud13 = model.BillDIY_Ud13.AsEmptyIfNull();
            define.BillDIY_Ud14 = model.BillDIY_Ud14.AsEmptyIfNull();
            define.BillDIY_Ud15 = model.BillDIY_Ud15.AsEmptyIfNull();
            define.BillDIY_Ud100 = model.BillDIY_Ud100.AsEmptyIfNull();
            define.BillDIY_Ud101 = model.BillDIY_Ud101.AsEmptyIfNull();
            define.BillDIY_Ud102 = model.BillDIY_Ud102.AsEmptyIfNull();
            define.BillDIY_Ud103 = model.BillDIY_Ud103.AsEmptyIfNull();
            define.BillDIY_Ud104 = model.BillDIY_Ud104.AsEmptyIfNull();
            define.BillDIY_Ud105 = model.BillDIY_Ud105.AsEmptyIfNull();
            define.BillDIY_Ud106 = model.BillDIY_Ud106.AsEmptyIfNull();
            define.BillDIY_Ud107 = model.BillDIY_Ud107.AsEmptyIfNull();
            define.BillDIY_Ud108 = model.BillDIY_Ud108.AsEmptyIfNull();
            define.BillDIY_Ud109 = model.BillDIY_Ud109.AsEmptyIfNull();
            define.BillDIY_Ud110 = model.BillDIY_Ud110.AsEmptyIfNull();
            define.BillDIY_Ud111 = model.BillDIY_Ud111.AsEmptyIfNull();
            define.BillDIY_Ud112 = model.BillDIY_Ud112.AsEmptyIfNull();
            define.BillDIY_Ud113 = model.BillDIY_Ud113.AsEmptyIfNull();
            define.BillDIY_Ud114 = model.BillDIY_Ud114.AsEmptyIfNull();
            define.BillDIY_Ud115 = model.BillDIY_Ud115.AsEmptyIfNull();
            define.BillDIY_Ud116 = model.BillDIY_Ud116.AsEmptyIfNull();
            define.BillDIY_Ud117 = model.BillDIY_Ud117.AsEmptyIfNull();
            define.BillDIY_Ud118 = model.BillDIY_Ud118.AsEmptyIfNull();
            define.BillDIY_Ud119 = model.BillDIY_Ud119.AsEmptyIfNull();
            define.BillDIY_Ud120 = model.BillDIY_Ud120.AsEmptyIfNull();
            define.BillDIY_Ud121 = model.BillDIY_Ud121.AsEmptyIfNull();
            define.BillDIY_Ud122 = model.BillDIY_Ud122.AsEmptyIfNull();
            define.BillDIY_Ud123 = model.BillDIY_Ud123.AsEmptyIfNull();
            define.BillDIY_Ud124 = model.BillDIY_Ud124.AsEmptyIfNull();
            define.BillDIY_Ud125 = model.BillDIY_Ud125.AsEmptyIfNull();
            define.BillDIY_Ud126 = model.BillDIY_Ud126.AsEmptyIfNull();
            define.BillDIY_Ud127 = model.BillDIY_Ud127.AsEmptyIfNull();
            define.BillDIY_Ud128 = model.BillDIY_Ud128.AsEmptyIfNull();
            define.BillDIY_Ud129 = model.BillDIY_Ud129.AsEmptyIfNull();
            define.BillDIY_Ud130 = model.BillDIY_Ud130.AsEmptyIfNull();
            define.BillDIY_Ud131 = model.BillDIY_Ud131.AsEmptyIfNull();
            define.BillDIY_Ud132 = model.BillDIY_Ud132.AsEmptyIfNull();
            define.BillDIY_Ud133 = model.BillDIY_Ud133.AsEmptyIfNull();
            define.BillDIY_Ud134 = model.BillDIY_Ud134.AsEmptyIfNull();
            // Copied unchanged, so nulls carry over.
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
            define.BillDIY_Ud200 = model.BillDIY_Ud200;
            define.BillDIY_Ud201 = model.BillDIY_Ud201;
            define.BillDIY_Ud202 = model.BillDIY_Ud202;
            define.BillDIY_Ud203 = model.BillDIY_Ud203;
            define.BillDIY_Ud204 = model.BillDIY_Ud204;
            define.BillDIY_Ud205 = model.BillDIY_Ud205;
            define.BillDIY_Ud206 = model.BillDIY_Ud206;
            define.BillDIY_Ud207 = model.BillDIY_Ud207;
            define.BillDIY_Ud208 = model.BillDIY_Ud208;
            define.BillDIY_Ud209 = model.BillDIY_Ud209;
            define.BillDIY_Ud210 = model.BillDIY_Ud210;
            define.BillDIY_Ud211 = model.BillDIY_Ud211;
            define.BillDIY_Ud212 = model.BillDIY_Ud212;
            define.BillDIY_Ud213 = model.BillDIY_Ud213;
            define.BillDIY_Ud214 = model.BillDIY_Ud214;
            define.BillDIY_Ud215 = model.BillDIY_Ud215;
            define.BillDIY_Ud216 = model.BillDIY_Ud216;
            define.BillDIY_Ud217 = model.BillDIY_Ud217;
            define.BillDIY_Ud218 = model.BillDIY_Ud218;
            define.BillDIY_Ud219 = model.BillDIY_Ud219;
            // Unlike the header copy in PackageModel, these fields are assigned without
            // GetValueOrDefault.
            define.BillDIY_Ud26 = model.BillDIY_Ud26;
            define.BillDIY_Ud300 = model.BillDIY_Ud300;
            define.BillDIY_Ud301 = model.BillDIY_Ud301;
            define.BillDIY_Ud302 = model.BillDIY_Ud302;
            define.BillDIY_Ud303 = model.BillDIY_Ud303;
            define.BillDIY_Ud27 = model.BillDIY_Ud27;
            define.BillDIY_Ud310 = model.BillDIY_Ud310;
            define.BillDIY_Ud311 = model.BillDIY_Ud311;
            define.BillDIY_Ud312 = model.BillDIY_Ud312;
            define.BillDIY_Ud313 = model.BillDIY_Ud313;
            define.BillDIY_Ud28 = model.BillDIY_Ud28;
            define.BillDIY_Ud320 = model.BillDIY_Ud320;
            define.BillDIY_Ud321 = model.BillDIY_Ud321;
            define.BillDIY_Ud322 = model.BillDIY_Ud322;
            define.BillDIY_Ud323 = model.BillDIY_Ud323;
            define.BillDIY_Ud29 = model.BillDIY_Ud29;
            define.BillDIY_Ud330 = model.BillDIY_Ud330;
            define.BillDIY_Ud331 = model.BillDIY_Ud331;
            define.BillDIY_Ud332 = model.BillDIY_Ud332;
            define.BillDIY_Ud333 = model.BillDIY_Ud333;
            define.BillDIY_Ud30 = model.BillDIY_Ud30;
            define.BillDIY_Ud340 = model.BillDIY_Ud340;
            define.BillDIY_Ud341 = model.BillDIY_Ud341;
            define.BillDIY_Ud342 = model.BillDIY_Ud342;
            define.BillDIY_Ud343 = model.BillDIY_Ud343;
            define.BillDIY_Ud350 = model.BillDIY_Ud350;
            define.BillDIY_Ud351 = model.BillDIY_Ud351;
            define.BillDIY_Ud352 = model.BillDIY_Ud352;
            define.BillDIY_Ud353 = model.BillDIY_Ud353;
            define.BillDIY_Ud354 = model.BillDIY_Ud354;
            define.BillDIY_Ud31 = model.BillDIY_Ud31;
            define.BillDIY_Ud360 = model.BillDIY_Ud360;
            define.BillDIY_Ud361 = model.BillDIY_Ud361;
            define.BillDIY_Ud362 = model.BillDIY_Ud362;
            define.BillDIY_Ud363 = model.BillDIY_Ud363;
            // Field 32 and the 500–508 range are copied unchanged, as on the header.
            define.BillDIY_Ud32 = model.BillDIY_Ud32;
            define.BillDIY_Ud500 = model.BillDIY_Ud500;
            define.BillDIY_Ud501 = model.BillDIY_Ud501;
            define.BillDIY_Ud502 = model.BillDIY_Ud502;
            define.BillDIY_Ud503 = model.BillDIY_Ud503;
            define.BillDIY_Ud504 = model.BillDIY_Ud504;
            define.BillDIY_Ud505 = model.BillDIY_Ud505;
            define.BillDIY_Ud506 = model.BillDIY_Ud506;
            define.BillDIY_Ud507 = model.BillDIY_Ud507;
            define.BillDIY_Ud508 = model.BillDIY_Ud508;
        }


        /// <summary>
        /// Produces exactly DetailNum results per group, in group order, and uses the 1-based group
        /// number as RowID for all of a group's rows. Groups with no ErrMsg go through
        /// VerifyDetaiData. Groups that already carry an ErrMsg are reported as failed.
        /// </summary>
        public override List<ResultData> Verify(object data)
        {
            try
            {
                List<ResultData> resultData = new List<ResultData>();
                var list = data as List<WholeIndexModelExpense>;
                // One-based group counter, used as RowID for every detail row of the group.
                var index = 1;
                foreach (WholeIndexModelExpense dto in list)
                {
                    if (String.IsNullOrEmpty(dto.ErrMsg))
                    {
                        // Besides validating, this call may set AlertDay on the group, so it must
                        // run before the group is packaged.
                        var res = VerifyDetaiData(dto.list, dto);
                        // Writing ErrMsg back onto the group is what makes SaveExcelData skip it
                        // later; an empty string means the group passed.
                        dto.ErrMsg = res != null ? res.ErrorMessage : "";
                        AddValidResult(resultData, res, index, dto.DetailNum, dto.ErrNum);
                    }
                    else
                    {
                        // For a failed group, only the row at ErrNum gets the real message and the
                        // other rows get the generic failure text. With DetailNum 3 and ErrNum 1
                        // the rows read generic, real, generic. When ErrNum is null, every row
                        // gets the real message.
                        for (int i = 0; i < dto.DetailNum; i++)
                        {
                            var msg = dto.ErrNum != null ? "导入验证失败!" : dto.ErrMsg;
                            if (i == dto.ErrNum)
                            {
                                msg = dto.ErrMsg;
                            }
                            var item = new ResultData(index, -2, msg);
                            resultData.Add(item);
                        };
                    }
                    index++;
                }

                return resultData;
            }
            catch (Exception e)
            {
                // Exceptions, including a NullReferenceException when data is not a
                // List<WholeIndexModelExpense>, propagate to the caller.
                throw e;
            }
        }

        /// <summary>
        /// Appends detailNum results for one group. A null input means success, with code 0 and an
        /// empty message for each row. Otherwise each row gets code -2, and ErrMsg is placed on the
        /// row matching errorNum as in Verify. With detailNum 2 and errorNum 0, row 0 gets the
        /// validation message and row 1 the generic text.
        /// </summary>
        private void AddValidResult(List<ResultData> output, ValidationResult input, int rowId, int detailNum, int? errorNum)
        {
            if (input == null)
            {
                for (var i = 0; i < detailNum; i++)
                {
                    output.Add(new ResultData(rowId, 0, ""));
                }
                return;
            }

            for (var i = 0; i < detailNum; i++)
            {
                var msg = errorNum != null ? "导入验证失败" : input.ErrorMessage;
                output.Add(new ResultData(rowId, -2, i == errorNum ? input.ErrorMessage : msg));
            }
        }

        /// <summary>
        /// Validates only the group's AlertDay and returns null when the group passes. A negative
        /// value fails, so -1 is rejected while 0 passes. A missing value is filled with 9999 on
        /// the group itself, which persists after the call.
        /// </summary>
        public ValidationResult VerifyDetaiData(List<WholeBillModelExpense> list, WholeIndexModelExpense dto)
        {
            if (dto.AlertDay != null)
            {
                if (dto.AlertDay.Value < 0) return new ValidationResult("单据收款期限不能小于0！");
            }
            else
            {
                dto.AlertDay = 9999;
            }
            return null;
        }


        public void CheckBillDetail(List<WholeBillModelExpense> list, WholeIndexModelExpense group)
        {
            if (!String.IsNullOrEmpty(group.ErrMsg)) { return; };
        }

        /// <summary>
        /// Maps a group onto a general expense bill through the mapper, building each target type's
        /// map from its attributes on every call. Details and custom details are both mapped from
        /// the same row list in the same order, and every account entry is mapped with no zero
        /// filtering, unlike PackageModel. A null model gives null.
        /// </summary>
        protected ExpenseBillEntity MapperModel(WholeIndexModelExpense model)
        {
            if (model != null)
            {
                var item = mapper.Map<ExpenseBillEntity>(model, new MapperconfigExpression(ex => ex.CreateAutoAttributeMaps(typeof(ExpenseBillEntity))));
                var uid = mapper.Map<UserDefineBillIndexEntity>(model, new MapperconfigExpression(ex => ex.CreateAutoAttributeMaps(typeof(UserDefineBillIndexEntity))));

                var details = new List<ExpenseBillDetailEntity>();
                foreach (var el in model.list)
                {
                    var p = mapper.Map<ExpenseBillDetailEntity>(el, new MapperconfigExpression(ex => ex.CreateAutoAttributeMaps(typeof(ExpenseBillDetailEntity))));
                    details.Add(p);
                }
                var userDetails = new List<UserDefineBillDetailEntity>();
                foreach (var el in model.list)
                {
                    var p = mapper.Map<UserDefineBillDetailEntity>(el, new MapperconfigExpression(ex => ex.CreateAutoAttributeMaps(typeof(UserDefineBillDetailEntity))));
                    userDetails.Add(p);
                }
                var multAType = new List<ATypeDetailEntity>();
                foreach (var el in model.MultATypeList)
                {
                    var p = mapper.Map<ATypeDetailEntity>(el, new MapperconfigExpression(ex => ex.CreateAutoAttributeMaps(typeof(ATypeDetailEntity))));
                    multAType.Add(p);
                }

                // If the mapper returns null for the header, the mapped collections are discarded
                // and null is returned.
                if (item != null)
                {
                    item.Details = details;
                    item.UserDefineDetail = userDetails;
                    item.UserDefineIndex = uid;
                    item.MultAType = multAType;
                }
                return item;
            }
            return null;
        }
    }
}
