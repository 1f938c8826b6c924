using System;
using System.Collections.Generic;
using TelriDor;
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Invoker.WLT;
using Xunit;
using static Enterprise.Tests.TelriDorBasicConfig.BasicConfigBoot;

namespace Enterprise.Tests.TelriDorVelraLia
{
    /// <summary>
    /// The WLT open API's invoker (026's Invoker/WLT), built as ApiInvoker builds it for the WLTApi service code:
    /// a bill's red word and the account's activation state run behind the login up to their databases on
    /// 127.0.0.1:1; a method the invoker doesn't know is refused before anything runs.
    /// </summary>
    [Collection("ContentRoot")]
    public class VelraLiaWltInvokerTests
    {
        private sealed class Recorder : ILogger
        {
            public readonly List<string> Errors = new List<string>();
            public bool IsEnabeld(LogLevel level) => true;
            public string Log(LogLevel level, LogData logData) => string.Empty;
            public string Log(LogLevel level, string msg, Exception e) { Errors.Add(msg ?? e?.Message); return string.Empty; }
        }

        private static WLTApiInvoker Api(string method, string body, Recorder log) =>
            new WLTApiInvoker(typeof(WLTApiInvoker), method, body) { Logger = log };

        [Fact]
        public void ABillsRedWordReachesTheAccountDatabaseAndFailsThere()
        {
            using var login = LoggedIn();
            var log = new Recorder();

            var result = Api("SubmitBillRedWord", "{\"ZTDBName\":\"erp_3\",\"DBName\":\"erp_3\",\"LoginID\":\"5\",\"BillTypeID\":\"6\",\"BillNumberID\":\"1\",\"RedReason\":\"x\"}", log).Invoke();

            Assert.Equal(ApiCode.Error, result.ResCode);
            Assert.Equal("红冲失败，请确认后重试！", result.ResMessage);
            // the company lookup on the account database ends at the connection to SQL Server
            var error = Assert.Single(log.Errors);
            Assert.StartsWith("wlt接口：SubmitBillRedWord", error);
            Assert.Contains("SQL Server", error);
        }

        [Fact]
        public void TheActivationStateReachesTheMasterDatabaseAndFailsThere()
        {
            using var login = LoggedIn();

            var result = Api("GetActived", "{\"DBName\":\"erp_3\"}", new Recorder()).Invoke();

            Assert.Equal(ApiCode.Error, result.ResCode);
            Assert.StartsWith("获取数据异常", result.ResMessage);
            Assert.Contains("SQL Server", result.ResMessage);
        }

        [Fact]
        public void AMethodTheInvokerDoesntKnowIsRefusedWithoutAnyCall()
        {
            var log = new Recorder();

            var result = Api("DropAccount", "{}", log).Invoke();

            Assert.Equal(ApiCode.Error, result.ResCode);
            Assert.Equal(string.Empty, result.ResMessage);
            Assert.Null(result.ResData);
            Assert.Empty(log.Errors);
        }
    }
}
