/*
 * Supports the batch price adjustment and new price table pages. Initialize picks the title from
 * the type parameter and publishes rounding-digit option strings for price, discount and exchange
 * rate. Two web methods return unit data for given product ids and the current employee's minimum
 * sale discount.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.Config;
using System.Data.SqlClient;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo
{
    /// <summary>
    /// 价格批量调整 / 生成新价格表
    /// </summary>
    [NeedLogin]
    public class PriceAdjustmentSet : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            // Only the exact value "adjust" gives the adjustment title; any other type value gives
            // the new price table title.
            if (pageParams["type"].ToString() == "adjust")
            {
                Context["title"] = "价格批量调整";
            }
            else
            {
                Context["title"] = "生成新价格表";
            }
            Context["digitlist"] = GetDigitList(TelriDor.DigitType.Price);
            Context["disdigitlist"] = GetDigitList(TelriDor.DigitType.Discount);
            Context["ratedigitlist"] = GetDigitList(TelriDor.DigitType.ExchangeRate);
        }

        /// <summary>
        /// Turns the configured rounding digit count into an "n=n" option string; for example, 3
        /// becomes "1=1,2=2,3=3". A count of zero or less returns an empty string, which also keeps
        /// the final Substring from running on an empty string.
        /// </summary>
        private string GetDigitList(TelriDor.DigitType type)
        {
            int digit = TelriDor.Web.Config.DigitConfigSetting.GetRountDigit(type);
            if (digit <= 0)
            {
                return string.Empty;
            }

            string digitList = string.Empty;
            for (int i = 1; i <= digit; i++)
            {
                digitList = digitList + $"{ i + "=" + i},";
            }
            return digitList.Substring(0, digitList.Length - 1);
        }

        /// <summary>
        /// 取得商品自定义项目和单位信息
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        [NeedSyncProxy]
        public IHashObjectList GetCustomItemAndUnitInfo(string pids)
        {
            using (var conn = FrameWorks.IocInstance.Resolve<DbConnection.IDbContextFactory>("").Create())
            {
                var parameters = new TelriDor.DbConnection.SqlDbParameters();
                var sql = @"select a.pid as pid,
                                b1.FullName as saleunitname,b1.uid as saleunitid,c1.UnitRate as salemunitrate,
                                b2.FullName as unit,b2.uid as unitid,c2.UnitRate as unitrate
                                from bas_ptype a
                                left join bas_PType_Unit b1 on b1.uid = a.SaleUnitId
                                left join Bas_PType_Unit_Assist c1 on a.SaleUnitId = c1.uid AND a.pid = c1.PID
                                left join bas_PType_Unit b2 on b2.uid = a.baseUnitId
                                left join Bas_PType_Unit_Assist c2 on a.baseUnitId = c2.uid AND a.pid = c2.PID
                                where a.pid in ( select a from f_split(@pid,','))";
                parameters.Add("@pid", pids);
                IHashObjectList result = new HashObjectList();
                var dt = conn.QueryDataTable(sql, parameters);
                if (dt == null || dt.Rows.Count == 0)
                {
                    return result;
                }
                var billutils = new BillUtils();
                foreach (System.Data.DataRow row in dt.Rows)
                {
                    IHashObject item = new HashObject();
                    item = billutils.ConvertHashFromRow(row);
                    result.Add(item);
                }
                return result;
            }
        }

        [WebMethod]
        [NeedSyncProxy]
        public decimal GetMinDisCount()
        {
            using (var conn = FrameWorks.IocInstance.Resolve<DbConnection.IDbContextFactory>("").Create())
            {
                var parameters = new TelriDor.DbConnection.SqlDbParameters();
                parameters.Add("@eid", SessionManager.EID);
                var sql = "SELECT SaleMinvalue FROM dbo.Bas_Employee_Assist WHERE eid = @eid";
                var row = conn.ExecuteFirstRowSQL(sql, parameters);
                if (row != null)
                    return decimal.Parse(row[0].ToString());
                else
                    return 0;
            }
        }
    }
}
