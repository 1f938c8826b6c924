/*
 * Reads two licence-related values into one key/value object: the configured product type, and the
 * number of active, displayed, undeleted accounts for a company.
 */
using Galbenia.Web.Script;
using System.Linq;

namespace GartaDor.SDK.Domain
{
    internal class FMD_AccountListOper
    {
        /// <summary>
        /// 获取授权数量
        /// </summary>
        /// <param name="db"></param>
        /// <param name="companyID"></param>
        /// <returns></returns>
        internal static IHashObject GetAccountCount(DbHelper db,   long companyID)
        {
            // Both branches return configkey/configvalue rows, so the count is cast to text to fit
            // the union. For a company with 3 such accounts, accountnumber is "3".
            var cmdText = @"
                            SELECT 'producttype' as configkey, configvalue   FROM dbo.fmd_sysConfig where ConfigKey='ProductType'
                            UNION ALL
                            SELECT 'accountnumber' as configkey, CAST(COUNT(1) as VARCHAR(20)) as configvalue 
                            FROM dbo.FMD_AccountList WHERE companyID=@companyID AND Actived = 1 AND Display = 1 AND IsDeleted = 0";
            db.AddParameter("@companyID", companyID);
            var objList = db.Select(cmdText);
            if (objList == null || objList.Count <= 0) return new HashObject();

            IHashObject keyValue = new HashObject();
            // Keys are trimmed and lower-cased. A blank key is skipped, and a repeated key keeps
            // its last value.
            objList.ToList().ForEach(action =>
            {
                var key = action.GetValue<string>("configkey", "").Trim().ToLower();
                if (!string.IsNullOrWhiteSpace(key))
                {
                    keyValue[key] = action.GetValue<string>("configvalue", "");
                }
            });
            return keyValue;
        }
    }
}
