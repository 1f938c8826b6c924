/*
 * Checks that the account code in an API request names a known database, then puts that database's
 * connection string on the request. Known codes are cached in a static dictionary shared by all
 * instances and guarded by one lock. Request data is Base64-decoded first when flagged as
 * encrypted.
 */
using TelriDor.DbConnection;
using TelriDor.VelraLia.Dto;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TelriDor.VelraLia.Validation {
    public class ZTCodeValidation : IValidation {
        /// <summary>
        /// Process-wide cache that only grows; entries are never removed, so a database dropped
        /// from the master list stays accepted until restart.
        /// </summary>
        protected static Dictionary<string, string> ztCodeToDBName = new Dictionary<string, string>();
        private static object lockObject = new object();

        public ValidationResult Validate(ApiParameter parameter) {
            if (parameter.s3PostParm.ReqEncryption == "1") {
                // ReqEncryption "1" means ReqData arrives as Base64 of UTF-8 text and is replaced
                // by the decoded text.
                parameter.s3PostParm.ReqData = Encoding.UTF8.GetString(Convert.FromBase64String(parameter.s3PostParm.ReqData));
            }

            string ZTCode = parameter.s3PostParm.ReqData.DBName.ToString();

            bool cached;
            lock (lockObject) {
                cached = ztCodeToDBName.Keys.Contains(ZTCode);
            }

            // On a cache miss the master list is queried; an unknown code returns an Error result
            // and is not cached.
            if (!cached) {
                using (var dbContext = IocInstance.Resolve<IDbContextFactory>().CreateFxMaster()) {
                    object pars = new { DBName = ZTCode };
                    var row = dbContext.SelectFirstRow($@"SELECT DBName FROM [FMD_AccountList] WHERE DBName=@DBName", pars);

                    if (row == null) {
                        return new ValidationResult(ApiCode.Error, "账套错误");
                    } else {
                        lock (lockObject) {
                            // Rechecked under the lock because another request may have added the
                            // same code since the first check.
                            if (!ztCodeToDBName.Keys.Contains(ZTCode)) {
                                ztCodeToDBName.Add(ZTCode, row.GetValue<string>("dbname"));
                            }
                        }
                    }
                }
            }

            string dbName;
            lock (lockObject) {
                // The entry is certain to exist here, since a miss either returned early or added
                // it.
                dbName = ztCodeToDBName[ZTCode];
            }

            parameter.s3PostParm.ReqData.ZTDBName = GetConnectionStringDBName(dbName);

            return ValidationResult.Empty;
        }

        /// <summary>
        /// Resolves the database name to a connection string through ConnectionUtils.
        /// </summary>
        public static string GetConnectionStringDBName(string ZTDBName) {
            return ConnectionUtils.GetConnectionString(ZTDBName);
        }
    }
}
