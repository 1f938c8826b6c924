/*
 * Carries the audit notification model and a helper that posts a string body over HTTP. It returns
 * either the response text or an exception message.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.IO;

namespace TelriDor.PushMessageSDK.WLT
{
    #region 实体
    public class AuditMessageModel
    {
        /// <summary>
        /// 发送的信息
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// 收件人
        /// </summary>
        public List<int> RecipientIDS { get; set; }

        /// <summary>
        /// 企业id
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 单据ID
        /// </summary>
        public Int64 BillNumberID { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 通知类型
        /// </summary>
        public int MessageType { get; set; }

        /// <summary>
        /// 发件人名称
        /// </summary>
        public string AccountName { get; set; }

        /// <summary>
        /// 发件人ID
        /// </summary>
        public int AccountID { get; set; }

        /// <summary>
        /// 公司ID
        /// </summary>
        public Int64 CompanyID { get; set; }

        /// <summary>
        /// 数据类型
        /// </summary>
        public object Data { get; set; }
    }
    #endregion


    /// <summary>
    /// Request never throws. Its callers cannot tell a response body from an error message, because
    /// both come back as a string.
    /// </summary>
    public static class RequestWltMessage
    {
        #region 统一调用Http方法
        /// <summary>
        ///URL必须使用http开头
        /// </summary>
        public static string Request(string Url, string postData)
        {
            try
            {
                // A URL whose scheme is not http or https does not produce an HttpWebRequest. The
                // failed cast is caught below, and its message is returned.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
                // A null postData throws here and is returned as the exception message.
                byte[] data = System.Text.Encoding.GetEncoding("UTF-8").GetBytes(postData.ToString());
                // 设置POST请求和Request里面的一些参数
                request.Method = "POST";
                // The body is the raw string bytes. This header is the only content type sent,
                // whatever the string holds.
                request.ContentType = "application/x-www-form-urlencoded;charset=utf-8";
                request.ContentLength = data.Length;
                request.CookieContainer = new CookieContainer();
                // The value is in milliseconds: 300000 gives a five-minute limit on the request.
                request.Timeout = 300000;
                // 把数据 post 到请求的数据流里面
                using (Stream outputStream = request.GetRequestStream())
                {
                    outputStream.Write(data, 0, data.Length);
                }
                //返回值
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    // The whole body is decoded as UTF-8, regardless of any charset the response
                    // declares.
                    return new StreamReader(response.GetResponseStream(), Encoding.GetEncoding("utf-8")).ReadToEnd();
                }
            }
            catch (WebException webEx)
            {
                // HTTP error statuses land here as a WebException, so only the message text is
                // returned, not the error body.
                return webEx.Message;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
        #endregion
    }
}
