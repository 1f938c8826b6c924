/*
 * Notifies the employees that the bill queries select for a dispatch or handover bill, both
 * through the mini-program push service and through the ERP's own message store. PacketData runs
 * only when UserConfigSetting.IsUseApp is set. It picks the query for the bill type, runs it with
 * the bill parameters and hands any rows to SendMessageAndAddMessage. That method posts the whole
 * list as JSON via AppSenMessage, which first fetches a fresh token from MiniProgramBase.GetToken.
 * It then writes one internal message per row, even if the push throws. The nested classes carry
 * the push reply, the query rows and an FMD_ApiInfo table mapping.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.DealMessage;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Config;
using TelriDor.Web.FrameWorks;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.MiniProgram
{
    public class SendMessage
    {
        protected static string AppId = AppConfig.Current.AppId;
        protected static string AppSecret = AppConfig.Current.AppSecret;
        protected static string ServerPublicKey = AppConfig.Current.ServerPublicKey;
        protected static string AESKey = AppConfig.Current.AESKey;

        /// <summary>
        /// Defaults to IocInstance.Log when the instance is created; the setter can replace it.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        public void PacketData(long BillnumberId,int BillType, List<int> ids = null, bool IsHandOver = false)
        {
            if (UserConfigSetting.IsUseApp)
            {
                PacketData packetData = new PacketData();
                string Title = string.Empty;
                string PacketDataSql = string.Empty;
                // 707 uses DispatchSQL, which ignores ids and IsHandOver; 708 passes both on to
                // HandOverSQL. Each type also gets its title text, dispatch bill or procedure
                // handover bill.
                if (BillType == 707)
                {
                    Title = "派工单";
                    PacketDataSql = packetData.DispatchSQL();
                }
                else if (BillType == 708)
                {
                    Title = "工序交接单";
                    PacketDataSql = packetData.HandOverSQL(ids, IsHandOver);
                }
                // ToList materialises the rows while the context is open. The notification calls
                // below also run inside this using block, so the context stays open during the
                // HTTP requests.
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters sqlParams = new SqlDbParameters();
                    sqlParams.Add("@BillnumberId", BillnumberId);
                    sqlParams.Add("@BillType", BillType);
                    sqlParams.Add("@ids", (ids == null) ? "" : string.Join(",", ids));
                    List<SendMessageInfo> sendMessageInfos = db.Query<SendMessageInfo>(PacketDataSql, sqlParams).ToList();
                    if (sendMessageInfos.Count > 0)
                    {
                        SendMessageAndAddMessage(sendMessageInfos, Title);
                    }
                }
            }
        }

        /// <summary>
        /// The try/finally writes the internal messages even when AppSenMessage throws, for example
        /// a WebException from a failed request, and the exception still propagates afterwards. The
        /// returned Response is not inspected, so a Status 0 reply does not stop the internal
        /// messages either.
        /// </summary>
        public void SendMessageAndAddMessage(List<SendMessageInfo> sendmessagelist, string Title)
        {

            try
            {
                AppSenMessage(sendmessagelist.ToJsonString());
            }
            finally
            {
                foreach (var mparam in sendmessagelist)
                {
                    MessageInfo messageobj = new MessageInfo();
                    MessageParams parms = new MessageParams();
                    // Every message is type 4, sent by the session user at local time. It points
                    // back to the bill by number, detail row id and type, and has a single
                    // recipient, the row's Eid as text.
                    parms.MessageType = 4;
                    parms.Sender = SessionManager.EID;
                    parms.SendTime = DateTime.Now;
                    parms.BillNumberID = mparam.BillnumberId;
                    parms.DetailID = mparam.Id;
                    parms.BillType = mparam.BillType;
                    parms.Recipients = mparam.Eid.ToString();
                    // The text joins the title with the bill code, procedure name, product code
                    // and product name, each in 【】 brackets, and ends with a request to handle it.
                    // A null field becomes empty in the concatenation.
                    parms.Message = Title + "消息通知，单据编号:【"
                        + mparam.BillCode + "】,工序名称:【" + mparam.ProcedureName + "】,产成品编号：【" + mparam.pusercode + "】,产成品名称：【" + mparam.pfullname + "】,请处理！";
                    messageobj.SendMessage(parms);

                }

            }
        }

        /// <summary>
        /// Fetches a new token on every call, so each push costs two HTTP round trips. If GetToken
        /// returns null, the header carries only "bearer ". The argument is already JSON text and
        /// is form-encoded here as UTF-8.
        /// </summary>
        public Response AppSenMessage(string sendmessagelist)
        {
            string AppToken = MiniProgramBase.GetToken();
            string apiUrl = MiniProgramBase.GetMiniProgramAddress();
            string responseContent = "";

            var req = (HttpWebRequest)WebRequest.Create(apiUrl + "/api/notify/AppSendMessage");
            req.Method = "POST";
            req.CookieContainer = new CookieContainer();
            req.ContentType = "application/x-www-form-urlencoded;charset=utf-8";
            req.Headers.Add("Authorization", "bearer " + AppToken);
            // The JSON list goes in the Content field, URL-encoded as the form content type requires.
            responseContent = responseContent + "Content=" + HttpUtility.UrlEncode(sendmessagelist, Encoding.UTF8);
            var byteData = System.Text.Encoding.UTF8.GetBytes(responseContent);
            var length = byteData.Length;
            req.ContentLength = length;
            req.Timeout = 300000;
            using (var reqStream = req.GetRequestStream())
            {
                reqStream.Write(byteData, 0, length);
            }
            using (var res = (HttpWebResponse)req.GetResponse())
            {
                //返回值

                var result = new System.IO.StreamReader(res.GetResponseStream(), System.Text.Encoding.GetEncoding("utf-8")).ReadToEnd();
                if (res.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // Same reply handling as MiniProgramService: a non-JSON body makes JsonConvert
                    // throw.
                    return JsonConvert.DeserializeObject<Response>(result);
                }
                else
                {
                    return new Response() { Status = 0, Message = "请求失败！"+result };
                   
                }

            }
        }
        /// <summary>
        /// Reply shape shared with MiniProgramService. Status 0 is what this code sets for a failed
        /// request; other values come from the server's JSON.
        /// </summary>
        public class Response
        {
            public string Message { get; set; }
            public int Status { get; set; }
        }

        /// <summary>
        /// Row shape of the FMD_ApiInfo table, mapped through the TableMapper attribute. It holds
        /// app credentials, server and client key pairs, an AES key and IV, a database name, a base
        /// URL and a token.
        /// </summary>
        [Serializable]
        [TableMapper("FMD_ApiInfo")]
        public class ConnectConfigEntity
        {
            public long ID { get; set; }
            public string AppId { get; set; }
            public string AppSecret { get; set; }
            public string ServerPublicKey { get; set; }
            public string ServerPrivateKey { get; set; }
            public string ClientPublicKey { get; set; }
            public string ClientPrivateKey { get; set; }
            public string AESKey { get; set; }
            public string DBName { get; set; }
            public string AESIV { get; set; }
            public string Url { get; set; }
            public string AGuid { get; set; }
            public string Remarks { get; set; }
            public string YunCID { get; set; }

            public string Token { get; set; }
        }

        /// <summary>
        /// One row of the PacketData queries. Its property names correspond to the query's column
        /// aliases apart from letter case. The whole list is serialised with ToJsonString as the
        /// push body.
        /// </summary>
        [Serializable]
        public class SendMessageInfo
        {
            public int Id { get; set; }
            public int Eid { get; set; }
            public string AGuid { get; set; }
            public string UGuid { get; set; }
            public string ProcedureName { get; set; }
            public string pusercode { get; set; }
            public string pfullname { get; set; }
            public long BillnumberId { get; set; }
            public int BillType { get; set; }
            public string BillCode { get; set; }


        }
    }
}
