/*
 * Builds a SOAP 1.1 request by string concatenation: an envelope around one element named after
 * the method, with one child element per hashtable entry. It posts the request synchronously with
 * HttpClient and parses the reply as XML. It returns the inner text of the first <method>Result
 * element in the service namespace, or an empty string when that element is absent. The namespace
 * constant feeds the method element's xmlns, the SOAPAction header and the result lookup, so all
 * three always agree.
 */
using System.Collections;
using System.Net.Http;
using System.Security;
using System.Text;
using System.Xml;

namespace TelriDor.VelraLia.UIPage.Center
{
    /// <summary>
    /// 调用 .asmx web service 的方法 (SOAP 1.1)
    /// </summary>
    public static class SOAPPostHelper
    {
        /// <summary>
        /// Used for the request element's xmlns, the SOAPAction header and the result lookup;
        /// changing it changes all three at once.
        /// </summary>
        private const string ServiceNamespace = "http://tempuri.org/";

        /// <summary>
        /// 以 pars 为参数调用 url 的 methodName，返回 methodName + "Result" 的文本
        /// </summary>
        public static string QuerySoapWebService(string url, string methodName, Hashtable pars)
        {
            var body = new StringBuilder();
            body.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>");
            body.Append("<" + methodName + " xmlns=\"" + ServiceNamespace + "\">");
            foreach (DictionaryEntry par in pars)
            {
                // Each entry becomes <Key>value</Key>. The value is passed through
                // SecurityElement.Escape, so characters such as < and & become entities; a null
                // value gives an empty element. Hashtable enumeration order is not defined, so
                // child order can differ between calls.
                body.Append("<" + par.Key + ">" + SecurityElement.Escape(par.Value?.ToString()) + "</" + par.Key + ">");
            }
            body.Append("</" + methodName + "></soap:Body></soap:Envelope>");
            using (var client = new HttpClient())
            using (var content = new StringContent(body.ToString(), Encoding.UTF8, "text/xml"))
            {
                // The header is the namespace plus the method name, wrapped in double quotes as
                // SOAP 1.1 expects.
                content.Headers.Add("SOAPAction", "\"" + ServiceNamespace + methodName + "\"");
                // .Result blocks the calling thread until the response arrives.
                var response = client.PostAsync(url, content).Result;
                // Any non-2xx status, including a SOAP fault sent with status 500, throws here
                // instead of being parsed.
                response.EnsureSuccessStatusCode();
                var doc = new XmlDocument();
                doc.LoadXml(response.Content.ReadAsStringAsync().Result);
                // Matches by local name and namespace anywhere in the reply, so for methodName Foo
                // it finds FooResult.
                var result = doc.GetElementsByTagName(methodName + "Result", ServiceNamespace);
                return result.Count > 0 ? result[0].InnerText : string.Empty;
            }
        }
    }
}
