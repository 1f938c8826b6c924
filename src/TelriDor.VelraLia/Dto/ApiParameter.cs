/*
 * Parses the JSON body of an incoming request into S3PostParm. The result travels with the HTTP
 * verb, the resolved method descriptor and any validation result through the interceptor hooks.
 */
using TelriDor.VelraLia.Descriptor;
using TelriDor.VelraLia.Validation;
using Newtonsoft.Json;
using System.IO;
using System.Text;
using System.Web;

namespace TelriDor.VelraLia.Dto
{
    //服务器请求的对象参数,封装常用参数。如ParameterInfo集合,验证结果...
    public class ApiParameter
    {
        public ApiParameter(HttpRequest request)
        {
            // The body is read from HttpContext.Current's input stream and decoded as UTF-8, while
            // only the verb is taken from the request argument.
            using (var stream = new StreamReader(HttpContext.Current.Request.InputStream, Encoding.UTF8))
            {
                var body = stream.ReadToEndAsync().Result;
                s3PostParm = JsonConvert.DeserializeObject<S3PostParm>(body);
            }
            MethodType = request.HttpMethod;
            if (s3PostParm.Method != null)
            {
                // Lower-cases the interface name so requests that differ only in casing give the
                // same string; a missing name stays null.
                s3PostParm.Method = s3PostParm.Method.ToLower();
            }
        }
        /// <summary>
        /// S3post接受参数类
        /// </summary>
        public class S3PostParm
        {
            public string Method { get; set; }//接口名称
            public string ReqEncryption { get; set; } = "";//接口的参数集合字符串
            public string Token { get; set; } = "";//token码
            public string Date { get; set; }//时间
            public string ZTCode { get; set; } = "";//站台代码
            public dynamic ReqData { get; set; }//资源
        }
        public S3PostParm s3PostParm;

        /// <summary>
        /// 接口请求方式（post、get...）
        /// </summary>
        public string MethodType { get; set; }

        /// <summary>
        /// 接口方法详细（关联的服务类type、方法名称和参数集合）
        /// </summary>
        public ApiMethodDescriptor MethodDescriptor { get; set; }

        /// <summary>
        /// 解析参数时,验证结果
        /// </summary>
        public ValidationResult ValidationResult { get; set; }
    }
}
