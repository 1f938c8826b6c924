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

namespace TelriDor.Web.BasicConfigModules.Base.Stype.Dtos
{
    /// <summary>
    /// 启用业务类型
    /// </summary>
    public class STypeStartDto
    {
        /// <summary>
        /// 启用时间
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// 用户ID
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// 要启用的业务类型ID
        /// </summary>
        public List<string> StartedTypeIds { get; set; }
    }
}
