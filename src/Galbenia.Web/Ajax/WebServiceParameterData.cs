/*
 * Wraps one reflected method parameter so the Ajax layer can read its name and metadata;
 * WebServiceMethodData builds one per parameter.
 */
using System.Reflection;

namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// Ajax 方法的一个参数
    /// </summary>
    public class WebServiceParameterData
    {
        public WebServiceParameterData(ParameterInfo parameterInfo)
        {
            ParameterInfo = parameterInfo;
        }

        public ParameterInfo ParameterInfo { get; private set; }

        public string ParameterName => ParameterInfo.Name;
    }
}
