/*
 * Runs an Excel import page. A file is uploaded and parsed into a preview, the client's preview
 * settings are sent back to run the import, and failed rows can be packed into a workbook for
 * download. The upload and the error export share one session entry per import type, keyed
 * "ExcelImport" plus the type name. The upload stores the full parsed table there. The error
 * export replaces it with workbook bytes, and a request with Type=DownloadResult streams those
 * bytes and removes the entry. Templates are built per import type and streamed directly.
 */
using Ac.Core.Session;
using Ac.Core.Tools.Npoi;
using Ac.IBusiness.Import;
using Ac.Model;
using Ac.Model.Enum;
using Ac.Model.System.Excel;
using Ac.Model.System.ExcelNew;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.Controllers;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace Ac.Web.Ui.Pages.Sys
{
    public class ExcelDataImportNew : PageController<ExcelUploadParams>
    {
        public override void Initialize()
        {
            base.Initialize();

            // Requests with Type in the query string are file downloads. They read ImportType from
            // the query, check permission, write the file and return without rendering the page.
            if (Request.Query.Keys.Contains("Type"))
            {
                string type = Request.Query["Type"].ToString();

                ExcelImportType importType = (ExcelImportType)int.Parse(Request.Query["ImportType"].ToString());

                PermissionProcessing(importType);

                if (type == "DownloadResult")
                {
                    ExportResult(importType, Request.Query["FileExtension"].ToString());
                }
                else if (type == "DownloadTemplate")
                {
                    DownloadTemplatePath(importType);
                }
                return;
            }

            PermissionProcessing(pageParams.ImportType);

            //页面渲染
            PageBind();

        }

        #region 页面渲染
        /// <summary>
        /// 页面渲染
        /// </summary>
        private void PageBind()
        {
            string tip1 = string.Empty, tip2 = string.Empty;
            // Only the voucher import adds extra tips. showTipInfo2 is true only when tip2 has
            // text.
            if (pageParams.ImportType == ExcelImportType.Export_Voucher)
            {
                tip1 = "2、会计凭证导入后为草稿状态；3、同一行里本币借方和本币贷方不能同时有非0的值";
            }
            Context["tipInfo1"] = "1、表格里首列必须为列头；" + tip1;
            Context["tipInfo2"] = tip2;
            Context["showTipInfo2"] = !tip2.IsNullOrEmpty();
            Context["pageTitle"] = pageParams.ImportType.GetDescription();
            Context["importType"] = (int)pageParams.ImportType;
            // The import type is also handed to client script as ComPar.
            AddClientContext("ComPar", new
            {
                pageParams.ImportType,
            }, true);
            // A null query gives an empty grid until preview settings are supplied.
            Context["GridDataSource"] = new ExcelDataImportNewDataSource(null);
        }
        #endregion

        #region 页面访问权限控制
        private void PermissionProcessing(ExcelImportType importType)
        {
            // Only the voucher import can pass, and only with Limit_Voucher_Import. Every other
            // import type is redirected to the no-permission page.
            bool hasPermission = false;
            if (importType == ExcelImportType.Export_Voucher)
            {
                hasPermission = UserPermission.Limit_Voucher_Import;
            }

            if (!hasPermission)
            {
                this.RedirectToNoPermissionPage();
            }
        }
        #endregion


        #region 1、上传Excel 2、解析Excel 动态生成字段 处理数据
        /// <summary>
        /// 预览Excel文件
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        [WebMethod]
        public ObjResult<MatchPreviewDto> UploadExcelFileNew(ExcelUploadDto par)
        {
            if (par.File.Length == 0)
            {
                return ObjResult<MatchPreviewDto>.Error("上传的文件不存在或没有内容！");
            }
            System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();
            stopWatch.Start();

            ObjResult<MatchPreviewDto> result = new ObjResult<MatchPreviewDto>();

            try
            {
                // Any exception while opening or parsing the stream becomes one generic error
                // result.
                using (Stream stream = par.File.OpenReadStream())
                {
                    result = ObjConvertNew.GetExcelDynamicsImportData(stream);
                }
            }
            catch (Exception)
            {
                return ObjResult<MatchPreviewDto>.Error("解析Excel文件失败,请重新上传！");
            }

            stopWatch.Stop();

            // Code 200 marks a successful parse. The message reports the total row count and the
            // elapsed milliseconds, which include parsing.
            if (result.code == 200)
            {
                result.message = $"Excel合计:{result.data.ExcelData.Rows.Count} 条数据 , 耗时: {stopWatch.ElapsedMilliseconds} 毫秒 ";

                //保存结果全部数据
                SessionTools.SetValue("ExcelImport" + par.ImportType.ToString(), result.data.ExcelData);

                // The full table is saved to session before trimming, so every row stays available
                // while only the first 9 go back as the preview.
                if (result.data.ExcelData.Rows.Count > 9)
                {
                    result.data.ExcelData = result.data.ExcelData.SelectTop(9);
                }

                //系统字段
                result.data.SysFields = ObjConvertNew.GetInImportSysColumns(par.ImportType);
            }

            return result;
        }
        #endregion


        #region 执行导入
        /// <summary>
        /// 执行导入
        /// </summary>
        /// <param name="par"></param>

        [WebMethod]
        public ObjResult<bool> InvokeImport(ExcelPreviewConfigDto par)
        {
            // Import is handed entirely to the import service, together with the preview
            // configuration sent by the client.
            ObjResult<bool> result = IocManager.Resolve<IImportNewService>().Import(par);

            return result;
        }
        #endregion

        #region 导入结果导出(下载)处理

        /// <summary>
        /// 下载导出异常结果
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        [WebMethod]
        public ObjResult<bool> DownExportResult(ExcelPreviewConfigDto par, string fileExtension)
        {
            //解析出错误信息
            var exportDataTable = ObjConvertNew.GetImportDataTableAfter(par, true);

            // With no failed rows nothing is stored, and the result carries only a message, its
            // data left false.
            if (exportDataTable == null || exportDataTable.Rows.Count == 0)
            {
                return new ObjResult<bool>() { message = "没有可导出的错误信息" };
            }

            NpoiMemoryStream memoryStream = ObjConvertNew.GetImportExcelStream(par, exportDataTable, fileExtension);
            // The workbook bytes overwrite the parsed table under the same session key. A request
            // with Type=DownloadResult later reads them from there.
            SessionTools.SetValue("ExcelImport" + par.ImportType.ToString(), memoryStream.ToArray());

            return new ObjResult<bool>(true);
        }

        /// <summary>
        /// 导出结果
        /// </summary>
        /// <param name="importType"></param>
        /// <param name="fileExtension"></param>
        private void ExportResult(ExcelImportType importType, string fileExtension)
        {
            // The file name carries the import type's description and a timestamp down to
            // ten-thousandths of a second, with the extension passed in by the client.
            string fileName = $"{importType.GetDescription()}_导入结果_{DateTime.Now.Format("yyyy-MM-dd-HH-mm-ss-ffff")}.{fileExtension}";
            byte[] bytes = SessionTools.GetValue<byte[]>("ExcelImport" + importType.ToString());

            try
            {
                DownFileAsync(Path.GetFileName(fileName), bytes).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                LogTools.Error(ex, "导出Excel结果异常");
            }
            // The session entry is removed even when sending failed, so a second download finds no
            // bytes.
            SessionTools.Remove("ExcelImport" + importType.ToString());
        }

        private async Task DownFileAsync(string fileName, byte[] bytes)
        {
            HttpContext.Response.Headers.Add("Content-Type", "application/octet-stream");
            // The file name is URL-encoded so non-ASCII descriptions can travel in the header.
            HttpContext.Response.Headers.Add("Content-Disposition", "attachment;filename=" + WebUtility.UrlEncode(fileName));

            await HttpContext.Response.Body.WriteAsync(bytes, 0, bytes.Length);
            HttpContext.Response.Body.FlushAsync();
            HttpContext.Response.Body.Close();
            base.End();
        }
        #endregion



        #region 模板

        /// <summary>
        /// 下载Excel模板
        /// </summary>
        /// <returns></returns>
        private void DownloadTemplatePath(ExcelImportType importType)
        {

            // The template is always sent as .xlsx. Failures while sending are logged, not
            // rethrown.
            var bytes = ObjConvertNew.CreateTemplate(importType).ToArray();

            try
            {
                DownFileAsync(importType.GetDescription() + "_导入模板.xlsx", bytes).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                LogTools.Error(ex, "下载Excel模板异常");
            }
        }
        #endregion

    }

    /// <summary>
    /// Grid source for both the preview and the import result, chosen by IsComplete on the client's
    /// preview settings.
    /// </summary>
    [Serializable]
    public class ExcelDataImportNewDataSource : DbPagerDataSource<ExcelPreviewConfigDto>
    {
        public ExcelDataImportNewDataSource(ExcelPreviewConfigDto par) : base()
        {
            this.queryParams = par;
        }

        protected override DataTable DoQuery()
        {
            if (queryParams == null)
            {
                return new DataTable();
            }

            // After the import, the grid shows the table with error information. Before it, the
            // grid shows the pre-import table built from the same settings.
            if (queryParams.IsComplete)
            {
                //解析出错误信息
                var exportDataTabe = ObjConvertNew.GetImportDataTableAfter(queryParams);

                return exportDataTabe;
            }

            return ObjConvertNew.GetImportDataTableBefore(queryParams).data;
        }
    }
}
