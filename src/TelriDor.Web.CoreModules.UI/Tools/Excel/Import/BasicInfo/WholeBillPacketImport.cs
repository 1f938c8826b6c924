/*
 * Imports a packet bill with many documents from an Excel sheet in two passes, and each pass opens
 * and disposes its own IDbContext. LoadVerify prepares the raw table: UpdateData blanks columns
 * turned off in user settings, CopyDataTable fills a row with a blank header from the row above,
 * and CheckUserDefine flags missing required custom fields. SaveExcelData takes the hash objects
 * back and lets GetDataFromTable fold consecutive rows with an equal header into one document.
 * Each document then goes through the GP_WholeBillCheck and GP_WholeDataFeeCheck procedures, and
 * CheckBillInfo checks its lines with GP_PacketBillCheck. Each document adds exactly one entry to
 * a list that goes to IWholeBillImportManager.Save, and CheckBillInfo depends on the context,
 * configInfo and proc state that SaveExcelData sets up.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.Import.Model.WholeInfo;
using TelriDor.Web.Core.Import.WholeBillImport;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo.WholeModel;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo.WholeModel.PacketModel;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    /// <summary>
    /// Set up once per import through the constructor; the same billmodel integer is cast to
    /// ExcelType here and later to BillType and WholeBillType.
    /// </summary>
    public class WholeBillPacketImport: BaseExcelTransfer,IExcelTransfer
    {
        #region 属性以及构造函数
        private int billmodel { get; set; } 
        /// <summary>
        /// Passed unchanged as InfoModel to GP_WholeBillCheck, GP_WholeDataFeeCheck and
        /// GP_PacketBillCheck.
        /// </summary>
        private int infomodel;   //代单模式：经营/委托
        /// <summary>
        /// Cast to PriceSelect for configInfo in the constructor.
        /// </summary>
        private int salemodel;
        private bool isPtypeUserCode;
        /// <summary>
        /// Used when a document's PacketDiff cell is empty: 0 selects the first default text in
        /// SaveExcelData, and any other value selects the second.
        /// </summary>
        private int packetdiff;

        /// <summary>
        /// Sent with every line as procInParam.isPtypeEntrycode and also stored in
        /// configInfo.Bybtypeentrycode.
        /// </summary>
        private bool isPtypeEntrycode;  //是否按条码扫描导入
        private ICreateMapper mapper { get; set; }
        public ConfigInfo configInfo { get; set; }
        /// <summary>
        /// Recreated for each document in SaveExcelData and again in CheckBillInfo after
        /// configInfo.Rate and CID are set, so each document's checks start from a fresh
        /// ProcProcess.
        /// </summary>
        public ProcProcess proc { get; set; }
        public void test()
        {
          
        }

        /// <summary>
        /// The body only stores settings and resolves the mapper from the container; the database
        /// context is created later, once per call.
        /// </summary>
        public WholeBillPacketImport(string connectionString, int billmodel, int infomodel, int salemodel, bool isPtypeUserCode, bool isPtypeEntrycode, int packetdiff, string configModule = "-1") : base(connectionString, configModule)
        {
            //初始化计算规则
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
            this.packetdiff = packetdiff;
            mapper = Manger.Resolve<ICreateMapper>();
        }
        #endregion

        #region 加工值代码值和名称值互转
        public void AfterLoad()
        {
        }
        #endregion

        #region 导出
     
        /// <summary>
        /// 第一次读取Excel加载
        /// </summary>
        /// <returns></returns>
        public List<Galbenia.Web.Script.IHashObject> LoadVerify(DataTable excelData, List<Column> columns)
        {
            // CopyDataTable edits excelData in place and returns the same table, so dt and
            // excelData are one object and later checks see the copied header values.
            DataTable dt = CopyDataTable(excelData, columns);
            // Writes ErrMsg into the rows of dt; DataPreCheckWhole then receives the same marked
            // table.
            CheckUserDefine(dt, columns);
            DataTable data = DataPreCheckWhole(dt, columns);
            return ExcelDataConvert.DataTabelToList(data);
        }

        #endregion

        #region 保存
        /// <summary>
        /// Loads the configured custom columns of this bill type for the header (DetailPart 0), the
        /// out-stock lines (1) and the in-stock lines (2), and writes ErrMsg on a row when a
        /// displayed, required one is blank. Line columns are matched by a caption made of an
        /// out-stock or in-stock prefix plus the configured name. Each message overwrites the one
        /// before it, so a row keeps only the last missing field found, and an ErrMsg set earlier
        /// by CopyDataTable is replaced.
        /// </summary>
        public void CheckUserDefine(DataTable excelData, List<Column> columns)
        {
            List<UserDefineColumn> Index = new List<UserDefineColumn>();
            List<UserDefineColumn> DOInfo = new List<UserDefineColumn>();
            List<UserDefineColumn> DInInfo = new List<UserDefineColumn>();
            // Assigns the shared IDbContext field; the finally block disposes it when this method
            // ends.
            IDbContext = DbContextFacotry.Create();
            try
            {

                //获取自定义列
                string sql = "select ud.ColumnID ,\r\n                            ud.UserDefineColumnName AS DataFieldName ,\r\n                            ud.UserDefineColumnName ,\r\n                            ud.DefaultName AS ColumnName ,\r\n                            ud.IsMustInput,ud.IsDisplay  from Sys_Column_UserDefine ud inner join Sys_Column_ConfigMoudle ccm on ud.ConfigModuleID=ccm.ConfigModuleID \r\n                            WHERE ccm.BillType =@billType AND ccm.DetailPart=0";
                SqlDbParameters parm = new SqlDbParameters();
                // The same parameter set serves all three queries, which differ only in
                // DetailPart.
                parm.Add("@billType", this.billmodel);
                Index = IDbContext.Query<UserDefineColumn>(sql, parm).ToList();
                string sql2 = "select ud.ColumnID ,\r\n                            ud.UserDefineColumnName AS DataFieldName ,\r\n                            ud.UserDefineColumnName ,\r\n                            ud.DefaultName AS ColumnName ,\r\n                            ud.IsMustInput,ud.IsDisplay  from Sys_Column_UserDefine ud inner join Sys_Column_ConfigMoudle ccm on ud.ConfigModuleID=ccm.ConfigModuleID \r\n                            WHERE ccm.BillType =@billType AND ccm.DetailPart=1";
                DOInfo = IDbContext.Query<UserDefineColumn>(sql2, parm).ToList();
                string sql3 = "select ud.ColumnID ,\r\n                            ud.UserDefineColumnName AS DataFieldName ,\r\n                            ud.UserDefineColumnName ,\r\n                            ud.DefaultName AS ColumnName ,\r\n                            ud.IsMustInput,ud.IsDisplay  from Sys_Column_UserDefine ud inner join Sys_Column_ConfigMoudle ccm on ud.ConfigModuleID=ccm.ConfigModuleID \r\n                            WHERE ccm.BillType =@billType AND ccm.DetailPart=2";
                DInInfo = IDbContext.Query<UserDefineColumn>(sql3, parm).ToList();
                foreach (DataRow row in excelData.Rows)
                {

                    foreach (UserDefineColumn column in Index.Where(t => t.IsMustInput && t.IsDisplay))
                    {
                        // Each required, displayed custom column needs a sheet column with exactly
                        // this caption; otherwise curcol is null and the indexer below throws,
                        // which ends the whole check.
                        Column curcol = columns.Find(t => t.Caption == column.ColumnName);
                        if (string.IsNullOrEmpty(row[curcol.DataField].ToString()))
                        {
                            row["ErrMsg"] = $"表头自定义：{curcol.Caption}为必填项!";
                        }
                    }
                    foreach (UserDefineColumn column in DOInfo.Where(t => t.IsMustInput && t.IsDisplay))
                    {
                        Column curcol = columns.Find(t => t.Caption == "出库" + column.ColumnName);
                        if (string.IsNullOrEmpty(row[curcol.DataField].ToString()))
                        {
                            row["ErrMsg"] = $"出库表体自定义：{curcol.Caption}为必填项!";
                        }
                    }
                    foreach (UserDefineColumn column in DInInfo.Where(t => t.IsMustInput && t.IsDisplay))
                    {
                        Column curcol = columns.Find(t => t.Caption == "入库" + column.ColumnName);
                        if (string.IsNullOrEmpty(row[curcol.DataField].ToString()))
                        {
                            row["ErrMsg"] = $"入库表体自定义：{curcol.Caption}为必填项!";
                        }
                    }
                    // Custom sheet columns whose caption matches no displayed column of any part
                    // are cleared, so hidden fields import nothing: decimal columns become DBNull
                    // and the rest become an empty string.
                    foreach (Column col in columns.Where(t => t.IsUserDefine))
                    {
                        var index = Index.Where(t => t.IsDisplay);
                        var DO = DOInfo.Where(t => t.IsDisplay);
                        var DI = DInInfo.Where(t => t.IsDisplay);
                        if (index.FirstOrDefault(t => t.ColumnName == col.Caption) == null && DO.FirstOrDefault(t => "出库" + t.ColumnName == col.Caption) == null && DI.FirstOrDefault(t => "入库" + t.ColumnName == col.Caption) == null)
                        {
                            if (col.DataType == "System.Decimal")
                            {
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
                IDbContext.Dispose();
            }
        }

        /// <summary>
        /// 第二次读取真正导入
        /// </summary>
        /// <param name="excelData"></param>
        /// <returns></returns>
        public List<ResultData> SaveExcelData(List<Galbenia.Web.Script.IHashObject> excelData)
        {
            //1.指针转实体
            var datasource = GetDataFromTable(excelData);
            //调proc批处理
            List<ResultData> resultList = null;
            // Gets exactly one entry per document. That entry is either an error-only dto, when
            // conversion, the header check or the fee check fails, or the full dto finished by
            // CheckBillInfo, which may itself carry a line error.
            List<WholePacketIndexModelDto> billList = new List<WholePacketIndexModelDto>();
            try
            {
                // The context opened here stays open for CheckBillInfo and for the import manager,
                // and is closed only in the finally block.
                IDbContext = DbContextFacotry.Create();
                DataTable FeeShareTable = new DataTable();
                #region 构造费用分摊参数

                // Columns of the table parameter for GP_WholeDataFeeCheck; one table is reused for
                // every document and cleared before each one.
                string[] Columns = { "Frowid", "wrowid", "FeeAInfo", "FeeBInfo", "FeePayType", "FeeAccInfo", "NTotalFee" };
                foreach (string column in Columns)
                {
                    FeeShareTable.Columns.Add(column);
                }
                // Goes up once for each document that passes conversion, including ones the checks
                // later reject, so the first such document sends 1 and the second sends 2.
                int wrowId = 1;
                #endregion
                foreach (var group in datasource)
                {
                    // Conversion and grouping errors from GetDataFromTable skip every database
                    // check.
                    if (!string.IsNullOrEmpty(group.ErrMsg))
                    {
                        WholePacketIndexModelDto billDto1 = new WholePacketIndexModelDto();
                        // DetailNum must be set here; a conversion-error document has no
                        // DetailNum and stands for its one sheet row.
                        billDto1.DetailNum = group.DetailNum ?? 1;
                        billDto1.ErrNum = group.ErrNum;
                        billDto1.ErrMsg = group.ErrMsg;
                        billList.Add(billDto1);
                        continue;
                    }
                    if (string.IsNullOrEmpty(group.PacketDiff))
                    {
                        //默认计入拆装差价项目  0 计入差额项目,1按比例计算成本
                        group.PacketDiff = packetdiff == 0 ? "计入拆装差价项目" : "按金额比例重新计算差额成本";
                    }
                    //转化proc所需参数类型
                    ProcParamInPacketModel procParam = mapper.Map<ProcParamInPacketModel>(group, config => config.CreateAutoAttributeMaps(typeof(ProcParamInPacketModel)));
                    // Header custom fields are mapped onto the same parameter object after the
                    // header values, so a property present in both takes the custom-field value.
                    procParam = mapper.Map(group.UserDefineIndex, procParam, config => config.CreateAutoAttributeMaps(typeof(ProcParamInModel)));
                    procParam.BillType = (BillType)this.billmodel;
                    procParam.InfoModel = infomodel;
                    ProcParamOutPacketModel outPacketModelBill = new ProcParamOutPacketModel();
                    proc = new ProcProcess(IDbContext, configInfo);
                    #region 费用分摊
                    // Only the current document's fee rows are sent to the procedure.
                    FeeShareTable.Clear();
                    foreach (var detail in group.FeeSharelist)
                    {
                        DataRow dr = FeeShareTable.NewRow();
                        dr["WRowId"] = wrowId;
                        // GetDataFromTable allows at most one fee share per document, so this is
                        // always 1; the result handling subtracts 1 from frowid to find that fee
                        // share again at index 0.
                        dr["Frowid"] = 1;  //固定为1
                        dr["FeeAInfo"] = detail.FeeAInfo;  //费用项目编码
                        dr["FeeBInfo"] = detail.FeeBInfo;  //费用结算单位编码
                        // Every row takes its pay type from the first fee share: the one pay-type
                        // text compared here gives 0, and any other text gives 1.
                        dr["FeePayType"] = group.FeeSharelist[0].FeePayType == "代客垫付" ? 0 : 1;
                        // Account codes are joined with commas in list order, so accounts A and B
                        // become "A,B"; the FeePayAID ids returned by the procedure are split and
                        // matched back to the accounts by that same position.
                        dr["FeeAccInfo"] = string.Join(",", detail.feeaccountlist.Select(t => t.FeeAccInfo));
                        dr["NTotalFee"] = detail.NTotalFee;
                        FeeShareTable.Rows.Add(dr);
                    }
                    wrowId++;
                    #endregion
                    // Fills outPacketModelBill from the header check; a non-empty ErrMsg rejects
                    // the whole document before its fees and lines are checked.
                    proc.ExceProc<ProcParamInPacketModel, ProcParamOutPacketModel>(procParam, outPacketModelBill, "GP_WholeBillCheck");
                    if (!string.IsNullOrEmpty(outPacketModelBill.ErrMsg))
                    {
                        WholePacketIndexModelDto billDto1 = new WholePacketIndexModelDto();
                        // Every document that reaches this point was given a DetailNum in
                        // GetDataFromTable, so Value has a value.
                        billDto1.DetailNum = group.DetailNum.Value;
                        billDto1.ErrNum = group.ErrNum;
                        billDto1.ErrMsg = outPacketModelBill.ErrMsg;
                        billList.Add(billDto1);
                    }
                    else
                    {
                        SqlDbParameters par = new SqlDbParameters();
                        par.Add("@InfoModel", infomodel);
                        par.Add("@BillType", billmodel);
                        par.Add("@TB_WholeFeeShare", FeeShareTable);
                        // Runs inside the context's current transaction; only the first returned
                        // table is read below.
                        DataTable[] dt = IDbContext.ExecuteProcedureEx("GP_WholeDataFeeCheck", par, IDbContext.Transaction);
                        #region 实体转换
                        // Procedure output is mapped first and the sheet model second, so sheet
                        // values overwrite output values of the same name. Mapping group also
                        // builds Details and UserDefineDetail with one entry per source entry, and
                        // CheckBillInfo indexes these in step with group.
                        WholePacketIndexModelDto billDto = mapper.Map<WholePacketIndexModelDto>(outPacketModelBill, config => config.CreateAutoAttributeMaps(typeof(WholePacketIndexModelDto)));
                        billDto.UserDefineIndex = mapper.Map<WholeUserDefineIndexDto>(outPacketModelBill, config => config.CreateAutoAttributeMaps(typeof(WholeUserDefineIndexDto)));
                        billDto.BillType = this.billmodel;
                        billDto.Details = new List<WholePacketBillModelDto>();
                        billDto.UserDefineDetail = new List<WholeUserDefineIndexDto>();
                        mapper.Map(group, billDto, config =>
                        {
                            config.CreateMap<WholePacketIndexModel, WholePacketIndexModelDto>();
                            config.CreateMap<WholePacketBillModel, WholePacketBillModelDto>();
                            config.CreateMap<WholeUserDefineIndex, WholeUserDefineIndexDto>();
                        });
                        mapper.Map(group.UserDefineIndex, billDto.UserDefineIndex, config => { config.CreateMap<WholeUserDefineIndex, WholeUserDefineIndexDto>(); });
                        billDto.DetailNum = group.DetailNum.Value;
                        // Warehouse ids are copied only when the header check returned them;
                        // otherwise the dto keeps its defaults.
                        if (outPacketModelBill.KInID != null)
                        {
                            billDto.KInID = outPacketModelBill.KInID.Value;
                        }
                        if (outPacketModelBill.KOutID != null)
                        {
                            billDto.KOutID = outPacketModelBill.KOutID.Value;
                        }
                        // Set when the fee check reports an error, so the document is recorded
                        // only once, as an error-only entry, and CheckBillInfo is skipped.
                        bool flag = false;
                        billDto.FeeSharelist = new List<WholeFeeShare>();
                        if (dt != null && dt.Length > 0)
                        {

                            //费用分摊
                            for (int i = 0; i < dt[0].Rows.Count; i++)
                            {
                                // Column 0 of each result row carries an error text; the first
                                // non-empty one stops the remaining rows from being read.
                                string msg = dt[0].Rows[i][0].ToString();
                                if (!string.IsNullOrEmpty(msg))
                                {
                                    WholePacketIndexModelDto billDto1 = new WholePacketIndexModelDto();
                                    billDto1.DetailNum = group.DetailNum.Value;
                                    billDto1.ErrNum = group.ErrNum;
                                    billDto1.ErrMsg = msg;
                                    billList.Add(billDto1);
                                    flag = true;
                                    break;
                                }
                                WholeFeeShare feeShare = ExcelDataConvert.DataRowConvertEntity<WholeFeeShare>(dt[0].Rows[i]);
                                // The fee share keeps the account list gathered from the sheet,
                                // found through frowid, which is 1 in every row sent and so gives
                                // index 0.
                                feeShare.feeaccountlist = group.FeeSharelist[Convert.ToInt32(dt[0].Rows[i]["frowid"]) - 1].feeaccountlist;
                                string[] FeeAccAID = dt[0].Rows[i]["FeePayAID"].ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int j = 0; j < FeeAccAID.Length; j++)
                                {
                                    int n = 0;
                                    if (int.TryParse(FeeAccAID[j], out n))
                                    {
                                        // Ids are matched to accounts by position; an entry that
                                        // does not parse as an integer leaves that account's
                                        // FeePayAID unchanged.
                                        feeShare.feeaccountlist[j].FeePayAID = n;
                                    }
                                }
                                billDto.FeeSharelist.Add(feeShare);
                            }
                        }
                        if (!flag)
                        {
                            //应付费用参数赋值,检查明细表数据
                            CheckBillInfo(billDto, group);
                            billList.Add(billDto);
                        }
                        #endregion
                    }
                }
                // Resolved once after all documents are checked; it receives this method's
                // context, so saving uses the same connection as the checks.
                IWholeBillImportManager manager = Manger.Resolve<IWholeBillImportManager>();
                WholeBillType billType = (WholeBillType)billmodel;
                manager.Initialize(new WholeBillImportManagerConfiguration()
                {
                    ConnectionString = this.connectionString,
                    OperatorID = SessionManager.EID,
                    InstallName = billType.ToString(),
                    RandomID = "",
                    dbContext = IDbContext
                });
                resultList = manager.Save(billList);
                #region 行号赋值
                //利用lambda表达式赋值
                int BillIndex = 0;
                // Numbers the results from 0 in the order Save returned them.
                resultList.ForEach(t =>
                {
                    t.RowID = BillIndex;
                    BillIndex++;
                });
                #endregion
            }
            catch (Exception ex)
            {
                // Logs the message and rethrows; the finally block still closes and disposes the
                // context.
                TelriDor.LoggerExtension.Info(FrameWorks.IocInstance.Log, "test:" + ex.Message);
                throw ex;
            }
            finally
            {
                IDbContext.Close();
                IDbContext.Dispose();
            }
            return resultList;
        }
        /// <summary>
        /// 检查表体信息
        /// </summary>
        /// <param name="billIndex"></param>
        /// <param name="group"></param>
        public void CheckBillInfo(WholePacketIndexModelDto billIndex, WholePacketIndexModel group)
        {
            decimal discountRate = 1;
            configInfo.Rate = billIndex.Rate;
            // CID must have a value after the header mapping, or Value throws.
            configInfo.CID = billIndex.CID.Value;
            // Rebuilt so the line checks use this document's Rate and CID.
            proc = new ProcProcess(IDbContext, configInfo);
            //由于region不认同行的并行关系 只能用for循环
            for (int i = 0; i < group.Details.Count(); i++)
            {

                //表体分为明细表体和自定义表体
                //处理明细
                #region 明细处理
                WholePacketBillModel detail = group.Details[i];
                // Details was filled by mapping group in SaveExcelData, so index i refers to the
                // same line in both lists.
                WholePacketBillModelDto billDtoDetail = billIndex.Details[i];
                billDtoDetail.BillType = (BillType)billIndex.BillType;

                // GetDataFromTable adds two entries per line, so line i takes the out-stock
                // custom-field entry at index 2 * i.
                WholeUserDefineIndexDto userdefine = billIndex.UserDefineDetail[2 * i];
                //手动映射明细自定义
                ProcParamInPacketBillModel procInParam = mapper.Map<ProcParamInPacketBillModel>(detail, config => { config.CreateAutoAttributeMaps(typeof(ProcParamInPacketBillModel)); });
                // Only the line's out-stock custom entry is mapped into the procedure parameters.
                mapper.Map<WholeUserDefineIndex, ProcParamInPacketBillModel>(group.UserDefineDetail[2 * i], procInParam, config => { config.CreateAutoAttributeMaps(typeof(ProcParamInPacketBillModel)); });
                procInParam.BillType = (BillType)this.billmodel;
                procInParam.InfoModel = infomodel;
                procInParam.isPtypeEntrycode = isPtypeEntrycode;
                ProcParamOutPacketBillModel outPacketModelBill = new ProcParamOutPacketBillModel();

                // An in-stock unit, a non-zero price or a non-zero quantity means the in-stock
                // side is in use and needs a product; a null or zero number counts as not filled.
                if (!string.IsNullOrEmpty(detail.UnitInfo_In) || (detail.PriceInfo_In != null && detail.PriceInfo_In != 0) || (detail.MQty_In != null && detail.MQty_In != 0))
                {
                    if (string.IsNullOrEmpty(detail.PtypeInfo_In))
                    {
                        billIndex.ErrMsg = $"明细表中第{i + 1}行表体信息错误：请填写入库商品！";
                        billIndex.ErrNum = i;
                        return;
                    }
                }
                // Likewise, an out-stock unit or a non-zero out-stock quantity needs an out-stock
                // product.
                if (!string.IsNullOrEmpty(detail.UnitInfo) || (detail.MQty != null && detail.MQty != 0))
                {

                    if (string.IsNullOrEmpty(detail.PtypeInfo))
                    {
                        billIndex.ErrMsg = $"明细表中第{i + 1}行表体信息错误：请填写出库商品！";
                        billIndex.ErrNum = i;
                        return;
                    }
                }
                //使用总库功能 多库存明细的仓库信息应该使用表头仓库信息
                if (MulStockSetting.GetIsMulStock((BillType)this.billmodel) == false || string.IsNullOrEmpty(procInParam.KtypeInfoSon_In))
                {
                    procInParam.KtypeInfoSon_In = group.KInInfo;
                }
                if (MulStockSetting.GetIsMulStock((BillType)this.billmodel) == false || string.IsNullOrEmpty(procInParam.KtypeInfoSon))
                {
                    procInParam.KtypeInfoSon = group.KOutInfo;
                }
                proc.ExceProc<ProcParamInPacketBillModel, ProcParamOutPacketBillModel>(procInParam, outPacketModelBill, "GP_PacketBillCheck");
                if (!string.IsNullOrEmpty(outPacketModelBill.ErrMsg))
                {
                    billIndex.ErrMsg = $"明细表中第{i + 1}行表体信息错误：" + outPacketModelBill.ErrMsg;
                    billIndex.ErrNum = i;
                    return;
                }
                // Procedure output is mapped before the sheet line, so sheet values win for shared
                // property names; the custom entry follows the same order.
                mapper.Map(outPacketModelBill, billDtoDetail, config => config.CreateAutoAttributeMaps(typeof(WholePacketBillModelDto)));
                mapper.Map(outPacketModelBill, userdefine, config => { config.CreateAutoAttributeMaps(typeof(WholeUserDefineIndexDto)); });
                mapper.Map(detail, billDtoDetail, config => config.CreateAutoAttributeMaps(typeof(WholePacketBillModelDto)));
                mapper.Map(group.UserDefineDetail[2 * i], userdefine, config => { config.CreateAutoAttributeMaps(typeof(WholeUserDefineIndexDto)); });

                billDtoDetail.Rate = billIndex.Rate;

                //赠品判断

                if (detail.IsgiftInfo == "赠品")
                {
                    // The gift text zeroes the line's amounts through ZeroDetailCurrency, an empty
                    // cell prices the line with CalculationDetailCurrency, and any other text is
                    // an error.
                    string msg = proc.ZeroDetailCurrency(billDtoDetail);
                    if (!string.IsNullOrEmpty(msg))
                    {
                        billIndex.ErrMsg = $"明细表中第{i + 1}行表体信息错误：" + msg;
                        billIndex.ErrNum = i;
                        return;
                    }
                    billDtoDetail.IsGift = true;
                }
                else if (string.IsNullOrEmpty(detail.IsgiftInfo))
                {
                    string msg = proc.CalculationDetailCurrency(billDtoDetail);
                    if (!string.IsNullOrEmpty(msg))
                    {
                        billIndex.ErrMsg = $"明细表中第{i + 1}行表体信息错误：" + msg;
                        billIndex.ErrNum = i;
                        return;
                    }
                    billDtoDetail.IsGift = false;
                }
                else
                {
                    billIndex.ErrMsg = $"明细表中第{i + 1}行表体信息错误：状态为赠品或者为空";
                    billIndex.ErrNum = i;
                    return;
                }



                #endregion
            }
            // Tax and discount come only from the first line, with a discount of 1 when there are
            // no lines; the totals sum all lines, so line totals of 100 and 50 give 150.
            billIndex.Tax = billIndex.Details.Count > 0 ? billIndex.Details[0].Tax : 0;
            billIndex.Discount = billIndex.Details.Count > 0 ? billIndex.Details[0].Discount : discountRate;
            billIndex.TotalMoney = billIndex.Details.Sum(it => it.Total);
            billIndex.TotalQty = billIndex.Details.Sum(it => it.Qty);
        }
        /// <summary>
        /// 指针转实体
        /// </summary>
        /// <param name="excellist"></param>
        /// <returns></returns>
        public List<WholePacketIndexModel> GetDataFromTable(List<Galbenia.Web.Script.IHashObject> excellist)
        {
            // Turns each sheet row into header, line, custom-field and fee objects. A row is
            // folded into the previous document when its header and header custom fields equal
            // that document's. Each row either starts a new document that is added to modelList or
            // merges into the last one, so modelList is never empty after the first row. A row
            // that fails conversion becomes a document that holds only ErrMsg.
            List<WholePacketIndexModel> modelList = new List<WholePacketIndexModel>();
            WholePacketIndexModel model = null;
            WholePacketBillModel detailModel = null;
            WholeUserDefineIndex userdefine = null;
            WholeUserDefineIndex_In userdefine_In = null;
            WholeFeeShare FeeShare = null;
            WholeFeeAccount feeaccount = null;
            int rownum = 0;  //行 = 1开始
            // Position of the current row within its document, 1 for the row that starts it; three
            // rows with equal headers give 1, 2 and 3, and DetailNum ends at 3.
            int detailnum = 1;  //表体从第1开始
            for (int i = 0; i < excellist.Count; i++)
            {
                try
                {
                    model = ExcelDataConvert.HashObjectToModel<WholePacketIndexModel>(excellist[i], false);
                    model.Details = new List<WholePacketBillModel>();
                    model.UserDefineDetail = new List<WholeUserDefineIndex>();
                    model.FeeSharelist = new List<WholeFeeShare>();
                    detailModel = ExcelDataConvert.HashObjectToModel<WholePacketBillModel>(excellist[i], true);
                    userdefine = ExcelDataConvert.HashObjectToModel<WholeUserDefineIndex>(excellist[i], true);
                    userdefine_In = ExcelDataConvert.HashObjectToModel<WholeUserDefineIndex_In>(excellist[i], true);
                    FeeShare = ExcelDataConvert.HashObjectToModel<WholeFeeShare>(excellist[i], false);
                    feeaccount = ExcelDataConvert.HashObjectToModel<WholeFeeAccount>(excellist[i], true);
                }
                catch (Exception ex)
                {
                    // The failed row is recorded as its own document and none of its fee or line
                    // data is read.
                    WholePacketIndexModel errmodel = new WholePacketIndexModel()
                    {
                        ErrMsg = ex.Message
                    };
                    modelList.Add(errmodel);
                    continue;
                }
                // Becomes 1 once the row has merged into the last document, which is already in
                // modelList and must not be added again.
                int equalsign = 0;
                WholeUserDefineIndex userdefine_Index = ExcelDataConvert.HashObjectToModel<WholeUserDefineIndex>(excellist[i], false);

                model.UserDefineIndex = userdefine_Index;
                //若是同一行数据 则不添加org 错误信息赋值给之前的行
                if (i > 0 && ExcelDataConvert.ModelEqualModel(model, modelList[modelList.Count - 1])
                    && ExcelDataConvert.ModelEqualModel(model.UserDefineIndex, modelList[modelList.Count - 1].UserDefineIndex))
                {

                    // For a merged row the document keeps its first error, and ErrNum records the
                    // 0-based line where a later row's error first appeared, which is detailnum -
                    // 1 after the increment.
                    rownum++;
                    detailnum++;
                    if (string.IsNullOrEmpty(modelList[modelList.Count - 1].ErrMsg) && !string.IsNullOrEmpty(model.ErrMsg))
                    {
                        modelList[modelList.Count - 1].ErrMsg = model.ErrMsg;
                        modelList[modelList.Count - 1].ErrNum = detailnum - 1;
                    }
                    // From here on model is the existing document, so the fee and line data below
                    // are added to it.
                    model = modelList[modelList.Count - 1];
                    equalsign = 1;
                }
                else
                {
                    // A new document restarts line numbering at 1 and clears ErrNum.
                    rownum = 0;
                    detailnum = 1;
                    model.ErrNum = 0;
                }
                //表体从第一行开始
                model.DetailNum = detailnum;
                // A fee share counts as present when its settlement unit is filled or its total is
                // non-zero; only one distinct fee share is allowed per document, and a later equal
                // one adds nothing.
                if (!string.IsNullOrEmpty(FeeShare.FeeBInfo) || FeeShare.NTotalFee != 0)
                {
                    //检查费用分摊信息
                    if (model.FeeSharelist?.Count > 0 && !ExcelDataConvert.ModelEqualModel(model.FeeSharelist[model.FeeSharelist.Count - 1], FeeShare))
                    {
                        model.ErrMsg = "整单导入只能支持单个费用项目和单个费用结算单位";
                        if (equalsign == 0)
                        {
                            modelList.Add(model);
                        }
                        continue;
                    }
                    if (model.FeeSharelist.Count <= 0)
                    {
                        // The first fee share starts with an empty account list that the following
                        // rows fill.
                        FeeShare.feeaccountlist = new List<WholeFeeAccount>();
                        model.FeeSharelist.Add(FeeShare);
                    }
                }
                // Account rows are checked in this order: an existing document error, a missing
                // account, a zero paid amount, no fee share yet, and then a duplicate account. The
                // first failing check sets ErrMsg and skips the line data of this row.
                if (!string.IsNullOrEmpty(feeaccount.FeeAccInfo) || feeaccount.NFeeTotalInMoney != 0)
                {
                    //检查费用付款信息
                    if (!string.IsNullOrEmpty(model.ErrMsg))
                    {
                        if (equalsign == 0)
                        {
                            modelList.Add(model);
                        }
                        continue;
                    }
                    if (string.IsNullOrEmpty(feeaccount.FeeAccInfo))
                    {
                        model.ErrMsg = "费用实付金额已填，费用付款账户不能为空";
                        if (equalsign == 0)
                        {
                            modelList.Add(model);
                        }
                        continue;
                    }
                    if (feeaccount.NFeeTotalInMoney == 0)
                    {
                        model.ErrMsg = "费用实付金额不能为空";

                        if (equalsign == 0)
                        {
                            modelList.Add(model);
                        }
                        continue;
                    }
                    if (model.FeeSharelist == null || model.FeeSharelist.Count <= 0)
                    {
                        model.ErrMsg = "费用项目为空不能输入费用付款项目";
                        if (equalsign == 0)
                        {
                            modelList.Add(model);
                        }
                        continue;
                    }
                    // Accounts always attach to the single fee share of the document.
                    FeeShare = model.FeeSharelist[model.FeeSharelist.Count - 1];
                    if (!string.IsNullOrEmpty(feeaccount.FeeAccInfo))
                    {
                        if (FeeShare.feeaccountlist.FirstOrDefault(t => t.FeeAccInfo == feeaccount.FeeAccInfo) != null)
                        {
                            model.ErrMsg = "费用付款账户不能重复";
                            if (equalsign == 0)
                            {
                                modelList.Add(model);
                            }
                            continue;
                        }
                        FeeShare.feeaccountlist.Add(feeaccount);
                    }
                }
                // The out-stock entry is added first and the converted in-stock entry second; the
                // error paths above use continue and add neither the line nor its entries.
                model.Details.Add(detailModel);
                model.UserDefineDetail.Add(userdefine);
                model.UserDefineDetail.Add(ConvertUserDefine(userdefine_In));
                if (equalsign == 0)
                {
                    modelList.Add(model);
                }

            }
            return modelList;
        }
        /// <summary>
        /// Copies each listed in-stock custom value onto the property with the matching number in
        /// the shared custom-field type and sets InOrOut to 0.
        /// </summary>
        public WholeUserDefineIndex ConvertUserDefine(WholeUserDefineIndex_In model)
        {
            return new WholeUserDefineIndex()
            {
                BillDIY_Ud1 = model.BillDIY_Ud1_In,
                BillDIY_Ud2 = model.BillDIY_Ud2_In,
                BillDIY_Ud3 = model.BillDIY_Ud3_In,
                BillDIY_Ud4 = model.BillDIY_Ud4_In,
                BillDIY_Ud5 = model.BillDIY_Ud5_In,
                BillDIY_Ud6 = model.BillDIY_Ud6_In,
                BillDIY_Ud7 = model.BillDIY_Ud7_In,
                BillDIY_Ud8 = model.BillDIY_Ud8_In,
                BillDIY_Ud9 = model.BillDIY_Ud9_In,
                BillDIY_Ud10 = model.BillDIY_Ud10_In,

                BillDIY_Ud11 = model.BillDIY_Ud11_In,
                BillDIY_Ud12 = model.BillDIY_Ud12_In,
                BillDIY_Ud13 = model.BillDIY_Ud13_In,
                BillDIY_Ud14 = model.BillDIY_Ud14_In,
                BillDIY_Ud15 = model.BillDIY_Ud15_In,
                BillDIY_Ud16 = model.BillDIY_Ud16_In,
                BillDIY_Ud17 = model.BillDIY_Ud17_In,
                BillDIY_Ud18 = model.BillDIY_Ud18_In,
                BillDIY_Ud19 = model.BillDIY_Ud19_In,
                BillDIY_Ud20 = model.BillDIY_Ud20_In,

                BillDIY_Ud21 = model.BillDIY_Ud21_In,
                BillDIY_Ud22 = model.BillDIY_Ud22_In,
                BillDIY_Ud23 = model.BillDIY_Ud23_In,
                BillDIY_Ud24 = model.BillDIY_Ud24_In,
                BillDIY_Ud25 = model.BillDIY_Ud25_In,
                BillDIYFullname_Ud26 = model.BillDIYFullname_Ud26_In,
                BillDIYFullname_Ud27 = model.BillDIYFullname_Ud27_In,
                BillDIYFullname_Ud28 = model.BillDIYFullname_Ud28_In,
                BillDIYFullname_Ud29 = model.BillDIYFullname_Ud29_In,
                BillDIYFullname_Ud30 = model.BillDIYFullname_Ud30_In,
                BillDIY_Ud32 = model.BillDIY_Ud32_In,
                InOrOut = 0,
            };
        }

        /// <summary>
        /// Fills each row whose header is left blank from the row above, reading the first six
        /// columns as the header and the first forty as the range to copy; column positions in the
        /// table must follow the order of columns. errsign tracks each row: -1 is undecided, 0
        /// means the first header cell is blank (copy mode), and 1 means it is filled. A row whose
        /// header is only partly filled gets an error, and a blank header on the first row, or
        /// below a row with an error, cannot be copied.
        /// </summary>
        public DataTable CopyDataTable(DataTable t, List<Column> columns)
        {
            // Clearing disabled columns first means copied rows also receive the cleared values.
            UpdateData(t);
            for (int i = 0; i < t.Rows.Count; i++)
            {
                int errsign = -1;
                for (int j = 0; j < 6; j++)
                {
                    if (string.IsNullOrEmpty(t.Rows[i][j].ToString().Trim()))
                    {
                        //为空
                        string caption = columns[j].Caption;
                        string datafield = columns[j].DataField;
                        // Row 0 has nothing to copy from, and a row above with an error is not a
                        // source; the first blank header cell found marks the row and ends its
                        // check.
                        if (i == 0 || !string.IsNullOrEmpty(t.Rows[i - 1]["ErrMsg"].ToString()))
                        {
                            t.Rows[i]["ErrMsg"] = i == 0 ? $"第一行整单导入{caption}不能为空" : "上一行数据不完整不能复制";
                            break;
                        }
                        if (j == 0)
                        {
                            errsign = 0;
                        }
                        else
                        {
                            if (errsign == 1)
                            {
                                t.Rows[i]["ErrMsg"] = "每行的表头或全填或全不填";
                                break;
                            }
                        }
                    }
                    else
                    {
                        //不为空
                        //出错
                        if (errsign == 0)
                        {
                            t.Rows[i]["ErrMsg"] = "每行的表头或全填或全不填";
                            errsign = -1;
                            break;
                        }
                        if (errsign == -1)
                        {
                            //检测没错 并且是第一行
                            errsign = 1;
                        }
                    }
                }

                // Copy mode is reached only for rows after the first whose row above has no error,
                // so i - 1 is always a valid row. Any filled body cell in columns 6 to 39 marks
                // the row with an error.
                if (errsign == 0)
                {
                    //检查表体有没有为空
                    for (int j = 6; j < 40; j++)
                    {
                        if (!string.IsNullOrEmpty(t.Rows[i][j].ToString().Trim()))
                        {
                            t.Rows[i]["ErrMsg"] = "每行的表头或全填或全不填";
                            break;
                        }
                    }
                    // All forty columns are then copied from the row above either way; if row 2's
                    // six header cells are all blank and row 1 has no error, row 2 takes row 1's
                    // first forty values.
                    for (int k = 0; k < 40; k++)
                    {
                        t.Rows[i][k] = t.Rows[i - 1][k];
                    }
                }

            }
            return t;
        }
        /// <summary>
        /// Blanks the item columns when the free-item setting is off, and the out-stock and
        /// in-stock production and expiry date columns when valid dates are off, so those values
        /// never reach the checks; the table must contain all six columns.
        /// </summary>
        public void UpdateData(DataTable t)
        {
            foreach (DataRow row in t.Rows)
            {
                if (!UserConfigSetting.IsFreeItem)
                {
                    row["ItemInfo"] = "";
                    row["ItemInfo_In"] = "";
                }
                if (!UserConfigSetting.IfUseValidDate)
                {
                    row["ProduceDate"] = "";
                    row["ValidDate"] = "";
                    row["ProduceDate_In"] = "";
                    row["ValidDate_In"] = "";
                }
            }
        }


        #endregion
    }
}
