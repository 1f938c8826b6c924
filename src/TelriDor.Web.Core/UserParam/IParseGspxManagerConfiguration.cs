/*
 * Configuration exposing a read-only IsOn flag, a settable gspx XDocument and a string-to-string
 * page configuration ID map.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace TelriDor.Web.Core.UserParam {
    public interface IParseGspxManagerConfiguration {
        bool IsOn { get; }

        /// <summary>
        /// 把完整的gspx传到这个方法中
        /// </summary>
        XDocument RootDoc { get; set; }

        IDictionary<string /*默认的页面,为它指定的配置ID*/, string /*特定的配置ID*/> PageConfigID {
            get; set;
        }
    }
}
