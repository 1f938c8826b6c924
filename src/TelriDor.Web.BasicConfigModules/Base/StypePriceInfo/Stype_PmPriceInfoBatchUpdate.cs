/*
 * Drives the batch price-update page. Initialize builds comma-separated lists of price fields and
 * display names from the permission switches in LimitSetting: a "new" list for the target and a
 * "current" list for the source. It also sets the scope text according to whether
 * pageParams.IsComb is 1. Save turns the posted dto and filter data into SQL text. It first adds
 * product code and name filter fragments, then checks the field names, operator, value and
 * decimals that get spliced into the statement. Only after that does it build an UPDATE that
 * recalculates one price column from another, plus a statement that resets negative values to
 * zero, and passes the dto to the base helper's SaveBatchUpdata.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Application.Dto.StypePriceInfo;
using TelriDor.Web.BasicConfigModules.Base.Stype.PageActions;
using TelriDor.Web.BasicConfigModules.Base.StypePriceInfo.PageRefrences;
using TelriDor.Web.Config;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace TelriDor.Web.BasicConfigModules.Base.StypePriceInfo
{
    /// <summary>
    /// 商品价格参数批量更新
    /// </summary>
    [NeedLogin]
    public class Stype_PmPriceInfoBatchUpdate : Stype_PmPIFPageHelper<StypePmPriceInfoPageAction, StypePmPriceInfoBatchUpdatePageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            InitContext();
        }

        #region 初始化数据
        /// <summary>
        /// 初始化页面数据
        /// </summary>
        /// <returns></returns>
        private void InitContext()
        {
            Context["title"] = "商品";
            Context["scope"] = "系统中";
            // Only IsComb equal to 1 switches the scope text and the source list; any other value,
            // including 0, takes the default branch.
            if(pageParams.IsComb==1)
            {
                Context["scope"] = "选中";
            }
            // Flag 0 gives the 新 prefix for the destination list. GetPrePrice treats every
            // non-zero flag alike, so the 2 and 1 branches below yield the same string.
            var strNewProList = GetPrePrice(0);
            var strProList = string.Empty;
            if (pageParams.IsComb == 1)
            {
                strProList = GetPrePrice(2);
            }
            else
            {
                strProList = GetPrePrice(1);
            }
            
            Context["newList"] = strNewProList;
            Context["list"] = strProList;
        }
        #endregion

        #region Helpers
        /// <summary>
        /// 保存
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool Save(StypePmPriceBatchDto dto, IHashObject data)
        {
            // Filters are added before validation; IsSafeBatchDto checks only the price fields,
            // operator, value and decimals, not these filter fragments.
            dto = productBaseInfoFilter(dto, data);
            if (!IsSafeBatchDto(dto))
            {
                // A rejected dto returns false before any SQL is built or the app service is
                // called.
                return false;
            }

            StringBuilder strSql = new StringBuilder(500);
            StringBuilder strSqlZero = new StringBuilder(500);
            // Worked example: DestPriceFiled presaleprice1, SrcPriceFiled prebuyprice1,
            // OperatorStr *, Value 1.2 and RoundDecimals 2 give SET presaleprice1 =
            // ROUND(ISNULL(r.prebuyprice1, 0.0) * 1.2, 2). A missing source price therefore counts
            // as 0.
            strSql.AppendFormat(" UPDATE bas_Ptype_StypePrice SET {0} = ", dto.DestPriceFiled);
            strSql.AppendFormat(" ROUND(ISNULL(r.{0}, 0.0) {1} {2}, {3}) ", dto.SrcPriceFiled, dto.OperatorStr, dto.Value, dto.RoundDecimals);
            // The statement reads a temp table #result and a @sid parameter, neither of which this
            // method creates; whatever executes UpdateSql must supply both.
            strSql.AppendFormat(" FROM #result r WHERE bas_Ptype_StypePrice.pid = r.pid AND bas_Ptype_StypePrice.sid = @sid");
            // The zero reset has no pid or sid condition, so it sets negative values in the
            // destination column to 0 across every row of bas_Ptype_StypePrice; for example, -3.5
            // becomes 0.
            strSqlZero.AppendFormat(" UPDATE bas_Ptype_StypePrice SET {0} = 0 WHERE {0} < 0 ", dto.DestPriceFiled);
            dto.UpdateSql = strSql.ToString();
            dto.UpdateZeroSql = strSqlZero.ToString();
            return SaveBatchUpdata(dto);
        }

        /// <summary>
        /// 校验拼接到语句中的字段名、运算符和数值
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        private static bool IsSafeBatchDto(StypePmPriceBatchDto dto)
        {
            // Identifier rule: a letter or underscore, then only letters, digits or underscores;
            // prebuyprice1 passes, while 1price or a;b fail.
            var namePattern = "^[A-Za-z_][A-Za-z0-9_]*$";
            var operators = new[] { "+", "-", "*", "/" };
            decimal value;
            int roundDecimals;
            // The operator is compared after trimming, but Save inserts OperatorStr as sent, so
            // surrounding spaces still pass. Value and RoundDecimals are converted to
            // invariant-culture text and must parse as decimal and int respectively; text that is
            // empty fails.
            return !string.IsNullOrEmpty(dto.DestPriceFiled) && Regex.IsMatch(dto.DestPriceFiled, namePattern)
                && !string.IsNullOrEmpty(dto.SrcPriceFiled) && Regex.IsMatch(dto.SrcPriceFiled, namePattern)
                && Array.IndexOf(operators, (dto.OperatorStr ?? string.Empty).Trim()) >= 0
                && decimal.TryParse(Convert.ToString(dto.Value, CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out value)
                && int.TryParse(Convert.ToString(dto.RoundDecimals, CultureInfo.InvariantCulture), out roundDecimals);
        }

        /// <summary>
        /// 获取预设价格
        /// </summary>
        /// <returns></returns>
        private string GetPrePrice(int flag)
        {
            // Any flag other than 0 keeps the 现 prefix.
            var type = "现";
            var strProList = new List<string>();
            if(flag == 0)
            {
                type = "新";
            }
            

            // Names come from the fixed table in this class's SetPriceNameShow, not from
            // Bas_PriceNameSet as on the price-info page.
            var dic = SetPriceNameShow();
            // Each enabled permission adds one field=prefix+name entry, in a fixed order. For
            // example, with only LIMIT_DEFAULT_BUYPRICE1 and LIMIT_DEFAULT_RETAILPRICE on and flag
            // 0, the result is prebuyprice1=新预设进价1,RetailPrice=新零售价.
            if (LimitSetting.LIMIT_DEFAULT_BUYPRICE1)
            {
                strProList.Add("prebuyprice1=" + type+ dic["preBuyPrice1ShowName"].ToString());
            }
            if (LimitSetting.LIMIT_DEFAULT_BUYPRICE2)
            {
                strProList.Add("prebuyprice2=" + type + dic["preBuyPrice2ShowName"].ToString());
            }
            if (LimitSetting.LIMIT_DEFAULT_BUYPRICE3)
            {
                strProList.Add("prebuyprice3=" + type + dic["preBuyPrice3ShowName"].ToString());
            }
            if (LimitSetting.LIMIT_DEFAULT_BUYPRICE4)
            {
                strProList.Add("prebuyprice4=" + type + dic["preBuyPrice4ShowName"].ToString());
            }
            if (LimitSetting.LIMIT_DEFAULT_BUYPRICE5)
            {
                strProList.Add("prebuyprice5=" + type + dic["preBuyPrice5ShowName"].ToString());
            }


            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE1)
            {
                strProList.Add("presaleprice1=" + type + dic["preSalePrice1ShowName"].ToString());
            }
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE2)
            {
                strProList.Add("presaleprice2=" + type + dic["preSalePrice2ShowName"].ToString());
            }
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE3)
            {
                strProList.Add("presaleprice3=" + type + dic["preSalePrice3ShowName"].ToString());
            }
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE4)
            {
                strProList.Add("presaleprice4=" + type + dic["preSalePrice4ShowName"].ToString());
            }
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE5)
            {
                strProList.Add("presaleprice5=" + type + dic["preSalePrice5ShowName"].ToString());
            }
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE6)
            {
                strProList.Add("presaleprice6=" + type + dic["preSalePrice6ShowName"].ToString());
            }
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE7)
            {
                strProList.Add("presaleprice7=" + type + dic["preSalePrice7ShowName"].ToString());
            }
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE8)
            {
                strProList.Add("presaleprice8=" + type + dic["preSalePrice8ShowName"].ToString());
            }
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE9)
            {
                strProList.Add("presaleprice9=" + type + dic["preSalePrice9ShowName"].ToString());
            }
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE10)
            {
                strProList.Add("presaleprice10=" + type + dic["preSalePrice10ShowName"].ToString());
            }
            if (LimitSetting.LIMIT_DEFAULT_RETAILPRICE)
            {
                strProList.Add("RetailPrice=" + type + dic["retailPriceShowName"].ToString());
            }
            if (LimitSetting.LIMIT_DEFAULT_TOPSALEPRICE)
            {
                strProList.Add("TopSalePrice=" + type + dic["topSalePriceShowName"].ToString());
            }
            if (LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE)
            {
                strProList.Add("LowSalePrice=" + type + dic["lowSalePriceShowName"].ToString());
            }
            if (LimitSetting.LIMIT_CHECKCOSTPRICE)
            {
                // This entry uses a literal name instead of the dictionary and is gated by
                // LIMIT_CHECKCOSTPRICE.
                strProList.Add("recprice=" + type+ "最近进价");
            }
            if (LimitSetting.LIMIT_DEFAULT_TOPBUYPRICE)
            {
                strProList.Add("topbuyprice=" + type + dic["topBuyPriceShowName"].ToString());
            }
            if (LimitSetting.LIMIT_REFERENCE_COSTPRICE)
            {
                strProList.Add("ReferCostPrice=" + type + dic["referPriceShowName"].ToString());
            }
            // With no permission enabled, the result is an empty string.
            return string.Join(",", strProList.ToArray());
        }

        /// <summary>
        /// 获取价格名
        /// </summary>
        /// <returns></returns>
        private IHashObject SetPriceNameShow()
        {
            // Holds built-in names only; referPriceShowName exists here but is not set by the
            // price-info page's SetPriceNameShow.
            HashObject hashObject = new HashObject();
            hashObject["preBuyPrice1ShowName"] = "预设进价1";
            hashObject["preBuyPrice2ShowName"] = "预设进价2";
            hashObject["preBuyPrice3ShowName"] = "预设进价3";
            hashObject["preBuyPrice4ShowName"] = "预设进价4";
            hashObject["preBuyPrice5ShowName"] = "预设进价5";

            hashObject["preSalePrice1ShowName"] = "预设售价1";
            hashObject["preSalePrice2ShowName"] = "预设售价2";
            hashObject["preSalePrice3ShowName"] = "预设售价3";
            hashObject["preSalePrice4ShowName"] = "预设售价4";
            hashObject["preSalePrice5ShowName"] = "预设售价5";
            hashObject["preSalePrice6ShowName"] = "预设售价6";
            hashObject["preSalePrice7ShowName"] = "预设售价7";
            hashObject["preSalePrice8ShowName"] = "预设售价8";
            hashObject["preSalePrice9ShowName"] = "预设售价9";
            hashObject["preSalePrice10ShowName"] = "预设售价10";
            hashObject["retailPriceShowName"] = "零售价";
            hashObject["topSalePriceShowName"] = "最高售价";
            hashObject["lowSalePriceShowName"] = "最低售价";
            hashObject["topBuyPriceShowName"] = "最高进价";
            hashObject["referPriceShowName"] = "参考成本价";
            return hashObject;
        }
        #endregion

        #region  查询语句拼接商品的条件
        /// <summary>
        /// 查询语句拼接商品的条件
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private StypePmPriceBatchDto productBaseInfoFilter(StypePmPriceBatchDto dto, IHashObject data)
        {
            StringBuilder strWhere = new StringBuilder();
            // UserCode, FullName and PTypeId are read by these exact keys; PTypeId is stored
            // unchanged, while the other two become SQL text.
            var userCode = data.GetValue<string>("UserCode");
            var fullName = data.GetValue<string>("FullName");
            dto.PtypeidFilter = data.GetValue<string>("PTypeId");
            if (!string.IsNullOrEmpty(userCode.Trim(' ')))
            {
                // Single quotes are doubled before the value goes into the LIKE literal; for
                // example, A'1 becomes AND pt.usercode LIKE '%A''1%'. Blank or all-space input
                // adds no condition.
                strWhere.AppendFormat(" AND pt.usercode LIKE '%{0}%' ", userCode.Replace("'", "''"));
            }
            if (!string.IsNullOrEmpty(fullName.Trim(' ')))
            {
                strWhere.AppendFormat(" AND pt.fullname LIKE '%{0}%' ", fullName.Replace("'", "''"));
            }
            // The fragment starts with AND and uses the alias pt, so it can only be appended to a
            // query that already has a WHERE clause and a pt alias; with no criteria it is empty.
            dto.PtypeFilter = strWhere.ToString();
            strWhere.Length = 0;
            return dto;
        }
        #endregion
    }
}
