using Galbenia.Web.Script.UI.Columns;
using System.Collections.Generic;
using static TelriDor.Web.Core.UserDefine.DefaultReportUserDefine;

namespace TelriDor.Web.Core.UserDefine {
    /// <summary>
    /// 报表的二开接口
    /// </summary>
    public interface IReportUserDefine {
        /// <summary>
        /// 是否启动二开
        /// </summary>
        /// <param name="rName">报表名Key</param>
        /// <param name="reportType">报表名Key 前缀</param>
        /// <returns>ReportInfo实体</returns>
        ReportInfo GetIsUseDefine(string rName, string reportType);

        /// <summary>
        /// 查询用户可以显示的列信息.报表的默认列名所用的方法
        /// </summary>
        /// <param name="reportName">报表名Key</param>
        /// <param name="extendType">扩展类型</param>
        /// <param name="type">1 代表条码用的默认列信息</param>
        /// <returns>列集合</returns>
        IList<ExtensionColumnEntity> ColumnsInfo(string reportName, string extendType = "report", int type = 0);
    }
}
