/*
 * Holds a customer profile for display: identity fields, credit figures, month-end settlement
 * settings, last-sale dates and nested config, business and visit data objects. The read-only
 * CreditStr and MonthStr properties build display strings from the stored fields each time they
 * are read. DzDays cleans its input on assignment. ArLimitData is a separate flat record of credit
 * and total amounts keyed by bid, with credit and surplustotal nullable.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.CustomerProfile
{
    [EntityClassAttribute(LowerCaseKey = true)]
    public class CustomerProfileData
    {
        public int BId { get; set; }

        public string BUserCode { get; set; }

        public string BFullName { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// The -1 default makes CreditStr print "无限制" until a value is set, because any negative
        /// Credit counts as no limit; with UseCredit "200" and Credit -1 it yields "200/无限制".
        /// </summary>
        public decimal Credit { get; set; } = -1;

        public string UseCredit { get; set; }

        /// <summary>格式: 1100000/无限制</summary>
        public string CreditStr
             => UseCredit + "/" + (Credit < 0 ? "无限制" : Credit.ToTotal().ToString());
        
        /// <summary>最后销售订单时间</summary>
        public string LtSaleOrderDay { get; set; }

        /// <summary>最后销售出库单时间</summary>
        public string LtSaleOutsDay { get; set; }

        /// <summary>最后销售退货时间</summary>
        public string LtSaleRtDay { get; set; }

        public string ArMonth { get; set; }

        public string SkMonthDay { get; set; }

        public bool ChkskMonthDay { get; set; }

        public string _dzDays;
        /// <summary>
        /// The getter hands back the stored field with no further check, and the field is public.
        /// Writing _dzDays directly skips the normalisation the setter applies.
        /// </summary>
        public string DzDays
        {
            get
            {
                return _dzDays;
        }
            set
        {
                // Null or empty input is stored as empty; int.Parse throws on other non-numeric input. Values below 1 are stored as
                // empty, so "0" becomes "" and "15" stays "15".
                _dzDays = string.IsNullOrEmpty(value) || int.Parse(value) < 1 ? "" : value;
        }
        }

        /// <summary>
        /// 拼接的月结日
        /// </summary>
        public string MonthStr
        {
            get
            {
                // The flag picks the format. With ArMonth "1" and SkMonthDay "25" it gives "月结第 1
                // 个月，月结日 25". Otherwise ARLimitTime "30" gives "30天", and a null ARLimitTime gives
                // just "天".
                if (ChkskMonthDay)
                {
                    return string.Format("月结第 {0} 个月，月结日 {1}", ArMonth, SkMonthDay);
                }
                else
                {
                    return string.Format("{0}天", ARLimitTime);
                }
            }
        }

        public string ARLimitTime { get; set; }

        public CustomerBusinessConfigData CustomerBusinessConfigData { get; set; }

        public CustomerBusinessData CustomerBusinessData { get; set; }

        public CustomerLatelySaleConfigData CustomerLatelySaleConfigData { get; set; }

        public CustomerSaleTopConfigData CustomerSaleTopConfigData { get; set; }

        public CustomerVisitConfigData CustomerVisitConfigData { get; set; }

        public CustomerVisitData CustomerVisitData { get; set; }
    }

    [EntityClassAttribute(LowerCaseKey = true)]
	public class ArLimitData
	{
        public int bid { get; set; }

        public decimal? credit { get; set; }

        public decimal sartotal { get; set; }

		public decimal spreartotal { get; set; }


        public decimal saptotal { get; set; }

        public decimal spreaptotal { get; set; }

        public decimal? surplustotal { get; set; }
    }
}
