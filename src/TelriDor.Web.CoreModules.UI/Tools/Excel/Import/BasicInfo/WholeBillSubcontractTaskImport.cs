/*
 * Validates and saves subcontract task documents imported from a spreadsheet, where consecutive
 * sheet rows that share the same header form one document with product lines and material lines.
 * LoadVerify runs first on the raw DataTable: CopyDataTable fills blank header and product cells
 * from the row above, CheckUserDefine enforces required custom fields, and the base class check
 * follows. SaveExcelData then takes the verified rows, groups them with GetDataFromTable, sends
 * them as table parameters to the GP_WholeDataSelfCheck procedure, merges the returned values and
 * errors back into the models, and runs the line checks and quantity rules defined here. The
 * documents, erroneous ones included, are then handed to the resolved IWholeBillImportManager.
 * CheckUserDefine and SaveExcelData each put their own context in the shared IDbContext field and
 * dispose it before returning.
 */
using Galbenia.AutoMappers;
using TelriDor.Web.Config;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Import;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.Import.Model.WholeInfo;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Import.Model.WholeInfo.Subcontract;
using TelriDor.Web.Core.Import.WholeBillImport;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Common;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    /// <summary>
    /// Relies on the base class for the connection string, the context factory, DataPreCheckWhole
    /// and the unqualified CheckNumberLength call in CheckPQtypeOrPQRatio.
    /// </summary>
    public class WholeBillSubcontractTaskImport : BaseExcelTransfer, IExcelTransfer
    {
        public void test()
        {

        }
        /// <summary>
        /// 流程卡数量录入模式
        /// </summary>
        private int infomodel;

        /// <summary>
        /// 出借转销售传价模式
        /// </summary>
        private int salemodel;

        /// <summary>
        /// P=0表示，非0，则表示系统启用P类客户/供应商编码，通过P类编码取得对应客户的PID
        /// </summary>
        private bool isPtypeUserCode;

        /// <summary>
        /// 流程卡增加批次或增加序列号第一笔信息的与实有库存数量的可相差天数（值为0时表示无控制）
        /// </summary>
        private int packetdiff;

        /// <summary>
        /// ptype用供应商编码引用时传true,否则传false
        /// </summary>
        private bool isPtypeEntrycode;

        /// <summary>
        /// 保存类型
        /// </summary>
        private int billmodel { get; set; }

        private ICreateMapper mapper { get; set; }
        /// <summary>
        /// Shared with CalculationProcess and ProcProcess; SaveExcelData overwrites Rate and CID
        /// for each error-free document, so after a save it holds the values of the last such
        /// document.
        /// </summary>
        public ConfigInfo configInfo { get; set; }
        /// <summary>
        /// Rebuilt for each error-free document, after configInfo has received that document's rate
        /// and CID, so its calculations use the right document's values.
        /// </summary>
        public ProcProcess proc { get; set; }

        /// <summary>
        /// The integer save mode is stored as given and also cast into configInfo; salemodel
        /// likewise becomes a PriceSelect. configModule defaults to "-1" and only goes to the base
        /// constructor.
        /// </summary>
        public WholeBillSubcontractTaskImport(string connectionString, int billmodel, int infomodel, int salemodel, bool isPtypeUserCode, bool isPtypeEntrycode, int packetdiff, string configModule = "-1")
            : base(connectionString, configModule)
        {
            configInfo = new ConfigInfo();
            // The same billmodel number is used in three places: as ExcelType here, as @billType
            // when reading custom field definitions in CheckUserDefine, and as WholeBillType whose
            // name becomes the install name at save time.
            configInfo.billtype = (ExcelType)billmodel;
            configInfo.Bybtypemulticode = isPtypeUserCode; //P=0表示，非0，则表示系统启用P类客户/供应商编码，在导出到Excel进行填写时，需要将外部资料的编码信息定位到P类客户/供应商编码；
            configInfo.Bybtypeentrycode = isPtypeEntrycode; //ptype用供应商编码引用时传true,否则传false
            configInfo.PriceSelect = (PriceSelect)salemodel; //销售订单报价模式,我方报价
            this.infomodel = infomodel; //流程卡数量录入模式
            this.salemodel = salemodel;//出借转销售传价模式
            this.isPtypeUserCode = isPtypeUserCode; //P=0表示，非0，则表示系统启用P类客户/供应商编码，在导出到Excel进行填写时，需要将外部资料的编码信息定位到P类客户/供应商编码；
            this.isPtypeEntrycode = isPtypeEntrycode;//ptype用供应商编码引用时传true,否则传false
            this.billmodel = billmodel;//保存类型
            this.packetdiff = packetdiff;//流程卡增加批次或增加序列号第一笔信息的与实有库存数量的可相差天数（值为0时表示无控制）
            mapper = Manger.Resolve<ICreateMapper>();
        }

        /// <summary>
        /// 暂时用不到
        /// </summary>
        public void AfterLoad()
        {

        }

        /// <summary>
        /// 加载前校验
        /// </summary>
        /// <param name="excelData"></param>
        /// <param name="columns"></param>
        /// <returns>错误信息</returns>
        public List<IHashObject> LoadVerify(DataTable excelData, List<Column> columns)
        {
            // CopyDataTable changes the table in place and returns it, so the copied-down values
            // and any ErrMsg also end up in the caller's excelData.
            DataTable dataTabNowCheck = CopyDataTable(excelData, columns);//复制行
            // Runs after the copy-down so that header values inherited from the row above count as
            // filled when required custom fields are checked.
            CheckUserDefine(dataTabNowCheck, columns);

            // The base class check adds its own messages; the resulting table is turned into the
            // IHashObject list that SaveExcelData later receives.
            dataTabNowCheck = DataPreCheckWhole(dataTabNowCheck, columns); //表头表体必填项校验
            return ExcelDataConvert.DataTabelToList(dataTabNowCheck);
        }


        /// <summary>
        /// 列头自定义项校验
        /// </summary>
        /// <param name="excelData"></param>
        /// <param name="columns"></param>
        public void CheckUserDefine(DataTable excelData, List<Column> columns)
        {
            // Custom field definitions are split by DetailPart: 0 for the header, 1 for product
            // lines and 2 for material lines, each matched to sheet captions differently below.
            List<UserDefineColumn> UserDefines = new List<UserDefineColumn>();//表头自定义项
            List<UserDefineColumn> UserDefines1 = new List<UserDefineColumn>();//表体自定义项
            List<UserDefineColumn> UserDefines2 = new List<UserDefineColumn>();//物料自定义项
            // Reassigns the shared IDbContext field with a new context; the finally block disposes
            // it whether or not the queries succeed.
            this.IDbContext = this.DbContextFacotry.Create();
            try
            {
                // The three queries differ only in DetailPart and share one parameter set, so each
                // returns the definitions of one part for the current save mode.
                string sql = @"select ud.ColumnID ,
                            ud.UserDefineColumnName AS DataFieldName ,
                            ud.UserDefineColumnName ,
                            ud.DefaultName AS ColumnName ,
                            ud.IsMustInput,ud.IsDisplay  from Sys_Column_UserDefine ud inner join Sys_Column_ConfigMoudle ccm on ud.ConfigModuleID=ccm.ConfigModuleID 
                            WHERE ccm.BillType =@billType AND ccm.DetailPart=0";
                SqlDbParameters sqlDb = new SqlDbParameters();
                sqlDb.Add("@billType", billmodel);
                UserDefines = this.IDbContext.Query<UserDefineColumn>(sql, sqlDb).ToList();
                string sql1 = @"select ud.ColumnID ,
                            ud.UserDefineColumnName AS DataFieldName ,
                            ud.UserDefineColumnName ,
                            ud.DefaultName AS ColumnName ,
                            ud.IsMustInput,ud.IsDisplay  from Sys_Column_UserDefine ud inner join Sys_Column_ConfigMoudle ccm on ud.ConfigModuleID=ccm.ConfigModuleID 
                            WHERE ccm.BillType =@billType AND ccm.DetailPart=1";
                UserDefines1 = this.IDbContext.Query<UserDefineColumn>(sql1, sqlDb).ToList();
                string sql2 = @"select ud.ColumnID ,
                            ud.UserDefineColumnName AS DataFieldName ,
                            ud.UserDefineColumnName ,
                            ud.DefaultName AS ColumnName ,
                            ud.IsMustInput,ud.IsDisplay  from Sys_Column_UserDefine ud inner join Sys_Column_ConfigMoudle ccm on ud.ConfigModuleID=ccm.ConfigModuleID 
                            WHERE ccm.BillType =@billType AND ccm.DetailPart=2";
                UserDefines2 = this.IDbContext.Query<UserDefineColumn>(sql2, sqlDb).ToList();

                // Every sheet row is checked against every displayed required field; each failure
                // overwrites ErrMsg, so when several fields are blank the message names the last
                // one checked.
                foreach (DataRow data in excelData.Rows)
                {
                    foreach (var index in UserDefines.Where(t => t.IsMustInput && t.IsDisplay))
                    {
                        // Header fields match a column whose caption equals the definition's name;
                        // Find returns null when none does, and the indexer then throws, so each
                        // displayed required field needs a matching column.
                        var col = columns.Find(t => t.Caption == index.ColumnName);
                        if (string.IsNullOrEmpty(data[col.DataField].ToString()))
                            data["ErrMsg"] = "表头自定义：" + col.Caption + "为必填项!";
                    }
                    foreach (var bill in UserDefines1.Where(t => t.IsMustInput && t.IsDisplay))
                    {
                        // Product custom fields are looked up under their name prefixed with 产成品,
                        // material fields below under the prefix 物料, matching how the sheet
                        // captions are built.
                        var col = columns.Find(t => t.Caption == "产成品" + bill.ColumnName);
                        if (string.IsNullOrEmpty(data[col.DataField].ToString()))
                            data["ErrMsg"] = "产成品表体自定义：" + col.Caption + "为必填项!";
                    }
                    foreach (var bill in UserDefines2.Where(t => t.IsMustInput && t.IsDisplay))
                    {
                        var col = columns.Find(t => t.Caption == "物料" + bill.ColumnName);
                        if (string.IsNullOrEmpty(data[col.DataField].ToString()))
                            data["ErrMsg"] = "物料表体自定义：" + col.Caption + "为必填项!";
                    }

                    //用户已经删除设置过设置置为默认值
                    foreach (var col in columns.Where(t => t.IsUserDefine))
                    {
                        // A custom column whose caption matches no displayed definition in any of
                        // the three parts is reset, so values typed under hidden or removed custom
                        // fields are not imported.
                        var check1first = UserDefines.Where(t => t.IsDisplay).FirstOrDefault(t => t.ColumnName == col.Caption);
                        var check2first = UserDefines1.Where(t => t.IsDisplay).FirstOrDefault(t => ("产成品" + t.ColumnName == col.Caption));
                        var check3first = UserDefines2.Where(t => t.IsDisplay).FirstOrDefault(t => "物料" + t.ColumnName == col.Caption);
                        if (check1first == null && check2first == null && check3first == null)
                        {
                            // Decimal columns take DBNull rather than an empty string, since an
                            // empty string is not a valid decimal value for the column.
                            if (col.DataType == "System.Decimal")
                            {
                                data[col.DataField] = DBNull.Value;
                            }
                            else { data[col.DataField] = ""; }
                        }

                    }

                }
            }
            finally
            {
                // Runs whether or not the queries throw, so the context opened above never
                // outlives this call.
                if (this.IDbContext != null) { this.IDbContext.Dispose(); }
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="excelData"></param>
        /// <returns></returns>
        public List<ResultData> SaveExcelData(List<IHashObject> excelData)
        {
            // Data keeps sheet order; row n of the header table below gets RowId n and is found
            // again as Data[RowId - 1].
            List<WholeSubcontractTaskIndexModel> Data = GetDataFromTable(excelData);
            List<ResultData> results = null;
            // Collects every document returned in the procedure's first table, with or without
            // ErrMsg and in that order; the import manager receives all of them.
            List<WholeSubcontractTaskIndexModel> phase_2 = new List<WholeSubcontractTaskIndexModel>(); //系统检验通过的

            try
            {
                // Shared by CalculationProcess, ProcProcess and the import manager; the finally
                // block closes and disposes it on every exit, including the early null return.
                this.IDbContext = this.DbContextFacotry.Create();

                // Table parameters for the check procedure; Columns.Add with only a name creates
                // string columns, so every value, numbers included, travels as text.
                DataTable TB_WholeSelfIndex = new DataTable();
                DataTable TB_WholeSelfProductBill = new DataTable();
                DataTable TB_WholeSelfMaterialBill = new DataTable();
                DataTable TB_WholeSelfProcedureBill = new DataTable();

                foreach (string columnName in new string[] { "RowId", "ErrMsg", "ErrNum", "DetailNum",
                                                        "WtypeInfo", "EtypeInfo", "DtypeInfo", "DealBtypeInfo", "CtypeInfo", "RateExc",
                                                       "BillDIYFullname_Ud26", "BillDIYFullname_Ud27", "BillDIYFullname_Ud28" ,"BillDIYFullname_Ud29" ,"BillDIYFullname_Ud30" }) //表头信息
                {
                    TB_WholeSelfIndex.Columns.Add(columnName);
                }
                foreach (string columnName in new string[] { "WRowId", "BRowId", "WtypeInfo", "PtypeInfo", "ItemInfo", "ETypeInfo", "BTypeInfo", "DealBtypeInfo", "TaxExc",
                                                       "BillDIYFullname_Ud26", "BillDIYFullname_Ud27", "BillDIYFullname_Ud28" ,"BillDIYFullname_Ud29" ,"BillDIYFullname_Ud30"}) //表体产成品信息
                {
                    TB_WholeSelfProductBill.Columns.Add(columnName);
                }
                foreach (string columnName in new string[] { "WRowId", "BRowId", "WProcedureInfo", "PtypeInfo", "KtypeInfo", "CargoInfo", "WtypeInfo", "ItemInfo", "UnitInfo",
                                                      "BillDIYFullname_Ud26", "BillDIYFullname_Ud27", "BillDIYFullname_Ud28" ,"BillDIYFullname_Ud29" ,"BillDIYFullname_Ud30" }) //表体物料信息
                {
                    TB_WholeSelfMaterialBill.Columns.Add(columnName);
                }
                foreach (string columnName in new string[] { "WRowId", "BRowId", "ProcedureInfo", "NextProcedureInfo", "WorkGroupInfo", "PWtypeInfo","PEtypeInfo","EQtypeInfo",
                                                     "BillDIYFullname_Ud26", "BillDIYFullname_Ud27", "BillDIYFullname_Ud28" ,"BillDIYFullname_Ud29" ,"BillDIYFullname_Ud30" }) //工艺路线信息
                {
                    TB_WholeSelfProcedureBill.Columns.Add(columnName);
                }
                //填充
                int index = 1;
                // Header RowId starts at 1, and for each document product lines and then material
                // lines restart BRowId at 1, with WRowId naming the owning header. Example: a
                // second document with two products and one material yields product rows (2,1) and
                // (2,2) and material row (2,1).
                foreach (var dto in Data)
                {
                    var dr = TB_WholeSelfIndex.NewRow();
                    dr["RowId"] = index;
                    dr["ErrNum"] = dto.ErrNum;
                    dr["ErrMsg"] = dto.ErrMsg;
                    dr["DetailNum"] = dto.DetailNum;
                    // WtypeInfo is sent empty for the header here and for product lines below.
                    dr["WtypeInfo"] = "";
                    dr["EtypeInfo"] = dto.EtypeInfo;
                    dr["DtypeInfo"] = dto.DtypeInfo;
                    dr["DealBtypeInfo"] = dto.DealBtypeInfo;
                    dr["CtypeInfo"] = dto.CtypeInfo;
                    dr["RateExc"] = dto.RateExc;
                    dr["BillDIYFullname_Ud26"] = dto.UserDefineIndex.BillDIYFullname_Ud26;
                    dr["BillDIYFullname_Ud27"] = dto.UserDefineIndex.BillDIYFullname_Ud27;
                    dr["BillDIYFullname_Ud28"] = dto.UserDefineIndex.BillDIYFullname_Ud28;
                    dr["BillDIYFullname_Ud29"] = dto.UserDefineIndex.BillDIYFullname_Ud29;
                    dr["BillDIYFullname_Ud30"] = dto.UserDefineIndex.BillDIYFullname_Ud30;
                    TB_WholeSelfIndex.Rows.Add(dr);
                    int subindex = 1;
                    foreach (var detail in dto.Details)
                    {
                        var dr2 = TB_WholeSelfProductBill.NewRow();
                        dr2["WRowId"] = index;
                        dr2["BRowId"] = subindex;
                        dr2["WtypeInfo"] = "";
                        dr2["PtypeInfo"] = detail.PtypeInfo;
                        dr2["ItemInfo"] = detail.ItemInfo;
                        dr2["BtypeInfo"] = detail.BTypeInfo;
                        dr2["DealBtypeInfo"] = detail.DealBtypeInfo;
                        dr2["TaxExc"] = detail.TaxExc;
                        // Product custom fields are picked by position: GetDataFromTable appends
                        // one InOrOut 0 entry for each product line, so entry subindex - 1 belongs
                        // to this line.
                        if (dto.UserDefineDetail != null && dto.UserDefineDetail.Count > 0)
                        {
                            var userDefines = dto.UserDefineDetail.Where(s => s.InOrOut == 0).ToList();
                            if (userDefines.Count > 0)
                            {
                                dr2["BillDIYFullname_Ud26"] = userDefines[subindex - 1].BillDIYFullname_Ud26;
                                dr2["BillDIYFullname_Ud27"] = userDefines[subindex - 1].BillDIYFullname_Ud27;
                                dr2["BillDIYFullname_Ud28"] = userDefines[subindex - 1].BillDIYFullname_Ud28;
                                dr2["BillDIYFullname_Ud29"] = userDefines[subindex - 1].BillDIYFullname_Ud29;
                                dr2["BillDIYFullname_Ud30"] = userDefines[subindex - 1].BillDIYFullname_Ud30;
                            }
                        }
                        TB_WholeSelfProductBill.Rows.Add(dr2);
                        subindex++;
                    }
                    subindex = 1;
                    foreach (var detail in dto.Material)
                    {
                        var dr2 = TB_WholeSelfMaterialBill.NewRow();
                        dr2["WRowId"] = index;
                        dr2["BRowId"] = subindex;
                        dr2["WProcedureInfo"] = "";
                        dr2["PtypeInfo"] = detail.PtypeInfo_Material;
                        dr2["KtypeInfo"] = detail.KtypeInfo;
                        dr2["CargoInfo"] = detail.CargoInfo;
                        dr2["WtypeInfo"] = detail.WtypeInfo_Material;
                        dr2["ItemInfo"] = detail.ItemInfo_Material;
                        dr2["UnitInfo"] = detail.UnitInfo;
                        // Material custom fields come from ConvertUserDefine, which marks them
                        // InOrOut 1, and one is appended for each material line, so the same
                        // positional pick applies.
                        if (dto.MaterialUserDefineDetail != null && dto.MaterialUserDefineDetail.Count > 0)
                        {
                            var userDefines = dto.MaterialUserDefineDetail.Where(s => s.InOrOut == 1).ToList();
                            if (userDefines.Count > 0)
                            {
                                dr2["BillDIYFullname_Ud26"] = userDefines[subindex - 1].BillDIYFullname_Ud26;
                                dr2["BillDIYFullname_Ud27"] = userDefines[subindex - 1].BillDIYFullname_Ud27;
                                dr2["BillDIYFullname_Ud28"] = userDefines[subindex - 1].BillDIYFullname_Ud28;
                                dr2["BillDIYFullname_Ud29"] = userDefines[subindex - 1].BillDIYFullname_Ud29;
                                dr2["BillDIYFullname_Ud30"] = userDefines[subindex - 1].BillDIYFullname_Ud30;
                            }
                        }
                        TB_WholeSelfMaterialBill.Rows.Add(dr2);
                        subindex++;
                    }
                    index++;
                }
                // The save mode flags go in as scalar parameters alongside the four tables in one
                // parameter set.
                SqlDbParameters sqlDb = new SqlDbParameters();
                sqlDb.Add("@InfoModel", infomodel);
                sqlDb.Add("@BillType", billmodel);
                sqlDb.Add("@isPtypeUserCode", isPtypeUserCode);
                sqlDb.Add("@isPtypeEntrycode", isPtypeEntrycode);
                sqlDb.Add("@TB_WholeSelfIndex", TB_WholeSelfIndex);
                sqlDb.Add("@TB_WholeSelfProductBill", TB_WholeSelfProductBill);
                sqlDb.Add("@TB_WholeSelfMaterialBill", TB_WholeSelfMaterialBill);
                sqlDb.Add("@TB_WholeSelfProcedureBill", TB_WholeSelfProcedureBill);
                // Runs the check inside the context's transaction with a 3600 second timeout; the
                // returned tables are read by position, 0 for headers, 1 for product lines and 2
                // for material lines.
                var ds = this.IDbContext.ExecuteProcedureEx("GP_WholeDataSelfCheck", sqlDb, this.IDbContext.Transaction, 3600, CommandType.StoredProcedure, true);
                // With no result or fewer than four tables the method returns null rather than an
                // empty list, and nothing is saved.
                if (ds == null || ds.Count() < 4) { return results; }

                var calc = new CalculationProcess(this.IDbContext, configInfo);
                foreach (System.Data.DataRow dr in ds[0].Rows)
                {
                    // RowId comes back as sent, so RowId 3 maps to Data[2].
                    var dto = Data[Convert.ToInt32(dr["RowId"]) - 1];
                    // Loads the checked header row into the model and its header custom fields;
                    // Rate, CID and ErrMsg are read from the model right after this.
                    ExcelDataConvert.DataRowInsertEntity(dto, dr);
                    ExcelDataConvert.DataRowInsertEntity(dto.UserDefineIndex, dr);
                    // Only documents the procedure left without ErrMsg get the line checks; the
                    // others go straight into phase_2 unchanged.
                    if (string.IsNullOrEmpty(dto.ErrMsg))
                    {
                        // configInfo is shared, so each document's rate and CID are written before
                        // ProcProcess is built from it; CID is read with .Value, so an error-free
                        // header must come back with a CID.
                        configInfo.Rate = dto.Rate;
                        configInfo.CID = dto.CID.Value;
                        proc = new ProcProcess(this.IDbContext, configInfo);
                        for (int subpos = 0; subpos < dto.Details.Count; subpos++)
                        {
                            // Finds the checked product row by WRowId and BRowId; BRowId is subpos
                            // + 1 because numbering started at 1. A line with no returned row is
                            // skipped without an error.
                            var dr2 = ds[1].Select("Wrowid=" + Convert.ToInt32(dr["rowId"]) + " and browid=" + (subpos + 1));
                            if (dr2.Length < 1) { continue; }
                            ExcelDataConvert.DataRowInsertEntity(dto.Details[subpos], dr2[0]);
                            // When there are fewer product custom entries than lines, null is
                            // passed in place of the missing entry.
                            ExcelDataConvert.DataRowInsertEntity(dto.UserDefineDetail.Count > subpos ? dto.UserDefineDetail[subpos] : null, dr2[0]);

                            // Each product line takes the document's exchange rate before its
                            // currency calculation.
                            dto.Details[subpos].Rate = dto.Rate;
                            //数值等基本信息的规则检查
                            string result = dto.Details[subpos].ErrMsg;
                            if (!string.IsNullOrEmpty(result))
                            {
                                dto.ErrMsg = string.Format("产成品明细表中第{0}行表体信息错误：", dto.Details[subpos].DetailNum) + result;
                                dto.ErrNum = dto.Details[subpos].DetailNum - 1;
                                break;
                            }
                            // Marks the line as a product line before the checks and the currency
                            // calculation run on it.
                            dto.Details[subpos].DetailType = "Product";
                            // Besides checking, this sets SubcontractTypeID, PQType and PQRatio on
                            // the line, which the material loop and the cross checks below read.
                            result = CheckProductData(dto.Details[subpos], calc);
                            if (!string.IsNullOrEmpty(result))
                            {
                                // Errors from the checks in this class use the line's position
                                // instead of DetailNum: the third product line reports 第3行 and
                                // ErrNum 2.
                                dto.ErrMsg = string.Format("产成品明细表中第{0}行表体信息错误：", (subpos + 1)) + result;
                                dto.ErrNum = subpos;
                                break;
                            }
                            //详细产品信息汇总计算
                            result = proc.CalculationDetailCurrency(dto.Details[subpos]);
                            if (!string.IsNullOrEmpty(result))
                            {
                                dto.ErrMsg = string.Format("产成品明细表中第{0}行表体信息错误：", (subpos + 1)) + result;
                                dto.ErrNum = subpos;
                                break;
                            }
                        }
                        // The material loop runs even when a product line failed above; a failing
                        // material line then replaces the product message and ErrNum.
                        for (int subpos = 0; subpos < dto.Material.Count; subpos++)
                        {
                            var dr2 = ds[2].Select("Wrowid=" + Convert.ToInt32(dr["rowId"]) + " and browid=" + (subpos + 1));
                            if (dr2.Length < 1) { continue; }
                            ExcelDataConvert.DataRowInsertEntity(dto.Material[subpos], dr2[0]);
                            ExcelDataConvert.DataRowInsertEntity(dto.MaterialUserDefineDetail.Count > subpos ? dto.MaterialUserDefineDetail[subpos] : null, dr2[0]);

                            //数值等基本信息的规则检查
                            string result = dto.Material[subpos].ErrMsg;
                            if (!string.IsNullOrEmpty(result))
                            {
                                dto.ErrMsg = string.Format("物料明细表中第{0}行表体信息错误：", dto.Material[subpos].DetailNum) + result;
                                dto.ErrNum = dto.Material[subpos].DetailNum - 1;
                                break;
                            }
                            // The quantity defaults to the sheet's material quantity; when the
                            // first product with the same RelativeProductRowID is not type 1 and
                            // has the same PID, that product's MQty is used instead.
                            dto.Material[subpos].MQty = dto.Material[subpos].MQty_Material;
                            var detailResult = dto.Details.Where(s => s.RelativeProductRowID == dto.Material[subpos].RelativeProductRowID).FirstOrDefault();
                            if (detailResult != null && detailResult.SubcontractTypeID != 1 && detailResult.PID == dto.Material[subpos].PID)
                            {
                                dto.Material[subpos].MQty = detailResult.MQty;
                            }
                            dto.Material[subpos].DetailType = "Material";
                            // Checks and normalises the material's production and validity dates
                            // before the currency calculation uses the line.
                            result = CheckkMaterialDateProcess(dto.Material[subpos]);
                            if (!string.IsNullOrEmpty(result))
                            {
                                dto.ErrMsg = string.Format("物料明细表中第{0}行表体信息错误：", (subpos + 1)) + result;
                                dto.ErrNum = subpos;
                                break;
                            }
                            result = proc.CalculationDetailCurrency(dto.Material[subpos]);
                            if (!string.IsNullOrEmpty(result))
                            {
                                dto.ErrMsg = string.Format("物料明细表中第{0}行表体信息错误：", (subpos + 1)) + result;
                                dto.ErrNum = subpos;
                                break;
                            }
                        }
                        // Cross checks between products and materials run only when no line check
                        // failed.
                        if (string.IsNullOrEmpty(dto.ErrMsg))
                        {
                            for (int i = 0; i < dto.Details.Count; i++)
                            {
                                var ProductResult = dto.Details[i];
                                // Captured before any material is added or removed below, so it
                                // reflects the lines as read from the sheet.
                                var MaterialResult = dto.Material.Where(s => s.RelativeProductRowID == ProductResult.RelativeProductRowID).ToList();
                                // For rework (2) and process (3) lines the product's own goods go
                                // out as material: any material line with the product's PID gets
                                // the product's Qty as both Qty and MQty, and continue skips the
                                // type 1 checks.
                                if (ProductResult.SubcontractTypeID == 2 || ProductResult.SubcontractTypeID == 3)
                                {
                                    if (MaterialResult.Any(s => s.PID == ProductResult.PID))
                                    {
                                        foreach (var item in dto.Material)
                                        {
                                            if (item.RelativeProductRowID == ProductResult.RelativeProductRowID && item.PID == ProductResult.PID)
                                            {
                                                item.Qty = ProductResult.Qty;
                                                item.MQty = ProductResult.Qty;
                                            }
                                        }
                                        continue;
                                    }
                                    else
                                    {
                                        // Otherwise a material line is built from the product
                                        // line, copying its PID, quantity, units, ids, batch
                                        // number and remark, with empty dates and the same
                                        // RelativeProductRowID.
                                        dto.Material.RemoveAll(s => s.RelativeProductRowID == ProductResult.RelativeProductRowID && s.PID == ProductResult.PID);
                                        MaterialResult = dto.Material.Where(s => s.RelativeProductRowID == ProductResult.RelativeProductRowID).ToList();
                                        WholeSubcontractTaskMaterialBillModel materialAdd = new WholeSubcontractTaskMaterialBillModel()
                                        {
                                            PID = ProductResult.PID,
                                            ItemID = ProductResult.ItemID,
                                            Qty = ProductResult.Qty,
                                            MQty = ProductResult.Qty,
                                            UID = ProductResult.UID,
                                            MUID = ProductResult.MUID,
                                            MUnitRate = ProductResult.MUnitRate,
                                            WID = ProductResult.WID,
                                            KID = ProductResult.KID,
                                            CargoID = ProductResult.CargoID,
                                            GoodsNumber_Material = ProductResult.GoodsNumber,
                                            FloatUID = ProductResult.FloatUID == null ? -1 : ProductResult.FloatUID,
                                            FloatUnitRate = ProductResult.FloatUnitRate,
                                            FloatQty = 0,
                                            ProduceDate = "",
                                            ValidDate = "",
                                            Remarks_Material = ProductResult.Remarks,
                                            RelativeProductRowID = ProductResult.RelativeProductRowID,
                                        };
                                        // With a positive FloatUID the float quantity is Qty /
                                        // FloatUnitRate passed through ToTranslateRateDecimal, for
                                        // example Qty 12 and rate 4 give 3; a rate of 0 or less
                                        // gives 0.
                                        if (ProductResult.FloatUID > 0) materialAdd.FloatQty = ProductResult.FloatUnitRate <= 0 ? 0 : (ProductResult.Qty / ProductResult.FloatUnitRate).Value.ToTranslateRateDecimal();
                                        dto.Material.Add(materialAdd);
                                    }

                                }
                                // A normal (type 1) product must have at least one material line;
                                // break stops the product loop at the first product without one.
                                if (MaterialResult.Count == 0 && ProductResult.SubcontractTypeID == 1)
                                {
                                    dto.ErrMsg = string.Format("产成品明细表中第{0}行表体信息错误：物料信息未填写，请确认！", ProductResult.DetailNum);
                                    dto.ErrNum = ProductResult.DetailNum - 1;
                                    break;
                                }
                                // A normal product may not list its own goods as material. This
                                // break leaves only the material loop, so later products are still
                                // checked and may replace the message.
                                foreach (var subitem in MaterialResult)
                                {
                                    if (subitem.PID == ProductResult.PID && ProductResult.SubcontractTypeID == 1)
                                    {
                                        dto.ErrMsg = string.Format("物料明细表中第{0}行表体信息错误：商品已作为产成品，系统不允许产成品和物料相同！", subitem.DetailNum);
                                        dto.ErrNum = subitem.DetailNum - 1;
                                        break;
                                    }
                                }
                            }
                        }
                        // A document that failed any check is kept with its message so the result
                        // list still reports it.
                        if (!string.IsNullOrEmpty(dto.ErrMsg))
                        {
                            phase_2.Add(dto);
                            continue;
                        }
                        // Only documents that passed every check get BillType set from the save
                        // mode.
                        dto.BillType = billmodel;
                    }
                    phase_2.Add(dto);
                }

                #region 保存
                // The manager saves with this method's context, the operator id from the session
                // and an install name equal to the WholeBillType enum name for billmodel.
                IWholeBillImportManager importManager = Manger.Resolve<IWholeBillImportManager>();
                WholeBillType bt = ((WholeBillType)billmodel);
                importManager.Initialize(new WholeBillImportManagerConfiguration()
                {
                    ConnectionString = connectionString,
                    OperatorID = SessionManager.EID,
                    InstallName = bt.ToString(),
                    RandomID = "",
                    dbContext = this.IDbContext
                });
                // Receives all documents in phase_2 order, failed ones included.
                results = importManager.Save(phase_2, null);

                // Example: the third result gets RowID 2, whatever RowID it carried before.
                int BillIndex = 0; //RowID的值必须和索引相同因为在外面不小心解决了报错问题
                results.ForEach(t =>
                {
                    t.RowID = BillIndex;
                    BillIndex++;
                });
                #endregion
                return results;
            }
            catch (Exception ex)
            {
                // Only the message is logged before the exception is rethrown; the finally block
                // still closes and disposes the context.
                LoggerExtension.Info(IocInstance.Log, "test:" + ex.Message);
                throw ex;
            }
            finally
            {
                this.IDbContext.Close();
                this.IDbContext.Dispose();
            }


        }

        /// <summary>
        /// 将表中的数据转为明细List，包含整单
        /// </summary>
        /// <param name="excellist">表中的数据</param>
        /// <returns></returns>
        public List<WholeSubcontractTaskIndexModel> GetDataFromTable(List<IHashObject> excellist)
        {
            //填充整单所有字段的数据
            List<WholeSubcontractTaskIndexModel> results = new List<WholeSubcontractTaskIndexModel>();
            //最终保存的整单数据
            WholeSubcontractTaskIndexModel disAssemblyInfo = null;
            //表体产成品数据
            WholeSubcontractTaskProductBillModel disAssemblyBill = null;
            //表体物料数据
            WholeSubcontractTaskMaterialBillModel disAssembly_MaterialBill = null;
            //表头自定义项
            WholeUserDefineIndex disAssemblyInfoUseModel = null;
            //表体物料自定义项
            WholeUserDefineIndex_Material disAssembly_MaterialUseModel = null;
            //保存最终存在的表体产成品数据
            List<WholeSubcontractTaskProductBillModel> WFinishedBill = new List<WholeSubcontractTaskProductBillModel>();
            //产量单行中序号
            int index2 = 1;
            //产量（整行）的单据编号
            int Rndex = 0;
            //依次取出datatable中的每一行
            for (int i = 0; i < excellist.Count; i++)
            {
                // Each sheet row is converted five times from the same hash: as a header and as a
                // product line, a material line, header-shaped custom fields and material custom
                // fields.
                try
                {
                    disAssemblyInfo = ExcelDataConvert.HashObjectToModel<WholeSubcontractTaskIndexModel>(excellist[i], false);
                    // Fresh lists are created for every row; when the row continues the previous
                    // document this header is dropped below and its lists with it.
                    disAssemblyInfo.Details = new List<WholeSubcontractTaskProductBillModel>();
                    disAssemblyInfo.Material = new List<WholeSubcontractTaskMaterialBillModel>();
                    disAssemblyInfo.UserDefineDetail = new List<WholeUserDefineIndex>();
                    disAssemblyInfo.MaterialUserDefineDetail = new List<WholeUserDefineIndex>();

                    disAssemblyBill = ExcelDataConvert.HashObjectToModel<WholeSubcontractTaskProductBillModel>(excellist[i], true);
                    disAssembly_MaterialBill = ExcelDataConvert.HashObjectToModel<WholeSubcontractTaskMaterialBillModel>(excellist[i], true);
                    disAssemblyInfoUseModel = ExcelDataConvert.HashObjectToModel<WholeUserDefineIndex>(excellist[i], true);
                    disAssembly_MaterialUseModel = ExcelDataConvert.HashObjectToModel<WholeUserDefineIndex_Material>(excellist[i], true);
                }
                catch (Exception ex)
                {
                    // A row that can't be converted becomes a document of its one sheet row
                    // holding only its error message, with the empty custom header and lines the
                    // check reads. It is never merged with the rows next to it, because its header
                    // fields are all empty.
                    WholeSubcontractTaskIndexModel addMadle = new WholeSubcontractTaskIndexModel()
                    {
                        ErrMsg = ex.Message,
                        DetailNum = 1,
                        UserDefineIndex = new WholeUserDefineIndex(),
                        Details = new List<WholeSubcontractTaskProductBillModel>(),
                        Material = new List<WholeSubcontractTaskMaterialBillModel>()
                    };
                    results.Add(addMadle);
                    continue;
                }
                // Set to 1 below when this row continues the previous document.
                int number = 0;
                //取出的自定义项
                var infoUserModel = ExcelDataConvert.HashObjectToModel<WholeUserDefineIndex>(excellist[i], false);
                disAssemblyInfo.UserDefineIndex = infoUserModel;
                // A row continues the previous document when both its header and header custom
                // fields equal the last document's. Example: rows A, A, A, B where the third A
                // names a different product give one document of three rows with products numbered
                // 0 and 1, then B as a new document whose product is numbered 0 again.
                if (i > 0 && ExcelDataConvert.ModelEqualModel<WholeSubcontractTaskIndexModel>(disAssemblyInfo, results[results.Count - 1])
                    && ExcelDataConvert.ModelEqualModel<WholeUserDefineIndex>(disAssemblyInfo.UserDefineIndex, results[results.Count - 1].UserDefineIndex))
                {
                    // index2 counts the sheet rows of the current document, starting at 1.
                    index2++;
                    // The first error seen on a continuation row moves onto the document, with
                    // ErrNum as that row's zero-based position: an error on the second row gives
                    // ErrNum 1.
                    if (string.IsNullOrEmpty(results[results.Count - 1].ErrMsg) && !string.IsNullOrEmpty(disAssemblyInfo.ErrMsg))
                    {
                        results[results.Count - 1].ErrMsg = disAssemblyInfo.ErrMsg;
                        results[results.Count - 1].ErrNum = index2 - 1;
                    }
                    // From here on the row's lines are written into the existing document, not the
                    // header converted from this row.
                    disAssemblyInfo = results[results.Count - 1];
                    number = 1;
                }
                else
                {
                    //如果与上一行的数据不同说明这是一笔新的单据，这两个条件可以起到判断重复的作用
                    index2 = 1;
                    // ErrNum and the product counter Rndex restart for a new document;
                    // WFinishedBill is not cleared here, but a new document always adds its
                    // product row below.
                    disAssemblyInfo.ErrNum = 0;
                    Rndex = 0;
                }
                //填充模型
                int number2 = 0;
                //取出的自定义项
                var bill = disAssemblyInfo.UserDefineDetail;
                // Only a row that continues the previous document and differs from the last kept
                // product row or its custom fields starts a new product. Rndex then advances,
                // so the material rows that follow attach to this new product.
                if (number == 1 && WFinishedBill.Count > 0 && (!ExcelDataConvert.ImportModelEqualModel<WholeSubcontractTaskProductBillModel>(disAssemblyBill, WFinishedBill[WFinishedBill.Count - 1]) //单据已经存在并且下一条记录不完全重复进来
                    || (bill.Count > 0 && !ExcelDataConvert.ImportModelEqualModel<WholeUserDefineIndex>(disAssemblyInfoUseModel, bill[bill.Count - 1]))))
                {
                    //错误信息
                    if (string.IsNullOrEmpty(WFinishedBill[WFinishedBill.Count - 1].ErrMsg) && !string.IsNullOrEmpty(disAssemblyBill.ErrMsg))
                    {
                        WFinishedBill[WFinishedBill.Count - 1].ErrMsg = disAssemblyBill.ErrMsg;
                    }
                    number2 = 1;
                    Rndex++;
                    // Restarts the list so following rows compare only against this new product.
                    WFinishedBill = new List<WholeSubcontractTaskProductBillModel>();
                }
                // For a continuation row this overwrites the document's DetailNum, so it ends up
                // as the number of sheet rows in the document.
                disAssemblyInfo.DetailNum = index2;
                // A material line is added only when the row names material goods; its
                // RelativeProductRowID is the current Rndex, which ties it to the nearest product
                // above it.
                if (!string.IsNullOrEmpty(disAssembly_MaterialBill.PtypeInfo_Material))
                {
                    disAssembly_MaterialBill.RelativeProductRowID = Rndex;
                    disAssembly_MaterialBill.DetailNum = index2;
                    disAssemblyInfo.Material.Add(disAssembly_MaterialBill);
                    //填充物料自定义项
                    disAssemblyInfo.MaterialUserDefineDetail.Add(ConvertUserDefine(disAssembly_MaterialUseModel));
                }
                //填充产成品自定义项
                disAssemblyInfoUseModel.InOrOut = 0;
                // A product line is added for a new document or a new product, while a
                // continuation row with the same product only adds its material. Its custom fields
                // are appended at the same time, keeping UserDefineDetail in step with Details.
                if (number2 == 1 || number == 0)
                {
                    disAssemblyBill.RelativeProductRowID = Rndex;
                    disAssemblyBill.DetailNum = index2;
                    disAssemblyInfo.Details.Add(disAssemblyBill);
                    disAssemblyInfo.UserDefineDetail.Add(disAssemblyInfoUseModel);
                    WFinishedBill.Add(disAssemblyBill);
                }

                // Continuation rows were written into the last document already, so only a new
                // document is appended.
                if (number == 0)
                {
                    //加入上一行
                    results.Add(disAssemblyInfo);
                }
            }
            // One document per group of consecutive rows, plus one for each row that failed
            // conversion, all in sheet order.
            return results;
        }

        /// <summary>
        /// 把物料自定义数据转为表头一样的实体
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public WholeUserDefineIndex ConvertUserDefine(WholeUserDefineIndex_Material model)
        {
            // Maps each _Material custom field onto the header-named property, so material custom
            // fields share WholeUserDefineIndex and the BillDIYFullname column names used in
            // SaveExcelData; InOrOut 1 is what SaveExcelData filters material entries by.
            WholeUserDefineIndex user = new WholeUserDefineIndex()
            {
                BillDIY_Ud1 = model.BillDIY_Ud1_Material,
                BillDIY_Ud2 = model.BillDIY_Ud2_Material,
                BillDIY_Ud3 = model.BillDIY_Ud3_Material,
                BillDIY_Ud4 = model.BillDIY_Ud4_Material,
                BillDIY_Ud5 = model.BillDIY_Ud5_Material,
                BillDIY_Ud6 = model.BillDIY_Ud6_Material,
                BillDIY_Ud7 = model.BillDIY_Ud7_Material,
                BillDIY_Ud8 = model.BillDIY_Ud8_Material,
                BillDIY_Ud9 = model.BillDIY_Ud9_Material,
                BillDIY_Ud10 = model.BillDIY_Ud10_Material,
                BillDIY_Ud11 = model.BillDIY_Ud11_Material,
                BillDIY_Ud12 = model.BillDIY_Ud12_Material,
                BillDIY_Ud13 = model.BillDIY_Ud13_Material,
                BillDIY_Ud14 = model.BillDIY_Ud14_Material,
                BillDIY_Ud15 = model.BillDIY_Ud15_Material,
                BillDIY_Ud16 = model.BillDIY_Ud16_Material,
                BillDIY_Ud17 = model.BillDIY_Ud17_Material,
                BillDIY_Ud18 = model.BillDIY_Ud18_Material,
                BillDIY_Ud19 = model.BillDIY_Ud19_Material,
                BillDIY_Ud20 = model.BillDIY_Ud20_Material,
                BillDIY_Ud21 = model.BillDIY_Ud21_Material,
                BillDIY_Ud22 = model.BillDIY_Ud22_Material,
                BillDIY_Ud23 = model.BillDIY_Ud23_Material,
                BillDIY_Ud24 = model.BillDIY_Ud24_Material,
                BillDIY_Ud25 = model.BillDIY_Ud25_Material,
                BillDIYFullname_Ud26 = model.BillDIYFullname_Ud26_Material,
                BillDIYFullname_Ud27 = model.BillDIYFullname_Ud27_Material,
                BillDIYFullname_Ud28 = model.BillDIYFullname_Ud28_Material,
                BillDIYFullname_Ud29 = model.BillDIYFullname_Ud29_Material,
                BillDIYFullname_Ud30 = model.BillDIYFullname_Ud30_Material,
                BillDIY_Ud32 = model.BillDIY_Ud32_Material,
                InOrOut = 1
            };
            return user;
        }



        /// <summary>
        /// 表头没填写复制上一行 # # 信息错误标0
        /// </summary>
        /// <param name="t"></param>
        public DataTable CopyDataTable(DataTable t, List<Column> columns)
        {
            // Clears fields of disabled features first, so their cells count as empty in the fill
            // checks below.
            UpdateData(t);
            // Once set by a failed product copy, HasError stays true for the rest of the table and
            // stops a previous-row error from blocking header copy-down.
            bool HasError = false;
            for (int i = 0; i < t.Rows.Count; i++)
            {
                // copy is -1 before any cell is seen, 1 after a filled cell, and 0 when the first
                // cell is empty and the row should take the values of the row above.
                int copy = -1;
                //整单填写
                int index = t.Columns["DealBtypeInfoSon"].Ordinal;
                // Columns are used by position: 0 to 4 are the checked header cells, 5 up to the
                // DealBtypeInfoSon column are further header columns, and that column starts the
                // product block. Captions come from columns[j], so columns is read in the table's
                // column order.
                for (int j = 0; j < 5; j++)
                {
                    // Example: five blank header cells under a row without error end with copy 0;
                    // filling cell 0 but leaving cell 1 blank, or the reverse, gets the
                    // all-or-none error.
                    if (string.IsNullOrEmpty(t.Rows[i][j].ToString().Trim()))
                    {
                        string columnName = columns[j].Caption;
                        string field = columns[j].DataField;
                        // The first row can't inherit, and neither can a row below one with an
                        // error, unless HasError is already set.
                        if (i == 0 || (!string.IsNullOrEmpty(t.Rows[i - 1]["ErrMsg"].ToString()) && !HasError))
                        {
                            t.Rows[i]["ErrMsg"] = i == 0 ? string.Format("第一行整单导入{0}不能为空", columnName) : "上一行数据不完整不能复制";
                            break;
                        }
                        else
                        {
                            if (j == 0) { copy = 0; continue; }
                            if (copy == 1) { t.Rows[i]["ErrMsg"] = "每行的表头或全填或全不填"; break; }
                        }
                    }
                    else
                    {
                        if (copy == 0)
                        {
                            t.Rows[i]["ErrMsg"] = "每行的表头或全填或全不填";
                            copy = -1;
                            break;
                        }
                        else
                        {
                            if (copy == -1)
                            {
                                copy = 1;
                            }
                            continue;
                        }
                    }

                }
                // The further header columns must be blank as well, yet the whole header range is
                // copied from the row above either way.
                if (copy == 0) //如果复制了上一行
                {

                    for (int j = 5; j < index; j++) //自定义项后重新判断
                    {
                        if (!string.IsNullOrEmpty(t.Rows[i][j].ToString().Trim()))
                        {
                            t.Rows[i]["ErrMsg"] = "每行的表头或全填或全不填";
                            break;
                        }
                    }
                    for (int j = 0; j < index; j++)
                    {
                        t.Rows[i][j] = t.Rows[i - 1][j];
                    }
                }
                //产成品信息单行填写
                copy = -1;
                // shiindex is the first material column, so the product block runs from index up
                // to it.
                int shiindex = t.Columns["PtypeInfo_Material"].Ordinal;
                // Only index + 1, index + 2 and index + 5 are tested. A blank index + 1 asks for
                // the product to be copied, and the other two must then be blank too; if index + 1
                // is filled, a blank index + 2 or index + 5 is reported as required.
                for (int j = index; j < index + 6; j++)
                {
                    if (j != index + 3 && j != index + 4 && j != index)
                    {
                        if (string.IsNullOrEmpty(t.Rows[i][j].ToString().Trim()))
                        {
                            string columnName = columns[j].Caption;
                            string field = columns[j].DataField;
                            // Unlike the header check, an error on the previous row always blocks
                            // the product copy.
                            if (i == 0 || !string.IsNullOrEmpty(t.Rows[i - 1]["ErrMsg"].ToString()))
                            {
                                t.Rows[i]["ErrMsg"] = i == 0 ? string.Format("第一行导入{0}不能为空", columnName) : "上一行数据不完整不能复制";
                                break;
                            }
                            else
                            {
                                if (j == (index + 1)) { copy = 0; continue; }
                                if (copy == 1) { t.Rows[i]["ErrMsg"] = string.Format("导入{0}不能为空", columnName); break; }
                            }
                        }
                        else
                        {
                            if (copy == 0)
                            {
                                t.Rows[i]["ErrMsg"] = "每行的产成品信息或全填或全不填";
                                copy = -1;
                                break;
                            }
                            else
                            {
                                if (copy == -1)
                                {
                                    copy = 1;
                                }
                                continue;
                            }
                        }
                    }

                }
                // For a copied product, every other product column apart from the three tested
                // ones must also be blank.
                if (copy == 0)
                {
                    for (int j = index; j < shiindex; j++) //物料自定义项前重新判断
                    {
                        if (j != index + 1 && j != index + 2 && j != index + 5 && !string.IsNullOrEmpty(t.Rows[i][j].ToString().Trim()))
                        {
                            t.Rows[i]["ErrMsg"] = "每行的产成品信息或全填或全不填";
                            break;
                        }
                    }
                    // Copying stops before the first cell if the row has any error, one set by the
                    // header checks included, and HasError is raised.
                    for (int j = index; j < shiindex; j++)
                    {
                        if (!string.IsNullOrEmpty(t.Rows[i]["ErrMsg"].ToString())) { HasError = true; break; }
                        t.Rows[i][j] = t.Rows[i - 1][j];
                    }

                }
            }
            return t;
        }

        /// <summary>
        /// Blanks, in every row, the item, production date, validity date and batch number cells of
        /// features switched off in UserConfigSetting, and the price cell for grid types 2 and 3.
        /// </summary>
        public void UpdateData(DataTable t)
        {
            foreach (DataRow dr in t.Rows)
            {
                if (!UserConfigSetting.IsFreeItem)
                {
                    dr["ItemInfo"] = "";
                    dr["ItemInfo_Material"] = "";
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
                    dr["GoodsNumber_Material"] = "";
                }
                //传价选择报价则清空价格
                if (UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 3)
                {
                    dr["TaxExc"] = "";
                }
            }
        }

        /// <summary>
        /// Returns the first failing check's message, or null when all pass, in this order:
        /// subcontract type, planned hours, dates, inspection.
        /// </summary>
        public string CheckProductData(WholeSubcontractTaskProductBillModel detail, CalculationProcess calc)
        {
            // An empty type counts as 正常 (1); 返工 is 2 and 工序加工 is 3. The ID is set before the
            // later checks, so it stays on the line even if one of them fails.
            if (string.IsNullOrEmpty(detail.SubcontractType) || detail.SubcontractType == "正常")
            {
                detail.SubcontractTypeID = 1;
            }
            else if (detail.SubcontractType == "返工")
            {
                detail.SubcontractTypeID = 2;
            }
            else if (detail.SubcontractType == "工序加工")
            {
                detail.SubcontractTypeID = 3;
            }
            else
            {
                return "加工类型必须为“正常、工序加工、返工”其中一种，请确认后重试！";
            }

            // Negative planned hours are rejected before the decimal check.
            if (detail.TaskTime < 0)
            {
                return "计划耗用工时必须为大于等于0的数值类型，请确认后重试！";
            }
            // TaskTime is checked as text for at most 4 decimals through
            // CalculationProcess.CheckNumberLength.
            if (!calc.CheckNumberLength(detail.TaskTime.ToString(), 4))
            {
                return string.Format("计划耗用工时小数位数不能大于4位!");
            }
            // Also rewrites valid start and end dates on the line into the normalised format.
            var dateResult = StartDateEndDateProcess(detail);
            if (!string.IsNullOrEmpty(dateResult))
            {
                return dateResult;
            }
            var qualityResult = CheckPQtypeOrPQRatio(detail);
            if (!string.IsNullOrEmpty(qualityResult))
            {
                return qualityResult;
            }

            return null;
        }

        /// <summary>
        /// 抽检方式（PQType）和 抽检比率（PQRatio）字段的逻辑
        /// </summary>
        /// <param name="detail"></param>
        /// <returns></returns>
        public string CheckPQtypeOrPQRatio(WholeSubcontractTaskProductBillModel detail)
        {
            // The ratio used for a full inspection, 100.
            int number = 100;
            string PQtypeInfo = detail.PQTypeInfo;
           
            // A blank inspection field keeps the product's own defaults, PQPtype and PQPtypeValue,
            // regardless of the QC setting.
            if (string.IsNullOrEmpty(PQtypeInfo))
            {
                detail.PQType = detail.PQPtype;
                detail.PQRatio = detail.PQPtypeValue;
                return null;
            }
            // When subcontract QC is off, any text, even one outside the allowed list, becomes
            // type 0 with ratio 0.
            if (!UserConfigSetting.AllowSubcontractQC || PQtypeInfo=="不启用")
            {
                detail.PQType = 0;
                detail.PQRatio = 0;
            }
            else if (PQtypeInfo == "全检")
            {
                detail.PQType = 1;
                detail.PQRatio = number;
            }
            else if (PQtypeInfo == "抽检")
            {

                // Ratio rules in order: numeric per IsNumeric, between 0 and 100 inclusive, then
                // no more decimals than the percentage digit setting. Example: 150 passes the
                // first and fails the second.
                string RatioNumber = detail.PQRatioInfo;
                if (!IsNumeric(RatioNumber))
                {
                    return "抽检比率的值【" + RatioNumber + "】必须为数值类型，请确认后重试！";
                }
                decimal Ratio = Convert.ToDecimal(detail.PQRatioInfo);
                if (Ratio < 0 || Ratio > 100)
                {
                    return "抽检比率的值必须大于等于0小于等于100，请确认后重试！";
                }
                int digit = DigitConfigSetting.GetRountDigit(DigitType.Percentage);
                if (!CheckNumberLength(RatioNumber, digit))
                {
                    return "抽检比率小数位数不能超过系统配置" + digit + "小数位数，请确认后重试！";
                }
                detail.PQType = 2;
                detail.PQRatio = Ratio;
            }
            else if (PQtypeInfo == "免检")
            {
                detail.PQType = 3;
                detail.PQRatio = 0;
            }
            else
            {
                return "抽检方式必须填写不启用、全检、抽检、免检其中一种，请确认后重试！";
            }

            return null;
        }

        /// <summary>
        /// 验证是否是浮点数函数-IsNumeric(str)
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public bool IsNumeric(string str)
        {
            // Accepts an optional leading minus, at least one digit, an optional dot and more
            // digits: "12", "-3.5" and "7." match, while ".5", "+1", "1e3" and " 1" do not.
            System.Text.RegularExpressions.Regex rex =
            new System.Text.RegularExpressions.Regex(@"^[-]?\d+[.]?\d*$");
            return rex.IsMatch(str);
        }

        /// <summary>
        /// 物料生产日期不能大于物料效期至的判断，通过解析excel表格获取的单元值类型是字符串
        /// </summary>
        /// <param name="detail"></param>
        /// <returns></returns>
        public string CheckkMaterialDateProcess(WholeSubcontractTaskMaterialBillModel detail)
        {
            // DateTime.MinValue stands for a blank cell; text that Convert.ToDateTime can't parse
            // throws, and the exception leaves SaveExcelData through its catch.
            DateTime ProduceDate = DateTime.MinValue;
            DateTime ValidDate = DateTime.MinValue;
            if (!string.IsNullOrEmpty(detail.ProduceDate))
            {
                ProduceDate = Convert.ToDateTime(detail.ProduceDate);
            }

            if (!string.IsNullOrEmpty(detail.ValidDate))
            {
                ValidDate = Convert.ToDateTime(detail.ValidDate);
            }

            // The produce-after-valid check comes first, then each date's lower bound against
            // DefaultNumberValue.MiniDateTime; a passing date is rewritten in place with
            // ToShortDateString and FormatDateCN, the production date before the validity date's
            // bound is checked.
            if (ValidDate != DateTime.MinValue && ProduceDate != DateTime.MinValue && ProduceDate > ValidDate) { return "物料生产日期不能大于物料效期至"; }
            if (ProduceDate != DateTime.MinValue && ProduceDate.CompareTo(DefaultNumberValue.MiniDateTime) < 0)
            {
                return "物料生产日期不能小于1900-01-01";
            }
            if (ProduceDate != DateTime.MinValue)
            {
                detail.ProduceDate = ProduceDate.ToShortDateString().FormatDateCN();
            }
            if (ValidDate != DateTime.MinValue && ValidDate.CompareTo(DefaultNumberValue.MiniDateTime) < 0)
            {
                return "物料效期至不能小于1900-01-01";
            }
            if (ValidDate != DateTime.MinValue)
            {
                detail.ValidDate = ValidDate.ToShortDateString().FormatDateCN();
            }
            return null;
        }

        /// <summary>
        ///计划开工日期不能大于计划完工日期的判断，通过解析excel表格获取的单元值类型是字符串
        /// </summary>
        /// <param name="detail"></param>
        /// <returns></returns>
        public string StartDateEndDateProcess(WholeSubcontractTaskProductBillModel detail)
        {
            // Same scheme as the material date check: a blank cell stays DateTime.MinValue and
            // skips every test, while unparseable text throws.
            DateTime StartDate = DateTime.MinValue;
            DateTime EndDate = DateTime.MinValue;
            if (!string.IsNullOrEmpty(detail.StartDate))
            {
                StartDate = Convert.ToDateTime(detail.StartDate);
            }

            if (!string.IsNullOrEmpty(detail.EndDate))
            {
                EndDate = Convert.ToDateTime(detail.EndDate);
            }

            // Start after end is checked first, then each date's lower bound; a date that passes
            // is rewritten in the normalised format, the start date before the end date's bound is
            // checked.
            if (EndDate != DateTime.MinValue && StartDate != DateTime.MinValue && StartDate > EndDate) { return "计划开工日期不能大于计划完工日期"; }
            if (StartDate != DateTime.MinValue && StartDate.CompareTo(DefaultNumberValue.MiniDateTime) < 0)
            {
                return "计划开工日期不能小于1900-01-01";
            }
            if (StartDate != DateTime.MinValue)
            {
                detail.StartDate = StartDate.ToShortDateString().FormatDateCN();
            }
            if (EndDate != DateTime.MinValue && EndDate.CompareTo(DefaultNumberValue.MiniDateTime) < 0)
            {
                return "计划完工日期不能小于1900-01-01";
            }
            if (EndDate != DateTime.MinValue)
            {
                detail.EndDate = EndDate.ToShortDateString().FormatDateCN();
            }
            return null;
        }
    }
}
