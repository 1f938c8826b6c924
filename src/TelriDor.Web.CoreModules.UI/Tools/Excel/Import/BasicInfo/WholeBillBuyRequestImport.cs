/*
 * Imports bills from a spreadsheet, where each bill is a header plus detail rows, in two passes.
 * LoadVerify prepares the sheet table and records problems in its ErrMsg column: ItemInfo is
 * cleared when free items are off, blank header rows take their header from the row above, and
 * user-defined columns are checked against their settings. SaveExcelData groups adjacent rows with
 * equal headers into bills. It runs each bill header through GP_WholeBillCheck and each detail
 * through GP_BuyRequestOrAskResponsePriceBillCheck, computes detail amounts and bill totals, and
 * passes every bill, failed ones included, to IWholeBillImportManager.Save. The constructor's
 * settings live in fields and in a shared ConfigInfo. CheckBillInfo must run inside SaveExcelData,
 * because it uses the database context opened there.
 */
using Galbenia.AutoMappers;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.Import.Model.WholeInfo;
using TelriDor.Web.Core.Import.WholeBillImport;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo.WholeModel;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.Web.Config;
using System.Data.SqlClient;
using TelriDor.Web.Models;
using Galbenia.Web.Script;
using Galbenia.Dependency;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    /// <summary>
    /// Reuses the base class's IDbContext member across SaveExcelData, CheckBillInfo and the import
    /// manager, so one save runs on one open context.
    /// </summary>
    public class WholeBillBuyRequestImport : BaseExcelTransfer, IExcelTransfer
    {
        private int billmodel { get; set; }

        private ICreateMapper mapper { get; set; }

        /// <summary>
        /// Sent unchanged as InfoModel to both stored procedure checks.
        /// </summary>
        private int infomodel;
        /// <summary>
        /// Stored here, and also cast to PriceSelect in configInfo, which is how it reaches the
        /// procedures.
        /// </summary>
        private int salemodel;

        /// <summary>
        /// Copied into configInfo as Bybtypemulticode, and also sent with every detail check as
        /// isPtypeUserCode.
        /// </summary>
        private bool isPtypeUserCode;

        /// <summary>
        /// Copied into configInfo as Bybtypeentrycode, and also sent with every detail check as
        /// isPtypeEntrycode.
        /// </summary>
        private bool isPtypeEntrycode;

        /// <summary>
        /// Shared by every ProcProcess built here. CheckBillInfo writes each bill's Rate and CID
        /// into it, and those values are still in place when the next bill's header check runs in
        /// SaveExcelData.
        /// </summary>
        public ConfigInfo configInfo { get; set; }

        /// <summary>
        /// Replaced by a new ProcProcess for each bill in SaveExcelData, and again in CheckBillInfo
        /// after the rate and CID change.
        /// </summary>
        public ProcProcess proc { get; set; }

        
        public void test()
        {
            
        }



        public WholeBillBuyRequestImport(string connectionString, int billmodel, int infomodel, int salemodel, bool isPtypeUserCode, bool isPtypeEntrycode, string configModule = "-1") : base(connectionString, configModule)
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
            // Resolved once from the container and reused for every mapping in both passes.
            mapper = Manger.Resolve<ICreateMapper>();
        }

        public void AfterLoad()
        {
           
        }
        /// <summary>
        /// The order matters. CopyDataTable fills blank header rows before CheckUserDefine runs, so
        /// inherited rows are checked with their copied values. Errors go into the ErrMsg column,
        /// and rows are kept, so the caller gets every row back.
        /// </summary>
        public List<IHashObject> LoadVerify(DataTable excelData, List<TelriDor.Web.CoreModules.UI.Tools.Excel.Column> columns)
        {
            var dt = CopyDataTable(excelData, columns);
             CheckUserDefine(dt, columns);
             dt = DataPreCheckWhole(dt, columns);
             
             return ExcelDataConvert.DataTabelToList(dt);
        }

        /// <summary>
        /// Reads this bill type's user-defined column settings: header settings where DetailPart is
        /// 0 and body settings where DetailPart is 1. Sheet columns are matched to settings by
        /// caption. A header setting matches its DefaultName, and a body setting matches "表体" plus
        /// its DefaultName.
        /// </summary>
        public void CheckUserDefine(DataTable excelData, List<TelriDor.Web.CoreModules.UI.Tools.Excel.Column> columns)
        {
            var userHeadDefine = new List<UserDefineColumn>();
            var userBodyDefine = new List<UserDefineColumn>();
            try
            {
                // The context is opened here and disposed in finally, so this method leaves no
                // open context for SaveExcelData.
                IDbContext = DbContextFacotry.Create();

                string sql = @"select ud.ColumnID ,
                            ud.UserDefineColumnName AS DataFieldName ,
                            ud.UserDefineColumnName ,
                            ud.DefaultName AS ColumnName ,
                            ud.IsMustInput,ud.IsDisplay  from Sys_Column_UserDefine ud inner join Sys_Column_ConfigMoudle ccm on ud.ConfigModuleID=ccm.ConfigModuleID 
                            WHERE ccm.BillType =@billType AND ccm.DetailPart=0";
                userHeadDefine = IDbContext.Query<UserDefineColumn>(sql, new SqlDbParameters() { { "@billType", billmodel } }).ToList();

                sql = @"select ud.ColumnID ,
                            ud.UserDefineColumnName AS DataFieldName ,
                            ud.UserDefineColumnName ,
                            ud.DefaultName AS ColumnName ,
                            ud.IsMustInput,ud.IsDisplay  from Sys_Column_UserDefine ud inner join Sys_Column_ConfigMoudle ccm on ud.ConfigModuleID=ccm.ConfigModuleID 
                            WHERE ccm.BillType =@billType AND ccm.DetailPart=1";
                userBodyDefine = IDbContext.Query<UserDefineColumn>(sql, new SqlDbParameters() { { "@billType", billmodel } }).ToList();
                foreach (DataRow row in excelData.Rows)
                {
                    // Only settings that are both required and displayed are enforced. Each empty
                    // one overwrites ErrMsg, so when several are empty the message names the last
                    // body column checked, or the last header column if only header ones are
                    // empty. This also replaces any message CopyDataTable wrote.
                    foreach (var index in userHeadDefine.Where(t => t.IsMustInput && t.IsDisplay))
                    {
                        var col = columns.Find(t => t.Caption == index.ColumnName);
                        if (string.IsNullOrEmpty(row[col.DataField].ToString()))
                        {
                            row["ErrMsg"] = "表头自定义：" + col.Caption + "为必填项!";
                        }
                    }

                    foreach (var bill in userBodyDefine.Where(t => t.IsMustInput && t.IsDisplay))
                    {
                          
                        var col = columns.Find(t => t.Caption == "表体" + bill.ColumnName);
                        if (string.IsNullOrEmpty(row[col.DataField].ToString()))
                        {
                            row["ErrMsg"] = "表体自定义：" + col.Caption + "为必填项!";
                        }
                    }
                    // A user-defined sheet column that matches no displayed header or body setting
                    // is cleared on every row, so values typed under hidden columns are not
                    // imported.
                    foreach (var col in columns.Where(t=>t.IsUserDefine))
                    {
                        var headColDefine = userHeadDefine.Where(t => t.IsDisplay);
                        var bodyColDefine = userBodyDefine.Where(t => t.IsDisplay);
                        if (headColDefine.FirstOrDefault(t => t.ColumnName == col.Caption) == null && bodyColDefine.FirstOrDefault(t => "表体" + t.ColumnName == col.Caption) == null)
                        {
                            //根据查询的结果不需要转换的特殊列单独处理
                            if (col.DataType == "System.Decimal")
                            {
                                // Decimal columns get DBNull because a DataTable decimal column
                                // cannot take an empty string.
                                row[col.DataField] = DBNull.Value;
                            }
                            else
                            {
                                row[col.DataField] = "";
                            }
                        }

                       

                    }

                }
            }
            finally
            {
                if (IDbContext != null)
                {
                    IDbContext.Dispose();
                }
            }

        }

        /// <summary>
        /// 保存数据
        /// count:保存的行数 
        ///  ResultData： 返回保存结果
        ///  ErrNum=-1：数据保存成功；否则数据保存失败
        /// </summary>
        public List<ResultData> SaveExcelData(List<IHashObject> excelData)
        {
            // Rows are grouped into bills first. Each bill then becomes one entry in wholelList,
            // whether it passed or failed.
            List<WholeIndexModel> modelList = GetDataFromTable(excelData);
            List<ResultData> result = null;
            List<WholeIndexModelDto> wholelList = new List<WholeIndexModelDto>();
            try
            {
                IDbContext = DbContextFacotry.Create();


                foreach (var item in modelList)
                {

                    // A bill that already carries an error from the sheet skips both procedures
                    // and goes to the manager as an error entry.
                    if (string.IsNullOrEmpty(item.ErrMsg))
                    {
                        // The header fields and the user-defined header fields are merged into one
                        // parameter model. BillType and InfoModel are set after the maps, so the
                        // maps cannot overwrite them.
                        var paraIn = mapper.Map<ProcParamInModel>(item, e => e.CreateAutoAttributeMaps(typeof(ProcParamInModel)));
                        paraIn = mapper.Map<WholeUserDefineIndex, ProcParamInModel>(item.UserDefineIndex, paraIn, e => e.CreateAutoAttributeMaps(typeof(ProcParamInModel)));
                        paraIn.BillType = (BillType)billmodel;
                        paraIn.InfoModel = infomodel;
                        var paraOut = new ProcParamOutModel();
                        proc = new ProcProcess(IDbContext, configInfo);
                        proc.ExceProc<ProcParamInModel, ProcParamOutModel>(paraIn, paraOut, "GP_WholeBillCheck");
                        // An empty ErrMsg from the procedure means the header passed. Its output
                        // seeds the saved header and the saved user-defined header.
                        if (string.IsNullOrEmpty(paraOut.ErrMsg))
                        {
                            var arg = mapper.Map<WholeIndexModelDto>(paraOut, e => e.CreateAutoAttributeMaps(typeof(WholeIndexModelDto)));
                            arg.UserDefineIndex = mapper.Map<WholeUserDefineIndexDto>(paraOut, e => e.CreateAutoAttributeMaps(typeof(WholeUserDefineIndexDto)));
                            arg.BillType = billmodel;
                            // 添加空的子表，防止无法保存子表
                            arg.Details = new List<WholeBillModelDto>();
                            arg.UserDefineDetail = new List<WholeUserDefineIndexDto>();

                            // The sheet values are mapped after the procedure output, so the
                            // sheet's value wins for any member both set. The extra maps for
                            // WholeBillModel and WholeUserDefineIndex let the item's detail lists
                            // be mapped. CheckBillInfo indexes arg.Details and
                            // arg.UserDefineDetail by the positions of item.Details, so both lists
                            // must end with one entry per detail.
                            mapper.Map<WholeIndexModel, WholeIndexModelDto>(item, arg, ex =>
                            {
                                ex.CreateMap<WholeIndexModel, WholeIndexModelDto>();
                                ex.CreateMap<WholeBillModel, WholeBillModelDto>();
                                ex.CreateMap<WholeUserDefineIndex, WholeUserDefineIndexDto>();
                            });
                            mapper.Map<WholeUserDefineIndex, WholeUserDefineIndexDto>(item.UserDefineIndex, arg.UserDefineIndex, ex =>
                            {
                                ex.CreateMap<WholeUserDefineIndex, WholeUserDefineIndexDto>();
                            });
                            // Every bill that GetDataFromTable builds from a converted row gets a
                            // DetailNum. Entries from conversion failures carry ErrMsg and never
                            // reach this branch.
                            arg.DetailNum = item.DetailNum.Value;

                            // CheckBillInfo may write ErrMsg and ErrNum onto arg. The bill is
                            // added either way, and the manager receives the error along with it.
                            CheckBillInfo(arg, item);
                            wholelList.Add(arg);

                        }
                        else
                        {
                            // A failed header check keeps the bill's row count and ErrNum, and
                            // takes the procedure's message.
                            var wholeIndexModelDto = new WholeIndexModelDto()
                            {
                                DetailNum = item.DetailNum.Value,
                                ErrNum = item.ErrNum,
                                ErrMsg = paraOut.ErrMsg
                            };
                            wholelList.Add(wholeIndexModelDto);
                        }


                    }
                    else
                    {
                        // Conversion failures have no DetailNum, so each counts as a single row.
                        var arg = new WholeIndexModelDto()
                        {
                            ErrMsg = item.ErrMsg,
                            ErrNum = item.ErrNum,
                            DetailNum = item.DetailNum ?? 1,
                        };
                        wholelList.Add(arg);
                    }

                }


                // The manager gets the same open context, the bill type's enum name as InstallName
                // and the session EID as the operator.
                var wholeBillImportManager = Manger.Resolve<IWholeBillImportManager>();
                var _billType = (WholeBillType)billmodel;

                wholeBillImportManager.Initialize(new WholeBillImportManagerConfiguration()
                {
                    ConnectionString = connectionString,
                    OperatorID = SessionManager.EID,
                    InstallName = _billType.ToString(),
                    RandomID = string.Empty,
                    dbContext = IDbContext
                });

                result = wholeBillImportManager.Save(wholelList);
                int BillIndex = 0;

                // RowID is the zero-based position in the returned list; for example, the third
                // result gets RowID 2.
                result.ForEach(t =>
                {

                    t.RowID = BillIndex;
                    BillIndex++;

                });

            }
            catch (Exception ex)
            {
                // The exception is logged at info level with a "test:" prefix and rethrown, so the
                // caller still sees the failure after finally closes the context.
                IocInstance.Log.Info("test:" + ex.Message);
                throw ex;
            }
            finally
            {
                // Closing and disposing here also ends the context that CheckBillInfo and the
                // manager used.
                IDbContext.Close();
                IDbContext.Dispose();
            }

            return result;

        }

        /// <summary>
        /// Checks and fills one bill's details in place. billIndex is the DTO being saved, and
        /// group holds the sheet rows at the same positions. On the first failing detail it writes
        /// a message with the 1-based row number and a 0-based ErrNum, then returns, leaving later
        /// details and the bill totals unset. For example, a failure on the third detail gives
        /// "第3行" and ErrNum 2.
        /// </summary>
        public void CheckBillInfo(WholeIndexModelDto billIndex, WholeIndexModel group)
        {
                              //往Builidex赋值汇率信息
            configInfo.Rate = billIndex.Rate;
            // CID must have a value here. Rate and CID go into configInfo before proc is rebuilt,
            // so the detail checks and amount calculations use this bill's values.
            configInfo.CID = billIndex.CID.Value;

            proc = new ProcProcess(IDbContext, configInfo);
                              //校验单据表体信息
            for (int i = 0; i < group.Details.Count; i++)
                {
                    //单据表体
                WholeBillModel detail = group.Details[i];
                    WholeBillModelDto _detailModel = billIndex.Details[i];
                    _detailModel.BillType = (BillType)billIndex.BillType;
                    var userdefine = billIndex.UserDefineDetail[i];

                    // The detail fields and the detail user-defined fields are merged into one
                    // parameter model. The values set after the maps override anything the maps
                    // wrote.
                    var param = mapper.Map<ProcParamInBillModel>(detail, ex =>
                    {

                        ex.CreateAutoAttributeMaps(typeof(ProcParamInBillModel));

                    });
                    mapper.Map(group.UserDefineDetail[i], param, ex =>
                    {

                        ex.CreateAutoAttributeMaps(typeof(ProcParamInBillModel));

                    });

                    param.BillType = (BillType)billmodel;
                    param.InfoModel = infomodel;
                    param.isPtypeUserCode = isPtypeUserCode;
                    param.isPtypeEntrycode = isPtypeEntrycode;
                    var arg = new ProcParamOutBillModel();
                proc.ExceProc<ProcParamInBillModel, ProcParamOutBillModel>(param, arg, "GP_BuyRequestOrAskResponsePriceBillCheck");
                if (!string.IsNullOrEmpty(arg.ErrMsg))
                    {
                        billIndex.ErrMsg = string.Format("明细表中第{0}行表体信息错误：", i + 1) + arg.ErrMsg;
                        billIndex.ErrNum = i;
                        return;
                    }
                    else
                    {
                        // On success, the procedure output is mapped onto the detail DTOs first
                        // and the sheet detail after, so sheet values win where both set a member.
                        // The bill's rate then replaces any rate that came from either source.
                        mapper.Map<ProcParamOutBillModel, WholeBillModelDto>(arg, _detailModel, ex =>
                        {
                            ex.CreateAutoAttributeMaps(typeof(WholeBillModelDto));
                        });
                        mapper.Map<ProcParamOutBillModel, WholeUserDefineIndexDto>(arg, userdefine, ex =>
                        {
                            ex.CreateAutoAttributeMaps(typeof(WholeUserDefineIndexDto));
                        });
                        mapper.Map<WholeBillModel, WholeBillModelDto>(detail, _detailModel, ex =>
                        {
                            ex.CreateAutoAttributeMaps(typeof(WholeBillModelDto));
                        });
                        mapper.Map<WholeUserDefineIndex, WholeUserDefineIndexDto>(group.UserDefineDetail[i], userdefine, ex =>
                        {
                            ex.CreateAutoAttributeMaps(typeof(WholeUserDefineIndexDto));
                        });
                        _detailModel.Rate = billIndex.Rate;

                        // The date is checked after the maps, so a date from either the procedure
                        // output or the sheet is accepted.
                        if (!(_detailModel.RequestDate.HasValue))
                        {
                            billIndex.ErrMsg = string.Format("明细表中第{0}行表体信息错误：表体需求日期不能为空！", i + 1);
                            billIndex.ErrNum = i;
                        return;
                        }

                        // The gift column accepts exactly "赠品" or an empty value. A gift row goes
                        // through ZeroDetailCurrency, an empty value goes through
                        // CalculationDetailCurrency, and any other text fails the bill.
                        if (detail.IsgiftInfo == "赠品")
                        {
                            string err = proc.ZeroDetailCurrency(_detailModel);
                            if (!string.IsNullOrEmpty(err))
                            {
                                billIndex.ErrMsg = string.Format("明细表中第{0}行表体信息错误：", i + 1) + err;
                                billIndex.ErrNum = i;
                            return;
                            }
                            else
                            {
                                _detailModel.IsGift = true;
                            }
                        }
                        else if (string.IsNullOrEmpty(detail.IsgiftInfo))
                        {
                            string err = proc.CalculationDetailCurrency(_detailModel);

                            if (!string.IsNullOrEmpty(err))
                            {
                                billIndex.ErrMsg = string.Format("明细表中第{0}行表体信息错误：", i + 1) + err;
                                billIndex.ErrNum = i;
                            return;
                            }
                            else
                            {
                                _detailModel.IsGift = false;

                            }
                        }
                        else
                        {
                            billIndex.ErrMsg = string.Format("明细表中第{0}行表体信息错误：", i + 1) + "状态为赠品或者为空";
                            billIndex.ErrNum = i;
                        return;
                        }

                    }

                }
            // Tax and Discount come from the first detail only, with 0 and 1 as defaults for a
            // bill with no details. The totals sum all details; for example, NTaxTotal values of
            // 100 and 50 give NTotalMoney 150.
            billIndex.Tax = billIndex.Details.Count > 0 ? billIndex.Details[0].Tax : 0;
            billIndex.Discount = billIndex.Details.Count > 0 ? billIndex.Details[0].Discount : 1;
            billIndex.NTotalMoney = billIndex.Details.Sum(it => it.NTaxTotal);
            billIndex.TotalMoney = billIndex.Details.Sum(it => it.TaxTotal);
            billIndex.TotalQty = billIndex.Details.Sum(it => it.Qty);
        }

        /// <summary>
        /// 将导入行数据转化List<Model>，表头相同的相邻行合并为一张单据
        /// </summary>
        /// <param name="excellist">导入的行数据</param>
        /// <returns>单据列表</returns>
        public List<WholeIndexModel> GetDataFromTable(List<IHashObject> excellist)
        {
            List<WholeIndexModel> list = new List<WholeIndexModel>();
            WholeIndexModel index = null;
            WholeBillModel model = null;
            WholeUserDefineIndex userDefineIndex = null;


            // Counts the rows of the current bill. Its final value for a bill is that bill's row
            // count, which SaveExcelData sends as DetailNum.
            int DetailNum = 1;



            for (int i = 0; i < excellist.Count; i++)
            {

                try
                {
                    //转换明细行
                    index = ExcelDataConvert.HashObjectToModel<WholeIndexModel>(excellist[i], false);
                    //明细
                    index.Details = new List<WholeBillModel>();
                    index.UserDefineDetail = new List<WholeUserDefineIndex>();
                    model = ExcelDataConvert.HashObjectToModel<WholeBillModel>(excellist[i], true);
                    // The detail model and the detail user-defined values come from the same row,
                    // and they are added below as a matched pair.
                    userDefineIndex = ExcelDataConvert.HashObjectToModel<WholeUserDefineIndex>(excellist[i], true);
                }
                catch (Exception ex)
                {
                    // A row that fails conversion becomes its own bill that holds only the error.
                    // DetailNum stays null, and SaveExcelData reports it as its one sheet row.
                    var wholeIndexModel = new WholeIndexModel() { ErrMsg = ex.Message };
                    list.Add(wholeIndexModel);
                    continue;
                }
                bool isSame = false;

                // The row's user-defined header values must also equal those of the previous bill
                // before the row can merge into it.
                var dic = ExcelDataConvert.HashObjectToModel<WholeUserDefineIndex>(excellist[i], false);
                index.UserDefineIndex = dic;
                //和前一行的头部信息对比
                if (i > 0 && ExcelDataConvert.ModelEqualModel(index, list[list.Count - 1]) && ExcelDataConvert.ModelEqualModel(index.UserDefineIndex, list[list.Count - 1].UserDefineIndex))
                {
                    //赋值信息
                    DetailNum = DetailNum + 1;
                    // When a merged row carries an error and the bill has none yet, the bill takes
                    // that error, with ErrNum set to the row's zero-based position. For example,
                    // if rows 1 to 3 merge and row 3 has an error, DetailNum reaches 3 and ErrNum
                    // is 2. Only the first error in a bill is kept.
                    if (string.IsNullOrEmpty(list[list.Count - 1].ErrMsg) && !string.IsNullOrEmpty(index.ErrMsg))
                    {
                        list[list.Count - 1].ErrMsg = index.ErrMsg;
                        list[list.Count - 1].ErrNum = DetailNum - 1;
                    }

                    //提取到详细信息
                    index = list[list.Count - 1];
                    // The row's own header object is dropped, and its detail goes onto the
                    // existing bill.
                    isSame = true;
                }
                else
                {
                    // Only the last bill is compared, so rows with equal headers that are
                    // separated by a different row become two bills.
                    DetailNum = 1;
                    index.ErrNum = 0; //索引，从第一行错行开始
                }
                //单据编号
                index.DetailNum = DetailNum;

                // Each row adds one detail and one user-defined detail, which keeps both lists the
                // same length and order for CheckBillInfo.
                index.Details.Add(model);
                index.UserDefineDetail.Add(userDefineIndex);

                if (!isSame)
                {
                    list.Add(index);
                }
            }
            return list;
        }



        /// <summary>
        /// 预先处理DataTable的簇信息
        /// </summary>
        /// <param name="t"></param>
        public DataTable CopyDataTable(DataTable t, List<TelriDor.Web.CoreModules.UI.Tools.Excel.Column> columns)
        {
            // ItemInfo is cleared before the header checks run.
            UpdateData(t);
            // For each row, the first four columns decide what happens. If all are filled, the row
            // stands. If all are empty, it inherits columns 0 to 36 from the row above. If they
            // are mixed, ErrMsg is set. typenum is -1 before a decision, 0 once the first column
            // is empty and 1 once it is filled.
            for (int i = 0; i < t.Rows.Count; i++)
            {
                // 0表示表头的第一列为空，1表示非空
                int typenum = -1;
                //检查表头为空性
                for (int m = 0; m < 4; m++)
                {
                    //不能为空的表头
                    if (String.IsNullOrEmpty(t.Rows[i][m].ToString().Trim()))
                    {
                        string Caption = columns[m].Caption;
                        // A blank cell can only be inherited from an earlier row that has no
                        // ErrMsg. Otherwise the row gets an error and the scan stops with typenum
                        // not 0, so no copy happens. This check comes before the mixed check, so a
                        // partly filled first row gets the first-row message naming its first
                        // empty column.
                        if (i == 0 || !string.IsNullOrEmpty(t.Rows[i - 1]["ErrMsg"].ToString()))
                        {
                            t.Rows[i]["ErrMsg"] = i == 0 ? string.Format("第一行整单导入{0}不能为空", Caption) : "上一行数据不完整不能复制";
                            break;
                        }
                        else
                        {
                            if (m == 0)
                            {
                                typenum = 0;
                            }
                            else if (typenum == 1)
                            {
                                t.Rows[i]["ErrMsg"] = "每行的表头或全填或全不填";
                                break;
                            }
                        }
                    }
                    else
                    {
                        // A filled cell after an empty first column means a mixed header. typenum
                        // is reset to -1 so the copy below is skipped.
                        if (typenum == 0)
                        {
                            t.Rows[i]["ErrMsg"] = "每行的表头或全填或全不填";
                            typenum = -1;
                            break;
                        }
                        else if (typenum == -1)
                        {
                            typenum = 1;
                        }
                    }

                }
                //如果第一列为空，则向上合并
                if (typenum == 0)
                {
                        // In an inherited row, columns 4 to 36 must also be blank. A filled one
                        // sets ErrMsg, but the copy still runs and overwrites those cells with the
                        // values from the row above.
                        for (int j = 4; j < 37; j++)
                        {
                            if (!String.IsNullOrEmpty(t.Rows[i][j].ToString().Trim()))
                            {
                                t.Rows[i]["ErrMsg"] = "每行的表头或全填或全不填";
                                break;
                            }

                        }
                        for (int x = 0; x < 37; x++)
                        {
                            // Rows are processed top down, so a run of blank-header rows all
                            // inherit from the last filled row. This gives them the header values
                            // that GetDataFromTable compares when grouping.
                            t.Rows[i][x] = t.Rows[i - 1][x];
                        }
                    


                }

            }
            return t;
        }

        /// <summary>
        /// When IsFreeItem is off, ItemInfo is blanked on every row, so that column reaches the
        /// later checks empty.
        /// </summary>
        public void UpdateData(DataTable t)
        {
            foreach (DataRow row in t.Rows)
            {
                if (!UserConfigSetting.IsFreeItem)
                {
                    row["ItemInfo"] = "";
                }
            }
        }
    }
}
