/*
 * Imports price-tracking records from an uploaded Excel workbook through a cache-id flow.
 * LoadExcel saves, reads, numbers and verifies the rows; UploadExcel saves them and marks each
 * cached row; DownLoadExcel writes the cached results into a copy of the saved file. Initialize
 * builds the tracking-type and price-object option lists from the product version and
 * UserConfigSetting.UsedThirdPartyPay. It also relabels the template's first column using the flag
 * GetBtypeValue reads. Tracking types 8 and 9 are read with template 10051's configuration, and
 * PriceTrackTransfer receives the client's tracking key, base-info key and price object only when
 * saving.
 */
using AutoMapper;
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.Web.BasicConfigModules.Common.PageRefrences.Excel;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.Import.Common;
using TelriDor.Web.CoreModules.UI.Tools.Excel;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo;
using TelriDor.Web.FrameWorks;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using TelriDor.Web.Config;
using TelriDor.DbConnection;

namespace TelriDor.Web.BasicConfigModules.Common.Excel
{
    public class PriceTrackImportData : ParamsPagerController<BasicImportDataPageParams>
	{
        /// <summary>
        /// 获取或设置日志实例
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;
        protected IIocManager Manger = IocManager.Instance;
	    /// <summary>
	    /// The cache singleton is the only channel for the verified list and the result list
	    /// between this page's separate requests.
	    /// </summary>
	    private TelriDor.Web.CommonModules.Import.Common.ExcelImportManger import_manger = TelriDor.Web.CommonModules.Import.Common.ExcelImportManger.Instance;
        /// <summary>
        /// 导入配置
        /// </summary>
		private ImportConfig importConfig;

	    public override void Initialize()
	    {
	        base.Initialize();
            //界面初始化
            Context["ExcelData"] = new BasicImportPagerDataSource(this.pageParams);
            // Guid-hash seeding avoids equal seeds for Random instances made at the same moment.
            // Ids range from 0 to 99998, and the result key is "ResultKeyId_" followed by the id.
            int CacheId = new Random(Guid.NewGuid().GetHashCode())
                .Next(0, 99999);
            Context["CacheId"] = CacheId;
            Context["Result_KeyId"] = "ResultKeyId_" + CacheId;
            // Options are comma-separated "code=label" pairs. S1 and S3 versions offer codes 0–3,
            // 8 and 9; other versions offer 0–5, plus 6 and 7 through the append below.
            string list =  VersionInfo.IsS1OrS3Version()? "0=销售订单价格跟踪,1=销售价格跟踪,2=采购订单价格跟踪,3=采购价格跟踪,8=委外加工任务价格跟踪,9=委外完工验收价格跟踪": "0=销售订单价格跟踪,1=销售价格跟踪,2=采购订单价格跟踪,3=采购价格跟踪,4=报价价格跟踪,5=询价价格跟踪";
            if (!VersionInfo.IsS1OrS3Version())
            {
                list += ",6=发出商品出库价格跟踪,7=暂估入库价格跟踪";
            }
            string  priceobjlist = "";
            Context["list"] = list;
            if (UserConfigSetting.UsedThirdPartyPay)
            {
                // The settlement-unit option 0 is offered only when third-party payment is in use;
                // otherwise the list holds just "1=按往来单位".
                priceobjlist = "0=按结算单位,";
            }
            Context["priceobjlist"] = priceobjlist + "1=按往来单位";
            // The default price object comes from the sales flag (type "0"), whatever tracking
            // type the page selects later. Without third-party payment it is "0" and the database
            // is not queried.
            string priceobjvalue = GetBtypeValue("0").ToString();
            Context["priceobjValue"] = priceobjvalue;
            //1、初始化导入配置信息
            int ExcelType = pageParams.ExcelType;
            HashObject ho = new HashObject();
            this.importConfig = new ImportConfig(ExcelType);
            //2、界面初始化
            Context["exceType"] = ExcelType;
            if (importConfig != null)
            {
                // Labels the first template column from the flag: "0" means settlement unit,
                // anything else means trading unit. The check below is needed because
                // GetBtypeValue returns "0" when third-party payment is off, which would otherwise
                // label the column as settlement unit. The caption is changed before the columns
                // are handed to the page, and the template must have at least one column.
                importConfig.xmlConfig.TableColumn[0].Caption = priceobjvalue == "0" ? "结算单位信息" : "往来单位信息";
                if (!UserConfigSetting.UsedThirdPartyPay)
                {
                    importConfig.xmlConfig.TableColumn[0].Caption = "往来单位信息";
                }
                ho.Add("TableName", importConfig.xmlConfig.TableName);
                ho.Add("TableColumn", importConfig.xmlConfig.TableColumn);
                Context["title"] = importConfig.xmlConfig.TableName;
            }
            else
            {
                Context["title"] = "导入";
            }
            Context["config"] = ho;
            
        }

        /// <summary>
        /// 获取基础数据销售收入价格跟踪按结算单位的属性值
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string GetBtypeValue(string pricetype)
        {
            // Without third-party payment only "0" is returned, and no query runs.
            if (!UserConfigSetting.UsedThirdPartyPay)
            {
                return "0";
            }
            using (var connection = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string sql = "";
                // The flag's source depends on the tracking type. "0" and "1" read SaleBtypeFlag,
                // "8" and "9" read a Sys_Userconfig entry, and any other value, such as "3", reads
                // BuyBtypeFlag. The connection is disposed when the using block ends.
                if (pricetype == "0" || pricetype == "1")
                {
                    sql = "SELECT Value FROM Bas_PriceTrackConfig WHERE Name = 'SaleBtypeFlag'";
                }
                else if (pricetype == "8" || pricetype == "9")
                {
                    sql = "select Value from Sys_Userconfig where ConfigName ='entrustprocessingricetracktype'";
                }
                else
                {
                    sql = "SELECT value FROM dbo.Bas_PriceTrackConfig WHERE Name='BuyBtypeFlag'";
                }
                return connection.ExecuteScalar<string>(sql).ToString();
            }
        }

        /// <summary>
        /// NotSupportedException text is returned as written; anything else is logged and reported
        /// as a template mismatch. AffectCount is the number of verified records.
        /// </summary>
        [WebMethod]
        public ResultOutput<ResultInfo> LoadExcel(FileInfo fileInfo)
        {
            var result = new ResultOutput<ResultInfo>();
            try
            {
                int ExcelType = fileInfo.ExcelType;
                string CacheId = fileInfo.CacheId;
                // pricetype only chooses the template override below; priceTrackType goes to
                // PriceTrackTransfer.
                int pricetype = fileInfo.pricetype;
                var priceTrackType = fileInfo.priceTrackType;
                if (Path.GetExtension(fileInfo.ExcelFile.FileName).ToLower() != ".xlsx" && Path.GetExtension(fileInfo.ExcelFile.FileName).ToLower() != ".xls")
                {
                    throw new NotSupportedException("请选择Excel文件！");
                }
                if (fileInfo.ExcelFile.ContentLength == 0)
                {
                    throw new NotSupportedException("上传的文件不存在或没有内容！");
                }

                #region 临时保存文件

                // The upload is saved under the posted ExcelType before any override, so
                // DownLoadExcel later finds it with that same ExcelType.
                string savePath = this.GetPathName(fileInfo.ExcelType, fileInfo.CacheId);
                //删除原先文件
                if (File.Exists(savePath))
                {
                    File.Delete(savePath);
                }
                //保存新文件
                fileInfo.ExcelFile.SaveAs(savePath);
                #endregion

                #region 读取表头数据
                if (pricetype == 8 || pricetype == 9)   //委外业务价格跟踪复用采购价格跟踪；传相应采购价格跟踪导入类型
                {
                    // From here on, the reading and verification columns come from template
                    // 10051's configuration, not the posted one.
                    ExcelType = 10051;
                }
                this.importConfig = new ImportConfig(ExcelType);
                ImportService excelHelper = new ImportService(this.importConfig.xmlConfig);
                // Rows are read from the posted stream, with row 2 as the header.
                var table = excelHelper.ExcelToDataTable(fileInfo.ExcelFile, 2);//excel文件第二行是字段
                DataColumn col = new DataColumn("RowId", typeof(System.Int32));
                table.Columns.Add(col);
                DataColumn result_col = new DataColumn("result", typeof(System.String));
                table.Columns.Add(result_col);
                DataColumn errmsg_col = new DataColumn("ErrMsg", typeof(System.String));
                table.Columns.Add(errmsg_col);

                for (int i = 0; i < table.Rows.Count; i++)
                {

                    // Blank rows are dropped: a row is blank when every cell trims to nothing,
                    // including the new empty columns. i is stepped back so the row that moves up
                    // is also checked.
                    if (table.Rows[i].ItemArray.All(it => it.ToString().Trim().IsNullOrEmpty()))
                    {
                        table.Rows.Remove(table.Rows[i]);
                        i--;
                        continue;
                    }
                    // RowId is the row's final index, from 0 to n−1 with no gaps. UploadExcel
                    // matches ResultData.RowID against these indexes, and the pager filters on
                    // them.
                    table.Rows[i]["RowId"] = i;
                }

                //2、保存至导入服务
                IExcelTransfer itransfer = null;
                // Verification uses 0 for the base-info key and the price object; UploadExcel
                // passes the client's values for both.
                itransfer = new PriceTrackTransfer(ConnectionUtils.GetSessionConnectionString, priceTrackType, 0, 0);
                // The cached table backs the pager and receives each row's outcome in UploadExcel.
                ExcelDataCache.Add(CacheId, table);
                var excelListData = new List<IHashObject>();
                if (itransfer != null)
                {
                    excelListData = itransfer.LoadVerify(table, this.importConfig.xmlConfig.TableColumn);
                }
                // Stored under "ExcelListData_" plus the cache id for UploadExcel to read back.
                import_manger.setCacheValue("ExcelListData_" + CacheId, excelListData);
                var affectCount = excelListData == null ? 0 : excelListData.Count;
                result.AffectCount = affectCount;
                return result;
                #endregion


            }
            catch (NotSupportedException nse)
            {
                result.Failure(nse.Message);
                return result;
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                result.Failure("您选择的文件和要导入的模板不匹配，请重新选择！");
                return result;
            }
        }


        /// <summary>
        /// Returns an empty string when no verified list is cached or no row failed. Otherwise it
        /// returns one line per failed row, numbered from 1. Each cached row's result column gets
        /// its outcome either way.
        /// </summary>
        [WebMethod]//ajax异步请求
        public string UploadExcel(string CacheId, string ResultkeyId, int baseinfokey,string priceTrackType, int priceobj)
        {//书写上传excel的函数内容
            var datalist = import_manger.getCacheValue<List<IHashObject>>("ExcelListData_" + CacheId);
            if (datalist == null || datalist.Count == 0)
            {
                return "";
            }
            var table = ExcelDataCache.GetData(CacheId);
            IExcelTransfer itransfer = null;
            // The client's tracking key, base-info key and price object apply only to saving.
            itransfer = new PriceTrackTransfer(ConnectionUtils.GetSessionConnectionString, priceTrackType, baseinfokey,priceobj);
            try
            {
                if (itransfer != null)
                {
                    List<ResultData> resultList = new List<ResultData>();
                    resultList = itransfer.SaveExcelData(datalist);    //写入数据
                    //缓存回传结果数据
                    import_manger.setCacheValue(ResultkeyId, resultList);
                    // Any entry in the result list switches to judging each row: an entry with
                    // ErrMsg shows that message, a row with no entry is reported as failed, and an
                    // entry without ErrMsg marks success. For two rows and results holding only
                    // {RowID 0}, row 1 shows "导入成功！" and row 2 gets "第2行导入失败". An empty list marks
                    // every row successful.
                    bool isNotSuccess = resultList.Any();
                    StringBuilder sb = new StringBuilder();
                    if (isNotSuccess)
                    {
                        for (int i = 0; i < table.Rows.Count; i++)
                        {
                            var item = resultList.FirstOrDefault(item1 => item1.RowID == i);
                            if (!string.IsNullOrEmpty(item?.ErrMsg))
                            {
                                table.Rows[i]["result"] = item.ErrMsg;
                                sb.Append("第");
                                sb.Append((i + 1).ToString());
                                sb.Append("行 ");
                                sb.Append(item.ErrMsg);
                                sb.Append("\r\n");
                            }
                            else if (item == null)
                            {
                                table.Rows[i]["result"] = "第" + (i + 1) + "行导入失败";
                                sb.Append("第" + (i + 1) + "行导入失败\r\n");
                            }
                            else
                            {
                                table.Rows[i]["result"] = "导入成功！";
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < table.Rows.Count; i++)
                        {
                            table.Rows[i]["result"] = "导入成功！";
                        }
                    }
                    // AfterLoad follows the marking and is skipped if saving throws.
                    itransfer.AfterLoad();
                    return sb.ToString();
                }
            }
            catch (Exception ex)
            {
                this.Logger.Error("导入报错：", ex);
                // Every row is marked failed with the exception's message, and the same text goes
                // back to the client.
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    table.Rows[i]["result"] = "导入失败：" + ex.Message;
                }
                return "导入失败：" + ex.Message;
            }
            return string.Empty;
        }




        /// <summary>
        /// Needs the file LoadExcel saved under the same ExcelType and cache id, plus the results
        /// cached under ResultKeyId. Each call writes a new GUID-suffixed file beside the upload
        /// and returns its relative path.
        /// </summary>
        [WebMethod]
        public ResultOutput DownLoadExcel(ImportPageParams entity)
        {
            ResultOutput result = new ResultOutput();
            try
            {
                HashObject condition = new HashObject();

                #region 读取配置文件，导出数据至模板指定位置

                #region 获取待导出的Excel模板服务器路径
                string excelfilepath = this.GetPathName(entity.ExcelType, entity.CacheId);
                if (StringExtensions.IsNullOrEmpty(excelfilepath))
                {
                    result.Code = "ERROR";
                    result.Msg = "文件不存在";
                    return result;
                }
                if (!File.Exists(excelfilepath))//文件是否实际存在
                {
                    result.Code = "ERROR";
                    result.Msg = "文件不存在";
                    return result;
                }
                #endregion
                //获取缓存的导入结果数据
                List<ResultData> data = import_manger.getCacheValue<List<ResultData>>(entity.ResultKeyId);
                // An import in which every row succeeded also lands here, because its cached
                // result list is empty.
                if (data == null || data.Count <= 0)
                {
                    result.Code = "ERROR";
                    result.Msg = "没有导出结果";
                    return result;
                }

                #region 保存至导出目录（以GUID命名）
                string GUID = Guid.NewGuid().ToString("D");
                string exportPath = this.GetPathName(entity.ExcelType, entity.CacheId, GUID);
                ExcelHelper excelHelper = new ExcelHelper();
                // Row 2 matches the header row LoadExcel used when reading.
                var wS_result = excelHelper.WriteExcel(excelfilepath, exportPath, 2, data);
                if (!wS_result.IsSuccess())//表格生成时错误
                {
                    return wS_result;
                }
                #endregion
                //将文件（GUID）的路径返回
                result.ResultData = this.GetPath(entity.ExcelType, entity.CacheId, GUID);
                result.Success("SUCCESS");
                return result;
                #endregion

            }
            catch (Exception e)
            {
                // Errors, including a rejected cache id, are returned as Code "ERROR" with the
                // exception message.
                result.Code = "ERROR";
                result.Msg = e.Message;
                return result;
            }

        }

        /// <summary>
        /// 返回临时存储绝对路径 
        /// </summary>
        /// <param name="ExcelType"></param>
        /// <param name="CacheId"></param>
        /// <param name="GUID"></param>
        /// <returns></returns>
        private string GetPathName(int ExcelType, string CacheId, string GUID = "")
        {
            // File name: the template type's enum description in lower case, then the GUID (empty
            // by default), then ".xlsx".
            string fileName = EnumDescriptionAttribute.GetFieldText((ExcelType)ExcelType).ToLower() + GUID + ".xlsx";
            string dir = System.Web.HttpContext.Current.Server.MapPath(Galbenia.Web.Common.WebUtils.AppRootPath);
            string importsDir = Path.GetFullPath(Path.Combine(dir, "UpFiles/Imports/"));
            dir = Path.GetFullPath(Path.Combine(dir, String.Format("UpFiles/Imports/{0}/", CacheId)));
            // Resolved paths are compared, so a cache id with ".." segments that leaves
            // UpFiles/Imports is rejected; cache id "4217" stays inside as UpFiles/Imports/4217/.
            if (!dir.StartsWith(importsDir, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("无效的缓存ID", nameof(CacheId));
            }
            // Creates the cache id's folder if it is missing, as a side effect of building the
            // path.
            if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
            string filename = fileName;
            return Path.Combine(dir, filename);
        }
        /// <summary>
        /// 返回临时存储相对路径（WEB,下载用）
        /// </summary>
        /// <param name="ExcelType"></param>
        /// <param name="CacheId"></param>
        /// <param name="GUID"></param>
        /// <returns></returns>
        private string GetPath(int ExcelType, string CacheId, string GUID = "")
        {
            string fileName = EnumDescriptionAttribute.GetFieldText((ExcelType)ExcelType).ToLower() + GUID + ".xlsx";
            // Relative web path with the same folder and name as GetPathName, but without its
            // containment check. DownLoadExcel uses it only after GetPathName has accepted the
            // cache id.
            return Path.Combine(String.Format("UpFiles/Imports/{0}/", CacheId), fileName);
        }

        [WebMethod]
        public string GetExcelName(int pricetype)
        {
            string returnStr = "";
            // Names follow the tracking type, not an ExcelType enum. For example, 9 gives
            // "委外完工验收价格跟踪导入模板.xlsx", while 4 to 7 and any other code give an empty string.
            switch (pricetype)
            {
                case 0:
                    returnStr = "销售订单价格跟踪导入模板.xlsx";
                    break;
                case 1:
                    returnStr = "销售价格跟踪导入模板.xlsx";
                    break;
                case 2:
                    returnStr = "采购订单价格跟踪导入模板.xlsx";
                    break;
                case 3:
                    returnStr = "采购价格跟踪导入模板.xlsx";
                    break;
                case 8:
                    returnStr = "委外加工任务价格跟踪导入模板.xlsx";
                    break;
                case 9:
                    returnStr = "委外完工验收价格跟踪导入模板.xlsx";
                    break;
            }
            return returnStr;
        }

	}
}
