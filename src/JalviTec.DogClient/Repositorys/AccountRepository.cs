/*
 * Reads and writes the license and version key/value rows of the Sys_SysData table in one account
 * database. Each row is identified by a numeric SubNo and holds a SubName, a SubValue and a
 * SubComment. GetAccountVersion pivots some of these rows into one object. The two write methods
 * each build a full row list and upsert it in one batched SQL command. WriteAccountInfo first
 * reads the stored WriteDate row through GetWriteUtcDate and may skip the write, and toLimit turns
 * the dog response's limit data into the flags written last. ErpUserCount counts rows of
 * Sys_Loginuser in the same database.
 */
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JalviTec.DogClient.Dtos;
using JalviTec.DogClient.Entitys;
using JalviTec.DogClient.Utils;
using JalviTec.DogSdk.Dtos;
using JalviTec.Standard.Encrypt.md5;
using JalviTec.Standard.Extensions;
using JalviTec.Standard.Logs;

namespace JalviTec.DogClient.Repositorys
{
    /// <summary>
    /// 账套数据库访问层
    /// </summary>
    internal class AccountRepository : BaseRepository<Sys_SysDataEntity>
    {
        public AccountRepository(ISqlSugarClient context) : base(context)
        {
        }


        /// <summary>
        /// 获取账套注册信息
        /// * 账套数据加载为空，可能当前打开先存在其他对象未释放；
        /// * 同时打开多个账套数据库，依次获取账套数据的话，账套数据先在内存中没有释放会加载之前的账套数据；
        /// </summary>
        /// <returns></returns>
        public AccountVersion GetAccountVersion()
        {
            try
            {
                // An aggregate with no GROUP BY always yields exactly one row, turning the
                // Version, ProductType and ReleaseDate rows into columns. A missing key leaves its
                // column NULL, and an empty table gives a row of NULLs.
                string sql = $@"SELECT  
                                MAX(CASE WHEN SubName = 'Version' THEN SubValue END) AS [Version],
                                MAX(CASE WHEN SubName = 'ProductType' THEN SubValue END) AS ProductTag,
                                MAX(CASE WHEN SubName = 'ReleaseDate' THEN SubValue END) AS ReleaseDate
                            FROM Sys_SysData;";

                // The null fallback covers an empty result list, so this path never returns null.
                return Db.Ado.SqlQuery<AccountVersion>(sql).FirstOrDefault()??new AccountVersion();
            }
            catch (System.Exception ex)
            {
                // Errors are logged and swallowed, so a failed read also ends in an empty
                // AccountVersion rather than an exception.
                LogFactory.Instance.Error($"狗：获取账套版本信息失败(GetAccountVersion)", ex);
            }

            return new AccountVersion();
        }


        /// <summary>
        /// 写入账套信息
        /// </summary>
        /// <param name="proTag"></param>
        /// <param name="sysAdmin"></param>
        /// <param name="model">狗数据模型</param>
        public void WriteAccountInfo(string proTag, FMD_RENSATRASysadminEntity sysAdmin, DogResponse model)
        {
            //获取修改狗日期
            var writeUtcDate = GetWriteUtcDate();
            // The write is skipped only when the stored WriteDate falls on today's UTC date and
            // the admin record was created before that write. With a stored write at 03:00 today,
            // a CreateTime of yesterday returns early and a CreateTime of 05:00 today goes ahead.
            // A missing WriteDate gives DateTime.MinValue, whose date is never today, so the write
            // proceeds. FMD_RensatraSysAdminRepository.AddOrUpdate stamps CreateTime with UTC now,
            // so an admin record saved after the last write lets a same-day write through.
            if (writeUtcDate.Date == DateTime.UtcNow.Date)
            {
                if (sysAdmin.CreateTime < writeUtcDate)
                {
                    return;
                }
            }

            // The limit comes from the response's limit data or, when that converts to null, from
            // the default config. The ?. and ?? 0 below turn a null limit into 0 for each flag.
            var limit = toLimit(model);
            var list = new List<Sys_SysDataEntity>();
            // Entries are keyed by SubNo and every value is stored as text; user and account
            // counts pass through the DogUtils conversions first.
            list.Add(new Sys_SysDataEntity(1005, "Validate", DogUtils.ProTagToNum(proTag, 0).ToString(), ""));
            list.Add(new Sys_SysDataEntity(1006, "OPCounter", DogUtils.UserCount(model.UserCount).ToString(), ""));
            list.Add(new Sys_SysDataEntity(1007, "AccountNum", DogUtils.AccountNumber(model.ActiveNum).ToString(), ""));
            list.Add(new Sys_SysDataEntity(1008, "ZCFlag", model.RegFlag.ToString(), ""));
            list.Add(new Sys_SysDataEntity(1009, "Company", model.CompanyName, ""));
            list.Add(new Sys_SysDataEntity(1010, "DogNo", model.DogNo, ""));
            list.Add(new Sys_SysDataEntity(1011, "AreaName", model.Area, ""));
            list.Add(new Sys_SysDataEntity(1012, "ZCDate", model.RegTime, ""));
            list.Add(new Sys_SysDataEntity(1015, "OffLine", sysAdmin.IsOffline.ToString(), ""));
            // WriteDate is stamped with the current UTC time, and GetWriteUtcDate reads it back on
            // the next call to decide whether to skip.
            list.Add(new Sys_SysDataEntity(1014, "WriteDate", DateTime.UtcNow.FormatMillisecond(), ""));
            list.Add(new Sys_SysDataEntity(1017, "EndDate", model.ExpiringTime, "")); //狗文件中内容为UTC时间
            list.Add(new Sys_SysDataEntity(1027, "ServerExpiringTime", model.ServerExpiringTime, ""));

            // The signature is computed over the twelve entries added so far, so UseDate,
            // LicenseType and the limit flags added after this point are not covered. Moving an
            // entry across this line changes the signature, which is stored as the comment of the
            // SysValid row.
            var addSSign = DogUtils.CreateSign(list);
            list.Add(new Sys_SysDataEntity(1013, "SysValid", "2.0", addSSign));
            list.Add(new Sys_SysDataEntity(1016, "UseDate", model.UseDate, ""));
            list.Add(new Sys_SysDataEntity(1026, "LicenseType", model.LicenseType.ToString(), ""));

            list.Add(new Sys_SysDataEntity(1033, "IsAdminAsUser", (limit?.IsAdminAsUser??0).ToString(), ""));
            list.Add(new Sys_SysDataEntity(1034, "IsUserAddRange", (limit?.IsUserAddRange ?? 0).ToString(), ""));
            list.Add(new Sys_SysDataEntity(1035, "IsSepAccount", (limit?.IsSepAccount ?? 0).ToString(), ""));

            var tran = Db.Ado;
            try
            {
                // All rows are written in one transaction, so a failure part way through leaves
                // the previous values in place. On error the transaction is rolled back and the
                // exception is rethrown to the caller.
                tran.BeginTran();
                var sb = new System.Text.StringBuilder();
                var parameters = new List<SugarParameter>();
                int index = 0;
                // Each entry becomes an IF EXISTS update-or-insert block keyed on SubNo. The index
                // suffix keeps parameter names unique within the single command; for example, the
                // third entry uses @SubNo2, @SubName2, @SubValue2 and @SubComment2. An update
                // keeps the existing SubName and replaces only SubValue and SubComment.
                foreach (var item in list)
                {
                    sb.AppendLine($" IF EXISTS( SELECT 1 FROM Sys_SysData WHERE  SubNo=@SubNo{index})");
                    sb.AppendLine(" BEGIN");
                    sb.AppendLine($"   UPDATE Sys_SysData SET  SubValue=@SubValue{index},SubComment=@SubComment{index}   where SubNo=@SubNo{index}");
                    sb.AppendLine(" END");
                    sb.AppendLine(" ELSE");
                    sb.AppendLine(" BEGIN");
                    sb.AppendLine($"   INSERT INTO Sys_SysData (SubNo,SubName,SubValue,SubComment) VALUES (@SubNo{index},@SubName{index},@SubValue{index},@SubComment{index})");
                    sb.AppendLine(" END;");
                    parameters.Add(new SugarParameter($"@SubNo{index}", item.SubNo));
                    // Null names, values and comments are sent as empty strings, so these columns
                    // never receive NULL from here.
                    parameters.Add(new SugarParameter($"@SubName{index}", item.SubName ?? ""));
                    parameters.Add(new SugarParameter($"@SubValue{index}", item.SubValue ?? ""));
                    parameters.Add(new SugarParameter($"@SubComment{index}", item.SubComment ?? ""));
                    index++;
                }
                // One round trip sends all blocks together, with four parameters per entry.
                tran.ExecuteCommand(sb.ToString(), parameters.ToArray());
                tran.CommitTran();
            }
            catch (System.Exception ex)
            {
                LogFactory.Instance.Error($"狗：写入账套信息失败(WriteAccountInfo)", ex);
                tran.RollbackTran();
                throw;
            }

        }

        //写入未注册的账套信息
        public void WriteAccountInfo_NotRegister(IAccountConfiguration account, DogInfoWithProduct dogInfoWithProduct)
        {
            try
            {
                // Writes the same kind of row set as WriteAccountInfo, but for an unregistered
                // account: company, dog number, area, registration date, offline and use date are
                // blank, and ZCFlag is 0. Unlike WriteAccountInfo it has no same-day skip and
                // opens no transaction. It also writes no LicenseType row, so an existing
                // LicenseType value stays as it was.
                var endDateStr = dogInfoWithProduct.ExpiringTime.FormatMillisecond();
                var serverEndDateStr = dogInfoWithProduct.ServerExpiringTime.FormatMillisecond();
                var list = new List<Sys_SysDataEntity>();
                list.Add(new Sys_SysDataEntity(1005, "Validate", DogUtils.ProTagToNum(account.ProductTag, 1).ToString(), ""));
                list.Add(new Sys_SysDataEntity(1006, "OPCounter", DogUtils.UserCount(dogInfoWithProduct.UserCount).ToString(), ""));
                list.Add(new Sys_SysDataEntity(1007, "AccountNum", DogUtils.AccountNumber(dogInfoWithProduct.ActiveNum).ToString(), ""));
                list.Add(new Sys_SysDataEntity(1008, "ZCFlag", 0.ToString(), ""));
                list.Add(new Sys_SysDataEntity(1009, "Company", "", ""));
                list.Add(new Sys_SysDataEntity(1010, "DogNo", "", ""));
                list.Add(new Sys_SysDataEntity(1011, "AreaName", "", ""));
                list.Add(new Sys_SysDataEntity(1012, "ZCDate", "", ""));
                list.Add(new Sys_SysDataEntity(1014, "WriteDate", DateTime.UtcNow.FormatMillisecond(), ""));
                list.Add(new Sys_SysDataEntity(1015, "OffLine", "", ""));
                list.Add(new Sys_SysDataEntity(1017, "EndDate", endDateStr, ""));
                list.Add(new Sys_SysDataEntity(1027, "ServerExpiringTime", serverEndDateStr, ""));
                // As in WriteAccountInfo, the signature covers only the twelve entries added
                // before SysValid.
                var addSSign = DogUtils.CreateSign(list);
                list.Add(new Sys_SysDataEntity(1013, "SysValid", "2.0", addSSign));
                list.Add(new Sys_SysDataEntity(1016, "UseDate", "", ""));
                // With no limit data, the admin-as-user and add-range flags default to 1 here,
                // whereas WriteAccountInfo defaults all three flags to 0.
                list.Add(new Sys_SysDataEntity(1033, "IsAdminAsUser", (dogInfoWithProduct.Limit?.IsAdminAsUser ?? 1).ToString(), ""));
                list.Add(new Sys_SysDataEntity(1034, "IsUserAddRange", (dogInfoWithProduct.Limit?.IsUserAddRange ?? 1).ToString(), ""));
                list.Add(new Sys_SysDataEntity(1035, "IsSepAccount", (dogInfoWithProduct.Limit?.IsSepAccount ?? 0).ToString(), ""));
                var sb = new System.Text.StringBuilder();
                var parameters = new List<SugarParameter>();
                int index = 0;
                foreach (var item in list)
                {
                    sb.AppendLine($" IF EXISTS( SELECT 1 FROM Sys_SysData WHERE  SubNo=@SubNo{index})");
                    sb.AppendLine(" BEGIN");
                    sb.AppendLine($" UPDATE Sys_SysData SET SubValue=@SubValue{index},SubComment=@SubComment{index}  where SubNo=@SubNo{index}");
                    sb.AppendLine(" END");
                    sb.AppendLine(" ELSE");
                    sb.AppendLine(" BEGIN");
                    sb.AppendLine($" INSERT INTO Sys_SysData (SubNo,SubName,SubValue,SubComment) VALUES (@SubNo{index},@SubName{index},@SubValue{index},@SubComment{index})");
                    sb.AppendLine(" END;");
                    parameters.Add(new SugarParameter($"@SubNo{index}", item.SubNo));
                    parameters.Add(new SugarParameter($"@SubName{index}", item.SubName ?? ""));
                    parameters.Add(new SugarParameter($"@SubValue{index}", item.SubValue ?? ""));
                    parameters.Add(new SugarParameter($"@SubComment{index}", item.SubComment ?? ""));
                    index++;
                }
                Db.Ado.ExecuteCommand(sb.ToString(), parameters.ToArray());
            }
            catch (System.Exception ex)
            {
                // Failures are only logged; unlike WriteAccountInfo, the exception does not reach
                // the caller.
                LogFactory.Instance.Error($"狗：写入账套信息失败(WriteAccountInfo)", ex);
            }
        }

        /// <summary>
        /// 获取ERP账号用户数量
        /// </summary>
        /// <param name="isContainAdmin"></param>
        /// <returns></returns>
        public int ErpUserCount(int isContainAdmin = 0)
        {
            // Counts ERP logins. With isContainAdmin at 0, the default, rows with IsSys set are
            // excluded; any other value counts every ERP row, system accounts included.
            var sql = "SELECT  COUNT(1) AS rcount FROM dbo.Sys_Loginuser WHERE  isErp=1";

            //是否包含系统账户（sys管理员，确定账户）
            if (isContainAdmin == 0)
            {
                sql += " AND IsSys=0";
            }

            return Db.Ado.SqlQuerySingle<int>(sql.ToString());
        }
        /// <summary>
        /// Reads the WriteDate row stored by the write methods and parses it with ToDate. A missing
        /// row or an empty value returns DateTime.MinValue.
        /// </summary>
        private System.DateTime GetWriteUtcDate()
        {
            //写入时间
            var writeUtcDate = Db.Queryable<Sys_SysDataEntity>().First(it => it.SubName == "WriteDate");
            if (writeUtcDate != null && !string.IsNullOrEmpty(writeUtcDate.SubValue))
            {
                return writeUtcDate.SubValue.ToDate();
            }

            return DateTime.MinValue;
        }
        /// <summary>
        /// Converts the response's Limit data to a DogLimit. When that yields null, it falls back
        /// to the limit of DogConfig.defaultConfig for the response's IsSaas and LicenseType.
        /// </summary>
        private DogLimit toLimit(DogResponse model)
        {
            var limit = model.Limit.ToObject<DogLimit>();
            if (limit == null)
            {
                var config = DogConfig.defaultConfig(model.IsSaas, model.LicenseType);
                return config.Limit;
            }
            return limit;
        }
    }
}
