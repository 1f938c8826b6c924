using System;
using System.Collections.Generic;
using Galbenia.Web;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.Core;
using TelriDor.Web.DataValidate;
using TelriDor.Web.Models;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Repository;
using TelriDor.Web.CoreModules;

namespace TelriDor.Web.BasicConfigModules.Base.Stype.Dtos
{
    ///<summary>
    ///停用业务类型
    /// </summary>
    public class STypeStopDto
    {
        /// <summary>
        /// 停用时间
        /// </summary>
        public DateTime StopTime { get; set; }

        /// <summary>
        /// 用户ID
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// 要停用的业务类型IDs
        /// </summary>
        public List<string> StopedTypeIds { get; set; }
    }
}
