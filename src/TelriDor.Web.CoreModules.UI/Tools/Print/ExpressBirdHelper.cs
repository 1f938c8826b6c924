/*
 * Obtains printable express waybills from a remote e-order API and turns the returned HTML print
 * template into a PNG data URI. ExpressSettings reads the account, API key and options from
 * Bas_ExpressSettings. A caller passes that account and key with an order to ExpressPrint, which
 * serializes the order, signs it through encrypt, MD5 and base64, and posts a form body through
 * sendPost. The raw JSON reply then goes to ConverPic, which deserializes it, raises small font
 * sizes with SetMinFontSize, renders the template with WebSiteThumbnail and fills an
 * ExpressResultInfo. ConverPic reports parse and render failures through its Succes and Reason
 * fields rather than throwing them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using Newtonsoft.Json;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CoreModules.Application;
using Galbenia.Web.Script;
using Galbenia.Web.Script.Controllers;
using TelriDor;
using System.Linq;
using TelriDor.DbConnection;
using System.Data;

namespace TelriDor.Web.CoreModules.UI.Tools.Print
{
    public class ExpressBirdHelper : BinaryContent
    {
        /// <summary>
        /// Defaults to the container's log when the helper is constructed; sendPost and ConverPic
        /// write their errors to it.
        /// </summary>
        public ILogger Logger { get; set; }=IocInstance.Log;
        //正式地址
        private string ReqURL = "https://api.kdniao.com/api/EOrderService";

        /// <summary>
        /// Returns the account settings from the first row of Bas_ExpressSettings. When the table
        /// has no rows, Succes is false and Reason carries a message instead of the account fields,
        /// so callers should check Succes before using EBusinessID and ApiKey.
        /// </summary>
        public ExpressSting ExpressSettings(IDbContext db)
        {
            ExpressSting entity = new ExpressSting() ;
            // Account and password are aliased to EBusinessID and ApiKey so the row is read by
            // those names; receiver and sender are read as flags and startnumber/endnumber as
            // integers.
            var info = db.SelectFirstRow("select Account EBusinessID,password ApiKey\r\n                   ,receiver,sender,startnumber,endnumber from Bas_ExpressSettings");
            if (info != null)
            {
                entity.Succes = true;
                entity.EBusinessID = info.GetValue<string>("ebusinessid");
                entity.ApiKey = info.GetValue<string>("apikey");
                entity.IsReceiver = info.GetValue<bool>("receiver");
                entity.IsSender = info.GetValue<bool>("sender");
                entity.StartNumber = info.GetValue<int>("startnumber");
                entity.EndNumber = info.GetValue<int>("endnumber");
            }
            else
            {
                entity.Succes = false;
                entity.Reason = "系统中暂未配置快递鸟账号!";
            }

            return entity;
        }

        /// <summary>
        /// 调用打印服务接口
        /// </summary>
        /// <returns>返回json格式的查询结果，具体内容请参看快递鸟对外公布的相关文档</returns>
        public string ExpressPrint(ExperssInfo experssinfo, string EBusinessID, string ApiKey)
        {
            // The same JSON text is sent URL-encoded as RequestData and signed unencoded, so the
            // signature covers the raw JSON, not the encoded form.
            string expressJson = Newtonsoft.Json.JsonConvert.SerializeObject(experssinfo);
            //组装应用级参数
            Dictionary<string, string> param = new Dictionary<string, string>();

            param.Add("RequestData", System.Web.HttpUtility.UrlEncode(expressJson, Encoding.UTF8));
            // EBusinessID is added as given; sendPost does no encoding of its own.
            param.Add("EBusinessID", EBusinessID);
            // RequestType and DataType are fixed values sent with every call.
            param.Add("RequestType", "1007");

            string dataSign = encrypt(expressJson, ApiKey, "UTF-8");
            // The Base64 signature can contain '+', '/' and '=', so it is URL-encoded before it is
            // joined into the form body.
            param.Add("DataSign", System.Web.HttpUtility.UrlEncode(dataSign, Encoding.UTF8));
            param.Add("DataType", "2");

            // Returns the service's raw reply text, or the exception message if the request
            // failed; ConverPic is the method that parses it.
            return sendPost(ReqURL, param);
        }

        /// <summary>
        ///     Post方式请求URL
        /// </summary>
        /// <param name="url">URL</param>
        /// <param name="param">参数</param>
        /// <returns>返回</returns>
        private string sendPost(string url, Dictionary<string, string> param)
        {
            // Joins the parameters as key=value pairs separated by '&' in dictionary enumeration
            // order, for example RequestData=...&EBusinessID=...; values are appended verbatim, so
            // anything that needs escaping must arrive already encoded. With no parameters the
            // body is empty.
            string result = "";
            StringBuilder postData = new StringBuilder();
            if (param != null && param.Count > 0)
            {
                foreach (var p in param)
                {
                    if (postData.Length > 0)
                    {
                        postData.Append("&");
                    }
                    postData.Append(p.Key);
                    postData.Append("=");
                    postData.Append(p.Value);
                }
            }
            // ContentLength below is set from this array, so it must be exactly the bytes written
            // to the request stream.
            byte[] data = Encoding.GetEncoding("UTF-8").GetBytes(postData.ToString());

            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                req.ContentType = "application/x-www-form-urlencoded";
                req.Referer = url;
                req.Accept = @"*/*";
                // Timeout is in milliseconds, giving 30 seconds for the request and the response.
                req.Timeout = 30000;
                req.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1; SV1; .NET CLR 2.0.50727; .NET CLR 3.0.04506.648; .NET CLR 3.0.4506.2152; .NET CLR 3.5.30729)";
                req.Method = "POST";
                req.ContentLength = data.Length;
                Stream stream = req.GetRequestStream();
                stream.Write(data, 0, data.Length);
                stream.Flush();
                stream.Close();

                // GetResponse throws for non-success HTTP statuses, so those also land in the
                // catch below.
                HttpWebResponse rsp = (HttpWebResponse)req.GetResponse();
                Stream stream2 = rsp.GetResponseStream();
                StreamReader reader = new StreamReader(stream2, Encoding.GetEncoding("UTF-8"));
                result = reader.ReadToEnd();
                reader.Close();
                stream2.Close();
                rsp.Close();

                req.Abort();
            }
            catch (Exception ex)
            {
                // The exception message becomes the return value; when that text is not JSON,
                // ConverPic's parse fails and the text is echoed in Reason.
                result = ex.Message;
                this.Logger.Error("请求快递鸟失败" + ex.Message);
            }

            return result;
        }

        /// <summary>
        /// 将内容与密钥拼接后进行MD5加密，再进行Base64编码，作为请求签名
        /// </summary>
        /// <returns></returns>
        private string encrypt(string content, string keyValue, string charset)
        {
            // The signature is Base64 of the lowercase hex MD5 of the content followed by the key;
            // with a null key only the content is hashed. The 32-character hex digest is 32 bytes,
            // which Base64-encode to 44 characters.
            if (keyValue != null)
            {
                return base64(MD5(content + keyValue, charset), charset);

            }
            return base64(MD5(content, charset), charset);

        }

        /// <summary>
        /// Hashes the string's bytes in the given charset and returns the 16-byte digest as 32
        /// lowercase hex characters.
        /// </summary>
        private string MD5(string str, string charset)
        {
            Byte[] b = Encoding.GetEncoding(charset).GetBytes(str);
            try
            {
                MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                byte[] md5Val = md5.ComputeHash(b);
                string ret = "";
                for (int i = 0; i < md5Val.Length; i++)
                {
                    // Bytes below 16 get a leading zero so every byte takes two digits; for
                    // example 0x0A becomes "0A", then "0a" after ToLower.
                    if (md5Val[i] < 16)
                    {
                        ret += "0" + md5Val[i].ToString("X");//配合GetBytes()方法
                    }
                    else
                    {
                        ret += md5Val[i].ToString("X");
                    }
                }

                return ret.ToLower();//配合GetBytes()方法
            }
            catch
            {
                throw;
            }
        }

        private string base64(string str, string charset)
        {
            // Encodes the hex text itself, not the raw digest bytes, so the result is Base64 of 32
            // ASCII characters.
            return Convert.ToBase64String(Encoding.GetEncoding(charset).GetBytes(str));
        }

        /// <summary>
        /// Parses the reply from ExpressPrint and, on success, renders its PrintTemplate HTML to a
        /// PNG data URI in ImageUrl, copying Order and the shipper Details. An unsuccessful reply
        /// returns early with the service's own Reason; parse or render errors set Succes to false
        /// with a fixed message.
        /// </summary>
        public ExpressResultInfo ConverPic(string resultstr)
        {
            ExpressResultInfo result = new ExpressResultInfo();
            ExpressRsultEntity entity = null;
            try
            {
                // A null deserialization result makes the Success read throw inside this try, so
                // it is handled the same way as malformed JSON.
                entity = JsonConvert.DeserializeObject<ExpressRsultEntity>(resultstr);
                if (!entity.Success)
                {
                    result.Succes = entity.Success;
                    result.Reason = entity.Reason;
                    return result;
                }
            }
            catch (Exception ex)
            {
                this.Logger.Log(LogLevel.Error, ex.Message, ex);
                result.Succes = false;
                // The raw reply is appended to Reason, so the service's text, or a network error
                // message from sendPost, reaches the caller.
                result.Reason = "账号密码配置错误或者数据格式不对" + resultstr;
                return result;

            }

            Response.ContentType = "image/jpg,png";
            try
            {
                // Rendering returns null when the browser's completion handler did not produce a
                // bitmap, so the loop makes up to five more attempts, six in total, and stops at
                // the first non-null image.
                var image = WebSiteThumbnail.GetWebSiteThumbnail(SetMinFontSize(entity.PrintTemplate), 0, 0, 0, 0);
                //重试
                for (int i = 0; image == null && i < 5; i++)
                {
                    image = WebSiteThumbnail.GetWebSiteThumbnail(SetMinFontSize(entity.PrintTemplate), 0, 0, 0, 0);
                }
                // The PNG is copied from the stream into a byte array and prefixed with a data URI
                // header, so a page can use it directly as an image source.
                MemoryStream stream = new MemoryStream();
                image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                byte[] imageBytes = new Byte[stream.Length];
                stream.Position = 0;
                stream.Read(imageBytes, 0, (Int32)stream.Length);
                stream.Close();
                string result1 = "data:image/png;base64," + Convert.ToBase64String(imageBytes);

                result.Succes = entity.Success;
                result.Reason = entity.Reason;
                result.ImageUrl = result1;
                result.Order = entity.Order;
                // ShipperInfo is itself a JSON string inside the reply and needs a second
                // deserialization to reach the Details array; a null string skips this and leaves
                // Details unset.
                if (entity.Order.ShipperInfo != null)
                {
                    Shipper shipper = JsonConvert.DeserializeObject<Shipper>(entity.Order.ShipperInfo);
                    if (shipper != null)
                    {
                        result.Details = shipper.Details;
                    }
                }

            }
            catch (Exception ex)
            {
                result.Succes = false;
                result.Reason = "Html转换图片失败";
                result.ImageUrl = "";
                this.Logger.Error("Html转换图片失败", ex);
            }

            return result;

        }

        private string SetMinFontSize(string str)
        {
            try
            {
                // Only two-digit font-size pixel values are matched, and any below 13 are raised to
                // 13; for example "font-size:10px;" becomes "font-size:13px;".
                Regex r1 = new Regex(@"(font-size:\s*)(\d\d)px;", RegexOptions.IgnoreCase);
                // Replace changes every occurrence of the matched text, so repeated identical
                // declarations are all raised on the first match, and later matches find nothing
                // left to replace.
                foreach (Match item in r1.Matches(str))
                {
                    var inr = Int32.Parse(item.Groups[2].Value);
                    if (inr < 13)
                    {
                        str = str.Replace(item.ToString(), item.Groups[1].Value + "13" + "px;");
                    }


                }
            }
            catch
            {

            }
            // If anything throws, the catch above keeps the replacements already made and the
            // string is still returned.
            return str;
        }

        /// <summary>
        /// Result of ExpressSettings; the account fields are filled only when Succes is true.
        /// </summary>
        public class ExpressSting
        {
            public bool Succes { get; set; }

            public string Reason { get; set; }

            public string EBusinessID { get; set; }
            public string ApiKey { get; set; }

            public bool IsReceiver { get; set; }
            public bool IsSender { get; set; }
            public int StartNumber { get; set; }
            public int EndNumber { get; set; }
        }

        /// <summary>
        /// Result that ConverPic returns; it never sets BillnumberId, BillType or BillCode.
        /// </summary>
        [Galbenia.Web.Ajax.EntityClassAttribute(LowerCaseKey = true)]
        public class ExpressResultInfo
        {
            public long BillnumberId { get; set; }

            public int BillType { get; set; }

            public string BillCode { get; set; }

            public bool Succes { get; set; }

            public string Reason { get; set; }

            public string ImageUrl { get; set; }



            /// <summary>
            /// Order and Details are public fields rather than properties, and both are taken
            /// straight from the deserialized reply.
            /// </summary>
            public WLRsultOrder Order;

            public Details[] Details;
        }
    }

    /// <summary>
    /// Shape of the service's JSON reply as deserialized in ConverPic, which reads Success, Reason,
    /// PrintTemplate and Order.
    /// </summary>
    [Serializable]
    [Galbenia.Web.Ajax.EntityClassAttribute(LowerCaseKey = true)]
    public class ExpressRsultEntity
    {
        public Boolean Success;
        public String ResultCode;
        public String Reason;
        public String UniquerRequestNumber;
        /// <summary>
        /// HTML of the printable waybill, which ConverPic renders to an image.
        /// </summary>
        public String PrintTemplate;
        public String EstimatedDeliveryTime;
        public String Callback;
        public Int32 SubCount;
        public String[] SubOrders;
        public String[] SubPrintTemplates;
        public String ReceiverSafePhone;
        public String SenderSafePhone;
        public String DialPage;
        public WLRsultOrder Order;
    }

    [Galbenia.Web.Ajax.EntityClassAttribute(LowerCaseKey = true)]
    public class WLRsultOrder
    {
        public String OrderCode;
        public String ShipperCode;
        public String LogisticCode;
        public String MarkDestination;
        public String SignWaybillCode;
        public String OriginCode;
        public String OriginName;
        public String DestinatioCode;
        public String DestinatioName;
        public String SortingCode;
        public String PackageCode;
        public String KDNOrderCode;
        public String PackageName;
        public String DestinationAllocationCentre;
        public Int32 TransType;
        public Int32 TransportType;
        /// <summary>
        /// Holds JSON text, not an object; ConverPic deserializes it into Shipper.
        /// </summary>
        public String ShipperInfo;
    }

    /// <summary>
    /// Target for the ShipperInfo JSON; only its Details array is copied to ExpressResultInfo.
    /// </summary>
    [Galbenia.Web.Ajax.EntityClassAttribute(LowerCaseKey = true)]
    public class Shipper
    {
        public Details[] Details;
    }
    [Galbenia.Web.Ajax.EntityClassAttribute(LowerCaseKey = true)]
    public class Details
    {
        public Detail Detail;
    }
    [Galbenia.Web.Ajax.EntityClassAttribute(LowerCaseKey = true)]
    public class Detail
    {
        public String CodingMapping;
        public String DestCityCode;
        public String DestDeptCode;
        public String DestDeptCodeMappig;
        public String DestRouteLabel;
        public String DestTransferCode;
        public String LogisticCode;
        public String OriginCityCode;
        public String OriginDeptCode;
        public String OriginTeamCode;
        public String OriginTransferCode;
        public String PrintFlag;
        public String PrintIcon;
        public String ProCode;
        public String TwoDimensionCode;
        public String XbFlag;
    }
}
