using TelriDor.Web.Config;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using System.Web;
using System;
using TelriDor.DbConnection;

namespace TelriDor.Web.ReportModules.Common.ReportCommonSettings
{
    /// <summary>
    /// 获取成本价权限
    /// </summary>
    public static class LimitConfig
    {
        /// <summary>
        /// pricetype is an index into the permission array, and only indexes 0, 21, 22 and 24
        /// depend on a permission; 21, 22 and 24 are PriceNameEnum's ReferCostPrice, RecPrice and
        /// RecSalePrice. For example, index 21 is hidden when LIMIT_REFERENCE_COSTPRICE is false.
        /// Any index outside 0 to 24 throws IndexOutOfRangeException.
        /// </summary>
        public static string ShowCostPrice(int pricetype)
        {
            var showcostprice = "";

            if (!new[]{
                //是否显示成本价的权限
                LimitSetting.LIMIT_CHECKCOSTPRICE,
                true,
                true,
                true,
                true,
                true,
                true,
                true,
                true,
                true,
                true,
                true,
                true,
                true,
                true,
                true,
                true,
                true,
                true,
                true,
                true,
                LimitSetting.LIMIT_REFERENCE_COSTPRICE,
                LimitSetting.LIMIT_CHECKRECPRICE,
                true,
                LimitSetting.LIMIT_CHECKREC_SALE_PRICE
            }[pricetype])
            {
                // Four asterisks hide the price. An empty string means the price may be shown.
                showcostprice = "****";
            }
            else
            {
                showcostprice = "";
            }

			return showcostprice;
        }

		/// <summary>
		/// 单位转换
		/// </summary>
		/// <param name="qty"></param>
		/// <param name="unitrate"></param>
		/// <param name="unit1"></param>
		/// <param name="unit2"></param>
		/// <returns></returns>
		public static string Translate(decimal qty, decimal unitrate, string unit1, string unit2)
		{
			// Splits qty into whole secondary units (unit2) and a remainder in the main unit
			// (unit1). For example, qty 25 with unitrate 12 gives "2" + unit2 followed by the
			// formatted 1 + unit1. For -25 the result is "-2" + unit2 followed by -1 + unit1,
			// because the quotient is truncated toward zero. A unitrate of 0 throws
			// DivideByZeroException.
			decimal remainder;
			decimal x;

			string s = "";
			// 单位不同时才能转换数量
		    if (unit1 == unit2)
		    {
		        s = s + DigitConfigSetting.FormaDigit(Convert.ToDecimal(qty), DigitType.Qty) + unit1;
		        return s;
		    }
			
			// 求商数
			if (qty < 0)
			{
				if (Math.Abs(qty) / unitrate < 1)
				{
					x = 0;
				}
				else
				{
					x = decimal.MinusOne * Math.Floor(Math.Abs(qty) / unitrate);
				}
			}
			else
			{
				if ((qty / unitrate) >= 1)
				{
					x = Math.Floor(qty / unitrate);
				}
				else
				{
					x = 0;
				}
			}

			// 求辅单位数量
			if (x != 0)
			{
				// x is already a whole number at this point, so this Floor call only formats it.
				s = Math.Floor(x) + unit2;
			}

			// 求余数
			remainder = qty - x * unitrate;

			// 取小数部分
			if (remainder != 0)
			{
                remainder = Convert.ToDecimal( remainder);
			}

			// 求主单位数量, 余数不为零时，判断主单位数量是否存在
			if (remainder != 0)
			{
				s = s + DigitConfigSetting.FormaDigit(Convert.ToDecimal(remainder), DigitType.Qty) + unit1;
			}

			// 转换后辅单位和主单位数量都不存在时数量为0
			if (s == "")
			{
				// Zero is shown in the main unit, for example "0" + unit1.
				s = "0" + unit1;
			}

			return s;
		}
	}
}
