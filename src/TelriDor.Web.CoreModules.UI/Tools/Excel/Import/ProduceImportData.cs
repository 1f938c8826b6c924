/*
 * Drives an Excel import of bill detail rows for a web page. Initialize prepares the column
 * configuration and price modes, and creates a random cache id that the page sends back on every
 * later call. LoadExcel saves the upload, reads it into a DataTable and caches it under that id,
 * numbers the rows, and passes the table to the bill object resolved by InstanceName for a
 * pre-check. DealMessage writes each row's outcome into the table's result column, and
 * ProduceImportPagerDataSource pages the cached table back to the grid by RowId. doImportData
 * saves the bills, DownLoadExcel writes the cached results into a copy of the upload, and
 * ClearExcelData drops the cached table, both result caches and the upload folder.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor;
using TelriDor.Web.BasicConfigModules.Common.Excel;
using TelriDor.Web.CommonModules.Import.Common;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.Import.Model.SelfMade;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill;
using TelriDor.Web.CoreModules.UI.Tools.Excel.PackWholeExcel;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import
{
    /// <summary>
    /// 导入单据明细事件
    /// </summary>
    public class ProduceImportData : ParamsPagerController<ImportDataPageParams>
    {
        /// <summary>
        /// Container used to resolve the mapper and the bill implementation named by InstanceName.
        /// </summary>
        protected IIocManager Manger = IocManager.Instance;
        /// <summary>
        /// Column configuration for the current Excel type; LoadExcel builds a fresh one before
        /// ImportDataResult reads its xmlConfig, so the pre-check uses the columns filtered during
        /// that call.
        /// </summary>
        ImportConfig importConfig;
        /// <summary>
        /// 单据接口对象
        /// </summary>
        private IBill bill;
        /// <summary>
        /// 日志
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;
        /// <summary>
        /// Resolved in LoadExcel just before the posted file info is mapped onto
        /// ProduceImportPageParams.
        /// </summary>
        private Galbenia.AutoMappers.ICreateMapper mapper { get; set; }
        /// <summary>
        /// 初始化工作
        /// </summary>
        public override void Initialize()
        {
            // The base setup runs before any pageParams value is read or written below.
            base.Initialize();
            var ExceType = base.pageParams.ExcelType;
            importConfig = new ImportConfig( ExceType);
            var config = new HashObject();

            // Read once, so the column additions, the removals and the Isprocess flag below all
            // follow the same setting.
            bool isprocessfunction = UserConfigSetting.allowprocessfunction;
            if (importConfig != null)
            {
                config.Add("TableName", importConfig.xmlConfig.TableName);
                config.Add("TableColumn", importConfig.xmlConfig.TableColumn);
                var Helpertableclass71 = new PacketColumnList();
                // The last argument selects the column list that receives custom columns: 1 for
                // TableColumn, 2 for TableColumn1 and 3 for TableColumn2, the same numbering that
                // LoadExcel and RemoveDetailField use.
                Helpertableclass71.DynalDetailAddColumn(importConfig.xmlConfig.TableColumn, ExceType, 1);
                config.Add("TableColumn1", importConfig.xmlConfig.TableColumn1);
                Helpertableclass71.DynalDetailAddColumn(importConfig.xmlConfig.TableColumn1, ExceType, 2);/*动态扩自定义列*/
                // The third column list is put into config only for ExcelType 701001 with the
                // process function on; in every other case config has no TableColumn2 entry.
                if (isprocessfunction && ExceType == 701001)
                {
                    config.Add("TableColumn2", importConfig.xmlConfig.TableColumn2);
                    Helpertableclass71.DynalDetailAddColumn(importConfig.xmlConfig.TableColumn2, ExceType, 3);
                }

                // With the process function off, the same type instead has detail fields removed
                // from the first two lists.
                if (!isprocessfunction && ExceType == 701001)
                {
                    Helpertableclass71.RemoveDetailField(importConfig.xmlConfig.TableColumn, 1);
                    Helpertableclass71.RemoveDetailField(importConfig.xmlConfig.TableColumn1, 2);
                }
                // Without the self-made quality-check option, the PQTypeInfo and PQRatio columns
                // are removed from TableColumn; the 801001 branch below does the same for the
                // subcontract option.
                if (!UserConfigSetting.AllowSelfMadeQC && ExceType == 701001)
                {
                    importConfig.xmlConfig.TableColumn.RemoveAll(item => item.DataField == nameof(SelfMadeTaskProductDetailModel.PQTypeInfo));
                    importConfig.xmlConfig.TableColumn.RemoveAll(item => item.DataField == nameof(SelfMadeTaskProductDetailModel.PQRatio));
                }
                if (!UserConfigSetting.AllowSubcontractQC && ExceType == 801001)
                {
                    importConfig.xmlConfig.TableColumn.RemoveAll(item => item.DataField == nameof(SubcontractTaskProductDetailModel.PQTypeInfo));
                    importConfig.xmlConfig.TableColumn.RemoveAll(item => item.DataField == nameof(SubcontractTaskProductDetailModel.PQRatio));
                }
                this.Context["title"] = importConfig.xmlConfig.TableName;
            }
            // Price modes the page offers; see GetPriceItem.
            this.Context["PriceItems"] = GetPriceItem();
            this.Context["exceType"] = ExceType;
            this.Context["config"] = config;
            // IsBybtype defaults to true and Isprocess to false. Only ExcelType 701001 turns
            // IsBybtype off and lets Isprocess follow the process setting.
            this.Context["IsBybtype"] = true;
            this.Context["Isprocess"] = false;
            if (ExceType == 701001)
            {
                this.Context["Isprocess"] = isprocessfunction;
                this.Context["IsBybtype"] = false;
            }
            #region  产生键值
            //产生键值
            Random randomGUID = new Random(Guid.NewGuid().GetHashCode());
            // Next(0, 99999) yields 0 through 99998. The string becomes the upload folder name and
            // the suffix of both cache keys, so 4217 gives folder UpFiles/Imports/4217/ and keys
            // ResultKeyId_4217 and ModelKeyId_4217.
            var CacheId = randomGUID.Next(0, 99999).ToString();

            // Written into pageParams before the data source below is built from it, so the grid
            // reads the same table that LoadExcel later caches under this id.
            base.pageParams.CacheId = CacheId;
            this.Context["CacheId"] = CacheId;
            this.Context["Result_KeyId"] = "ResultKeyId_" + CacheId;//验证及导入结果
            this.Context["Model_KeyId"] = "ModelKeyId_" + CacheId;//验证通过需提交保存数据模型
            this.Context["InstanceName"] = base.pageParams.InstanceName;
           #endregion
            // All three grid sources read the one table cached under CacheId. The two built below
            // use fresh params that carry only CacheId, ExcelType, InstanceName and OperatorId.
            base.Context["ExcelData"] = new ProduceImportPagerDataSource(base.pageParams);//导入数据
            #region 修改部分
            ImportDataPageParams t = new ImportDataPageParams();
            t.CacheId = base.pageParams.CacheId;
            t.ExcelType = base.pageParams.ExcelType;
            t.InstanceName = base.pageParams.InstanceName;
            t.OperatorId = base.pageParams.OperatorId;
            base.Context["ExcelData1"] = new ProduceImportPagerDataSource(t);//导入数据
            ImportDataPageParams t2 = new ImportDataPageParams();
            t2.CacheId = base.pageParams.CacheId;
            t2.ExcelType = base.pageParams.ExcelType;
            t2.InstanceName = base.pageParams.InstanceName;
            t2.OperatorId = base.pageParams.OperatorId;
            base.Context["ExcelData2"] = new ProduceImportPagerDataSource(t2);//导入数据
            #endregion
        }

        /// <summary>
        /// Builds the price choices. Mode 0, unit price, is always present, and mode 1,
        /// tax-inclusive price, is added only when Gridtype is 1 or 4, so Gridtype 2 or 3 yields a
        /// single item.
        /// </summary>
        protected IHashObjectList GetPriceItem()
        {
            IHashObjectList hashObjectList = new HashObjectList();
            IHashObject ho = new HashObject();
            ho.Add("pricemode", 0);//无税价格
            ho.Add("pricefullname", "单价");
            hashObjectList.Add(ho);
            if (UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4)
            {
                IHashObject ho1 = new HashObject();
                ho1.Add("pricemode", 1);//含税价格
                ho1.Add("pricefullname", "含税单价");
                hashObjectList.Add(ho1);
            }
            return hashObjectList;
        }

        /// <summary>
        /// 获取 excel 数据
        /// </summary>
        /// <param name="fileInfo">上传的文件</param>
        /// <returns></returns>
        [WebMethod]
        public ResultOutput<ResultInfo> LoadExcel(ProducePostedFileInfo fileInfo)
        {
            // Results from an earlier upload are cleared first, so a failed load leaves no old
            // results for DownLoadExcel to find.
            import_manger.ClearCache(fileInfo.ResultKeyId);
            ResultOutput<ResultInfo> output = new ResultOutput<ResultInfo>();
            try
            {
                //检查文件类型
                if (Path.GetExtension(fileInfo.excelFile.FileName).ToLower() != ".xlsx" && Path.GetExtension(fileInfo.excelFile.FileName).ToLower() != ".xls")
                {
                    // The extension check is case-insensitive through ToLower, so "Data.XLSX"
                    // passes, while ".csv" ends in the NotSupportedException handler with this
                    // message.
                    throw new NotSupportedException("请选择Excel文件！");
                }
                //检查文件大小是否有内容
                if (fileInfo.excelFile.ContentLength == 0)
                {
                    throw new NotSupportedException($"上传的文件不存在或没有内容！");
                }
                //检查文件是否过大
                if (fileInfo.excelFile.ContentLength > 10485760)
                {
                    // 10485760 bytes is 10 × 1024 × 1024, matching the message; a file of exactly
                    // that size is still accepted.
                    throw new ArgumentOutOfRangeException("大小不能超过10M字节！");
                }
                // The saved name comes only from the ExcelType description, so a new upload into
                // the same cache folder deletes and replaces the previous file.
                string filename = EnumDescriptionAttribute.GetFieldText((ExcelType)fileInfo.ExcelType) + ".xlsx";
                // An empty GUID makes GetPathName return the fixed path without searching for a
                // free name; DownLoadExcel finds the upload again the same way.
                var path = GetPathName(fileInfo.CacheId, ref filename, "", false);
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                fileInfo.excelFile.SaveAs(path);
                importConfig = new ImportConfig(fileInfo.ExcelType);

                var Helpertableclass7 = new PacketColumnList();
                Helpertableclass7.DynalDetailAddColumn(importConfig.xmlConfig.TableColumn, fileInfo.ExcelType,1);
                //用于区分导入模板类型是物料和产品结构已经工序和产品结构类型
                if (!fileInfo.IsMaterialBomImport)
                {
                    // TableColumn1 receives custom columns only when the upload is not a material
                    // BOM import.
                    Helpertableclass7.DynalDetailAddColumn(importConfig.xmlConfig.TableColumn1, fileInfo.ExcelType,2);
                }
                if (UserConfigSetting.allowprocessfunction)
                {
                    // TableColumn2 is extended only when three conditions hold together: the
                    // process function is on, the type is the self-made task detail, and the
                    // upload is not a procedure BOM import.
                    if ((ExcelType)fileInfo.ExcelType == ExcelType.SELFMADE_TASKBILL_VCHTYPE_DETAIL && !fileInfo.IsProcedureBomImport)
                    {
                        Helpertableclass7.DynalDetailAddColumn(importConfig.xmlConfig.TableColumn2, fileInfo.ExcelType,3);
                    }
                }
                else
                {
                    // With the process function off, detail fields are removed from the first two
                    // lists whatever the Excel type.
                    Helpertableclass7.RemoveDetailField(importConfig.xmlConfig.TableColumn, 1);
                    Helpertableclass7.RemoveDetailField(importConfig.xmlConfig.TableColumn1, 2);

                }
                if (!UserConfigSetting.AllowSelfMadeQC && fileInfo.ExcelType == (int)ExcelType.SELFMADE_TASKBILL_VCHTYPE_DETAIL)
                {
                    importConfig.xmlConfig.TableColumn.RemoveAll(item => item.DataField == nameof(SelfMadeTaskProductDetailModel.PQTypeInfo));
                    importConfig.xmlConfig.TableColumn.RemoveAll(item => item.DataField == nameof(SelfMadeTaskProductDetailModel.PQRatio));
                }
                if (!UserConfigSetting.AllowSubcontractQC && fileInfo.ExcelType == (int)ExcelType.SUBCONTRACT_TASKBILL_VCHTYPE_DETAIL)
                {
                    importConfig.xmlConfig.TableColumn.RemoveAll(item => item.DataField == nameof(SubcontractTaskProductDetailModel.PQTypeInfo));
                    importConfig.xmlConfig.TableColumn.RemoveAll(item => item.DataField == nameof(SubcontractTaskProductDetailModel.PQRatio));
                }
                // Both BOM flags are passed negated, so true means that part is to be read;
                // ImportDataResult receives the same negated values.
                var serve = new SelfImportService(importConfig.xmlConfig, fileInfo.ExcelType, !fileInfo.IsMaterialBomImport, !fileInfo.IsProcedureBomImport);

                // Any failure while reading lands in the general handler below, which reports the
                // file as not matching the template.
                var excelData = serve.ExcelToBillDataTable(fileInfo.excelFile, 2);


                mapper = Manger.Resolve<ICreateMapper>();
                var config_info = mapper.Map<ProduceImportPageParams>(fileInfo);
                // Cached before the pre-check because DealMessage looks the table up by CacheId to
                // write each row's result.
                ExcelDataCache.Add(fileInfo.CacheId, excelData);
                // Adds the RowId, result and ErrMsg columns, removes blank rows and runs the
                // bill's pre-check before results are recorded.
                ImportDataResult(config_info, excelData, !fileInfo.IsMaterialBomImport, !fileInfo.IsProcedureBomImport);


                // The count is taken after blank rows were removed, so only non-blank rows count
                // toward the limit.
                var count = excelData.Rows.Count;
                if (count > 1000)
                {
                    // This throw lands in the NotSupportedException handler, which caches an empty
                    // table under CacheId, so the grid shows no rows even though the pre-check
                    // already ran.
                    throw new NotSupportedException($"Excel导入单据明细不能超过1000行！");
                }

                // AffectCount tells the page how many rows were read.
                output.AffectCount = count;
                return output;
            }
            catch (NotSupportedException ex)
            {
                // Each handler caches an empty table under CacheId, so the grid's Query finds zero
                // rows and returns an empty page.
                ExcelDataCache.Add(fileInfo.CacheId, new DataTable());
                output.Failure($"{ex.Message}");
                return output;
            }
            catch (ArgumentOutOfRangeException ex)
            {
                ExcelDataCache.Add(fileInfo.CacheId, new DataTable());
                output.Failure($"{ex.Message}");
                return output;
            }
            catch (Exception)
            {
                ExcelDataCache.Add(fileInfo.CacheId, new DataTable());
                // The original exception message is not returned here; the user sees only the
                // template-mismatch text.
                output.Failure($"您选择的文件和要导入的模板不匹配，请重新选择！");
                return output;
            }
        }
        /// <summary>
        /// Resolves a file path inside the cache folder and creates the folder if needed. With an
        /// empty GUID the name is kept. Otherwise, when modify is true, "(i)" is inserted before
        /// ".xlsx" until no file with that name exists, and the ref parameter hands the final name
        /// back. If "A.xlsx" and "A(1).xlsx" both exist, the first pass gives "A(1).xlsx", which
        /// exists, and the second gives "A(1)(2).xlsx". The GUID value itself never enters the
        /// path.
        /// </summary>
        private string GetPathName(string CacheId, ref string extensionName, string GUID = "", bool modify = true)
        {
            var LibPath = GetImportFolder(CacheId);
            if (!Directory.Exists(LibPath))
            {
                Directory.CreateDirectory(LibPath);
            }
            var absolute = Path.Combine(LibPath, extensionName);

            if (GUID == "")
            {
                return absolute;
            }

            if (modify)
            {
                var i = 1;
               while (File.Exists(absolute))
                {
                    extensionName = extensionName.Replace(".xlsx", $"({i}).xlsx");
                    absolute = Path.Combine(LibPath, extensionName);
                    i++;
                }
            }
            return absolute;

        }

        private static string GetImportFolder(string CacheId)
        {
            // Resolves UpFiles/Imports under the application root to an absolute path ending in a
            // separator.
            var basePath = Path.GetFullPath(Path.Combine(HttpContext.Current.Server.MapPath(WebUtils.AppRootPath), @"UpFiles/Imports/"));
            var folder = Path.GetFullPath(Path.Combine(basePath, $@"{CacheId}/"));
            // CacheId arrives as a web-method argument, so the combined path is normalised and
            // must lie strictly below the imports folder. An empty id gives a path no longer than
            // the base, and "../x" resolves outside it; either case throws ArgumentException.
            if (folder.Length <= basePath.Length || !folder.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("缓存数据ID无效！");
            }
            return folder;
        }

        /// <summary>
        /// Builds the relative link handed back to the page; only CacheId and the final file name
        /// are used.
        /// </summary>
        private string GetPath(int ExcelType, string CacheId, string extensionName, string GUID = "")
        {
            return Path.Combine($@"UpFiles/Imports/{CacheId}/", extensionName);
        }
        /// <summary>
        /// 下载数据导入结果
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultOutput DownLoadExcel(ProduceImportPageParams entity)
        {
            ResultOutput result = new ResultOutput();
            try
            {
                HashObject obj = new HashObject();
                // The same fixed name LoadExcel saved under, so path points at the uploaded
                // workbook.
                string filename = EnumDescriptionAttribute.GetFieldText((ExcelType)entity.ExcelType) + ".xlsx";
                var path = GetPathName(entity.CacheId, ref filename);
                if (StringExtensions.IsNullOrEmpty(path))
                {
                    result.Code = "ERROR";
                    result.Msg = "文件不存在";
                    return result;
                }
                // Fails when nothing was uploaded for this CacheId.
                if (!File.Exists(path))
                {
                    result.Code = "ERROR";
                    result.Msg = "文件不存在";
                    return result;
                }
                // Results cached under ResultKeyId; null when nothing is cached there, for example
                // after LoadExcel cleared the key.
                List<ResultData> list = import_manger.getCacheValue<List<ResultData>>(entity.ResultKeyId);
                if (list == null)
                {
                    result.Failure("不存在导出结果");
                    return result;
                }
                var GUID = Guid.NewGuid().ToString("D");
                // A non-empty GUID makes GetPathName pick a free name such as "X(1).xlsx", and
                // filename is updated through ref so GetPath below links to that copy.
                var Copypath = GetPathName(entity.CacheId, ref filename, GUID);
                // The upload is the source and the new copy path the target, with the cached
                // results; a failed write is returned to the page unchanged.
                ResultOutput output = new ExcelHelper().WriteExcel(path, Copypath, 2, list);
                if (!output.IsSuccess())
                {
                    return output;
                }
                result.ResultData = GetPath(entity.ExcelType, entity.CacheId, filename, GUID);
                result.Success("SUCCESS");
                return result;
            }
            catch (Exception Ex)
            {
                // Errors are logged and returned as the exception message with Code set to ERROR.
                Logger.Error(Ex);
                result.Code = "ERROR";
                result.Msg = Ex.Message;
                return result;
            }
        }

        /// <summary>
        /// 清除失败数据
        /// </summary>
        /// <param name="ResultKeyId"></param>
        public void ClearResultData(string ResultKeyId)
        {
            // Drops results whose ReturnID is -2 and stores the list back under the same key, so
            // doImportData starts without those entries.
            var list_data = import_manger.getCacheValue<List<ResultData>>(ResultKeyId);
            list_data.RemoveAll(item => item.ReturnID == -2);
            import_manger.setCacheValue(ResultKeyId, list_data);
        }

        #region 导入验证
        /// <summary>
        /// 清除导入数据
        /// </summary>
        /// <param name="CacheId"></param>
        /// <param name="ResultKeyId"></param>
        /// <param name="ModelKeyId"></param>
        [WebMethod]
        public void ClearExcelData(string CacheId, string ResultKeyId, string ModelKeyId)
        {
            // Removes the cached table and both cache entries, then deletes the upload folder
            // recursively; GetImportFolder throws on an id outside the imports folder before any
            // directory is deleted.
            ExcelDataCache.DeleteData(CacheId);
            import_manger.ClearCache(ResultKeyId);
            import_manger.ClearCache(ModelKeyId);
            var LibPath = GetImportFolder(CacheId);
            if (Directory.Exists(LibPath))
            {
                Directory.Delete(LibPath, true);
            }
        }
        /// <summary>
        /// 字段映射及
        /// </summary>
        /// <param name="info">导入参数</param>
        /// <param name="excelData">上传数据</param>
        /// <param name="IsMaterial">是否导入物料结构</param>
        /// <param name="IsProcedure">是否导入工序结构</param>
        private void ImportDataResult(ProduceImportPageParams info, DataTable excelData, bool IsMaterial, bool IsProcedure)
        {
            // Three working columns are appended: RowId for paging and result matching, result for
            // the per-row message, and ErrMsg.
            var rowColumn = new DataColumn("RowId", typeof(Int32));
            excelData.Columns.Add(rowColumn);
            var resultColumn = new DataColumn("result", typeof(string));
            excelData.Columns.Add(resultColumn);
            var ErrMsgColumn = new DataColumn("ErrMsg", typeof(string));
            excelData.Columns.Add(ErrMsgColumn);
            for (int i = 0; i < excelData.Rows.Count; i++)
            {

                // 是空行则跳出(每行中无值的列数)

                if (excelData.Rows[i].ItemArray.All(it => { return it.ToString().Trim().IsNullOrEmpty(); }))
                {
                    // A row counts as blank when every cell trims to empty. It is removed and i is
                    // stepped back, so the next row, which now sits at index i, is not skipped.
                    excelData.Rows.Remove(excelData.Rows[i]);
                    i--;
                    continue;
                }
                // RowId is the position after removals, so RowIds run from 0 to n-1 without gaps;
                // rows data, blank, data end up with RowId 0 and 1.
                excelData.Rows[i]["RowId"] = i;
                // When the produce-date or valid-date option is off, those cells are blanked
                // before the pre-check sees them.
                if (!UserConfigSetting.IfUseProduceDate)
                {
                    if (excelData.Columns.Contains("ProduceDate"))
                    {
                        excelData.Rows[i]["ProduceDate"] = "";
                    }
                }
                if (!UserConfigSetting.IfUseValidDate)
                {
                    if (excelData.Columns.Contains("ValidDate"))
                    {
                        excelData.Rows[i]["ValidDate"] = "";
                    }
                }
                // Gridtype 1 or 3 blanks TaxExc and Gridtype 2 or 3 blanks DiscountExc, so
                // Gridtype 3 blanks both and Gridtype 4 keeps both.
                if ((UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 3))
                {
                    if (excelData.Columns.Contains("TaxExc"))
                    {
                        excelData.Rows[i]["TaxExc"] = "";
                    }
                }
                if ((UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 3))
                {
                    if (excelData.Columns.Contains("DiscountExc"))
                    {
                        excelData.Rows[i]["DiscountExc"] = "";
                    }

                }
            }
            // The bill implementation is chosen by InstanceName and receives the page parameters.
            // It has to be set before DealMessage runs, because DealMessage reads the bill's
            // result list.
            bill = Manger.Resolve<IBill>(info.InstanceName, new { param = info });
            bill.PreCheckAndDataTableToBillList(excelData, importConfig.xmlConfig, IsMaterial, IsProcedure);
            DealMessage(info, "验证");
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="info">导入参数</param>
        [WebMethod]
        public List<Object> doImportData(ProduceImportPageParams info)
        {


            // Read before the try block so the failure handler can mark every row.
            var excelData = ExcelDataCache.GetData(info.CacheId);
            try
            {
                // Runs before the empty check; it reads the list under ResultKeyId and writes it
                // back.
                ClearResultData(info.ResultKeyId);
                if (excelData == null || excelData.Rows.Count == 0)
                {
                    // Null is returned both when nothing was loaded and when the import throws.
                    return null;
                }
                bill = Manger.Resolve<IBill>(info.InstanceName, new { param = info });
                // Resolved anew for this call; ImportBill saves, then DealMessage records the
                // outcomes before the bill list is returned.
                bill.ImportBill();
                //记录处理结果
                DealMessage(info, "导入");
                return bill.GetBillList();
            }
            catch (Exception Ex)
            {
                // On failure every row's result is overwritten with the same message, so the grid
                // shows the error on all rows.
                for (int i = 0; i < excelData.Rows.Count; i++)
                {
                    excelData.Rows[i]["result"] = "导入失败：" + Ex.Message;
                }
                return null;
            }
        }
        /// <summary>
        /// excel中结果处理
        /// </summary>
        /// <param name="info"></param>
        /// <param name="validOrSave"></param>
        private void DealMessage(ProduceImportPageParams info, string validOrSave = "验证")
        {
            //返回验证excel数据
            var excelData = ExcelDataCache.GetData(info.CacheId);
            // Results are matched to rows by RowID against the row's position. A row with no
            // result, or with an empty ErrMsg, is marked as imported successfully.
            List<ResultData> list = bill.GetResultList();
            if (list.Any())
            {
                for (int i = 0; i < excelData.Rows.Count; i++)
                {
                    // RowID and position agree because ImportDataResult numbered the rows by
                    // position after removing blanks.
                    var item = list.FirstOrDefault(r => r.RowID == i);
                    if (!string.IsNullOrEmpty(item?.ErrMsg))
                    {
                        excelData.Rows[i]["result"] = item.ErrMsg;
                    }
                    else
                    {
                        excelData.Rows[i]["result"] = "导入成功！";
                    }
                }
            }
            else
            {
                // With no results at all, every row is marked successful.
                for (int i = 0; i < excelData.Rows.Count; i++)
                {
                    excelData.Rows[i]["result"] = "导入成功！";
                }
            }
        }
        #endregion

        /// <summary>
        /// Shared manager holding the result and model caches keyed by ResultKeyId and ModelKeyId.
        /// </summary>
        ExcelImportManger import_manger = ExcelImportManger.Instance;

        /// <summary>
        /// 生成导入模板
        /// </summary>
        /// <param name="excelType"></param>
        /// <param name="IsMaterial"></param>
        /// <param name="IsProcedure"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetExcelName(int excelType, string cacheId, bool IsMaterial, bool IsProcedure)
        {
            try
            {
                // The template in ImportExcel is named after the type description; GetUploadPath
                // returns an empty string when that folder is missing.
                var filename = EnumDescriptionAttribute.GetFieldText((ExcelType)excelType) + ".xlsx";
                var importPath = GetUploadPath(filename);
                string GUID = Guid.NewGuid().ToString("D");
                // A non-empty GUID gives a free copy name in the cache folder, so repeated
                // requests keep earlier templates.
                var exportPath = GetPathName(cacheId, ref filename, GUID);
                var Helpertableclass = new PacketColumnList();
                // The custom fields for this type are passed to the packer along with the template
                // path.
                List<PacketColumnList.UdColumn> UDColumns = Helpertableclass.GetDefineList(excelType);//追加自定义字段
                var excels = Resolve<IPacketExcelManger>();
                ResultOutput output = excels.PackExcelDetailTemplate(excelType, importPath, IsMaterial, IsProcedure, UDColumns, exportPath);
                // Returns the relative link on success and the message otherwise, so the caller
                // receives a string in both cases.
                if (output.IsSuccess())
                {
                    return GetPath(excelType, cacheId, filename, GUID);
                }
                else
                {
                    return output.Msg;
                }
            }
            catch (Exception Ex)
            {
                return Ex.Message;
            }
        }
        private string GetUploadPath(string filename)
        {
            // The template folder is ImportExcel under the application root; an empty string comes
            // back only when the folder is missing, not when the file is.
            var LibPath = HttpContext.Current.Server.MapPath(WebUtils.AppRootPath);
            LibPath = Path.Combine(LibPath, "ImportExcel/");
            if (!Directory.Exists(LibPath))
            {
                return "";
            }
            return Path.Combine(LibPath, filename);
        }
    }

    /// <summary>
    /// Posted form of an upload. ExcelType picks the template and columns, CacheId picks the folder
    /// and cached table, and the two BOM flags choose which column lists are read; LoadExcel maps
    /// it onto ProduceImportPageParams.
    /// </summary>
    public class ProducePostedFileInfo
    {
        /// <summary>
        /// 用于接收用户的操作类型
        /// </summary>
        public int ExcelType { get; set; }
        /// <summary>
        /// 缓存数据ID
        /// </summary>
        public string CacheId { get; set; }
        /// <summary>
        /// 验证及导入结果键值
        /// </summary>
        public string ResultKeyId { get; set; }
        /// <summary>
        /// 存储验证通过待提交的数据模型
        /// </summary>
        public string ModelKeyId { get; set; }
        /// <summary>
        /// 对应的excel文件路径
        /// </summary>
        public HttpPostedFile excelFile { get; set; }
        /// <summary>
        /// 实例名称
        /// </summary>
        public string InstanceName { get; set; }
        /// <summary>
        /// 当生产制造单物料时接收用户选择是同时导入产品结构还是工序结构才有用
        /// </summary>
        public bool IsProcedureBomImport { get; set; }
        /// <summary>
        /// 导入物料bom 选择导入产品结构还是工序结构使用
        /// </summary>
        public bool IsMaterialBomImport { get; set; }
    }

    /// <summary>
    /// Serializable grid source that pages the Excel table cached under CacheId instead of querying
    /// the database.
    /// </summary>
    [Serializable()]
    public class ProduceImportPagerDataSource : SpDataProviderBase<ImportDataPageParams>
    {
        private string _cacheId;
        public ProduceImportPagerDataSource(ImportDataPageParams queryParams)
            : base(DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
            _cacheId = queryParams.CacheId;
        }
        /// <summary>
        /// Returns one page of the cached table, selected by RowId.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters param = new SqlDbParameters();
            //参数格式:  from =0,to =30则where = RowId>=0 and RowId<30
            var to = first + count;
            var table = ExcelDataCache.GetData(queryParams.CacheId);
            // An empty cached table, as left by a failed load, yields an empty page.
            if (table.Rows.Count == 0)
            {
                return new DataTable();
            }
            // Clone copies the schema only, so ImportRow can add the matched rows into the page.
            DataTable dt = table.Clone();

            // first and count become a half-open RowId range, so first 30 with count 30 selects
            // RowId 30 through 59.
            string where = "RowId >= " + first.ToString() + " AND RowId < " + to.ToString();
            var arr_DataRow = table.Select(where);
            // The item count is the size of the whole table, which lets the pager work out the
            // number of pages.
            this.SetItemCount(table.Rows.Count);
            foreach (var drrr in arr_DataRow)
            {              
                dt.ImportRow(drrr);
            }
           
            return dt;
       }
        /// <summary>
        /// Ignores new arguments, so the source keeps the CacheId it was built with.
        /// </summary>
        public override void SetQueryParams(ImportDataPageParams argument)
        {
        }
    }

    /// <summary>
    /// Import parameters the page sends for the pre-check and the save; the attribute registers a
    /// map to ConfigInfo, and LoadExcel fills this type from ProducePostedFileInfo through the
    /// mapper.
    /// </summary>
    [CreateMapTo(typeof(ConfigInfo))]
    public class ProduceImportPageParams
    {
        /// <summary>
        /// 物料选配价格控制
        /// </summary>
        public int PriceMode { get; set; }
        /// <summary>
        /// 来源类型： <br/>
        /// UOM_BaseQty: 基本单位; <br/>
        /// T_PriceItemForSaleOrder: C85标准价; <br/>
        /// T_SalCstPriceHistoryForSaleOrder:客户历史价; <br/>
        /// T_SalCstPriceForSaleOrder: 客户目录价; <br/>
        /// T_PriceItemForRetailBill:零售标准价; <br/>
        /// T_PriceItemForPuchReqPaper: C76采购询价价; <br/>
        /// T_PriceItemForPuchOrder: C14采购标准价; <br/>
        /// T_PuchReqPaperPriceHistoryForBuyOrder: 最新采购询价价; <br/>
        /// T_PriceItemForProductionOrder: C60 生产标准价; <br/>
        /// </summary>
        public int BaseInfoKey { get; set; }
        /// <summary>
        /// 基本数量类型
        /// </summary>
        public int BaseqtyType { get; set; }
        /// <summary>
        /// 为1按工序产品结构BOM导入
        /// </summary>
        public int IsProcedureBomImport { get; set; }
        /// <summary>
        /// 是否物料BOM导入
        /// </summary>
        public int IsMaterialBomImport { get; set; }
        /// <summary>
        /// 取最新单价
        /// </summary>
        public int ifGetLastMatr { get; set; }
        /// <summary>
        /// 是否查改单价
        /// </summary>
        public int ByBtypeMulticode { get; set; }
        /// <summary>
        /// 币种汇率
        /// </summary>
        public int ByBtypeEntrycode { get; set; }

        /// <summary>
        /// 产生合约键值
        /// </summary>
        public string CacheId { get; set; }

        /// <summary>
        /// 验证及导入结果键值
        /// </summary>
        public string ResultKeyId { get; set; }

        /// <summary>
        /// 存储验证通过待提交的数据模型
        /// </summary>
        public string ModelKeyId { get; set; }

        /// <summary>
        /// 实例名称
        /// </summary>
        public string InstanceName { get; set; }
        public int DealBid { get; set; }
        /// <summary>
        /// 追加币种
        /// </summary>
        public int CID { get; set; }
        /// <summary>
        /// 汇率
        /// </summary>
        public decimal? Rate { get; set; }
        /// <summary>
        /// 存货
        /// </summary>
        public int HeadKid { get; set; }
        /// <summary>
        /// 仓库
        /// </summary>
        public int HeadKInid { get; set; }
        /// <summary>
        /// 单据税率
        /// </summary>
        public decimal Tax { get; set; }
        /// <summary>
        /// 折扣率
        /// </summary>
        public decimal Discount { get; set; }
        /// <summary>
        /// 表头参照存货全称
        /// </summary>
        public string HeadKFullName { get; set; }
        /// <summary>
        /// 表头仓库全称
        /// </summary>
        public string HeadKInFullName { get; set; }
        /// <summary>
        /// 表头客户的全称
        /// </summary>
        public string HeadDealBFullName { get; set; }
        /// <summary>
        /// 保存上传Excel的类型
        /// </summary>
        public int ExcelType { get; set; }
        /// <summary>
        /// 选择导入的方式
        /// </summary>
        public string ImportType { get; set; }
        /// <summary>
        /// 需求日期
        /// </summary>
        public string RequestDate { get; set; }
        /// <summary>
        /// 建议订货日期
        /// </summary>
        public string SuggestorderDate { get; set; }
        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 价格规则
        /// </summary>
        public int ruleprice { get; set; }

    }

}
