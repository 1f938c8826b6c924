/*
 * Converts a bill's original-currency amounts into base-currency totals and unit prices, and also
 * packages bill results and bill header rows for API replies. Numerical walks the "details" rows
 * of a request object and hands each row to AllCalculationChange. That method loads the currency,
 * may override its rate, runs nine conversion steps, then derives taxmoney from two of the totals
 * just written. Every conversion goes through getStandardMoney. The ToTotal/ToPrice steps are
 * applied only when UserConfigSetting.Rounding is false. PackResultInfo and GetBillInfo stand
 * apart from the calculation path.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Currency;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
namespace TelriDor.Web.Api.OtherParameterTask
{
    /// <summary>
    /// Holds no fields, so each call depends only on its arguments, the database and
    /// UserConfigSetting.Rounding.
    /// </summary>
    public class CommonCalculation : ICommonCalculation, ITransientDependency
    {
        /// <summary>
        /// 调用数量变化方法
        /// </summary>
        /// <param name="Data"></param>
        public void Numerical(HashObject Data)
        {
            // The rows are changed in place by the loop below and then stored back under
            // "details".
            var table = Data.GetValue<object>("details").ToHashObjectList();
            // A missing cid becomes 0 and is still passed to GetCurrency; when no currency row is
            // found, every amount is copied over unconverted.
            int CID = Data["cid"] != null ? Convert.ToInt32(Data["cid"]) : 0;

            // A rate of 0 means "no override": the currency's stored Rate is used instead.
            decimal rate = Data.GetValue<decimal>("rate");
            foreach (var entry in table)
            {
                // Each row triggers its own GetCurrency query, so n rows cost n lookups of the
                // same CID.
                AllCalculationChange(entry, CID, rate);
            }
            Data["details"] = table;
        }

        /// <summary>
        /// 调用数量变化方法
        /// </summary>
        public void AllCalculationChange(HashObject entry, int CID, decimal Rate)
        {
            // A fresh entity is loaded per call, so the rate override below affects only this
            // row's conversion.
            var currencyEntity = GetCurrency(CID);
            if (Rate != 0 && currencyEntity != null)
                currencyEntity.Rate = Rate;


            // The six price steps only read "n" fields and the quantities, so their order among
            // themselves does not matter.
            NTotalToTotal(entry, currencyEntity);
            NTotalToPrice(entry, currencyEntity);
            NTotalToMPrice(entry, currencyEntity);
            NDiscountTotalToDiscountTotal(entry, currencyEntity);
            NDiscountTotalToDiscountPrice(entry, currencyEntity);
            NDiscountTotalToMDiscountPrice(entry, currencyEntity);
            NTaxTotalToTaxTotal(entry, currencyEntity);
            NTaxTotalToTaxPrice(entry, currencyEntity);
            NTaxTotalToMTaxPrice(entry, currencyEntity);
            // Must stay last: it reads "taxtotal" and "discounttotal", which the total steps above
            // have just written.
            TaxMoney(entry);
        }




        /// <summary>
        /// 原币金额（未税）->金额
        /// </summary>
        public void NTotalToTotal(HashObject entry, CurrencyBaseInfoEntity Currency)
        {
            decimal? ntotal = entry.GetValue<decimal>("ntotal");
            decimal? qty = entry.GetValue<decimal>("qty");

            // Example: ntotal 100 with Rate 5 gives 20 when BasisType is 1, and 500 for any other
            // BasisType.
            decimal? _value = getStandardMoney(ntotal, Currency);

            // When Rounding is true the raw converted value is stored with no ToTotal step.
            if (!UserConfigSetting.Rounding)
            {
                _value = _value.ToTotal();
            }
            entry["total"] = _value;
        }
        /// <summary>
        /// 原币金额（未税）->单价
        /// </summary>
        public void NTotalToPrice(HashObject entry, CurrencyBaseInfoEntity Currency)
        {
            int _DQtyUnit = 1;
            decimal? ntotal = entry.GetValue<decimal>("ntotal");
            decimal? qty = entry.GetValue<decimal>("qty");

            decimal? _price = null;
            // A missing or zero quantity returns early, which avoids dividing by zero and leaves
            // any existing "price" value untouched.
            if (qty == null || qty == 0)
            {
                return;
            }

            // Unlike NTotalToTotal, ToTotal is applied here regardless of the setting, before
            // dividing. Example: converted total 500 with qty 4 gives a price of 125.
            decimal? _value = getStandardMoney(ntotal, Currency).ToTotal();
            _price = _value / (qty == null ? _DQtyUnit : qty);
            if (!UserConfigSetting.Rounding)
            {
                _price = _price.ToPrice();
            }

            entry["price"] = _price;
        }
        /// <summary>
        /// 原币金额（未税）->辅单价
        /// </summary>
        public void NTotalToMPrice(HashObject entry, CurrencyBaseInfoEntity Currency)
        {
            int _DQtyUnit = 1;
            decimal? ntotal = entry.GetValue<decimal>("ntotal");
            // Same as NTotalToPrice, but divides by "mqty" and writes "mprice".
            decimal? mqty = entry.GetValue<decimal>("mqty");

            decimal? _mprice = null;
            if (mqty == null || mqty == 0)
            {
                return;
            }

            decimal? _value = getStandardMoney(ntotal, Currency).ToTotal();
            _mprice = _value / (mqty == null ? _DQtyUnit : mqty);
            if (!UserConfigSetting.Rounding)
            {
                _mprice = _mprice.ToPrice();
            }

            entry["mprice"] = _mprice;
        }
        /// <summary>
        /// 原币折扣额->折扣额
        /// </summary>
        public void NDiscountTotalToDiscountTotal(HashObject entry, CurrencyBaseInfoEntity Currency)
        {
            // Same pattern as NTotalToTotal, applied to the discount amount.
            decimal? ntotal = entry.GetValue<decimal>("ndiscounttotal");
            decimal? qty = entry.GetValue<decimal>("qty");

            decimal? _value = getStandardMoney(ntotal, Currency);

            if (!UserConfigSetting.Rounding)
            {
                _value = _value.ToTotal();
            }
            entry["discounttotal"] = _value;
        }
        /// <summary>
        /// 原币折扣额->折扣价
        /// </summary>
        public void NDiscountTotalToDiscountPrice(HashObject entry, CurrencyBaseInfoEntity Currency)
        {
            int _DQtyUnit = 1;
            decimal? ntotal = entry.GetValue<decimal>("ndiscounttotal");
            decimal? qty = entry.GetValue<decimal>("qty");

            decimal? _price = null;
            if (qty == null || qty == 0)
            {
                return;
            }

            // Discount price is the converted discount total after ToTotal, divided by qty, e.g.
            // 40 / 8 = 5.
            decimal? _value = getStandardMoney(ntotal, Currency).ToTotal();
            _price = _value / (qty == null ? _DQtyUnit : qty);
            if (!UserConfigSetting.Rounding)
            {
                _price = _price.ToPrice();
            }

            entry["discountprice"] = _price;
        }
        /// <summary>
        /// 原币折扣额->M折扣价
        /// </summary>
        public void NDiscountTotalToMDiscountPrice(HashObject entry, CurrencyBaseInfoEntity Currency)
        {
            int _DQtyUnit = 1;
            // Divides the converted discount total by "mqty" instead of "qty".
            decimal? ntotal = entry.GetValue<decimal>("ndiscounttotal");
            decimal? mqty = entry.GetValue<decimal>("mqty");

            decimal? _mprice = null;
            if (mqty == null || mqty == 0)
            {
                return;
            }

            decimal? _value = getStandardMoney(ntotal, Currency).ToTotal();
            _mprice = _value / (mqty == null ? _DQtyUnit : mqty);
            if (!UserConfigSetting.Rounding)
            {
                _mprice = _mprice.ToPrice();
            }

            entry["mdiscountprice"] = _mprice;
        }
        /// <summary>
        /// 原币税额->税额
        /// </summary>
        public void NTaxTotalToTaxTotal(HashObject entry, CurrencyBaseInfoEntity Currency)
        {
            // Same pattern as NTotalToTotal, applied to the tax amount.
            decimal? ntotal = entry.GetValue<decimal>("ntaxtotal");
            decimal? qty = entry.GetValue<decimal>("qty");

            decimal? _value = getStandardMoney(ntotal, Currency);

            if (!UserConfigSetting.Rounding)
            {
                _value = _value.ToTotal();
            }
            entry["taxtotal"] = _value;
        }
        /// <summary>
        /// 原币税额->含税价
        /// </summary>
        public void NTaxTotalToTaxPrice(HashObject entry, CurrencyBaseInfoEntity Currency)
        {
            int _DQtyUnit = 1;
            decimal? ntotal = entry.GetValue<decimal>("ntaxtotal");
            decimal? qty = entry.GetValue<decimal>("qty");

            decimal? _price = null;
            if (qty == null || qty == 0)
            {
                return;
            }

            // Tax price is the converted tax total after ToTotal, divided by qty, e.g. 113 / 2 =
            // 56.5.
            decimal? _value = getStandardMoney(ntotal, Currency).ToTotal();
            _price = _value / (qty == null ? _DQtyUnit : qty);
            if (!UserConfigSetting.Rounding)
            {
                _price = _price.ToPrice();
            }

            entry["taxprice"] = _price;
        }
        /// <summary>
        /// 原币税额->辅含税价
        /// </summary>
        public void NTaxTotalToMTaxPrice(HashObject entry, CurrencyBaseInfoEntity Currency)
        {
            int _DQtyUnit = 1;
            decimal? ntotal = entry.GetValue<decimal>("ntaxtotal");
            decimal? mqty = entry.GetValue<decimal>("mqty");

            decimal? _mprice = null;
            if (mqty == null || mqty == 0)
            {
                return;
            }

            // Same as NTaxTotalToTaxPrice, but divides by "mqty" and writes "mtaxprice".
            decimal? _value = getStandardMoney(ntotal, Currency).ToTotal();
            _mprice = _value / (mqty == null ? _DQtyUnit : mqty);
            if (!UserConfigSetting.Rounding)
            {
                _mprice = _mprice.ToPrice();
            }

            entry["mtaxprice"] = _mprice;

        }

        public void TaxMoney(HashObject entry)
        {
            // Uses the base-currency values already stored on the row, not the original-currency
            // fields.
            decimal? taxtotal = entry.GetValue<decimal>("taxtotal");
            decimal? discounttotal = entry.GetValue<decimal>("discounttotal");
            decimal? taxmoney = null;// 税价合计
            // Example: taxtotal 113 and discounttotal 10 give a taxmoney of 103.
            taxmoney = taxtotal - discounttotal;

            if (!UserConfigSetting.Rounding)
            {
                taxmoney = taxmoney.ToTotal();
            }
            entry["taxmoney"] = taxmoney;
        }

        /// <summary>
        /// 获得基础金额
        /// </summary>
        public decimal? getStandardMoney(decimal? money, CurrencyBaseInfoEntity currency)
        {
            // A null amount or null currency comes back unchanged, so an unknown currency leaves
            // figures as entered.
            if (money == null)
                return money;
            if (currency == null)
                return money;
            // BasisType 1 divides by Rate and every other value multiplies. With BasisType 1 the
            // Rate must be nonzero, since decimal division by zero throws.
            if (currency.BasisType != 1)
                return money * currency.Rate;
            return money / currency.Rate;
        }

        public CurrencyBaseInfoEntity GetCurrency(int CID)
        {
            // Each lookup opens its own context, which is disposed when the using block ends.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                CurrencyBaseInfoEntity entity = new CurrencyBaseInfoEntity();
                // CID is bound as the @cid parameter. The result may be null when nothing matches,
                // which AllCalculationChange and getStandardMoney both allow for.
                var sql = @"SELECT TOP 1 CID,UserCode,FullName,Rate,BasisType,PyCode,Deleted,Sysrow FROM Ac_Currency where CID=@cid";
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@cid", CID);
                entity = db.QueryFirstOrDefault<CurrencyBaseInfoEntity>(sql, parameters);
                return entity;
            }
        }




        /// <summary>
        ///  Type=1  Save 用这个 Pass  Unpass 统一用这个处理
        /// </summary>
        public ApiBillResultOutput PackResultInfo(BillResultOutput result, int Type)
        {
            ApiBillResultOutput outPut = new ApiBillResultOutput();
            List<TelriDor.Web.Core.Billings.Validation.ValidationError> errors = new List<TelriDor.Web.Core.Billings.Validation.ValidationError>();
            try
            {
                // Success starts true and is cleared by whichever failure case below applies.
                outPut.Success = true;

                // Type 1 passes the handler's Message through unchanged; every other Type may
                // rebuild it from MetaData.
                if (Type == 1)
                {
                    // A non-null Result with BillNumberid of zero or less counts as failure and is
                    // reported as a single ValidationError built from the handler.
                    if (result.Result != null && result.Result.BillNumberid <= 0)
                    {
                        var handle = result.Result;

                        errors.Add(new TelriDor.Web.Core.Billings.Validation.ValidationError { Field = "", ErrorMessage = handle.Message, RowIndex = 0, InorOut = 0, ShowDialog = handle.ShowDialog });
                        outPut.Errors = errors;
                        outPut.Result = result.Result;
                        outPut.Success = false;
                    }
                    else
                    {
                        // Otherwise any non-null Errors list, even an empty one, marks the output
                        // as failed.
                        if (result.Errors != null)
                        {
                            outPut.Success = false;
                        }
                        outPut.Result = result.Result;
                        outPut.Errors = result.Errors;
                    }
                }
                else
                {
                    if (result.Result != null && result.Result.BillNumberid <= 0)
                    {
                        var handle = result.Result;

                        // MetaData is used only if it really is a List<string>; any other type
                        // makes the cast null and the plain Message is kept.
                        var MetaData = handle.MetaData as List<string>;

                        string message = string.Empty;
                        message = handle.Message;
                        if (MetaData != null && MetaData.Count > 0)
                        {
                            // Example: MetaData ["A","B"] yields "原因如下1.A!  2.B!  ", with
                            // numbering starting at 1.
                            message = "原因如下";
                            int count = 1;
                            foreach (var item in MetaData)
                            {
                                message = message + count + "." + item + "!  ";
                                count++;
                            }
                        }

                        errors.Add(new TelriDor.Web.Core.Billings.Validation.ValidationError { Field = "", ErrorMessage = message, RowIndex = 0, InorOut = 0, ShowDialog = handle.ShowDialog });
                        outPut.Errors = errors;
                        outPut.Result = result.Result;
                        outPut.Success = false;
                    }
                    else
                    {
                        if (result.Errors != null)
                        {
                            outPut.Success = false;
                        }
                        outPut.Result = result.Result;
                        outPut.Errors = result.Errors;
                    }
                }

            }
            catch (Exception)
            {
                // On any exception the raw Result and Errors are copied, and Success keeps
                // whatever value it had reached before the throw.
                outPut.Result = result.Result;
                outPut.Errors = result.Errors;
                return outPut;
            }
            return outPut;
        }


        /// <summary>
        /// 获取单据基础信息
        /// </summary>
        public BillBatchPassInfoDto GetBillInfo(int BillnumberID, BillType BillType)
        {

            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {

                BillBatchPassInfoDto billBatchPassInfoDto = new BillBatchPassInfoDto();
                List<BillBatchPassInfoDetail> billBatchPassInfoDetail = new List<BillBatchPassInfoDetail>();
                SqlDbParameters parameters = new SqlDbParameters();
                // The table name comes from BillTypeOfTable and is inserted with string.Format,
                // while the id and type are bound as parameters.
                string tableName = BillTypeOfTable.GetIndexTable(BillType);
                parameters.Add("@BillnumberID", BillnumberID);
                parameters.Add("@BillType", (int)BillType);
                // FirstOrDefault may yield null, and it is added anyway, so BillInfos always holds
                // exactly one element, possibly null.
                var objBillInfo = db.Query<BillBatchPassInfoDetail>(string.Format(@"select billnumberid,billtype,billcode,billdate,billtime,bid,dealbid from {0} WHERE BillnumberID=@BillnumberID and BillType =@BillType", tableName), parameters).FirstOrDefault();
                billBatchPassInfoDetail.Add(objBillInfo);
                billBatchPassInfoDto.BillInfos = billBatchPassInfoDetail;

                return billBatchPassInfoDto;
            }
        }



    }
}
