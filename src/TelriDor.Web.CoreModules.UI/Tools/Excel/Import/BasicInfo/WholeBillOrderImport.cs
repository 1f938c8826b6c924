/*
 * Two steps bring a sheet in. LoadVerify prepares and checks the rows: CopyDataTable gives
 * continuation rows their bill's header, CheckUserDefine flags missing required user fields, then
 * DataPreCheckWhole runs. SaveExcelData groups the rows into bills with GetDataFromTable, runs
 * CheckIndexInfo, CheckFeeShare, CheckAccount and CheckBillInfo on each bill in that order, and
 * stops at the first ErrMsg. It then hands every bill, including those with errors, to the import
 * manager. The checks share the IDbContext that SaveExcelData opens, and they share configInfo,
 * which CheckBillInfo updates for each bill. CheckIndexInfo must run first because it builds the
 * Dto and the lists that the later checks fill.
 */
using Galbenia.AutoMappers;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.Import.Model.WholeInfo;
using TelriDor.Web.Core.Import.WholeBillImport;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo.WholeModel;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DbType = System.Data.DbType;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    /// <summary>
    /// 订单、进货单、销售单及退货单整单导入 (sale and purchase orders 300/301, purchase bills 34, sale bills 11,
    /// purchase returns 6, sale returns 45): consecutive rows with the same header make one bill; the bill's
    /// fee share and settlement accounts stand in the last columns of its rows. The header, the fee share, the
    /// accounts and each row are checked by the whole-bill procedures, then the bills go to the bill's
    /// import provider (WholeBillType's name) through IWholeBillImportManager.
    /// </summary>
    public class WholeBillOrderImport : BaseExcelTransfer, IExcelTransfer
    {
        /// <summary>
        /// The leading header columns (date, code, partner, handler): a bill's first row fills them all, its
        /// next rows leave them and the rest of the header blank and take the row above's header.
        /// </summary>
        private const int KeyColumns = 4;

        private int billmodel;
        private int infomodel;
        private bool isPtypeUserCode;
        private bool isPtypeEntrycode;
        private ICreateMapper mapper;

        /// <summary>
        /// Shared with every ProcProcess this class creates; CheckBillInfo writes the current
        /// bill's Rate and CID into it before building its own ProcProcess.
        /// </summary>
        public ConfigInfo configInfo { get; set; }
        /// <summary>
        /// Replaced by CheckIndexInfo and again by CheckBillInfo on each bill, so it always wraps
        /// the current IDbContext.
        /// </summary>
        public ProcProcess proc { get; set; }

        public WholeBillOrderImport(string connectionString, int billmodel, int infomodel, int salemodel, bool isPtypeUserCode, bool isPtypeEntrycode, string configModule = "-1")
            : base(connectionString, configModule)
        {
            configInfo = new ConfigInfo();
            configInfo.billtype = (ExcelType)billmodel;
            configInfo.Bybtypemulticode = isPtypeUserCode;
            configInfo.Bybtypeentrycode = isPtypeEntrycode;
            // salemodel is stored only here, as the price selection used by the ProcProcess
            // calculations.
            configInfo.PriceSelect = (PriceSelect)salemodel;
            this.billmodel = billmodel;
            this.infomodel = infomodel;
            this.isPtypeUserCode = isPtypeUserCode;
            this.isPtypeEntrycode = isPtypeEntrycode;
            mapper = Manger.Resolve<ICreateMapper>();
        }

        public void AfterLoad()
        {
        }

        public List<IHashObject> LoadVerify(DataTable excelData, List<Column> columns)
        {
            // The header must be copied into continuation rows before CheckUserDefine runs,
            // because a required header field is checked in every row and would otherwise fail on
            // rows that leave it blank.
            DataTable t = CopyDataTable(excelData, columns);
            CheckUserDefine(t, columns);
            t = DataPreCheckWhole(t, columns);
            return ExcelDataConvert.DataTabelToList(t);
        }

        /// <summary>
        /// A required, displayed user field of the bill's header (表头) or rows (表体) must have a value in
        /// every row.
        /// </summary>
        public void CheckUserDefine(DataTable excelData, List<Column> columns)
        {
            // The context exists only for this method and is disposed when the using block ends.
            using (IDbContext = DbContextFacotry.Create())
            {
                string sql = @"select ud.DefaultName AS ColumnName, ud.IsMustInput, ud.IsDisplay from Sys_Column_UserDefine ud
                            inner join Sys_Column_ConfigMoudle ccm on ud.ConfigModuleID=ccm.ConfigModuleID
                            WHERE ccm.BillType =@billType AND ccm.DetailPart=@part";
                // part 0 reads the header's user fields and part 1 the detail's; a detail field
                // named X is looked up under the caption "表体X".
                for (int part = 0; part < 2; part++)
                {
                    string prefix = part == 0 ? "" : "表体";
                    var defines = IDbContext.Query<UserDefineColumn>(sql, new SqlDbParameters() { { "@billType", billmodel }, { "@part", part } })
                        .Where(t => t.IsMustInput && t.IsDisplay).ToList();
                    foreach (DataRow row in excelData.Rows)
                    {
                        foreach (var define in defines)
                        {
                            var col = columns.Find(t => t.Caption == prefix + define.ColumnName);
                            // A required field with no matching column counts as empty, so that
                            // field flags every row; each failing field overwrites ErrMsg, so a
                            // row keeps the message of the last field found.
                            if (col == null || string.IsNullOrEmpty(row[col.DataField].ToString()))
                            {
                                row["ErrMsg"] = (part == 0 ? "表头自定义：" : "表体自定义：") + prefix + define.ColumnName + "为必填项!";
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 保存数据: one result a sheet row, numbered in the order of the rows
        /// </summary>
        public List<ResultData> SaveExcelData(List<IHashObject> excelData)
        {
            List<WholeIndexModel> modelList = GetDataFromTable(excelData);
            List<WholeIndexModelDto> wholeList = new List<WholeIndexModelDto>();
            List<ResultData> result = null;
            try
            {
                // Opened here and kept open through Save, because every check and the import
                // manager use this same context; finally closes it on both success and failure.
                IDbContext = DbContextFacotry.Create();
                foreach (var item in modelList)
                {
                    // Default result for a bill that already carries an error from reading or
                    // preparation; it goes on to the manager with that error, and a null DetailNum
                    // counts as 1 row.
                    var arg = new WholeIndexModelDto() { ErrMsg = item.ErrMsg, ErrNum = item.ErrNum, DetailNum = item.DetailNum ?? 1 };
                    if (string.IsNullOrEmpty(item.ErrMsg))
                    {
                        // arg is replaced by the header result; each later check runs only while
                        // ErrMsg is still empty.
                        arg = CheckIndexInfo(item);
                        if (string.IsNullOrEmpty(arg.ErrMsg))
                        {
                            CheckFeeShare(arg, item);
                        }
                        if (string.IsNullOrEmpty(arg.ErrMsg))
                        {
                            CheckAccount(arg, item);
                        }
                        if (string.IsNullOrEmpty(arg.ErrMsg))
                        {
                            CheckBillInfo(arg, item);
                        }
                    }
                    wholeList.Add(arg);
                }

                var wholeBillImportManager = Manger.Resolve<IWholeBillImportManager>();
                // InstallName is the WholeBillType name of billmodel, which selects the provider;
                // passing dbContext lets it work on the same context the checks used.
                wholeBillImportManager.Initialize(new WholeBillImportManagerConfiguration()
                {
                    ConnectionString = connectionString,
                    OperatorID = SessionManager.EID,
                    InstallName = ((WholeBillType)billmodel).ToString(),
                    RandomID = string.Empty,
                    dbContext = IDbContext
                });
                result = wholeBillImportManager.Save(wholeList);
                // RowID numbers the results from 0 in the order Save returns them.
                int rowIndex = 0;
                result.ForEach(t => t.RowID = rowIndex++);
            }
            catch (Exception ex)
            {
                IocInstance.Log.Info("test:" + ex.Message);
                throw;
            }
            finally
            {
                IDbContext?.Close();
                IDbContext?.Dispose();
            }
            return result;
        }

        /// <summary>
        /// 校验表头 (GP_WholeBillCheck): the partners, handler, department, warehouse and currency by name
        /// </summary>
        public WholeIndexModelDto CheckIndexInfo(WholeIndexModel item)
        {
            // Header fields and then the header's user fields are mapped onto the same input
            // model, so one procedure call checks both.
            var paraIn = mapper.Map<ProcParamInModel>(item, e => e.CreateAutoAttributeMaps(typeof(ProcParamInModel)));
            paraIn = mapper.Map(item.UserDefineIndex, paraIn, e => e.CreateAutoAttributeMaps(typeof(ProcParamInModel)));
            paraIn.BillType = (BillType)billmodel;
            paraIn.InfoModel = infomodel;
            var paraOut = new ProcParamOutModel();
            proc = new ProcProcess(IDbContext, configInfo);
            proc.ExceProc(paraIn, paraOut, "GP_WholeBillCheck");
            if (!string.IsNullOrEmpty(paraOut.ErrMsg))
            {
                // On error a bare Dto is returned with no Details or lists; SaveExcelData sees
                // ErrMsg and skips the other checks.
                return new WholeIndexModelDto() { DetailNum = item.DetailNum.Value, ErrNum = item.ErrNum, ErrMsg = paraOut.ErrMsg };
            }
            // The procedure's resolved values fill the Dto first; the sheet's values from item are
            // mapped over them below.
            var arg = mapper.Map<WholeIndexModelDto>(paraOut, e => e.CreateAutoAttributeMaps(typeof(WholeIndexModelDto)));
            arg.UserDefineIndex = mapper.Map<WholeUserDefineIndexDto>(paraOut, e => e.CreateAutoAttributeMaps(typeof(WholeUserDefineIndexDto)));
            arg.Details = new List<WholeBillModelDto>();
            arg.UserDefineDetail = new List<WholeUserDefineIndexDto>();
            // The element maps let item's Details and UserDefineDetail lists fill arg's, one entry
            // per row; CheckBillInfo indexes these lists by row, so it relies on this mapping.
            mapper.Map(item, arg, ex =>
            {
                ex.CreateMap<WholeBillModel, WholeBillModelDto>();
                ex.CreateMap<WholeUserDefineIndex, WholeUserDefineIndexDto>();
                ex.CreateMap<WholeAccount, WholeImportAccount>();
            });
            mapper.Map(item.UserDefineIndex, arg.UserDefineIndex, ex => ex.CreateMap<WholeUserDefineIndex, WholeUserDefineIndexDto>());
            arg.BillType = billmodel;
            arg.DetailNum = item.DetailNum.Value;
            // Empty lists for CheckFeeShare and CheckAccount to fill with checked values,
            // replacing whatever the mapping put there.
            arg.FeeSharelist = new List<WholeFeeShare>();
            arg.MultAType = new List<WholeImportAccount>();
            return arg;
        }

        /// <summary>
        /// 检查费用 (GP_WholeDataFeeCheck): the fee item, the fee's partner and its paying accounts by name
        /// </summary>
        public void CheckFeeShare(WholeIndexModelDto billIndex, WholeIndexModel group)
        {
            // A bill with no fee data passes with an empty FeeSharelist.
            if (group.FeeSharelist.Count == 0)
            {
                return;
            }
            // Only the first share is sent, because GetDataFromTable allows one fee item and one
            // fee partner per bill.
            var share = group.FeeSharelist[0];
            DataTable fees = new DataTable();
            foreach (var col in new[] { "Frowid", "wrowid", "FeeAInfo", "FeeBInfo", "FeePayType", "FeeAccInfo", "NTotalFee" })
            {
                fees.Columns.Add(col);
            }
            // Pay type "代客垫付" is sent as 0 and any other as 1; the paying accounts are joined by
            // commas, so accounts A and B are sent as "A,B".
            fees.Rows.Add(1, 1, share.FeeAInfo, share.FeeBInfo, share.FeePayType == "代客垫付" ? 0 : 1,
                string.Join(",", share.feeaccountlist.Select(t => t.FeeAccInfo)), share.NTotalFee);
            SqlDbParameters paras = new SqlDbParameters();
            paras.Add("@InfoModel", infomodel);
            paras.Add("@BillType", billmodel);
            paras.Add("@TB_WholeFeeShare", fees);
            // A null or empty result leaves the bill with no fee share and no error.
            var tables = IDbContext.ExecuteProcedureEx("GP_WholeDataFeeCheck", paras, IDbContext.Transaction, 3600, CommandType.StoredProcedure, true);
            if (tables == null || tables.Length == 0)
            {
                return;
            }
            foreach (DataRow row in tables[0].Rows)
            {
                // A non-empty first column is an error message; the first one found is stored as
                // the bill's error and ends the fee check.
                var error = row[0].ToString();
                if (!string.IsNullOrEmpty(error))
                {
                    billIndex.ErrMsg = error;
                    return;
                }
                var feeshare = ExcelDataConvert.DataRowConvertEntity<WholeFeeShare>(row);
                // Pay type and the account list come from the sheet, not from the procedure row.
                feeshare.FeePayType = share.FeePayType;
                feeshare.feeaccountlist = share.feeaccountlist;
                // FeePayAID: the paying accounts' ids, in the order of feeaccountlist
                string[] payAIDs = row["FeePayAID"].ToString().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                // Ids are matched to accounts by position, and surplus ids or accounts are
                // ignored; for example, "12,15" with two accounts gives ids 12 and 15, and an id
                // that does not parse leaves that account's FeePayAID as it was.
                for (int j = 0; j < payAIDs.Length && j < feeshare.feeaccountlist.Count; j++)
                {
                    if (int.TryParse(payAIDs[j], out int payid))
                    {
                        feeshare.feeaccountlist[j].FeePayAID = payid;
                    }
                }
                billIndex.FeeSharelist.Add(feeshare);
            }
        }

        /// <summary>
        /// 检查结算账户 (GP_WholeAccountCheck): each account once, with an amount above 0
        /// </summary>
        public void CheckAccount(WholeIndexModelDto billIndex, WholeIndexModel group)
        {
            for (int i = 0; i < group.MultAType.Count; i++)
            {
                var account = group.MultAType[i];
                // Row numbers in messages start at 1, so a blank first account gives "表尾第1行：…".
                if (string.IsNullOrEmpty(account.AFullName) || (account.NTotalInMoney ?? 0) <= decimal.Zero)
                {
                    billIndex.ErrMsg = string.Format("表尾第{0}行：结算账户不能为空，结算金额必须大于0", i + 1);
                    return;
                }
                // Only earlier rows are compared, so the second occurrence of a name is the one
                // reported.
                if (group.MultAType.Take(i).Any(t => t.AFullName == account.AFullName))
                {
                    billIndex.ErrMsg = "多账户不允许重复";
                    return;
                }
                var paras = new SqlDbParameters();
                paras.Add("@BillType", billmodel);
                paras.Add("@AccountInfo", account.AFullName);
                paras.Add("@NMoney", account.NTotalInMoney);
                // Rate and calcType come from the header result of CheckIndexInfo.
                paras.Add("@Rate", billIndex.Rate);
                paras.Add("@RateModel", billIndex.calcType);
                paras.Add("@InfoModel", infomodel);
                paras.Add("@ErrMsg", string.Empty, DbType.String, ParameterDirection.Output);
                paras.Add("@aid", 0, DbType.Int32, ParameterDirection.Output);
                // The converted amount is read back as a decimal with precision 28 and scale 8.
                paras.Add("@money", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
                IDbContext.Execute("GP_WholeAccountCheck", paras, IDbContext.Transaction, null, CommandType.StoredProcedure);
                string errMsg = paras.Get<string>("@ErrMsg");
                if (!string.IsNullOrEmpty(errMsg))
                {
                    billIndex.ErrMsg = "表尾第" + (i + 1) + "行" + errMsg;
                    return;
                }
                // DetailId counts from 1 in sheet order; NTotalInMoney keeps the sheet's amount
                // and TotalInMoney takes the procedure's @money.
                billIndex.MultAType.Add(new WholeImportAccount()
                {
                    DetailId = i + 1,
                    AID = paras.Get<int>("@aid"),
                    AFullName = account.AFullName,
                    NTotalInMoney = account.NTotalInMoney.Value,
                    TotalInMoney = paras.Get<decimal>("@money")
                });
            }
            // IfMulAccount is set only for two or more accounts; with one account its AID becomes
            // the header's AID, and with none the header AID from the mapping stays.
            billIndex.IfMulAccount = billIndex.MultAType.Count > 1;
            if (billIndex.MultAType.Count == 1)
            {
                billIndex.AID = billIndex.MultAType[0].AID;
            }
        }

        /// <summary>
        /// 校验单据表体: each row's warehouse, cargo, product, free item and unit by name, then its quantity,
        /// price and amounts, serials and batch; the first bad row stops the bill
        /// </summary>
        public void CheckBillInfo(WholeIndexModelDto billIndex, WholeIndexModel group)
        {
            // configInfo is shared, so each bill must set its own rate and CID before the new
            // ProcProcess reads them.
            configInfo.Rate = billIndex.Rate;
            configInfo.CID = billIndex.CID.Value;
            proc = new ProcProcess(IDbContext, configInfo);
            bool mulStock = MulStockSetting.GetIsMulStock((BillType)billmodel);
            for (int i = 0; i < group.Details.Count; i++)
            {
                WholeBillModel detail = group.Details[i];
                // The Dto rows and user fields were built by CheckIndexInfo in the same order as
                // group.Details, so index i addresses the same sheet row in all four lists.
                WholeBillModelDto detailModel = billIndex.Details[i];
                detailModel.BillType = (BillType)billmodel;
                var userdefine = billIndex.UserDefineDetail[i];
                // a row takes the header's warehouse unless the bill keeps several warehouses and the row names one
                if (!mulStock || string.IsNullOrEmpty(detail.KtypeInfo))
                {
                    detail.KtypeInfo = group.KtypeInfo;
                }
                var param = mapper.Map<ProcParamInBillModel>(detail, ex => ex.CreateAutoAttributeMaps(typeof(ProcParamInBillModel)));
                mapper.Map(group.UserDefineDetail[i], param, ex => ex.CreateAutoAttributeMaps(typeof(ProcParamInBillModel)));
                param.BillType = (BillType)billmodel;
                param.InfoModel = infomodel;
                param.isPtypeUserCode = isPtypeUserCode;
                param.isPtypeEntrycode = isPtypeEntrycode;
                // A missing DealBID is sent as 0.
                param.BID = billIndex.DealBID ?? 0;
                var arg = new ProcParamOutBillModel();
                proc.ExceProc(param, arg, "GP_BuyRequestOrAskResponsePriceBillCheck");
                string err = arg.ErrMsg;
                if (string.IsNullOrEmpty(err))
                {
                    // the procedure's ids first, then the sheet's values
                    mapper.Map(arg, detailModel, ex => ex.CreateAutoAttributeMaps(typeof(WholeBillModelDto)));
                    mapper.Map(arg, userdefine, ex => ex.CreateAutoAttributeMaps(typeof(WholeUserDefineIndexDto)));
                    mapper.Map(detail, detailModel, ex => ex.CreateAutoAttributeMaps(typeof(WholeBillModelDto)));
                    mapper.Map(group.UserDefineDetail[i], userdefine, ex => ex.CreateAutoAttributeMaps(typeof(WholeUserDefineIndexDto)));
                    detailModel.Rate = billIndex.Rate;
                    // "赠品" zeroes the row's amounts, a blank value computes them, and any other
                    // value is an error.
                    if (detail.IsgiftInfo == "赠品")
                    {
                        err = proc.ZeroDetailCurrency(detailModel);
                        detailModel.IsGift = true;
                    }
                    else if (string.IsNullOrEmpty(detail.IsgiftInfo))
                    {
                        err = proc.CalculationDetailCurrency(detailModel);
                        detailModel.IsGift = false;
                    }
                    else
                    {
                        err = "状态为赠品或者为空";
                    }
                }
                if (!string.IsNullOrEmpty(err))
                {
                    // The message counts rows from 1, but ErrNum is stored from 0, so the third
                    // row gives "第3行" and ErrNum 2.
                    billIndex.ErrMsg = string.Format("明细表中第{0}行表体信息错误：", i + 1) + err;
                    billIndex.ErrNum = i;
                    return;
                }
                // Runs only for rows that passed, once each, before the next row.
                proc.GoodsNumDetail(detailModel);
            }
            // Serial numbers are checked across all rows together once every row has passed.
            string message = proc.CheckBillSerio(billIndex.Details);
            if (!string.IsNullOrEmpty(message))
            {
                billIndex.ErrMsg = message;
                return;
            }
            // the header's tax and discount are the first row's
            billIndex.Tax = billIndex.Details.Count > 0 ? billIndex.Details[0].Tax : 0;
            billIndex.Discount = billIndex.Details.Count > 0 ? billIndex.Details[0].Discount : 1;
            // Totals sum the taxed amount, the amount and the quantity over all rows.
            billIndex.NTotalMoney = billIndex.Details.Sum(it => it.NTaxTotal);
            billIndex.TotalMoney = billIndex.Details.Sum(it => it.TaxTotal);
            billIndex.TotalQty = billIndex.Details.Sum(it => it.Qty);
        }

        /// <summary>
        /// 将导入行数据转化List&lt;Model&gt;: adjacent rows whose headers are equal make one bill
        /// </summary>
        public List<WholeIndexModel> GetDataFromTable(List<IHashObject> excellist)
        {
            List<WholeIndexModel> list = new List<WholeIndexModel>();
            // Counts the rows of the current bill; it restarts at 1 for each new bill and after an
            // unreadable row.
            int detailNum = 1;
            for (int i = 0; i < excellist.Count; i++)
            {
                WholeIndexModel index;
                WholeBillModel model;
                WholeUserDefineIndex userDefine;
                WholeFeeShare share;
                WholeFeeAccount feeAccount;
                WholeAccount account;
                try
                {
                    // The same sheet row is read into each model, the header, user fields, detail,
                    // fee share, fee account and settlement account, and one failure in any of
                    // these makes the whole row unreadable.
                    index = ExcelDataConvert.HashObjectToModel<WholeIndexModel>(excellist[i], false);
                    index.UserDefineIndex = ExcelDataConvert.HashObjectToModel<WholeUserDefineIndex>(excellist[i], false);
                    index.Details = new List<WholeBillModel>();
                    index.UserDefineDetail = new List<WholeUserDefineIndex>();
                    index.FeeSharelist = new List<WholeFeeShare>();
                    index.MultAType = new List<WholeAccount>();
                    model = ExcelDataConvert.HashObjectToModel<WholeBillModel>(excellist[i], true);
                    userDefine = ExcelDataConvert.HashObjectToModel<WholeUserDefineIndex>(excellist[i], true);
                    share = ExcelDataConvert.HashObjectToModel<WholeFeeShare>(excellist[i], false);
                    feeAccount = ExcelDataConvert.HashObjectToModel<WholeFeeAccount>(excellist[i], true);
                    account = ExcelDataConvert.HashObjectToModel<WholeAccount>(excellist[i], false);
                }
                catch (Exception ex)
                {
                    // a row that can't be read is a bill of its own, holding the error
                    list.Add(new WholeIndexModel() { ErrMsg = ex.Message, ErrNum = 0, DetailNum = 1 });
                    // The error bill has null Details, which the check below requires to be
                    // non-null, so a following row always starts a new bill.
                    detailNum = 1;
                    continue;
                }
                var last = list.LastOrDefault();
                // Only the last bill is compared, so equal headers separated by a different bill
                // produce two bills.
                if (last != null && last.Details != null && ExcelDataConvert.ModelEqualModel(index, last) && ExcelDataConvert.ModelEqualModel(index.UserDefineIndex, last.UserDefineIndex))
                {
                    detailNum++;
                    // the bill keeps its first row error, and the row it stands on (ErrNum, from 0)
                    if (string.IsNullOrEmpty(last.ErrMsg) && !string.IsNullOrEmpty(index.ErrMsg))
                    {
                        last.ErrMsg = index.ErrMsg;
                        // ErrNum is the bill's row from 0; an error on its third row gives ErrNum
                        // 2.
                        last.ErrNum = detailNum - 1;
                    }
                    // Later steps add to the existing bill, not to the new index read from this
                    // row.
                    index = last;
                }
                else
                {
                    detailNum = 1;
                    // A new bill keeps its first row's own ErrMsg, if any, with ErrNum 0.
                    index.ErrNum = 0;
                    list.Add(index);
                }
                // After the last row is added, DetailNum equals the bill's row count.
                index.DetailNum = detailNum;
                index.Details.Add(model);
                index.UserDefineDetail.Add(userDefine);
                // one fee item and one fee partner a bill; its paying accounts, one a row
                if (!string.IsNullOrEmpty(share.FeeAInfo) || !string.IsNullOrEmpty(share.FeeBInfo) || share.NTotalFee != 0)
                {
                    // The first row with fee data sets the bill's share, and any later fee data
                    // must match it exactly; rows with no fee data are skipped.
                    var first = index.FeeSharelist.FirstOrDefault();
                    if (first == null)
                    {
                        share.feeaccountlist = new List<WholeFeeAccount>();
                        index.FeeSharelist.Add(share);
                    }
                    else if (first.FeePayType != share.FeePayType || first.FeeAInfo != share.FeeAInfo || first.FeeBInfo != share.FeeBInfo || first.NTotalFee != share.NTotalFee)
                    {
                        SetError(index, "整单导入只能支持单个费用项目和单个费用结算单位");
                    }
                }
                if (!string.IsNullOrEmpty(feeAccount.FeeAccInfo))
                {
                    // A paying account must follow fee data on its own row or on an earlier row of
                    // the same bill.
                    if (index.FeeSharelist.Count == 0)
                    {
                        SetError(index, "费用支付账户没有对应的费用项目");
                    }
                    else
                    {
                        index.FeeSharelist[0].feeaccountlist.Add(feeAccount);
                    }
                }
                // An account row is kept if it has a name or an amount, so a nameless amount
                // reaches CheckAccount and fails there.
                if (!string.IsNullOrEmpty(account.AFullName) || account.NTotalInMoney != null)
                {
                    index.MultAType.Add(account);
                }
            }
            return list;
        }

        /// <summary>
        /// Keeps the first error; later messages are dropped.
        /// </summary>
        private static void SetError(WholeIndexModel index, string message)
        {
            if (string.IsNullOrEmpty(index.ErrMsg))
            {
                index.ErrMsg = message;
            }
        }

        /// <summary>
        /// 预先处理DataTable: a row whose leading header columns are all blank (and the rest of its header too)
        /// takes the header of the row above, which puts it in the same bill
        /// </summary>
        public DataTable CopyDataTable(DataTable t, List<Column> columns)
        {
            // Unused columns are blanked first, so they can neither stop a header copy nor be
            // copied.
            UpdateData(t);
            // The header runs from column 0 up to the first detail column, PtypeInfo.
            int headColumns = columns.FindIndex(c => c.DataField == "PtypeInfo");
            for (int i = 0; i < t.Rows.Count; i++)
            {
                DataRow row = t.Rows[i];
                // Collects the indexes of the blank key columns; a row with all of them filled is
                // a new bill's first row.
                var blanks = Enumerable.Range(0, KeyColumns).Where(m => string.IsNullOrEmpty(row[m].ToString().Trim())).ToList();
                if (blanks.Count == 0)
                {
                    continue;
                }
                // Rows are processed top down, so a row above that erred cannot lend its header,
                // and the first row has nothing to copy from.
                if (i == 0 || !string.IsNullOrEmpty(t.Rows[i - 1]["ErrMsg"].ToString()))
                {
                    // The message names the first blank key column's caption.
                    row["ErrMsg"] = i == 0 ? string.Format("第一行整单导入{0}不能为空", columns[blanks[0]].Caption) : "上一行数据不完整不能复制";
                }
                else if (blanks.Count < KeyColumns || Enumerable.Range(KeyColumns, headColumns - KeyColumns).Any(m => !string.IsNullOrEmpty(row[m].ToString().Trim())))
                {
                    row["ErrMsg"] = "每行的表头或全填或全不填";
                }
                else
                {
                    // The row above has already been filled, so a run of continuation rows all
                    // take the first row's header; for example, row 2 copies row 1 and row 3
                    // copies row 2.
                    for (int m = 0; m < headColumns; m++)
                    {
                        row[m] = t.Rows[i - 1][m];
                    }
                }
            }
            return t;
        }

        /// <summary>
        /// The columns of the functions the account doesn't use are left out of the import.
        /// </summary>
        public void UpdateData(DataTable t)
        {
            // Each disabled setting blanks its column in every row: BtypeInfo, ItemInfo or
            // GoodsNumber.
            foreach (DataRow row in t.Rows)
            {
                if (!UserConfigSetting.UsedThirdPartyPay)
                {
                    row["BtypeInfo"] = "";
                }
                if (!UserConfigSetting.IsFreeItem)
                {
                    row["ItemInfo"] = "";
                }
                if (!UserConfigSetting.IfUseGoodsNumber)
                {
                    row["GoodsNumber"] = "";
                }
            }
        }
    }
}
