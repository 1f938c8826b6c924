/*
 * Provides a base for stored-procedure report sources that describe their columns through the
 * IReportUserDefine service and copy user-defined summary fields. Columns combines reportName,
 * GetReportType and GetType into one lookup. SumDataAdd copies first-row totals from a summary
 * table into a hash, and AddSummaryItems moves them from that hash into a grid's summary items.
 * Both methods filter names with the same substring prefixes and the same IsCkeckUserDefine list.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI.Columns;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.UserDefine;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Query.TypedArgumnets;
using System.Collections.Generic;
using System.Data;
using System.Linq;
namespace TelriDor.Web.Core.DataProviderQuery
{
    /// <summary>
    ///  报表列表数据源父类，触发从FxReportDataSet 获取表头
    /// </summary>
    [System.Serializable]
    public abstract class ReportSpDataSource<T> : SpDataProviderBase<T>, IExtensionColumnData where T : new()
    {
        /// <summary>
        ///  abstract string reportName();
        /// </summary>
        /// <returns></returns>
        public abstract string reportName();

        public ReportSpDataSource(string connectionString, T argument, bool firstSkipQuery = true)
            : base(connectionString, argument, firstSkipQuery)
        {

        }

        /// <summary>
        /// A blank report name returns an empty list without resolving the service.
        /// </summary>
        public virtual IList<ExtensionColumnEntity> Columns()
        {
            string tableName = this.reportName(); //标识数据源指定ReportName
            string reportType = GetReportType();
            // Calls the int-returning GetType declared below, which hides object.GetType inside
            // this hierarchy; it yields 0 unless a subclass overrides it.
            int intSource = GetType();
            if (string.IsNullOrWhiteSpace(tableName)) return new List<ExtensionColumnEntity>();
            var report = IocInstance.Resolve<IReportUserDefine>();
            return report.ColumnsInfo(tableName, reportType, intSource);
        }

        public virtual string GetReportType()
        {
            return "report";
        }


        public virtual int GetType()
        {
            return 0;
        }


        public void SumDataAdd(IHashObject sumData, DataTable tableSum, bool IsHead, bool IsDetail, bool IsUseDefineTextSum)
        {
            // An empty summary table adds nothing; otherwise only row 0 is read.
            if (tableSum.Rows.Count <= 0) return;
            foreach (DataColumn dc in tableSum.Columns)
            {
                // IsUseDefineTextSum lets every column through. Otherwise only the 30 names in
                // IsCkeckUserDefine pass: ud16 to ud25 for each of the head, detail and material
                // prefixes.
                if (IsUseDefineTextSum || IsCkeckUserDefine(dc.ColumnName))
                {
                    if (IsHead) //增加表头自定义项
                    {
                        // This is a substring match. For example, with IsHead true, IsDetail false
                        // and no text sum, head_billdiy_ud16 and material_billdiy_ud20 are added,
                        // detail_billdiy_ud16 is skipped, and head_billdiy_ud3 fails the list
                        // check.
                        if (dc.ColumnName.IndexOf("head_billdiy_ud") > -1)
                        {
                            sumData.Add(dc.ColumnName, tableSum.Rows[0][dc.ColumnName]);
                        }
                    }
                    if (IsDetail)  //增加表体自定义项
                    {
                        if (dc.ColumnName.IndexOf("detail_billdiy_ud") > -1)
                        {
                            sumData.Add(dc.ColumnName, tableSum.Rows[0][dc.ColumnName]);
                        }
                    }
                    //增加物料数量自定义项
                    if (dc.ColumnName.IndexOf("material_billdiy_ud") > -1)
                    {
                        // Material columns are added whatever IsHead and IsDetail are.
                        sumData.Add(dc.ColumnName, tableSum.Rows[0][dc.ColumnName]);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same filter as SumDataAdd to the keys of sumData, copying each match into
        /// the summary items.
        /// </summary>
        public void AddSummaryItems(SummaryItemCollection items, IHashObject sumData, bool IsHead, bool IsDetail, bool IsUseDefineTextSum)
        {
            foreach (string key in sumData.Keys)
            {
                if (IsUseDefineTextSum || IsCkeckUserDefine(key))
                {
                    if (IsHead)
                    {
                        if (key.IndexOf("head_billdiy_ud") > -1)
                        {
                            items.Add(key, sumData[key]);
                        }
                    }
                    // As in SumDataAdd, material keys pass regardless of IsHead and IsDetail.
                    if (key.IndexOf("material_billdiy_ud") > -1)
                    {
                        items.Add(key, sumData[key]);
                    }
                    if (IsDetail)
                    {
                        if (key.IndexOf("detail_billdiy_ud") > -1)
                        {
                            items.Add(key, sumData[key]);
                        }
                    }
                }
            }
        }


        /// <param name="Userdefine"></param>
        /// <returns></returns>
        public bool IsCkeckUserDefine(string Userdefine)
        {
            // Builds the list on every call and uses an exact, case-sensitive match:
            // head_billdiy_ud16 returns true, and head_billdiy_ud15 or HEAD_billdiy_ud16 returns
            // false.
            return new List<string>() { "head_billdiy_ud16", "head_billdiy_ud17", "head_billdiy_ud18", "head_billdiy_ud19", "head_billdiy_ud20", "head_billdiy_ud21", "head_billdiy_ud22", "head_billdiy_ud23", "head_billdiy_ud24", "head_billdiy_ud25", "detail_billdiy_ud16", "detail_billdiy_ud17", "detail_billdiy_ud18", "detail_billdiy_ud19", "detail_billdiy_ud20", "detail_billdiy_ud21", "detail_billdiy_ud22", "detail_billdiy_ud23", "detail_billdiy_ud24", "detail_billdiy_ud25", "material_billdiy_ud16", "material_billdiy_ud17", "material_billdiy_ud18", "material_billdiy_ud19", "material_billdiy_ud20", "material_billdiy_ud21", "material_billdiy_ud22", "material_billdiy_ud23", "material_billdiy_ud24", "material_billdiy_ud25" }.IndexOf(Userdefine) > -1;


        }

    }
}
