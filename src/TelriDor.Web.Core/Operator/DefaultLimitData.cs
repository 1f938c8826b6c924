/*
 * Carries the facts a limit validator checks: the class and method names, the limit enum, the page
 * parameters and the method arguments.
 */
using TelriDor.Web.Core.Pages;
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace TelriDor.Web.Core.Operator
{
    [Serializable]
    public class DefaultLimitData : ILimitData
    {
        public Enum LimitEnum
        {
            get;set;
        }

        public string ClassName
        {
            get; set;
        }

        public IPageParams PageParams
        {
            get; set;
        }

        public string MethodName
        {
            get; set;
        }

        /// <summary>
        /// The arguments are left out of SOAP, XML and JSON serialization, so the debug log in
        /// LimitValidatorManager shows every field except these.
        /// </summary>
        [SoapIgnore]
        [XmlIgnore]
        [JsonIgnore]
        public object[] MethodParam
        {
            get; set;
        }
    }
}
