using System.Linq;
using System.Text;
using Microsoft.AspNetCore.Http;

namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// Answers 页面.gspx.ajax/js with a small script that lists the page's Ajax methods and their
    /// parameter names; a stand-in for the framework's client proxy script.
    /// </summary>
    public class WebClientProxyHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            string path = context.Request.Path.Value.TrimStart('/');
            string servicePath = path.Substring(0, path.Length - "/js".Length);
            WebServiceData data = WebServiceData.GetWebServiceData(servicePath);
            var methods = data.MethodDatas.ToDictionary(m => m.MethodName, m => m.ParameterDatas.Select(p => p.ParameterName).ToArray());
            var script = new StringBuilder();
            script.AppendFormat("window[{0}] = {{ url: {1}, methods: {2} }};",
                JavaScriptSerializer.SerializeInternal(data.TypeData.Type.FullName),
                JavaScriptSerializer.SerializeInternal("/" + servicePath),
                JavaScriptSerializer.SerializeInternal(methods));
            context.Response.ContentType = "application/x-javascript; charset=utf-8";
            context.Response.WriteAsync(script.ToString()).GetAwaiter().GetResult();
        }
    }
}
