/*
 * Serves a web page for bulk importing spreadsheet data, either documents of a bill type or basic
 * records, through a load-then-save sequence of web methods. Initialize fills the page context,
 * including a random CacheId and a matching result key, while GetGridColumn and ManageColumn shape
 * the grid's column list from user and system settings. LoadExcel must run first: it stores the
 * upload under UpFiles/Imports/<CacheId>/, reads it into a DataTable, and caches both that table
 * and the verified rows under the CacheId. UploadExcel then saves the cached rows through the
 * importer chosen by excel type and caches per-row results under the result key, which
 * DownLoadExcel writes into a copy of the uploaded workbook. ClearExcelData removes all three
 * cache entries.
 */
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Common.PageRefrences.Excel;
using TelriDor.Web.CommonModules.Import.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using TelriDor.Web.CoreModules.UI.Tools.Excel;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.WholeBill;
using TelriDor.Web.CoreModules.UI.Tools.Excel.PackWholeExcel;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;

namespace TelriDor.Web.BasicConfigModules.Common.Excel {
    /// <summary>
    /// Page controller whose only shared mutable state is the importConfig field, which each method
    /// rebuilds before reading it; UploadExcel needs an earlier LoadExcel with the same CacheId,
    /// and DownLoadExcel needs an earlier UploadExcel with the same result key.
    /// </summary>
    public class WholeImportData:ParamsPagerController<BasicImportDataPageParams> {
        ILogger _Logger;
        /// <summary>
        /// Shared importer manager instance; its cache holds the verified row list under
        /// "ExcelListData_" + CacheId and the save results under the page's result key.
        /// </summary>
        ExcelImportManger import_manger = ExcelImportManger.Instance;
        /// <summary>
        /// 日志操作对象。
        /// </summary>
        public ILogger Logger { get { return _Logger; } set { _Logger = value; } }
        /// <summary>
        /// Resolves the database context factory and the logger; the Manger field used here is
        /// already set, because field initializers run before the constructor body.
        /// </summary>
        public WholeImportData() {
            DbContextFacotry = Manger.Resolve<IDbContextFactory>();
            _Logger = FrameWorks.IocInstance.Log;
        }
        protected IDbContextFactory DbContextFacotry { get; set; }
        /// <summary>
        /// Assigned the context that ManageColumn creates, which that method disposes before it
        /// returns.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        protected IIocManager Manger = IocManager.Instance;
        /// <summary>
        /// Import definition (table name and columns) for the current excel type; Initialize,
        /// GetGridColumn and LoadExcel each replace it before use.
        /// </summary>
        ImportConfig importConfig;
        /// <summary>
        /// Publishes everything the page template reads through Context; the flags start as false
        /// and are switched on only for the matching type.
        /// </summary>
        public override void Initialize() {                           //页面加载
            base.Initialize();
            // This value is a bill type when IsBill is set and an excel type otherwise;
            // BilltypeToexcelType reconciles the two.
            var billmodelkey = pageParams.ExcelType;//单据类型
            Context["billmodelkey"] = billmodelkey;
            int excelType = 0;
            //类型
            HashObject config = new HashObject();
            Context["IsBill"] = false;
            Context["billTypeList"] = false;//是否有类型
            Context["excelUpdate"] = false;
            Context["InOutBill"] = false;
            Context["pbusercode"] = false;
            // The entry code column is hidden only for the four listed model keys, e.g. key 4
            // gives false while key 1015 gives true.
            Context["EntrycodeVisible"] = billmodelkey != 4 && billmodelkey != 36 && billmodelkey != 66 && billmodelkey != 806;
            if (pageParams.IsBill) {//单据
                #region 
                Context["IsBill"] = true;//是否是单据
                // For bills the config is loaded by the mapped excel type, e.g. BUY_VCHTYPE
                // becomes 1019, while ManageColumn below is still given the original bill type.
                excelType = BilltypeToexcelType(billmodelkey);
                Context["exceType"] = excelType;
                // Only model key 34 exposes a bill type selector on the page.
                if (billmodelkey == 34) {
                    Context["billTypeList"] = true;
                }
                importConfig = new ImportConfig(excelType);
                List<Column> TableColumn = importConfig.xmlConfig.TableColumn;
                Context["InOutBill"] = true;
                ManageColumn(TableColumn, billmodelkey);
                #endregion
            } else {
                // Non-bill keys are already excel types and go to ImportConfig unchanged; 1014
                // switches on the update option and 1015 takes its barcode option from user
                // settings.
                if (billmodelkey == 1014)
                {
                    Context["excelUpdate"] = true;
                }
                if (billmodelkey == 1015)//用户代码
                {
                    Context["pbusercode"] = UserConfigSetting.sameptypebtypesupportmulbarcode;
                }
                importConfig = new ImportConfig(billmodelkey);
                List<Column> TableColumn = importConfig.xmlConfig.TableColumn;
                Context["exceType"] = billmodelkey;
            }
            // For bills, the TableColumn published here is the list ManageColumn already pruned,
            // since that method edits the list in place.
            if (importConfig != null) {
                config.Add("TableName", importConfig.xmlConfig.TableName);
                config.Add("TableColumn", importConfig.xmlConfig.TableColumn);
                Context["title"] = importConfig.xmlConfig.TableName;
            } else {
                Context["title"] = "导入";
            }
           
            Context["config"] = config;
            Context["billmodelkey"] = billmodelkey;
            
            Context["ExcelData"] = new BasicImportPagerDataSource(pageParams);

            // Random number from 0 to 99998, seeded from the hash of a new Guid; it names the
            // upload folder and keys every later cache entry for this page.
            var cacheId = new Random(Guid.NewGuid().GetHashCode()).Next(0, 99999);
            Context["CacheId"] = cacheId;
            // Key under which UploadExcel stores save results and from which DownLoadExcel and
            // ClearExcelData read them, e.g. cacheId 4821 gives "ResultKeyId_4821".
            Context["Result_KeyId"] = "ResultKeyId_" + cacheId;
            // The price choices depend only on the user's grid setting and the model key; see
            // GetPriceItem.
            Context["PriceItems"] = GetPriceItem(billmodelkey);
        }

        /// <summary>
        /// Called when the user picks a bill type; returns the table name, the column list and the
        /// mapped excel type so the client can rebuild its grid.
        /// </summary>
        [WebMethod]
        public IHashObject GetGridColumn(int billType) {
            HashObject config = new HashObject();
            int excelType = BilltypeToexcelType(billType);
            importConfig = new ImportConfig(excelType);
            List<Column> TableColumn = importConfig.xmlConfig.TableColumn;
            // Setting-based pruning applies only to these stock and order bill types; other bill
            // types keep every configured column.
            if (billType == (int)BillType.BUY_VCHTYPE || billType == (int)BillType.SALE_VCHTYPE ||
                billType == (int)BillType.SALEORDER_VCHTYPE || billType == (int)BillType.BUYORDER_VCHTYPE ||
                billType == (int)BillType.OTHERINBILLL_VCHTYPE || billType == (int)BillType.OTHEROUTBILL_VCHTYPE ||
                billType == (int)BillType.ALLOT_VCHTYPE || billType == (int)BillType.PRICE_ALLOT_VCHTYPE ||
                billType == (int)BillType.BUYBACK_VCHTYPE || billType == (int)BillType.SALEBACK_VCHTYPE ||
                billType == (int)BillType.PACKET_VCHTYPE
                ) {
                ManageColumn(TableColumn, billType);
            }
            // Task and subcontract fee bills instead hand the column list to
            // PacketColumnList.DynalAddColumn; it receives the same list that is returned below,
            // so any columns it adds reach the client.
            if (billType == (int)BillType.SELFMADE_TASKBILL_VCHTYPE ||
                billType == (int)BillType.SUBCONTRACT_TASKBILL_VCHTYPE ||
                billType == (int)BillType.SUBCONTRACT_FEEBILL_VCHTYPE
                ) {

                PacketColumnList dynalAdd = new PacketColumnList();
                //获取动态的表头全称
                dynalAdd.DynalAddColumn(importConfig.xmlConfig.TableColumn, excelType);
            }
            // excelType is returned so that later LoadExcel and template calls use the mapped code
            // rather than the bill type.
            if (importConfig != null) {
                config.Add("TableName", importConfig.xmlConfig.TableName);
                config.Add("TableColumn", importConfig.xmlConfig.TableColumn);
                config.Add("excelType", excelType);
            }
            return config;
        }
        /// <summary>
        /// 将单据类型转为相关导入类型（批导入）
        /// </summary>
        /// <param name="exceType">1019 部分导入会传入exceType</param>
        /// <returns></returns>
        public int BilltypeToexcelType(int exceType) {
            // Maps each bill type to its batch import code, from 1017 to 1037 with 1021 unused;
            // LoadExcel holds the inverse switch, so a new pair must be added to both.
            switch (exceType) {
                case (int)BillType.SALE_VCHTYPE:
                    return 1020;
                case (int)BillType.BUY_VCHTYPE:
                    return 1019;
                case (int)BillType.SALEORDER_VCHTYPE:
                    return 1017;
                case (int)BillType.BUYORDER_VCHTYPE:
                    return 1018;
                case (int)BillType.GATHERING_VCHTYPE:
                    return 1022;
                case (int)BillType.PAYMENT_VCHTYPE:
                    return 1023;
                case (int)BillType.OTHERINBILLL_VCHTYPE:
                    return 1024;
                case (int)BillType.OTHEROUTBILL_VCHTYPE:
                    return 1025;
                case (int)BillType.PRICEQUERY_VCHTYPE:
                    return 1026;
                case (int)BillType.PRICERESPONSE_VCHTYPE:
                    return 1027;
                case (int)BillType.BUYREQUESTBILL_VCHTYPE:
                    return 1028;
                case (int)BillType.ALLOT_VCHTYPE:
                    return 1029;
                case (int)BillType.PRICE_ALLOT_VCHTYPE:
                    return 1030;
                case (int)BillType.BUYBACK_VCHTYPE:
                    return 1031;
                case (int)BillType.SALEBACK_VCHTYPE:
                    return 1032;
                case (int)BillType.PACKET_VCHTYPE:
                    return 1033;
                case (int)BillType.EXPENSE_VCHTYPE:
                    return 1034;
                case (int)BillType.SELFMADE_TASKBILL_VCHTYPE:
                    return 1035;
                case (int)BillType.SUBCONTRACT_TASKBILL_VCHTYPE:
                    return 1036;
                case (int)BillType.SUBCONTRACT_FEEBILL_VCHTYPE:
                    return 1037;
                // Any other value comes back unchanged, so codes that are already excel types,
                // such as 1014, and bill types with no batch code pass straight through.
                default:
                    return exceType;
            }
        }
        /// <summary>
        /// 参与display处理个性化，动态列sql
        /// </summary>
        public void ManageColumn(List<Column> columnList, int exceType) {
            // Removes, in place, the columns whose feature is switched off, so the caller's list
            // changes. The context opened here is disposed in the finally block even if one of the
            // queries throws.
            IDbContext dbContext = IDbContext = DbContextFacotry.Create();
            try
            {
                // Each Sys_Userconfig flag read below hides its column when its value is 0 or
                // less, e.g. isfreeitem = 0 drops ItemInfo while 1 keeps it.
                string itemInfosql = @"select Value from Sys_Userconfig where ConfigName='isfreeitem'";
                int isItemInfo = dbContext.QueryFirstOrDefault<int>(itemInfosql);
                if (isItemInfo <= 0)
                {
                    columnList.RemoveAll(item => item.DataField == "ItemInfo");
                }

                string producedatesql = @"select Value from Sys_Userconfig where ConfigName = 'ifuseproducedate'";
                int isProducedate = dbContext.QueryFirstOrDefault<int>(producedatesql);
                if (isProducedate <= 0)
                {
                    columnList.RemoveAll(item => item.DataField == "ProduceDate");
                }

                string validdatesql = @"select Value from Sys_Userconfig where ConfigName = 'ifusevaliddate'";
                int isValiddate = dbContext.QueryFirstOrDefault<int>(validdatesql);
                if (isValiddate <= 0)
                {
                    columnList.RemoveAll(item => item.DataField == "ValidDate");
                }

                string goodsnumbersql = @"select Value from Sys_Userconfig where ConfigName like 'ifusegoodsnumber'";
                int isGoodsnumber = dbContext.QueryFirstOrDefault<int>(goodsnumbersql);
                if (isGoodsnumber <= 0)
                {
                    columnList.RemoveAll(item => item.DataField == "GoodsNumber");
                }

                // The third-party pay flag controls the BtypeInfo column rather than a payment
                // column.
                string usedthirdpartypaysql = @"select Value from Sys_Userconfig where ConfigName = 'usedthirdpartypay'";
                int isUsedthirdpartypay = dbContext.QueryFirstOrDefault<int>(usedthirdpartypaysql);
                if (isUsedthirdpartypay <= 0)
                {
                    columnList.RemoveAll(item => item.DataField == "BtypeInfo");
                }
            }
            finally 
            {
                if (dbContext != null)
                {
                    dbContext.Dispose();
                }
            }
            //生产款类
            if (exceType == 300 && SysDataSetting.ProdcutClassify == "0")
            {
                // BoomType is dropped only for type 300 when product classification is "0"; this
                // check and the ones below use cached settings, so they run after the context is
                // disposed.
                columnList.RemoveAll(item => item.DataField == "BoomType");
            }
            #region 禁用折扣金额
            // Gridtype decides the amount columns: 1 drops DiscountExc, 2 drops TaxExc, 3 drops
            // both, and any other value such as 4 keeps both. GetPriceItem offers its price modes
            // on the same rule.
            if (UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 3) {
                columnList.RemoveAll(item => item.DataField == "DiscountExc");
            }
            #endregion
            #region 禁用含税金额
            if (UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 3) {
                columnList.RemoveAll(item => item.DataField == "TaxExc");
            }
            #endregion
            #region 如果不启用外币
            // Without foreign currency, both the currency and the exchange rate columns are
            // removed together.
            if (UserConfigSetting.IsForeignCurrency==false) {
                columnList.RemoveAll(item => item.DataField == "CtypeInfo");
                columnList.RemoveAll(item => item.DataField == "RateExc");
            }
            #endregion
            #region 如果不启用双单位
            if (UserConfigSetting.DoubleUnit == false) {
                columnList.RemoveAll(item => item.DataField == "FloatQty");
            }
            #endregion
            #region 如果不启用序列号
            // With serial numbers off, Serial and both remark columns are dropped together.
            if (UserConfigSetting.SerialNumberFunction == false) {
                columnList.RemoveAll(item => item.DataField == "Serial");
                columnList.RemoveAll(item => item.DataField == "Remarks1");
                columnList.RemoveAll(item => item.DataField == "Remarks2");
            }
            #endregion
            #region 采购需要合格率
            // For type 301 the quality columns need AllowBuyQC on and a product classification
            // other than "0"; failing either removes both columns.
            if (exceType == 301) {
                if (UserConfigSetting.AllowBuyQC == false ||
                    SysDataSetting.ProdcutClassify == "0") {
                    columnList.RemoveAll(item => item.DataField == "PQTypeInfo");
                    columnList.RemoveAll(item => item.DataField == "PQRatioInfo");
                }
            }
            #endregion
        }
        #region  获取价格项
        /// <summary>
        /// 获取价格项取值范围
        /// </summary>
        /// <returns></returns>
        [WebMethod()]
        public IHashObjectList GetPriceItem(int exelmodel) {
            IHashObjectList ihashobjlist = new HashObjectList();
            IHashObject priceitem1 = new HashObject();
            priceitem1.Add("pricemode", 0);
            priceitem1.Add("pricefullname", "单价");
            ihashobjlist.Add(priceitem1);
            if (UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4) {
                IHashObject priceitem2 = new HashObject();
                priceitem2.Add("pricemode", 1);
                priceitem2.Add("pricefullname", "含税单价");
                ihashobjlist.Add(priceitem2);
            }
            // Model 801 never offers the discounted price, whatever the grid type.
            if (exelmodel != 801) {
                if (UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4) {
                    IHashObject priceitem3 = new HashObject();
                    priceitem3.Add("pricemode", 2);
                    priceitem3.Add("pricefullname", "折后单价");
                    ihashobjlist.Add(priceitem3);
                }
            }
            return ihashobjlist;
        }
        #endregion
        #region 清缓存
        /// <summary>
        /// 清缓存，清ResultRestult缓存
        /// </summary>
        /// <returns></returns>
        [WebMethod()]
        public void ClearExcelData(string CacheId, string ResultKeyId) {
            // Drops the DataTable, the verified rows and the save results for one page; the ids
            // must be the ones Initialize produced, and the list key repeats the "ExcelListData_"
            // prefix used by LoadExcel.
            ExcelDataCache.DeleteData(CacheId);
            import_manger.ClearCache(ResultKeyId);
            import_manger.ClearCache("ExcelListData_" + CacheId);
        }
        #endregion
        /// <summary>
        /// 加载Excel数据
        /// </summary>
        /// <returns></returns>
        [WebMethod()]
        public ResultOutput<ResultInfo> LoadExcel(FileInfo fileInfo) {
            // Reads an upload into the caches that UploadExcel later needs; on success AffectCount
            // is the number of verified rows, and on any failure the result carries only a
            // message.
            int exceType = fileInfo.ExcelType;
            string CacheId = fileInfo.CacheId;
            // Nothing is written until both checks pass: a wrong extension is rejected first, then
            // an empty upload.
            ResultOutput<ResultInfo> result = new ResultOutput<ResultInfo>();
            //检验
            if (Path.GetExtension(fileInfo.ExcelFile.FileName).ToLower() != ".xlsx" && Path.GetExtension(fileInfo.ExcelFile.FileName).ToLower() != ".xls") {
                // The extension check is case-insensitive, so "Book.XLSX" passes; the file content
                // is not inspected here.
                result.Failure("请选择Excel文件！");
                return result;
            }
            if (fileInfo.ExcelFile.ContentLength == 0) {
                result.Failure("上传的文件不存在或没有内容！");
                return result;
            }

            try {
                // The stored name is the ExcelType description plus ".xlsx", whatever the upload's
                // own extension; DownLoadExcel rebuilds the same name to find this file.
                string extensionName = EnumDescriptionAttribute.GetFieldText((ExcelType)fileInfo.ExcelType) + ".xlsx";
                //获取上传的文件名
                string tempPath = GetPathName(fileInfo.CacheId, ref extensionName, "", false);
                //如果存在则先删除
                if (File.Exists(tempPath)) {
                    // An empty GUID means no renaming, so a repeated upload for the same page
                    // replaces the earlier file once it is deleted here.
                    File.Delete(tempPath);
                }
                //保存新的文件
                fileInfo.ExcelFile.SaveAs(tempPath);

                // The config is rebuilt for the uploaded type because ImportService below is
                // constructed from it.
                importConfig = new ImportConfig(exceType);

                // Task and fee types get their dynamic columns added to the config before the
                // workbook is read.
                if (exceType == 1035 || exceType == 1036 || exceType == 1037) {

                    PacketColumnList dynalAdd = new PacketColumnList();

                    dynalAdd.DynalAddColumn(importConfig.xmlConfig.TableColumn, exceType);
                }
                //只用到导入表头表体信息
                DataTable dt = new ImportService(importConfig.xmlConfig).ExcelToDataTable(fileInfo.ExcelFile, 2, null, true, null, exceType);

                // Bookkeeping columns are added after reading: RowId links rows to save results,
                // result receives the outcome UploadExcel writes, and ErrMsg starts empty.
                DataColumn dc = new DataColumn("RowId", typeof(int));
                dt.Columns.Add(dc);
                DataColumn dc1 = new DataColumn("result", typeof(string));
                dt.Columns.Add(dc1);
                DataColumn dc2 = new DataColumn("ErrMsg", typeof(string));
                dt.Columns.Add(dc2);

                //去除空行
                for (int i = 0; i < dt.Rows.Count; i++) {
                    // A row counts as blank when every cell trims to empty text; the three new
                    // columns still hold DBNull, whose text is empty, so they never keep a row
                    // from counting as blank.
                    if (dt.Rows[i].ItemArray.All(it => it.ToString().Trim().IsNullOrEmpty())) {
                        dt.Rows.Remove(dt.Rows[i]);
                        // Stepping back re-checks the row that shifted into this index, so RowId
                        // equals each row's final position: rows [A, blank, B] end as A with 0 and
                        // B with 1, which UploadExcel matches against ResultData.RowID.
                        i--;
                    } else {
                        dt.Rows[i]["RowId"] = i;
                    }
                }

                // Inverse of BilltypeToexcelType; the basic-data types 1014 to 1016 keep billType
                // 0.
                int billType = 0;
                switch (fileInfo.ExcelType) {
                    case 1017:
                        billType = (int)BillType.SALEORDER_VCHTYPE;
                        break;
                    case 1018:
                        billType = (int)BillType.BUYORDER_VCHTYPE;
                        break;
                    case 1019:
                        billType = (int)BillType.BUY_VCHTYPE;
                        break;
                    case 1020:
                        billType = (int)BillType.SALE_VCHTYPE;
                        break;
                    case 1022:
                        billType = (int)BillType.GATHERING_VCHTYPE;
                        break;
                    case 1023:
                        billType = (int)BillType.PAYMENT_VCHTYPE;
                        break;
                    case 1024:
                        billType = (int)BillType.OTHERINBILLL_VCHTYPE;
                        break;
                    case 1025:
                        billType = (int)BillType.OTHEROUTBILL_VCHTYPE;
                        break;
                    case 1026:
                        billType = (int)BillType.PRICEQUERY_VCHTYPE;
                        break;
                    case 1027:
                        billType = (int)BillType.PRICERESPONSE_VCHTYPE;
                        break;
                    case 1028:
                        billType = (int)BillType.BUYREQUESTBILL_VCHTYPE;
                        break;
                    case 1029:
                        billType = (int)BillType.ALLOT_VCHTYPE;
                        break;
                    case 1030:
                        billType = (int)BillType.PRICE_ALLOT_VCHTYPE;
                        break;
                    case 1031:
                        billType = (int)BillType.BUYBACK_VCHTYPE;
                        break;
                    case 1032:
                        billType = (int)BillType.SALEBACK_VCHTYPE;
                        break;
                    case 1033:
                        billType = (int)BillType.PACKET_VCHTYPE;
                        break;
                    case 1034:
                        billType = (int)BillType.EXPENSE_VCHTYPE;
                        break;
                    case 1035:
                        billType = (int)BillType.SELFMADE_TASKBILL_VCHTYPE;
                        break;
                    case 1036:
                        billType = (int)BillType.SUBCONTRACT_TASKBILL_VCHTYPE;
                        break;
                    case 1037:
                        billType = (int)BillType.SUBCONTRACT_FEEBILL_VCHTYPE;
                        break;
                }

                //导入服务商类
                IExcelTransfer service = null;


                // The importer is chosen by excel type; here the numeric options are 0 and the
                // flags false, whereas UploadExcel builds the same classes with the user's
                // choices. A type with no case leaves service null, and verification is skipped.
                switch (exceType) {
                    case 1017:
                    case 1018:
                    case 1019:
                    case 1020:
                    case 1031:
                    case 1032:
                        service = new WholeBillOrderImport(ConnectionUtils.GetSessionConnectionString, billType, 0, 0, false, false, "-1");
                        break;
                    case 1022:
                    case 1023:
                        service = new WholeBillImportGather(new WholeBillImportParam() { Connection = ConnectionUtils.GetSessionConnectionString, BillType = billType }, "-1");
                        break;
                    case 1024:
                    case 1025:
                        service = new WholeBillImportOther(ConnectionUtils.GetSessionConnectionString, billType, 0, false, false, "-1");
                        break;
                    case 1014://批量生产车间
                        service = new WorkShopExcel(ConnectionUtils.GetSessionConnectionString, 0, 0, 0, "410");
                        break;
                    case 1015://用户代码
                        service = new PtypeUserCodeExcelImport(ConnectionUtils.GetSessionConnectionString, 0, 0);
                        break;
                    case 1016://品牌分销商
                        service = new BtypeBrandDisExcelImport(ConnectionUtils.GetSessionConnectionString, 0);
                        break;
                    case 1026:
                    case 1027:
                        service = new WholeBillAskPriceImport(ConnectionUtils.GetSessionConnectionString, billType, 0, 0, false, false, "-1");
                        break;
                    case 1028://采购请购单
                        service = new WholeBillBuyRequestImport(ConnectionUtils.GetSessionConnectionString, billType, 0, 0, false, false, "-1");
                        break;
                    case 1029:
                    case 1030:
                        service = new WholeBillAllotImport(ConnectionUtils.GetSessionConnectionString, billType, 0, 0, false, false, "-1");
                        break;
                    case 1033://批量装箱单
                        service = new WholeBillPacketImport(ConnectionUtils.GetSessionConnectionString, billType, 0, 0, false, false, -1, "-1");
                        break;
                    case 1034:
                        service = new WholeBillExpenseImport(ConnectionUtils.GetSessionConnectionString, billType, 0, "-1");
                        break;
                    case 1035://批量厂内计划单
                        service = new WholeBillSelfMadeTaskImport(ConnectionUtils.GetSessionConnectionString, billType, 0, 0, false, false, -1, "-1");
                        break;
                    case 1036://批量厂内外协单
                        service = new WholeBillSubcontractTaskImport(ConnectionUtils.GetSessionConnectionString, billType, 0, 0, false, false, -1, "-1");
                        break;
                    case 1037://批量外协费用单
                        service = new WholeSubcontractBillExpenseImport(ConnectionUtils.GetSessionConnectionString, billType, 0, "-1");
                        break;
                }
                //导入
                ExcelDataCache.Add(CacheId, dt);

                // The table was cached just above, before verification, so UploadExcel can write
                // per-row outcomes even when verification yields no rows.
                List<IHashObject> DataList = new List<IHashObject>();


                if (service != null) {
                    // LoadVerify turns the table into the row objects UploadExcel saves; the list
                    // is cached even when empty, and UploadExcel treats an empty or missing list
                    // as nothing to import.
                    DataList = service.LoadVerify(dt, importConfig.xmlConfig.TableColumn);
                }
                import_manger.setCacheValue("ExcelListData_" + CacheId, DataList);
                // AffectCount is 0 both when no importer matched and when verification returned no
                // rows.
                result.AffectCount = DataList == null ? 0 : DataList.Count;

                return result;
            } catch (Exception) {
                // Every exception in the block, from saving the file through verification,
                // produces this same template-mismatch message.
                result.Failure("您选择的文件和要导入的模板不匹配，请重新选择！");
                return result;
            }
        }
        #region 下载结果
        /// <summary>
        /// 下载结果
        /// </summary>
        /// <returns></returns>
        [WebMethod()]
        public ResultOutput DownLoadExcel(ImportPageParams entity) {
            // Copies the uploaded workbook with the cached save results written into it and
            // returns the copy's relative path; it needs the file from LoadExcel and results from
            // UploadExcel under the same ids, and otherwise returns ERROR with a message.
            var result = new ResultOutput();
            try {
                HashObject config = new HashObject();
                //获取导出模板
                var extensionName = EnumDescriptionAttribute.GetFieldText((ExcelType)entity.ExcelType) + ".xlsx";
                // With an empty GUID this resolves to the file LoadExcel saved, under its
                // unchanged name.
                string tempPath = GetPathName(entity.CacheId, ref extensionName, "", true);
                if (tempPath.IsNullOrEmpty()) {
                    result.Code = "ERROR";
                    result.Msg = "文件不存在";
                    return result;
                }
                if (!File.Exists(tempPath)) {
                    result.Code = "ERROR";
                    result.Msg = "文件不存在";
                    return result;
                }
                // The results are the ResultData list that UploadExcel cached under this key.
                var resultdatas = import_manger.getCacheValue<List<ResultData>>(entity.ResultKeyId);
                if (resultdatas == null || resultdatas.Count <= 0) {
                    result.Code = "ERROR";
                    result.Msg = "没有导出结果";
                    return result;
                }

                #region  获取导出模板文件名
                // A non-empty GUID with modify set makes GetPathName choose an unused name beside
                // the upload: since the upload exists, "Name.xlsx" becomes "Name(1).xlsx", and the
                // new name comes back through extensionName.
                var guid = System.Guid.NewGuid().ToString("D");
                var outFileName = GetPathName(entity.CacheId, ref extensionName, guid, true);
                #endregion

                ExcelHelper excelHelper = new ExcelHelper();
                //写入excel
                ResultOutput flag = excelHelper.WriteExcel(tempPath, outFileName, 2, resultdatas, null, true);
                // A failed write returns the helper's own result unchanged; on success the client
                // gets the renamed file's relative path, e.g. "UpFiles/Imports/4821/Name(1).xlsx".
                if (!flag.IsSuccess()) {
                    return flag;
                }
                //获取前端路径用于下载

                result.ResultData = GetPath(entity.ExcelType, entity.CacheId, extensionName, guid);
                result.Success("SUCCESS");
                return result;
            } catch (Exception ex) {
                // Errors come back as Code ERROR with the exception text rather than as a thrown
                // exception.
                result.Code = "ERROR";
                result.Msg = ex.Message;
                return result;
            }
        }
        #endregion

        #region 下载模板
        /// <summary>
        /// 下载模板
        /// </summary>
        /// <returns></returns>
        [WebMethod()]
        public string GetExcelName(int excelType, string cacheId) {
            // Returns a template's site-relative path: types 1035 to 1037 get a template built per
            // request from their defined columns into the page's upload folder, while all others
            // use a static file under ImportExcel. On failure the returned string holds the error
            // message instead.
            if (excelType == 1035 ||
                excelType == 1036 ||
                excelType == 1037
                ) {
                //获取服务器路径
                try {
                    // The source template comes from the ImportExcel folder, and GetUploadPath
                    // gives an empty string when that folder is missing.
                    var extensionName = EnumDescriptionAttribute.GetFieldText((ExcelType)excelType) + ".xlsx";
                    //获取模板文件名
                    var omfileName = GetUploadPath(extensionName);
                    // The generated template is renamed when a file of that name already sits in
                    // the page folder, for example after an earlier upload.
                    var guid = System.Guid.NewGuid().ToString("D");
                    //如果本次上传的文件名相同，则重命名
                    var tempPath = GetPathName(cacheId, ref extensionName, guid, true);
                    var dynalAdd = new PacketColumnList();
                    var columns = dynalAdd.GetDefineList(excelType);
                    // The column definitions from GetDefineList are packed into a template built
                    // from the source file and written at tempPath.
                    var result = Resolve<IPacketExcelManger>().PackExcelTemplate(excelType, omfileName, columns, tempPath);
                    if (result.IsSuccess()) {
                        return GetPath(excelType, cacheId, extensionName, guid);
                    }
                    return result.Msg;
                } catch (Exception ex) {
                    return ex.Message;
                }

            } else {
                // Static templates need no server work; the path is relative to the site root.
                return "ImportExcel/" + EnumDescriptionAttribute.GetFieldText((ExcelType)excelType) + ".xlsx";
            }
        }
        #endregion
        #region 导入
        /// <summary>
        /// 导入数据
        /// </summary>
        /// <returns></returns>
        [WebMethod()]
        public string UploadExcel(string CacheId, string ResultkeyId, int billmodel, int baseInfoModel,
            int saleInfoModel, bool isPtypeUsercode, bool isPtypeEntrycode, int excelType, int Updatetype, int packetdiff) {
            // Saves the rows LoadExcel verified and returns an error summary with one line per
            // failed row, so an empty string means either nothing failed or nothing was loaded.
            // Per-row outcomes go into the result column of the table from ExcelDataCache, and the
            // save results are cached under ResultkeyId for DownLoadExcel.
            List<IHashObject> ExcelData = import_manger.getCacheValue<List<IHashObject>>("ExcelListData_" + CacheId);
            if (ExcelData == null || ExcelData.Count == 0) {
                return "";
            }
            // The table from LoadExcel serves only to record per-row outcomes.
            DataTable dt = ExcelDataCache.GetData(CacheId);
            //导入服务商类
            IExcelTransfer service = null;
            //账套未激活时不允许导入单据
            if (excelType != 1014
                && excelType != 1015
                && excelType != 1016
                && SysDataSetting.IfValidateAccount == false) {
                // Bill imports need an activated account while the basic-data types 1014, 1015 and
                // 1016 skip this check; every row is marked and nothing is saved.
                for (int i = 0; i < dt.Rows.Count; i++) {
                    dt.Rows[i]["result"] = "您的账套没有被激活，不允许导入单据，请确认后重试！";
                }
                return "您的账套没有被激活，不允许导入单据，请确认后重试！";
            }
            // Same importer choice as in LoadExcel, now built with the user's options; only some
            // types take packetdiff or Updatetype.
            switch (excelType) {
                case 1017:
                case 1018:
                case 1019:
                case 1020:
                case 1031:
                case 1032:
                    service = new WholeBillOrderImport(ConnectionUtils.GetSessionConnectionString, billmodel, baseInfoModel, saleInfoModel, isPtypeUsercode, isPtypeEntrycode, "-1");
                    break;
                case 1022:
                case 1023:
                    service = new WholeBillImportGather(new WholeBillImportParam()
                    {
                        Connection = ConnectionUtils.GetSessionConnectionString,
                        BillType = billmodel,
                        InfoModel = baseInfoModel
                    }, "-1");
                    break;
                case 1024:
                case 1025:
                    service = new WholeBillImportOther(ConnectionUtils.GetSessionConnectionString, billmodel, baseInfoModel, isPtypeUsercode, isPtypeEntrycode, "-1");
                    break;
                case 1014://批量生产车间
                    service = new WorkShopExcel(ConnectionUtils.GetSessionConnectionString, 0, 0, 0, "410");
                    break;
                case 1015://用户代码
                    service = new PtypeUserCodeExcelImport(ConnectionUtils.GetSessionConnectionString, baseInfoModel, Updatetype);
                    break;
                case 1016://品牌分销商
                    service = new BtypeBrandDisExcelImport(ConnectionUtils.GetSessionConnectionString, baseInfoModel);
                    break;
                case 1026:
                case 1027:
                    service = new WholeBillAskPriceImport(ConnectionUtils.GetSessionConnectionString, billmodel, baseInfoModel, saleInfoModel, isPtypeUsercode, isPtypeEntrycode, "-1");
                    break;
                case 1028://批量采购请购单
                    service = new WholeBillBuyRequestImport(ConnectionUtils.GetSessionConnectionString, billmodel, baseInfoModel, saleInfoModel, isPtypeUsercode, isPtypeEntrycode, "-1");
                    break;
                case 1029:
                case 1030:
                    service = new WholeBillAllotImport(ConnectionUtils.GetSessionConnectionString, billmodel, baseInfoModel, saleInfoModel, isPtypeUsercode, isPtypeEntrycode, "-1");
                    break;
                case 1033://批量装箱单
                    service = new WholeBillPacketImport(ConnectionUtils.GetSessionConnectionString, billmodel, baseInfoModel, saleInfoModel, isPtypeUsercode, isPtypeEntrycode, packetdiff, "-1");
                    break;
                case 1034:
                    service = new WholeBillExpenseImport(ConnectionUtils.GetSessionConnectionString, billmodel, baseInfoModel, "-1");
                    break;
                case 1035://批量厂内计划单
                    service = new WholeBillSelfMadeTaskImport(ConnectionUtils.GetSessionConnectionString, billmodel, baseInfoModel, saleInfoModel, isPtypeUsercode, isPtypeEntrycode, packetdiff, "-1");
                    break;
                case 1036://批量厂内外协单
                    service = new WholeBillSubcontractTaskImport(ConnectionUtils.GetSessionConnectionString, billmodel, baseInfoModel, saleInfoModel, isPtypeUsercode, isPtypeEntrycode, packetdiff, "-1");
                    break;
                case 1037://批量外协费用单
                    service = new WholeSubcontractBillExpenseImport(ConnectionUtils.GetSessionConnectionString, billmodel, baseInfoModel, "-1");
                    break;
            }
            try {
                if (service != null) {
                    //保存之前获取串好的结果
                    //导入表体--单号与单据体序号一致用于显示结果
                    List<ResultData> ErrData = new List<ResultData>();
                    // An empty result list is treated as every row having been saved.
                    ErrData = service.SaveExcelData(ExcelData);
                    import_manger.setCacheValue(ResultkeyId, ErrData);
                    bool hasErr = ErrData.Any();
                    StringBuilder msg = new StringBuilder();
                    if (hasErr) {
                        // Rows are matched by RowID to the table index: an entry with a message
                        // marks the row failed and adds a line such as "第3行 msg" for index 2; a
                        // row with no entry is reported as failed; an entry with an empty message
                        // marks success.
                        for (int i = 0; i < dt.Rows.Count; i++) {
                            ResultData tmp = ErrData.FirstOrDefault(item => item.RowID == i); ;
                            if (!string.IsNullOrEmpty(tmp?.ErrMsg)) {
                                dt.Rows[i]["result"] = tmp.ErrMsg;
                                msg.Append("第");
                                msg.Append((i + 1).ToString());
                                msg.Append("行 ");
                                msg.Append(tmp.ErrMsg);
                                msg.Append("\r\n");
                            } else if (tmp == null) {
                                dt.Rows[i]["result"] = "第" + (i + 1) + "行导入失败";
                                msg.Append("第" + (i + 1) + "行导入失败\r\n");
                            } else {
                                dt.Rows[i]["result"] = "导入成功！";
                            }
                        }
                    } else {
                        for (int i = 0; i < dt.Rows.Count; i++) {
                            dt.Rows[i]["result"] = "导入成功！";
                        }
                    }
                    // AfterLoad runs only when the save did not throw, after every row outcome has
                    // been written.
                    service.AfterLoad();

                    return msg.ToString();
                }
            } catch (Exception ex) {
                // A thrown save marks every row with the same exception text, which is also
                // returned.
                for (int i = 0; i < dt.Rows.Count; i++) {
                    dt.Rows[i]["result"] = "导入失败：" + ex.Message;
                }
                return "导入失败：" + ex.Message;
            }
            // Reached only when no importer matches the excel type.
            return String.Empty;
        }
        #endregion

        #region 方法
        /// <summary>
        /// Returns a full path inside UpFiles/Imports/&lt;CacheId&gt;/ under the site root,
        /// creating the folder if needed; a CacheId whose normalized path leaves that root, such as
        /// "../x", throws ArgumentException before any folder is created.
        /// </summary>
        private string GetPathName(string CacheId, ref string extensionName, string GUID = "", bool modify = true) {
            string path = HttpContext.Current.Server.MapPath(WebUtils.AppRootPath);
            string importsRoot = Path.GetFullPath(Path.Combine(path, "UpFiles/Imports/"));
            var ImportFilePath = (String.Format("UpFiles/Imports/{0}/", CacheId));
            path = Path.GetFullPath(Path.Combine(path, ImportFilePath)); //建立目录文件夹
            if (!path.StartsWith(importsRoot, StringComparison.OrdinalIgnoreCase)) {
                throw new ArgumentException("无效的缓存标识", "CacheId");
            }
            //目录不存在,创建
            if (!Directory.Exists(path)) {
                Directory.CreateDirectory(path);
            }
            var tmpPath = Path.Combine(path, extensionName);

            //若文件存在生成新的文件	
            if (GUID == "") {
                // An empty GUID returns the plain name whether or not the file exists; the GUID
                // text never enters the name and only enables renaming.
                return tmpPath;
            }
            if (modify) {
                // Numbers are added until a free name is found, and each pass edits the already
                // changed name, so with Name.xlsx and Name(1).xlsx present the result is
                // Name(1)(2).xlsx. The final name is passed back through extensionName.
                int i = 1;
                while (File.Exists(tmpPath)) {
                    extensionName = extensionName.Replace(".xlsx", $"({i}).xlsx");
                    tmpPath = Path.Combine(path, extensionName);
                    i++;
                }
            }
            return tmpPath;
        }
        /// <summary>
        /// Builds the site-relative path the client downloads from, e.g. CacheId 4821 with
        /// "Name.xlsx" gives "UpFiles/Imports/4821/Name.xlsx".
        /// </summary>
        private string GetPath(int ExcelType, string CacheId, string extensionName, string GUID = "") {
            var ImportFilePath = String.Format("UpFiles/Imports/{0}/", CacheId);
            return Path.Combine(ImportFilePath, extensionName);
        }
        /// <summary>
        /// Full path of a static template under ImportExcel; only the folder's existence is
        /// checked, not the file's, and a missing folder yields an empty string.
        /// </summary>
        private string GetUploadPath(string filename) {
            string path = HttpContext.Current.Server.MapPath(WebUtils.AppRootPath);
            path = Path.Combine(path, "ImportExcel/");//建立目录文件夹
            //目录不存在
            if (!Directory.Exists(path)) {
                //返回空路径
                return "";
            }
            return Path.Combine(path, filename);
        }
        #endregion
    }
}
