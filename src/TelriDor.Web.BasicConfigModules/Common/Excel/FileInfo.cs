/*
 * Carries an upload form's fields into the LoadExcel web methods. These are the cache id that
 * names the upload folder and cache keys, the template type, the price-tracking key and type, and
 * the posted workbook, which NotEmpty marks as required.
 */
using System.IO;
using System.Web;
using Galbenia.Web.Validation.Validators;

namespace TelriDor.Web.BasicConfigModules.Common.Excel
{
    public class FileInfo
    {
        /// <summary>
        /// 数据缓存ID
        /// </summary>
        public string CacheId { get; set; }
        /// <summary>
        /// Excel类型
        /// </summary>
        public int ExcelType { get; set; }
        /// <summary>
        /// 导入类型
        /// </summary>
        public int ImportType { get; set; }
        /// <summary>
        /// 导入配置key 价格跟踪
        /// </summary>
        public string priceTrackType { get; set; }
        /// <summary>
        /// 导入类型
        /// </summary>
        public int ImportMode { get; set; }
        /// <summary>
        /// 价格跟踪类型 0 按结算单位 1按往来单位  单位信息在表格首位
        /// </summary>
        public int pricetype { get; set; }

        /// <summary>
        /// Excel文件
        /// </summary>
        [NotEmpty]
        public HttpPostedFile ExcelFile { get; set; }
    }
}
