/*
 * Turns spreadsheet rows into whole transfer bills, where each row carries header fields plus one
 * detail line. LoadVerify blanks columns for switched-off features, fills rows whose six leading
 * header cells are blank by copying the previous row, flags missing required custom fields and
 * returns the rows as hash objects of the type SaveExcelData takes. SaveExcelData groups
 * consecutive rows with equal headers into one bill, checks each header with
 * GP_WholeAllotBillCheck and each detail with GP_SingleAllotBillCheck through ProcProcess, and
 * passes every bill, failed or not, to IWholeBillImportManager.Save. The database context lives in
 * the IDbContext property and is shared by SaveExcelData, CheckBillInfo and the save manager.
 */
using AutoMapper;
using Galbenia;
using Galbenia.AutoMappers;
using Galbenia.Web;
using Galbenia.Web.Extensions;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.UI.Tools.Excel;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo.WholeModel.AllotModel;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.Import.Model.WholeInfo;
using TelriDor.Web.Core.Import.WholeBillImport;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    /// <summary>
    /// 调拨单整单导入
    /// </summary>
    public class WholeBillAllotImport : BaseExcelTransfer, IExcelTransfer
    {
        private int billmodel { get; set; }
        /// <summary>
        /// Passed unchanged as InfoModel to both the header and the detail check procedures.
        /// </summary>
        private int infomodel;

        /// <summary>
        /// Resolved from the Manger container in the constructor and used for every model-to-model
        /// copy; each Map call supplies its own map configuration.
        /// </summary>
        private ICreateMapper mapper { get; set; }


        /// <summary>
        /// Handed to every ProcProcess created here; because the same object is reused, the CID
        /// that CheckBillInfo sets to 1 stays set for later ProcProcess instances, including the
        /// header checks of later bills.
        /// </summary>
        public Bill.Process.ConfigInfo configInfo { get; set; }
        /// <summary>
        /// Replaced by a new ProcProcess for each header check and each CheckBillInfo call, always
        /// bound to the current IDbContext.
        /// </summary>
        public Bill.Process.ProcProcess proc { get; set; }
        private bool isPtypeEntrycode = false;
        public void test()
        {
        }

        /// <summary>
        /// The entry-code flag is stored twice: in configInfo for the procedures and in a field
        /// that CheckBillInfo copies onto each detail parameter model.
        /// </summary>
        public WholeBillAllotImport(string connectionString, int billmodel, int infomodel, int salemodel, bool isPtypeUserCode, bool isPtypeEntrycode, string configModule = "-1")
            : base(connectionString, configModule)
        {
            configInfo = new Bill.Process.ConfigInfo();
            configInfo.billtype = (ExcelType)billmodel;
            configInfo.Bybtypeentrycode = isPtypeEntrycode;
            this.infomodel = infomodel;
            this.isPtypeEntrycode = isPtypeEntrycode;
            this.billmodel = billmodel;
            mapper = Manger.Resolve<ICreateMapper>();
        }

        public void AfterLoad()
        {

        }


        /// <summary>
        /// 导入入库数据和校验后
        /// </summary>
        /// <param name="excelData"></param>
        /// <param name="columns"></param>
        /// <returns></returns>
        public List<IHashObject> LoadVerify(DataTable excelData, List<Column> columns)
        {
            //复制单元格
            DataTable t = CopyDataTable(excelData, columns);
            // Runs after copying, so rows filled from the previous row are checked with their
            // copied values.
            CheckUserDefine(t, columns);

            // The table returned by DataPreCheckWhole replaces t, and its rows, ErrMsg included,
            // become the returned hash objects.
            t = DataPreCheckWhole(t, columns);

            return ExcelDataConvert.DataTabelToList(t);
        }

        /// <summary>
        /// 验证导入模板中的自定义字段的完整性
        /// </summary>
        /// <param name="excelData"></param>
        /// <param name="columns"></param>
        public void CheckUserDefine(DataTable excelData, List<Column> columns)
        {
            // Header definitions come from the DetailPart 0 query and detail definitions from the
            // DetailPart 1 query, both for the current bill type.
            List<UserDefineColumn> index = new List<UserDefineColumn>();
            List<UserDefineColumn> bill = new List<UserDefineColumn>();

            using (IDbContext = DbContextFacotry.Create())
            {
                string sqlIndex = @"select ud.ColumnID ,
                            ud.UserDefineColumnName AS DataFieldName ,
                            ud.UserDefineColumnName ,
                            ud.DefaultName AS ColumnName ,
                            ud.IsMustInput,ud.IsDisplay  from Sys_Column_UserDefine ud inner join Sys_Column_ConfigMoudle ccm on ud.ConfigModuleID=ccm.ConfigModuleID 
                            WHERE ccm.BillType =@billType AND ccm.DetailPart=0";
                // The same parameter object serves both queries, so both filter on billmodel.
                var parSqlIndex = new SqlDbParameters();
                parSqlIndex.Add("@billType", billmodel);
                index = IDbContext.Query<UserDefineColumn>(sqlIndex, parSqlIndex).ToList();

                string sqlBill = @"select ud.ColumnID ,
                            ud.UserDefineColumnName AS DataFieldName ,
                            ud.UserDefineColumnName ,
                            ud.DefaultName AS ColumnName ,
                            ud.IsMustInput,ud.IsDisplay  from Sys_Column_UserDefine ud inner join Sys_Column_ConfigMoudle ccm on ud.ConfigModuleID=ccm.ConfigModuleID 
                            WHERE ccm.BillType =@billType AND ccm.DetailPart=1";
                bill = IDbContext.Query<UserDefineColumn>(sqlBill, parSqlIndex).ToList();

                foreach (DataRow row in excelData.Rows)
                {
                    // A header definition matches the template column whose Caption equals its
                    // DefaultName, while a detail definition below matches "表体" plus that name.
                    // Each empty required field overwrites ErrMsg, so a row keeps only the message
                    // for the last empty field checked, with detail fields checked after header
                    // fields.
                    foreach (var item in index.Where(t => t.IsMustInput && t.IsDisplay))
                    {
                        var column = columns.Find(t => t.Caption == item.ColumnName);
                        if (string.IsNullOrEmpty(row[column.DataField].ToString()))
                        {
                            row["ErrMsg"] = "表头自定义：" + column.Caption + "为必填项!";
                        }
                    }
                    foreach (var item in bill.Where(t => t.IsMustInput && t.IsDisplay))
                    {
                        var column = columns.Find(t => t.Caption == "表体" + item.ColumnName);
                        if (string.IsNullOrEmpty(row[column.DataField].ToString()))
                        {
                            row["ErrMsg"] = "表体自定义：" + column.Caption + "为必填项!";
                        }
                    }
                    // Custom columns that are not displayed for this bill type are cleared.
                    // Decimal columns get DBNull instead of "" because an empty string cannot be
                    // stored in a decimal column.
                    foreach (var item in columns.Where(t => t.IsUserDefine))
                    {
                        // A user-defined column is kept only if a displayed header definition has
                        // its caption as name, or a displayed detail definition does once prefixed
                        // with "表体"; for example caption "表体X" survives only when a displayed
                        // detail definition named X exists.
                        var x = index.Where(t => t.IsDisplay);
                        var y = bill.Where(t => t.IsDisplay);
                        if (x.FirstOrDefault(t => t.ColumnName == item.Caption) == null && y.FirstOrDefault(t => "表体" + t.ColumnName == item.Caption) == null)
                        {
                            if (item.DataType == "System.Decimal")
                            {
                                row[item.DataField] = DBNull.Value;
                            }
                            else
                            {
                                row[item.DataField] = "";
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 导入入库数据保存
        /// </summary>
        /// <param name="excelData"></param>
        /// <returns></returns>
        public List<ResultData> SaveExcelData(List<IHashObject> excelData)
        {
            //转换数据
            List<WholeAllotIndexModel> ibm = GetDataFromTable(excelData);
            // Stays null unless the save manager runs.
            List<ResultData> list = null;
            List<WholeAllotIndexModelDto> wholeData = new List<WholeAllotIndexModelDto>();
            try
            {
                // Kept in the IDbContext property instead of a local so CheckBillInfo's
                // ProcProcess and the save manager work on the same context; the finally block
                // closes and disposes it even when an exception escapes.
                IDbContext = DbContextFacotry.Create();
                foreach (var billIndex in ibm)
                {
                    // Bills that already failed while being split skip every procedure; DetailNum
                    // falls back to 1 because the catch path in GetDataFromTable creates bills
                    // without setting it.
                    if (!string.IsNullOrEmpty(billIndex.ErrMsg))
                    {
                        var result = new WholeAllotIndexModelDto()
                        {
                            ErrMsg = billIndex.ErrMsg,
                            ErrNum = billIndex.ErrNum,
                            DetailNum = billIndex.DetailNum ?? 1
                        };
                        wholeData.Add(result);
                    }
                    else
                    {
                        // Header fields are copied first and the custom header fields are then
                        // overlaid on the same parameter object, so a property present in both
                        // takes the custom value.
                        ProcParamInAllotModel allotModel = mapper.Map<ProcParamInAllotModel>(billIndex, c => c.CreateAutoAttributeMaps(typeof(ProcParamInAllotModel)));
                        allotModel = mapper.Map<WholeAllotUserDefineIndex, ProcParamInAllotModel>(billIndex.UserDefineIndex, allotModel, c => c.CreateAutoAttributeMaps(typeof(ProcParamInAllotModel)));
                        allotModel.BillType = (BillType)billmodel;
                        allotModel.InfoModel = infomodel;
                        //存储过程
                        ProcParamOutAllotModel allotOutModel = new ProcParamOutAllotModel();
                        proc = new ProcProcess(IDbContext, configInfo);
                        // The procedure fills allotOutModel; a non-empty ErrMsg there rejects the
                        // whole bill before any of its details is checked.
                        proc.ExceProc(allotModel, allotOutModel, "GP_WholeAllotBillCheck");
                        //定义错误集合，在转化为Dto


                        if (!string.IsNullOrEmpty(allotOutModel.ErrMsg))
                        {
                            WholeAllotIndexModelDto wholeIndex = new WholeAllotIndexModelDto()
                            {

                                DetailNum = billIndex.DetailNum.Value,

                                ErrNum = billIndex.ErrNum,
                                ErrMsg = allotOutModel.ErrMsg,
                            };
                            wholeData.Add(wholeIndex);
                        }
                        else
                        {
                            // The DTO is built in layers: resolved values from the procedure
                            // output, then the imported header with its Details and
                            // UserDefineDetail lists through the nested maps, then the custom
                            // header fields; later layers overwrite properties of the same name.
                            // CheckBillInfo indexes data.Details and data.UserDefineDetail by the
                            // position of each imported detail, so these lists must keep the order
                            // of billIndex.Details.
                            WholeAllotIndexModelDto data = mapper.Map<WholeAllotIndexModelDto>(allotOutModel, c => c.CreateAutoAttributeMaps(typeof(WholeAllotIndexModelDto)));
                            data.UserDefineIndex = mapper.Map<WholeAllotUserDefineIndexDto>(allotOutModel, c => c.CreateAutoAttributeMaps(typeof(WholeAllotUserDefineIndexDto)));
                            data.BillType = billmodel;
                            data.Details = new List<WholeAllotBillModelDto>();
                            data.UserDefineDetail = new List<WholeAllotUserDefineIndexDto>();
                            mapper.Map(billIndex, data, c =>
                            {
                                c.CreateMap<WholeAllotIndexModel, WholeAllotIndexModelDto>();
                                c.CreateMap<WholeAllotBillModel, WholeAllotBillModelDto>();
                                c.CreateMap<WholeAllotUserDefineIndex, WholeAllotUserDefineIndexDto>();
                            });
                            mapper.Map(billIndex.UserDefineIndex, data.UserDefineIndex, c =>
                            {
                                c.CreateMap<WholeAllotUserDefineIndex, WholeAllotUserDefineIndexDto>();
                            });
                            // Set from the grouping step, where it ends as the number of
                            // spreadsheet rows in this bill.
                            data.DetailNum = billIndex.DetailNum.Value;
                            // CheckBillInfo may set ErrMsg on data; the DTO is added either way
                            // and reaches the save manager carrying that message.
                            CheckBillInfo(data, billIndex);
                            wholeData.Add(data);
                        }
                    }
                }
                //存储过程
                var wholeBillImportManager = Manger.Resolve<IWholeBillImportManager>();
                // The enum name of the bill-type number becomes InstallName for the manager.
                var wholeBillType = (WholeBillType)billmodel;
                wholeBillImportManager.Initialize(
                    new WholeBillImportManagerConfiguration()
                    {
                        ConnectionString = this.connectionString,
                        OperatorID = SessionManager.EID,
                        InstallName = wholeBillType.ToString(),
                        RandomID = "",
                        dbContext = IDbContext
                    });
                list = wholeBillImportManager.Save(wholeData);
                // Results are numbered by their position in the returned list, e.g. three results
                // get RowID 0, 1 and 2.
                int BillIndex = 0;
                list.ForEach(t =>
                {
                    t.RowID = BillIndex;
                    BillIndex++;
                });
            }
            catch (Exception ex)
            {
                // The message is logged with a "test:" prefix before rethrowing; the finally block
                // still closes the context.
                IocInstance.Log.Info("test:" + ex.Message);
                throw ex;
            }
            finally
            {
                IDbContext.Close();
                IDbContext.Dispose();
            }
            return list;
        }

        /// <summary>
        /// 检查单据主表信息
        /// </summary>
        /// <param name="billIndex"></param>
        /// <param name="group"></param>
        public void CheckBillInfo(WholeAllotIndexModelDto billIndex, WholeAllotIndexModel group)
        {
            // The ProcProcess created next reads this configInfo, so CID must be set before it is
            // built; the value stays on the shared object afterwards.
            configInfo.CID = 1;
            proc = new ProcProcess(IDbContext, configInfo);
            //明细表信息
            int i = 0;
            // i walks group.Details and indexes billIndex.Details and both UserDefineDetail lists
            // in parallel, so every list needs one entry per imported detail in the same order.
            foreach (var item in group.Details)
            {
                WholeAllotBillModel billModel = item;
                WholeAllotBillModelDto billModelDto = billIndex.Details[i];
                billModelDto.BillType = (BillType)(billIndex.BillType);
                //dto
                WholeAllotUserDefineIndexDto userDto = billIndex.UserDefineDetail[i];

                // The detail fields go in first, then the detail's custom fields over them, then
                // the bill-level settings that the spreadsheet row does not carry.
                ProcParamInAllotBillModel allotModel = mapper.Map<ProcParamInAllotBillModel>(billModel, c => c.CreateAutoAttributeMaps(typeof(ProcParamInAllotBillModel)));
                allotModel = mapper.Map(group.UserDefineDetail[i], allotModel, c => c.CreateAutoAttributeMaps(typeof(ProcParamInAllotBillModel)));
                allotModel.BillType = (BillType)billmodel;
                allotModel.InfoModel = infomodel;
                allotModel.isPtypeEntrycode = isPtypeEntrycode;
                // Unless multi-warehouse is on for this bill type, every detail takes the header's
                // out warehouse; with it on, a detail keeps its own and falls back only when
                // blank. Example: header A, detail B gives A when off and B when on; a blank
                // detail gives A. The in-warehouse below follows the same rule.
                if (!MulStockSetting.GetIsMulStock((BillType)billmodel) || string.IsNullOrEmpty(allotModel.KtypeInfo))
                {
                    allotModel.KtypeInfo = group.KtypeInfo;
                }
                if (!MulStockSetting.GetIsMulStock((BillType)billmodel) || string.IsNullOrEmpty(allotModel.InKtypeInfo))
                {
                    allotModel.InKtypeInfo = group.InKtypeInfo;
                }
                ProcParamOutAllotBillModel allotOutModel = new ProcParamOutAllotBillModel();

                // The first failing detail ends the method: ErrMsg names the 1-based row and
                // ErrNum holds the 0-based index, so the third detail gives "第3行" and ErrNum 2,
                // and later details stay unchecked and unmapped.
                proc.ExceProc(allotModel, allotOutModel, "GP_SingleAllotBillCheck");
                if (!string.IsNullOrEmpty(allotOutModel.ErrMsg))
                {
                    billIndex.ErrMsg = $"明细表中第{i + 1}行表体信息错误：{allotOutModel.ErrMsg}";
                    billIndex.ErrNum = i;
                    return;
                }
                //表体base 数据复制
                mapper.Map(allotOutModel, billModelDto, c => { c.CreateAutoAttributeMaps(typeof(WholeAllotBillModelDto)); });
                mapper.Map(allotOutModel, userDto, c => { c.CreateAutoAttributeMaps(typeof(WholeAllotUserDefineIndexDto)); });
                mapper.Map(billModel, billModelDto, c => { c.CreateAutoAttributeMaps(typeof(WholeAllotBillModelDto)); });
                mapper.Map(group.UserDefineDetail[i], userDto, c => { c.CreateAutoAttributeMaps(typeof(WholeAllotUserDefineIndexDto)); });
                // The out-side IDs returned by the check become the detail's generic KID and
                // CargoID.
                billModelDto.KID = billModelDto.KOutID;
                billModelDto.CargoID = billModelDto.OutCargoID;
                // Only the exact text "赠品" marks a gift, whose amounts go through
                // ZeroDetailCurrency; a blank value means a normal line priced by
                // CalculationDetailCurrency; any other text rejects the line.
                if (billModel.IsgiftInfo == "赠品")
                {
                    string groupCurrency = proc.ZeroDetailCurrency(billModelDto);
                    if (!string.IsNullOrEmpty(groupCurrency))
                    {
                        billIndex.ErrMsg = $"明细表中第{i + 1}行表体信息错误：{groupCurrency}";
                        billIndex.ErrNum = i;
                        return;
                    }


                    billModelDto.IsGift = true;

                }
                else if (string.IsNullOrEmpty(billModel.IsgiftInfo))
                {
                    string groupCurrency;
                    groupCurrency = proc.CalculationDetailCurrency(billModelDto);
                    if (!string.IsNullOrEmpty(groupCurrency))
                    {
                        billIndex.ErrMsg = $"明细表中第{i + 1}行表体信息错误：{groupCurrency}";
                        billIndex.ErrNum = i;
                        return;
                    }
                    // MPrice takes the imported PriceInfo as a decimal, or 0 when that lookup
                    // yields null.
                    billModelDto.MPrice = ObjectExtensions.GetDecimalValue(billModel, "PriceInfo") ?? 0;
                    billModelDto.IsGift = false;
                }
                else
                {
                    billIndex.ErrMsg = $"明细表中第{i + 1}行表体信息错误：状态为赠品或者为空";
                    billIndex.ErrNum = i;
                    return;
                }
                //规格换算
                proc.GoodsNumDetail(billModelDto);
                i++;
            }

            //表体信息检查
            string detailErrMsg = proc.CheckBillSerio(billIndex.Details);
            if (!string.IsNullOrEmpty(detailErrMsg))
            {
                billIndex.ErrMsg = detailErrMsg;
                return;
            }


        }



        /// <summary>
        ///拆分集合
        /// </summary>
        /// <param name="excellist"></param>
        /// <returns></returns>
        public List<WholeAllotIndexModel> GetDataFromTable(List<IHashObject> excellist)
        {
            List<WholeAllotIndexModel> list = new List<WholeAllotIndexModel>();
            //主表
            WholeAllotIndexModel index = null;
            //表体
            WholeAllotBillModel bill = null;
            //组头
            WholeAllotUserDefineIndex userIndex = null;
            //主表数量
            int lineCountIndex = 0;
            //明细数量
            int detailCountIndex = 1;
            // Bills are formed from consecutive rows only: a row joins the last bill when its
            // header and custom header equal that bill's, otherwise it starts a new one, so equal
            // headers separated by another bill give two bills.
            for (int i = 0; i < excellist.Count; i++)
            {

                try
                {
                    // Any conversion exception turns the row into a bill holding only the message;
                    // that entry then becomes the comparison target for the next row.
                    index = ExcelDataConvert.HashObjectToModel<WholeAllotIndexModel>(excellist[i], false);
                    index.Details = new List<WholeAllotBillModel>();
                    index.UserDefineDetail = new List<WholeAllotUserDefineIndex>();
                    bill = ExcelDataConvert.HashObjectToModel<WholeAllotBillModel>(excellist[i], true);
                    userIndex = ExcelDataConvert.HashObjectToModel<WholeAllotUserDefineIndex>(excellist[i], true);
                }
                catch (Exception ex)
                {
                    var dto = new WholeAllotIndexModel()
                    {
                        ErrMsg = ex.Message
                    };
                    list.Add(dto);
                    continue;
                }

                //---增加方法，对Index 的UserDefine 赋值-----------
                int aa = 0;
                WholeAllotUserDefineIndex userDefineModel = (ExcelDataConvert.HashObjectToModel<WholeAllotUserDefineIndex>(excellist[i], false));
                index.UserDefineIndex = userDefineModel;
                if (i > 0 && ExcelDataConvert.ModelEqualModel<WholeAllotIndexModel>(index, list[list.Count - 1]) && ExcelDataConvert.ModelEqualModel(index.UserDefineIndex, list[list.Count - 1].UserDefineIndex))
                {
                    // detailCountIndex counts rows in the current bill from 1. If the third row of
                    // a bill carries the first error, the count is 3, the message moves to the
                    // bill and ErrNum becomes 2; later errors in the same bill are not copied.
                    lineCountIndex++;
                    detailCountIndex++;
                    if (string.IsNullOrEmpty(list[list.Count - 1].ErrMsg) && !string.IsNullOrEmpty(index.ErrMsg))
                    {
                        list[list.Count - 1].ErrMsg = index.ErrMsg;
                        list[list.Count - 1].ErrNum = detailCountIndex - 1;
                    }
                    // The freshly parsed header is dropped and this row's detail joins the
                    // existing bill; aa = 1 stops it from being added again.
                    index = list[list.Count - 1];
                    aa = 1;
                }
                else
                {
                    lineCountIndex = 0;
                    detailCountIndex = 1;
                    // A new bill restarts both counters and clears ErrNum.
                    index.ErrNum = 0;
                }
                // Rewritten on every row, so after the last row of a bill it equals that bill's
                // row count.
                index.DetailNum = detailCountIndex;
                index.Details.Add(bill);
                index.UserDefineDetail.Add(userIndex);
                if (aa == 0)
                {
                    list.Add(index);
                }
            }
            return list;
        }


        #region 导入入库复制单元格
        /// <summary>
        /// 导入入库复制单元格
        /// </summary>
        /// <param name="t"></param>
        /// <param name="columns"></param>
        /// <returns></returns>
        public DataTable CopyDataTable(DataTable t, List<Column> columns)
        {
            // Switched-off feature columns are blanked before the checks, so they count as empty
            // from here on.
            UpdateData(t);
            for (int i = 0; i < t.Rows.Count; i++)
            {
                // isHave is -1 before any decision, 0 when the first header cell is blank so the
                // row will be copied, and 1 when the first cell is filled so the row carries its
                // own header.
                int isHave = -1; //表头 必输 （字段0-5） 是否都输入
                for (int j = 0; j < 6; j++)
                {

                    //验证表头数据是否必输
                    if (string.IsNullOrEmpty(t.Rows[i][j].ToString().Trim()))
                    {
                        //当前表头字段列名称 ,   列数据 
                        var ce = columns[j].Caption;
                        var data = columns[j].DataField;
                        // A blank BtypeInfo is accepted when third-party pay is off.
                        if (!UserConfigSetting.UsedThirdPartyPay && (data.Equals("BtypeInfo"))) { continue; }
                        // A blank header cell is an error on the first row or after a failed row,
                        // since there is no valid row to copy from.
                        if (i == 0 || !string.IsNullOrEmpty(t.Rows[i - 1]["ErrMsg"].ToString()))
                        {
                            t.Rows[i]["ErrMsg"] = i == 0 ? string.Format("第一行整单导入{0}不能为空", ce) : "上一行数据不完整不能复制";
                            break;
                        }
                        if (j == 0)
                        {
                            isHave = 0;
                        }
                        else
                        {
                            // Filled first cell followed by a blank one, e.g. "x", "y", "" fails
                            // at the third cell.
                            if (isHave == 1)
                            {
                                t.Rows[i]["ErrMsg"] = "每行的表头或全填或全不填";
                                break;
                            }
                        }
                        continue;
                    }
                    else
                    {
                        //表头第一格有值，后续应该为有值 isHave = 0 
                        if (isHave == 0)
                        {
                            t.Rows[i]["ErrMsg"] = "每行的表头或全填或全不填";
                            isHave = -1;
                            break;
                        }
                        //表头第一格为空，后续格为空 则可复制上一行  isHave = 1
                        else if (isHave == -1)
                        {
                            isHave = 1;
                        }
                    }
                }
                //设置 isHave = 0 的未复制的情况
                //以此为基准 ，自定义表头表体字段，表体字段 应为全空 存在非空是 设置错误码
                //复制 表头 表体 字段
                if (isHave == 0)
                {
                    //自定义表头表体字段，表体字段 
                    for (int j = 6; j < 39; j++)
                    {
                        if (!string.IsNullOrEmpty(t.Rows[i][j].ToString().Trim()))
                        {
                            t.Rows[i]["ErrMsg"] = "每行的表头或全填或全不填";
                            break;
                        }
                    }
                    //复制
                    for (int k = 0; k < 39; k++)
                    {
                        t.Rows[i][k] = t.Rows[i - 1][k];
                    }

                }
            }

            return t;
        }
        #endregion

        /// <summary>
        /// Each optional-feature column is blanked on every row when its UserConfigSetting switch
        /// is off, so disabled features carry no imported values; all four columns must exist in
        /// the table, or the DataRow indexer throws.
        /// </summary>
        public void UpdateData(DataTable t)
        {
            foreach (DataRow dr in t.Rows)
            {
                if (!UserConfigSetting.IsFreeItem)
                {
                    dr["ItemInfo"] = "";
                }
                if (!UserConfigSetting.IfUseProduceDate)
                {
                    dr["ProduceDate"] = "";
                }
                if (!UserConfigSetting.IfUseValidDate)
                {
                    dr["ValidDate"] = "";
                }
                if (!UserConfigSetting.IfUseGoodsNumber)
                {
                    dr["GoodsNumber"] = "";
                }
            }
        }
    }
}
