/*
 * Runs a caller-supplied SQL statement against a per-user database and returns the rows as a
 * DataTable. Call first has Validate check the appid, token, timestamp, signature and nonce
 * headers for presence and format. Validate then looks the token up in the Yun_Ai_Info cache,
 * recomputes an MD5 signature in ValidateSignature and logs the statement to Ai_Request_Log. The
 * result of validation travels through the message field: any non-empty text makes Call return a
 * one-row error table instead of running the query. Validate also fills userInfo and
 * _requestParameter, which InvokeSql, HandleOperatorId and the failure log read afterwards, so it
 * must run first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Galbenia;
using Galbenia.Web.Ajax;
using Galbenia.Web.Caches;
using Galbenia.Web;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using Microsoft.AspNetCore.Http;
using TelriDor.Web.YunAiApi.Entitys;

namespace TelriDor.Web.YunAiApi
{
    /// <summary>
    /// 服务
    /// </summary>
    [WebService]
    public class CallBackService
    {
        #region 参数

        /// <summary>
        /// 验证的结果信息
        /// </summary>
        private string message = string.Empty;

        #endregion 参数

        #region 接口方法

        /// <summary>
        /// 调用sql语句获取数据
        /// </summary>
        /// <param name="requestParameter">请求参数</param>
        /// <returns></returns>
        [WebMethod]
        public DataTable Call(CallBackServiceRequest requestParameter)
        {
            // 验证语句不能为空
            if (requestParameter == null || requestParameter.SqlStatement.IsNullOrWhiteSpace())
            {
                // A null request or a blank statement yields an empty table with no columns,
                // before any header check or logging.
                return new DataTable();
            }

            // 验证参数
            Validate(requestParameter);
            // The decision rests on whether Validate set message, not on its boolean return value.
            if (!message.IsNullOrEmpty())
            {
                // 验证失败，记录异常日志
                IocInstance.Log.Info("AI回调：" + message + ",请求参数:" + _requestParameter.ToJsonString());
                // The failure is returned as data, one string column named 错误 holding the message,
                // rather than thrown.
                return this.GetErrorMessageTable(message);
            }

            // This is reached only when message is still empty, which means userInfo has been set
            // from the cached token.
            DataTable dataTable = InvokeSql(requestParameter);
            return dataTable;
        }

        #endregion 接口方法

        #region 辅助方法

        #region 验证相关

        /// <summary>
        /// 验证
        /// </summary>
        /// <param name="requestParameter">请求参数</param>
        /// <returns></returns>
        private bool Validate(CallBackServiceRequest requestParameter)
        {
            #region 加载参数

            // Headers come from the ambient HTTP context, not from the method argument, so without
            // a current request validation stops here.
            HttpRequest request = HttpContextHelper.Current?.Request;
            if (request == null)
            {
                message = "未找到请求信息";
                return false;
            }

            // ToString on an absent header yields an empty string, which the blank checks below
            // then catch.
            string appId = request.Headers["appid"].ToString();
            string accessToken = request.Headers["token"].ToString();
            string timestamp = request.Headers["timestamp"].ToString();
            string signature = request.Headers["signature"].ToString();
            string nonce = request.Headers["nonce"].ToString();

            // This snapshot feeds only the failure log in Call, and its token is masked.
            this._requestParameter = new
            {
                appId,
                accessToken = "******",
                timestamp,
                signature,
                nonce,
                requestParameter
            };

            #endregion 加载参数

            #region 空值验证

            // Checks run in a fixed order, and the first failure sets message and returns, so each
            // request reports one reason.
            if (appId.IsNullOrWhiteSpace())
            {
                message = "appid为空";
                return false;
            }

            if (accessToken.IsNullOrWhiteSpace())
            {
                message = "token为空";
                return false;
            }

            if (timestamp.IsNullOrWhiteSpace())
            {
                message = "timestamp参数为空";
                return false;
            }

            if (signature.IsNullOrWhiteSpace())
            {
                message = "signature参数为空";
                return false;
            }

            if (nonce.IsNullOrWhiteSpace())
            {
                message = "nonce参数为空";
                return false;
            }

            #endregion 空值验证

            #region 格式验证

            // appid, token and signature must be exactly 32 lowercase letters or digits, timestamp
            // exactly ten digits and nonce exactly six lowercase letters or digits.
            if (!Regex.IsMatch(appId, "^[a-z0-9]{32}$"))
            {
                message = "appid格式错误";
                return false;
            }

            if (!Regex.IsMatch(accessToken, "^[a-z0-9]{32}$"))
            {
                message = "token格式错误";
                return false;
            }

            if (!Regex.IsMatch(timestamp, "^[0-9]{10}$"))
            {
                message = "timestamp格式错误";
                return false;
            }

            if (!Regex.IsMatch(signature, "^[a-z0-9]{32}$"))
            {
                message = "signature参数格式错误";
                return false;
            }

            if (!Regex.IsMatch(nonce, "^[a-z0-9]{6}$"))
            {
                message = "nonce参数格式错误";
                return false;
            }

            #endregion 格式验证

            #region 业务参数验证

            //获取缓存中的token信息
            ICacheManager cacheManager = App.GetService<ICacheManager>();
            // The cache entry under Token_ plus the token holds the user record as text; a missing
            // entry is reported as an expired token.
            object tokenInfo = cacheManager.GetCache("Yun_Ai_Info", "").Get("Token_" + accessToken, null);
            if (tokenInfo == null)
            {
                message = "token过期";
                return false;
            }

            long time = 0;
            // The ten-digit check guarantees this parse succeeds, but leading zeros are lost:
            // 0123456789 becomes 123456789, and that shorter text is what the signature uses. The
            // value is not compared with the current time.
            long.TryParse(timestamp, out time);

            //验证签名
            if (!ValidateSignature(signature, nonce, time, requestParameter))
            {
                message = "验证签名失败";
                return false;
            }

            #endregion 业务参数验证

            #region 记录请求日志

            // userInfo is filled only after the signature matched; it supplies the user id for the
            // log and operator substitution, and the database name for both connections.
            userInfo = tokenInfo.ToString().ToObject<TokenUserInfoDto>();
            // This is a case-insensitive whole-word match, so "SELECT * FROM t" gives 1 while
            // "select 1; DELETE FROM t" gives 0, and "updated" does not match because of the word
            // boundaries.
            int operateType = Regex.IsMatch(requestParameter.SqlStatement, @"\b(delete|update|insert|merge|truncate|alter|drop|create)\b", RegexOptions.IgnoreCase) ? 0 : 1;
            //保存调用日志
            SqlDbParameters sqlDbParameters = new SqlDbParameters
            {
                { "@OperateEID", userInfo.UserId},
                { "@OperateType", operateType}, //查询的是1，增删改及改表结构的是0
                { "@HeadParameter", new { appId, accessToken, timestamp, signature, nonce }.ToJsonString() },
                { "@SqlStatement", requestParameter.SqlStatement  },
                { "@CustomParameter", requestParameter.CustomParams.ToJsonString() }
            };

            // The log row is written to the user's own database, before the read-only rule
            // applies, so rejected statements are recorded too.
            using (IDbContext dbContext = new SqlDbContextFactory(new ConnectionStringProvider()).CreateFileConn(userInfo.DbName))
            {
                const string SaveLogSql = @"INSERT INTO Ai_Request_Log (
                                                                    OperateEID,
                                                                    OperateType,
                                                                    HeadParameter,
                                                                    SqlStatement,
                                                                    CustomParameter
                                                                ) VALUES (
                                                                    @OperateEID,
                                                                    @OperateType,
                                                                    @HeadParameter,
                                                                    @SqlStatement,
                                                                    @CustomParameter
                                                                )";
                dbContext.Execute(SaveLogSql, sqlDbParameters);
            }

            #endregion 记录请求日志

            //只取数据：增删改及改表结构的语句记下日志后拒绝
            if (operateType == 0)
            {
                // Setting message here is what stops a statement that contains a write keyword;
                // Call then returns the error table.
                message = "只允许查询语句";
            }

            return false;
        }

        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="signature">签名</param>
        /// <param name="nonce">随机字符串</param>
        /// <param name="timestamp">时间戳</param>
        /// <param name="requestParameter"></param>
        /// <returns></returns>
        private bool ValidateSignature(string signature, string nonce, long timestamp, CallBackServiceRequest requestParameter)
        {
            // The keys come out in the default string comparer's order, so the fixed ones sort as
            // appkey, nonce, sqlstatement, timestamp, with custom keys placed among them.
            SortedDictionary<string, string> sortedDictionary = new SortedDictionary<string, string>
            {
                { "appkey", "YOUR_APP_KEY" },
                { "nonce", nonce },
                { "timestamp", timestamp.ToString() },
                { "sqlstatement" ,requestParameter.SqlStatement},
            };
            //添加自定义的参数
            if (requestParameter.CustomParams != null && requestParameter.CustomParams.Count > 0)
            {
                foreach (var item in requestParameter.CustomParams)
                {
                    // Custom keys are lowercased; Add throws if one equals a fixed key such as
                    // nonce, or if two keys differ only in case.
                    sortedDictionary.Add(item.Key.ToLower(), item.Value.ToString());
                }
            }

            string computedSignature = string.Empty;

            // Pairs are joined with & and no leading separator: with nonce ab12cd, timestamp 123
            // and statement select 1, the text is appkey=(app
            // key)&nonce=ab12cd&sqlstatement=select 1&timestamp=123.
            string joinResult = string.Join(string.Empty, sortedDictionary.Select((kvp, index) => (index > 0 ? "&" : string.Empty) + kvp.Key.ToLower() + "=" + kvp.Value));
            using (MD5 md5 = MD5.Create())
            {
                byte[] buffer = Encoding.UTF8.GetBytes(joinResult);
                byte[] hash = md5.ComputeHash(buffer);
                StringBuilder stringBuilder = new StringBuilder();

                for (int i = 0; i < hash.Length; i++)
                {
                    // X2 writes two uppercase hex digits per byte, and lowercasing afterwards
                    // gives the 32-character form that the signature format check requires.
                    stringBuilder.Append(hash[i].ToString("X2"));
                }

                computedSignature = stringBuilder.ToString().ToLower();
            }

            // This comparison is ordinal and case-sensitive; an uppercase signature would already
            // have failed the format check.
            return signature.Equals(computedSignature);
        }

        #endregion 验证相关

        /// <summary>
        /// 获取服务请求参数
        /// </summary>
        private object _requestParameter;

        /// <summary>
        /// token用户信息
        /// </summary>
        private TokenUserInfoDto userInfo;

        /// <summary>
        /// 执行sql语句
        /// </summary>
        /// <param name="requestParameter">请求参数</param>
        /// <returns></returns>
        private DataTable InvokeSql(CallBackServiceRequest requestParameter)
        {
            // If the query throws, this empty table is returned, so a failed query reaches the
            // caller as an empty result and the exception goes only to the log.
            DataTable data = new DataTable();
            // The statement is rewritten in place after logging, so Ai_Request_Log keeps the text
            // as sent.
            HandleOperatorId(requestParameter);

            try
            {
                using (IDbContext dbContext = new SqlDbContextFactory(new ConnectionStringProvider()).CreateFileConn(userInfo.DbName))
                {
                    // No parameters are passed, so the statement runs as plain text, with the
                    // operator id already written into it.
                    data = dbContext.QueryDataTable(requestParameter.SqlStatement, null, null, null, CommandType.Text, true);
                    return data;
                }
            }
            catch (Exception exception)
            {
                IocInstance.Log.Info("AI回调：执行sql异常", exception);
                return data;
            }
        }

        /// <summary>
        /// 处理用户id，替代@sys_operatorid
        /// </summary>
        /// <param name="requestParameter"></param>
        private void HandleOperatorId(CallBackServiceRequest requestParameter)
        {
            // Every occurrence is replaced as plain text, e.g. "where eid=@sys_operatorid" with
            // user id 42 becomes "where eid=42"; any other @ name is left in place.
            requestParameter.SqlStatement = requestParameter.SqlStatement.Replace("@sys_operatorid", userInfo.UserId.ToString());
        }

        /// <summary>
        /// 按照指定格式返回错误信息
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        private DataTable GetErrorMessageTable(string message)
        {
            // Every validation failure gets this same shape: one column and a single row.
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("错误", typeof(string));
            dataTable.Rows.Add(message);
            return dataTable;
        }

        #endregion 辅助方法
    }
}
