using Galbenia.Web.Script.UI;
using System.Collections.Generic;
using System.Data;

namespace TelriDor.Web.CommonModules.Formula
{

    /// <summary>
    /// 公用公式
    /// </summary>
    public interface IReportFormulaBase
    {   
        /// <summary>
        /// 检测公式合法性
        /// </summary>
        /// <param name="formulaColumnValueList"></param>
        /// <returns></returns>
        bool CheckFormualValid(IList<string> formulaColumnValueList, string formulaContext);
        

        /// <summary>
        /// 计算公式
        /// </summary>
        /// <param name="formulaEntity"></param>
        /// <param name="table"></param>
        /// <param name="columnData"></param>
        /// <param name="subfix"></param>
        void CalcFormula(IList<ReportFormulaEntity> formulaEntity, DataTable table, Dictionary<string, ColumnDetail> columnData, string subfix);
    }


}
