/*
 * Checks the core modules' Excel tools with NPOI workbooks written to the temp directory. Helpers
 * build a template of a group row and a caption row, read a file back, list a row's captions and
 * test whether a cell's font is red. The export and import-result facts write files and read them
 * again, and the template facts check where the packet classes put user columns. The area import
 * facts boot the database factory once in the shared container and point the import at a server
 * where nothing listens, while the bill process facts call the row checks directly.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.CoreModules.UI.Tools.Excel;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo;
using TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel.BasType;
using TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel.SaleBill;
using TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel.Stocks;
using TelriDor.Web.Core.Connection;
using TelriDor.Web.FrameWorks.Application;
using Galbenia.Web;
using Xunit;
using IocManager = Galbenia.Dependency.IocManager;
using UdColumn = TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList.UdColumn;
using ExcelType = TelriDor.Web.CoreModules.UI.Tools.Excel.Import.ExcelType;
using QcItemPacket = TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel.Qcitem.PacketQcItem;
using ConfigInfo = TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process.ConfigInfo;
using PriceSelect = TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process.PriceSelect;
using ProcProcess = TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process.ProcProcess;
using WholeBillModelDto = TelriDor.Web.Core.Import.Model.WholeInfo.WholeBillModelDto;
using WholePacketBillModelDto = TelriDor.Web.Core.Import.Model.WholeInfo.WholePacketBillModelDto;

namespace Enterprise.Tests.TelriDorCoreModules
{
    /// <summary>
    /// The Excel tools of the core modules' pages (045 Tools/Excel): a list's export of the rows it
    /// is given, the whole-bill and base-info templates with their user columns, and a master-data
    /// import's row checks.
    /// </summary>
    // alone: it boots the modules into the shared container
    [Collection("ContentRoot")]
    public class CoreModulesUIExcelTests
    {
        /// <summary>
        /// A random name keeps facts from sharing a file; the files stay in the temp directory.
        /// </summary>
        private static string TempFile() => Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xlsx");

        private static IWorkbook Read(string path)
        {
            // XSSFWorkbook reads the whole stream in its constructor, so the stream can be closed
            // at once.
            using (var stream = File.OpenRead(path)) return new XSSFWorkbook(stream);
        }

        private static List<string> Captions(IRow row) => row.Cells.Select(c => c.StringCellValue).ToList();

        // a template of two header rows: the groups, then the captions
        private static IWorkbook Template(params string[] captions)
        {
            // Only the first group cell holds "基本信息" and the rest hold empty strings, so every
            // caption has a cell above it.
            var workbook = new XSSFWorkbook();
            var sheet = workbook.CreateSheet("sheet1");
            IRow groups = sheet.CreateRow(0), heads = sheet.CreateRow(1);
            for (int i = 0; i < captions.Length; i++)
            {
                groups.CreateCell(i).SetCellValue(i == 0 ? "基本信息" : "");
                heads.CreateCell(i).SetCellValue(captions[i]);
            }
            return workbook;
        }

        /// <summary>
        /// A cell counts as red when its style's font colour index equals HSSF's red index; the
        /// same comparison is used for both xls and xlsx workbooks here.
        /// </summary>
        private static bool Red(IWorkbook workbook, ICell cell) => cell.CellStyle.GetFont(workbook).Color == NPOI.HSSF.Util.HSSFColor.Red.Index;

        [Fact]
        public void AListsExportWritesItsColumnsCaptionsAndTheRowsItIsGiven()
        {
            var table = new DataTable("goods");
            table.Columns.Add("usercode");
            table.Columns.Add("fullname");
            table.Rows.Add("P001", "螺丝");
            table.Rows.Add("P002", "");
            var path = TempFile();

            // The export names the sheet after the table, writes the ColumnsInfo names as captions
            // on row 0, and writes each DataRow below, so row 1 is the first data row.
            var result = new ExcelHelper().DataTableToExcel(table, path, new List<ColumnsInfo>
            {
                new ColumnsInfo { Id = "usercode", Name = "编号" },
                new ColumnsInfo { Id = "fullname", Name = "名称" },
            });

            Assert.Equal("SUCCESS", result);
            var workbook = Read(path);
            var sheet = workbook.GetSheet("goods");
            Assert.Equal(new[] { "编号", "名称" }, Captions(sheet.GetRow(0)));
            Assert.True(Red(workbook, sheet.GetRow(0).GetCell(1)));
            Assert.Equal("P001", sheet.GetRow(1).GetCell(0).StringCellValue);
            Assert.Equal("螺丝", sheet.GetRow(1).GetCell(1).StringCellValue);
            Assert.Equal("", sheet.GetRow(2).GetCell(1).StringCellValue);
            // An empty copy of the table with no columns gets "文件不存在" instead of "SUCCESS".
            Assert.Equal("文件不存在", new ExcelHelper().DataTableToExcel(table.Clone(), path, new List<ColumnsInfo>()));
        }

        [Fact]
        public void AnImportsCheckResultMarksEveryRowOfALongXlsSheetAndReplacesALongerFile()
        {
            var source = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xls");
            var path = source + ".result.xls";
            var workbook = new NPOI.HSSF.UserModel.HSSFWorkbook();
            workbook.CreateSheet("sheet1").CreateRow(0).CreateCell(0).SetCellValue("编号");
            for (int i = 1; i <= 4100; i++) workbook.GetSheetAt(0).CreateRow(i).CreateCell(0).SetCellValue("P" + i);
            using (var stream = File.Create(source)) workbook.Write(stream);
            // 4 << 20 is 4,194,304 zero bytes. If the result were written over the old file
            // without truncating it, the file would stay at least that long.
            File.WriteAllBytes(path, new byte[4 << 20]); // an older, longer file where the result goes

            // RowID counts data rows from zero, so ResultData row 1 is sheet row 2 and its message
            // goes in the second column. Rows with no result get "验证通过".
            var output = new ExcelHelper().WriteExcel(source, path, 1, new List<global::TelriDor.Web.Core.Import.Model.ResultData> { new(1, -2, "商品不存在") });

            // more rows than an xls holds cell styles, and no old bytes after the new workbook
            Assert.True(output.IsSuccess(), output.Msg);
            Assert.True(new FileInfo(path).Length < 4 << 20);
            using var read = File.OpenRead(path);
            var rows = new NPOI.HSSF.UserModel.HSSFWorkbook(read).GetSheetAt(0);
            Assert.Equal("商品不存在", rows.GetRow(2).GetCell(1).StringCellValue);
            Assert.Equal("验证通过", rows.GetRow(4100).GetCell(1).StringCellValue);
        }

        [Fact]
        public void ABillTemplateTakesItsHeaderUserColumnsAfterTheSummaryAndItsBodyColumnsAfterTheRemarks()
        {
            var workbook = Template("日期", "摘要", "商品信息", "备注");
            var sheet = workbook.GetSheetAt(0);

            // DetailPart decides the placement: 0 goes into the header after 摘要, 1 is appended
            // after 备注 with a 表体 prefix, and 2 is not added to this template.
            PacketSaleBill.ExcelCreateCell(sheet, workbook, sheet.GetRow(0), sheet.GetRow(1), new List<UdColumn>
            {
                new UdColumn { DisplayName = "客户等级", DetailPart = 0, IsNullable = true },
                new UdColumn { DisplayName = "批次说明", DetailPart = 1 },
                new UdColumn { DisplayName = "工序", DetailPart = 2 },
            });

            Assert.Equal(new[] { "日期", "摘要", "客户等级", "商品信息", "备注", "表体批次说明" }, Captions(sheet.GetRow(1)));
            // The group row grows along with the captions, from four cells to six.
            Assert.Equal(6, sheet.GetRow(0).Cells.Count);
            // the new cells carry the column's style: a column that must be filled is red
            Assert.False(Red(workbook, sheet.GetRow(1).GetCell(4)));
            Assert.True(Red(workbook, sheet.GetRow(1).GetCell(5)));
        }

        [Fact]
        public void AStockCheckDetailTemplateInsertsAMaterialUserColumnAfterTheSerialRemarkAndKeepsTheCaptionsAfterIt()
        {
            var workbook = new XSSFWorkbook();
            var row = workbook.CreateSheet("sheet1").CreateRow(0);
            var captions = new[] { "物料编号", "序列号备注2", "数量", "备注" };
            for (int i = 0; i < captions.Length; i++) row.CreateCell(i).SetCellValue(captions[i]);

            // The DetailPart 2 column goes right after 序列号备注2, and the later captions move one
            // cell right instead of being overwritten.
            PacketStockCheckBill.ExcelCreateDetailCell(row.Sheet, workbook, row, new List<UdColumn> { new UdColumn { DisplayName = "颜色", DetailPart = 2 } });

            Assert.Equal(new[] { "物料编号", "序列号备注2", "颜色", "数量", "备注" }, Captions(row));
        }

        [Fact]
        public void ABaseInfoTemplateGroupsItsUserColumnsAfterTheContactRemark()
        {
            var source = TempFile();
            using (var stream = File.Create(source)) Template("编号", "名称", "联系人备注").Write(stream);
            var target = TempFile();

            // Required and optional user columns alike are appended after 联系人备注 in the order
            // given, and ResultData carries the target path.
            var result = new PacketBtype().PacketBaseExcel(source, new List<UserDefineColumnDto>
            {
                new UserDefineColumnDto { DisplayName = "信用等级", IsNullable = false },
                new UserDefineColumnDto { DisplayName = "行业", IsNullable = true },
            }, target);

            Assert.True(result.IsSuccess(), result.Msg);
            Assert.Equal(target, result.ResultData);
            var sheet = Read(target).GetSheetAt(0);
            Assert.Equal(new[] { "编号", "名称", "联系人备注", "信用等级", "行业" }, Captions(sheet.GetRow(1)));
            Assert.Equal("自定义属性", sheet.GetRow(0).GetCell(3).StringCellValue);
            // 自定义属性 sits above the first user column and is merged across both, D1:E1 in one-based
            // A1 form.
            Assert.Equal("D1:E1", sheet.GetMergedRegion(0).FormatAsString());

            Assert.Equal("文件不存在", new PacketBtype().PacketBaseExcel(source + ".missing", new List<UserDefineColumnDto>(), target).Msg);
        }

        [Fact]
        public void AQcItemTemplateWithOneUserColumnReplacesALongerEarlierFile()
        {
            var source = TempFile();
            using (var stream = File.Create(source)) Template("项目编号", "备注").Write(stream);
            var target = TempFile();
            // 1 << 16 is 65,536 bytes, so a shorter result shows the target was replaced rather
            // than written over in place.
            File.WriteAllBytes(target, new byte[1 << 16]);

            var result = new QcItemPacket().PacketDetailExcel(source, false, false, new List<UdColumn> { new UdColumn { DisplayName = "检验标准" } }, target);

            Assert.True(result.IsSuccess(), result.Msg);
            Assert.True(new FileInfo(target).Length < 1 << 16);
            var sheet = Read(target).GetSheetAt(0);
            Assert.Equal(new[] { "项目编号", "备注", "检验标准" }, Captions(sheet.GetRow(1)));
            Assert.Equal("自定义属性", sheet.GetRow(0).GetCell(2).StringCellValue);
        }

        [Fact]
        public void AnAreaImportChecksEachRowsFixedColumnsAndReportsTheFailedRowsUnsaved()
        {
            // The container is shared, so UseSqlServer runs only when no other fact has registered
            // IDbContextFactory.
            var ioc = IocManager.Instance;
            ioc.InstallGalbeniaWeb().InstallGalbeniaCacheService();
            if (!ioc.IsRegistered<IDbContextFactory>()) AppBootstrapper.Create<CoreCommonStartModule>().UseSqlServer();

            var columns = new List<Column>
            {
                new Column { DataField = "UserCode", Caption = "编号", IsMustInput = true, MaxLength = 6 },
                new Column { DataField = "FullName", Caption = "名称", IsMustInput = true },
                new Column { DataField = "costom1", Caption = "自定义1", IsUserDefine = true, IsMustInput = true },
            };
            var sheet = new DataTable();
            foreach (var column in columns) sheet.Columns.Add(column.DataField);
            sheet.Columns.Add("ErrMsg");
            // One row per check: A01 passes, A02 lacks its name, "A03<" holds a special character,
            // and "A0000004" has 8 characters, over MaxLength 6. The empty costom1 raises nothing,
            // although it is marked as required.
            sheet.Rows.Add("A01", "华东", "", "");
            sheet.Rows.Add("A02", "", "", "");
            sheet.Rows.Add("A03<", "华南", "", "");
            sheet.Rows.Add("A0000004", "华北", "", "");

            // Port 1 with a one-second timeout makes any database step fail fast; the two trailing
            // arguments are 0.
            var import = new AreaExcelImport("Server=127.0.0.1,1;Database=erp;User Id=sa;Password=x;Connect Timeout=1;Encrypt=false", 0, 0);
            var rows = import.LoadVerify(sheet, columns);

            // a user column is not checked here: its own checks run at the save
            Assert.Equal("", rows[0].GetValue<string>("ErrMsg", ""));
            Assert.Contains("名称不能为空", rows[1].GetValue<string>("ErrMsg", ""));
            Assert.Contains("编号中包含特殊字符", rows[2].GetValue<string>("ErrMsg", ""));
            Assert.Contains("编号的长度大于最大长度6", rows[3].GetValue<string>("ErrMsg", ""));

            // the rows that failed their checks come back with their messages, unsaved
            var saved = import.SaveExcelData(rows.Skip(1).ToList());
            // RowID counts from zero within the list passed in, not within the sheet, so A02 is 0.
            // ReturnID -2 marks every row as refused.
            Assert.Equal(new[] { 0, 1, 2 }, saved.Select(r => r.RowID));
            Assert.All(saved, r => Assert.Equal(-2, r.ReturnID));
            Assert.Equal(rows[1].GetValue<string>("ErrMsg", ""), saved[0].ErrMsg);
        }

        [Fact]
        public void AnAreaImportsNumberUserFieldTakesAWholeNumberOfNineDigitsAndRefusesNineDecimalPlaces()
        {
            var ioc = IocManager.Instance;
            ioc.InstallGalbeniaWeb().InstallGalbeniaCacheService();
            if (!ioc.IsRegistered<IDbContextFactory>()) AppBootstrapper.Create<CoreCommonStartModule>().UseSqlServer();

            // UserDefineColumnList is non-public and is set by reflection after construction, so
            // the rows are checked against the DataTypeID 3 field UD11 with MaxValue
            // 10,000,000,000.
            var import = new AreaExcelImport("Server=127.0.0.1,1;Database=erp;User Id=sa;Password=x;Connect Timeout=1;Encrypt=false", 0, 0);
            // the user fields the import's config module holds, as its constructor reads them from the database
            typeof(BaseExcelTransfer).GetProperty("UserDefineColumnList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(import, new List<UserDefineColumn> { new UserDefineColumn { DataTypeID = 3, DataFieldName = "UD11", ColumnName = "重量", MaxValue = 10000000000m } });
            var rows = new List<global::Galbenia.Web.Script.IHashObject>
            {
                // "123456789" has nine whole digits, under MaxValue, and is copied into costom11
                // on the row. "1.123456789" has nine decimal places, one over the limit of eight
                // named in the message.
                new global::Galbenia.Web.Script.HashObject { ["UserCode"] = "A01", ["FullName"] = "华东", ["UD11"] = "123456789" },
                new global::Galbenia.Web.Script.HashObject { ["UserCode"] = "A02", ["FullName"] = "华南", ["UD11"] = "1.123456789" },
            };
            // SaveExcelData changes the rows it is given, which is why rows[0] is read after the
            // call.
            var saved = import.SaveExcelData(rows);

            // the whole number passes its checks and goes to the save as the area's UD11; nine decimal places are refused
            Assert.Equal("123456789", rows[0].GetValue<string>("costom11", ""));
            Assert.DoesNotContain("小数位数", saved[0].ErrMsg);
            Assert.Equal("导入失败：数字自定义【重量】的值【1.123456789】不能超过最大小数位数（8位）！", saved[1].ErrMsg);
        }

        [Fact]
        public void ABuyBillImportsLineStepsRefuseAMissingOrNegativePriceAndAQuantityNotAboveZero()
        {
            // PriceSelect.Price and the buy detail type choose which price the checks read and how
            // the messages name it; ProcProcess is given null as its first argument.
            var config = new ConfigInfo { PriceSelect = PriceSelect.Price };
            config.SetBillType(ExcelType.BUY_VCHTYPE_DETAIL);
            var proc = new ProcProcess(null, config);

            // A row with no PriceInfo gets the fill-in message, and a negative price gets the
            // less-than-zero message.
            Assert.Equal("单价填写错误，请确认后重试！", proc.CheckPriceInfo(new WholeBillModelDto { PID = 1 }));
            Assert.Equal("单价不能小于0", proc.CheckPriceInfo(new WholeBillModelDto { PID = 1, PriceInfo = -1 }));
            // the message names the price the import reads (PriceSelect's description)
            Assert.Equal("单价必须大于等于零！", proc.CalculaDetailProcess(new WholeBillModelDto { PID = 1, PriceInfo = -1, MQty = 1 }));
            // The price is checked before the quantity. A price of -1 with MQty 1 returns the
            // price message, and only with a valid price does MQty 0 give the quantity message.
            Assert.Equal("采购单位数量, 必须大于零！", proc.CalculaDetailProcess(new WholeBillModelDto { PID = 1, PriceInfo = 1, MQty = 0 }));
        }

        [Fact]
        public void ABundledRowsFloatingUnitsWithNoFloatingQuantityKeepARateOfZero()
        {
            // A default ConfigInfo is enough for the floating-unit step.
            var proc = new ProcProcess(null, new ConfigInfo());
            // Both sides name floating unit 3 but carry no floating quantity. The step returns an
            // empty message and leaves both rates at 0 instead of deriving one.
            var row = new WholePacketBillModelDto { PID = 1, MQty = 2, MUnitRate = 1, FloatUID = 3, MQty_In = 4, MUnitRate_In = 1, FloatUID_In = 3 };

            Assert.Equal("", proc.PacketCalculateFloatUnit(row));
            Assert.Equal(0m, row.FloatUnitRate);
            Assert.Equal(0m, row.FloatUnitRate_In);
        }
    }
}
