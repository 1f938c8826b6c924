/*
 * Derives pricing fields for a bill row kept in a HashObject, maps bill results into API output,
 * and runs a few database lookups. Each calculation method reads one or two keys from the shared
 * entry and writes one result key back into it. Amounts are converted with getStandardMoney, using
 * a currency such as one loaded by GetCurrency. Order of calls matters: MQtyToNTotal,
 * MQtyToNTaxTotal and NTotalToNDiscountTotal write the ntotal, ntaxtotal and ndiscounttotal keys
 * that the other methods read. PackResultInfo turns a BillResultOutput into an
 * ApiBillResultOutput, and each query method opens its own context from the IoC container.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Api.OtherParameterTask.Models;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Currency;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.Api.OtherParameterTask
{
    public class CommonCalculationHelper
    {
        /// <summary>
        /// Does nothing here; because it is virtual, a derived helper can supply its own
        /// calculation for a row.
        /// </summary>
        public virtual void Numerical(HashObject Data)
        {
        }

        /// <summary>
        /// 本位币价税合计----》价税合计
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="Currency"></param>
        public void NTotalToTotal(HashObject entry, CurrencyBaseInfoEntity Currency)
        {
            // Converts ntotal with getStandardMoney and stores the result as total. A null ntotal
            // stays null, and a null currency copies the value unchanged. Example: ntotal 100 with
            // Rate 2 and BasisType 1 gives total 50.
            decimal? ntotal = entry.GetValue<decimal>("ntotal");
            decimal? qty = entry.GetValue<decimal>("qty");
            decimal? total = null;
            total = this.getStandardMoney(ntotal, Currency);
            // The final value goes through ToTotal or ToPrice only while
            // UserConfigSetting.Rounding is false; every method here that writes to the entry uses
            // this same gate.
            if (!UserConfigSetting.Rounding)
                total = total.ToTotal();
            entry["total"] = total;
        }

        /// <summary>
        /// 本位币价税合计----》单价
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="Currency"></param>
        public void NTotalToPrice(HashObject entry, CurrencyBaseInfoEntity Currency)
        {
            var db = 1;

            decimal? ntotal = entry.GetValue<decimal>("ntotal");
            decimal? qty = entry.GetValue<decimal>("qty");
            decimal? price = null;
            // A null or zero qty ends the method before any division, so any price already in the
            // entry is left untouched.
            if (qty == null || qty == 0)
                return;

            // The converted total always goes through ToTotal before the division, whatever the
            // Rounding setting; only the final price is gated. Example: ntotal 100 with Rate 2 and
            // BasisType 1 gives 50, and qty 4 then gives price 12.5.
            decimal? total = this.getStandardMoney(ntotal, Currency).ToTotal();
            price = total / (qty ?? db);

            if (!UserConfigSetting.Rounding)
                price = price.ToPrice();
            entry["price"] = price;
        }

        /// <summary>
        /// 本位币价税合计----》辅单位单价
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="Currency"></param>
        public void NTotalToMPrice(HashObject entry, CurrencyBaseInfoEntity Currency)
        {
            var db = 1;
            decimal? ntotal = entry.GetValue<decimal>("ntotal");
            decimal? mqty = entry.GetValue<decimal>("mqty");
            decimal? price = null;
            // Works like NTotalToPrice but divides by mqty and writes mprice; a null or zero mqty
            // leaves mprice unchanged.
            if (mqty == null || mqty == 0)
                return;

            decimal? total = this.getStandardMoney(ntotal, Currency).ToTotal();
            price = total / (mqty ?? db);

            if (!UserConfigSetting.Rounding)
                price = price.ToPrice();
            entry["mprice"] = price;
        }

        /// <summary>
        /// 折扣价税合计----》折扣金额
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="Currency"></param>
        public void NDiscountTotalToDiscountTotal(HashObject entry, CurrencyBaseInfoEntity Currency)
        {
            decimal? ndiscounttotal = entry.GetValue<decimal>("ndiscounttotal");
            decimal? qty = entry.GetValue<decimal>("qty");
            decimal? total = null;
            // Mirrors NTotalToTotal for ndiscounttotal and writes discounttotal, which TaxMoney
            // later reads as one of its inputs.
            total = this.getStandardMoney(ndiscounttotal, Currency);
            if (!UserConfigSetting.Rounding)
                total = total.ToTotal();
            entry["discounttotal"] = total;
        }

        /// <summary>
        /// 折扣价税合计----》折扣单价
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="Currency"></param>
        public void NDiscountTotalToDiscountPrice(HashObject entry, CurrencyBaseInfoEntity Currency)
        {
            var db = 1;
            decimal? ndiscounttotal = entry.GetValue<decimal>("ndiscounttotal");
            decimal? qty = entry.GetValue<decimal>("qty");
            decimal? price = null;
            // Uses the same qty guard and formula as NTotalToPrice, applied to ndiscounttotal, and
            // writes the result to discountprice.
            if (qty == null || qty == 0)
                return;

            decimal? total = this.getStandardMoney(ndiscounttotal, Currency).ToTotal();
            price = total / (qty ?? db);

            if (!UserConfigSetting.Rounding)
                price = price.ToPrice();
            entry["discountprice"] = price;
        }

        /// <summary>
        /// 折扣价税合计----》辅单位折扣单价
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="Currency"></param>
        public void NDiscountTotalToMDiscountPrice(HashObject entry, CurrencyBaseInfoEntity Currency)
        {
            int db = 1;
            decimal? ndiscounttotal = entry.GetValue<decimal>("ndiscounttotal");
            decimal? mqty = entry.GetValue<decimal>("mqty");

            decimal? price = null;
            // Uses the mqty guard and the same convert, round and divide steps on ndiscounttotal,
            // and writes mdiscountprice.
            if (mqty == null || mqty == 0)
                return;

            decimal? total = this.getStandardMoney(ndiscounttotal, Currency).ToTotal();
            price = total / (mqty ?? db);
            if (!UserConfigSetting.Rounding)
                price = price.ToPrice();
            entry["mdiscountprice"] = price;
        }

        /// <summary>
        /// 本位币税金----》税金
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="Currency"></param>
        public void NTaxTotalToTaxTotal(HashObject entry, CurrencyBaseInfoEntity Currency)
        {
            decimal? ntaxtotal = entry.GetValue<decimal>("ntaxtotal");
            decimal? qty = entry.GetValue<decimal>("qty");
            decimal? total = null;
            // The converted ntaxtotal is stored as taxtotal, the other input that TaxMoney reads.
            total = this.getStandardMoney(ntaxtotal, Currency);
            if (!UserConfigSetting.Rounding)
                total = total.ToTotal();
            entry["taxtotal"] = total;
        }

        /// <summary>
        /// 本位币税金----》税金单价
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="Currency"></param>
        public void NTaxTotalToTaxPrice(HashObject entry, CurrencyBaseInfoEntity Currency)
        {
            int db = 1;

            decimal? ntaxtotal = entry.GetValue<decimal>("ntaxtotal");
            decimal? qty = entry.GetValue<decimal>("qty");
            decimal? price = null;
            // After the qty guard, the converted and ToTotal-rounded ntaxtotal is divided by qty
            // and stored as taxprice.
            if (qty == null || qty == 0)
                return;

            decimal? total = this.getStandardMoney(ntaxtotal, Currency).ToTotal();
            price = total / (qty ?? db);

            if (!UserConfigSetting.Rounding)
                price = price.ToPrice();
            entry["taxprice"] = price;
        }

        /// <summary>
        /// 本位币税金减本位币折扣价税合计----》本位币税款
        /// </summary>
        /// <param name="entry"></param>
        public void NTaxMoney(HashObject entry)
        {
            decimal? ntaxtotal = entry.GetValue<decimal>("ntaxtotal");
            decimal? ndiscounttotal = entry.GetValue<decimal>("ndiscounttotal");
            // Subtracts the base amounts directly, with no currency conversion. If either value is
            // null, the lifted operator gives null, and that null is stored. Example: ntaxtotal 30
            // and ndiscounttotal 20 give ntaxmoney 10.
            var ntaxmoney = ntaxtotal - ndiscounttotal;

            if (!UserConfigSetting.Rounding)
                ntaxmoney = ntaxmoney.ToTotal();

            entry["ntaxmoney"] = ntaxmoney;
        }

        /// <summary>
        /// 本位币税金----》辅单位税金单价
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="Currency"></param>
        public void NTaxTotalToMTaxPrice(HashObject entry, CurrencyBaseInfoEntity Currency)
        {
            var db = 1;

            decimal? ntaxtotal = entry.GetValue<decimal>("ntaxtotal");
            decimal? mqty = entry.GetValue<decimal>("mqty");

            decimal? price = null;
            // Follows the mqty version of the same steps for ntaxtotal and writes mtaxprice.
            if (mqty == null || mqty == 0)
                return;

            decimal? total = this.getStandardMoney(ntaxtotal, Currency).ToTotal();
            price = total / (mqty ?? db);
            if (!UserConfigSetting.Rounding)
                price = price.ToPrice();
            entry["mtaxprice"] = price;
        }

        /// <summary>
        /// 税金减折扣价税合计----》税款
        /// </summary>
        /// <param name="entry"></param>
        public void TaxMoney(HashObject entry)
        {
            // Reads the converted taxtotal and discounttotal keys. NTaxTotalToTaxTotal and
            // NDiscountTotalToDiscountTotal must run first for the result to reflect the current
            // base amounts.
            decimal? ntaxtotal = entry.GetValue<decimal>("taxtotal");
            decimal? ndiscounttotal = entry.GetValue<decimal>("discounttotal");
            decimal? taxmoney = null;

            taxmoney = ntaxtotal - ndiscounttotal;

            if (!UserConfigSetting.Rounding)
                taxmoney = taxmoney.ToTotal();

            entry["taxmoney"] = taxmoney;
        }

        /// <summary>
        /// 本位币价税合计乘折扣----》本位币折扣价税合计
        /// </summary>
        /// <param name="entry"></param>
        public void NTotalToNDiscountTotal(HashObject entry)
        {
            decimal? ntotal = entry.GetValue<decimal>("ntotal");
            decimal? discount = entry.GetValue<decimal>("discount");

            // Multiplies ntotal by discount, e.g. 200 × 0.9 = 180; a null in either gives null.
            // The NDiscountTotal methods and NTaxMoney read this key, so it has to be written
            // before they run.
            var ndiscounttotal = ntotal * discount;
            if (!UserConfigSetting.Rounding)
                ndiscounttotal = ndiscounttotal.ToTotal();
            entry["ndiscounttotal"] = ndiscounttotal;
        }

        public void MQtyToNTotal(HashObject entry)
        {
            decimal? nmprice = entry.GetValue<decimal>("nmprice");
            decimal? mqty = entry.GetValue<decimal>("mqty");

            // Multiplies mqty by nmprice to give ntotal, e.g. 5 × 12 = 60. NTotalToTotal,
            // NTotalToPrice, NTotalToMPrice and NTotalToNDiscountTotal all read this key.
            var ntotal = mqty * nmprice;

            if (!UserConfigSetting.Rounding)
                ntotal = ntotal.ToTotal();

            entry["ntotal"] = ntotal;
        }

        public void MQtyToNTaxTotal(HashObject entry)
        {
            decimal? nmtaxprice = entry.GetValue<decimal>("nmtaxprice");
            decimal? mqty = entry.GetValue<decimal>("mqty");

            // Applies the same product on the tax side: mqty × nmtaxprice becomes ntaxtotal, which
            // the NTaxTotal methods and NTaxMoney read.
            var ntaxtotal = mqty * nmtaxprice;
            if (!UserConfigSetting.Rounding)
                ntaxtotal = ntaxtotal.ToTotal();
            entry["ntaxtotal"] = ntaxtotal;
        }

        /// <summary>
        /// 获得真正的折本位币金额
        /// </summary>
        /// <param name="money">传入要折算的金额</param>
        /// <param name="currency"> 传入要折算的币种</param>
        /// <returns></returns>
        public decimal? getStandardMoney(decimal? money, CurrencyBaseInfoEntity currency)
        {
            // A null amount or a null currency returns the amount unchanged, so a caller can pass
            // a GetCurrency result that found no row.
            if (!money.HasValue)
                return money;
            // BasisType 1 divides by Rate and any other BasisType multiplies. With Rate 4, an
            // amount of 100 becomes 25 under BasisType 1 and 400 otherwise.
            if (currency == null)
                return money;
            //折算金额
            if (currency.BasisType != 1)
                return money * currency.Rate;
            else
                return money / currency.Rate;
        }

        /// <summary>
        /// 通过币别Id获取币别信息
        /// </summary>
        /// <param name="CID"></param>
        /// <returns></returns>
        public CurrencyBaseInfoEntity GetCurrency(int CID)
        {
            // Each call creates its own context from the factory resolved under an empty key and
            // disposes it when the using block ends.
            using (var dbcontext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                CurrencyBaseInfoEntity currency = new CurrencyBaseInfoEntity();
                string sql = "SELECT TOP 1 CID,UserCode,FullName,Rate,BasisType,PyCode,Deleted,Sysrow FROM Ac_Currency where CID=@cid";
                var sqlPa = new SqlDbParameters();
                sqlPa.Add("@cid", CID);
                // The CID is passed as @cid; when no row matches, the method returns whatever
                // QueryFirstOrDefault gives for an empty result.
                currency = dbcontext.QueryFirstOrDefault<CurrencyBaseInfoEntity>(sql, sqlPa);
                return currency;
            }
        }

        /// <summary>
        /// Type 1 is treated as a save; any other value takes the second branch, which differs only
        /// in how it builds the error message.
        /// </summary>
        public virtual ApiBillResultOutput PackResultInfo(BillResultOutput result, int Type)
        {
            ApiBillResultOutput output = new ApiBillResultOutput();
            List<ValidationError> error = new List<ValidationError>();
            try
            {
                output.Success = true;

                if (Type == 1) //如果保存
                {
                    // A non-null Result whose BillNumberid is zero or less counts as a failure:
                    // its Message becomes the only error and Success is set to false.
                    if (result.Result != null && result.Result.BillNumberid <= 0) //如果保存出错,单据唯一号为0
                    {
                        var BillResult = result.Result;
                        error.Add(new ValidationError()
                        {
                            Field = "",
                            ErrorMessage = BillResult.Message,
                            RowIndex = 0,
                            InorOut = 0,
                            ShowDialog = BillResult.ShowDialog
                        });

                        output.Errors = error;
                        output.Result = result.Result;
                        output.Success = false;
                    }
                    else
                    {
                        // Otherwise, any non-null Errors list, even an empty one, marks the output
                        // as failed; Result and Errors are passed through as they are.
                        if (result.Errors != null)
                        {
                            output.Success = false;
                        }

                        output.Result = result.Result;
                        output.Errors = result.Errors;
                    }
                }
                else
                {
                    if (result.Result != null && result.Result.BillNumberid <= 0) //如果保存出错,单据唯一号为0
                    {
                        var BillResult = result.Result;
                        // MetaData is cast to List<string>. If it holds another type, the cast
                        // throws and the catch block returns the input's Result and Errors with
                        // Success false.
                        var resultlist = (List<string>)BillResult.MetaData;
                        string message = string.Empty;
                        message = BillResult.Message;

                        if (resultlist != null && resultlist.Count > 0)
                        {
                            // When reasons are present, Message is replaced by a fixed prefix
                            // followed by numbered entries. For example, ["A","B"] gives the
                            // prefix followed by "1.A!  2.B!  ".
                            message = "原因如下";
                            int num = 1;
                            foreach (var item in resultlist)
                            {
                                message += (num.ToString()+ ".")+ item+ "!  ";
                                num++;
                            }
                        }

                        error.Add(new ValidationError()
                        {
                            Field = "",
                            ErrorMessage = message,
                            RowIndex = 0,
                            InorOut = 0,
                            ShowDialog = BillResult.ShowDialog
                        });

                        output.Errors = error;
                        output.Result = result.Result;
                        output.Success = false;
                    }
                    else
                    {
                        if (result.Errors != null)
                        {
                            output.Success = false;
                        }
                        output.Result = result.Result;
                        output.Errors = result.Errors;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception during the mapping falls back to copying the input's Result and
                // Errors and reporting failure.
                output.Success = false;
                output.Result = result.Result;
                output.Errors = result.Errors;
                return output;
            }

            return output;
        }

        public BillBatchPassInfoDto GetBillInfo(int BillnumberID, BillType BillType)
        {
            using (var dbcontext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                BillBatchPassInfoDto model = new BillBatchPassInfoDto();
                List<BillBatchPassInfoDetail> details = new List<BillBatchPassInfoDetail>();
                var sqlPa = new SqlDbParameters();
                // The table name comes from BillTypeOfTable and is placed in the SQL inside
                // brackets, while the bill id and bill type are sent as parameters.
                string Table = BillTypeOfTable.GetIndexTable(BillType);

                sqlPa.Add("@BillnumberID", BillnumberID);
                sqlPa.Add("@BillType", (int)BillType);
                int intBilltype = (int)BillType;

                // Bill types in this set leave bid out of the SELECT, and those in the next set
                // leave dealbid out. For example, 205 is in both and gets neither column, 162 is
                // only in the second and gets bid, and 107 is only in the first and gets dealbid.
                HashSet<int> HideIDSqlTables = new HashSet<int>
                {
                       205, 206, 727, 728, 729, 306, 55, 27, 159, 204,
                       700, 701, 703, 704, 707, 708, 705, 709, 706, 710,
                       711, 712, 800, 801, 204, 827, 828, 829, 107, 108,
                       109
                };

                HashSet<int> HideSqlTables = new HashSet<int>
                {
                       205, 206, 727, 728, 729, 306, 55, 27, 159, 204,
                       700, 701, 703, 704, 707, 708, 705, 709, 706, 710,
                       711, 712, 162, 163
                };
                bool hasID = !HideIDSqlTables.Contains(intBilltype);
                bool hasDealBID = !HideSqlTables.Contains(intBilltype);

                string sql = "select billnumberid,billtype,billcode,billdate,billtime";

                if (hasID)
                {
                    sql += ",bid";
                }

                if (hasDealBID)
                {
                    sql += ",dealbid";
                }
                sql += " from [" + Table + @"] WHERE BillnumberID=@BillnumberID and BillType=@BillType";

                // Only the first matching row is used, and it is added even when nothing matched.
                // BillInfos therefore always holds exactly one element, which may be the default
                // value.
                var BillInfo = dbcontext.Query<BillBatchPassInfoDetail>(sql, sqlPa).FirstOrDefault();
                details.Add(BillInfo);
                model.BillInfos = details;
                return model;
            }
        }

        public List<Api_OrderBillOutPutDto> GetOrderBill_QqdID(string qqdIDs, BillType billtype)
        {
            using (var dbcontext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                string Table = BillTypeOfTable.GetDetailTable(billtype);
                var sqlPa = new SqlDbParameters();
                sqlPa.Add("@qqdid", qqdIDs);
                // The ids arrive as one comma-separated string parameter, and dbo.F_Split is
                // joined on its column a to match each detail row's qqdid. The detail table is
                // chosen by bill type.
                string sql = @"select BillNumberID,BillType,ID,qqdid,GoodsNumber,ProduceDate,ValidDate,GoodsCostPrice,GoodsCostOrder from " + Table + @" a inner join dbo.F_Split(@qqdid,',')b on a.qqdid = b.a";

                var entrys = dbcontext.Query<Api_OrderBillOutPutDto>(sql,sqlPa).ToList();
                return entrys;
            }
        }

        public List<Api_OrderBillOutPutDto> GetOrderBill_OrderID(string orderids)
        {
            using (var dbcontext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var sqlPa = new SqlDbParameters();
                sqlPa.Add("@orderids", orderids);
                // Uses the same split-and-join approach as GetOrderBill_QqdID, but queries
                // bill_orderbill and matches on id; when nothing matches, the result is an empty
                // list.
                string sql = @"select BillNumberID,BillType,ID
                            ,pid,cargoid,kid
                            ,uid,muid,FloatUnitMsg,MUnitRate,floatuid,MUnitMsg,isbaseunitid,FloatUnitRate
                            ,Tax,Discount
                            ,price,NPrice,DiscountPrice,NDiscountPrice,TaxPrice,NTaxPrice,MPrice,NMPrice,MDiscountPrice
                            ,NMDiscountPrice,MTaxPrice,NMTaxPrice 
                            ,ItemID,IsService,GoodsNumber,ProduceDate,ValidDate 
                            from bill_orderbill a inner join dbo.F_Split(@orderids,',')b on a.id = b.a";

                var entrys = dbcontext.Query<Api_OrderBillOutPutDto>(sql,sqlPa).ToList();
                return entrys;
            }
        }
    }
}
