/*
 * Database-backed helpers for currency conversion and employee lookup. Currency reads the
 * currency's basistype, multiplies or divides by the rate, then rounds through
 * DigitConfigExtension.ToTotal. ConvertAtype calls Currency once per account row and once more for
 * the grand total, opening a new database context each time, and puts the rounding remainder on
 * the last row. FetchCheckeId finds an employee by full name and falls back to the current session
 * user.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Common.Caculator
{
    public class PublicAppCaculator : IPublicAppCaculator, ITransientDependency
    {
        protected IDbContextFactory DbContextFacotry { get; set; }
        public PublicAppCaculator(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// 多账户转存 外币转本币
        /// </summary>
        /// <param name="atypeInfo"></param>
        /// <param name="cid"></param>
        /// <param name="rate"></param>
        /// <returns></returns>
        public List<ATypeDetailEntity> ConvertAtype(List<ATypeDetailEntity> atypeInfo, int cid, decimal rate, ref decimal totalInMoney)
        {
            // A null list comes back as null and totalInMoney is left unchanged.
            if (atypeInfo == null)
                return atypeInfo;
            decimal atypePriceTotal = 0;
            decimal atypeTotal = 0;
            var i = 0;
            foreach (var dr in atypeInfo)
            {
                dr.Total = this.Currency(cid, dr.NTotalInMoney, Convert.ToDecimal(rate), "0");
                atypePriceTotal = atypePriceTotal + dr.NTotalInMoney;
                // Every row except the last is added to atypeTotal so the last row can absorb the
                // difference.
                if (i < atypeInfo.Count - 1)
                {
                    atypeTotal = atypeTotal + dr.Total;
                }
                i++;
            }
            // The total is converted from the raw sum, not summed from rounded rows; e.g. if two
            // rows convert to 1.33 each and the raw sum converts to 2.67, the last row becomes
            // 2.67 - 1.33 = 1.34.
            totalInMoney = this.Currency(cid, atypePriceTotal, Convert.ToDecimal(rate), "0");
            // For an empty list totalInMoney becomes the converted zero and no row is touched.
            if (atypeInfo.Count > 0)
                atypeInfo[atypeInfo.Count - 1].Total = totalInMoney - atypeTotal;

            return atypeInfo;
        }

        /// <summary>
        /// 获取结算人
        /// </summary>
        /// <param name="fullname"></param>
        /// <param name="maker"></param>
        public void FetchCheckeId(string fullname, ref int maker, ref string makername)
        {
            using (var db = DbContextFacotry.Create())
            {
                // TOP 1 picks a single row when several employees share the full name.
                var result = db.QueryFirstOrDefault<dynamic>(
                            "SELECT TOP 1 EID,FullName FROM Bas_Employee WHERE FullName = @fullname", new { fullname = fullname });
                if (result != null)
                {
                    maker = Convert.ToInt32(result.EID);
                    makername = result.FullName;
                }
                else
                {
                    // With no match the logged-in user's ID and name are used, so both ref values
                    // are set on either branch.
                    maker = SessionManager.EID;
                    makername = UserInfoSetting.UserName;

                }
            }
        }


        /// <summary>
        /// 货币转换
        /// </summary>
        /// <param name="cid"></param>
        /// <param name="money"></param>
        /// <param name="rate"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public decimal Currency(int cid, decimal money, decimal rate, params string[] type)
        {
            using (var db = DbContextFacotry.Create())
            {
                decimal outResult;
                string t = "1"; //1位出 0为入
                // Any type argument, whatever its value, switches t to "0"; ConvertAtype passes
                // "0".
                if (type.Length > 0)
                    t = "0";
                if (cid != 0)
                {
                    var result = db.QueryFirstOrDefault<dynamic>("SELECT basistype FROM Ac_Currency WHERE CId=@cid", new { cid = cid });
                    // Multiplies when basistype equals t and divides otherwise: with t "0", a
                    // basistype of "0" gives money * rate and "1" gives money / rate; a zero rate
                    // on the divide branch throws DivideByZeroException.
                    outResult = (result.basistype.ToString() == t) ? money * rate : money / rate; //1本币　0外币 
                }
                else
                {
                    // A cid of 0 skips the lookup and the rate, but the amount is still rounded
                    // below.
                    outResult = money;
                }


                return DigitConfigExtension.ToTotal(outResult);
            }
        }


    }
}
