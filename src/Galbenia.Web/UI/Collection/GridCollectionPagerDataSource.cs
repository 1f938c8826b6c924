/*
 * Builds the dynamic column definitions for a paged grid from a ConditionParam. ExpandColumns
 * fills up to three ColumnExpandInfo entries: a two-dimensional detail row, a two-dimensional
 * header row, and the main expand column, each under a fixed name. The first two are added only
 * when a param is present and its TwoDShow flag is set. The main column is always added, but it
 * stays empty when there is no param. Each condition object is read through its name and dataField
 * keys.
 */
using Galbenia.Web;
using Galbenia.Web.Script;
using System;

namespace Galbenia.Web.UI.Collection
{
    /// <summary>
    ///     集合列数据源
    /// </summary>
    [Serializable]
    public abstract class GridCollectionPagerDataSource<T> : DbPagerDataSource<T>, IPagerDataColumnExpands where T : new()
    {
        /// <summary>
        /// With a null param, ExpandColumns adds only an empty main column; the two-dimensional
        /// builders read ConditionParam without a null check.
        /// </summary>
        public GridCollectionPagerDataSource(ConditionParam param = null)
        {
            this.param = param;
        }

        private ConditionParam param = null;

        public ConditionParam ConditionParam
        {
            get { return param; }
            set { param = value; }
        }

        /// <summary>
        /// 获取集合列
        /// </summary>
        public void ExpandColumns(ColumnExpandInfoList info)
        {
            // Entries are appended in the order detail, header, main.
            ColumnExpandInfo info1 = new ColumnExpandInfo();
            info1.Name = this.TwoDDetailExpandColumnName;
            // The && short-circuits, so the two-dimensional builders run only when there is a
            // param; when TwoDShow is false, their captions are built and then discarded.
            if (param!= null && ExpandTwoDDetailColumns(info1))
            {
                info.Add(info1);
            }
            ColumnExpandInfo info2 = new ColumnExpandInfo();
            info2.Name = this.TwoDHeaderExpandColumnName;
            if (param != null && ExpandTwoDHeaderColumns(info2))
            {
                info.Add(info2);
            }
            ColumnExpandInfo info3 = new ColumnExpandInfo();
            info3.Name = this.ExpandColumnName;
            this.ExpandColumn(info3);
            info.Add(info3);
        }

        public virtual void ExpandColumn(ColumnExpandInfo info)
        {
            if (param == null)
            {
                return;
            }             //Expand Colomn定义字段
            // Each base condition becomes a column except the one named TransverseSummaryField,
            // and its dataField value fills the data field, column prop and report field alike.
            // Example: conditions A, B and Total with summary field Total give captions A and B.
            foreach (IHashObject obj in this.ConditionParam.BaseConditions)
            {
                string strName = obj.GetValue<string>(this.ColumnNameField);
                if (!strName.Equals(this.ConditionParam.TransverseSummaryField))
                {
                    info.Captions.Add(strName);
                    info.DataFields.Add(obj.GetValue<string>(this.ColumnDataField));
                    info.ColumnProps.Add(obj.GetValue<string>(this.ColumnDataField));
                    info.ReportFields.Add(obj.GetValue<string>(this.ColumnDataField));
                }
            }
            //如果不是二维格式则显示
            if (this.ConditionParam.TwoDShow == false)
            {
                // In two-dimensional mode these columns appear only as detail captions.
                foreach (IHashObject obj in this.ConditionParam.CollectionColumns)
                {
                    info.Captions.Add(obj.GetValue<string>(this.ColumnNameField));
                    info.DataFields.Add(obj.GetValue<string>(this.ColumnDataField));
                    info.ColumnProps.Add(obj.GetValue<string>(this.ColumnDataField));
                    info.ReportFields.Add(obj.GetValue<string>(this.ColumnDataField));
                }
            }
        }

        public virtual bool ExpandTwoDHeaderColumns(ColumnExpandInfo info)
        {
            // Adds a single caption, the transverse summary field name, and returns whether
            // two-dimensional mode is on.
            if (this.ConditionParam.TwoDShow)
            {
                info.Captions.Add(this.ConditionParam.TransverseSummaryField);
            }
            return this.ConditionParam.TwoDShow;
        }

        public virtual bool ExpandTwoDDetailColumns(ColumnExpandInfo info)
        {
            // Only captions are set here, one per collection column, and the data fields stay
            // empty.
            foreach (IHashObject obj in this.ConditionParam.CollectionColumns)
            {
                string strName = obj.GetValue<string>(this.ColumnNameField);
                info.Captions.Add(strName);
            }

            return this.ConditionParam.TwoDShow;
        }
        /// <summary>
        /// The keys read from each condition object are fixed, since these properties have only
        /// getters.
        /// </summary>
        string columnNameField = "name";
        public string ColumnNameField
        {
            get
            {
                return columnNameField;
            }
        }
        string columnDataField = "dataField";
        public string ColumnDataField
        {
            get
            {
                return columnDataField;
            }
        }
        /// <summary>
        /// These names tag the three entries that ExpandColumns builds.
        /// </summary>
        public string ExpandColumnName
        {
            get
            {
                return "expandColumn";
            }
        }
        public string TwoDHeaderExpandColumnName
        {
            get
            {
                return "levelExpandColumnTopOne";
            }
        }
        public string TwoDDetailExpandColumnName
        {
            get
            {
                return "levelExpandColumnTopTwo";
            }
        }
    }
}
