/*
 * Calls CallBackService.Call with a request holding SQL and checks the error table it returns. The
 * headers come from a DefaultHttpContext handed to HttpContextHelper.Configure, which the service
 * reads through. Each case breaks one header (appid, timestamp or nonce) and expects that check's
 * message in the single column.
 */
using Galbenia.Web;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Http;
using TelriDor.Web.YunAiApi;
using TelriDor.Web.YunAiApi.Entitys;
using Xunit;

namespace Enterprise.Tests.Sdk
{
    /// <summary>
    /// 052's callback (called by the AI service) checks its signed headers before it runs any SQL, and answers a
    /// refused call with a one-cell error table.
    /// </summary>
    [Collection("sdk")]
    public class YunAiCallBackTests
    {
        /// <summary>
        /// 32 hex characters, used as a well-formed appid, token and signature.
        /// </summary>
        private const string Hex32 = "0123456789abcdef0123456789abcdef";

        /// <summary>
        /// Cases run in check order: an empty appid, APPID which is not 32 hex characters, a
        /// five-digit timestamp, then a three-character nonce.
        /// </summary>
        [Theory]
        [InlineData("", Hex32, "1700000000", "abc123", "appid为空")]
        [InlineData("APPID", Hex32, "1700000000", "abc123", "appid格式错误")]
        [InlineData(Hex32, Hex32, "17000", "abc123", "timestamp格式错误")]
        [InlineData(Hex32, Hex32, "1700000000", "abc", "nonce参数格式错误")]
        public void CallWithBadHeadersAnswersTheErrorAndRunsNoSql(string appId, string token, string timestamp, string nonce, string error)
        {
            var context = new DefaultHttpContext();
            context.Request.Headers["appid"] = appId;
            context.Request.Headers["token"] = token;
            context.Request.Headers["timestamp"] = timestamp;
            context.Request.Headers["signature"] = Hex32;
            context.Request.Headers["nonce"] = nonce;
            HttpContextHelper.Configure(new HttpContextAccessor { HttpContext = context }, new EphemeralDataProtectionProvider());

            var table = new CallBackService().Call(new CallBackServiceRequest { SqlStatement = "select 1" });

            Assert.Equal("错误", table.Columns[0].ColumnName);
            Assert.Equal(error, table.Rows[0][0]);
        }

        [Fact]
        public void CallWithoutSqlAnswersAnEmptyTable()
        {
            // A statement of only a space gives a table with no columns rather than the one-cell
            // error table.
            var table = new CallBackService().Call(new CallBackServiceRequest { SqlStatement = " " });
            Assert.Equal(0, table.Columns.Count);
        }
    }
}
