/*
 * Exports grid data to Excel files on disk, compresses stored pictures, and records print/export
 * counts. ExportExcel, ExportExcelBill and ExportExcelBillMultiGrid turn their input into
 * DataTables plus summary items and hand them to an Export overload. Export writes one or more
 * .xlsx files under a fresh GUID folder, zips them when the rows were split, and returns that
 * GUID, or an empty string on failure. Each cell's text comes from GetCellValue, which masks,
 * formats or translates raw values by column type, using FormatColumn and the numeral helpers
 * GetMillimeter, GetUp and GetQtyUp. ZipImages and ZipImagesByIds re-encode picture blobs with
 * ZipImageByte/ZipImage, and InsertPrintRecord writes Bill_PrintRecord rows after a bill export.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Common;
using Galbenia.Web.Entity;
using Galbenia.Web.Models;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Print;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Checksum;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.Streaming;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using System.Drawing.Drawing2D;
using System.Text.RegularExpressions;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.BillHelper
{
    /// <summary>
    /// Web-method controller whose export methods rely on the current HttpContext, both for the
    /// request URL and for Server.MapPath. Because of that, the file-writing helpers only work
    /// inside a request.
    /// </summary>
    public class ExcelExportService : ParamsPagerController
    {
        /// <summary>
        /// Resolved from the IoC container when the instance is built. Every catch block in the
        /// export path logs through it before returning its failure value.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Resolve<ILogger>();

        /// <summary>
        /// Exports the full data source behind pageId. The client's gridData is used only when that
        /// source yields an empty table. Returns the GUID folder name from Export, or an empty
        /// string when conversion, export or any step throws.
        /// </summary>
        [WebMethod]
        public string ExportExcel(List<ColumnsInfo> CunInfo, string titleName, string configID, string pageId, List<HashObject> gridData, bool showHeader, bool showFooter)
        {
            try
            {
                // Asks for items starting at 0 with a very large count, so one call brings back
                // every row rather than a single page.
                var repository = this.GetPagerDataSource(pageId);
                var dataList = repository.GetItemList(0, 999999999);

                var Url = Request.Url.Authority;
                Url = Request.Url.Scheme + "://" + Url;

                // A null table means ItemListToTable failed or received an empty list. The export
                // stops there and the caller gets an empty result.
                DataTable table = ItemListToTable(dataList);
                if (table == null)
                {
                    return "";
                }

                // When the source has no rows, a table is rebuilt from the posted grid rows
                // instead. It gets exactly one column per CunInfo Id, in CunInfo order, so keys in
                // gridData outside CunInfo are dropped.
                if (table.Rows.Count == 0)
                {
                    table = new DataTable();
                    foreach (var s in CunInfo)
                    {
                        table.Columns.Add(new DataColumn() { ColumnName = s.Id });
                    }
                    foreach (var row in gridData)
                    {
                        var nrow = table.NewRow();
                        for (int j = 0; j < CunInfo.Count; j++)
                        {
                            nrow[CunInfo[j].Id] = row.GetValue<object>(CunInfo[j].Id);
                        }
                        table.Rows.Add(nrow);
                    }
                }
                // Holds one entry per column that declares a Summary, keyed by column Id. The
                // repository fills in the values, and DataTableToExcel writes them in the extra
                // total row of the last file.
                SummaryItemCollection items = new SummaryItemCollection();
                foreach (var s in CunInfo)
                {
                    if (!string.IsNullOrEmpty(s.Summary))
                    {
                        items.Add(s.Id, s.Summary);
                    }
                }


                // The repository may rewrite the column list and the summary values for export.
                // The cast assumes GetItemList returned a _ScriptDbItemList; any other type throws
                // and is caught below, returning "".
                CunInfo = repository.ExportList(CunInfo, (_ScriptDbItemList)dataList);
                items = repository.ExportSummaryItems(items);

                // The table was built before ExportList ran, so cells are written only for columns
                // that exist both in the table and in the adjusted CunInfo.
                return Export(table, CunInfo, titleName, configID, Url, items, showHeader, showFooter);
            }
            catch (Exception ex)
            {
                // Callers cannot tell an exception from other failures, because both come back as
                // an empty string.
                Logger.Log(LogLevel.Error, "数据导出失败", ex);
                return "";
            }
        }

        /// <summary>
        /// Exports rows posted by the client for a single bill grid. If the file was produced and
        /// printInfo asks for export counting, it also writes a print record.
        /// </summary>
        [WebMethod]
        public string ExportExcelBill(List<ColumnsInfo> CunInfo, string titleName, string configID, HashObjectList gridData, PrintInfo printInfo, bool showHeader, bool showFooter)
        {
            try
            {
                var Url = Request.Url.Authority;
                Url = Request.Url.Scheme + "://" + Url;
                DataTable table = new DataTable();
                SummaryItemCollection items = new SummaryItemCollection();
                foreach (var s in CunInfo)
                {
                    if (!string.IsNullOrEmpty(s.Summary))
                    {
                        items.Add(s.Id, s.Summary);
                    }
                }
                // Columns are added as keys first appear. A key that only shows up in a later row
                // leaves that column DBNull in earlier rows, which becomes an empty string in the
                // sheet. An empty gridData gives a zero-row table; DataTableToExcel then reports
                // no file, and Export returns "".
                foreach (var row in gridData)
                {
                    var nrow = table.NewRow();
                    foreach (var key in row.Keys)
                    {
                        if (!table.Columns.Contains(key))
                            table.Columns.Add(new DataColumn() { ColumnName = key });
                        nrow[key] = row.GetValue<object>(key);
                    }
                    table.Rows.Add(nrow);
                }

                if (table == null)
                {
                    return "";
                }

                // Export returns the GUID folder name, or "" when any file failed to write.
                var guid = Export(table, CunInfo, titleName, configID, Url, items, showHeader, showFooter);

                // The print record is written only after a successful export with ExportTimes
                // above 0. A failed export never counts as an export.
                if (!string.IsNullOrEmpty(guid) && printInfo != null && printInfo.ExportTimes > 0)
                {
                    InsertPrintRecord(printInfo);
                }
                return guid;
            }
            catch (Exception ex)
            {
                Logger.Log(LogLevel.Error, "数据导出失败", ex);
                return "";
            }
        }
        /// <summary>
        /// Writes several grids, one after another, onto a single sheet of one workbook. Each
        /// MultiGridInfo carries its own columns, config and header/footer flags.
        /// </summary>
        [WebMethod]
        public string ExportExcelBillMultiGrid(List<MultiGridInfo> CunInfos, string titleName, List<List<HashObject>> gridDatas, PrintInfo printInfo)
        {
            try
            {
                var sumitems = new List<SummaryItemCollection>();

                var Url = Request.Url.Authority;
                Url = Request.Url.Scheme + "://" + Url;
                List<GridInfo> Gridinfos = new List<GridInfo>();

                foreach (var info in CunInfos)
                {
                    var CunInfo = info.CunInfo;
                    // Grids and their data are paired by position, so gridDatas must hold at least
                    // as many lists as CunInfos, in the same order.
                    var gridData = gridDatas[CunInfos.IndexOf(info)];
                    DataTable table = new DataTable();
                    SummaryItemCollection items = new SummaryItemCollection();
                    foreach (var s in CunInfo)
                    {
                        if (!string.IsNullOrEmpty(s.Summary))
                        {
                            items.Add(s.Id, s.Summary);
                        }
                    }
                    sumitems.Add(items);

                    foreach (var row in gridData)
                    {
                        var nrow = table.NewRow();
                        foreach (var key in row.Keys)
                        {
                            if (!table.Columns.Contains(key))
                                table.Columns.Add(new DataColumn() { ColumnName = key });
                            nrow[key] = row.GetValue<object>(key);
                        }
                        table.Rows.Add(nrow);
                    }

                    // GridInfo keeps the built table together with that grid's ConfigID and flags.
                    // The multi-grid Export and DataTableToExcel read both lists back by the same
                    // index.
                    Gridinfos.Add(new GridInfo { table = table, ConfigID = info.ConfigID, showHeader = info.showHeader, showFooter = info.showFooter });
                }

                // No row splitting or zipping happens on this path. All grids go into one .xlsx
                // file.
                var guid = Export(Gridinfos, CunInfos, titleName, Url, sumitems);

                if (!string.IsNullOrEmpty(guid) && printInfo != null && printInfo.ExportTimes > 0)
                {
                    InsertPrintRecord(printInfo);
                }
                return guid;
            }
            catch (Exception ex)
            {
                Logger.Log(LogLevel.Error, "数据导出失败", ex);
                return "";
            }
        }


        /// <summary>
        /// Per-grid column definitions and options sent by the client for ExportExcelBillMultiGrid.
        /// </summary>
        public class MultiGridInfo
        {
            public List<ColumnsInfo> CunInfo { get; set; }

            public string ConfigID { get; set; }

            public bool showHeader { get; set; }
            public bool showFooter { get; set; }
        }
        /// <summary>
        /// Server-side pairing of a built DataTable with the options of the grid it came from.
        /// </summary>
        public class GridInfo
        {
            public DataTable table { get; set; }

            public string ConfigID { get; set; }

            public bool showHeader { get; set; }
            public bool showFooter { get; set; }
        }


        /// <summary>
        /// Converts a data-source result into a DataTable. It has three cases:
        /// List&lt;T&gt;/IEnumerable&lt;T&gt; via reflection, a DataTable returned unchanged, or
        /// anything else treated as a _ScriptDbItemList. Any exception is logged and yields null.
        /// </summary>
        public DataTable ItemListToTable(object obj)
        {
            Type t;

            try
            {
                // For a generic type, the open definition is compared, so List<Foo> matches
                // typeof(List<>). A non-generic type is compared as it stands.
                if (obj.GetType().IsGenericType)
                {
                    t = obj.GetType().GetGenericTypeDefinition();
                }
                else
                {
                    t = obj.GetType();
                }

                if (t == typeof(List<>) || t == typeof(IEnumerable<>))
                {
                    DataTable datatable = new DataTable();
                    var list = obj as IEnumerable<object>;
                    // An empty list skips this block and reaches the final return null.
                    // ExportExcel treats that null as nothing to export.
                    if (list.Count() > 0)
                    {
                        var dr = list.GetEnumerator();
                        dr.MoveNext();
                        // Columns come from the public properties of the first element only. Every
                        // later element then writes its own properties by name, so all elements
                        // must share those property names.
                        var fields = dr.Current.GetType().GetProperties();
                        foreach (var i in fields)
                        {
                            datatable.Columns.Add(new DataColumn { ColumnName = i.Name });
                        }
                        foreach (var o in list)
                        {
                            var newrow = datatable.NewRow();

                            foreach (var i in o.GetType().GetProperties())
                            {
                                newrow[i.Name] = i.GetValue(o, null);
                            }
                            datatable.Rows.Add(newrow);
                        }
                        return datatable;
                    }
                }
                else if (t == typeof(DataTable))
                {
                    return (DataTable)obj;
                }
                else
                {

                    // Fallback shape: fields is an array of column names, and rows is an object[]
                    // whose entries are object[] aligned with fields by index.
                    DataTable datatable = new DataTable();

                    var dataList = obj as _ScriptDbItemList;

                    var IdList = dataList.fields;

                    foreach (string fields in IdList)
                    {
                        datatable.Columns.Add(new DataColumn { ColumnName = fields });
                    }

                    // For example, with fields ["id","name"], the row entry [5,"a"] sets id=5 and
                    // name="a".
                    foreach (object o in (object[])dataList.rows)
                    {
                        var newrow = datatable.NewRow();
                        for (int index = 0; index < IdList.Length; index++)
                        {
                            newrow[IdList[index]] = (o as object[])[index];
                        }

                        datatable.Rows.Add(newrow);
                    }
                    return datatable;

                }

            }
            catch (Exception ex)
            {
                Logger.Log(LogLevel.Error, "数据源转换错误", ex);
                return null;
            }
            // Reached only for a generic list with no elements.
            return null;
        }
        
        /// <summary>
        /// Splits the table into chunks of UserConfigSetting.ExportDataCount rows and writes one
        /// .xlsx per chunk into a new GUID folder. With more than one chunk, it zips them as well.
        /// Returns the GUID on success, or "" as soon as any chunk fails, after which the remaining
        /// chunks are not written.
        /// </summary>
        public string Export(DataTable dataList, List<ColumnsInfo> CunInfo, string titleName, string configID, string Url, SummaryItemCollection items, bool showHeader, bool showFooter)
        {
            string Path = "";
            bool isSuccess = true;
            // A count of zero or less, or an empty table, leaves the table whole, giving a single
            // output file.
            DataSet ds = SplitDataTable(dataList, UserConfigSetting.ExportDataCount);

            // The GUID names both the excel folder and the zip folder, so the returned value is
            // enough to locate either output.
            string strBaseDir = Guid.NewGuid().ToString();
            var Index = 1;
            foreach (DataTable table in ds.Tables)
            {
                var RowNumber = 1;
                //有多个表转换为zip包
                if (ds.Tables.Count > 1)
                {
                    // Row numbers continue across files. With a chunk size of 100, file 3 starts
                    // at (3-1)*100+1 = 201. Chunked files are named titleName plus the index, e.g.
                    // Report1, Report2.
                    RowNumber = Index == 1 ? RowNumber : ((Index - 1) * UserConfigSetting.ExportDataCount + 1);
                    Path = GetPathName(titleName + Index, strBaseDir);
                }
                else
                {
                    Path = GetPathName(titleName, strBaseDir);
                }

                // Only the last chunk gets the extra total row, so a summary appears once, at the
                // very end of the split output.
                bool LastOne = false;
                if (Index == ds.Tables.Count)
                {
                    LastOne = true;
                }


                // DataTableToExcel returns the literal "SUCCESS" on success. Any other string,
                // whether an error message or exception text, counts as failure.
                var result = DataTableToExcel(table, Path, CunInfo, items, LastOne, Url, RowNumber, configID, showHeader, showFooter).ToString();
                Index++;
                if (result != "SUCCESS")
                {
                    isSuccess = false;
                    break;
                }
            }


            if (isSuccess)
            {
                // Zips the whole excel/{guid} folder into Zip/{guid}/{titleName}.zip.
                // CombineInFolder throws if titleName would place the zip outside that folder.
                if (ds.Tables.Count > 1)
                {

                    string filePath = HttpContext.Current.Server.MapPath(WebUtils.AppRootPath);
                    //压缩后的路径
                    var localPath = System.IO.Path.Combine(filePath, string.Format("UpFiles/Imports/excel/{0}", strBaseDir));
                    var localPath2 = System.IO.Path.Combine(filePath, string.Format("UpFiles/Imports/Zip/{0}", strBaseDir));
                    if (!System.IO.Directory.Exists(localPath2))
                    {
                        System.IO.Directory.CreateDirectory(localPath2);
                    }

                    CreateZip(localPath, CombineInFolder(localPath2, titleName + ".zip"));
                }
            }
            if (!isSuccess)
            {
                return "";
            }
            // The same GUID is returned for single and multiple files. Whoever consumes it decides
            // between the excel and zip folders.
            return strBaseDir;
        }

        /// <summary>
        /// Multi-grid variant. It writes every grid into one file named titleName under a new GUID
        /// folder, with row numbering starting at 1, and returns the GUID or "".
        /// </summary>
        public string Export(List<GridInfo> dataLists, List<MultiGridInfo> CunInfos, string titleName, string Url, List<SummaryItemCollection> items)
        {
            string Path = "";
            bool isSuccess = true;


            string strBaseDir = Guid.NewGuid().ToString();
            var RowNumber = 1;
            Path = GetPathName(titleName, strBaseDir);

            if (DataTableToExcel(dataLists, Path, CunInfos, items, Url, RowNumber).ToString() != "SUCCESS")
            {
                isSuccess = false;
            }

            if (!isSuccess)
            {
                return "";
            }
            return strBaseDir;
        }
        /// <summary>

        /// 压缩文件
        /// </summary>

        /// <param name="sourceFilePath">压缩文件路径</param>

        /// <param name="destinationZipFilePath">压缩后存放路径</param>

        public string CreateZip(string sourceFilePath, string destinationZipFilePath)
        {

            // Returns a message string instead of throwing when either path is empty. On success
            // it returns "SUCCESS" after writing the whole folder tree into one archive.
            if (string.IsNullOrEmpty(sourceFilePath) || string.IsNullOrEmpty(destinationZipFilePath))
            {
                return "文件不存在";
            }
            // A trailing separator is added so that staticFile ends with the separator.
            // CreateZipFiles relies on this to cut entry names after the source folder.
            if (sourceFilePath[sourceFilePath.Length - 1] != Path.DirectorySeparatorChar)
                sourceFilePath += Path.DirectorySeparatorChar;
            //将一个或多个压缩文件写入一个压缩文件流

            ZipOutputStream zipStream = new ZipOutputStream(File.Create(destinationZipFilePath));
            zipStream.SetLevel(6);//允许的压缩级别为0-9之间，0为不压缩，9为占用广大内存
            // The source folder is passed twice. The first copy is the folder being walked, and
            // the second stays fixed as the root used to name entries during recursion.
            CreateZipFiles(sourceFilePath, zipStream, sourceFilePath);
            zipStream.Finish();   //结束向压缩文件流写入，但不会关闭文件
            zipStream.Close();  //关闭内存压缩流和物理文件
            return "SUCCESS";
        }

        /// <summary>

        /// 压缩文件方法(适用文件与目录混合，可以多重目录)
        /// </summary>

        /// <param name="sourceFilePath">压缩文件路径</param>

        /// <param name="zipStream">压缩文件流</param>

        /// <param name="staticFile">压缩目录</param>
        private static void CreateZipFiles(string sourceFilePath, ZipOutputStream zipStream, string staticFile)
        {
            // Walks a folder recursively and adds every file to the open zip stream. Each file is
            // read fully into memory so that its CRC and size can be set on the entry before its
            // bytes are written.
            Crc32 crc32 = new Crc32();
            string[] filesArray = Directory.GetFileSystemEntries(sourceFilePath);  //得到路径下的所有子目录和文件
            foreach (string file in filesArray)
            {
                if (Directory.Exists(file))                     //如果当前是目录，递归压缩
                {
                    CreateZipFiles(file, zipStream, staticFile);
                }
                else                                      //如果是文件，开始压缩
                {
                    FileStream fileStream = File.OpenRead(file);  //打开压缩文件
                    byte[] buffer = new byte[fileStream.Length];  //创建一个和压缩文件相同大小的数组

                    fileStream.Read(buffer, 0, buffer.Length);    //读取压缩文件
                    // The entry name is the file path after the last backslash of the root folder.
                    // A file directly in the root is stored under its bare name, and one in a
                    // subfolder as sub\file.
                    ZipEntry entry = new ZipEntry(file.Substring(staticFile.LastIndexOf("\\") + 1));//zip解压后作为文件名的表达式
                    entry.DateTime = DateTime.Now;
                    entry.Size = fileStream.Length;   //设置解压时的大小
                    fileStream.Close();
                    crc32.Reset();
                    crc32.Update(buffer);
                    entry.Crc = crc32.Value;
                    zipStream.PutNextEntry(entry);             //将压缩文件放入一个实体，为压缩文件设置时间、大小、名称以及crc32校验码
                    zipStream.Write(buffer, 0, buffer.Length); //写入压缩文件的内容
                }
            }
        }

        /// <summary>
        /// Writes one DataTable chunk to a workbook at Outpath. Row 0 is the header row, data
        /// starts at row 1, and when LastOne is set one extra total row is appended. RowNumber is
        /// the first value used in the rownum column. Returns "SUCCESS", a not-found message for an
        /// empty table, or the exception text.
        /// </summary>
        public string DataTableToExcel(DataTable table, string Outpath, List<ColumnsInfo> info, SummaryItemCollection items, bool LastOne, string Url, int RowNumber, string ConfigID, bool showHeader, bool showFooter)
        {
            try
            {
                if (table == null || table.Rows.Count == 0 || string.IsNullOrEmpty(Outpath))
                {
                    return "文件不存在";
                }
                //文件扩展名
                var sheetIndex = 0;
                IWorkbook book = null;
                // The last five characters of the path pick the workbook type. GetPathName always
                // ends paths in .xlsx, so the Export path uses a streaming SXSSFWorkbook that
                // keeps 100 rows in memory at a time.
                string ext = @Outpath.Trim().Substring(Outpath.Length - 5);
                if (ext.Contains(".xlsx")) { book = new SXSSFWorkbook(100); }
                else if (ext.Contains(".xls")) { book = new HSSFWorkbook(); }
                else { Outpath = Outpath.Trim() + ".xls"; book = new HSSFWorkbook(); }

                sheetIndex++;
                if (table != null && table.Rows.Count > 0)
                {
                    //创建临时表工作簿
                    ISheet sheet = book.CreateSheet(string.IsNullOrEmpty(table.TableName) ? "sheet" + sheetIndex : table.TableName);
                    // One drawing patriarch per sheet holds every picture anchored on that sheet.
                    var patriarch = sheet.CreateDrawingPatriarch();

                    int rowCount = table.Rows.Count;

                    //创建缓存行对象
                    IRow headRow = sheet.CreateRow(0);
                    var IdList = info.Select(s => s.Id).ToList();


                    int saveCellCount = 0;

                    // A table with a rownum column gets a leading numbering column. Every other
                    // column is then shifted one cell to the right.
                    if (table.Columns.Contains("rownum"))
                    {
                        headRow.CreateCell(saveCellCount).SetCellValue("行号");
                        saveCellCount++;
                    }
                    // Columns are written in CunInfo order, and only those present in the table.
                    // saveCellCount advances only for present columns, so absent ones leave no
                    // gaps. Header titles come from the matching ColumnsInfo.Name, compared
                    // without regard to case.
                    if (showHeader)
                    {
                        for (int j = 0; j < IdList.Count; j++)
                        {
                            if (table.Columns.Contains(IdList[j]))
                            {
                                ICell cell = headRow.CreateCell(saveCellCount);
                                var name = info.Where(s => s.Id.ToLower() == table.Columns[IdList[j]].ColumnName.ToLower()).FirstOrDefault().Name;
                                cell.SetCellValue(name);

                                saveCellCount++;
                            }
                        }
                    }

                    // For a table of 3 rows with LastOne true, i runs 0..3. Rows 0..2 are data,
                    // and i = 3 (sheet row 4) is the total row, which reads no data.
                    var length = LastOne ? rowCount + 1 : rowCount;
                    for (int i = 0; i < length; i++)
                    {
                        try
                        {
                            headRow = sheet.CreateRow(i + 1);
                            saveCellCount = 0;

                            if (table.Columns.Contains("rownum"))
                            {
                                ICell cell = headRow.CreateCell(saveCellCount);
                                // The total row shows a fixed label in the numbering column
                                // instead of a number. RowNumber still increments, but nothing
                                // uses it after the last row.
                                if (i == rowCount && LastOne)
                                {
                                    cell.SetCellValue("合计");
                                }
                                else
                                {
                                    cell.SetCellValue(RowNumber);
                                }

                                RowNumber++;
                                saveCellCount++;
                            }

                            // The same column filter as the header keeps data cells lined up under
                            // their titles.
                            for (int j = 0; j < IdList.Count; j++)
                            {
                                if (table.Columns.Contains(IdList[j]))
                                {
                                    var column = info.Where(s => s.Id.ToLower() == table.Columns[IdList[j]].ColumnName.ToLower()).FirstOrDefault();
                                    var val = "";
                                    // On the total row, val stays empty. GetCellValue then fills
                                    // the cell from the summary items instead of from table data.
                                    if (!(i == rowCount && LastOne))
                                    {
                                        val = table.Rows[i][IdList[j]].ToString();
                                    }

                                    // Image columns hold a relative URL. The picture is downloaded
                                    // from the request's own host and anchored to exactly one
                                    // cell: columns saveCellCount to saveCellCount+1, rows i+1 to
                                    // i+2. A download or embedding error is logged, and that cell
                                    // stays empty.
                                    if (column.TypeName == "Image")
                                    {
                                        {
                                            try
                                            {
                                                var imageUrl = val;
                                                if (!string.IsNullOrEmpty(imageUrl))
                                                {
                                                    if (!imageUrl.StartsWith("/"))
                                                    {
                                                        imageUrl = "/" + imageUrl;
                                                    }

                                                    //声明 字节数据
                                                    var bytes = Url_To_Byte(Url + imageUrl);
                                                    //声明 图片类型
                                                    var picIdx = book.AddPicture(bytes, PictureType.JPEG);
                                                    // The anchor and picture types are the XSSF ones,
                                                    // matching the .xlsx workbook that GetPathName
                                                    // guarantees for this path.
                                                    IClientAnchor anchor = new XSSFClientAnchor(0, 0, 0, 0, saveCellCount, i + 1, saveCellCount + 1, i + 2);
                                                    var pic = (XSSFPicture)patriarch.CreatePicture(anchor, picIdx);
                                                }

                                            }
                                            catch (Exception ex)
                                            {
                                                Logger.Log(LogLevel.Error, "处理图片错误 val:" + val, ex);
                                            }

                                        }
                                    }
                                    else
                                    {


                                        // The last-row flag tells GetCellValue to produce a
                                        // summary value for this column rather than format val.
                                        var cellval = GetCellValue(val, column, ConfigID, (i == rowCount && LastOne), items, table, i, table.Columns[IdList[j]], showFooter);
                                        if (!string.IsNullOrEmpty(cellval))
                                        {
                                            ICell cell = headRow.CreateCell(saveCellCount);
                                            cell.SetCellValue(cellval);
                                        }
                                    }
                                    // The cell index advances even when no cell was created for an
                                    // empty value, so later columns keep their position.
                                    saveCellCount++;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            throw ex;

                        }

                    }
                }

                // File.OpenWrite writes from the start of any existing file. Each call gets a
                // fresh GUID folder, so the path is new here.
                using (FileStream stream = File.OpenWrite(Outpath))
                {
                    book.Write(stream);
                    stream.Close();
                }
                book = null;
                return "SUCCESS";
            }
            catch (Exception ex)
            {

                Logger.Log(LogLevel.Error, "转换Excel失败", ex);
                // Returning the exception text makes Export see a result other than "SUCCESS",
                // stop, and return "".
                return ex.ToString();
            }


        }

        /// <summary>
        /// Turns one raw cell string into display text. It applies, in order: the column's
        /// ReplaceText, the summary row, the empty value, stripping of encoded carriage returns,
        /// zero blanking, price masking for two ConfigIDs, and finally formatting by TypeName. An
        /// empty return makes the caller skip creating the cell.
        /// </summary>
        public string GetCellValue(string val, ColumnsInfo column, string ConfigID, bool IfSummary, SummaryItemCollection items, DataTable table, int i, DataColumn tablecol, bool showFooter)
        {

            // ReplaceText overrides every other rule, including on the total row. There it appears
            // only when showFooter is set.
            if (!string.IsNullOrEmpty(column.ReplaceText))
            {
                if (IfSummary && !showFooter)
                {
                    return "";
                }
                return column.ReplaceText;
            }

            SummaryItem item;
            // On the total row, the summary item is looked up by column name without regard to
            // case. Its value is shown as-is, without type formatting, and only when showFooter is
            // true.
            if (IfSummary)
            {
                item = items.Where(s => s.DataField.ToLower() == tablecol.ColumnName.ToLower()).FirstOrDefault();
                if (item != null && item.Value != null && showFooter)
                {
                    //合计
                    return item.Value.ToString();
                }
                else
                {
                    return "";
                }
            }

            decimal number;
            DateTime dt;

            string type1 = column.TypeName;
            string format = column.Format;

            // Empty data cells stay empty for every type, so no branch below ever parses an empty
            // string.
            if (string.IsNullOrEmpty(val)) return "";

            bool dispalyEmptyForZero = column.DisplayEmptyForZero;

            // Removes carriage-return character references in both their plain and HTML-encoded
            // forms before the value is parsed or displayed.
            if (val.Contains("&amp;#x0D;"))
            {
                val = val.Replace("&amp;#x0D;", "");
            }
            if (val.Contains("&#x0D;"))
            {
                val = val.Replace("&#x0D;", "");
            }
            try
            {
                // With DisplayEmptyForZero, any value parsing as zero (e.g. "0.00") becomes empty.
                // A parse failure leaves val unchanged, and the formatting branches below then
                // treat the emptied value as blank.
                if (dispalyEmptyForZero && decimal.Parse(val) == 0)
                {
                    val = "";
                }
            }
            catch
            { }

            // For these two ConfigIDs, money columns are replaced by "****" when the row's
            // billtype is in one of two lists and the matching LimitSetting flag is false. The row
            // must then have a billtype column, or the lookup throws and fails the whole file.
            if (ConfigID == "389")
            {
                var columnname = column.Id.ToLower();
                if (columnname == "totalmoney" || columnname == "mtotalmoney")
                {
                    string[] types1 = new string[] { "34", "6", "145", "17", "21", "57", "144", "146", "147", "157", "161", "173", "174", "187", "188", "201", "202", "9", "14"
                        , "400", "401", "16", "23", "703", "704", "705", "706", "802", "803", "807", "711", "712", "809", "810" };
                    string[] types2 = new string[] { "11", "45", "160", "305", "215" };

                    if (!LimitSetting.LIMIT_CHECKCOSTPRICE && types1.Contains(table.Rows[i]["billtype"].ToString()))
                    {
                        val = "****";
                    }
                    if (!LimitSetting.LIMIT_CHECKSALEPRICE && types2.Contains(table.Rows[i]["billtype"].ToString()))
                    {
                        val = "****";
                    }
                }
            }
            else if (ConfigID == "390")
            {
                var columnname = column.Id.ToLower();
                if (columnname == "totalmoney" || columnname == "ntotalmoney" || columnname == "naftermolingmoney" || columnname == "aftermolingmoney")
                {
                    string[] types1 = new string[] { "34", "6", "145", "17", "21", "57", "144", "146", "147", "157", "161", "173", "174", "187", "188", "201", "202", "9", "14"
                        , "400", "401", "23", "16", "703", "704", "705", "706", "802", "803", "807", "711", "712", "809", "810" };
                    string[] types2 = new string[] { "11", "45", "160", "305", "215" };

                    if (!LimitSetting.LIMIT_CHECKCOSTPRICE && types1.Contains(table.Rows[i]["billtype"].ToString()))
                    {
                        val = "****";
                    }
                    if (!LimitSetting.LIMIT_CHECKSALEPRICE && types2.Contains(table.Rows[i]["billtype"].ToString()))
                    {
                        val = "****";
                    }
                }
            }

            // A masked value skips all type formatting, so numeric parsing never sees "****".
            if (val == "****")
            {
                return val;
            }

            // Each numeric type rounds through DigitConfigSetting.FormaDigit with its own
            // DigitType and then applies the column's Format through FormatColumn. From percentage
            // onward, parse failures are logged and the raw value is returned. The date-pattern
            // types instead reformat the parsed date using TypeName itself as the pattern.
            if (type1.ToLower() == "price")
            {
                //价格
                string pri = val != "" ? FormatColumn(format, DigitConfigSetting.FormaDigit(Convert.ToDecimal(val), TelriDor.DigitType.Price)) : "";
                return pri;
            }
            else if (type1 == "yyyy-MM")
            {
                //日期格式
                var time = val != "" ? Convert.ToDateTime(val).ToString(type1) : "";
                return time;
            }
            else if (type1 == "yyyy-MM-dd")
            {
                //日期格式
                var time = val != "" ? Convert.ToDateTime(val).ToString(type1) : "";
                return time;
            }
            else if (type1 == "yyyy-MM-dd HH:mm:ss")
            {
                var time = val != "" ? Convert.ToDateTime(val).ToString(type1) : "";
                return time;
            }
            else if (type1 == "HH:mm:ss")
            {
                var time = val != "" ? Convert.ToDateTime(val).ToString(type1) : "";
                return time;
            }
            else if (type1 == "HH:mm")
            {
                var time = val != "" ? Convert.ToDateTime(val).ToString(type1) : "";
                return time;
            }
            else if (type1.ToLower() == "percentage")
            {
                try
                {
                    //百分比
                    string pri = val != "" ? FormatColumn(format, DigitConfigSetting.FormaDigit(Convert.ToDecimal(val), TelriDor.DigitType.Percentage)) : "";
                    return pri;
                }
                catch (Exception ex)
                {
                    Logger.Log(LogLevel.Error, "处理percentage错误 val:" + val, ex);
                    return val;
                }
            }
            else if (type1.ToLower() == "total")
            {
                try
                {
                    //合计
                    string pri = val != "" ? FormatColumn(format, DigitConfigSetting.FormaDigit(Convert.ToDecimal(val), TelriDor.DigitType.Total)) : "";
                    return pri;
                }
                catch (Exception ex)
                {
                    Logger.Log(LogLevel.Error, "处理total错误 val:" + val, ex);
                    return val;
                }
            }
            else if (type1.ToLower() == "qty")
            {
                try
                {
                    //数量
                    string pri = val != "" ? FormatColumn(format, DigitConfigSetting.FormaDigit(Convert.ToDecimal(val), TelriDor.DigitType.Qty)) : "";
                    return pri;
                }
                catch (Exception ex)
                {
                    Logger.Log(LogLevel.Error, "处理qty错误 val:" + val, ex);
                    return val;
                }
            }
            else if (type1.ToLower() == "discount")
            {
                try
                {
                    string pri = val != "" ? FormatColumn(format, DigitConfigSetting.FormaDigit(Convert.ToDecimal(val), TelriDor.DigitType.Discount)) : "";
                    return pri;
                }
                catch (Exception ex)
                {
                    Logger.Log(LogLevel.Error, "处理discount错误 val:" + val, ex);
                    return val;
                }
            }
            else if (type1.ToLower() == "tax")
            {
                try
                {
                    string pri = val != "" ? FormatColumn(format, DigitConfigSetting.FormaDigit(Convert.ToDecimal(val), TelriDor.DigitType.Tax)) : "";
                    return pri;
                }
                catch (Exception ex)
                {
                    Logger.Log(LogLevel.Error, "处理tax错误 val:" + val, ex);
                    return val;
                }
            }
            else if (type1.ToLower() == "exchangerate")
            {
                try
                {
                    string pri = val != "" ? FormatColumn(format, DigitConfigSetting.FormaDigit(Convert.ToDecimal(val), TelriDor.DigitType.ExchangeRate)) : "";
                    return pri;
                }
                catch (Exception ex)
                {
                    Logger.Log(LogLevel.Error, "处理exchangerate错误 val:" + val, ex);
                    return val;
                }
            }
            else if (type1.ToLower() == "translaterate")
            {
                try
                {
                    string pri = val != "" ? FormatColumn(format, DigitConfigSetting.FormaDigit(Convert.ToDecimal(val), TelriDor.DigitType.TranslateRate)) : "";
                    return pri;
                }
                catch (Exception ex)
                {
                    Logger.Log(LogLevel.Error, "处理translaterate错误 val:" + val, ex);
                    return val;
                }
            }
            else if (type1 == "CheckBox")
            {
                bool f;
                var b = bool.TryParse(val, out f);
                // True is shown as a check mark, and false or anything unparseable as blank.
                // Besides "true"/"false" in any case, "1" and "0" are accepted.
                if (val == "1")
                {
                    f = true;
                    b = true;
                }
                else if (val == "0")
                {
                    b = true;
                    f = false;
                }

                if (b)
                {
                    if (f)
                    {
                        return "√";
                    }
                    else
                    {
                        return "";
                    }
                }
                else
                {
                    return "";
                }


            }
            else if (type1 == "DropDown")
            {
                var items1 = column.DropDownItems;
                if (items1 != null)
                {
                    // Shows the item Text whose Value equals val. Boolean text is also matched
                    // against "1"/"0" items, so "True" finds the item with Value "1". With no
                    // match, the raw value is shown.
                    var dropItem = items1.Find(t => t.Value == val || (t.Value == "1" && val == "True") || (t.Value == "0" && val == "False"));
                    if (dropItem != null)
                    {
                        return dropItem.Text;

                    }
                    else
                    {
                        return val;

                    }
                }
                else
                {
                    return val;
                }


            }
            else if (type1 == "SwitchButton")
            {
                try
                {
                    var switchitem = column.SwitchText;
                    if (!string.IsNullOrEmpty(switchitem)
                        && !string.IsNullOrEmpty(val))
                    {
                        var arrays = switchitem.Split(',');
                        // SwitchText is a comma list indexed by the numeric value. For example,
                        // "Off,On" with val "1" gives "On". A bad index or non-number is logged
                        // and yields "", and an empty SwitchText falls through to the final empty
                        // return.
                        return arrays[int.Parse(val)];
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(LogLevel.Error, "处理SwitchButton错误 val:" + val, ex);
                    return "";
                }
            }
            else if (type1 == "Number" && decimal.TryParse(val, out number))
            {
                // Trailing fractional zeros and a dangling point are trimmed before formatting, so
                // "12.500" becomes "12.5" and "3.000" becomes "3".
                string numVal = number.ToString();
                if (numVal.Contains("."))
                {
                    numVal = numVal.TrimEnd(new char[] { '0' }).TrimEnd(new char[] { '.' });
                }
                numVal = FormatColumn(format, numVal);

                return numVal;

            }
            else if (type1 == "Date" && DateTime.TryParse(val, out dt))
            {
                //日期格式
                if (val.Length == 10)
                {
                    // The length of the original string picks the output pattern: 10 characters
                    // give a date, 7 year-month, 4 a year, and more than 10 a full date-time. Any
                    // other length falls through and returns "".
                    return dt.ToString("yyyy-MM-dd");
                }
                else if (val.Length == 7)
                {
                    return dt.ToString("yyyy-MM");
                }
                else if (val.Length == 4)
                {
                    return dt.ToString("yyyy");
                }
                else if (val.Length > 10)
                {
                    return dt.ToString("yyyy-MM-dd HH:mm:ss");
                }
            }
            else
            {
                // Every other type passes text through unchanged, except the exact strings
                // "True"/"False", which become the two fixed yes/no labels.
                if (val == "False" || val == "True")
                {
                    if (val == "True")
                    {
                        return "是";
                    }
                    else
                    {
                        return "否";
                    }
                }
                else
                {
                    return val;
                }
            }
            // Reached only by the Date, SwitchButton and Number branches when they produce
            // nothing. A Number that fails to parse skips its branch and ends up in the final else
            // instead.
            return "";
        }

        /// <summary>
        /// Stacks every grid on one sheet. OuterRowNumber is the next free sheet row and carries
        /// over from one grid to the next, while RowNumber keeps counting across grids. Grids with
        /// no rows are skipped without leaving blank rows.
        /// </summary>
        public string DataTableToExcel(List<GridInfo> tables, string Outpath, List<MultiGridInfo> infos, List<SummaryItemCollection> sumitems, string Url, int RowNumber)
        {
            // Always true, so each grid gets its own total row after its data.
            bool LastOne = true;
            try
            {
                //文件扩展名
                var sheetIndex = 0;
                IWorkbook book = null;
                string ext = @Outpath.Trim().Substring(Outpath.Length - 5);
                if (ext.Contains(".xlsx")) { book = new SXSSFWorkbook(100); }
                else if (ext.Contains(".xls")) { book = new HSSFWorkbook(); }
                else { Outpath = Outpath.Trim() + ".xls"; book = new HSSFWorkbook(); }

                sheetIndex++;
                // Starts at 0, so the first grid's header row is sheet row 0. Its data rows
                // follow, then the next grid's header.
                var OuterRowNumber = 0;
                //创建临时表工作簿
                ISheet oSheet = book.CreateSheet("sheet" + sheetIndex);
                foreach (var info in infos)
                {
                    List<ColumnsInfo> CunInfo = info.CunInfo;

                    DataTable table = tables[infos.IndexOf(info)].table;
                    SummaryItemCollection items = sumitems[infos.IndexOf(info)];



                    if (table != null && table.Rows.Count > 0)
                    {
                        int rowCount = table.Rows.Count;

                        //创建缓存行对象
                        IRow headRow = oSheet.CreateRow(OuterRowNumber++);
                        // A header row is created even when showHeader is false. It stays empty
                        // apart from the row-number label, so each grid still starts with one
                        // leading row.
                        var IdList = CunInfo.Select(s => s.Id).ToList();


                        int saveCellCount = 0;

                        if (table.Columns.Contains("rownum"))
                        {
                            headRow.CreateCell(saveCellCount).SetCellValue("行号");
                            saveCellCount++;
                        }

                        if (info.showHeader)
                        {
                            for (int j = 0; j < IdList.Count; j++)
                            {
                                if (table.Columns.Contains(IdList[j]))
                                {
                                    ICell cell = headRow.CreateCell(saveCellCount);
                                    var name = CunInfo.Where(s => s.Id.ToLower() == table.Columns[IdList[j]].ColumnName.ToLower()).FirstOrDefault().Name;
                                    cell.SetCellValue(name);

                                    saveCellCount++;
                                }

                            }
                        }

                        // For grids of 2 and 3 rows, sheet rows 0..3 hold grid one (header, two
                        // data rows, total) and rows 4..8 hold grid two.
                        var length = LastOne ? rowCount + 1 : rowCount;
                        for (int i = 0; i < length; i++)
                        {
                            headRow = oSheet.CreateRow(OuterRowNumber++);
                            saveCellCount = 0;

                            if (table.Columns.Contains("rownum"))
                            {
                                ICell cell = headRow.CreateCell(saveCellCount);
                                if (i == rowCount && LastOne)
                                {
                                    cell.SetCellValue("合计");
                                }
                                else
                                {
                                    cell.SetCellValue(RowNumber);
                                }

                                // RowNumber is not reset per grid. The second grid's first data
                                // row continues from where the first grid stopped, counting its
                                // total row too.
                                RowNumber++;
                                saveCellCount++;
                            }


                            for (int j = 0; j < IdList.Count; j++)
                            {
                                if (table.Columns.Contains(IdList[j]))
                                {
                                    var columnOne = CunInfo.Where(s => s.Id.ToLower() == table.Columns[IdList[j]].ColumnName.ToLower()).FirstOrDefault();
                                    var val = "";
                                    if (!(i == rowCount && LastOne))
                                    {
                                        val = table.Rows[i][IdList[j]].ToString();
                                    }

                                    if (columnOne.TypeName == "Image")
                                    {
                                        {
                                            try
                                            {
                                                var imageUrl = val;
                                                if (!string.IsNullOrEmpty(imageUrl))
                                                {
                                                    if (!imageUrl.StartsWith("/"))
                                                    {
                                                        imageUrl = "/" + imageUrl;
                                                    }

                                                    //声明 字节数据
                                                    var bytes = Url_To_Byte(Url + imageUrl);
                                                    //声明 图片类型
                                                    var picIdx = book.AddPicture(bytes, PictureType.JPEG);
                                                    var patriarch = oSheet.CreateDrawingPatriarch();
                                                    // OuterRowNumber was already incremented for this
                                                    // row, so the row just created is OuterRowNumber-1.
                                                    IClientAnchor anchor = patriarch.CreateAnchor(0, 0, 0, 0, saveCellCount, OuterRowNumber - 1, saveCellCount + 1, OuterRowNumber);
                                                    patriarch.CreatePicture(anchor, picIdx);
                                                }

                                            }
                                            catch (Exception ex)
                                            {
                                                Logger.Log(LogLevel.Error, "处理图片错误 val:" + val, ex);
                                            }

                                        }
                                    }
                                    else
                                    {


                                        // ConfigID "0" matches neither masking branch, so
                                        // multi-grid exports never mask prices.
                                        var cellval = GetCellValue(val, columnOne, "0", (i == rowCount && LastOne), items, table, i, table.Columns[IdList[j]], info.showFooter);
                                        if (!string.IsNullOrEmpty(cellval))
                                        {
                                            ICell cell = headRow.CreateCell(saveCellCount);
                                            cell.SetCellValue(cellval);
                                        }
                                    }
                                    saveCellCount++;
                                }
                            }
                        }
                    }
                }
                using (FileStream stream = File.OpenWrite(Outpath))
                {
                    book.Write(stream);
                    stream.Close();
                }
                book = null;
                return "SUCCESS";
            }
            catch (Exception ex)
            {

                Logger.Log(LogLevel.Error, "转换Excel失败", ex);
                return ex.ToString();
            }


        }

        /// <summary>
        /// Writes an already computed summary value straight into a cell. It uses the same numeric
        /// type rules as GetCellValue, but has no date, checkbox or dropdown handling. "****" is
        /// written unchanged.
        /// </summary>
        public void FormatSummaryCell(string type, string format, object val, ICell cell)
        {
            if (val.ToString() == "****")
            {
                cell.SetCellValue(val.ToString());
                return;
            }

            decimal number;

            if (type.ToLower() == "price")
            {
                //价格
                string pri = val.ToString() != "" ? FormatColumn(format, DigitConfigSetting.FormaDigit(Convert.ToDecimal(val), TelriDor.DigitType.Price)) : "";
                cell.SetCellValue(pri);
            }

            else if (type.ToLower() == "percentage")
            {
                //百分比
                string pri = val.ToString() != "" ? FormatColumn(format, DigitConfigSetting.FormaDigit(Convert.ToDecimal(val), TelriDor.DigitType.Percentage)) : "";
                cell.SetCellValue(pri);
            }
            else if (type.ToLower() == "total")
            {
                //合计
                string pri = val.ToString() != "" ? FormatColumn(format, DigitConfigSetting.FormaDigit(Convert.ToDecimal(val), TelriDor.DigitType.Total)) : "";
                cell.SetCellValue(pri);
            }
            else if (type.ToLower() == "qty")
            {
                //数量
                string pri = val.ToString() != "" ? FormatColumn(format, DigitConfigSetting.FormaDigit(Convert.ToDecimal(val), TelriDor.DigitType.Qty)) : "";
                cell.SetCellValue(pri);
            }
            else if (type.ToLower() == "discount")
            {
                string pri = val.ToString() != "" ? FormatColumn(format, DigitConfigSetting.FormaDigit(Convert.ToDecimal(val), TelriDor.DigitType.Discount)) : "";
                cell.SetCellValue(pri);
            }
            else if (type.ToLower() == "tax")
            {
                string pri = val.ToString() != "" ? FormatColumn(format, DigitConfigSetting.FormaDigit(Convert.ToDecimal(val), TelriDor.DigitType.Tax)) : "";
                cell.SetCellValue(pri);
            }
            else if (type.ToLower() == "exchangerate")
            {
                string pri = val.ToString() != "" ? FormatColumn(format, DigitConfigSetting.FormaDigit(Convert.ToDecimal(val), TelriDor.DigitType.ExchangeRate)) : "";
                cell.SetCellValue(pri);
            }
            else if (type.ToLower() == "translaterate")
            {
                string pri = val.ToString() != "" ? FormatColumn(format, DigitConfigSetting.FormaDigit(Convert.ToDecimal(val), TelriDor.DigitType.TranslateRate)) : "";
                cell.SetCellValue(pri);
            }
            else if (type == "Number" && decimal.TryParse(val.ToString(), out number))
            {
                // Same trimming as GetCellValue, e.g. "7.250" becomes "7.25".
                string numVal = number.ToString();
                if (numVal.Contains("."))
                {
                    numVal = numVal.TrimEnd(new char[] { '0' }).TrimEnd(new char[] { '.' });
                }
                numVal = FormatColumn(format, numVal);

                cell.SetCellValue(numVal);

            }
            else
            {
                cell.SetCellValue(val.ToString());
            }
        }

        /// <summary>
        /// Downloads the resource at the URL with a GET request and returns the whole body as
        /// bytes. "&amp;amp;" is first turned back into "&amp;" so an HTML-encoded query string
        /// still works.
        /// </summary>
        public byte[] Url_To_Byte(string filePath)
        {
            filePath = filePath.Replace("&amp;", "&");
            var fileSize = 0;

            System.Net.HttpWebRequest req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(filePath);
            using (System.IO.Stream stream = req.GetResponse().GetResponseStream())

            using (MemoryStream msI = new MemoryStream())
            {

                //创建一个文件的缓冲区  

                int streamLength = 0;

                //读取第一个文件流  
                byte[] buff = new byte[1024];
                //将第一个文件读取到内存流中  
                int currentLength = stream.Read(buff, 0, 1024);
                // Copies the response in 1024-byte reads until Read returns 0. streamLength ends
                // up as the total body length used for the final ReadBytes.
                while (currentLength > 0)
                {
                    streamLength += currentLength;
                    msI.Write(buff, 0, currentLength);
                    currentLength = stream.Read(buff, 0, 1024);
                }


                fileSize = streamLength;
                msI.Position = 0;
                using (BinaryReader br = new BinaryReader(msI))
                {
                    byte[] onebys = br.ReadBytes(fileSize);
                    return onebys;
                }
            }
        }

        //带压缩的截图函数
        public byte[] GetImageThumb(Stream fileStream)
        {
            // Decodes the stream and returns that decoded image re-encoded as PNG bytes.
            using (Image image = Image.FromStream(fileStream))
            {
                double ratio = 0;
                int x = 0, y = 0;
                var imageSize = image.Size;

                //计算等比缩放值
                if ((image.Width / Convert.ToDouble(imageSize.Width)) > image.Height / Convert.ToDouble(imageSize.Height))
                {
                    ratio = Convert.ToDouble(image.Width) / Convert.ToDouble(imageSize.Width);
                }
                else
                {
                    ratio = Convert.ToDouble(image.Height) / Convert.ToDouble(imageSize.Height);
                }

                Size newSize = new Size(imageSize.Width, imageSize.Height);

                Bitmap b = new Bitmap(imageSize.Width, imageSize.Height);

                x = (imageSize.Width - newSize.Width) / 2;
                y = (imageSize.Height - newSize.Height);

                Graphics g = Graphics.FromImage(b);

                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;//平滑处理模式
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                Rectangle rectangle = new Rectangle(x, y, newSize.Width, newSize.Height);

                g.DrawImage(image, rectangle, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel);

                using (var ms = new MemoryStream())
                {

                    image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    return ms.ToArray();
                }
            }
        }

        //带压缩的截图函数
        private byte[] CompressionImage(Stream fileStream, long quality)
        {
            // Re-encodes the image with the encoder for its own format, at the given quality.
            // Because the quality parameter takes effect for JPEG, the result size depends on the
            // input format.
            using (Image image = System.Drawing.Image.FromStream(fileStream))
            {

                using (var bmp = new Bitmap(image))
                {
                    ImageCodecInfo myImageCodecInfo;

                    // GetEncoder returns null when no codec matches the format GUID.
                    myImageCodecInfo = GetEncoder(image.RawFormat);
                    var myEncoder = Encoder.Quality;
                    EncoderParameters myEncoderParameters = new EncoderParameters(1);

                    //压缩质量
                    EncoderParameter myEncoderParameter = new EncoderParameter(myEncoder, quality);
                    myEncoderParameters.Param[0] = myEncoderParameter;
                    using (var ms = new MemoryStream())
                    {
                        bmp.Save(ms, myImageCodecInfo, myEncoderParameters);
                        myEncoderParameters.Dispose();
                        myEncoderParameter.Dispose();
                        return ms.ToArray();
                    }
                }
            }
        }
        /// <summary>
        /// Compresses a picture to about Target KB as JPEG. It returns null when the input is
        /// larger than 20 MB, already smaller than Target KB (e.g. 200 KB is 204,800 bytes), or
        /// cannot be decoded. A null result tells ZipImages to leave the stored picture alone.
        /// </summary>
        public byte[] ZipImageByte(Stream fileStream, int Target)
        {
            try
            {
                using (Image image = Image.FromStream(fileStream))
                {
                    //处理文件后缀为PNG的图片，避免透明部分变成黑色
                    if (fileStream.Length > 1024 * 1024 * 20 || fileStream.Length < Target * 1024)
                    {
                        return null;
                    }

                    // JPEG has no transparency, so a PNG is first drawn onto a white canvas.
                    // Without this, transparent areas would come out dark.
                    if (image.RawFormat.Guid == ImageFormat.Png.Guid)
                    {
                        using (Bitmap bitmap = new Bitmap(image.Width, image.Height))
                        {
                            bitmap.SetResolution(image.HorizontalResolution, image.VerticalResolution);

                            using (Graphics graphics = Graphics.FromImage(bitmap))
                            {
                                graphics.Clear(Color.White);//注释这行图片会带有背景色
                                graphics.DrawImageUnscaled(image, 0, 0);
                            }
                            Image pngZipImage = ZipImage(bitmap, ImageFormat.Jpeg, Target, fileStream.Length);
                            return Image2Byte(pngZipImage);
                        }
                    }

                    Image zipImage = ZipImage(image, ImageFormat.Jpeg, Target, fileStream.Length);
                    return Image2Byte(zipImage);
                }

            }
            catch (Exception e)
            {
                // Any decode or encode error yields null, the same signal as "no compression
                // needed".
                return null;
            }
        }

        /// <summary>
        /// Always encodes as JPEG, whatever format the image came from. A null image gives null.
        /// </summary>
        public byte[] Image2Byte(Image img)
        {
            if (img == null)
                return null;
            MemoryStream ms = new MemoryStream();
            img.Save(ms, ImageFormat.Jpeg);
            byte[] picByte = new byte[ms.Length];
            ms.Position = 0;
            ms.Read(picByte, 0, picByte.Length);
            ms.Close();
            return picByte;
        }
        /// <summary>
        /// jpg格式压缩到指定大小，Image对象与要压缩的大小必须是已知的
        /// </summary>
        /// <param name="img">目标图片对象</param>
        /// <param name="format">目标图片的格式</param>
        /// <param name="targetLen">压缩到目标大小，以KB为单位</param>
        /// <param name="srcLen">原图片大小</param>
        /// <returns>Image</returns>
        public Image ZipImage(Image img, ImageFormat format, long targetLen, long srcLen = 0L)
        {
            // Searches for a JPEG quality whose output falls between targetLen−10 KB and
            // targetLen. Sizes are measured by encoding into a memory stream. srcLen, when given,
            // avoids one extra encode, and the returned Image is decoded from the last encoding.
            MemoryStream sw = new MemoryStream();
            // A zero srcLen is measured by encoding once in the requested format.
            if (srcLen == 0)
            {
                img.Save(sw, format);
                srcLen = sw.Length;
            }

            targetLen = targetLen * 1024;
            // When the target is larger than the source, the image is only re-encoded once in the
            // requested format at default settings, with no quality search.
            if (targetLen > srcLen)
            {
                sw.SetLength(0);
                sw.Position = 0;
                img.Save(sw, format);
                img = Image.FromStream(sw);
                return img;
            }
            long cutLen = targetLen - 1024 * 10; //先减十K吧

            //第一次压缩概算
            long rec = (long)Math.Floor(100.0 * targetLen / srcLen);
            //指定要压缩的参数
            EncoderParameters parameters = new EncoderParameters(1);
            ImageCodecInfo formatInfo = null;
            //格式，固定jpeg
            formatInfo = GetEncoder(ImageFormat.Jpeg);
            // The quality lies between rec, the source-to-target size ratio as a percentage, and
            // 100, starting at the midpoint. With srcLen 1,000,000 and targetLen 200 KB (204,800
            // bytes), rec = floor(20.48) = 20 and the first try is quality 60.
            long curLoQ = rec, high = 100L, commCur = (curLoQ + high) / 2;
            //图片质量从最低-最高开始，利用二分法找出一个合格的压缩质量出来，压缩计算的CPU开销相对IO开销低得多，而且图片越小开销越小
            while (true)
            {

                parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, commCur);
                sw.SetLength(0L);
                sw.Position = 0L;
                //压缩
                img.Save(sw, formatInfo, parameters);
                // Stops on a size inside the window, or once the bounds meet. The last encoding
                // stays in sw and becomes the result.
                if ((sw.Length >= cutLen && sw.Length <= targetLen) || curLoQ >= high)
                {
                    break;
                }
                // Output too small raises the lower bound, and too large lowers the upper bound.
                // If 60 yields 300,000 bytes, high becomes 60 and the next try is 40. If 40 then
                // yields 150,000, curLoQ becomes 40 and the next try is 50.
                if (sw.Length < cutLen)
                {
                    curLoQ = commCur;
                }
                else
                {
                    high = commCur;
                }
                long tmp = (curLoQ + high) / 2;
                // Integer midpoints eventually repeat. At that point the search ends with the last
                // encoding, even if it lies outside the window.
                if (tmp == commCur)
                {
                    break;//再也压缩不动了
                }
                else
                {
                    commCur = tmp;
                }
            }
            // The returned Image reads from sw, so sw must stay open while the image is in use.
            img = Image.FromStream(sw);
            return img;
        }

        /// <summary>
        /// Compresses every picture not yet marked as compressed in every table listed in
        /// Bas_PictureTable. Pictures that ZipImageByte rejects stay marked 0 and are tried again
        /// on the next run. Any exception ends the run with Code "Error" and its message.
        /// </summary>
        [WebMethod]
        public ResultOutput ZipImages()
        {
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // Each row names a picture table; names are inserted into SQL only after
                    // QuoteName.
                    var Tables = context.Query<string>("select tablename from Bas_PictureTable");

                    if (Tables == null)
                    {
                        return new ResultOutput { Code = "Failed", Msg = "没有可压缩的图片！" };
                    }

                    foreach (var tablename in Tables)
                    {
                        // quotedName is the bracketed identifier for the ALTER and query text.
                        // literalName additionally doubles single quotes so the same name can sit
                        // inside the N'…' string given to OBJECT_ID.
                        var quotedName = QuoteName(tablename);
                        var literalName = quotedName.Replace("'", "''");
                        // Adds a non-null IsZip bit column defaulting to 0 when the table lacks
                        // one. Existing rows therefore start as uncompressed, and the query below
                        // can filter on it.
                        var sql = $@"IF NOT EXISTS(SELECT TOP 1 1 FROM SysColumns WHERE ID=OBJECT_ID(N'dbo.{literalName}',N'U') AND Name='IsZip')
                            BEGIN
	                            ALTER TABLE dbo.{quotedName}
	                            ADD IsZip BIT NOT NULL DEFAULT (0) 	
                            END";
                        context.ExecuteScalar<int>(sql, null);
                        // Only picid and uptime are loaded here. The blob is fetched one row at a
                        // time below, which keeps memory to a single picture.
                        var list = context.Query<Pic>($"select picid,uptime from {quotedName} where IsZip = 0 ").ToList();

                        if (list != null && list.Count > 0)
                        {
                            foreach (var data in list)
                            {
                                // One parameter set per picture. It gains @pic and then @length as
                                // the updates run, and both statements read @picid from it.
                                var parameters = new SqlDbParameters();
                                int pic = data.PicID;
                                DateTime uptime = data.UpTime;

                                parameters.Add("@picid", pic);
                                parameters.Add("@uptime", uptime);
                                // The picture is matched by both picid and uptime, as listed in
                                // the first query.
                                var datapic = context.ExecuteFirstRowSQL($"select pic from {quotedName} where picid = @picid and uptime = @uptime", parameters);
                                if (datapic != null)
                                {
                                    using (var stream = new MemoryStream((byte[])datapic[0]))
                                    {
                                        //图片压缩
                                        var bytes = ZipImageByte(stream, 200);
                                        // The compressed bytes replace the blob and set IsZip to
                                        // 1. The new size is then copied to bas_picture for the
                                        // same picid, so both tables agree.
                                        if (bytes != null)
                                        {
                                            parameters.Add("@pic", bytes);
                                            context.Execute($"update {quotedName} set pic = @pic,IsZip = 1 where picid = @picid", parameters);

                                            parameters.Add("@length", bytes.Length);
                                            context.Execute($"update bas_picture set length = @length where picid = @picid",parameters);
                                            
                                        }
                                    }

                                }

                            }
                        }
                    }
                    return new ResultOutput { Code = "Success", Msg = "压缩成功！" };
                }
                catch (Exception ex)
                {
                    return new ResultOutput { Code = "Error", Msg = ex.Message };
                }
            }
        }
        /// <summary>
        /// Same compression as ZipImages, limited to a comma-separated list of picture ids. The ids
        /// are split in SQL by f_split, first to find their tables and then to select their rows.
        /// Rows already compressed are compressed again here, since IsZip is not checked.
        /// </summary>
        public ResultOutput ZipImagesByIds(string picids)
        {
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    var parameters = new SqlDbParameters();
                    parameters.Add("@picids", picids);
                    // Looks up which picture tables hold the requested ids through
                    // bas_picture.tableid.
                    var datanew = context.Query<Pic>($"select picid,tableid,length from bas_picture where picid in (select A from f_split(@picids,','))", parameters);
                    // The table ids are joined into one comma string and passed as a second
                    // parameter in the same set, which the next query splits the same way.
                    parameters.Add("@tableids", string.Join(",",datanew.Select(t=>t.TableID)));

                    var Tables = context.Query<string>("select tablename from Bas_PictureTable where tableid in (select A from f_split(@tableids,','))", parameters);

                    if (Tables == null)
                    {
                        return new ResultOutput { Code = "Failed", Msg = "没有可压缩的图片！" };
                    }

                    foreach (var tablename in Tables)
                    {
                        var quotedName = QuoteName(tablename);
                        var literalName = quotedName.Replace("'", "''");
                        var sql = $@"IF NOT EXISTS(SELECT TOP 1 1 FROM SysColumns WHERE ID=OBJECT_ID(N'dbo.{literalName}',N'U') AND Name='IsZip')
                            BEGIN
	                            ALTER TABLE dbo.{quotedName}
	                            ADD IsZip BIT NOT NULL DEFAULT (0) 	
                            END";
                        context.ExecuteScalar<int>(sql, null);

                        // This query reuses the parameter set holding @picids, so only the
                        // requested pictures are selected from each table.
                        var list = context.Query<Pic>(
                            $"select picid,uptime from {quotedName} where picid in (select A from f_split(@picids,','))"
                            , parameters).ToList();

                        if (list != null && list.Count > 0)
                        {
                            foreach (var data in list)
                            {
                                // A separate parameter set per picture keeps @pic/@length from
                                // piling up in the shared set used for the table queries.
                                var picParameters = new SqlDbParameters();
                                int pic = data.PicID;
                                DateTime uptime = data.UpTime;

                                picParameters.Add("@picid", pic);
                                picParameters.Add("@uptime", uptime);
                                var datapic = context.ExecuteFirstRowSQL($"select pic from {quotedName} where picid = @picid and uptime = @uptime", picParameters);
                                if (datapic != null)
                                {
                                    using (var stream = new MemoryStream((byte[])datapic[0]))
                                    {
                                        //图片压缩
                                        var bytes = ZipImageByte(stream, 200);
                                        if (bytes != null)
                                        {
                                            picParameters.Add("@pic", bytes);
                                            context.Execute($"update {quotedName} set pic = @pic,IsZip = 1 where picid = @picid", picParameters);

                                            picParameters.Add("@length", bytes.Length);
                                            context.Execute($"update bas_picture set length = @length where picid = @picid ", picParameters);
                                        }
                                    }

                                }

                            }
                        }
                    }

                    return new ResultOutput { Code = "Success", Msg = "压缩成功！" };
                }
                catch (Exception ex)
                {
                    return new ResultOutput { Code = "Error", Msg = ex.Message };
                }
            }
        }

        /// <summary>
        /// Wraps a name in square brackets and doubles any closing bracket, so "a]b" becomes
        /// "[a]]b]". Null becomes "[]".
        /// </summary>
        private static string QuoteName(string name)
        {
            return "[" + (name ?? "").Replace("]", "]]") + "]";
        }

        /// <summary>
        /// 获得image类的解码器.
        /// </summary>
        /// <param name="format">要获得解码器的image对象.</param>
        /// <returns></returns>
        private static ImageCodecInfo GetEncoder(ImageFormat format)
        {
            // Looks the format up among the installed decoders by format GUID. It returns null
            // when none matches, so the Save calls that use the result depend on the format being
            // installed.
            var codecs = ImageCodecInfo.GetImageDecoders();
            foreach (var codec in codecs)
            {
                if (codec.FormatID == format.Guid)
                {
                    return codec;
                }
            }
            return null;
        }





        /// <summary>
        /// Returns the full path {app root}/UpFiles/Imports/excel/{_RandomId}/{FileName}.xlsx,
        /// creating the folder if needed. The .xlsx extension is fixed, which decides the workbook
        /// type in DataTableToExcel.
        /// </summary>
        public string GetPathName(string FileName, string _RandomId)
        {
            var hzm = FileName;
            string FileUrl = hzm;
            //映射
            string filePath = HttpContext.Current.Server.MapPath(WebUtils.AppRootPath);

            //生成的本地路径
            filePath = Path.Combine(filePath, string.Format("UpFiles/Imports/excel/{0}", _RandomId));
            // All files of one export share the GUID folder, which is what CreateZip later
            // archives.
            if (!System.IO.Directory.Exists(filePath))
            {
                System.IO.Directory.CreateDirectory(filePath);//如果不存在，创建一个文件夹
            }

            //文件名(含后缀)
            string fileRealName = $"{FileUrl}.xlsx";
            //本地合成一个实际物理地址
            return CombineInFolder(filePath, fileRealName);

        }

        /// <summary>
        /// Combines folder and fileName into a full path and requires the result to stay inside the
        /// folder. A name like "..\\x" resolves outside it and throws ArgumentException, which the
        /// export methods catch and turn into "".
        /// </summary>
        private static string CombineInFolder(string folder, string fileName)
        {
            // Trimming and re-adding one separator gives a uniform prefix. This makes sure
            // "C:\a\b" does not also match "C:\a\bc".
            var basePath = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(Path.Combine(basePath, fileName));
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("文件名无效", nameof(fileName));
            }
            return fullPath;
        }

        /// <summary>
        /// Splits a table into chunks of rowsNum rows, each chunk a structural clone. A table that
        /// fits in one chunk is returned itself rather than copied. For example, 250 rows with
        /// rowsNum 100 give 3 tables of 100, 100 and 50.
        /// </summary>
        public static DataSet SplitDataTable(DataTable orgTable, int rowsNum)
        {
            DataSet dataSet = new DataSet();
            // A non-positive chunk size or an empty table yields a set holding just the original
            // table.
            if (rowsNum <= 0 || orgTable.Rows.Count <= 0)
            {
                dataSet.Tables.Add(orgTable);
                return dataSet;
            }
            //获取总页数
            int totalTableCount = Convert.ToInt32(Math.Ceiling(orgTable.Rows.Count * 1.0 / rowsNum));
            //获取总页数 最后一页的数量
            int lastTableRows = orgTable.Rows.Count % rowsNum;
            if (totalTableCount == 1)
            {
                //如果一页就能显示 返回原表
                dataSet.Tables.Add(orgTable);
            }
            else
            {
                for (int tbNo = 0; tbNo < totalTableCount; tbNo++)
                {
                    //复制表结构
                    DataTable dt = orgTable.Clone();
                    //每页的数量
                    int row_Num;
                    if (tbNo != totalTableCount - 1)
                    {
                        row_Num = rowsNum;
                    }
                    else
                    {
                        // An exact multiple, e.g. 300 rows of 100, gives remainder 0, so the last
                        // chunk is a full 100 rows.
                        row_Num = lastTableRows > 0 ? lastTableRows : rowsNum;
                    }
                    //复制数据
                    for (int j = 0; j < row_Num; j++)
                    {

                        // Chunk tbNo starts at source row tbNo*rowsNum. ImportRow copies each row,
                        // so the chunks are independent of the source table.
                        DataRow dr = orgTable.Rows[(tbNo * rowsNum) + j];
                        dt.ImportRow(dr);
                    }
                    dataSet.Tables.Add(dt);
                }
            }

            return dataSet;
        }


        /// <summary>
        /// Applies the column Format: empty or "normal" returns the text unchanged, "millimeter"
        /// adds thousands separators, "up" gives numerals for quantities, and "up_account" gives
        /// numerals for amounts. Any other format is treated as a currency prefix through
        /// GetAccount. Every branch except the first two parses val as a double.
        /// </summary>
        public string FormatColumn(string format, string val)
        {
            if (string.IsNullOrEmpty(format))
            {
                return val.ToString();
            }
            else
            {
                if (format == "millimeter")
                    return GetMillimeter(Convert.ToDouble(val));
                else if (format == "up")
                    return GetQtyUp(Convert.ToDouble(val));
                else if (format == "normal")
                    return val;
                else if (format == "up_account")
                    return GetUp(Convert.ToDouble(val));
                else
                    return GetAccount(format, Convert.ToDouble(val));
            }

        }

        /// <summary>
        /// The prefix is the part of format after the first '_', with "$" when that part is empty.
        /// For example, format "x_" with 1234.5 gives "$1,234.5". A format without '_' throws.
        /// </summary>
        public string GetAccount(string format, double val)
        {
            var t = GetMillimeter(val);
            if (t == "") return t;
            return ((format.Split('_')[1] == "") ? "$" : format.Split('_')[1]) + t;
        }
        /// <summary>
        /// Values below 1 in magnitude are returned as plain ToString. Otherwise the integer part
        /// is grouped with thousands separators and the fraction is appended unchanged: 1234567.89
        /// gives "1,234,567.89", -1234.5 gives "-1,234.5".
        /// </summary>
        public string GetMillimeter(double val)
        {
            if (Math.Abs(val) < 1)
                return val.ToString();
            else
            {
                // Splits on '.', which assumes the current culture prints a point as the decimal
                // separator.
                string[] T = val.ToString().Split('.');
                string k = "";
                if (T.Length > 1)
                {
                    k = "." + T[1];
                }
                return double.Parse(T[0]).ToString("###,###") + k;
            }
        }


        /// <summary>
        /// Spells an amount in the uppercase numerals from the tables below, using four-digit
        /// groups with unit words and up to eight fractional places with their own units. Whole
        /// amounts end with the completion mark. For example, 1002.5 gives 壹仟零贰元伍角.
        /// </summary>
        public string GetUp(double value)
        {
            string[] strNum = new string[] { "零", "壹", "贰", "叁", "肆", "伍", "陆", "柒", "捌", "玖" };
            string[] strunit = new string[] { "", "拾", "佰", "仟" };
            string[] strdiv = new string[] { "", "万", "亿", "兆" };
            string[] strarr = new string[] { "角", "分", "毫", "厘", "丝", "微丝", "忽", "微" };
            string sCompleted = "整";
            string sBigWeiUnit = "元";

            double MaxValue = 999999999999999.99;
            string res = "";

            // Values at or above the limit return "". Zero returns the zero digit, the unit and
            // the completion mark.
            if (value >= MaxValue)
            {

                return "";
            }
            else if (value == 0)
            {
                res = strNum[0] + sBigWeiUnit + sCompleted;
                return res;
            }

            string left, right, strvalue = value.ToString();
            if (strvalue.IndexOf(".") == -1)
            {
                left = strvalue;
                right = "";
            }
            else
            {
                string[] strparam = strvalue.Split('.');
                left = strparam[0];
                // The fraction is cut to eight digits, one per entry of strarr.
                right = strparam[1].Substring(0, strparam[1].Length > 8 ? 8 : strparam[1].Length);
            }

            // Negative values get a prefix and the integer part is made positive. The fraction
            // string was already taken without a sign.
            if (value < 0)
            {
                res += "负";
                left = Math.Abs(long.Parse(left)).ToString();
            }
            if (long.Parse(left) > 0)
            {
                int nZero = 0;
                // Walks the integer digits from the left. m is the power of ten of the digit, k
                // its four-digit group, and y its place within the group.
                for (int i = 0, len = left.Length; i < len; i++)
                {
                    string num = left.Substring(i, 1);
                    int m = len - i - 1;      //参考位置
                    int k = m / 4;            //可以把整数分为多少个4：组
                    int y = m % 4;            //如果不能整除4，余数是多少

                    if (num == "0")
                    {
                        nZero++;
                    }
                    else
                    {
                        // A run of zeros before a nonzero digit becomes one zero digit. For 1002,
                        // after the thousands digit, the two zeros collapse into one zero before
                        // 贰.
                        if (nZero > 0)
                        {
                            res += strNum[0];
                        }
                        nZero = 0;
                        res = res + strNum[int.Parse(num)] + strunit[y];
                    }

                    // A group unit is written at the end of each four-digit group unless all four
                    // digits were zero. For 100000000, this gives 壹亿元整, with no empty group unit
                    // in between.
                    if (y == 0 && nZero < 4)
                    {
                        res += strdiv[k];

                    }
                }
                res += sBigWeiUnit;
            }
            // Each nonzero fractional digit is written with the unit for its place, and zero
            // digits are dropped. For 0.5, the integer part is skipped entirely, giving just 伍角.
            if (right != "")
            {
                for (int i = 0, len = right.Length; i < len; i++)
                {
                    string num = right.Substring(i, 1);
                    if (num != "0")
                    {
                        res = res + strNum[int.Parse(num)] + strarr[i];
                    }
                }
            }

            // An empty result gets the zero form. A whole amount with no fraction gets the
            // completion mark appended.
            if (res == "")
            {
                res = res + strNum[0] + sBigWeiUnit + sCompleted;
            }

            else if (right == "")
            {
                res = res + sCompleted;
            }

            return res;

        }


        /// <summary>
        /// Spells a quantity with the same digit and group rules as GetUp, but without currency
        /// units. The fraction follows a point marker with each digit read individually, zeros
        /// included: 12.05 gives 壹拾贰点零伍, 0.5 gives 零点伍, 0 gives 零.
        /// </summary>
        public string GetQtyUp(double value)
        {
            string[] strNum = new string[] { "零", "壹", "贰", "叁", "肆", "伍", "陆", "柒", "捌", "玖" };
            string[] strunit = new string[] { "", "拾", "佰", "仟" };
            string[] strdiv = new string[] { "", "万", "亿", "兆" };

            double MaxValue = 999999999999999.99;
            string res = "";

            if (value >= MaxValue)
            {

                return "";
            }
            else if (value == 0)
            {
                res = strNum[0];
                return res;
            }

            string left, right, strvalue = value.ToString();
            if (strvalue.IndexOf(".") == -1)
            {
                left = strvalue;
                right = "";
            }
            else
            {
                string[] strparam = strvalue.Split('.');
                left = strparam[0];
                right = strparam[1].Substring(0, strparam[1].Length > 8 ? 8 : strparam[1].Length);
            }

            if (value < 0)
            {
                res += "负";
                left = Math.Abs(long.Parse(left)).ToString();
            }
            if (long.Parse(left) > 0)
            {
                int nZero = 0;
                for (int i = 0, len = left.Length; i < len; i++)
                {
                    string num = left.Substring(i, 1);
                    int m = len - i - 1;      //参考位置
                    int k = m / 4;            //可以把整数分为多少个4：组
                    int y = m % 4;            //如果不能整除4，余数是多少

                    if (num == "0")
                    {
                        nZero++;
                    }
                    else
                    {
                        if (nZero > 0)
                        {
                            res += strNum[0];
                        }
                        nZero = 0;
                        res = res + strNum[int.Parse(num)] + strunit[y];
                    }

                    if (y == 0 && nZero < 4)
                    {
                        res += strdiv[k];
                    }
                }
            }
            // An integer part of zero contributes a single zero digit before the fraction.
            if (long.Parse(left) == 0)
            {
                res += strNum[0];
            }
            if (right != "")
            {
                for (int i = 0, len = right.Length; i < len; i++)
                {
                    string num = right.Substring(i, 1);
                    // The point marker is written once, before the first fractional digit.
                    if (i == 0)
                    {
                        res += "点";
                    }
                    res += strNum[int.Parse(num)];
                }
            }
            return res;
        }

        /// <summary>
        /// Totals print and export counts from PrintInfo and records them through
        /// AnyInsertPrintRecord. Exports stop counting when ExcelPrintCount is 0, and nothing is
        /// written when the total is not positive. Errors are logged and never reach the export
        /// caller.
        /// </summary>
        public void InsertPrintRecord(PrintInfo pars)
        {
            try
            {
                var clientParams = pars.ClientParams ?? new HashObject();


                // Note that this sets ExportTimes on the caller's PrintInfo object itself.
                if (TelriDor.Web.Config.UserConfigSetting.ExcelPrintCount == 0)
                {
                    pars.ExportTimes = 0;
                }

                // For example, PrintTimes 0 and ExportTimes 1 give one record, unless export
                // counting is off, which gives none.
                int recordCount = pars.PrintTimes + pars.ExportTimes;
                if (recordCount <= 0)
                    return;

                AnyInsertPrintRecord(clientParams, recordCount);
            }
            catch (Exception ex)
            {
                IocInstance.Log.Error("PrinterWebHandlerProvider.Printing执行Bill_PrintRecord插入时异常,", ex);
            }
        }
        /// <summary>
        /// Reads bill fields from clientParams, each with a default when missing, and inserts one
        /// Bill_PrintRecord row with the current user's eid, the time and the client IP. For
        /// non-admins, a Bill_AddPrintCountRecord row is also inserted when GetAddPrintCountRecord
        /// reports a positive count.
        /// </summary>
        public void AnyInsertPrintRecord(IHashObject clientParams, int recordCount)
        {
            try
            {
                //单据类型
                int billtype = clientParams.GetValue<int>("billtype", -1);
                //单据编号
                long billnumberid = clientParams.GetValue<int>("billnumberid", -1);
                //单据状态
                int billstate = clientParams.GetValue<int>("billstate", 0);
                //单据编号
                string billcode = clientParams.GetValue<string>("billcode", "");
                //打印类型
                var printType = clientParams.GetValue<int>("printtype", 0);

                var manage = new PrintRunnerServices();
                int PrintCount = 0;
                if (!SessionManager.IsAdmin && billtype > 0)
                {
                    if (printType > 0)
                    {
                        var count = UserConfigSetting.PrintLicenceNum;
                    }
                    else
                    {
                        var count = UserConfigSetting.BillFullPrintCount(billtype);
                    }
                    // Only non-admin users with a positive billtype query the added-print count.
                    // For everyone else, PrintCount stays 0 and the second insert is skipped.
                    PrintCount = manage.GetAddPrintCountRecord(billnumberid, billtype, printType);
                }

                using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var parameters = new SqlDbParameters();
                    var sql = @"INSERT INTO Bill_PrintRecord (BillType,BillNumberId,eid,PrintTime,Ip,PrintCount,billstate,BillCode,PrintType) VALUES(@BillType,@BillNumberId,@eid,@PrintTime,@Ip,@PrintCount,@billstate,@BillCode,@PrintType)";

                    // The second statement is appended to the same batch so both inserts run in
                    // one Execute. It stores the negation of the @PrintCount parameter, which
                    // holds recordCount; the local PrintCount only decides whether it runs.
                    if (!SessionManager.IsAdmin && PrintCount > 0)
                    {
                        sql += @"  INSERT INTO Bill_AddPrintCountRecord(BillType,BillNumberId,eid,AddPrintCount,PrintType) VALUES(@BillType,@BillNumberId,@eid,-@PrintCount,@PrintType)";
                    }
                    parameters.Add("@BillType", billtype);
                    parameters.Add("@BillNumberId", billnumberid);
                    parameters.Add("@eid", SessionManager.EID);
                    parameters.Add("@PrintTime", DateTime.Now);
                    // Holds recordCount, the combined print and export count from
                    // InsertPrintRecord.
                    parameters.Add("@PrintCount", recordCount);
                    parameters.Add("@Ip", GetIP());
                    parameters.Add("@billstate", billstate);
                    parameters.Add("@BillCode", billcode);
                    parameters.Add("@PrintType", printType);

                    context.Execute(sql, parameters);
                }
            }
            catch (Exception ex)
            {
                IocInstance.Log.Error("PrinterWebHandlerProvider.Printing执行Bill_PrintRecord插入时异常,", ex);
            }
        }
        /// <summary>
        /// Returns the client IPv4 address for the print record. It falls back to the first
        /// non-loopback IPv4 address of this server, and returns null if there is none, or an empty
        /// string outside a request.
        /// </summary>
        private string GetIP()
        {
            if (HttpContext.Current == null) return string.Empty;

            var request = HttpContext.Current.Request;
            if (request == null)
            {
                return string.Empty;
            }

            // The forwarded header is tried first, then the socket address, then UserHostAddress.
            // Only the first non-empty one is checked against the pattern.
            var ip = request.ServerVariables.Get("HTTP_X_FORWARDED_FOR");
            if (string.IsNullOrEmpty(ip))
                ip = request.ServerVariables.Get("REMOTE_ADDR");
            if (string.IsNullOrEmpty(ip))
                ip = request.UserHostAddress;

            var pattern = "^((2[0-4]\\d|25[0-5]|[01]?\\d\\d?)\\.){3}(2[0-4]\\d|25[0-5]|[01]?\\d\\d?)$";
            if (!string.IsNullOrEmpty(ip) && Regex.IsMatch(ip, pattern))
            {
                return ip;
            }

            return NetworkInterface.GetAllNetworkInterfaces()
                .Select(p => p.GetIPProperties())
                .SelectMany(p => p.UnicastAddresses)
                .Where(p => p.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(p.Address))
                .FirstOrDefault()
                ?.Address.ToString();
        }

        /// <summary>
        /// Row shape used by the picture queries. Each query fills only the columns it selects
        /// (picid/uptime, or picid/tableid/length), and the other properties keep their defaults.
        /// </summary>
        public class Pic
        {
            public int PicID { get; set; }

            public DateTime UpTime { get; set; }

            public int TableID { get; set; }

            public int Length { get; set; }
        }
    }
}
