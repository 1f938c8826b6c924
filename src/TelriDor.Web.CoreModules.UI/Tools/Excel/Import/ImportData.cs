/*
 * Backs an Excel import page for bills. Initialize fills the page context with column config,
 * price options, a random cache id with its derived cache keys, and two paged grid sources.
 * LoadExcel checks and saves the upload, turns it into a DataTable, stores that table in
 * ExcelDataCache under CacheId, and then ImportDataResult cleans and numbers the rows, runs the
 * IBill pre-check and writes a result text per row. doImportData imports, DownLoadExcel writes the
 * cached results into a copy of the saved workbook, and ClearExcelData drops the caches and the
 * upload folder. Every later step looks the table up by the CacheId that LoadExcel used.
 */
using System.Data;
using System.IO;
using System.Web;
using TelriDor.Web.BasicConfigModules.Common.Excel;
using TelriDor.Web.Core.Import;
using TelriDor.Web.Core.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill;
using TelriDor.Web.CommonModules.Import.Common;
using Galbenia.AutoMappers;
using TelriDor.Web.Core.Import.Model;
using Galbenia.Web.Common;
using Galbenia.Dependency;
using Galbenia;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import
{
    public class ImportData : ParamsPagerController<ImportDataPageParams>
    {
        /// <summary>
        /// Set in Initialize, LoadExcel and LoadModel. ImportDataResult reads xmlConfig.TableColumn
        /// from it, so it must be assigned in the same call first, as LoadExcel does.
        /// </summary>
        ImportConfig importConfig;
        /// <summary>
        /// Resolved by name from InstanceName in ImportDataResult and doImportData. DealMessage
        /// reads its result list, so it must be resolved before DealMessage runs.
        /// </summary>
        IBill bill;

        private ICreateMapper mapper { get; set; }

        public override void Initialize()
        {
            base.Initialize();
            var exceltype = pageParams.ExcelType;
            importConfig = new ImportConfig(exceltype);
            Galbenia.Web.Script.IHashObject hashConfig = new Galbenia.Web.Script.HashObject();
            if (importConfig != null)
            {
                hashConfig.Add("TableName", importConfig.xmlConfig.TableName);
                hashConfig.Add("TableColumn", importConfig.xmlConfig.TableColumn);
                // Only excel type 160001 sends a second column set. It pairs with the two grids
                // that ImportPagerDataSource splits by InOrOut for that type alone.
                if (exceltype == 160001)
                {
                    hashConfig.Add("TableColumn1", importConfig.xmlConfig.TableColumn1);
                }
                Context["title"] = importConfig.xmlConfig.TableName;
            }
            Context["PriceItems"] = GetPriceItem();
            var exceType = pageParams.ExcelType;
            Context["exceType"] = exceType;
            Context["config"] = hashConfig;
            // The id is a random integer from 0 to 99998, seeded from a new Guid's hash code and
            // kept as a string. It names the cached table, the two cache keys and the upload
            // folder, so "4217" gives "ResultKeyId_4217" and "ModelKeyId_4217".
            var cacheId = new Random(Guid.NewGuid().GetHashCode()).Next(0, 99999).ToString();
            pageParams.CacheId = cacheId;
            Context["CacheId"] = cacheId;
            Context["Result_KeyId"] = "ResultKeyId_" + cacheId;
            Context["Model_KeyId"] = "ModelKeyId_" + cacheId;
            Context["InstanceName"] = pageParams.InstanceName;
            // The first grid's source gets this InOrOut value, and the second gets the other value
            // on a separate params object.
            pageParams.InOrOut = "出库";
            Context["ExcelData"] = new ImportPagerDataSource(pageParams);
            // A second params object carries the same CacheId, ExcelType, InstanceName and
            // OperatorId, so each source has its own InOrOut. For types other than 160001 that
            // value is not used, and both grids show the same rows.
            ImportDataPageParams queryParams1 = new ImportDataPageParams();
            queryParams1.CacheId = pageParams.CacheId;
            queryParams1.ExcelType = pageParams.ExcelType;
            queryParams1.InstanceName = pageParams.InstanceName;
            queryParams1.OperatorId = pageParams.OperatorId;
            queryParams1.InOrOut = "入库";
            Context["ExcelData1"] = new ImportPagerDataSource(queryParams1);
        }
        protected IIocManager Manger = IocManager.Instance;

        public ILogger Logger { get; set; } = IocInstance.Log;
        private ExcelImportManger import_manger = ExcelImportManger.Instance;
        /// <summary>
        /// Mode 0 is always present. Mode 1 is added for Gridtype 1 or 4, and mode 2 for Gridtype 2
        /// or 4. So Gridtype 4 yields modes 0, 1, 2, Gridtype 1 yields 0, 1, and Gridtype 3 yields
        /// only 0.
        /// </summary>
        protected Galbenia.Web.Script.IHashObjectList GetPriceItem()
        {
            Galbenia.Web.Script.IHashObjectList pricelist = new Galbenia.Web.Script.HashObjectList(); Galbenia.Web.Script.IHashObject price = new Galbenia.Web.Script.HashObject();
            price.Add("pricemode", 0);
            price.Add("pricefullname", "单价");
            pricelist.Add(price);
            if (UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4)
            {
                Galbenia.Web.Script.IHashObject price1 = new Galbenia.Web.Script.HashObject();
                price1.Add("pricemode", 1);
                price1.Add("pricefullname", "含税单价");
                pricelist.Add(price1);
            }
            if (UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4)
            {
                Galbenia.Web.Script.IHashObject price2 = new Galbenia.Web.Script.HashObject();
                price2.Add("pricemode", 2);
                price2.Add("pricefullname", "折后单价");
                pricelist.Add(price2);
            }
            return pricelist;
        }


        [WebMethod]
        public TelriDor.ResultOutput<TelriDor.ResultInfo> LoadExcel(PostedFileInfo fileInfo)
        {
            // Results under ResultKeyId are cleared first, so a rejected upload leaves no earlier
            // results for DownLoadExcel to find.
            import_manger.ClearCache(fileInfo.ResultKeyId);
            var result = new TelriDor.ResultOutput<ResultInfo>();
            try
            {
                // The extension is lowercased before comparing, so ".XLS" passes. Whatever the
                // extension, GetPathName always saves under a ".xlsx" name.
                if (Path.GetExtension(fileInfo.excelFile.FileName).ToLower() != ".xlsx" && Path.GetExtension(fileInfo.excelFile.FileName).ToLower() != ".xls")
                {
                    throw new NotSupportedException("请选择Excel文件！");
                }
                if (fileInfo.excelFile.ContentLength == 0)
                {
                    throw new NotSupportedException("上传的文件不存在或没有内容！");
                }

                // 限制上传大小为10M字节
                if (fileInfo.excelFile.ContentLength > 1024 * 1024 * 10)
                {
                    // The limit is 1024*1024*10 = 10485760 bytes, and a file of exactly that size
                    // is accepted. This exception type has its own catch, so its message reaches
                    // the client unchanged.
                    throw new ArgumentOutOfRangeException("大小不能超过10M字节！");
                }
                // 保存文件
                var fileName = GetPathName(fileInfo.ExcelType, fileInfo.CacheId);
                // The saved name depends only on excel type and cache id, so a re-upload with the
                // same cache id replaces the earlier file.
                if (File.Exists(fileName)) File.Delete(fileName);
                fileInfo.excelFile.SaveAs(fileName);
                // 转换
                importConfig = new ImportConfig(fileInfo.ExcelType);
                var imp = new SelfImportService(importConfig.xmlConfig, fileInfo.ExcelType, false, false);
                // The table is read from the posted file object, not from the copy just saved. The
                // saved copy is used later by DownLoadExcel.
                var excelData = imp.ExcelToBillDataTable(fileInfo.excelFile);

                //  将参数转化为ImportPageParams
                mapper = Manger.Resolve<ICreateMapper>();
                // Copies the matching fields of the upload request (ExcelType, CacheId, key ids,
                // InstanceName) into the params the bill is built with.
                ImportPageParams info = mapper.Map<ImportPageParams>(fileInfo);

                //这里计算导入状态
                ExcelDataCache.Add(fileInfo.CacheId, excelData);
                // The table must be cached before this call, because DealMessage fetches it again
                // by CacheId to write the result column.
                ImportDataResult(info, excelData);

                // The count is taken after blank rows were removed during validation. Example:
                // 1001 non-blank rows fail with the row-limit message, while 1000 return
                // AffectCount 1000. The limit is checked only after caching and validation.
                int count = excelData.Rows.Count;
                if (count > 1000)
                {
                    throw new NotSupportedException("Excel导入单据明细不能超过1000行！");
                }
                result.AffectCount = count;
                return result;
            }
            catch (NotSupportedException err)
            {
                result.Failure(err.Message);
                return result;
            }
            catch (ArgumentOutOfRangeException err)
            {
                result.Failure(err.Message);
                return result;
            }
            catch (Exception)
            {
                // Any other exception, including a failure inside conversion or validation, is
                // reported with this one fixed message, and the original message is dropped.
                result.Failure("您选择的文件和要导入的模板不匹配，请重新选择！");
                return result;
            }
        }

        /// <summary>
        /// 获取路径名称
        /// </summary>
        /// <returns></returns>
        private string GetPathName(int excelType, string CacheId, string GUID = "")
        {
            // The name is the ExcelType field's description text lowercased, then GUID, then
            // ".xlsx". With an empty GUID it is the uploaded workbook; with a GUID it is a
            // separate result file in the same folder.
            string fileName = EnumDescriptionAttribute.GetFieldText((ExcelType)excelType).ToLower() + GUID + ".xlsx";

            string savePath = GetImportFolder(CacheId);
            // A null folder means the cache id resolved outside the imports root, and no path is
            // built. The folder itself is created on first use.
            if (savePath == null)
            {
                throw new ArgumentException("CacheId");
            }
            if (!Directory.Exists(savePath))
            {
                Directory.CreateDirectory(savePath);
            }
            string filename = fileName;
            return Path.Combine(savePath, filename);
        }

        /// <summary>
        /// 获取缓存标识对应的导入目录，不在导入目录下时返回null
        /// </summary>
        private static string GetImportFolder(string cacheId)
        {
            // Both paths go through GetFullPath, so segments like ".." in cacheId are resolved
            // before the prefix test, and the test ignores case. Example: "4217" gives
            // ".../UpFiles/Imports/4217/", which is returned, while "../x" resolves to
            // ".../UpFiles/x/" and gives null. An empty cacheId returns the root itself.
            string appPath = HttpContext.Current.Server.MapPath(WebUtils.AppRootPath);
            string rootPath = Path.GetFullPath(Path.Combine(appPath, "UpFiles/Imports/"));
            string folder = Path.GetFullPath(Path.Combine(appPath, $"UpFiles/Imports/{cacheId}/"));
            return folder.StartsWith(rootPath, StringComparison.OrdinalIgnoreCase) ? folder : null;
        }
        /// <summary>
        /// 获取路径名称
        /// </summary>
        /// <returns></returns>
        private string GetPath(int excelType, string CacheId, string GUID = "")
        {
            // Builds the same file name as GetPathName, but as a relative forward-slash path under
            // UpFiles/Imports, without touching the disk. DownLoadExcel returns it to the client.
            string fileName = EnumDescriptionAttribute.GetFieldText((ExcelType)excelType).ToLower() + GUID + ".xlsx";
            return Path.Combine($"UpFiles/Imports/{CacheId}/", fileName);
        }

        [WebMethod]
        public ResultOutput DownLoadExcel(ImportPageParams entity)
        {
            var result = new ResultOutput();
            try
            {
                var model = new HashObject();
                var fileName = GetPathName(entity.ExcelType, entity.CacheId);
                if (fileName.IsNullOrEmpty())
                {
                    result.Code = "ERROR";
                    result.Msg = "文件不存在";
                    return result;
                }
                // The uploaded workbook must still be on disk, because the results are written
                // into a copy of it.
                if (!File.Exists(fileName))
                {
                    result.Code = "ERROR";
                    result.Msg = "文件不存在";
                    return result;
                }
                // These are the per-row results cached under ResultKeyId. Without them there is
                // nothing to write.
                var cacheValue = import_manger.getCacheValue<List<TelriDor.Web.Core.Import.Model.ResultData>>(entity.ResultKeyId);
                if (cacheValue == null)
                {
                    result.Failure("不存在导出结果");
                    return result;
                }

                // The "D" format gives 32 hex digits with hyphens. Each download gets its own
                // result file, so repeated downloads do not overwrite each other.
                var guid = Guid.NewGuid().ToString("D");
                string resultfileName = GetPathName(entity.ExcelType, entity.CacheId, guid);

                ExcelHelper excelHalper = new ExcelHelper();
                // Any failure from the writer is returned to the caller as it is, and no path is
                // set.
                ResultOutput val = excelHalper.WriteExcel(fileName, resultfileName, 1, cacheValue);
                if (!val.IsSuccess())
                {
                    return val;
                }
                result.ResultData = GetPath(entity.ExcelType, entity.CacheId, guid);
                result.Success("SUCCESS");
                return result;
            }
            catch (Exception ex)//异常返回错误信息
            {
                Logger.Error(ex);
                result.Code = "ERROR";
                result.Msg = ex.Message;
                return result;
            }
        }

        /// <summary>
        /// Drops the cached result entries whose ReturnID is -2 and stores the list back under the
        /// same key. doImportData calls it before importing.
        /// </summary>
        public void ClearResultData(string ResultKeyId)
        {
            var cacheValue = import_manger.getCacheValue<List<TelriDor.Web.Core.Import.Model.ResultData>>(ResultKeyId);
            cacheValue.RemoveAll(item => item.ReturnID == -2);
            import_manger.setCacheValue(ResultKeyId, cacheValue);
        }

        [WebMethod]
        public void ClearExcelData(string CacheId, string ResultKeyId, string ModelKeyId)
        {
            // Drops the cached table and both cache entries before removing the folder.
            ExcelDataCache.DeleteData(CacheId);
            import_manger.ClearCache(ResultKeyId);
            import_manger.ClearCache(ModelKeyId);
            var rootPath = Path.GetFullPath(Path.Combine(HttpContext.Current.Server.MapPath(WebUtils.AppRootPath), "UpFiles/Imports/"));
            var savePath = GetImportFolder(CacheId);
            // The folder is deleted only when its path is longer than the root's. This keeps the
            // imports root, which an empty CacheId resolves to, from being deleted. The delete is
            // recursive.
            if (savePath != null && savePath.Length > rootPath.Length && Directory.Exists(savePath))
            {
                Directory.Delete(savePath, true);
            }
        }

        /// <summary>
        /// Adds the RowId, result and ErrMsg columns, removes blank rows, numbers the rest, blanks
        /// out columns the user settings switch off, and then runs the bill pre-check and
        /// DealMessage.
        /// </summary>
        private void ImportDataResult(ImportPageParams info, DataTable excelData)
        {
            DataColumn RowId = new DataColumn("RowId", typeof(Int32));
            excelData.Columns.Add(RowId);
            DataColumn message = new DataColumn("result", typeof(String));
            excelData.Columns.Add(message);
            DataColumn errmessage = new DataColumn("ErrMsg", typeof(String));
            excelData.Columns.Add(errmessage);
            for (int i = 0; i < excelData.Rows.Count; i++)
            {
                // A row is blank when every cell, trimmed, is empty. The three new columns are
                // still empty at this point, so they do not affect the test.
                var temp = excelData.Rows[i].ItemArray.All(it => it.ToString().Trim().IsNullOrEmpty());
                if (temp)
                {
                    // After a removal, i is decremented so the row that moved into index i is
                    // checked next. Example: rows A, blank, B give A RowId 0 and B RowId 1.
                    excelData.Rows.Remove(excelData.Rows[i]);
                    i--;
                    continue;
                }
                else
                {
                    // RowId equals the row's index in the final table. DealMessage matches results
                    // by this index, and ImportPagerDataSource pages by it.
                    excelData.Rows[i]["RowId"] = i;
                }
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
                // TaxExc is cleared for Gridtype 1 or 3, and DiscountExc for Gridtype 2 or 3.
                // Gridtype 4 keeps both.
                if (UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 3)
                {
                    if (excelData.Columns.Contains("TaxExc"))
                    {
                        excelData.Rows[i]["TaxExc"] = "";
                    }
                }
                if (UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 3)
                {
                    if (excelData.Columns.Contains("DiscountExc"))
                    {
                        excelData.Rows[i]["DiscountExc"] = "";
                    }
                }
            }

            // Resolves the IBill registered under InstanceName and passes info as the "param"
            // constructor argument through an anonymous object.
            bill = Manger.Resolve<IBill>(info.InstanceName, new { param = info });
            // The pre-check uses the TableColumn of the importConfig that LoadExcel set earlier in
            // the same call.
            bill.PreCheckAndDataTableToBillList(excelData, importConfig.xmlConfig.TableColumn);
            DealMessage(info);
        }


        [WebMethod]
        public List<object> doImportData(ImportPageParams info)
        {

            var excelData = ExcelDataCache.GetData(info.CacheId);
            try
            {
                ClearResultData(info.ResultKeyId);

                // Returns null without importing when no table is cached for CacheId or it has no
                // rows.
                if (excelData == null || excelData.Rows.Count == 0)
                {
                    return null;
                }
                // A new bill is resolved for the import, and its result list then drives the
                // per-row result texts.
                bill = Manger.Resolve<IBill>(info.InstanceName, new { param = info });
                bill.ImportBill();
                DealMessage(info, "导入");
                return bill.GetBillList();
            }
            catch (Exception ex)
            {
                // On failure every row's result column gets the same prefixed text with the
                // exception message, and the caller receives null.
                for (int i = 0; i < excelData.Rows.Count; i++)
                {
                    excelData.Rows[i]["result"] = "导入失败：" + ex.Message;
                }
                return null;
            }
        }

        /// <summary>
        /// 处理信息 excelDealData
        /// </summary>
        /// <param name="info"></param>
        /// <param name="validOrSave"></param>
        private void DealMessage(ImportPageParams info, string validOrSave = "验证")
        {
            // Matches each row index to the first result whose RowID equals it. A row with no
            // match, or with an empty ErrMsg, gets the success text. Example: a single result with
            // RowID 2 and an ErrMsg marks row 2 with that message and every other row as
            // successful. An empty result list marks all rows successful.
            var excelData = ExcelDataCache.GetData(info.CacheId);
            List<ResultData> excelDealData = bill.GetResultList();
            if (excelDealData.Any())
            {
                for (int i = 0; i < excelData.Rows.Count; i++)
                {
                    var item = excelDealData.FirstOrDefault(it => it.RowID == i);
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
                for (int i = 0; i < excelData.Rows.Count; i++)
                {
                    excelData.Rows[i]["result"] = "导入成功！";
                }
            }
        }

        [WebMethod]
        public List<string> LoadModel(int excelType)
        {
            List<string> listResult = new List<string>();
            // This name is not lowercased and has no folder, so File.Exists and File.Delete
            // resolve it against the process's current directory.
            string modelFileName = EnumDescriptionAttribute.GetFieldText((ExcelType)excelType) + ".xlsx";

            if (File.Exists(modelFileName))
            {
                File.Delete(modelFileName);
            }
            try
            {
                importConfig = new ImportConfig(excelType);
                SelfImportService importService = new SelfImportService(importConfig.xmlConfig, excelType, false, false);
                // "Success" is added only when CreateExcelFile returns true. Because the finally
                // block always appends the file name last, possible results are ["Success", name],
                // [name] or ["Fail", name].
                if (importService.CreateExcelFile())
                {
                    listResult.Add("Success");
                }
            }
            catch (Exception ex)
            {
                Log.Log(LogLevel.Error, ex.Message, ex);
                listResult.Add("Fail");
            }
            finally
            {
                listResult.Add(modelFileName);
            }

            return listResult;
        }

        [WebMethod]
        public string GetExcelName(int excelType, string cacheId)
        {
            // The name depends only on excelType, and cacheId is not used. Unlike GetPathName, the
            // description text keeps its case.
            string resultfileName = EnumDescriptionAttribute.GetFieldText((ExcelType)excelType) + ".xlsx";
            return resultfileName;
        }

        /// <summary>
        /// Returns an empty string when the ImportExcel folder is missing, otherwise the file path
        /// inside it. It never creates the folder.
        /// </summary>
        private string GetUploadPath(string filename)
        {
            var savePath = HttpContext.Current.Server.MapPath(WebUtils.AppRootPath);
            savePath = Path.Combine(savePath, "ImportExcel/");
            if (!Directory.Exists(savePath))
            {
                return "";
            }
            return Path.Combine(savePath, filename);
        }
    }

    /// <summary>
    /// Request model for LoadExcel. The mapper copies its fields into ImportPageParams, while
    /// excelFile is read and saved directly.
    /// </summary>
    public class PostedFileInfo
    {
        public int ExcelType { get; set; }
        public string CacheId { get; set; }
        public string ResultKeyId { get; set; }
        public string ModelKeyId { get; set; }
        public HttpPostedFile excelFile { get; set; }
        public string InstanceName { get; set; }
    }



    [System.Serializable]
    public class ImportPagerDataSource : SpDataProviderBase<ImportDataPageParams>
    {
        string _cacheId;
        /// <summary>
        /// Keeps the cache id at construction. Query reads it again through queryParams.
        /// </summary>
        public ImportPagerDataSource(ImportDataPageParams queryParams)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
            _cacheId = queryParams.CacheId;
        }

        /// <summary>
        /// Pages by RowId in [first, first + count) instead of by row position, relying on RowId
        /// matching row index. Example: first 20 and count 10 select RowId 20 to 29. The item count
        /// is set to all cached rows, even for type 160001, where only rows with a matching InOrOut
        /// are returned.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            var para = new SqlDbParameters();

            var last = first + count;

            var data = ExcelDataCache.GetData(queryParams.CacheId);
            if (data.Rows.Count == 0)
            {
                // An empty cached table yields a new DataTable with no columns.
                return new DataTable();
            }
            // Clone copies only the schema, so ImportRow can add the selected rows without
            // touching the cache.
            var data1 = data.Clone();
            #region 根据begin和end值从缓存中获得数据源
            var filterText = "RowId >= " + first.ToString() + " AND RowId < " + last.ToString();
            var dr = data.Select(filterText);
            SetItemCount(data.Rows.Count);
            foreach (DataRow r in dr)
            {
                if (queryParams.ExcelType == 160001)
                {
                    // For type 160001 a row is kept only when its InOrOut cell, as text, equals
                    // this grid's InOrOut.
                    if (r["InOrOut"].ToString() == queryParams.InOrOut.ToString())
                    {
                        data1.ImportRow(r);
                    }
                }
                else
                {
                    data1.ImportRow(r);
                }
            }
            #endregion
            return data1;

        }


        /// <summary>
        /// Left empty, so the query params come only from the constructor.
        /// </summary>
        public override void SetQueryParams(ImportDataPageParams argument)
        {
        }


    }

    [System.Serializable]
    public class ImportDataPageParams : PageBaseParams
    {
        /// <summary>
        /// OperatorId defaults to the session's EID when the object is created.
        /// </summary>
        public ImportDataPageParams()
        {
            this.OperatorId = TelriDor.Web.SessionManager.EID;
        }

        /// <summary>
        /// Defaults to an empty string rather than null.
        /// </summary>
        public string CacheId { get; set; } = "";

        public int OperatorId { get; set; }
        public int ExcelType { get; set; }
        public string InstanceName { get; set; }
        public string InOrOut { get; set; }
    }

    /// <summary>
    /// 页面参数
    /// </summary>
    [CreateMapTo(typeof(ConfigInfo))]
    public class ImportPageParams
    {
        /// <summary>
        /// 采购报价模式
        /// </summary>
        public int PriceMode { get; set; }

        public int BaseInfoKey { get; set; }

        /// <summary>
        /// Base类型
        /// </summary>
        public int BaseqtyType { get; set; }


        /// <summary>
        /// 业务  往来单位多值代码
        /// </summary>
        public int ByBtypeMulticode { get; set; }

        /// <summary>
        /// 业务  往来单位单值代码
        /// </summary>
        public int ByBtypeEntrycode { get; set; }


        /// <summary>
        /// 缓存标识
        /// </summary>
        public string CacheId { get; set; }

        /// <summary>
        /// 缓存标识
        /// </summary>
        public string ResultKeyId { get; set; }

        /// <summary>
        /// 缓存标识
        /// </summary>
        public string ModelKeyId { get; set; }

        /// <summary>
        /// 页面模块
        /// </summary>
        public string InstanceName { get; set; }


        /// <summary>
        /// 业务对象
        /// </summary>
        public int DealBid { get; set; }

        /// <summary>
        /// 来源单据
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal? Rate { get; set; }

        /// <summary>
        /// 往来单位Id
        /// </summary>
        public int HeadKid { get; set; }


        /// <summary>
        /// 仓库
        /// </summary>
        public int HeadKInid { get; set; }

        /// <summary>
        /// 增值税率
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        /// 折扣
        /// </summary>
        public decimal Discount { get; set; }

        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string HeadKFullName { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        public string HeadKInFullName { get; set; }

        /// <summary>
        /// 业务员名称
        /// </summary>
        public string HeadDealBFullName { get; set; }

        /// <summary>
        /// 治否进行序列号、批次验证
        /// </summary>
        public bool IfSerialCheck { get; set; }

        /// <summary>
        /// 模板类型，用于识别业务
        /// </summary>
        public int ExcelType { get; set; }

        /// <summary>
        /// 导入金额类型
        /// </summary>
        public string ImportType { get; set; }

        /// <summary>
        /// These date values are kept as strings, and nothing here parses them.
        /// </summary>
        public string RequestDate { get; set; }

        public string SuggestorderDate { get; set; }

        public string StartDate { get; set; }

        public string EndDate { get; set; }

        /// <summary>
        ///计算价类型
        /// </summary>
        public int ruleprice { get; set; }

        /// <summary>
        /// 是0否视为销售，是1则视为退货
        /// </summary>
        public int AdJustType { get; set; }
    }
}
