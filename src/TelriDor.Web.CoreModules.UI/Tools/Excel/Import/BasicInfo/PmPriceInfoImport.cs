/*
 * Imports product price lists from spreadsheet rows and checks single price-adjustment rows.
 * LoadVerify marks problem rows using the configured price precision. SaveExcelData then walks the
 * rows, resolves each clean row's product and unit through HeadProcess, and sends its prices to
 * IPmPriceAppService. It returns exactly one result per input row. The matching mode given to the
 * constructor decides whether HeadProcess looks products and units up by code or by full name.
 * PriceTrackDetail.Process works separately: it checks one adjustment row and writes the resolved
 * ids and numbers into a PriceTrackModel.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.Dto.PtypePriceInfo;
using TelriDor.Web.BasicConfigModules.Application.Services.PtypePriceInfo;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    /// <summary>
    /// 基础档案浮动价导入
    /// </summary>
    public class PmPriceInfoImport : BaseExcelTransfer, IExcelTransfer, ITransientDependency
    {
        /// <summary>
        /// 匹配模式
        /// </summary>
        protected int infoModel { get; set; }

        /// <summary>
        /// 导入浮动价
        /// </summary>
        /// <param name="connectionString">连接数据库字符串</param>
        /// <param name="infoModel">匹配模式</param>
        public PmPriceInfoImport(string connectionString, int infoModel) : base(connectionString, "-1")
        {
            // HeadProcess matches product and unit by UserCode only when this is 0. Any other
            // value makes it match both by FullName, using the same spreadsheet cells.
            this.infoModel = infoModel;
        }

        /// <summary>
        /// 导入后操作
        /// </summary>
        public void AfterLoad()
        {
        }

        /// <summary>
        /// 检查导入的数据
        /// </summary>
        /// <param name="excelData">导入的数据</param>
        /// <param name="columns">导入报表设置的列</param>
        /// <returns>返回为导入数据表</returns>
        public List<IHashObject> LoadVerify(DataTable excelData, List<Column> columns)
        {
            // The calculation helper reads the configured number of decimal places for prices
            // through the inherited context. DataPmPriceCheck receives that count, and its checked
            // table is turned into a list of hash rows for the caller.
            CalculationProcess calculation = new CalculationProcess(IDbContext, null);
            var digit = calculation.GetDigitByType(CalculationProcess.NumberType.Price);
            return ExcelDataConvert.DataTabelToList(DataPmPriceCheck(excelData, columns, digit));
        }

        /// <summary>
        /// 保存导入的数据
        /// </summary>
        /// <param name="excelData">导入的数据</param>
        /// <returns>返回处理数据</returns>
        public List<ResultData> SaveExcelData(List<IHashObject> excelData)
        {
            List<ResultData> resulttData = new List<ResultData>();
            // num is the zero-based position of each row in excelData, so the first row reports
            // RowID 0 and results keep the input order.
            int num = 0;
            // The new context is also stored in the inherited IDbContext property. HeadProcess
            // replaces that property with its own context for each row it resolves.
            using (var dbContext = IDbContext = DbContextFacotry.Create())
            {
                foreach (IHashObject row in excelData)
                {
                    var errmsg = row.GetValue<String>("ErrMsg", String.Empty);
                    // A row that already carries an ErrMsg from verification keeps that message
                    // and reports -2. A clean row starts at 0 and is saved only while its ErrMsg
                    // cell stays empty.
                    var retid = string.IsNullOrEmpty(errmsg) ? 0 : -2;
                    try
                    {
                        if (string.IsNullOrEmpty(row.GetValue<String>("ErrMsg", String.Empty)))
                        {
                            int Pid = 0;
                            int Uid = 0;
                            // HeadProcess throws a MessageException for every lookup or validation
                            // failure. A bad row therefore never reaches the save call and lands
                            // in the catch block below.
                            HeadProcess(row, out Pid, out Uid);
                            // Each spreadsheet price column maps onto one DTO field. A missing or
                            // empty cell falls back to zero through GetValue, so that field is
                            // sent as a zero price.
                            SavePTypeInfoInput savePtypePriceInfoInput = new SavePTypeInfoInput
                            {
                                Pid = Pid,
                                Uid = Uid,
                                Prebuyprice1 = row.GetValue<decimal>("PreBuyPrice1", decimal.Zero),
                                Prebuyprice2 = row.GetValue<decimal>("PreBuyPrice2", decimal.Zero),
                                Prebuyprice3 = row.GetValue<decimal>("PreBuyPrice3", decimal.Zero),
                                Prebuyprice4 = row.GetValue<decimal>("PreBuyPrice4", decimal.Zero),
                                Prebuyprice5 = row.GetValue<decimal>("PreBuyPrice5", decimal.Zero),
                                Topbuyprice = row.GetValue<decimal>("TopBuyPrice", decimal.Zero),
                                PreSaleprice1 = row.GetValue<decimal>("PreSalePrice1", decimal.Zero),
                                PreSaleprice2 = row.GetValue<decimal>("PreSalePrice2", decimal.Zero),
                                PreSaleprice3 = row.GetValue<decimal>("PreSalePrice3", decimal.Zero),
                                PreSaleprice4 = row.GetValue<decimal>("PreSalePrice4", decimal.Zero),
                                PreSaleprice5 = row.GetValue<decimal>("PreSalePrice5", decimal.Zero),
                                PreSaleprice6 = row.GetValue<decimal>("PreSalePrice6", decimal.Zero),
                                PreSaleprice7 = row.GetValue<decimal>("PreSalePrice7", decimal.Zero),
                                PreSaleprice8 = row.GetValue<decimal>("PreSalePrice8", decimal.Zero),
                                PreSaleprice9 = row.GetValue<decimal>("PreSalePrice9", decimal.Zero),
                                PreSaleprice10 = row.GetValue<decimal>("PreSalePrice10", decimal.Zero),
                                Retailprice = row.GetValue<decimal>("RetailPrice", decimal.Zero),
                                Topsaleprice = row.GetValue<decimal>("TopSalePrice", decimal.Zero),
                                Lowsaleprice = row.GetValue<decimal>("LowSalePrice", decimal.Zero),
                                ReferCostPrice = row.GetValue<decimal>("refercostprice", decimal.Zero),
                                Recprice = row.GetValue<decimal>("RecAmgSTypeBuyPrice", decimal.Zero),
                                RecSaleprice = row.GetValue<decimal>("RecAmgSTypeSalePrice", decimal.Zero),
                            };
                            // The service is resolved from the container for every row. A failure
                            // while saving is handled by the same catch block as a validation
                            // failure.
                            IocManager.Instance.Resolve<IPmPriceAppService>().SavePtypeInfo(savePtypePriceInfoInput);
                        }
                    }
                    catch (System.Exception exc)
                    {
                        // Any exception, including HeadProcess validation messages, is reported
                        // with a failure prefix and ReturnID -2. The loop then moves on, so one
                        // bad row does not stop the rest of the import.
                        errmsg = "导入失败：" + exc.Message;
                        retid = -2;
                    }
                    finally
                    {
                        // The finally block adds one result for every row, whether it was skipped,
                        // saved or failed, and then advances the row counter.
                        ResultData rowdata = new ResultData();
                        rowdata.RowID = num;
                        rowdata.ReturnID = retid;
                        rowdata.ErrMsg = errmsg;
                        resulttData.Add(rowdata);
                        num++;
                    }
                }
            }
            return resulttData;
        }

        /// <summary>
        /// 头部处理
        /// </summary>
        /// <param name="row"></param>
        /// <param name="pid"></param>
        /// <param name="uid"></param>
        private void HeadProcess(IHashObject row, out int pid, out int uid)
        {
            // Each call opens its own context and assigns it to the shared IDbContext property, so
            // the lookups for each row run on a freshly created context.
            using (var dbContext = IDbContext = DbContextFacotry.Create())
            {
                string errMsg = null; pid = 0; uid = 0;
                // Both the product cell and the unit cell must be filled before any query runs. In
                // name mode these same cells hold names rather than codes.
                if (string.IsNullOrEmpty(row.GetValue<string>("PUserCode", "")))
                {
                    errMsg = "验证失败：商品信息为必填，不能为空！";
                    throw new MessageException(errMsg);
                }
                if (string.IsNullOrEmpty(row.GetValue<string>("IsBaseUnit", "")))
                {
                    errMsg = "验证失败：计量单位信息必填，不能为空！";
                    throw new MessageException(errMsg);
                }
                string pTypecolumnCaption = "";
                string sSQLPtype = "";
                string sSQLUnit = "";
                // One parameter collection serves all three queries below, and each statement
                // references only its own named parameters. In code mode, for example, the product
                // query binds @PUserCode, while @UUserCode is still in the collection for the unit
                // query.
                SqlDbParameters par = new SqlDbParameters();
                if (infoModel == 0)
                {
                    pTypecolumnCaption = "编号";
                    // sonnum=0 limits the match to leaf products. A parent entry with the same
                    // code is therefore not found and produces the "missing or parent node"
                    // message.
                    sSQLPtype = "select pid,UserCode,FullName,deleted,stopbuy,isservice,typeid from Bas_PType where UserCode = @PUserCode and sonnum=0";
                    sSQLUnit = "select UId,UserCode,FullName from Bas_PType_Unit where  UserCode = @UUserCode";
                    par.Add("@PUserCode", row.GetValue<string>("PUserCode", ""));
                    par.Add("@UUserCode", row.GetValue<string>("IsBaseUnit", ""));
                }
                else
                {
                    pTypecolumnCaption = "名称";
                    sSQLPtype = "select pid,UserCode,FullName,deleted,stopbuy,isservice,typeid from Bas_PType where FullName = @PFullName and sonnum=0 ";
                    sSQLUnit = "select UId,UserCode,FullName from Bas_PType_Unit where FullName = @UFullName";
                    par.Add("@PFullName", row.GetValue<string>("PUserCode", ""));
                    par.Add("@UFullName", row.GetValue<string>("IsBaseUnit", ""));
                }
                var dt = dbContext.Select(sSQLPtype, par);
                // More than one matching leaf product is rejected in either mode, although the
                // message speaks only of duplicate names.
                if (dt.Count() > 1)
                {
                    errMsg = "按商品名称匹配，商品名称存在重复情况，无法导入，请选择按编号匹配再导入。";
                    throw new MessageException(errMsg);
                }
                IHashObject ptypeObject = dt.FirstOrDefault();
                IHashObject unitObject = dbContext.SelectFirstRow(sSQLUnit, par);

                //判定是否存在数据
                if (ptypeObject == null)
                {
                    // The message joins the entered value with the caption of the current mode.
                    // For example, P001 in code mode is reported as P001 followed by the code
                    // caption.
                    string test = row.GetValue<string>("PUserCode", "") + pTypecolumnCaption;
                    errMsg = string.Format("验证失败：您填写的商品" + "{0}" + "不存在或者是父节点，不能导入！", test);
                    throw new MessageException(errMsg);
                }
                else if (string.IsNullOrEmpty(ptypeObject.GetValue<string>("typeid", String.Empty)))
                {
                    // A matched product without a typeid is rejected as invalid before the unit is
                    // checked.
                    errMsg = "商品信息不合法！";
                    throw new MessageException(errMsg);
                }
                if (unitObject == null)
                {
                    string test = row.GetValue<string>("IsBaseUnit", "") + pTypecolumnCaption;
                    errMsg = string.Format("验证失败：您填写的计量单位" + "{0}" + "不存在，不能导入！", test);
                    throw new MessageException(errMsg);
                }

                // The assist table links a product to the units it may use. No row means the unit
                // exists but is not set up for this product. The ratetype column decides the price
                // restriction below.
                string sql = " SELECT UnitRate,ratetype,RateType FROM Bas_PType_Unit_Assist WHERE PID =@pid AND UId=@unitsid";
                // @pid and @unitsid are added to the collection that already holds the product and
                // unit parameters from the earlier queries.
                par.Add("@pid", ptypeObject.GetValue<int>("pid", 0));
                par.Add("@unitsid", unitObject.GetValue<int>("uid", 0));
                var unitAssist = dbContext.SelectFirstRow(sql, par);
                if (unitAssist == null)
                {
                    errMsg = "该商品不存在此计量单位！";
                    throw new MessageException(errMsg);
                }
                else if (unitAssist.GetValue<bool>("ratetype") == true)
                {
                    // When ratetype reads true, any nonzero value among the listed buy, sale,
                    // retail, limit, reference cost and recommended buy prices marks the row. The
                    // message is stored here and only thrown after pid and uid are set.
                    if (row.GetValue<decimal>("PreBuyPrice1", decimal.Zero) != decimal.Zero
                        || row.GetValue<decimal>("PreBuyPrice2", decimal.Zero) != decimal.Zero
                        || row.GetValue<decimal>("PreBuyPrice3", decimal.Zero) != decimal.Zero
                        || row.GetValue<decimal>("PreBuyPrice4", decimal.Zero) != decimal.Zero
                        || row.GetValue<decimal>("PreBuyPrice5", decimal.Zero) != decimal.Zero
                        || row.GetValue<decimal>("TopBuyPrice", decimal.Zero) != decimal.Zero
                        || row.GetValue<decimal>("PreSalePrice1", decimal.Zero) != decimal.Zero
                        || row.GetValue<decimal>("PreSalePrice2", decimal.Zero) != decimal.Zero
                        || row.GetValue<decimal>("PreSalePrice3", decimal.Zero) != decimal.Zero
                        || row.GetValue<decimal>("PreSalePrice4", decimal.Zero) != decimal.Zero
                        || row.GetValue<decimal>("PreSalePrice5", decimal.Zero) != decimal.Zero
                        || row.GetValue<decimal>("PreSalePrice6", decimal.Zero) != decimal.Zero
                        || row.GetValue<decimal>("PreSalePrice7", decimal.Zero) != decimal.Zero
                        || row.GetValue<decimal>("PreSalePrice8", decimal.Zero) != decimal.Zero
                        || row.GetValue<decimal>("PreSalePrice9", decimal.Zero) != decimal.Zero
                        || row.GetValue<decimal>("PreSalePrice10", decimal.Zero) != decimal.Zero
                        || row.GetValue<decimal>("RetailPrice", decimal.Zero) != decimal.Zero
                        || row.GetValue<decimal>("TopSalePrice", decimal.Zero) != decimal.Zero
                        || row.GetValue<decimal>("LowSalePrice", decimal.Zero) != decimal.Zero
                        || row.GetValue<decimal>("refercostprice", decimal.Zero) != decimal.Zero
                        || row.GetValue<decimal>("RecAmgSTypeBuyPrice", decimal.Zero) != decimal.Zero)
                    {
                        errMsg = "浮动单位不能导入预设价或售价！";
                    }

                }
                pid = ptypeObject.GetValue<int>("pid", 0);
                uid = unitObject.GetValue<int>("uid", 0);

                // The deferred ratetype message is raised here. The row then fails like every
                // other validation error, and SaveExcelData reports it with ReturnID -2.
                if (!String.IsNullOrEmpty(errMsg))
                {
                    throw new MessageException(errMsg);
                }
            }
        }
    }
    /// <summary>
    /// 浮动价导入 浮动价
    /// </summary>
    public class PriceTrackDetail
    {
        /// <summary>
        /// 流水类型
        /// </summary>
        public string PriceTrackType { get; set; }
        /// <summary>
        /// 单价小数位数
        /// </summary>
        public int PriceRound { get; set; }
        /// <summary>
        /// 税率小数位数
        /// </summary>
        public int TaxRound { get; set; }
        /// <summary>
        /// 折扣小数位数
        /// </summary>
        public int DiscountRound { get; set; }
        /// <summary>
        /// 职员编号
        /// </summary>
        public int Eid { get; set; }

        /// <summary>
        /// 处理
        /// </summary>
        /// <param name="rowData"></param>
        /// <param name="dBContext"></param>
        /// <param name="priceTrack"></param>
        /// <param name="baseinfokey"></param>
        /// <param name="priceobj"></param>
        public void Process(IHashObject rowData, IDbContext dBContext, BasicInfoModel.PriceTrackModel priceTrack, int baseinfokey, int priceobj)
        {
            // Errors go into msg and are thrown as a MessageException at each checkpoint, so the
            // first failing check aborts the row. priceTrack is changed only once all checks pass.
            string msg = null;
            string bname = "";
            int bid = 0;
            int pid = 0;
            // cid starts at 1, so this currency id is kept when no currency cell is given and
            // foreign currency is off.
            int cid = 1;//整型
            int uid = 0;

            decimal unitRate = decimal.Zero;
            decimal price = decimal.Zero;
            decimal discount = decimal.Zero;
            decimal tax = decimal.Zero;
            decimal discountPrice = decimal.Zero;
            decimal taxPrice = decimal.Zero;

            IHashObject pTypeInfo = null;


            // PtypeCheck resolves the product, using baseinfokey to choose between code and name,
            // and returns the product row through pTypeInfo. An empty message means pTypeInfo
            // holds that row and its pid can be read.
            msg = CheckHelper.PtypeCheck(rowData.GetValue<string>("ProductUserCode", null), false, baseinfokey, dBContext, ref bname, ref pTypeInfo);
            if (!string.IsNullOrEmpty(msg))
            {
                throw new MessageException(msg);
            }
            pid = pTypeInfo.GetValue<int>("pid", 0);

            var bTypeUserCode = rowData.GetValue<string>("BtypeCode", string.Empty);
            if (String.IsNullOrEmpty(bTypeUserCode))
            {
                // The message for a missing trading partner depends on priceobj: 0 names the
                // settlement unit, and any other value names the trading unit.
                msg = priceobj == 0 ? "结算单位信息不能为空" : "往来单位信息不能为空";
            }
            BtypeProcess.bType bTypeType = BtypeProcess.bType.Supply;
            // Price track types 0, 1, 4 and 6 look the partner up as a customer. Every other type,
            // including 8 and 9, looks it up as a supplier.
            if (PriceTrackType == "0" || PriceTrackType == "1" || PriceTrackType == "4" || PriceTrackType == "6")
            {
                bTypeType = BtypeProcess.bType.Customer;
            }
            if (!String.IsNullOrEmpty(bTypeUserCode))
            {
                // A partner code that is present replaces msg with the result of BtypeCheck, which
                // also fills bid by ref.
                msg = CheckHelper.BtypeCheck(bTypeUserCode, baseinfokey, bTypeType, dBContext, priceobj, ref bid);
            }
            if (!string.IsNullOrEmpty(msg))
            {
                throw new MessageException(msg);
            }
            // Types 8 and 9 ignore the unit cell and use the product's base unit, so unitRate
            // stays zero for them.
            if (PriceTrackType == "8" || PriceTrackType == "9")// 委托加工调价 加工汇总单 基本单位
            {
                uid = pTypeInfo.GetValue<int>("baseunitid", 0);
            }
            else
            {
                string unitUserCode = rowData.GetValue<string>("UnitCode", null);
                // For all other types a unit cell is required. If it is empty, the message names
                // the unit code when baseinfokey is 0 and the unit name otherwise. If it is
                // present, UnitCheck fills uid and unitRate by ref.
                msg = !String.IsNullOrEmpty(unitUserCode) ? CheckHelper.UnitCheck(true, unitUserCode, pid, dBContext, ref uid, ref unitRate, baseinfokey) : (baseinfokey == 0 ? "计量单位编号不能为空" : "计量单位名称不能为空");
                if (!string.IsNullOrEmpty(msg))
                {
                    throw new MessageException(msg);
                }
            }

            var currencyUserCode = rowData.GetValue<string>("Currency", null);
            // With foreign currency enabled, a currency is required. This message stays only when
            // the Currency cell is empty, because a present code replaces it with the result of
            // CurrencyCheck.
            if (UserConfigSetting.IsForeignCurrency)
            {
                msg = "币种信息不能为空！！";
            }
            if (!String.IsNullOrEmpty(currencyUserCode))
            {
                // CurrencyCheck fills cid and may rewrite currencyUserCode by ref.
                // priceTrack.Currency is still copied from the raw cell further down.
                msg = CheckHelper.CurrencyCheck(rowData.GetValue<string>("Currency", null), dBContext, baseinfokey, ref cid, ref currencyUserCode);
            }
            if (!string.IsNullOrEmpty(msg))
            {
                throw new MessageException(msg);
            }

            // Each number is first checked as text, so a non-numeric cell yields a readable
            // message instead of a conversion error. An empty discount cell is checked as "1" and
            // an empty tax cell as "0".
            CalculationProcess calculation = new CalculationProcess(dBContext, null);
            //单价检查
            msg = calculation.CheckNumberColumn(CalculationProcess.NumberType.Price, rowData.GetValue<String>("price", string.Empty), "单价");
            if (!string.IsNullOrEmpty(msg))
            {
                throw new MessageException(msg);
            }
            // The value stored is the result of the ToPrice conversion, not the raw cell text.
            // Discount and tax below follow the same pattern with their own conversions and
            // defaults.
            price = rowData.GetValue<decimal>("price", decimal.Zero).ToPrice();
            msg = calculation.CheckNumberColumn(CalculationProcess.NumberType.DiscountRate, rowData.GetValue<String>("discount", "1"), "扣率");
            if (!string.IsNullOrEmpty(msg))
            {
                throw new MessageException(msg);
            }
            discount = rowData.GetValue<decimal>("discount", decimal.One).ToDiscount();
            msg = calculation.CheckNumberColumn(CalculationProcess.NumberType.Tax, rowData.GetValue<String>("tax", "0"), "税率");
            if (!string.IsNullOrEmpty(msg))
            {
                throw new MessageException(msg);
            }
            tax = rowData.GetValue<decimal>("tax", decimal.Zero).ToTax();

            // The converted values pass through this hash and are read back below, with the same
            // defaults of one for discount and zero for price and tax.
            IHashObject decimaldb = new HashObject();
            decimaldb["price"] = price;
            decimaldb["discountprice"] = discountPrice;
            decimaldb["discount"] = discount;
            decimaldb["taxprice"] = taxPrice;
            decimaldb["tax"] = tax;

            // Ids come from the lookups above, while the product code, partner code, currency and
            // unit name are copied from the raw cells. BtypeFlag stores priceobj exactly as the
            // caller passed it.
            priceTrack.Bid = bid;
            priceTrack.BtypeCode = rowData.GetValue<string>("BtypeCode", "");
            priceTrack.BtypeFlag = priceobj;
            priceTrack.Cid = cid;
            priceTrack.Currency = rowData.GetValue<string>("Currency", "");
            priceTrack.Discount = decimaldb.GetValue<decimal>("discount", decimal.One);
            priceTrack.Price = decimaldb.GetValue<decimal>("price", decimal.Zero);
            priceTrack.UserCode = rowData.GetValue<string>("ProductUserCode", "");
            priceTrack.Pid = pid;
            // Sid is set to the same fixed value for every processed row, whatever the row
            // contains.
            priceTrack.Sid = 2;
            priceTrack.Tax = decimaldb.GetValue<decimal>("tax", decimal.Zero);
            priceTrack.Uid = uid;
            priceTrack.UnitName = rowData.GetValue<string>("UnitName", "");
        }

        /// <summary>
        /// Maps a price track type to the config entry holding its partner flag. Types 0, 1, 4 and
        /// 6 read SaleBtypeFlag, types 2, 3, 5 and 7 read BuyBtypeFlag, and types 8 and 9 read a
        /// user config entry. A stored -1 is returned as 0, and no matching row gives 0 through
        /// FirstOrDefault.
        /// </summary>
        private int GetBtypeValue(IDbContext dbContext, string lx)
        {
            string sql = string.Empty;
            switch (lx)
            {
                case "0"://销售报价调价
                case "1"://销售调价
                case "4"://零售报价调价
                case "6"://零售标准调价
                    sql =
                        "SELECT CASE Value WHEN -1 THEN 0 ELSE Value END FROM Bas_PriceTrackConfig WHERE Name = 'SaleBtypeFlag'";
                    break;
                case "2"://采购报价调价
                case "3"://采购调价
                case "5"://代储代销调价
                case "7"://快速采购调价
                    sql =
                        "SELECT CASE Value WHEN -1 THEN 0 ELSE Value END FROM Bas_PriceTrackConfig WHERE Name = 'BuyBtypeFlag'";
                    break;
                case "8"://委托加工调价
                case "9"://加工汇总单
                    sql =
                        "select CASE Value WHEN - 1 THEN 0 ELSE Value END from Sys_Userconfig where ConfigName = 'entrustprocessingricetracktype'";
                    break;
            }
            return dbContext.Query<int>(sql).FirstOrDefault();
        }
        /// <summary>
        /// Turns one flag value into the other mode: 0 becomes 1, and any other value, such as 1 or
        /// 2, becomes 0.
        /// </summary>
        private int ChangeBtypeValue(int btypeflage)
        {
            int result = 0;
            if (btypeflage == 0)
            {
                result = 1;
            }
            return result;
        }
    }
}
