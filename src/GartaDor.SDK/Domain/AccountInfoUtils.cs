/*
 * Builds numbered Sys_SysData rows that describe license state, signs some of them and upserts all
 * of them into Sys_SysData in one transaction. The rows cover a product validation code, user and
 * account counts, the registration flag, company details and dates. WriteAccountInfo takes its
 * values from a DogInfoModel and also replaces the module rows through Modules_DBOper. It returns
 * early when the stored WriteDate is today (UTC) and the admin record was created before that
 * write. WriteAccountInfo_NotRegister writes fixed defaults plus the expiry dates from a company
 * row, and Write_WLT_NotRegister deletes the WLT module rows. Each numeric field passes through an
 * AppUtils helper that gets a new Random.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Galbenia.Web.Script;
using GartaDor.SDK.Entitys;
using GartaDor.SDK.NetFrameWork.Domain;
using GartaDor.SDK.Util;

namespace GartaDor.SDK.Domain
{
    internal class AccountInfoUtils
    {
        /// <summary>
        /// Stored as the SubValue of row 1013 (SysValid), while the signature itself goes into that
        /// row's SubComment.
        /// </summary>
        const string Account_SignVer = "2.0";//算法版本

        /// <summary>
        /// 获取回写时间
        /// </summary>
        /// <returns></returns>
        private static string GetWriteUtcDate(string connString)
        {
            // Reads the WriteDate row that a previous WriteAccountInfo or
            // WriteAccountInfo_NotRegister stored as row 1014.
            string sql = "SELECT subvalue FROM Sys_SysData where SubName='WriteDate'";
            using (DbHelper dbConn = new DbHelper(connString))
            {
                IHashObject writeTimeRow = dbConn.SelectFirstRow(sql);
                // With no row, an empty HashObject makes GetValue return the fallback
                // "1900-01-01", which can never equal today, so the caller goes on to write.
                if (writeTimeRow == null)
                {
                    writeTimeRow = new HashObject();
                }
                return writeTimeRow.GetValue("subvalue", "1900-01-01");
            }

        }

        /// <summary>
        /// 写系统授权信息
        /// </summary>
        /// <param name="proTag"></param>
        /// <param name="connString"></param>
        public static void WriteAccountInfo(string proTag, string connString, FMD_RENSATRASysadmin_Model sysAdmin,DogInfoModel model)
        {
            // Parsed back from the string that FormatLongCN produced on the last write.
            var writeTime = GetWriteUtcDate(connString).ToDateTime();
            LogUtils.Debug($"writeTime.Date:{writeTime.Date},DateTime.UtcNow.Date:{DateTime.UtcNow.Date},sysAdmin.CreateUtcTime:{sysAdmin.CreateUtcTime},writeTime:{writeTime}");
            // Skips the whole write when the info was already written earlier today (UTC) and the
            // admin record predates that write. A write from an earlier day, or an admin created
            // after the last write, forces a rewrite.
            if (writeTime.Date == DateTime.UtcNow.Date && sysAdmin.CreateUtcTime < writeTime )
            {
                return;
            }
            LogUtils.Debug($" GartaDor.SDK Model:{model.ToJsonString()}");
            // Row order matters: every row added before CreateSign is covered by the signature,
            // and the rows added after it are not.
            IList<Sys_SysData> dataList = new List<Sys_SysData>();
            // The product tag is converted with offset 0 here; WriteAccountInfo_NotRegister uses
            // offset 1 for the same tag.
            dataList.Add(new Sys_SysData(1005, "Validate", ProTagToNum(proTag, 0).ToString(), ""));
            dataList.Add(new Sys_SysData(1006, "OPCounter", UserCount(model.AllowUserCount).ToString(), ""));
            dataList.Add(new Sys_SysData(1007, "AccountNum", AccountNumber(model.AccountNumber).ToString(), ""));
            dataList.Add(new Sys_SysData(1008, "ZCFlag", model.RegFlag.ToString(), ""));
            dataList.Add(new Sys_SysData(1009, "Company", model.CompanyName, ""));
            dataList.Add(new Sys_SysData(1010, "DogNo", model.DogNumber, ""));
            dataList.Add(new Sys_SysData(1011, "AreaName", model.Area, ""));
            dataList.Add(new Sys_SysData(1012, "ZCDate", model.RegTime, ""));
            dataList.Add(new Sys_SysData(1015, "OffLine", "0", ""));
            // Stamps the current UTC time, which GetWriteUtcDate reads on the next call to decide
            // whether to skip.
            dataList.Add(new Sys_SysData(1014, "WriteDate", DateTime.UtcNow.FormatLongCN(), ""));
            dataList.Add(new Sys_SysData(1017, "EndDate", model.EndDate.FormatLongCN(), ""));

            dataList.Add(new Sys_SysData(1027, "ServerExpiringTime", model.ServerExpiringTime.FormatLongCN(), ""));

            // Signs the twelve rows added so far (1005 through 1012, 1014, 1015, 1017 and 1027).
            // Moving a row across this line changes what the signature covers.
            string code = AccountSign.CreateSign(dataList);
            //生成SysValid
            dataList.Add(new Sys_SysData(1013, "SysValid", Account_SignVer, code));


            // UseDate and LicenseType are added after signing, so changing them does not affect
            // the SysValid code.
            dataList.Add(new Sys_SysData(1016, "UseDate", model.UseDate, ""));
            dataList.Add(new Sys_SysData(1026, "LicenseType", model.LicenseType.ToString(), ""));

            using (DbHelper dbConn = new DbHelper(connString))
            {
                try
                {
                    // The Sys_SysData upserts and the module replacement share one transaction, so
                    // they commit or roll back together.
                    dbConn.BeginTransaction();
                    //插入或修改
                    StringBuilder sbSQL = new StringBuilder();
                    // The index gives every row its own parameter names, because all the
                    // statements run as a single batch on one DbHelper. SubNo is inlined as an
                    // integer literal.
                    int index = 0;
                    foreach (var row in dataList)
                    {
                        // An existing row keeps its SubName: only SubValue and SubComment are
                        // updated. SubName is written only on insert.
                        sbSQL.AppendLine($" IF EXISTS( SELECT 1 FROM Sys_SysData WHERE  SubNo={row.SubNo})");
                        sbSQL.AppendLine(" BEGIN");
                        sbSQL.AppendLine($"   UPDATE Sys_SysData SET  SubValue=@SubValue{index},SubComment=@SubComment{index}   where SubNo={row.SubNo}");

                        sbSQL.AppendLine(" END");
                        sbSQL.AppendLine(" ELSE");
                        sbSQL.AppendLine(" BEGIN");
                        sbSQL.AppendLine($"   INSERT INTO Sys_SysData (SubNo,SubName,SubValue,SubComment) VALUES ({row.SubNo},@SubName{index},@SubValue{index},@SubComment{index})");
                        sbSQL.AppendLine(" END;");
                        // Null values are bound as empty strings.
                        dbConn.AddParameter($"@SubName{index}", row.SubName ?? "");
                        dbConn.AddParameter($"@SubValue{index}", row.SubValue ?? "");
                        dbConn.AddParameter($"@SubComment{index}", row.SubComment ?? "");
                        index++;

                    }
                    // The batch runs once, after all fourteen rows have added their statements and
                    // parameters.
                    dbConn.ExecuteNonQuerySQL(sbSQL.ToString());
                    // Module rows are replaced inside the same transaction; when DogModules is
                    // null, only the clear step runs.
                    Modules_DBOper.ClearModules(dbConn);
                    if (model.DogModules != null)
                    {
                        Modules_DBOper.InsertModules(dbConn, model.DogModules);
                    }

                    dbConn.CommitTransaction();
                }
                catch (Exception ex)
                {
                    // Rolls back both the Sys_SysData rows and the module changes, then passes the
                    // exception on to the caller.
                    dbConn.RollbackTransaction();
                    throw ex;
                }
            }

        }

        /// <summary>
        /// 清除WLT模块授权信息
        /// </summary>
        /// <param name="connString"></param>
        public static void Write_WLT_NotRegister(string connString)
        {
            // An empty or blank connection string is rejected before any connection is opened.
            if (string.IsNullOrWhiteSpace(connString))
            {
                throw new DogsAboutException(DogsCode.CONNECTION_ERROR);
            }


            using (DbHelper dbConn = new DbHelper(connString))
            {

                StringBuilder sbSQL = new StringBuilder();
                // Runs without a transaction and removes every module row whose GoodsType is
                // 'WLT'.
                sbSQL.AppendLine("DELETE FROM  Sys_AllowModules where GoodsType='WLT'");
                dbConn.ExecuteNonQuerySQL(sbSQL.ToString());
            }

        }


        /// <summary>
        /// 写云不能链接情况下存储的加密狗信息
        /// </summary>
        /// <param name="proTag"></param>
        /// <param name="connString"></param>
        /// <param name="companyRowData"></param>
        public static void WriteAccountInfo_NotRegister(string proTag, string connString, IHashObject companyRowData)
        {
            // Missing keys give empty strings. The dates are read before the connection string is
            // checked; GetCompany returns a row with these keys.
            string expiredate = companyRowData.GetValue("expiredate", "");
            string serverexpiredate = companyRowData.GetValue("serverexpiredate", "");
            if (string.IsNullOrWhiteSpace(connString))
            {
                throw new DogsAboutException(DogsCode.CONNECTION_ERROR);

            }

            IList<Sys_SysData> dataList = new List<Sys_SysData>();
            // Offset 1 is added to the tag value. For example, "S3 " maps to 3 and then to 4
            // before CreateVlidate.
            dataList.Add(new Sys_SysData(1005, "Validate", ProTagToNum(proTag, 1).ToString(), ""));
            // Fixed defaults: 5 users, 3 accounts, ZCFlag "0" and empty company, dog, area and
            // registration fields.
            dataList.Add(new Sys_SysData(1006, "OPCounter", UserCount(5).ToString(), ""));
            dataList.Add(new Sys_SysData(1007, "AccountNum", AccountNumber(3).ToString(), ""));
            dataList.Add(new Sys_SysData(1008, "ZCFlag", "0", ""));
            dataList.Add(new Sys_SysData(1009, "Company", "", ""));
            dataList.Add(new Sys_SysData(1010, "DogNo", "", ""));
            dataList.Add(new Sys_SysData(1011, "AreaName", "", ""));
            dataList.Add(new Sys_SysData(1012, "ZCDate", "", ""));
            dataList.Add(new Sys_SysData(1014, "WriteDate", DateTime.UtcNow.FormatLongCN(), ""));
            // OffLine is written empty here, whereas WriteAccountInfo writes "0".
            dataList.Add(new Sys_SysData(1015, "OffLine", "", ""));
            dataList.Add(new Sys_SysData(1017, "EndDate", expiredate, ""));
            dataList.Add(new Sys_SysData(1027, "ServerExpiringTime", serverexpiredate, ""));
            // As in WriteAccountInfo, the signature covers the twelve rows added so far; UseDate
            // is appended unsigned and no LicenseType row is written.
            string code = AccountSign.CreateSign(dataList);
            dataList.Add(new Sys_SysData(1013, "SysValid", Account_SignVer, code));
            dataList.Add(new Sys_SysData(1016, "UseDate", "", ""));


            // Module rows are left untouched here; only Sys_SysData is upserted.
            using (DbHelper dbConn = new DbHelper(connString))
            {
                try
                {
                    dbConn.BeginTransaction();
                    //插入或修改
                    StringBuilder sbSQL = new StringBuilder();
                    int index = 0;
                    foreach (var row in dataList)
                    {
                        sbSQL.AppendLine($" IF EXISTS( SELECT 1 FROM Sys_SysData WHERE  SubNo={row.SubNo})");
                        sbSQL.AppendLine(" BEGIN");
                        sbSQL.AppendLine($" UPDATE Sys_SysData SET SubValue=@SubValue{index},SubComment=@SubComment{index}  where SubNo={row.SubNo}");
                        sbSQL.AppendLine(" END");
                        sbSQL.AppendLine(" ELSE");
                        sbSQL.AppendLine(" BEGIN");
                        sbSQL.AppendLine($" INSERT INTO Sys_SysData (SubNo,SubName,SubValue,SubComment) VALUES ({row.SubNo},@SubName{index},@SubValue{index},@SubComment{index})");
                        sbSQL.AppendLine(" END;");
                        dbConn.AddParameter($"@SubName{index}", row.SubName ?? "");
                        dbConn.AddParameter($"@SubValue{index}", row.SubValue ?? "");
                        dbConn.AddParameter($"@SubComment{index}", row.SubComment ?? "");
                        index++;
                    }
                    dbConn.ExecuteNonQuerySQL(sbSQL.ToString());
                    dbConn.CommitTransaction();
                }
                catch (Exception)
                {
                    // A failure is rolled back and not rethrown, so the caller gets no signal that
                    // nothing was written.
                    dbConn.RollbackTransaction();
                }
            }

        }

        /// <summary>
        /// 产品代码转换为代码
        /// </summary>
        /// <param name="progTag"></param>
        /// <param name="num">补偿值</param>
        /// <returns></returns>
        private static int ProTagToNum(string progTag, int num)
        {
            // The tag is trimmed and lower-cased, then "s1" maps to 1, "s3" to 3 and anything else
            // to 0. The offset num is added before CreateVlidate.
            int result = 0;
            if (progTag.Trim().ToLower().Equals("s1"))
            {
                result = 1;
            }
            if (progTag.Trim().ToLower().Equals("s3"))
            {
                result = 3;
            }
            return AppUtils.CreateVlidate(new Random(), result + num);
        }

        /// <summary>
        /// UserCount and AccountNumber have the same body: the count is passed to MakeValidate with
        /// the fixed arguments 0 and 1.
        /// </summary>
        private static int UserCount(int num)
        {
            return AppUtils.MakeValidate(new Random(), num, 0, 1);
        }

        private static int AccountNumber(int num)
        {
            return AppUtils.MakeValidate(new Random(), num, 0, 1);
        }
    }

    /// <summary>
    /// One row of the Sys_SysData table, keyed by SubNo, which the upserts above match on.
    /// </summary>
    public class Sys_SysData
    {
        public Sys_SysData(int subNo, string subName, string subValue, string subComment)
        {
            SubNo = subNo;
            SubName = subName;
            SubValue = subValue;
            SubComment = subComment;
        }
        /// <summary>
        /// 序
        /// </summary>
        public int SubNo { get; set; }

        /// <summary>
        /// 子项名称
        /// </summary>
        public string SubName { get; set; }
        /// <summary>
        /// 子项值
        /// </summary>
        public string SubValue { get; set; }
        /// <summary>
        /// 子项说明
        /// </summary>
        public string SubComment { get; set; }
    }
}
