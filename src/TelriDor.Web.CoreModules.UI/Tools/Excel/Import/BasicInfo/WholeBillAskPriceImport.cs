/*
 * Validates and saves an Excel import of whole bills, where each bill has header columns repeated
 * over one or more detail rows, for the bill type given to the constructor. LoadVerify runs first
 * on the raw sheet: CopyDataTable blanks switched-off columns and fills rows with empty header
 * cells from the row above, then CheckUserDefine flags required custom columns and
 * DataPreCheckWhole runs before the table becomes a list of hash objects. SaveExcelData takes that
 * list back and calls GetDataFromTable to group consecutive rows with equal header values into one
 * bill. Each bill without errors is checked by stored procedures for its header and fee share, and
 * then detail by detail in CheckBillInfo. Errors are kept as ErrMsg and ErrNum on each bill's
 * result, so a failed check moves on to the next bill, and every result goes to the whole-bill
 * import manager. The shared IDbContext field is opened in SaveExcelData, used by every
 * ProcProcess and by the manager, and closed in its finally block.
 */
using AutoMapper;
using Galbenia;
using Galbenia.AutoMappers;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.Import.Model.WholeInfo;
using TelriDor.Web.Core.Import.WholeBillImport;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo.WholeModel;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    /// <summary>
    /// Implements the Excel transfer contract for whole-bill imports: LoadVerify prepares and
    /// checks the sheet, and SaveExcelData groups, checks and saves the rows it returns.
    /// </summary>
    public class WholeBillAskPriceImport : BaseExcelTransfer, IExcelTransfer
    {
        public void test()
        {
        }

        /// <summary>
        /// Raw bill-type number, cast to ExcelType, BillType and WholeBillType as needed, and also
        /// compared directly against a literal in GetDataFromTable.
        /// </summary>
        private int billmodel { get; set; }
        /// <summary>
        /// Resolved once in the constructor; every Map call passes its own configuration lambda, so
        /// the map rules are defined at each call site.
        /// </summary>
        private ICreateMapper mapper { get; set; }

        /// <summary>
        /// Built in the constructor, but CheckBillInfo overwrites Rate and CID for each bill, so it
        /// holds the values of the most recently checked bill.
        /// </summary>
        public ConfigInfo configInfo { get; set; }

        /// <summary>
        /// Replaced with a new ProcProcess for every bill and again in CheckBillInfo, always over
        /// the shared IDbContext and configInfo.
        /// </summary>
        public ProcProcess proc { get; set; }
        private int infomodel;
        private int salemodel;
        bool isPtypeUserCode;
        bool isPtypeEntrycode;
        /// <summary>
        /// The user-code and entry-code flags are stored twice: in configInfo for ProcProcess, and
        /// in fields because CheckBillInfo copies them onto each detail's procedure parameters.
        /// </summary>
        public WholeBillAskPriceImport(string connectionString, int billmodel, int infomodel, int salemodel, bool isPtypeUserCode, bool isPtypeEntrycode, string configModule = "-1") : base(connectionString, configModule)
        {
            configInfo = new ConfigInfo();
            configInfo.billtype = (ExcelType)billmodel;
            configInfo.Bybtypemulticode = isPtypeUserCode;
            configInfo.Bybtypeentrycode = isPtypeEntrycode;
            configInfo.PriceSelect = (PriceSelect)salemodel;
            this.infomodel = infomodel;
            this.salemodel = salemodel;
            this.isPtypeUserCode = isPtypeUserCode;
            this.isPtypeEntrycode = isPtypeEntrycode;
            this.billmodel = billmodel;
            this.mapper = Manger.Resolve<ICreateMapper>();
        }

        public void AfterLoad()
        {

        }

        /// <summary>
        /// The order matters: row copying runs first so that rows filled from the row above are
        /// also checked for required custom columns.
        /// </summary>
        public List<IHashObject> LoadVerify(DataTable excelData, List<Column> columns)
        {
            DataTable data = CopyDataTable(excelData, columns);
            CheckUserDefine(data, columns);
            data = DataPreCheckWhole(data, columns);
            return ExcelDataConvert.DataTabelToList(data);
        }

        /// <summary>
        /// Loads the custom column definitions for this bill type, once for the header (DetailPart
        /// 0) and once for the body (DetailPart 1), and checks every row against them. Body columns
        /// appear in the sheet with the caption prefix 表体 before their default name.
        /// </summary>
        public void CheckUserDefine(DataTable excelData, List<Column> columns)
        {
            List<UserDefineColumn> userdefindindexlist = new List<UserDefineColumn> { };
            List<UserDefineColumn> userdefindbodylist = new List<UserDefineColumn> { };
            // The new context is also stored in the inherited IDbContext field, and the queries
            // below go through that field.
            using (IDbContext dbContext = IDbContext = DbContextFacotry.Create())
            {
                string strSql = @"select ud.ColumnID ,
                            ud.UserDefineColumnName AS DataFieldName ,
                            ud.UserDefineColumnName ,
                            ud.DefaultName AS ColumnName ,
                            ud.IsMustInput,ud.IsDisplay  from Sys_Column_UserDefine ud inner join Sys_Column_ConfigMoudle ccm on ud.ConfigModuleID=ccm.ConfigModuleID 
                            WHERE ccm.BillType =@billType AND ccm.DetailPart=0";
                SqlDbParameters paras = new SqlDbParameters();
                paras.Add("@billType", billmodel);
                // The same parameter set, holding only @billType, is reused for the body query
                // below.
                userdefindindexlist = IDbContext.Query<UserDefineColumn>(strSql, paras).ToList();
                strSql = @"select ud.ColumnID ,
                            ud.UserDefineColumnName AS DataFieldName ,
                            ud.UserDefineColumnName ,
                            ud.DefaultName AS ColumnName ,
                            ud.IsMustInput,ud.IsDisplay  from Sys_Column_UserDefine ud inner join Sys_Column_ConfigMoudle ccm on ud.ConfigModuleID=ccm.ConfigModuleID 
                            WHERE ccm.BillType =@billType AND ccm.DetailPart=1";
                userdefindbodylist = IDbContext.Query<UserDefineColumn>(strSql, paras).ToList();
                foreach (DataRow item in excelData.Rows)
                {
                    foreach (var index in userdefindindexlist.Where(t => t.IsMustInput && t.IsDisplay))
                    {
                        // Assumes every required, displayed custom column has a sheet column whose
                        // caption equals its default name.
                        var value = columns.Find(t => t.Caption == index.ColumnName);
                        if (string.IsNullOrEmpty(item[value.DataField].ToString()))
                        {
                            // A later failing column on the same row overwrites this message, so
                            // only the last failure per row is kept.
                            item["ErrMsg"] = "表头自定义：" + value.Caption + "为必填项!";
                        }
                    }
                    foreach (var bill in userdefindbodylist.Where(t => t.IsMustInput && t.IsDisplay))
                    {
                        var value = columns.Find(t => t.Caption == "表体" + bill.ColumnName);
                        if (string.IsNullOrEmpty(item[value.DataField].ToString()))
                        {
                            item["ErrMsg"] = "表体自定义：" + value.Caption + "为必填项!";
                        }
                    }
                    // Custom columns that are not shown for this bill type are cleared, with DBNull
                    // for decimal columns and an empty string for others, so hidden fields are not
                    // imported.
                    foreach (var col in columns.Where(t => t.IsUserDefine))
                    {
                        var index = userdefindindexlist.Where(t => t.IsDisplay);

                        var bill = userdefindbodylist.Where(t => t.IsDisplay);
                        // A custom column is kept if its caption matches a displayed header
                        // column, or a displayed body column with the body prefix added.
                        if (index.FirstOrDefault(t => t.ColumnName == col.Caption) == null && bill.FirstOrDefault(t => "表体" + t.ColumnName == col.Caption) == null)
                        {
                            if (col.DataType == "System.Decimal")
                                item[col.DataField] = DBNull.Value;
                            else
                                item[col.DataField] = "";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns one ResultData per bill result, in the order the bills were grouped, each with a
        /// zero-based RowID.
        /// </summary>
        public List<ResultData> SaveExcelData(List<IHashObject> excelData)
        {
            var groputlist = GetDataFromTable(excelData);
            List<ResultData> result = null;
            List<WholeAskResponseIndexModelDto> resultlist = new List<WholeAskResponseIndexModelDto> { };
            try
            {
                //检查表头数据
                IDbContext = DbContextFacotry.Create();
                // Table-valued parameter for GP_WholeDataFeeCheck, emptied and refilled for each
                // bill.
                DataTable Tb_Infos = new DataTable();
                string[] FeeInfoCoumns = { "Frowid", "wrowid", "FeeAInfo", "FeeBInfo", "FeePayType", "FeeAccInfo", "NTotalFee" };
                foreach (var col in FeeInfoCoumns)
                {
                    Tb_Infos.Columns.Add(col);
                }
                // One-based counter that goes up only for bills that reach the checks, not for
                // those already carrying an ErrMsg.
                int wRowIndex = 1;
                foreach (var billIndex in groputlist)
                {

                    if (string.IsNullOrEmpty(billIndex.ErrMsg))
                    {
                        // The Excel header is mapped first and its custom header fields are then
                        // mapped onto the same object, so a single procedure input carries both.
                        var indexproc = mapper.Map<ProcParamInModel>(billIndex, ex =>
                        {
                            ex.CreateAutoAttributeMaps(typeof(ProcParamInModel));
                        });
                        indexproc = mapper.Map(billIndex.UserDefineIndex, indexproc, ex =>
                        {
                            ex.CreateAutoAttributeMaps(typeof(ProcParamInModel));
                        });
                        //检查表头
                        indexproc.BillType = (BillType)billmodel;
                        indexproc.InfoModel = infomodel;
                        ProcParamOutModel outindexproc = new ProcParamOutModel();

                        proc = new ProcProcess(IDbContext, configInfo);
                        #region 检查费用
                        Tb_Infos.Clear();
                        foreach (var item in billIndex.FeeSharelist)
                        {
                            var newrow = Tb_Infos.NewRow();
                            newrow["WRowId"] = wRowIndex;
                            // GetDataFromTable keeps at most one fee share per bill, so this row
                            // is always fee row 1, and the returned frowid minus one points back
                            // at FeeSharelist[0].
                            newrow["Frowid"] = 1;
                            newrow["FeeAInfo"] = item.FeeAInfo;
                            newrow["FeeBInfo"] = item.FeeBInfo;
                            // The pay type is taken from the first share and sent as 0 for 代客垫付
                            // and 1 for anything else.
                            newrow["FeePayType"] = billIndex.FeeSharelist[0].FeePayType == "代客垫付" ? 0 : 1;
                            // Account infos are joined in list order, so the comma-separated
                            // FeePayAID returned by the procedure can be matched back to accounts
                            // by position.
                            newrow["FeeAccInfo"] = string.Join(",", item.feeaccountlist.Select(t => t.FeeAccInfo));
                            newrow["NTotalFee"] = item.NTotalFee;
                            Tb_Infos.Rows.Add(newrow);
                        }
                        wRowIndex++;
                        // The header check fills outindexproc. If it reports an error, the bill
                        // ends with only its error, and the fee table built above is never sent.
                        proc.ExceProc(indexproc, outindexproc, "GP_WholeBillCheck");
                        if (!string.IsNullOrEmpty(outindexproc.ErrMsg))
                        {
                            WholeAskResponseIndexModelDto index = new WholeAskResponseIndexModelDto()
                            {
                                DetailNum = (int)billIndex.DetailNum,
                                ErrNum = billIndex.ErrNum,
                                ErrMsg = outindexproc.ErrMsg,
                            };
                            resultlist.Add(index);
                        }
                        else
                        {
                            //检查多费用
                            SqlDbParameters paras = new SqlDbParameters();
                            paras.Add("@InfoModel", infomodel);
                            paras.Add("@BillType", billmodel);
                            paras.Add("@TB_WholeFeeShare", Tb_Infos);
                            // Runs inside the context's current transaction with a 3600-second
                            // timeout; only the first returned table is read.
                            var tabel = IDbContext.ExecuteProcedureEx("GP_WholeDataFeeCheck", paras, IDbContext.Transaction, 3600, CommandType.StoredProcedure, true);

                            // The response is built from the procedure output first, so fields the
                            // header check resolved are present, and the Excel values are mapped
                            // over it below.
                            WholeAskResponseIndexModelDto nIndex = mapper.Map<WholeAskResponseIndexModelDto>(outindexproc, ex =>
                            {
                                ex.CreateAutoAttributeMaps(typeof(WholeAskResponseIndexModelDto));
                            });
                            nIndex.UserDefineIndex = mapper.Map<WholeAskResponseUserDefineIndexDto>(outindexproc, ex =>
                            {
                                ex.CreateAutoAttributeMaps(typeof(WholeAskResponseUserDefineIndexDto));
                            });
                            nIndex.BillType = billmodel;
                            nIndex.Details = new List<WholeAskResponseBillModelDto>();
                            nIndex.UserDefineDetail = new List<WholeAskResponseUserDefineIndexDto>();
                            // CheckBillInfo indexes nIndex.Details and nIndex.UserDefineDetail in
                            // step with the Excel details, so this map must leave them the same
                            // length as billIndex.Details.
                            mapper.Map(billIndex, nIndex, ex =>
                            {
                                ex.CreateMap<WholeAskResponseIndexModel, WholeAskResponseIndexModelDto>();
                                ex.CreateMap<WholeAskResponseBillModel, WholeAskResponseBillModelDto>();
                                ex.CreateMap<WholeAskResponseUserDefineIndex, WholeAskResponseUserDefineIndexDto>();
                            });
                            mapper.Map(billIndex.UserDefineIndex, nIndex.UserDefineIndex, ex =>
                            {
                                ex.CreateMap<WholeAskResponseUserDefineIndex, WholeAskResponseUserDefineIndexDto>();
                            });
                            nIndex.DetailNum = (int)billIndex.DetailNum;
                            // Any ARType text other than 单一 becomes "1", and 单一 becomes "0".
                            nIndex.ARType = billIndex.ARType.ToString() != "单一" ? "1" : "0";
                            var flg = false;
                            nIndex.FeeSharelist = new List<WholeFeeShare>();
                            if (tabel != null && tabel.Length > 0)
                            {
                                for (int i = 0; i < tabel[0].Rows.Count; i++)
                                {
                                    // A non-empty first column marks an error row: the bill gets
                                    // an error result and the remaining fee rows are skipped.
                                    var error = tabel[0].Rows[i][0].ToString();
                                    if (!string.IsNullOrEmpty(error))
                                    {
                                        WholeAskResponseIndexModelDto index = new WholeAskResponseIndexModelDto()
                                        {
                                            DetailNum = (int)billIndex.DetailNum,
                                            ErrNum = billIndex.ErrNum,
                                            ErrMsg = error,
                                        };
                                        resultlist.Add(index);
                                        flg = true;
                                        break;
                                    }
                                    var feeshare = ExcelDataConvert.DataRowConvertEntity<WholeFeeShare>(tabel[0].Rows[i]);
                                    // The pay type and accounts come from the Excel share that the
                                    // row's one-based frowid points to, since the procedure rows
                                    // do not carry them back.
                                    feeshare.FeePayType = billIndex.FeeSharelist[Convert.ToInt32(tabel[0].Rows[i]["frowid"]) - 1].FeePayType;
                                    feeshare.feeaccountlist = billIndex.FeeSharelist[Convert.ToInt32(tabel[0].Rows[i]["frowid"]) - 1].feeaccountlist;
                                    // Example: "12,,15" splits to ["12","15"], because empty
                                    // entries are dropped, so accounts 0 and 1 get 12 and 15; an
                                    // entry that does not parse leaves that account unchanged.
                                    string[] FeePayAID = tabel[0].Rows[i]["FeePayAID"].ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                    for (int j = 0; j < FeePayAID.Length; j++)
                                    {
                                        int payid = 0;
                                        if (int.TryParse(FeePayAID[j], out payid))
                                        {
                                            feeshare.feeaccountlist[j].FeePayAID = payid;
                                        }
                                    }
                                    nIndex.FeeSharelist.Add(feeshare);
                                }
                            }
                            #endregion
                            // Bills rejected by the fee check are not checked detail by detail and
                            // add only their error result.
                            if (!flg)
                            {
                                //检查表体
                                CheckBillInfo(nIndex, billIndex);
                                resultlist.Add(nIndex);
                            }
                        }
                    }
                    else
                    {
                        // Bills that failed while being grouped go through with their grouping
                        // error; a missing DetailNum is reported as 1.
                        WholeAskResponseIndexModelDto index = new WholeAskResponseIndexModelDto()
                        {
                            ErrMsg = billIndex.ErrMsg,
                            ErrNum = billIndex.ErrNum,
                            DetailNum = billIndex.DetailNum ?? 1,
                        };
                        resultlist.Add(index);
                    }
                }

                var excelImporter = Manger.Resolve<IWholeBillImportManager>();
                WholeBillType wholeBillType = (WholeBillType)billmodel;
                // All results, including error-only ones, go to the manager, which shares this
                // context, uses the session operator and takes the bill type's enum name as its
                // install name.
                excelImporter.Initialize(new WholeBillImportManagerConfiguration()
                {
                    ConnectionString = connectionString,
                    OperatorID = SessionManager.EID,
                    InstallName = wholeBillType.ToString(),
                    RandomID = "",
                    dbContext = IDbContext
                });
                result = excelImporter.Save(resultlist, null);
                // RowIDs are renumbered from 0 in the order the manager returned the results.
                int BillIndex = 0;
                result.ForEach(t =>
                {
                    t.RowID = BillIndex;
                    BillIndex++;
                });
            }
            catch (Exception ex)
            {
                // Logs the message and rethrows; the finally block still closes and disposes the
                // context.
                IocInstance.Log.Info("test:" + ex.Message);
                throw ex;
            }
            finally
            {
                IDbContext.Close();
                IDbContext.Dispose();
            }
            return result;
        }
        /// <summary>
        /// 检查表体信息
        /// </summary>
        /// <param name="billIndex"></param>
        /// <param name="group"></param>
        public void CheckBillInfo(WholeAskResponseIndexModelDto billIndex, WholeAskResponseIndexModel group)
        {

            // The bill's rate and CID are copied into the shared configInfo before ProcProcess is
            // built, so the currency calculations below use this bill's values.
            configInfo.Rate = billIndex.Rate;
            configInfo.CID = billIndex.CID.Value;
            proc = new ProcProcess(IDbContext, configInfo);
            #region 检查表体
            const int EXCHANGTYPE = 1;
            for (int j = 0; j < group.Details.Count; j++)
            {
                var model = group.Details[j];
                var billdetail = billIndex.Details[j];
                billdetail.BillType = (BillType)billIndex.BillType;
                var userdef = billIndex.UserDefineDetail[j];
                var procdetail = mapper.Map<ProcParamInBillModel>(model, ex =>
                {
                    ex.CreateAutoAttributeMaps(typeof(ProcParamInBillModel));
                });
                mapper.Map(group.UserDefineDetail[j], procdetail, ex =>
                {
                    ex.CreateAutoAttributeMaps(typeof(ProcParamInBillModel));
                });
                procdetail.BillType = (BillType)billmodel;
                procdetail.InfoModel = infomodel;
                procdetail.isPtypeUserCode = isPtypeUserCode;
                procdetail.isPtypeEntrycode = isPtypeEntrycode;
                procdetail.BID = billIndex.DealBID.Value;
                // The header's warehouse is used unless multi-stock is enabled for this bill type
                // and the detail names its own; for example, with multi-stock off, a detail
                // warehouse is replaced by the header's.
                if (!(Config.MulStockSetting.GetIsMulStock((BillType)billmodel) && !string.IsNullOrEmpty(procdetail.KtypeInfo)))
                {
                    procdetail.KtypeInfo = group.KtypeInfo;
                }
                ProcParamOutBillModel outdetail = new ProcParamOutBillModel();
                proc.ExceProc(procdetail, outdetail, "GP_BuyRequestOrAskResponsePriceBillCheck");
                if (!string.IsNullOrEmpty(outdetail.ErrMsg))
                {
                    // The message uses the one-based row number, while ErrNum gets the zero-based
                    // index j.
                    billIndex.ErrMsg = $"明细表中第{j + 1}行表体信息错误：" + outdetail.ErrMsg;
                    billIndex.ErrNum = j;
                    return;
                }
                // Procedure output is mapped first and the Excel values after it, so for members
                // both maps set, the Excel value is the one left.
                mapper.Map(outdetail, billdetail, ex =>
                {
                    ex.CreateAutoAttributeMaps(typeof(WholeAskResponseBillModelDto));
                });
                mapper.Map(outdetail, userdef, ex =>
                {
                    ex.CreateAutoAttributeMaps(typeof(WholeAskResponseUserDefineIndexDto));
                });
                mapper.Map(model, billdetail, ex =>
                {
                    ex.CreateAutoAttributeMaps(typeof(WholeAskResponseBillModelDto));
                });
                mapper.Map(group.UserDefineDetail[j], userdef, ex =>
                {
                    ex.CreateAutoAttributeMaps(typeof(WholeAskResponseUserDefineIndexDto));
                });
                billdetail.Rate = billIndex.Rate;
                // One-based row index within the bill.
                billdetail.__RowIndex = j + 1;
                // Only two gift states are accepted: 赠品 zeroes the money fields through
                // ZeroDetailCurrency, an empty value calculates them through
                // CalculationDetailCurrency, and any other text is an error.
                if (model.IsgiftInfo == "赠品")
                {
                    var error = proc.ZeroDetailCurrency(billdetail);
                    if (!string.IsNullOrEmpty(error))
                    {
                        billIndex.ErrMsg = $"明细表中第{j + 1}行表体信息错误：" + error;
                        billIndex.ErrNum = j;
                        return;
                    }
                    billdetail.IsGift = true;
                }
                else if (string.IsNullOrEmpty(model.IsgiftInfo))
                {
                    var error = proc.CalculationDetailCurrency(billdetail);
                    if (!string.IsNullOrEmpty(error))
                    {
                        billIndex.ErrMsg = $"明细表中第{j + 1}行表体信息错误：" + error;
                        billIndex.ErrNum = j;
                        return;
                    }
                    billdetail.IsGift = false;
                }
                else
                {
                    billIndex.ErrMsg = $"明细表中第{j + 1}行表体信息错误：状态为赠品或者为空";
                    billIndex.ErrNum = j;
                    return;
                }
            }
            // Tax and discount are taken from the first detail, with defaults of 0 and 1 when
            // there are no details.
            billIndex.Tax = billIndex.Details.Count > 0 ? billIndex.Details[0].Tax : 0;
            billIndex.Discount = billIndex.Details.Count > 0 ? billIndex.Details[0].Discount : 1;
            // Each total is null if any detail lacks the value; for example, maxima 10 and null
            // give null, while 10 and 5 give 15.
            billIndex.NMaxTotal = billIndex.Details.Any(a => a.NMaxTaxTotal == null) ? null : billIndex.Details.Sum(it => it.NMaxTaxTotal);
            billIndex.NMinTotal = billIndex.Details.Any(a => a.NMinTaxTotal == null) ? null : billIndex.Details.Sum(it => it.NMinTaxTotal);
            billIndex.MaxTotal = billIndex.Details.Any(a => a.MaxTaxTotal == null) ? null : billIndex.Details.Sum(it => it.MaxTaxTotal);
            billIndex.MinTotal = billIndex.Details.Any(a => a.MinTaxTotal == null) ? null : billIndex.Details.Sum(it => it.MinTaxTotal);
            billIndex.MinTotalQty = billIndex.Details.Any(a => a.MinQty == null) ? null : billIndex.Details.Sum(it => it.MinQty);
            billIndex.MaxTotalQty = billIndex.Details.Any(a => a.MaxQty == null) ? null : billIndex.Details.Sum(it => it.MaxQty);
            // At a rate of exactly 1 the amount is kept as is; otherwise it is divided by the
            // rate, for example 100 at rate 4 gives 25.
            billIndex.PreferenceMoney = configInfo.Rate == EXCHANGTYPE ? billIndex.NPreferenceMoney : billIndex.NPreferenceMoney / configInfo.Rate;
            #endregion
        }

        /// <summary>
        /// Turns the flat list of sheet rows into bills. A row is added to the last bill when both
        /// its header and its custom header equal that bill's; otherwise it starts a new one. A row
        /// that fails to convert becomes a bill with only ErrMsg set.
        /// </summary>
        public List<WholeAskResponseIndexModel> GetDataFromTable(List<IHashObject> excellist)
        {
            List<WholeAskResponseIndexModel> resultlist = new List<WholeAskResponseIndexModel> { };
            WholeAskResponseIndexModel index = null;
            WholeAskResponseBillModel detail = null;
            WholeAskResponseUserDefineIndex defindex = null;
            WholeFeeShare share = null;
            WholeFeeAccount feeaccount = null;
            int indexCount = 0;
            int indexIndex = 1;
            for (int i = 0; i < excellist.Count; i++)
            {
                try
                {
                    // The header and fee-share models are read with false and the detail-level
                    // models with true, so each model is filled from its own part of the row.
                    index = ExcelDataConvert.HashObjectToModel<WholeAskResponseIndexModel>(excellist[i], false);
                    index.Details = new List<WholeAskResponseBillModel>();
                    index.UserDefineDetail = new List<WholeAskResponseUserDefineIndex>();
                    index.FeeSharelist = new List<WholeFeeShare>();
                    detail = ExcelDataConvert.HashObjectToModel<WholeAskResponseBillModel>(excellist[i], true);
                    defindex = ExcelDataConvert.HashObjectToModel<WholeAskResponseUserDefineIndex>(excellist[i], true);
                    share = ExcelDataConvert.HashObjectToModel<WholeFeeShare>(excellist[i], false);
                    if (share.FeePayType == "代客垫付")
                    {
                        // Under 代客垫付 the A-side fee fields are dropped.
                        share.FeeAID = null;
                        share.FeeAInfo = null;
                    }
                    feeaccount = ExcelDataConvert.HashObjectToModel<WholeFeeAccount>(excellist[i], true);
                }
                catch (Exception ex)
                {
                    WholeAskResponseIndexModel errorindex = new WholeAskResponseIndexModel()
                    {
                        ErrMsg = ex.Message
                    };
                    resultlist.Add(errorindex);
                    continue;
                }
                bool flag = false;
                var defIndex = ExcelDataConvert.HashObjectToModel<WholeAskResponseUserDefineIndex>(excellist[i], false);
                index.UserDefineIndex = defIndex;
                // When i > 0 the result list is never empty, since every earlier row either added
                // a bill or joined the last one.
                if (i > 0 && ExcelDataConvert.ModelEqualModel(index, resultlist[resultlist.Count - 1]) && ExcelDataConvert.ModelEqualModel(index.UserDefineIndex, resultlist[resultlist.Count - 1].UserDefineIndex))
                {
                    indexCount++;
                    indexIndex++;
                    // Only the first row error in a group is copied to the bill, and ErrNum
                    // records that row's zero-based position within the bill.
                    if (string.IsNullOrEmpty(resultlist[resultlist.Count - 1].ErrMsg) && !string.IsNullOrEmpty(index.ErrMsg))
                    {
                        resultlist[resultlist.Count - 1].ErrMsg = index.ErrMsg;
                        resultlist[resultlist.Count - 1].ErrNum = indexIndex - 1;
                    }
                    // From here on, changes go to the existing bill and flag stops it being added
                    // again.
                    index = resultlist[resultlist.Count - 1];
                    flag = true;
                }
                else
                {
                    indexCount = 0;
                    indexIndex = 1;
                    index.ErrNum = 0;
                }
                index.DetailNum = indexIndex;
                // Fee fields count only when the B-side info is filled or the amount is non-zero.
                if (!string.IsNullOrEmpty(share.FeeBInfo) || share.NTotalFee != 0)
                {
                    if (billmodel == 184)
                    {
                        if (index.FeeSharelist.Count <= 0 && share.FeePayType != "我方支付" && share.FeePayType != "代客垫付")
                        {
                            index.ErrMsg = "费用支付方式必须是我方支付或者代客垫付！";
                            // A row that fails a fee rule is not added as a detail; a new bill is
                            // added with the error, while a continued bill already sits in the
                            // list.
                            if (flag)
                            {
                                continue;
                            }
                            resultlist.Add(index);
                            continue;
                        }
                        if (share.FeePayType == "代客垫付" && share.NTotalFee < 0)
                        {
                            index.ErrMsg = "费用支付方式为代客垫付时,费用金额不能小于0！";
                            if (flag)
                            {
                                continue;
                            }
                            resultlist.Add(index);
                            continue;
                        }
                    }
                    // Later rows of a bill may repeat the same fee share but not a different one.
                    if (index.FeeSharelist?.Count > 0 && (!ExcelDataConvert.ModelEqualModel<WholeFeeShare>(index.FeeSharelist[index.FeeSharelist.Count - 1], share)))
                    {
                        index.ErrMsg = "整单导入只能支持单个费用项目和单个费用结算单位";
                        if (flag)
                        {
                            continue;
                        }
                        resultlist.Add(index);
                        continue;
                    }
                    // Only the first fee row adds a share, with its one account, so each bill
                    // holds at most one share with one account.
                    if (index.FeeSharelist.Count <= 0)
                    {
                        share.feeaccountlist = new List<WholeFeeAccount>();
                        share.feeaccountlist.Add(feeaccount);
                        index.FeeSharelist.Add(share);
                    }
                }
                index.Details.Add(detail);
                index.UserDefineDetail.Add(defindex);
                if (!flag)
                {
                    resultlist.Add(index);
                }

            }
            return resultlist;
        }

        /// <summary>
        /// Checks the first six columns of each row and fills blank rows. A row whose first column
        /// is blank must have all of those six cells blank, is then required to have columns 6 to
        /// 41 blank as well, and has columns 0 to 41 copied from the row above. A run of blank rows
        /// therefore repeats the last filled row, because rows are processed in order. Any other
        /// mix of filled and blank cells sets ErrMsg.
        /// </summary>
        public DataTable CopyDataTable(DataTable t, List<Column> columns)
        {
            UpdateData(t);
            for (var i = 0; i < t.Rows.Count; i++)
            {
                // -1 means undecided, 0 means the row starts blank and is copied, and 1 means it
                // starts filled.
                var judge = -1;
                for (int j = 0; j < 6; j++)
                {
                    if (string.IsNullOrEmpty(t.Rows[i][j].ToString().Trim()))
                    {
                        string showName = columns[j].Caption;
                        string fieldName = columns[j].DataField;
                        if (!TelriDor.Web.Config.UserConfigSetting.UsedThirdPartyPay)
                        {
                            // When third-party pay is off, UpdateData has already blanked
                            // BtypeInfo, so its emptiness is ignored.
                            if (fieldName.Equals("BtypeInfo"))
                            {
                                continue;
                            }
                        }
                        // A blank cell on the first row, or on a row below one that has an error,
                        // is rejected because there is nothing valid to copy from.
                        if (i == 0 || !string.IsNullOrEmpty(t.Rows[i - 1]["ErrMsg"].ToString()))
                        {
                            t.Rows[i]["ErrMsg"] = i == 0 ? string.Format("第一行整单导入{0}不能为空", showName) : "上一行数据不完整不能复制";
                            break;
                        }
                        if (j == 0)
                        {
                            judge = 0;
                            continue;
                        }
                        if (judge == 1)
                        {
                            t.Rows[i]["ErrMsg"] = "每行的表头或全填或全不填"; break;
                        };
                        continue;
                    }

                    // A filled cell after a blank first column breaks the all-or-nothing rule.
                    if (judge == 0)
                    {
                        t.Rows[i]["ErrMsg"] = "每行的表头或全填或全不填";
                        judge = -1;
                        break;
                    }
                    if (judge == -1)
                        judge = 1;
                }
                if (judge == 0)
                {
                    // Judge only becomes 0 on rows after the first, so the row above always exists
                    // for the copy below.
                    for (int j = 6; j < 42; j++)
                    {
                        if (!string.IsNullOrEmpty(t.Rows[i][j].ToString().Trim()))
                        {
                            t.Rows[i]["ErrMsg"] = "每行的表头或全填或全不填";
                            break;
                        }
                    }
                    for (int j = 0; j < 42; j++)
                    {
                        t.Rows[i][j] = t.Rows[i - 1][j];
                    }
                }
            }
            return t;
        }

        /// <summary>
        /// Blanks BtypeInfo, ItemInfo and GoodsNumber on every row when their matching user
        /// settings are off, so those values are not imported; each of these columns must exist in
        /// the table.
        /// </summary>
        public void UpdateData(DataTable t)
        {
            foreach (DataRow item in t.Rows)
            {
                if (!TelriDor.Web.Config.UserConfigSetting.UsedThirdPartyPay)
                {
                    item["BtypeInfo"] = "";
                }
                if (!TelriDor.Web.Config.UserConfigSetting.IsFreeItem)
                {
                    item["ItemInfo"] = "";
                }
                if (!TelriDor.Web.Config.UserConfigSetting.IfUseGoodsNumber)
                {
                    item["GoodsNumber"] = "";
                }
            }
        }
    }
}
