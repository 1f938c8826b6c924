using Galbenia.Web.Script;
using TelriDor.Web.Core.Import.Model;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using System;
using System.IO;
using System.Linq;
using Galbenia.Web.Common;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.Common.Dto.PrePrice;
using static TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList;


namespace TelriDor.Web.CoreModules.UI.Tools.Excel
{
    public class ExcelHelper
    {
        /// <summary>
        /// These picture scaling settings are read once per app domain, and a change takes effect
        /// only after a restart.
        /// </summary>
        private static int widthScale = Galbenia.Configuration.AppSettings.GetInt(
            "Galbenia.Export.Pictures.WidthScale", 35);
        private static int heightScale = Galbenia.Configuration.AppSettings.GetInt(
            "Galbenia.Export.Pictures.HeightScale", 20);
        private static int imageCellwidth = Galbenia.Configuration.AppSettings.GetInt(
            "Galbenia.Export.Pictures.ImageCellWidth", 50);
        private static int imageCellHeight = Galbenia.Configuration.AppSettings.GetInt(
            "Galbenia.Export.Pictures.ImageCellHeight", 150);
        #region 获取Excel版本
        /// <summary>
        /// 获取Excel版本
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        protected int GetExcelEdition(string fileName)
        {
            // The edition is taken from the text after the last dot. 0 means neither xls nor xlsx,
            // and CreateWorkBook returns null for 0.
            int edition = 0;
            string[] fileNames = fileName.Split('.');
            int lastIndex = fileNames.Length;

            switch (fileNames[lastIndex - 1].ToLower())
            {
                case "xls":
                    edition = 2003;
                    break;
                case "xlsx":
                    edition = 2007;
                    break;
            }

            return edition;
        }
        #endregion

        #region 创建工作薄
        /// <summary>
        /// 创建工作薄
        /// </summary>
        /// <param name="edition"></param>
        /// <param name="excelFileStream"></param>
        /// <returns></returns>
        protected IWorkbook CreateWorkBook(int edition, Stream excelFileStream = null)
        {
            switch (edition)
            {
                case 2003:
                    if (excelFileStream != null)
                    {
                        return new HSSFWorkbook(excelFileStream);
                    }
                    return new HSSFWorkbook();
                case 2007:
                    if (excelFileStream != null)
                    {
                        return new XSSFWorkbook(excelFileStream);
                    }
                    return new XSSFWorkbook();
                default:
                    break;
            }

            return null;
        }
        #endregion


        #region 获取文件类型
        /// <summary>
        /// 获取文件类型
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        protected int GetExcelType(string fileName)
        {
            // Any name containing ".XLSX" past position 0, in any case, is treated as xlsx.
            // Everything else, including unknown extensions, is opened as xls.
            if (fileName.ToUpper().IndexOf(".xlsx".ToUpper()) > 0)
            {
                return 2007;
            }
            else
            {
                return 2003;
            }
        }
        #endregion

        #region  写入Excel
        public ResultOutput WriteExcel(string sourceFilePath, string newFilePath, int headRowIndex, List<ResultData> errors,
            string sheetName = null, bool isWholeImport = false)
        {
            var result = new ResultOutput();
            try
            {
                if (!System.IO.File.Exists(sourceFilePath))
                {
                    result.Code = "ERROR";
                    result.Msg = "文件不存在";
                    return result;
                }
                //获取文件类型
                int exceltype = this.GetExcelType(sourceFilePath);

                IWorkbook workbook = null;
                // The file is opened read-only with ReadWrite sharing so a file still held open
                // elsewhere can be read. OpenOrCreate only applies if the file vanished after the
                // existence check.
                using (FileStream fs = System.IO.File.Open(sourceFilePath, FileMode.OpenOrCreate,
                    FileAccess.Read, FileShare.ReadWrite))
                {
                    workbook = CreateWorkBook(exceltype, fs);

                    //打开默认的sheet
                    ISheet sheet = null;
                    if (sheetName != null)
                    {
                        sheet = workbook.GetSheet(sheetName);
                        if (sheet == null)
                        {
                            sheet = workbook.GetSheetAt(0);
                        }
                    }
                    else
                    {
                        sheet = workbook.GetSheetAt(0);
                    }

                    if (sheet == null)
                    {
                        result.Code = "ERROR";
                        result.Msg = "Excel中的工作薄不存在";
                        return result;
                    }

                    int finalCellIndex = 0;
                    // Every header row above the data gets a "验证结果" cell after its own last cell.
                    // finalCellIndex keeps the position from the last header row, so data rows
                    // line up with that row.
                    for (int rowIndex = 0; rowIndex < headRowIndex; rowIndex++)
                    {
                        var headRow = sheet.GetRow(rowIndex);
                        var cellNum = headRow.LastCellNum;

                        //添加验证结果列
                        ICellStyle headRowStyle = workbook.CreateCellStyle();
                        IFont headRowFont = workbook.CreateFont();
                        headRowFont.Boldweight = (short)FontBoldWeight.Bold;
                        headRowStyle.SetFont(headRowFont);

                        var headCell = headRow.CreateCell(cellNum);
                        headCell.CellStyle = headRowStyle;
                        headCell.SetCellType(CellType.String);
                        headCell.SetCellValue("验证结果");
                        finalCellIndex = cellNum;
                    }

                    // By default every row through the sheet's last row is checked. A whole import
                    // limits the range to one row per entry in errors.
                    var rowNum = sheet.LastRowNum;
                    if (isWholeImport)
                    {
                        // Example: 3 header rows and 10 errors give rowNum 12, so data rows 3..12
                        // are covered.
                        rowNum = errors.Count + headRowIndex - 1;
                    }

                    //判断填入的值是否有误，如果有误予以提示
                    ICellStyle passStyle = workbook.CreateCellStyle();
                    passStyle.SetFont(workbook.CreateFont());
                    ICellStyle errorStyle = workbook.CreateCellStyle();
                    IFont errorFont = workbook.CreateFont();
                    errorFont.Color = NPOI.HSSF.Util.HSSFColor.Red.Index;
                    errorStyle.SetFont(errorFont);
                    var dataIndex = -1;
                    for (var i = headRowIndex; i <= rowNum; i++)
                    {
                        dataIndex++;
                        var row = sheet.GetRow(i);
                        if (row != null)
                        {
                            ICellStyle rowStyle = passStyle;
                            var value = "验证通过";
                            //写入验证结果
                            var error = errors.FirstOrDefault(item => item.RowID == dataIndex);
                            // A row with no matching error, or with an empty message, is marked as
                            // passed in the default font. Only failing rows are red.
                            if (!string.IsNullOrEmpty(error?.ErrMsg))
                            {
                                value = error.ErrMsg.ToValueOfDefault("");
                                rowStyle = errorStyle;
                            }

                            //验证结果
                            var cell = row.GetCell(finalCellIndex);
                            if (cell == null)
                            {
                                cell = row.CreateCell(finalCellIndex);
                            }
                            cell.CellStyle = rowStyle;
                            cell.SetCellType(CellType.String);
                            cell.SetCellValue(value);
                        }
                    }
                }
                // Create truncates any existing file at newFilePath before the workbook is
                // written.
                using (FileStream fs = File.Create(newFilePath))
                {
                    //向打开的这个工作簿中写数据
                    workbook.Write(fs);
                    //关闭excel
                    fs.Close();
                }
                // workbook is only written after the read stream is closed, which allows
                // newFilePath to equal the source path.
                workbook = null;

                result.ResultData = newFilePath;
                return result;
            }
            catch (Exception ex)
            {
                result.Code = "ERROR";
                result.Msg = ex.Message;
                return result;
            }
        }
        #endregion

        #region 根据参数生成Excel动态表头
        public ResultOutput DynamicPtypeExcel(string sourceFilePath, Galbenia.Web.Script.IHashObject configureobj, Galbenia.Web.Script.IHashObjectList definelist, string newFilePath)
        {
            var result = new ResultOutput();
            try
            {
                if (!System.IO.File.Exists(sourceFilePath))
                {
                    result.Code = "ERROR";
                    result.Msg = "文件不存在";
                    return result;
                }
                //获取文件类型
                int exceltype = this.GetExcelType(sourceFilePath);
                IWorkbook workbook = null;
                using (FileStream fs = System.IO.File.Open(sourceFilePath, FileMode.OpenOrCreate,
                    FileAccess.Read, FileShare.ReadWrite))
                {
                    workbook = CreateWorkBook(exceltype, fs);
                    //打开默认的sheet

                    ISheet sheet = null;
                    sheet = workbook.GetSheetAt(0);

                    if (sheet == null)
                    {
                        result.Code = "ERROR";
                        result.Msg = "Excel中的工作薄不存在";
                        return result;
                    }
                    // Row 0 is the group title row and row 1 the column title row. Every column
                    // lookup below reads row 1.
                    var secondrow = sheet.GetRow(0);
                    var thirdrow = sheet.GetRow(1);
                    //删除批号管理
                    DeleteFreBrand(sheet);
                    int baseunitindex = 0;
                    var productclasscofig = configureobj.GetValue<bool>("productclass");

                    if (!UserConfigSetting.AllowBuyQC && !UserConfigSetting.AllowSelfMadeQC && !UserConfigSetting.AllowSubcontractQC)
                    {
                        //删除改到质检参数
                        baseunitindex = thirdrow.Cells.FindIndex(s => s.StringCellValue == "委外加工默认税率");
                        // When that title is missing, FindIndex gives -1 and the start becomes -3.
                        this.DeleteSheet(sheet, baseunitindex - 2, 2);
                    }

                    //删除商品型号
                    baseunitindex = thirdrow.Cells.FindIndex(s => s.StringCellValue == "基本单位");

                    // The 11 product model columns sit right before "基本单位". They are dropped when
                    // product class is turned off in either the request or the system setting.
                    if (productclasscofig == false || TelriDor.Web.Config.SysDataSetting.ProdcutClassify == "0")
                    {
                        this.DeleteSheet(sheet, baseunitindex - 11, 11);
                    }
                    //重新计算基本单位的索引
                    baseunitindex = thirdrow.Cells.FindIndex(s => s.StringCellValue == "基本单位");
                    //添加红色星星
                    RedBasUnit(workbook, sheet, baseunitindex);

                    var floatunitconfig = configureobj.GetValue<bool>("floatunit");

                    //删除浮动换算率相关
                    if (floatunitconfig == false || !UserConfigSetting.DoubleUnit)
                    {
                        // The two floating conversion columns start three columns after the base
                        // unit.
                        this.DeleteSheet(sheet, baseunitindex + 3, 2);
                    }

                    //创建价格
                    this.CreatePrepriceCell(workbook, sheet, baseunitindex, configureobj);
                    //创建自定义属性
                    this.CreateDefine(workbook, thirdrow, definelist);
                    //创建数据验证
                    CreateCellRange(sheet, productclasscofig && TelriDor.Web.Config.SysDataSetting.ProdcutClassify != "0");
                    //处理合并单元格
                    this.AddMergedRegion(workbook, sheet, productclasscofig == false || TelriDor.Web.Config.SysDataSetting.ProdcutClassify == "0", definelist != null && definelist.Count > 0);
                }
                using (FileStream fs = File.Create(newFilePath))
                {
                    //向打开的这个工作簿中写数据
                    workbook.Write(fs);
                    //关闭excel
                    fs.Close();
                }
                workbook = null;

                result.ResultData = newFilePath;
                return result;
            }
            catch (Exception ex)
            {
                result.Code = "ERROR";
                result.Msg = ex.Message;
                return result;
            }
        }
        #region 批号管理，序列号管理，成本计算，自由项

        private void DeleteFreBrand(ISheet sheet)
        {
            IRow secondrow = sheet.GetRow(1);
            // Columns are scanned right to left, so a deletion only shifts columns that were
            // already checked.
            for (int i = secondrow.LastCellNum - 1; i >= 0; i--)
            {
                var title = secondrow.GetCell(i).ToString().Trim();
                if (!UserConfigSetting.IfUseGoodsNumber && title == "批号管理")
                {
                    // Each deletion removes a single column. continue skips further title checks,
                    // since that title no longer sits at i.
                    this.DeleteSheet(sheet, i, 1);
                    continue;
                }
                if (!UserConfigSetting.mngSerial)
                {
                    if (title == "序列号位数" || title == "强制序列号管理")
                    {
                        this.DeleteSheet(sheet, i, 1);
                        continue;
                    }
                }
                // The costing method column is kept only when Costing equals 4, the same condition
                // that adds its drop-down list.
                if (UserConfigSetting.Costing != 4 && title == "成本算法")
                {
                    this.DeleteSheet(sheet, i, 1);
                    continue;
                }
                if (!UserConfigSetting.IsFreeItem && title == "自由项")
                {
                    this.DeleteSheet(sheet, i, 1);
                    continue;
                }
                if (!UserConfigSetting.UserPtypeBrand && title == "商品品牌")
                {
                    this.DeleteSheet(sheet, i, 1);
                    continue;
                }
                if (!UserConfigSetting.mngcargospace || TelriDor.Web.Core.VersionInfo.IsS9Version())
                {
                    if (title == "指定货位")
                    {
                        this.DeleteSheet(sheet, i, 1);
                        continue;
                    }
                }
            }
        }
        #endregion
        private void AddMergedRegion(IWorkbook workbook, ISheet sheet, bool hasproduct, bool hasdefine)
        {
            try
            {
                var count = sheet.NumMergedRegions;
                var rowone = sheet.GetRow(1);//第二层表头
                var rozero = sheet.GetRow(0);//第一层表头
                var basindex = 0; //基本单位的索引
                var projectnumberindex = 0;//商品内码
                //第一种方式：循环去掉重复合并的单元格，由于单元格删除具有方向性（要么最后一个往前面删除，要么反向删除）
                for (int i = 0; i < rowone.LastCellNum; i++)
                {
                    if (rowone.GetCell(i).ToString() == "存货默认单位")
                    {
                        basindex = i;
                        break;
                    }
                }
                // All existing merges are removed before new ones are built, because column
                // deletions and insertions have moved their bounds.
                for (int i = count - 1; i >= 0; i--)
                {
                    sheet.RemoveMergedRegion(i);
                }

                //商品内码排在单据编码之后
                for (int i = 0; i < rowone.LastCellNum; i++)
                {
                    if (rowone.GetCell(i).ToString() == "销售默认税率")
                    {
                        projectnumberindex = i;
                        break;
                    }
                }
                // The first merge covers columns 0 through "销售默认税率" in title row 0. A missing
                // title leaves the index at 0, and no merge is made.
                if (projectnumberindex > 1)
                {
                    CellRangeAddress region_bm = new CellRangeAddress(0, 0, 0, projectnumberindex);
                    sheet.AddMergedRegion(region_bm);
                }

                if (UserConfigSetting.AllowBuyQC || UserConfigSetting.AllowSelfMadeQC || UserConfigSetting.AllowSubcontractQC)
                {
                    rozero.GetCell(projectnumberindex + 1).SetCellValue("质检参数");
                    CellRangeAddress region_qc = new CellRangeAddress(0, 0, projectnumberindex + 1, projectnumberindex + 2);
                    sheet.AddMergedRegion(region_qc);
                    // The quality check group takes two columns, so the groups after it start two
                    // further right.
                    projectnumberindex += 2;
                }
                // The flag is true when the model columns were removed. Then the unit price group
                // starts right after the previous group.
                if (hasproduct)
                {
                    rozero.GetCell(projectnumberindex + 1).SetCellValue("单位价格信息");
                    // A merge is only added when the range spans more than one column.
                    if (basindex > projectnumberindex + 2)
                    {
                        CellRangeAddress region = new CellRangeAddress(0, 0, projectnumberindex + 1, basindex);
                        sheet.AddMergedRegion(region);
                    }
                }
                else
                {
                    rozero.GetCell(projectnumberindex + 1).SetCellValue("生产管理参数");
                    // Otherwise the 11 production columns form their own group, and the unit price
                    // group starts 12 columns after the previous group.
                    CellRangeAddress region = new CellRangeAddress(0, 0, projectnumberindex + 1, projectnumberindex + 11);
                    sheet.AddMergedRegion(region);
                    rozero.GetCell(projectnumberindex + 12).SetCellValue("单位价格信息");

                    if (basindex > projectnumberindex + 11)
                    {
                        CellRangeAddress region1 = new CellRangeAddress(0, 0, projectnumberindex + 12, basindex);
                        sheet.AddMergedRegion(region1);
                    }
                }
                // Row 0 cells past the last title in row 1 are removed, so row 0 is not wider than
                // row 1 after deletions.
                for (short i = sheet.GetRow(1).LastCellNum; i < sheet.GetRow(0).LastCellNum; i++)
                {
                    rozero.RemoveCell(rozero.GetCell(i));
                }

                if (hasdefine)
                {
                    // Blank styled cells are added to row 0 so the custom attribute group heading
                    // has cells to merge over.
                    for (short i = rozero.LastCellNum; i <= sheet.GetRow(1).LastCellNum; i++)
                    {
                        ICellStyle rowStyle = workbook.CreateCellStyle();
                        var cell = rozero.CreateCell(i);
                        cell.CellStyle = rowStyle;
                        cell.SetCellType(CellType.String);
                        cell.SetCellValue("");
                    }
                    // Custom attributes start right after the "存货默认单位" column.
                    rozero.GetCell(basindex + 1).SetCellValue("自定义属性");
                    if (sheet.GetRow(1).LastCellNum - 1 > basindex + 2)
                    {
                        CellRangeAddress region = new CellRangeAddress(0, 0, basindex + 1, sheet.GetRow(1).LastCellNum - 1);
                        sheet.AddMergedRegion(region);
                    }
                }
            }
            catch (Exception ex)
            {
                // The prefix marks which template step failed. The original exception is lost
                // apart from its message.
                throw new Exception("ddd" + ex.Message);
            }
        }
        //设置下拉项

        private void CreateCellRange(ISheet sheet, bool productclass)
        {
            try
            {
                //先找到要设置下拉框的列

                var thirdrow = sheet.GetRow(1);
                List<int> index = new List<int>();
                int countingsetting = 0;//成本算法
                int servicesetting = 0;//服务商品
                int serialsetting = 0;//强制序列号管理
                int outsetting = 0;//外购
                int selfmadesetting = 0;//自制
                int outfitsetting = 0;//委外
                int Indexsetting = 0;//批号
                for (int i = 0; i < thirdrow.LastCellNum; i++)
                {
                    switch (thirdrow.GetCell(i).ToString().Trim())
                    {
                        case "成本算法":
                            countingsetting = i;
                            break;
                        case "服务商品":
                            servicesetting = i;
                            break;
                        case "强制序列号管理":
                            serialsetting = i;
                            break;
                        case "外购":
                            outsetting = i;
                            break;
                        case "自制":
                            selfmadesetting = i;
                            break;
                        case "委外":
                            outfitsetting = i;
                            break;
                        case "批号管理":
                            Indexsetting = i;
                            break;
                    }
                }
                // The cast requires an xlsx sheet. An xls template fails here and surfaces as the
                // "ccc" error.
                XSSFDataValidationHelper helper = new XSSFDataValidationHelper((XSSFSheet)sheet);
                CellRangeAddressList A = null;
                XSSFDataValidation aa = null;
                //权限，成本记录算法 只在S9显示，台式版没得选 强制也为单个批号
                if (UserConfigSetting.Costing == 4)
                {
                    string[] B;
                    // With product classification off, four costing methods are offered. Otherwise
                    // only the two averaging methods are offered.
                    if (TelriDor.Web.Config.SysDataSetting.ProdcutClassify == "0")
                    {
                        B = new string[] { "移动加权", "全月平均", "先进先出", "手工指定" };
                    }
                    else
                    {
                        B = new string[] { "移动加权", "全月平均" };
                    }
                    XSSFDataValidationConstraint bb = (XSSFDataValidationConstraint)helper.CreateExplicitListConstraint(B);
                    // Validation covers rows 2 to 65535, the data rows below the two title rows. A
                    // title that is not found leaves its index at 0, so the list lands on column
                    // 0.
                    A = new CellRangeAddressList(2, 65535, countingsetting, countingsetting);
                    aa = (XSSFDataValidation)helper.CreateValidation(bb, A);
                    sheet.AddValidationData(aa);
                }
                if (UserConfigSetting.IfUseGoodsNumber)
                {
                    string[] C = { "是" };
                    XSSFDataValidationConstraint bb = (XSSFDataValidationConstraint)helper.CreateExplicitListConstraint(C);
                    A = new CellRangeAddressList(2, 65535, Indexsetting, Indexsetting);
                    aa = (XSSFDataValidation)helper.CreateValidation(bb, A);
                    sheet.AddValidationData(aa);
                }
                if (UserConfigSetting.mngSerial)
                {
                    string[] C = { "是" };
                    XSSFDataValidationConstraint bb = (XSSFDataValidationConstraint)helper.CreateExplicitListConstraint(C);
                    A = new CellRangeAddressList(2, 65535, serialsetting, serialsetting);
                    aa = (XSSFDataValidation)helper.CreateValidation(bb, A);
                    sheet.AddValidationData(aa);
                }

                if (UserConfigSetting.UseServiceProduct)
                {
                    string[] C = { "是" };
                    XSSFDataValidationConstraint bb = (XSSFDataValidationConstraint)helper.CreateExplicitListConstraint(C);
                    A = new CellRangeAddressList(2, 65535, servicesetting, servicesetting);
                    aa = (XSSFDataValidation)helper.CreateValidation(bb, A);
                    sheet.AddValidationData(aa);
                }
                if (productclass)
                {
                    string[] C = { "是" };
                    XSSFDataValidationConstraint bb = (XSSFDataValidationConstraint)helper.CreateExplicitListConstraint(C);
                    CellRangeAddressList A1 = new CellRangeAddressList(2, 65535, outsetting, outsetting);
                    CellRangeAddressList A2 = new CellRangeAddressList(2, 65535, selfmadesetting, selfmadesetting);
                    CellRangeAddressList A3 = new CellRangeAddressList(2, 65535, outfitsetting, outfitsetting);
                    XSSFDataValidation a1 = (XSSFDataValidation)helper.CreateValidation(bb, A1);
                    XSSFDataValidation a2 = (XSSFDataValidation)helper.CreateValidation(bb, A2);
                    XSSFDataValidation a3 = (XSSFDataValidation)helper.CreateValidation(bb, A3);
                    sheet.AddValidationData(a1);
                    sheet.AddValidationData(a2);
                    sheet.AddValidationData(a3);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("ccc" + ex.Message);
            }
        }
        private void CreatePrepriceCell(IWorkbook workbook, ISheet sheet, int baseunitindex, Galbenia.Web.Script.IHashObject configureobj)
        {
            //添加预设价格
            try
            {
                List<PriceNameDto> namelist = new List<PriceNameDto>();
                using (var dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
                {
                    namelist = dbContext.Query<PriceNameDto>("select * from Bas_PriceNameSet").ToList();
                }
                var priceoneorpricetow = sheet.GetRow(1);
                // Without double units only the base unit is generated. Otherwise unit i runs from
                // unitcount down to 0.
                int startadd = TelriDor.Web.Config.UserConfigSetting.DoubleUnit ? configureobj.GetValue<int>("unitcount") : 0;
                // Units and price kinds are processed in reverse because each CreateCell inserts
                // at the same position and pushes earlier inserts right. The final order is the
                // base unit first, then its prices in ascending order.
                for (var i = startadd; i >= 0; i--)
                {
                    var unit = i == 0 ? "基本单位" : $"大单位{i}";
                    if (configureobj.GetValue<bool>("lowsale"))
                    {
                        var name = namelist.FirstOrDefault(t => t.FiledName.ToLower().Contains("lowsale"));
                        this.CreateCell(workbook, priceoneorpricetow, baseunitindex + 3, $"{unit}最低售价");
                    }
                    if (configureobj.GetValue<bool>("refercostprice"))
                    {
                        var name = namelist.FirstOrDefault(t => t.FiledName.ToLower().Contains("refercostprice"));
                        this.CreateCell(workbook, priceoneorpricetow, baseunitindex + 3, $"{unit}参考成本");
                    }
                    if (configureobj.GetValue<bool>("topsale"))
                    {
                        var name = namelist.FirstOrDefault(t => t.FiledName.ToLower().Contains("topsale"));
                        this.CreateCell(workbook, priceoneorpricetow, baseunitindex + 3, $"{unit}最高售价");
                    }
                    if (configureobj.GetValue<bool>("retail"))
                    {
                        var name = namelist.FirstOrDefault(t => t.FiledName.ToLower().Contains("retail"));
                        this.CreateCell(workbook, priceoneorpricetow, baseunitindex + 3, $"{unit}零售价");
                    }
                    for (int j = 10; j >= 1; j--)
                    {
                        var presetsale = $"presetsale{j}";
                        if (configureobj.GetValue<bool>(presetsale))
                        {
                            var name = namelist.FirstOrDefault(t => t.FiledName.ToLower() == $"presaleprice{j}");
                            this.CreateCell(workbook, priceoneorpricetow, baseunitindex + 3, $"{unit}预设售价{j}");
                        }
                    }
                    if (configureobj.GetValue<bool>("topbuy"))
                    {
                        var name = namelist.FirstOrDefault(t => t.FiledName.ToLower().Contains("topbuy"));
                        this.CreateCell(workbook, priceoneorpricetow, baseunitindex + 3, $"{unit}最高进价");
                    }
                    for (int j = 5; j >= 1; j--)
                    {
                        var presetbuy = $"presetbuy{j}";
                        var name = namelist.FirstOrDefault(t => t.FiledName.ToLower() == $"prebuyprice{j}");
                        if (configureobj.GetValue<bool>(presetbuy))
                        {
                            this.CreateCell(workbook, priceoneorpricetow, baseunitindex + 3, $"{unit}预设进价{j}");
                        }
                    }
                    if (i != 0)
                    {
                        this.CreateCell(workbook, priceoneorpricetow, baseunitindex + 3, $"{unit}最低采购量");
                        this.CreateCell(workbook, priceoneorpricetow, baseunitindex + 3, $"{unit}条码");
                        this.CreateCell(workbook, priceoneorpricetow, baseunitindex + 3, $"{unit}换算率");
                        // For larger units, the unit name, conversion rate, barcode and minimum
                        // purchase quantity end up in that order before the unit's prices.
                        this.CreateCell(workbook, priceoneorpricetow, baseunitindex + 3, $"{unit}");
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("aaa" + ex.Message);
            }
        }
        public void CreateDefine(IWorkbook workbook, IRow row, IHashObjectList definelist)
        {
            try
            {
                // Each attribute becomes a bold title at the end of the row. Attributes whose
                // isnullable flag is true are shown in red.
                foreach (var define in definelist)
                {
                    ICellStyle rowStyle = workbook.CreateCellStyle();
                    IFont headRowFont = workbook.CreateFont();
                    headRowFont.Boldweight = (short)FontBoldWeight.Bold;
                    if (define.GetValue<bool>("isnullable"))
                    {
                        headRowFont.Color = NPOI.HSSF.Util.HSSFColor.Red.Index;
                    }
                    rowStyle.SetFont(headRowFont);
                    var cell = row.CreateCell(row.LastCellNum);
                    cell.CellStyle = rowStyle;
                    cell.SetCellType(CellType.String);
                    cell.SetCellValue(define.GetValue<string>("displayname"));
                }
            }
            catch (Exception ex)
            {
                throw new Exception("bbb" + ex.Message);
            }
        }
        /// <summary>
        /// This inserts a title at index by adding an empty cell at the end and shifting the titles
        /// from index onward one step right. The index parameter is zero-based.
        /// </summary>
        public void CreateCell(IWorkbook workbook, IRow row, int index, string column)
        {
            ICellStyle rowStyle = workbook.CreateCellStyle();
            // The "@" text format keeps typed-in codes and prices from being reformatted by Excel.
            rowStyle.DataFormat = HSSFDataFormat.GetBuiltinFormat("@");
            IFont headRowFont = workbook.CreateFont();
            headRowFont.Boldweight = (short)FontBoldWeight.Bold;
            rowStyle.SetFont(headRowFont);
            var cell = row.CreateCell(row.LastCellNum);
            cell.CellStyle = rowStyle;
            cell.SetCellType(CellType.String);
            cell.SetCellValue("");
            for (int i = row.LastCellNum - 1; i > index; i--)
            {
                // row.Cells is positional, so this shift assumes the row has no gaps between
                // cells.
                row.Cells[i].SetCellValue(row.Cells[i - 1].StringCellValue);
            }
            row.Cells[index].SetCellValue(column);
        }

        public void DeleteProductModel(IWorkbook workbook, ISheet sheet, int basunitindex)
        {
            this.DeleteSheet(sheet, basunitindex - 11, 11);
        }
        public void RedBasUnit(IWorkbook workbook, ISheet sheet, int basunitindex)
        {
            var thirdrow = sheet.GetRow(1);
            var redcell = thirdrow.GetCell(basunitindex);
            IFont font = workbook.CreateFont();
            ICellStyle rowStyle = workbook.CreateCellStyle();
            font.Boldweight = (short)FontBoldWeight.Bold;
            font.Color = NPOI.HSSF.Util.HSSFColor.Red.Index;
            rowStyle.SetFont(font);
            redcell.CellStyle = rowStyle;
        }

        //删除列
        private void DeleteSheet(ISheet sheet, int first, int count, int rownum = 1)
        {
            var thread = sheet.GetRow(rownum);
            int max = thread.LastCellNum;
            // A range running past the last cell is rejected instead of removing fewer columns.
            if (first + count > max)
            {
                throw new Exception("数据错误");
            }
            for (int i = first; i < max - count; i++)
            {
                thread.Cells[i].SetCellValue(thread.Cells[i + count].StringCellValue);
                // The column width follows the byte length of the title in the system's default
                // code page, at 256 units per character.
                int length = System.Text.Encoding.Default.GetByteCount(thread.Cells[i + count].StringCellValue);
                //设置新单元格宽度
                sheet.SetColumnWidth(i, length * 256);
            }
            for (int i = 0; i < count; i++)
            {
                thread.RemoveCell(thread.GetCell(max - count + i));
            }
        }
        #endregion

        #region 导出Excel
        /// <summary>
        ///
        /// </summary>
        /// <param name="dataList">内存中的dataTable</param>
        /// <param name="CunInfo">要导出的列</param>
        /// <param name="titleName">标题名</param>
        /// <param name="Url"></param>
        /// <param name="items"></param>
        /// <returns></returns>
        public string Export(System.Data.DataTable dataList, List<ColumnsInfo> CunInfo, string titleName, string Url, SummaryItemCollection items)
        {
            string path = "";
            bool isSuccess = true;
            //导Excel行数
            DataSet ListSplitDateTable = SplitDataTable(dataList, TelriDor.Web.Config.UserConfigSetting.ExportDataCount);

            // This stamp names both the excel and zip subfolders. The hour format is 12-hour, so
            // runs in the same second, or runs twelve hours apart on the same date, share a
            // folder.
            var _RandomId = DateTime.Now.ToString("yyyyMMddhhmmss");

            int index = 1;

            ExcelHelper excelHelper = new ExcelHelper();

            foreach (DataTable dt in ListSplitDateTable.Tables)
            {
                int RowNumber = 1;
                if (ListSplitDateTable.Tables.Count > 1)
                {
                    // The first row number of this chunk continues from the earlier chunks.
                    // Example: with ExportDataCount 1000, chunk 3 starts numbering at 2001. This
                    // matches the chunk sizes SplitDataTable produces.
                    RowNumber = (index == 1) ? (RowNumber) : ((index - 1) * TelriDor.Web.Config.UserConfigSetting.ExportDataCount + 1);
                    path = excelHelper.GetPathName(titleName + index, _RandomId);
                }
                else
                {
                    path = excelHelper.GetPathName(titleName, _RandomId);
                }
                bool LastOne = false;
                // Only the last chunk gets the extra total row, so the totals appear once across
                // all split files.
                if (index == ListSplitDateTable.Tables.Count)
                {
                    LastOne = true;
                }
                var result = excelHelper.DataTableToExcel(dt, path, CunInfo, items, LastOne, Url, RowNumber);
                index++;
                // The first chunk that fails stops the loop, and the method then returns an empty
                // string instead of a path.
                if (result.ToString() != "SUCCESS")
                {
                    isSuccess = false;
                    break;
                }
            }
            //导入结果
            string Results = "";
            if (isSuccess)
            {
                // Several chunks are zipped from the whole excel folder of this run. A single
                // chunk returns the xlsx path directly, which relies on GetPathName always
                // appending ".xlsx".
                if (ListSplitDateTable.Tables.Count > 1)
                {
                    string CompressPath = System.Web.HttpContext.Current.Server.MapPath(Galbenia.Web.Common.WebUtils.AppRootPath);
                    string DestinationZipPath = System.IO.Path.Combine(CompressPath, string.Format("UpFiles/Imports/excel/{0}", _RandomId));
                    string SourceFilePaths = System.IO.Path.Combine(CompressPath, string.Format("UpFiles/Imports/Zip/{0}", _RandomId));
                    if (!System.IO.Directory.Exists(SourceFilePaths))
                    {
                        System.IO.Directory.CreateDirectory(SourceFilePaths);
                    }
                    // The first argument is the folder of generated workbooks and the second is
                    // the zip file. The names are swapped against what they hold, but the order
                    // matches CreateZip.
                    Results = excelHelper.CreateZip(DestinationZipPath, SourceFilePaths + "/" + titleName + ".zip");//path为源文件夹       
                    if (Results == "SUCCESS")
                    {
                        Results = string.Format("UpFiles/Imports/Zip/{0}/", _RandomId) + titleName + ".zip";
                    }
                }
                else
                {
                    Results = string.Format("UpFiles/Imports/excel/{0}/", _RandomId) + titleName + ".xlsx";
                }
            }
            return Results;
        }

        /// <summary>
        /// 单据导出
        /// </summary>
        /// <param name="table">内存中的dataTable</param>
        /// <param name="Outpath">生成的路径并取名</param>
        /// <param name="info">要导出的列</param>
        /// <param name="items"></param>
        /// <param name="LastOne"></param>
        /// <param name="Url"></param>
        /// <param name="RowNumber"></param>
        /// <returns></returns>
        public string DataTableToExcel(System.Data.DataTable table, string Outpath, List<ColumnsInfo> info, SummaryItemCollection items, bool LastOne, string Url, int RowNumber)
        {
            try
            {
                // An empty table or an empty path returns the not-found message without creating a
                // file. The caller treats any result other than "SUCCESS" as failure.
                if (table == null || table.Rows.Count == 0 || String.IsNullOrEmpty(Outpath)) { return "文件不存在"; }
                int index = 0;
                IWorkbook workbook = null;
                // This takes the last 5 characters, which assumes Outpath is at least 5 long.
                // Anything that does not contain ".xlsx" or ".xls" gets ".xls" appended and is
                // written as the older format.
                string excelType = Outpath.Trim().Substring(Outpath.Length - 5);
                if (excelType.Contains(".xlsx"))
                {
                    workbook = new XSSFWorkbook();
                }
                else if (excelType.Contains(".xls"))
                {
                    workbook = new HSSFWorkbook();
                }
                else
                {
                    Outpath = Outpath.Trim() + ".xls";
                    workbook = new HSSFWorkbook();
                }
                index++;
                if (table != null && table.Rows.Count > 0)
                {
                    var sheet = workbook.CreateSheet(String.IsNullOrEmpty(table.TableName) ? "sheet" + index : table.TableName);
                    int totallRowNumber = table.Rows.Count; int totallCellNumber = table.Columns.Count;
                    IRow curRow = sheet.CreateRow(0); int CellIndex = 0;
                    //表头设置

                    List<string> IdList = info.Select(s => s.Id).ToList();
                    if (table.Columns.Contains("rownum"))
                    {
                        curRow.CreateCell(CellIndex).SetCellValue("行号");
                        CellIndex++;
                    }
                    for (int headindex = 0; headindex < IdList.Count; headindex++)
                    {
                        if (table.Columns.Contains(IdList[headindex]))
                        {
                            var row = curRow.CreateCell(CellIndex);
                            // The header text comes from the first ColumnsInfo whose Id matches.
                            // Headers are written only for ids that also exist as table columns,
                            // so header and data columns stay aligned.
                            var Name = info.Where(s => s.Id == table.Columns[IdList[headindex]].ColumnName).FirstOrDefault().Name;
                            row.SetCellValue(Name);
                            CellIndex++;
                        }
                    }
                    // The last chunk writes one row past the data. In that row the rownumber ==
                    // totallRowNumber checks below write "合计" and the summary values instead of
                    // reading table data.
                    int lastindex = LastOne ? totallRowNumber + 1 : totallRowNumber;
                    for (int rownumber = 0; rownumber < lastindex; rownumber++)
                    {
                        curRow = sheet.CreateRow(rownumber + 1);
                        CellIndex = 0;
                        if (table.Columns.Contains("rownum"))
                        {
                            var newrow = curRow.CreateCell(CellIndex);
                            if ((rownumber == totallRowNumber) && LastOne)
                            {
                                newrow.SetCellValue("合计");
                            }
                            else
                            {
                                // The row number column holds a running number that continues
                                // across chunks. It is not read from the "rownum" data column.
                                newrow.SetCellValue(RowNumber);
                            }
                            RowNumber++;
                            CellIndex++;
                        }
                        //遍历内容行
                        for (var cellIndex = 0; cellIndex < IdList.Count; cellIndex++)
                        {
                            if (table.Columns.Contains(IdList[cellIndex]))
                            {
                                var row = curRow.CreateCell(CellIndex);
                                if ((rownumber == totallRowNumber) && LastOne)//最后一行添加合计
                                {
                                    // Only columns that have a summary item get a total. Other
                                    // columns in the total row are left blank.
                                    var sItem = items.Where(s => (s.DataField == table.Columns[IdList[cellIndex]].ColumnName)).FirstOrDefault();
                                    if (sItem != null)
                                    {
                                        var typeName = info.Where(s => s.Id == table.Columns[IdList[cellIndex]].ColumnName).FirstOrDefault().TypeName;
                                        if (typeName == "Price")
                                        {

                                            // The value is rounded through the price precision
                                            // extension and then stored as a number so the sheet
                                            // can sum it. An empty value becomes 0.
                                            double a = sItem.Value.ToString() != "" ? Convert.ToDouble((Convert.ToDecimal(sItem.Value)).ToPrice()) : 0;
                                            row.SetCellValue(a);
                                        }
                                        else if (typeName == "Percentage")
                                        {
                                            double a = sItem.Value.ToString() != "" ? Convert.ToDouble(Convert.ToDecimal(sItem.Value).ToPercentage()) : 0;
                                            row.SetCellValue(a);
                                        }
                                        else if (typeName == "Total")
                                        {
                                            double a = sItem.Value.ToString() != "" ? Convert.ToDouble(Convert.ToDecimal(sItem.Value).ToTotal()) : 0;
                                            row.SetCellValue(a);
                                        }
                                        else if (typeName == "Qty")
                                        {
                                            double a = sItem.Value.ToString() != "" ? Convert.ToDouble(Convert.ToDecimal(sItem.Value).ToQty()) : 0;
                                            row.SetCellValue(a);
                                        }
                                        else
                                        {
                                            row.SetCellValue(sItem.Value.ToString());
                                        }
                                    }
                                    else
                                    {
                                        row.SetCellValue("");
                                    }
                                }
                                else
                                {
                                    //获得类型 看是否是价格 数量等 获得小数点-导 数据库的值
                                    var typeName = info.Where(s => s.Id == table.Columns[IdList[cellIndex]].ColumnName).FirstOrDefault().TypeName;
                                    if (typeName == "Price")
                                    {
                                        var _price = table.Rows[rownumber][IdList[cellIndex]].ToString() != "" ? Convert.ToDouble((Convert.ToDecimal(table.Rows[rownumber][IdList[cellIndex]])).ToPrice()) : 0;
                                        row.SetCellValue(_price);
                                    }
                                    else if (typeName == "yyyy-MM-dd")
                                    {
                                        var _date = table.Rows[rownumber][IdList[cellIndex]].ToString() != "" ? Convert.ToDateTime(table.Rows[rownumber][IdList[cellIndex]]).ToString("yyyy-MM-dd") : "";
                                        row.SetCellValue(_date);
                                    }
                                    else if (typeName == "Percentage")
                                    {
                                        var _price = table.Rows[rownumber][IdList[cellIndex]].ToString() != "" ? Convert.ToDouble(Convert.ToDecimal(table.Rows[rownumber][IdList[cellIndex]]).ToPercentage()) : 0;
                                        row.SetCellValue(_price);

                                    }
                                    else if (typeName == "Total")
                                    {
                                        var _price = table.Rows[rownumber][IdList[cellIndex]].ToString() != "" ? Convert.ToDouble((Convert.ToDecimal(table.Rows[rownumber][IdList[cellIndex]])).ToTotal()) : 0;
                                        row.SetCellValue(_price);
                                    }
                                    else if (typeName == "Qty")
                                    {
                                        // A quantity that cannot be parsed as a decimal is written
                                        // as its raw text instead of failing the whole export.
                                        try
                                        {
                                            var _qty = table.Rows[rownumber][IdList[cellIndex]].ToString() != "" ? Convert.ToDouble((Convert.ToDecimal(table.Rows[rownumber][IdList[cellIndex]])).ToQty()) : 0;
                                            row.SetCellValue(_qty);
                                        }
                                        catch
                                        {
                                            row.SetCellValue(table.Rows[rownumber][IdList[cellIndex]].ToString());
                                        }
                                    }
                                    else
                                    {
                                        //导出图片
                                        if (table.Columns[IdList[cellIndex]].ColumnName == "Ptype_pid_goodsimg" ||
                                            table.Columns[IdList[cellIndex]].ColumnName == "Ptype_pid_goodsimg2" ||
                                            table.Columns[IdList[cellIndex]].ColumnName == "Ptype_pid_goodsimg3" ||
                                            table.Columns[IdList[cellIndex]].ColumnName == "Ptype_pid_goodsimg4" ||
                                            table.Columns[IdList[cellIndex]].ColumnName == "Ptype_pid_goodsimg5")
                                        {
                                            var imageurl = table.Rows[rownumber][IdList[cellIndex]].ToString();

                                            if (!string.IsNullOrEmpty(imageurl))
                                            {
                                                // The image path from the row is appended to the Url
                                                // prefix and fetched over the network, once per
                                                // picture cell. A failed request aborts the whole
                                                // chunk through the outer catch.
                                                byte[] bytes = Url_To_Byte(Url + imageurl);

                                                // Every picture is registered as JPEG, whatever
                                                // bytes come back from the image URL.
                                                int pictureIdx = workbook.AddPicture(bytes, NPOI.SS.UserModel.PictureType.JPEG);

                                                // CreateDrawingPatriarch is called for each picture
                                                // on the same sheet.
                                                IDrawing patriarch = sheet.CreateDrawingPatriarch();

                                                // The anchor spans exactly one cell: column
                                                // CellIndex, data row rownumber+1 (row 0 is the
                                                // header).
                                                IClientAnchor anchor = patriarch.CreateAnchor(0, 0, 0, 0, CellIndex, (rownumber + 1), (CellIndex + 1), (rownumber + 2));

                                                //把图片插到相应的位置

                                                patriarch.CreatePicture(anchor, pictureIdx);
                                            }
                                            else
                                            {
                                                row.SetCellValue(string.Empty);
                                            }
                                        }
                                        else
                                        {
                                            row.SetCellValue(table.Rows[rownumber][IdList[cellIndex]].ToString());
                                        }
                                    }
                                }
                                CellIndex++;
                            }
                        }
                    }
                }

                using (FileStream fs = File.Create(Outpath))
                {
                    //向打开的这个工作簿中写数据
                    workbook.Write(fs);
                    //关闭excel
                    fs.Close();
                }
                workbook = null;
                return "SUCCESS";
            }
            catch (Exception ex)
            {
                // Errors are returned as text rather than thrown, so callers must compare against
                // "SUCCESS".
                return ex.ToString();
            }
        }

        #region 分步导出

        /// <summary>
        /// 傻瓜式导出Excel
        /// </summary>
        /// <returns></returns>
        public string DataTableToExcel(DataTable table, string Outpath, List<ColumnsInfo> info)
        {
            try
            {
                if (table == null || table.Rows.Count == 0 || String.IsNullOrEmpty(Outpath)) { return "文件不存在"; }
                int index = 0;
                IWorkbook workbook = null;
                string excelType = Outpath.Trim().Substring(Outpath.Length - 5);
                if (excelType.Contains(".xlsx"))
                {
                    workbook = new XSSFWorkbook();
                }
                else if (excelType.Contains(".xls"))
                {
                    workbook = new HSSFWorkbook();
                }
                else
                {
                    Outpath = Outpath.Trim() + ".xls";
                    workbook = new HSSFWorkbook();
                }
                index++;
                if (table != null && table.Rows.Count > 0)
                {
                    //设置标头
                    var dataCellStyle = workbook.CreateCellStyle();
                    dataCellStyle.BorderBottom = BorderStyle.Thin;
                    dataCellStyle.BorderTop = BorderStyle.Thin;
                    dataCellStyle.BorderLeft = BorderStyle.Thin;
                    dataCellStyle.BorderRight = BorderStyle.Thin;
                    var headCellStyle = workbook.CreateCellStyle();
                    headCellStyle.BorderBottom = BorderStyle.Thin;
                    headCellStyle.BorderTop = BorderStyle.Thin;
                    headCellStyle.BorderLeft = BorderStyle.Thin;
                    headCellStyle.BorderRight = BorderStyle.Thin;
                    IFont headRowFont = workbook.CreateFont();
                    headRowFont.Boldweight = (short)FontBoldWeight.Bold;
                    headCellStyle.SetFont(headRowFont);

                    var headCellStyle2 = workbook.CreateCellStyle();
                    headCellStyle2.BorderBottom = BorderStyle.Thin;
                    headCellStyle2.BorderTop = BorderStyle.Thin;
                    headCellStyle2.BorderLeft = BorderStyle.Thin;
                    headCellStyle2.BorderRight = BorderStyle.Thin;
                    IFont headRowFont2 = workbook.CreateFont();
                    headRowFont2.Boldweight = (short)FontBoldWeight.Bold;
                    headRowFont2.Color = NPOI.HSSF.Util.HSSFColor.Red.Index;
                    headCellStyle2.SetFont(headRowFont2);

                    var sheet = workbook.CreateSheet(String.IsNullOrEmpty(table.TableName) ? "sheet" + index : table.TableName);
                    int totallRowNumber = table.Rows.Count;
                    IRow curRow = sheet.CreateRow(0);
                    //表头设置
                    int CellIndex = 0;
                    for (int i = 0; i < info.Count; i++)
                    {
                        var onecolumns = info[i];
                        ICell row = curRow.CreateCell(CellIndex);
                        row.SetCellValue(onecolumns.Name);
                        // The "fullname" and "qty" headers are marked in red, the rest in plain
                        // bold.
                        if (info[i].Id == "fullname" || info[i].Id == "qty")
                        {
                            row.CellStyle = headCellStyle2;
                        }
                        else
                        {
                            row.CellStyle = headCellStyle;
                        }
                        CellIndex++;
                    }

                    for (int rownumber = 0; rownumber < totallRowNumber; rownumber++)
                    {
                        curRow = sheet.CreateRow(rownumber + 1);
                        CellIndex = 0;
                        //遍历内容行
                        for (var cellIndex = 0; cellIndex < info.Count; cellIndex++)
                        {
                            // Cells use the loop index directly, so every ColumnsInfo gets a
                            // column whether or not the table has it. This keeps data aligned with
                            // the header row.
                            var row = curRow.CreateCell(cellIndex);
                            var onerowdata = table.Rows[rownumber];
                            row.CellStyle = dataCellStyle;
                            // Column ids are looked up in lower case. A blank value, or an id with
                            // no lower-case column of that name, leaves a bordered empty cell.
                            if (table.Columns.Contains(info[cellIndex].Id.ToLower()) && onerowdata[info[cellIndex].Id.ToLower()].ToString() != "")
                            {
                                if (info[cellIndex].Id.ToLower() == "qty" || info[cellIndex].Id.ToLower() == "floatqty")
                                {
                                    // Quantities are written as text after rounding to quantity
                                    // precision, not as numbers.
                                    row.SetCellValue(Convert.ToDecimal(table.Rows[rownumber][info[cellIndex].Id.ToLower()]).ToQty().ToString());
                                }
                                else
                                {
                                    row.SetCellValue(table.Rows[rownumber][info[cellIndex].Id.ToLower()].ToString());
                                }
                            }
                        }
                    }
                }
                using (FileStream fs = File.Create(Outpath))
                {
                    //向打开的这个工作簿中写数据
                    workbook.Write(fs);
                    //关闭excel
                    fs.Close();
                }
                workbook = null;
                return "SUCCESS";
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
        }
        #endregion 
        /// <summary>
        /// 压缩生成的文件
        /// </summary>
        /// <param name="sourceFilePath">源文件夹路径(相对应用根目录的路径+绝对路径)</param>
        /// <param name="destinationZipFilePath">目标zip文件路径(相对应用根目录的路径+绝对路径)</param>
        /// <returns></returns>
        public string CreateZip(string sourceFilePath, String destinationZipFilePath)
        {
            ResultOutput output = new ResultOutput();

            if (String.IsNullOrEmpty(sourceFilePath) || String.IsNullOrEmpty(destinationZipFilePath))
            {
                return "文件不存在";
            }

            // A trailing separator is added so the root prefix used for entry names ends at a
            // folder boundary.
            if (sourceFilePath[sourceFilePath.Length - 1] != Path.DirectorySeparatorChar)
                sourceFilePath += Path.DirectorySeparatorChar;

            ICSharpCode.SharpZipLib.Zip.ZipOutputStream zipStream = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(File.Create(destinationZipFilePath));

            // Level 6 is the middle of SharpZipLib's 0 to 9 range.
            zipStream.SetLevel(6); // 压缩质量和压缩速度的平衡点

            CreateZipFiles(sourceFilePath, zipStream, sourceFilePath);

            zipStream.Finish();

            zipStream.Close();

            return "SUCCESS";
        }

        /// <summary>
        /// 压缩生成的文件
        /// </summary>
        /// <param name="sourceFilePath">源文件夹路径(相对应用根目录的路径+绝对路径)</param>
        /// <param name="zipStream">zip压缩文件流</param>
        /// <param name="staticFile">为了得到压缩文件的相对路径</param>
        private static void CreateZipFiles(string sourceFilePath, ICSharpCode.SharpZipLib.Zip.ZipOutputStream zipStream, string staticFile)
        {
            ICSharpCode.SharpZipLib.Checksum.Crc32 crc32 = new ICSharpCode.SharpZipLib.Checksum.Crc32();

            foreach (string file in Directory.GetFileSystemEntries(sourceFilePath))
            {
                if (Directory.Exists(file))
                {
                    CreateZipFiles(file, zipStream, staticFile);
                }
                else // 否则直接压缩文件
                {
                    //打开压缩文件
                    FileStream fileStream = File.OpenRead(file);

                    // The whole file is read into memory so the CRC and size can be set on the
                    // entry before its data is written.
                    byte[] buffer = new byte[fileStream.Length];
                    fileStream.Read(buffer, 0, buffer.Length);
                    // The entry name is the path after the last backslash of the root folder, so
                    // files in subfolders keep their relative path. This assumes Windows
                    // separators.
                    ICSharpCode.SharpZipLib.Zip.ZipEntry entry = new ICSharpCode.SharpZipLib.Zip.ZipEntry(file.Substring(staticFile.LastIndexOf("\\") + 1));

                    entry.DateTime = DateTime.Now;
                    entry.Size = fileStream.Length;

                    fileStream.Close();

                    crc32.Reset();
                    crc32.Update(buffer);

                    entry.Crc = crc32.Value;
                    zipStream.PutNextEntry(entry);

                    zipStream.Write(buffer, 0, buffer.Length);
                }
            }
        }

        /// <summary>
        /// 解压zip文件
        /// </summary>
        /// <param name="file">A代表文件</param>
        /// <param name="dir">B代表文件夹</param>
        /// <returns></returns>
        public static bool UnpackZip(String file, String dir)
        {
            //file代表文件,dir代表文件夹
            try
            {
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir); //需引用命名空间using System.IO;
                }
                // The base path always ends with a separator, so a sibling folder sharing the same
                // name prefix does not pass the StartsWith check.
                string baseDir = Path.GetFullPath(dir);
                if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    baseDir += Path.DirectorySeparatorChar;
                }
                ICSharpCode.SharpZipLib.Zip.ZipInputStream s = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(File.OpenRead(file));
                ICSharpCode.SharpZipLib.Zip.ZipEntry theEntry;
                while ((theEntry = s.GetNextEntry()) != null)
                {
                    // The full path is normalised before the prefix check so that relative
                    // segments in the entry name are resolved first.
                    string targetPath = Path.GetFullPath(Path.Combine(dir, theEntry.Name));
                    // An entry whose resolved path falls outside the target folder, for example
                    // through "..", is skipped and not written.
                    if (!targetPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    string directoryName = Path.GetDirectoryName(theEntry.Name);
                    string fileName = Path.GetFileName(theEntry.Name);
                    if (directoryName != String.Empty)
                    {
                        Directory.CreateDirectory(Path.Combine(dir, directoryName));
                    }
                    if (fileName != String.Empty)
                    {
                        FileStream streamWriter = File.Create(Path.Combine(dir, directoryName, fileName));
                        int size = 2048;
                        byte[] data = new byte[2048];
                        // The entry is copied in 2048-byte blocks until Read returns 0, which
                        // marks the end of the current entry.
                        while (true)
                        {
                            size = s.Read(data, 0, data.Length);
                            if (size > 0)
                            {
                                streamWriter.Write(data, 0, size);
                            }
                            else
                            {
                                break;
                            }
                        }
                        streamWriter.Close();
                    }
                }
                s.Close();
                return true;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// 拆分DataTable
        /// </summary>
        /// <param name="orgTable">内存表Table</param>
        /// <param name="rowsNum">每个DataTable的行数（最后一个表可能会小于rowsNum）</param>
        /// <returns></returns>
        public static DataSet SplitDataTable(DataTable orgTable, int rowsNum)
        {
            DataSet resultTables = new DataSet();
            // A non-positive page size or an empty table returns the source table itself, not a
            // copy, as the only table in the set.
            if (rowsNum <= 0 || orgTable.Rows.Count <= 0)
            {
                resultTables.Tables.Add(orgTable);
                return resultTables;
            }
            //计算总页数
            int totalPages = Convert.ToInt32(Math.Ceiling(orgTable.Rows.Count * 1.0 / rowsNum));
            //判断余数
            int numberOfDataForLastPage = orgTable.Rows.Count % rowsNum;

            // A single page reuses the source table itself, so the caller sees the same DataTable
            // instance.
            if (totalPages == 1)
            {
                resultTables.Tables.Add(orgTable);
            }
            else
            {
                //分页取数据
                for (int i = 0; i < totalPages; i++)
                {
                    //克隆DataTable结构
                    DataTable myDT = orgTable.Clone();
                    int numberOfRow;
                    if (i != totalPages - 1)
                        numberOfRow = rowsNum;
                    else
                        numberOfRow = numberOfDataForLastPage > 0 ? numberOfDataForLastPage : rowsNum;

                    for (int j = 0; j < numberOfRow; j++)
                    {
                        // Row i*rowsNum+j in the source table. Example: 2500 rows, rowsNum 1000
                        // gives 3 tables; the last one copies rows 2000..2499 (remainder 500).
                        DataRow theRow = orgTable.Rows[i * rowsNum + j];
                        myDT.ImportRow(theRow);
                    }
                    resultTables.Tables.Add(myDT);
                }
            }

            return resultTables;
        }
        public string GetPathName(string FileName, string _RandomId)
        {
            string newFileName = FileName + ".xlsx";
            string CompressPath = System.Web.HttpContext.Current.Server.MapPath(Galbenia.Web.Common.WebUtils.AppRootPath);
            CompressPath = System.IO.Path.Combine(CompressPath, string.Format("UpFiles/Imports/excel/{0}", _RandomId));
            if (!System.IO.Directory.Exists(CompressPath))
            {
                System.IO.Directory.CreateDirectory(CompressPath);
            }
            string _FileName = newFileName;
            return System.IO.Path.Combine(CompressPath, _FileName);
        }
        #region 导出图片

        /// <summary>
        /// 根据文件名 从文件服务器上拿到文件流
        /// </summary>
        /// <param name="filePath">URL文件保存服务器目标路径</param>
        /// <returns></returns>
        public static byte[] Url_To_Byte(string filePath)
        {
            // The full response is buffered in memory. The response object itself is never
            // disposed, only its stream.
            var tmp = System.Net.WebRequest.Create(filePath).GetResponse().GetResponseStream();
            byte[] buffer;
            //流
            using (Stream sm = tmp)
            {
                //缓冲
                using (MemoryStream ms = new MemoryStream())
                {
                    //字节数量
                    int size = 0;
                    //字节数组
                    byte[] bytes = new byte[1024];
                    //写入大小
                    int w = 0;
                    //循环
                    while ((w = sm.Read(bytes, 0, 1024)) > 0)
                    {
                        //总数
                        size += w;
                        //写入
                        ms.Write(bytes, 0, w);
                    }
                    //下标设置位置
                    ms.Position = 0;
                    //创建读取流
                    using (BinaryReader mr = new BinaryReader(ms))
                    {
                        //读取数据
                        buffer = mr.ReadBytes(size);
                    }
                }
            }
            return buffer;
        }

        #endregion
        #endregion

        /// <summary>
        /// 清空每个表头的颜色
        /// </summary>
        /// <param name="workbook"></param>
        /// <param name="sheet"></param>
        public static void ClearRedData(IWorkbook workbook, ISheet sheet)
        {
            var Row = sheet.GetRow(1);
            // Cells are addressed by their position in Cells when GetCell returns null. A gap in
            // the row makes these positions diverge from column numbers.
            for (int i = 0; i < Row.Cells.Count(); i++)
            {
                var Cell = Row.GetCell(i);
                if (Cell == null)
                {
                    Cell = Row.Cells[i];
                }
                IFont font = workbook.CreateFont();
                ICellStyle style = workbook.CreateCellStyle();
                font.Boldweight = (short)FontBoldWeight.Bold;
                // Font color 0 is set on every title cell, replacing any red marking while keeping
                // bold.
                font.Color = 0;
                style.SetFont(font);
                Cell.CellStyle = style;
            }
        }

        /// <summary>
        /// 改变必填项的颜色
        /// </summary>
        /// <param name="workbook"></param>
        /// <param name="sheet"></param>
        /// <param name="Index"></param>
        public static void RedData(IWorkbook workbook, ISheet sheet, int Index)
        {
            var Row = sheet.GetRow(1);
            var Cell = Row.GetCell(Index);

            if (Cell == null)
            {
                Cell = Row.Cells[Index];
            }

            IFont font = workbook.CreateFont();
            ICellStyle style = workbook.CreateCellStyle();
            font.Boldweight = (short)FontBoldWeight.Bold;
            font.Color = NPOI.HSSF.Util.HSSFColor.Red.Index;
            style.SetFont(font);
            Cell.CellStyle = style;
        }

        /// <summary>
        /// 下拉数据
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="Index"></param>
        /// <param name="data"></param>
        public static void DropDownBoxData(ISheet sheet, int Index, string[] data)
        {
            XSSFDataValidationHelper helper = new XSSFDataValidationHelper((XSSFSheet)sheet);
            CellRangeAddressList A = null;
            XSSFDataValidation aa = null;
            XSSFDataValidationConstraint bb = (XSSFDataValidationConstraint)helper.CreateExplicitListConstraint(data);

            // Rows 2 to 65535 are the data rows below the two title rows. The sheet must be xlsx
            // for the cast above to succeed.
            A = new CellRangeAddressList(2, 65535, Index, Index);
            aa = (XSSFDataValidation)helper.CreateValidation(bb, A);
            sheet.AddValidationData(aa);
        }
        /// <summary>
        /// 单据模板插入自定义列：在两行表头的末尾各加一格，标题（Name + 显示名）移到 InsertIndex 处，
        /// 其后的标题右移；IsLastOne 时标题就写在末尾。firstrow 为空时只处理标题行。
        /// </summary>
        public static void AddBillUseDefine(IWorkbook workbook, List<UdColumn> ColumnList, IRow firstrow, IRow secondrow, int InsertIndex, string Name = "", bool IsLastOne = false)
        {
            AddUseDefineColumns(workbook, ColumnList.Select(s => Tuple.Create(s.DisplayName, s.IsNullable)).ToList(), firstrow, secondrow, InsertIndex, Name, IsLastOne);
        }

        /// <summary>
        /// 基础资料模板插入自定义列（标题取显示名），做法同 AddBillUseDefine
        /// </summary>
        public static void AddBaseUseDefine(IWorkbook workbook, IList<UserDefineColumnDto> ColumnList, IRow headrow, IRow firstrow, int InsertIndex)
        {
            AddUseDefineColumns(workbook, ColumnList.Select(s => Tuple.Create(s.DisplayName, s.IsNullable)).ToList(), firstrow, headrow, InsertIndex, "", false);
        }

        private static void AddUseDefineColumns(IWorkbook workbook, List<Tuple<string, bool>> ColumnList, IRow firstrow, IRow secondrow, int InsertIndex, string Name, bool IsLastOne)
        {
            for (int i = 0; i < ColumnList.Count; i++)
            {
                int cellIndex = secondrow.LastCellNum;
                ICellStyle cellStyle = CreateCellStyle(workbook, ColumnList[i].Item2);
                firstrow?.CreateCell(cellIndex).SetCellValue("");
                ICell cell = secondrow.CreateCell(cellIndex);
                cell.CellStyle = cellStyle;
                cell.SetCellType(CellType.String);
                int titleIndex = IsLastOne ? cellIndex : InsertIndex + i;
                for (int j = cellIndex; j > titleIndex; j--)
                {
                    secondrow.Cells[j].SetCellValue(secondrow.Cells[j - 1].StringCellValue);
                }
                secondrow.Cells[titleIndex].SetCellValue(Name + ColumnList[i].Item1);
                ApplyColumnStyle(secondrow.Sheet, cellIndex, cellStyle);
            }
        }

        /// <summary>
        /// 表头样式：粗体，必填（不可为空）的标红
        /// </summary>
        public static ICellStyle CreateCellStyle(IWorkbook workbook, bool IsNullable)
        {
            IFont font = workbook.CreateFont();
            font.Boldweight = (short)FontBoldWeight.Bold;
            if (!IsNullable)
            {
                font.Color = NPOI.HSSF.Util.HSSFColor.Red.Index;
            }
            ICellStyle style = workbook.CreateCellStyle();
            style.SetFont(font);
            return style;
        }

        /// <summary>
        /// 整列的样式和宽度（字符数）
        /// </summary>
        public static void ApplyColumnStyle(ISheet sheet, int Index, ICellStyle cellStyle, int width = 20)
        {
            sheet.SetDefaultColumnStyle(Index, cellStyle);
            sheet.SetColumnWidth(Index, width * 256);
        }

        /// <summary>
        /// 自定义字段的数据类型（同 PacketColumnList）
        /// </summary>
        public static string GetDataTypeByDataTypeID(int dataTypeId)
        {
            return Import.PacketColumnList.GetDataTypeByDataTypeID(dataTypeId);
        }
    }
}
