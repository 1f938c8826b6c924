/*
 * Reads a JSON audit message from the request body, finds the account's database, and, if that
 * database has push turned on and an active AuditUser receiver, looks up bill and device details.
 * It then sends one encrypted push per device and records one notice per user. Initialize drives
 * everything: it calls Push, which calls SendMessage, which calls PushToDevices for each device
 * and writes notice rows through the same database context. Any exception on that path reaches
 * Initialize's catch and becomes an Error result. The nested helper classes only build, encrypt
 * and send the push request body.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using Galbenia.Dependency;
using Galbenia.Web.Script.Controllers;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.PushMessageSDK;
using TelriDor.PushMessageSDK.WLT;
using TelriDor.VelraLia.Dto;
using Newtonsoft.Json;

namespace TelriDor.VelraLia
{
    public class S3GTPushHelperGateway : BinaryContent
    {
        public ILogger Logger { get; set; }
        /// <summary>
        /// Shared container used both for the logger lookup and for resolving the database context
        /// factory in Push.
        /// </summary>
        protected IIocManager Manger = IocManager.Instance;

        public S3GTPushHelperGateway()
        {
            Logger = GetLog();
        }

        /// <summary>
        /// Falls back to a NullLogger when none is registered, so Logger is never null and
        /// Initialize can call Info and Error without checks.
        /// </summary>
        private ILogger GetLog()
        {
            if (!Manger.IsRegistered<ILogger>())
            {
                var logger = new NullLogger();
                return logger;
            }

            return Manger.Resolve<ILogger>();
        }

        public override void Initialize()
        {
            base.Initialize();
            ExecuteResult result = null;
            try
            {
                // Disposing the reader also disposes the request input stream; the body is always
                // decoded as UTF-8, whatever charset the request declares.
                using (StreamReader streamReader = new StreamReader(HttpContext.Current.Request.InputStream, Encoding.UTF8))
                {
                    // Blocks on the async read so the whole handler stays synchronous.
                    string requestJson = streamReader.ReadToEndAsync().Result;
                    // The raw body is logged before deserialization, so malformed JSON still
                    // reaches the log before the parse throws into the catch below.
                    Logger.Info("记录推送JSON:" + requestJson);
                    // A body of "null" deserializes to a null model, and Push then throws on
                    // model.AccountID; that exception is also handled by the catch.
                    result = Push(JsonConvert.DeserializeObject<AuditMessageModel>(requestJson));
                }
            }
            catch (Exception ex)
            {
                string errorId = Logger.Error("执行错误结果记录", ex);
                // The error id from Logger.Error is appended only when it is not blank, so the
                // client can quote it when the failure is looked up in the log.
                result = new ExecuteResult(ApiCode.Error, "请求异常，请确认后重试！" + (StringExtensions.IsNotNullOrWhiteSpace(errorId) ? ("异常ID：" + errorId) : ""))
                {
                    ResData = string.Empty
                };
            }

            // Runs on both the success and the failure path; Clear drops any output already
            // buffered, so the response body is only the serialized ExecuteResult.
            base.Response.Clear();
            base.Response.ContentEncoding = Encoding.GetEncoding("utf-8");
            base.Response.ContentType = "application/json; charset=utf-8";
            base.Response.Write(JsonConvert.SerializeObject(result));
            base.End();
        }

        /// <summary>
        /// Returns Error only for an unknown account or missing version rows. Every other reason to
        /// skip the push returns Success with an explanatory message, so callers cannot tell a skip
        /// from a sent push by the code alone.
        /// </summary>
        private ExecuteResult Push(AuditMessageModel model)
        {
            AuditingModel auditingModel = new AuditingModel();

            TelriDor.DbConnection.IDbContextFactory service =
                Manger.Resolve<TelriDor.DbConnection.IDbContextFactory>();
            // The master database maps AccountID to the tenant database name. Only the first
            // matching row is used.
            using (IDbContext masterDbContext = service.CreateFxMaster())
            {
                DataTable dataTable = masterDbContext.QueryDataTable(
                    "SELECT DBName FROM [dbo].[FMD_AccountList] WHERE id=@id", new { id = model.AccountID });
                if (dataTable.Rows.Count == 0)
                {
                    return new ExecuteResult(ApiCode.Error, "账套不存在");
                }

                // The lowercase "dbname" still finds the DBName column because DataTable column
                // lookup falls back to a case-insensitive match.
                auditingModel.DbName = dataTable.Rows[0]["dbname"].ToString();
            }

            auditingModel.Message = model.Message;
            auditingModel.RecipientIDS = model.RecipientIDS;
            auditingModel.EID = model.EID;
            auditingModel.BillNumberID = model.BillNumberID;
            // BillTypeID receives the request's BillType. BillType itself is filled later from
            // Belrator_BillNameGrasp.
            auditingModel.BillTypeID = model.BillType;
            auditingModel.MessageType = model.MessageType;
            auditingModel.AccountName = model.AccountName;
            auditingModel.AccountID = model.AccountID;
            auditingModel.CompanyID = model.CompanyID;
            auditingModel.Data = model.Data;
            using (IDbContext masterDbContext = service.CreateDbContext(
                       ConnectionUtils.GetConnectionString(auditingModel.DbName)))
            {
                // The query returns 1 when the receiver-config table exists in the tenant database
                // and 0 otherwise. A database without it gets a Success result and no push.
                if (masterDbContext.QueryFirstOrDefault<int>(
                        "if exists(select top 1 1 from sysObjects where id = object_id(N'Belrator_MessagePushConfigReceiver') and xtype = 'U') SELECT 1; else " +
                        " SELECT 0; ") == 0)
                {
                    return new ExecuteResult(ApiCode.Success, "物联通没有对接,不需要推送");
                }

                // Skips the push when the WltMsgNotify row is missing or its trimmed value is "0".
                // Any other value, including an empty one, lets the push continue.
                using (DataTable dataTable = masterDbContext.QueryDataTable(
                    "SELECT Value FROM dbo.Sys_Userconfig WHERE ConfigName='WltMsgNotify'"))
                {
                    if (dataTable.Rows.Count == 0)
                    {
                        return new ExecuteResult(ApiCode.Success, "物联通没有开启,不需要推送");
                    }

                    if (dataTable.Rows[0]["value"].ToString().Trim() == "0")
                    {
                        return new ExecuteResult(ApiCode.Success, "物联通没有配置推送,不需要推送");
                    }
                }


                // Flags start at None. A row whose receiver is "audituser" (case-insensitive) with
                // state "1" adds BillAuditNewAuditUser. Several matching rows are harmless because
                // OR-ing the same flag again changes nothing.
                PushReceiver pushReceiver = PushReceiver.None;

                using (DataTable receiverTable = masterDbContext.QueryDataTable(
                           "SELECT r.receiver,r.receiverstate FROM Belrator_MessagePushConfigReceiver r WHERE r.PushName='BillAuditMiddle'"))
                {
                    foreach (DataRow receiverRow in receiverTable.Rows)
                    {
                        if (receiverRow["receiver"].ToString().Trim().ToLower() == "audituser" &&
                            receiverRow["receiverstate"].ToString().Trim() == "1")
                        {
                            pushReceiver |= PushReceiver.BillAuditNewAuditUser;
                        }
                    }
                }


                // With the flags computed above, this block is entered exactly when an active
                // AuditUser receiver row was found.
                if ((pushReceiver & PushReceiver.BillAuditNewAuditUser) == PushReceiver.BillAuditNewAuditUser ||
                    (pushReceiver & PushReceiver.BillAuditNewHandledBy) == PushReceiver.BillAuditNewHandledBy)
                {
                    // Returns Error only when neither row exists. If only one exists, the other
                    // field keeps its default. A later row with the same name overwrites an
                    // earlier one.
                    using (DataTable versionDt = masterDbContext.QueryDataTable(
                               "SELECT TypeName,TypeValues FROM dbo.Belrator_Sysdata WHERE TypeName IN ('SerVer','WltCustomizationTag')"))
                    {
                        if (versionDt.Rows.Count == 0)
                        {
                            return new ExecuteResult(ApiCode.Error, "物联通Belrator_Sysdata没有版本");
                        }

                        foreach (DataRow item in versionDt.Rows)
                        {
                            if (item["typename"].ToString().Trim().ToLower() == "server")
                            {
                                auditingModel.Version = item["typevalues"].ToString();
                            }
                            else if (item["typename"].ToString().Trim().ToLower() == "wltcustomizationtag")
                            {
                                auditingModel.CustomizeTag = item["typevalues"].ToString();
                            }
                        }
                    }

                    // The bill type's index table name is put into the FROM clause with
                    // string.Format, because table names cannot be SQL parameters. If no row
                    // matches, arg is null and formats as empty text, so the next query fails and
                    // Initialize reports an error.
                    string arg = masterDbContext.QueryFirstOrDefault<string>(
                        "SELECT IndexTable FROM dbo.Sys_BillName WHERE BillType=@BillType",
                        new { BillType = model.BillType });
                    using (DataTable billTable = masterDbContext.QueryDataTable(
                               string.Format(@"SELECT i.Billcode,i.SID,i.EID,i.Maker,e.FullName AS EFullName,o.FullName AS MakerName 
                                    FROM dbo.{0} i
                                    LEFT JOIN dbo.Bas_Employee e ON i.EID=e.EID
                                    LEFT JOIN dbo.Bas_Employee o ON i.Maker=o.EID
                                    WHERE i.BillNumberID=@BillNumberID", arg),
                               new { BillNumberID = auditingModel.BillNumberID }))
                    {
                        // A missing bill gives Success without a push; only Billcode is taken from
                        // the row.
                        if (billTable.Rows.Count == 0)
                        {
                            return new ExecuteResult(ApiCode.Success, "根据单据ID找不到对应单据信息");
                        }

                        auditingModel.BillCode = billTable.Rows[0]["billcode"].ToString().Trim();
                    }

                    // Confirms the bill type is enabled for audit push. The first row supplies the
                    // display name and the BillType code sent to devices.
                    using (DataTable versionDt = masterDbContext.QueryDataTable(
                               "SELECT bg.BillName,bg.BillType FROM dbo.Belrator_UserLimitModel wm,dbo.Belrator_BillNameGrasp bg WHERE wm.LimitID=bg.BillType AND wm.BillTag=1 AND wm.HasBillAudit=1 AND bg.BillTypeID=@BillTypeID",
                               new { BillTypeID = auditingModel.BillTypeID }))
                    {
                        if (versionDt.Rows.Count == 0)
                        {
                            return new ExecuteResult(ApiCode.Success, "单据不支持推送");
                        }

                        auditingModel.BillName = versionDt.Rows[0]["billname"].ToString();
                        auditingModel.BillType = versionDt.Rows[0]["billtype"].ToString();
                    }


                    // Joins device registrations to active, non-deleted users whose employee EID
                    // is in RecipientIDS. GROUP BY collapses duplicates from the join, leaving one
                    // row per device; a user may still have several.
                    if ((pushReceiver & PushReceiver.BillAuditNewAuditUser) == PushReceiver.BillAuditNewAuditUser)
                    {
                        DataTable
                            dtPigeonLoginId = CustomDapperExtensions.QueryDataTable(masterDbContext,
                                string.Format(@"SELECT  DP.Nub, DP.IMIE, DP.deviceToken, DP.LoginId, DP.LoginName,NU.typeId OperatorID, NU.FullName OperatorName
                                        FROM    dbo.Belrator_DevicePigeon DP
                                        INNER JOIN (
                                            SELECT U.LoginID, E.typeId, E.FullName
                                            FROM dbo.Bas_Employee E  
                                            INNER JOIN Belrator_User U ON U.TypeID_ = E.Typeid AND U.IsStop = '0' AND U.Deleted = '0'
                                            WHERE  e.EID in @RecipientID
                                                    ) NU ON NU.LoginID = DP.LoginId
                                        WHERE   deleted = '1'
                                        GROUP BY DP.Nub, DP.IMIE, DP.deviceToken, DP.LoginId, DP.LoginName, NU.typeId,NU.FullName ")
                                , new { RecipientID = auditingModel.RecipientIDS });

                        // Push reports success even when this table is empty, because SendMessage
                        // then does nothing.
                        SendMessage(dtPigeonLoginId, masterDbContext, auditingModel, pushReceiver);
                    }
                }
            }

            return new ExecuteResult(ApiCode.Success, "推送成功");
        }

        /// <summary>
        /// Does nothing when there are no device rows or the message is null or empty.
        /// </summary>
        private void SendMessage(DataTable dtPigeonLoginId, IDbContext db, AuditingModel auditingModel,
            PushReceiver pushReceiver)
        {
            string title = "审核消息:";
            string message = auditingModel.Message;
            if (dtPigeonLoginId.Rows.Count > 0 && !string.IsNullOrEmpty(message))
            {
                // One model instance is reused for all rows. Every varying field is reassigned per
                // row, so no value carries over between devices.
                Belrator_XGPushModel model = new Belrator_XGPushModel
                {
                    DbName = auditingModel.DbName,
                    PushType = "AuditMessage",
                    ApprovalType = "",
                    BusinessType = "",
                };
                // Comma-wrapped list of users already given a notice. The sentinels stop partial
                // matches: ",12," does not contain ",1,", so user 1 is not mistaken for user 12.
                string pushedUserIds = ",";
                foreach (DataRow item in dtPigeonLoginId.Rows)
                {
                    // Platform is iOS when IMIE starts with "iphone" (case-insensitive).
                    // Otherwise, including an empty value, it is Android.
                    model.Platform = item["IMIE"].ToString().Trim().ToLower().StartsWith("iphone")
                        ? "iOS"
                        : "Android";
                    model.Version = auditingModel.Version;
                    model.UserID = item["LoginID"].ToString();
                    model.BillType = auditingModel.BillType.ToString();
                    model.BillTypeName = auditingModel.BillName;
                    model.STypeID = "";
                    model.BillCode = auditingModel.BillCode;
                    model.BillID = auditingModel.BillNumberID.ToString();
                    model.Title = title;
                    model.Content = message;
                    model.ClientID = item["deviceToken"].ToString();
                    model.Receiver = GetReceiverString(pushReceiver);
                    model.CustomizeTag = auditingModel.CustomizeTag;
                    // The push is sent for every device row before the duplicate check, so a user
                    // with two devices gets two pushes but only one notice. If this throws, the
                    // user gets no notice and the remaining rows are skipped.
                    PushToDevices(model);
                    string loginName = GetLoginName(db, model.UserID);
                    string noticeId = GenerateId();
                    if (!pushedUserIds.Contains("," + model.UserID + ","))
                    {
                        // Both inserts run in one batch and share NoticeID, which links the
                        // receiver row to the notice row.
                        string noticeSql =
                            @"INSERT INTO dbo.Belrator_NoticeReciveUser ( NoticeID, ReciveID, ReciveName )
                                                                VALUES  ( @NoticeID, @ReciveID, @ReciveName); ";
                        noticeSql +=
                            @"INSERT INTO dbo.Belrator_ManageNotice ( NoticeID_, NoticeTitle, Content, Time, EmployeeID,EmployeeName, ReciveName,ReciveID, PushType, DeleteD )
                                                        VALUES  ( @NoticeID, -- NoticeID_ - varchar(100)
                                                                  @NoticeTitle, -- NoticeTitle - varchar(160)
                                                                  @Content, -- Content - varchar(3500)
                                                                  @Time, -- Time - varchar(100)
                                                                  'admin', -- EmployeeID - varchar(100)
                                                                  '系统通知', -- EmployeeName - varchar(100)
                                                                  @ReciveName, -- ReciveName - varchar(4000)
                                                                  @ReciveID, -- ReciveID - varchar(4000)
                                                                  'AuditMessage', -- PushType - varchar(50)
                                                                  '0'  -- DeleteD - varchar(200)
                                                                  )";
                        db.Execute(noticeSql, new
                        {
                            NoticeID = noticeId,
                            NoticeTitle = title,
                            Content = message,
                            Time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                            ReciveName = loginName,
                            ReciveID = model.UserID
                        });
                        // Recording the user only after the inserts succeed keeps the list in step
                        // with the notice rows written.
                        pushedUserIds = pushedUserIds + model.UserID + ",";
                    }
                }
            }
        }

        /// <summary>
        /// Multiplies (byte + 1) over the 16 GUID bytes, so each factor is 1 to 256; with the
        /// default unchecked arithmetic the product wraps modulo 2^64. It then subtracts the
        /// current tick count and formats the result as lowercase hex. For example, if every byte
        /// were 1 the product would be 2^16 = 65536. A negative result prints as 16
        /// two's-complement hex digits.
        /// </summary>
        private string GenerateId()
        {
            long num = 1L;
            Guid guid = Guid.NewGuid();
            byte[] array = guid.ToByteArray();
            for (int i = 0; i < array.Length; i++)
            {
                byte b = array[i];
                num *= b + 1;
            }

            return string.Format("{0:x}", num - DateTime.Now.Ticks);
        }

        /// <summary>
        /// Checks flags in priority order: AuditUser, then HandledBy, then CreateUser, and returns
        /// an empty string when none is set. For example, AuditUser plus HandledBy gives
        /// "AuditUser".
        /// </summary>
        private string GetReceiverString(PushReceiver pushReceiver)
        {
            if ((pushReceiver & PushReceiver.BillAuditNewAuditUser) == PushReceiver.BillAuditNewAuditUser ||
                (pushReceiver & PushReceiver.BillAuditMiddleAuditUser) == PushReceiver.BillAuditMiddleAuditUser)
            {
                return "AuditUser";
            }

            if ((pushReceiver & PushReceiver.BillAuditNewHandledBy) == PushReceiver.BillAuditNewHandledBy ||
                (pushReceiver & PushReceiver.BillAuditMiddleHandledBy) == PushReceiver.BillAuditMiddleHandledBy ||
                (pushReceiver & PushReceiver.BillPostAccountHandledBy) == PushReceiver.BillPostAccountHandledBy)
            {
                return "HandledBy";
            }

            if ((pushReceiver & PushReceiver.BillAuditMiddleCreateUser) == PushReceiver.BillAuditMiddleCreateUser)
            {
                return "CreateUser";
            }

            return "";
        }

        /// <summary>
        /// Returns "" when no active user matches; if several rows match, the last one wins.
        /// </summary>
        private string GetLoginName(IDbContext db, string loginID)
        {
            string empty = "";
            string sqlCommand = " SELECT ISNULL(LoginName,'') LoginName FROM dbo.Belrator_User WHERE LoginID = @LoginID AND Deleted = '0'";
            foreach (DataRow row in db.QueryDataTable(sqlCommand, new { LoginID = loginID }).Rows)
            {
                empty = row["LoginName"].ToString();
            }

            return empty;
        }

        /// <summary>
        /// Encrypts the model JSON with AES under a fresh 32-character random key, sends that key
        /// DES-encrypted as Encrypt_Key, and posts both. The response text is ignored, but a failed
        /// request throws back through SendMessage.
        /// </summary>
        private void PushToDevices(Belrator_XGPushModel model)
        {
            GraspPayData graspPayData = new GraspPayData();
            graspPayData.SetValue("Method", "SubmitMessagePush");
            graspPayData.SetValue("Date", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            string rKey = Guid.NewGuid().ToString("N");
            string value = EncryptAndDecryptHelper.DesEncrypt(rKey, "PUSH_KEY");
            graspPayData.SetValue("Encrypt_Key", value);
            graspPayData.SetValue("ReqData",
                EncryptAndDecryptHelper.AesEncrypt(JsonConvert.SerializeObject(model), rKey));
            HttpUtils.HttpPost("https://push.pushservice.example/api/ProxyServer/ProxyApiInterface", graspPayData);
        }


        /// <summary>
        /// Push payload serialized to JSON with these property names. ZTName is never assigned here
        /// and always goes out empty.
        /// </summary>
        private class Belrator_XGPushModel
        {
            public string Platform { get; set; }

            public string Version { get; set; }

            public string DbName { get; set; }

            public string UserID { get; set; }

            public string PushType { get; set; }

            public string ApprovalType { get; set; }

            public string BusinessType { get; set; }

            public string BillType { get; set; }

            public string BillTypeName { get; set; }

            public string STypeID { get; set; }

            public string BillCode { get; set; }

            public string BillID { get; set; }

            public string Title { get; set; }

            public string Content { get; set; }

            public string ClientID { get; set; }

            public string Receiver { get; set; }

            public string ZTName { get; set; } = string.Empty;

            public string CustomizeTag { get; set; } = "";
        }


        /// <summary>
        /// Because of the SortedDictionary, ToJson writes keys in sorted order: Date, Encrypt_Key,
        /// Method, ReqData. SetValue overwrites an existing key. GetValue returns null for a
        /// missing key, and IsSet is false for both missing and null values.
        /// </summary>
        private class GraspPayData
        {
            private SortedDictionary<string, object> m_values = new SortedDictionary<string, object>();

            public void SetValue(string key, object value)
            {
                m_values[key] = value;
            }

            public object GetValue(string key)
            {
                object value = null;
                m_values.TryGetValue(key, out value);
                return value;
            }

            public bool IsSet(string key)
            {
                object value = null;
                m_values.TryGetValue(key, out value);
                if (value != null)
                {
                    return true;
                }

                return false;
            }

            public string ToJson()
            {
                return JsonConvert.SerializeObject(m_values);
            }
        }

        private class EncryptAndDecryptHelper
        {
            /// <summary>
            /// Uses the ASCII bytes of sKey as both DES key and IV, with the provider's default CBC
            /// mode and PKCS7 padding, and returns uppercase hex. A 32-character key becomes 32
            /// bytes, padded to 40, giving 80 hex characters. If anything throws, for instance a
            /// key that is not 8 bytes, the input comes back unchanged.
            /// </summary>
            public static string DesEncrypt(string pToEncrypt, string sKey)
            {
                StringBuilder stringBuilder = new StringBuilder();
                try
                {
                    var desCryptoService = new System.Security.Cryptography.DESCryptoServiceProvider();
                    byte[] bytes = Encoding.Default.GetBytes(pToEncrypt);
                    desCryptoService.Key = Encoding.ASCII.GetBytes(sKey);
                    desCryptoService.IV = Encoding.ASCII.GetBytes(sKey);
                    MemoryStream memoryStream = new MemoryStream();
                    System.Security.Cryptography.CryptoStream cryptoStream = 
                        new System.Security.Cryptography.CryptoStream(memoryStream,
                            desCryptoService.CreateEncryptor(),
                            System.Security.Cryptography.CryptoStreamMode.Write);
                    cryptoStream.Write(bytes, 0, bytes.Length);
                    cryptoStream.FlushFinalBlock();
                    byte[] array = memoryStream.ToArray();
                    foreach (byte b in array)
                    {
                        stringBuilder.AppendFormat("{0:X2}", b);
                    }

                    return stringBuilder.ToString();
                }
                catch
                {
                    return pToEncrypt;
                }
            }

            /// <summary>
            /// Returns null for null or empty input. The UTF-8 key must be 16, 24 or 32 bytes, so
            /// the 32-character rKey selects AES-256. Output is ECB with PKCS7 padding,
            /// Base64-encoded; for example, 20 bytes of JSON pad to 32 and encode as 44 characters.
            /// </summary>
            public static string AesEncrypt(string str, string key)
            {
                if (string.IsNullOrEmpty(str))
                {
                    return null;
                }

                byte[] bytes = Encoding.UTF8.GetBytes(str);
                var rijndaelManaged = new System.Security.Cryptography.RijndaelManaged
                {
                    Key = Encoding.UTF8.GetBytes(key),
                    Mode = System.Security.Cryptography.CipherMode.ECB,
                    Padding = System.Security.Cryptography.PaddingMode.PKCS7
                };
                byte[] inArray = rijndaelManaged.CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length);
                return Convert.ToBase64String(inArray, 0, inArray.Length);
            }
        }

        private class HttpUtils
        {
            /// <summary>
            /// Posts the JSON body and returns the response text. GetResponse throws WebException
            /// on network failure or a non-success status, and that exception propagates to the
            /// caller.
            /// </summary>
            public static string HttpPost(string url, GraspPayData data)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(data.ToJson());
                var httpWebRequest = (HttpWebRequest) WebRequest.Create(url);
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentLength = bytes.Length;
                httpWebRequest.ContentType = "application/json";
                Stream requestStream = httpWebRequest.GetRequestStream();
                requestStream.Write(bytes, 0, bytes.Length);
                httpWebRequest.Timeout = 120000;
                httpWebRequest.Headers.Set("Pragma", "no-cache");
                var httpWebResponse = (HttpWebResponse) httpWebRequest.GetResponse();
                Stream responseStream = httpWebResponse.GetResponseStream();
                StreamReader streamReader = new StreamReader(responseStream, Encoding.UTF8);
                string result = streamReader.ReadToEnd();
                requestStream.Close();
                streamReader.Close();
                responseStream.Close();
                httpWebRequest.Abort();
                httpWebResponse.Close();
                return result;
            }
        }
    }
}
