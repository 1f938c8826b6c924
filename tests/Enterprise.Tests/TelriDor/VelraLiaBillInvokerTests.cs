/*
 * Both tests log in first and give the invoker a CapturedLog. They then compare what the caller
 * sees, the Error code and the fixed message, with the cause the log recorded.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Invoker.Bill;
using TelriDor.VelraLia.Invoker.BillAudit;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill;
using TelriDor.Web.Models;
using Xunit;
using static Enterprise.Tests.TelriDorBasicConfig.BasicConfigBoot;

namespace Enterprise.Tests.TelriDorVelraLia
{
    /// <summary>
    /// The bill, bill audit and main bill invokers of TelriDor.VelraLia, made as the program makes its invokers (service
    /// type, method, request): their failures come back as the fixed failure texts, their causes only in the log.
    /// </summary>
    [Collection("ContentRoot")]
    public class VelraLiaBillInvokerTests
    {
        private sealed class CapturedLog : ILogger
        {
            public readonly StringBuilder Text = new StringBuilder();
            public bool IsEnabeld(LogLevel level) => true;
            public string Log(LogLevel level, LogData logData) => "";
            /// <summary>
            /// The message and the exception's message are both appended, so a cause carried only
            /// by the exception still reaches Text.
            /// </summary>
            public string Log(LogLevel level, string msg, Exception e) { Text.Append(msg).Append(e?.Message); return ""; }
        }

        [Fact]
        public void TheAuditWorkbenchCountReachesTheAccountDatabaseAndFailsThere()
        {
            using var login = LoggedIn();
            var log = new CapturedLog();
            // ZTDBName carries a full connection string for erp_3 from ConnectionUtils, so the
            // count query goes to that database and fails at the connection.
            var request = JsonConvert.SerializeObject(new { ZTDBName = ConnectionUtils.GetConnectionString("erp_3"), LoginID = "5", SID = "2" });
            var result = new BillAuditApiInvoker(typeof(BillAuditApiInvoker), "GetAuditBillQty", request) { Logger = log }.Invoke();
            Assert.Equal(ApiCode.Error, result.ResCode);
            Assert.Equal("查询失败，请确认后重试！", result.ResMessage);
            Assert.Contains("SQL Server", log.Text.ToString());
        }

        [Fact]
        public void ASaleBillRedWordReachesTheSaleServiceWhichRefusesAMissingRequest()
        {
            using var login = LoggedIn();
            var log = new CapturedLog();
            // A single null argument is passed to RedWord; the logged cause names the service's
            // redWordParamsInput parameter, showing the call reached the sale service.
            var invoker = new SaleBillInvoker(typeof(ISaleBillAppService), "RedWord", new object[] { null }, BillType.SALE_VCHTYPE) { Logger = log };
            var result = invoker.Invoke();
            Assert.Equal(ApiCode.Error, result.ResCode);
            Assert.Equal("单据红冲调用失败，请确认后重试！", result.ResMessage);
            Assert.Contains("redWordParamsInput", log.Text.ToString());
        }
    }
}
