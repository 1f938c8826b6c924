/*
 * Reads and updates fmd_company rows through a DbHelper that the caller supplies, so the
 * connection and any transaction belong to the caller. Each method adds its parameters to that
 * helper just before executing its statement.
 */
using System.Text;
using Galbenia.Web.Script;

namespace GartaDor.SDK.Domain
{
    internal class FMD_CompanyOper
    {
        /// <summary>
        /// 更新Company信息  针对已经注册的狗
        /// </summary>
        /// <param name="dbConn"></param>
        /// <param name="companyID"></param>
        /// <param name="dogInfo"></param>
        internal static void UpdateLinceseInfo(DbHelper dbConn, long companyID, Entitys.DogInfoModel dogInfo)
        {

            // Only an ID of zero is skipped; any other value, negative included, runs the update.
            if (companyID == 0) return;
            StringBuilder sql = new StringBuilder();

            // UserCount takes AllowUserCount and AllowAccount takes AccountNumber from the dog
            // info.
            sql.Append("UPDATE  FMD_company SET UserCount=@usercount,AllowAccount=@AllowAccount WHERE ID=@CompanyID");


            dbConn.AddParameter("@usercount", dogInfo.AllowUserCount);
            dbConn.AddParameter("@AllowAccount", dogInfo.AccountNumber);
            dbConn.AddParameter("@CompanyID", companyID);

            dbConn.ExecuteNonQuerySQL(sql.ToString());
        }


        /// <summary>
        /// 获取Company信息
        /// </summary>
        /// <param name="dbConn"></param>
        /// <param name="companyID"></param>
        /// <returns></returns>
        internal static IHashObject GetCompany(DbHelper dbConn, long companyID)
        {
            // Returns an empty HashObject for a non-positive ID or a missing row, never null. Its
            // expiredate and serverexpiredate keys are the ones WriteAccountInfo_NotRegister
            // reads.
            if (companyID <= 0) return new HashObject();
            string sql = " SELECT TOP 1 [expiredate],serverexpiredate,id as companyID,yuncid,yunserverid,fullname,tel FROM fmd_company where id=@companyID ";
            dbConn.AddParameter("@companyID", companyID);
            IHashObject row = dbConn.SelectFirstRow(sql);
            if (row == null) { row = new HashObject(); }
            return row;
        }



    }
}
