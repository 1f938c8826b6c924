/*
 * Backs an Excel import screen in which the user uploads a workbook, reviews the parsed rows in a
 * grid, then commits them or downloads the rows that failed. SaveFile parses the upload into a
 * typed list chosen by import type and stores it in session under "ExcelImport" plus the type
 * name. The grid data source, the Import web method and the result download all read that same
 * key, so SaveFile must run first for each type. Initialize checks permission and then either
 * streams a file (when the query string has "type") or prepares the page.
 */
using Ac.Core;
using Ac.Core.Session;
using Ac.Core.Tools.Npoi;
using Ac.IBusiness.Import;
using Ac.Model.Enum;
using Ac.Model.System.Excel;
using Ac.Model.System.Excel.Entity;
using Galbenia.Web.Ajax;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.IO;
using System.Web;
using Galbenia.Web.Script;


namespace Ac.Web.Ui.Pages.Sys
{
    /// <summary>
    /// Page parameters arrive as ExcelUploadParams through pageParams; the download branch of
    /// Initialize reads the import type from the query string instead.
    /// </summary>
    public class ExcelDataImport : PageController<ExcelUploadParams>
    {
        public override void Initialize()
        {
            base.Initialize();

           

            // A "type" key switches the request into file-download mode; ImportType must then be
            // an integer query value, or int.Parse throws before any permission check.
            if (Request.QueryString.AllKeys.Contains("type"))
            {
                string type = Request.QueryString["type"];
                ExcelImportType importType = (ExcelImportType)int.Parse(Request.QueryString["ImportType"]);
                // Permission is checked before either download writes to the response, so a
                // refused user never receives template or result bytes.
                PermissionProcessing(importType);
                if (type == "DownloadTemplate")
                {
                    // Any "type" value other than the two handled ones falls through and the
                    // request renders nothing extra.
                    DownloadTemplatePath(importType);
                }
                else if (type == "DownloadResult")
                {
                    ExportResult(importType);
                }
            }
            else
            {
                // Normal page load uses the import type bound into pageParams rather than the raw
                // query string.
                PermissionProcessing(pageParams.ImportType);
            
                Context["ExcelImportType"] = (int)pageParams.ImportType;//EXCEl导入类型

              
                PageSettings(pageParams.ImportType);//生成动态表，设置标题

                // The grid starts with null parameters, so its DoQuery returns an empty table
                // until the client queries with real parameters.
                Context["GridDataSource"] = new ExcelDataImportDataSource(null);
            }
        }

        /// <summary>
        /// Maps each import type to exactly one permission flag; any type not listed keeps
        /// hasPermission false and is always redirected.
        /// </summary>
        private void PermissionProcessing(ExcelImportType importType)
        {
            bool hasPermission = false;

            if (importType == ExcelImportType.BasAccount)
            {
                hasPermission = UserPermission.Limit_Account_Add;
            }
            else if (importType == ExcelImportType.AssetInit)
            {
                hasPermission = UserPermission.Limit_AssetInitiData_Import;
            }
            else if (importType == ExcelImportType.AssetInventory)
            {
                hasPermission = UserPermission.Limit_Report_AssetList_Import;
            }
            else if (importType == ExcelImportType.CashierAccountBill)
            {
                hasPermission = UserPermission.Limit_CashierAccountBill_Import;
            }
            else if (importType == ExcelImportType.CashierJournalBill)
            {
                hasPermission = UserPermission.Limit_CashierJournal_Import;
            }
            else if (importType == ExcelImportType.FinanceInit)
            {
                hasPermission = UserPermission.Limit_FinancialIni_Update;
            }
            if (!hasPermission)
            {
                this.RedirectToNoPermissionPage();
            }
        }

        /// <summary>
        /// Picks the DTO whose properties define the grid columns; AssetInit and AssetInventory
        /// share one DTO, and an unlisted type throws, stopping page initialization.
        /// </summary>
        private void PageSettings(ExcelImportType importType)
        {
            List<ShowExcelColumnConfigDto> columns;

            if (importType == ExcelImportType.BasAccount)
            {
                columns = ObjConvert.GetColumnInfoByEntity<Ac_Bas_Account_Import_Dto>();
            }
            else if (importType == ExcelImportType.AssetInit || importType == ExcelImportType.AssetInventory)
            {
                columns = ObjConvert.GetColumnInfoByEntity<Ac_Bas_Asset_Import_Dto>();
            }
            else if (importType == ExcelImportType.CashierAccountBill)
            {
                columns = ObjConvert.GetColumnInfoByEntity<Ac_Bill_Cashier_Account_Import_Dto>();
            }
            else if (importType == ExcelImportType.CashierJournalBill)
            {
                columns = ObjConvert.GetColumnInfoByEntity<Ac_Bill_Cashier_Journal_Import_Dto>();
            }
            else if (importType == ExcelImportType.FinanceInit)
            {
                columns = ObjConvert.GetColumnInfoByEntity<Ac_Bas_Finance_Init_Import_Dto>();
            }
            else
            {
                throw new Exception("未配置显示列信息");
            }

            // Columns go to the client as a JSON string for building the dynamic grid.
            Context["Columns"] = JsonTools.ToJson(columns);

            // The title is the enum's description followed by the word for "import".
            Context["PageTitle"] = importType.GetDescription() + "导入";
        }

        // webMethod
        [WebMethod]
        public ObjResult<bool> Import(ExcelUploadParams par)
        {
            // The key uses the enum's ToString, the same string DataProcessing builds by
            // concatenating the enum, so an upload for one type is never seen by another type.
            if (HttpContext.Current.Session["ExcelImport" + par.ImportType.ToString()] == null)
            {
                return ObjResult<bool>.Error("没有要导入的数据！");
            }
            // Only the import type is handed to the service; it is resolved from the container on
            // each call.
            var serv = IocManager.Resolve<IImportService>();
            serv.Import(par.ImportType);
            return new ObjResult<bool>(true);
        }

        [WebMethod]
        public ObjResult<bool> SaveFile(ExcelUploadDto par)
        {
            // An empty upload is rejected before the size check.
            if (par.File.ContentLength == 0)
            {
                return ObjResult<bool>.Error("上传的文件不存在或没有内容！");
            }

            //限制上传文件大小为 15M
            if (par.File.ContentLength > 15728640)
            {
                return ObjResult<bool>.Error("上传的文件大小限制为15M！");
            }

            DataProcessing(par);
            return new ObjResult<bool>(true);
        }

        /// <summary>
        /// Parses the upload with the DTO matching its type and stores the list in session; for an
        /// unlisted type obj stays null and that null is what gets stored.
        /// </summary>
        private void DataProcessing(ExcelUploadDto par)
        {
            dynamic obj = null;

            //导入会计科目
            if (par.ImportType == ExcelImportType.BasAccount)
            {
                obj = GetExcelData<Ac_Bas_Account_Import_Dto>(par);
            }
            else if (par.ImportType == ExcelImportType.AssetInit || par.ImportType == ExcelImportType.AssetInventory)
            {
                obj = GetExcelData<Ac_Bas_Asset_Import_Dto>(par);
            }
            else if (par.ImportType == ExcelImportType.CashierAccountBill)
            {
                // Both cashier types pass 0 as the header row line number, whereas the other types
                // use the default of 1; ExportResult mirrors this with sheet number 0 for the same
                // two types.
                obj = GetExcelData<Ac_Bill_Cashier_Account_Import_Dto>(par, 0);
            }
            else if (par.ImportType == ExcelImportType.CashierJournalBill)
            {
                obj = GetExcelData<Ac_Bill_Cashier_Journal_Import_Dto>(par, 0);
            }
            //导入财务基础数据
            else if (par.ImportType == ExcelImportType.FinanceInit)
            {
                obj = GetExcelData<Ac_Bas_Finance_Init_Import_Dto>(par);
            }

            SessionTools.SetValue("ExcelImport" + par.ImportType, obj);
        }

        /// <summary>
        /// Reads straight from the uploaded file's input stream, so the file is never saved to
        /// disk.
        /// </summary>
        private List<T> GetExcelData<T>(ExcelUploadDto par, int headRowLineNumber = 1) where T : ImportExportBase
        {
            return ObjConvert.ExcelToList<T>(par.File.InputStream, new ConvertParameter { HeadRowLineNumber = headRowLineNumber });
        }

        #region 内部私有方法

        /// <summary>
        /// Builds the result workbook from the non-blank template (flag false) filled only with
        /// failed rows from session; when there is no session data for the type, it returns without
        /// writing anything to the response.
        /// </summary>
        private void ExportResult(ExcelImportType importType)
        {
            string path = ExcelTemplate.GetExcelTemplatePath(importType, false);

            dynamic obj = null;
            // Defaults to 1 and is set to 0 only for the two cashier types.
            int sheetNumber = 1;
            //导入会计科目
            if (importType == ExcelImportType.BasAccount)
            {
                obj = GetSessionData<Ac_Bas_Account_Import_Dto>(importType);
            }
            else if (importType == ExcelImportType.AssetInit || importType == ExcelImportType.AssetInventory)
            {
                obj = GetSessionData<Ac_Bas_Asset_Import_Dto>(importType);
            }
            else if (importType == ExcelImportType.CashierAccountBill)
            {
                sheetNumber = 0;
                obj = GetSessionData<Ac_Bill_Cashier_Account_Import_Dto>(importType);
            }
            else if (importType == ExcelImportType.CashierJournalBill)
            {
                sheetNumber = 0;
                obj = GetSessionData<Ac_Bill_Cashier_Journal_Import_Dto>(importType);
            }
            //导入财务基础数据
            else if (importType == ExcelImportType.FinanceInit)
            {
                obj = GetSessionData<Ac_Bas_Finance_Init_Import_Dto>(importType);
            }

            // Reached for unlisted types and when nothing was uploaded for this type in the
            // session.
            if (obj == null)
            {
                return;
            }

            var stream = ObjConvert.GetNpoiMemoryStream(path, obj, sheetNumber);
            // The workbook is copied into a byte array because DownFile sends a whole array with
            // an explicit Content-Length.
            byte[] bt = new byte[stream.Length];
            stream.Read(bt, 0, bt.Length);
            stream.Seek(0, SeekOrigin.Begin);

            // The name combines the type description, the word for "import result", a timestamp
            // down to ten-thousandths of a second and the template's extension, so repeated
            // downloads get distinct names.
            string fileName = importType.GetDescription() + "_导入结果_" + DateTime.Now.Format("yyyy-MM-dd-HH-mm-ss-ffff") + Path.GetExtension(path);
            DownFile(Path.GetFileName(fileName), bt);
        }

        /// <summary>
        /// Returns null when the session has no list for the type; otherwise keeps only rows whose
        /// Code is negative, which are the rows the result file reports.
        /// </summary>
        private List<T> GetSessionData<T>(ExcelImportType importType) where T : ImportExportBase
        {
            List<T> obj = SessionTools.GetValue<List<T>>("ExcelImport" + importType.ToString());
            if (obj == null)
            {
                return null;
            }
            return obj.Where(p => p.Code < 0).ToList();
        }

        /// <summary>
        /// 下载模板
        /// </summary>
        private void DownloadTemplatePath(ExcelImportType importType)
        {
            // Flag true selects the blank template path; the whole file is read into memory before
            // being sent.
            string filePath = ExcelTemplate.GetExcelTemplatePath(importType, true);
            System.IO.FileStream files = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            byte[] bt = new byte[(int)files.Length];
            files.Read(bt, 0, bt.Length);
            files.Close();
            DownFile(Path.GetFileName(filePath), bt);
        }

        /// <summary>
        /// 下载
        /// </summary>
        private void DownFile(string fileName, byte[] bytes)
        {
            // Clears any headers and content already produced so the attachment is the only
            // output; with buffering off, bytes go to the client as they are written.
            HttpContext.Current.Response.ClearHeaders();
            HttpContext.Current.Response.ClearContent();
            HttpContext.Current.Response.Buffer = false;
            HttpContext.Current.Response.Charset = "UTF-8";
            HttpContext.Current.Response.ContentEncoding = System.Text.Encoding.UTF8;
            HttpContext.Current.Response.ContentType = "application/octet-stream";
            // The file name is URL-encoded as UTF-8 so non-ASCII names such as the Chinese
            // description survive in the header.
            HttpContext.Current.Response.AppendHeader("Content-Disposition", "attachment;filename=" + HttpUtility.UrlEncode(fileName, System.Text.Encoding.UTF8));
            HttpContext.Current.Response.AddHeader("Content-Length", bytes.Length.ToString());
            HttpContext.Current.Response.OutputStream.Write(bytes, 0, bytes.Length);
            HttpContext.Current.Response.Flush();
            // Ending the response stops the request, so nothing after a DownFile call in
            // Initialize runs.
            HttpContext.Current.Response.End();
        }
        #endregion
        /// <summary>
        /// Marked serializable and built with the page's parameter type; it pages over the session
        /// list for the current import type rather than a database query.
        /// </summary>
        [Serializable]
        public class ExcelDataImportDataSource : DbPagerDataSource<ExcelUploadParams>
        {
            public ExcelDataImportDataSource(ExcelUploadParams par)
            {
                this.queryParams = par;
            }

            protected override DataTable DoQuery()
            {
                // Null parameters, as on first page load, give an empty table.
                if (queryParams == null)
                {
                    return new DataTable();
                }
               
                if (queryParams.ImportType==ExcelImportType.BasAccount)
                {
                    return GetDataTable<Ac_Bas_Account_Import_Dto>();
                }                

                else if (queryParams.ImportType == ExcelImportType.AssetInit|| queryParams.ImportType == ExcelImportType.AssetInventory)
                {
                    return GetDataTable<Ac_Bas_Asset_Import_Dto>();
                }
                else if (queryParams.ImportType == ExcelImportType.CashierAccountBill)
                {
                    return GetDataTable<Ac_Bill_Cashier_Account_Import_Dto>();
                }    
                else if (queryParams.ImportType == ExcelImportType.CashierJournalBill)
                {
                    return GetDataTable<Ac_Bill_Cashier_Journal_Import_Dto>();
                }
                else if (queryParams.ImportType == ExcelImportType.FinanceInit)
                {
                    return GetDataTable<Ac_Bas_Finance_Init_Import_Dto>();
                }
                // Unlisted import types likewise yield an empty table.
                return new DataTable();
            }

            /// <summary>
            /// Unlike GetSessionData, this does not filter on Code, so the grid shows every parsed
            /// row, passed and failed alike, under the same session key SaveFile wrote.
            /// </summary>
            private DataTable GetDataTable<T>() where T : class//定义一个的GetDatatable的泛型方法
            {
                return SessionTools.GetValue<List<T>>("ExcelImport" + queryParams.ImportType.ToString()).ToDataTable();
            }
        }
    }
}
