/*
 * Holds the request data for an Excel export: grid columns, row data, header and footer flags,
 * data-source parameters, print settings, sort orders and a multi-field filter. AppFileInfo adds
 * an uploaded form file to the framework's FileInfo.
 */
using Galbenia.Web.Common;
using Galbenia.Web.Entity;
using Galbenia.Web.Script;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TelriDor.Web.CommonModules.BillHelper
{
    /// <summary>
    /// 导出Excel方式操作添加
    /// </summary>
    public class AppFileInfo : FileInfo
    {
        /// <summary>
        /// App传入文件Base64值
        /// </summary>
        public Microsoft.AspNetCore.Http.IFormFile fileImg;
    }

    /// <summary>
    /// 导出Excel
    /// </summary>
    public class ExcelExportParam
    {
        #region 参数
        /// <summary>
        /// The collection and object properties here default to null, so a consumer must handle
        /// them being absent when a request omits them.
        /// </summary>
        public List<ColumnsInfo> CunInfo { get; set; } = null;
        public string titleName { get; set; }
        public string configID { get; set; }
        public string pageId { get; set; }
        public List<HashObject> gridData { get; set; } = null;
        /// <summary>
        /// Both header and footer flags default to false, so they stay off unless the request sets
        /// them.
        /// </summary>
        public bool showHeader { get; set; } = false;
        public bool showFooter { get; set; } = false;
        public HashObject DataSourceParams { get; set; } = null;
        public PrintInfo printInfo { get; set; }

        public List<HashObject> Orders { get; set; } = null;
        /// <summary>
        /// 筛选条件
        /// </summary>
        public DataMulFilter MulFilter { get; set; } = null;
        #endregion
    }
}
