/*
 * Checks that an imported bill's currency exists among Ac_Currency rows with Deleted = 0, and
 * supplies the standard currency when none is set. The generic Process matches by code or full
 * name according to the configured lookup key. The IHashObject overload matches UserCode against
 * the row's CurrencyCode. Neither check writes to the bill. Only GetStandardMoney sets fields,
 * filling CID, the calculation type, a rate of 1 and the IsStandardMoney flag from the currency
 * whose sysrow is 1. Success is null from the generic overload and an empty string from the other.
 */
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    public class CurrencyProcess : Process
    {
        public CurrencyProcess(IDbContext dbContext, ConfigInfo configInfo) : base(dbContext, configInfo) { }
        public string Process<T>(T bill)
        {
            string strCurrencyName = null;
            string readCode = string.Empty;
            // ByCode reads CurrencyCode and ByFullName reads CFullName from the bill. The message
            // on an empty value names the code in both cases.
            switch (_configInfo.BaseInfoKey)
            {
                case BaseInfoCheckerKey.ByCode:
                    strCurrencyName = "UserCode = @Value";
                    readCode = "CurrencyCode";
                    break;
                case BaseInfoCheckerKey.ByFullName:
                    strCurrencyName = "FullName = @Value";
                    readCode = "CFullName";
                    break;
            }

            string strCurrencyCode = bill.GetStringValue(readCode);
            //判断要操作的对象不为空
            if (string.IsNullOrEmpty(strCurrencyCode))
                return "币种编号不能为空";

            string strSQL = string.Format(" SELECT cid, rate, basistype, sysrow FROM Ac_Currency WHERE {0} AND Deleted = 0 ", strCurrencyName);

            SqlDbParameters para = new SqlDbParameters();
            para.Add("@Value", strCurrencyCode);

            IHashObject row = _dbContext.SelectFirstRow(strSQL, para);

            if (row == null)
            {
                return "币种不存在！";
            }
            // A row whose cid is missing or 0 counts as a failed read, distinct from no row at
            // all.
            if (row.GetValue<int>("cid", 0) == 0)
            {
                return "币种信息获取失败！";
            }
            return null;
        }
        #region 重载 导入
        /// <summary>
        /// This overload ignores BaseInfoKey, so a raw row needs a CurrencyCode even when the
        /// configuration looks units up by full name.
        /// </summary>
        public string Process(IHashObject row)
        {
            string strCurrencyName = null;
            string readCode = string.Empty;
            strCurrencyName = "UserCode = @Value";
            readCode = "CurrencyCode";

            string strCurrencyCode = row.GetValue(readCode, "");
            //判断要操作的对象不为空
            if (string.IsNullOrEmpty(strCurrencyCode))
                return "币种编号不能为空";

            string strSQL = string.Format(" SELECT cid, rate, basistype, sysrow FROM Ac_Currency WHERE {0} AND Deleted = 0 ", strCurrencyName);
            SqlDbParameters para = new SqlDbParameters();
            para.Add("@Value", strCurrencyCode);

            IHashObject pRow = _dbContext.SelectFirstRow(strSQL, para);
            if (pRow == null)
            {
                return "币种不存在！";
            }
            if (pRow.GetValue<int>("cid", 0) == 0)
            {
                return "币种信息获取失败！";
            }
            return "";
        }
        #endregion

        /// <summary>
        /// 当没有设置原币币种时，默认原币为本位币
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="bill"></param>
        /// <returns></returns>
        public string GetStandardMoney<T>(T bill)
        {
            // The standard currency is the row flagged sysrow=1. This query has no Deleted filter
            // and takes the first such row.
            string strSQL = " SELECT cid FROM Ac_Currency WHERE sysrow=1 ";
            IHashObject readRow = _dbContext.SelectFirstRow(strSQL);
            if (readRow == null)
            {
                return "币种信息获取失败！！";
            }
            int intCID = readRow.GetValue<int>("cid", 0);
            if (intCID == 0)
            {
                return "币种信息获取失败！";
            }
            bill.SetPropertyValue("CID", intCID);
            bill.SetPropertyValue("calcType", CalcType.OC_Division);
            // With the rate fixed at 1, amounts in the bill's own currency equal amounts in the
            // standard currency.
            bill.SetPropertyValue("Rate", 1);

            bill.SetPropertyValue("IsStandardMoney", true);
            return null;
        }
    }
}
