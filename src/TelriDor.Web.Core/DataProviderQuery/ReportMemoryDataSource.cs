/*
 * Abstract memory data provider for reports that looks up user-defined report settings through
 * IReportUserDefine. The report name, the report type string and the int from this class's GetType
 * are the lookup inputs: Columns returns extension columns, and GetIsUseDefine returns the header
 * and detail flags. The AddSummaryItems overloads use those flags and the caller's flags to add
 * the user-defined field names to a summary collection, and some overloads also add extra sums.
 */
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI.Columns;
using JalviTec.ORM;
using TelriDor.Web.Core.UserDefine;

namespace TelriDor.Web.Core.DataProviderQuery
{
    [Serializable]
    public abstract class ReportMemoryDataSource<T> :
         MemoryDataProviderBase<T>, IExtensionColumnData
        where T : new()
    {
        /// <summary>
        /// The returned name gates both lookups: a null or whitespace name makes Columns and
        /// GetIsUseDefine return new empty objects without resolving IReportUserDefine.
        /// </summary>
        public abstract string reportName();

        /// <summary>
        /// firstSkipQuery defaults to true and goes to the base unchanged, together with the
        /// connection string and the argument.
        /// </summary>
        public ReportMemoryDataSource(string connectionString, T argument, bool firstSkipQuery = true)
            : base(connectionString, argument, firstSkipQuery)
        {

        }

        /// <summary>
        /// An empty report name gives no extension columns and no IReportUserDefine lookup.
        /// </summary>
        public virtual IList<ExtensionColumnEntity> Columns()
        {
            var name = this.reportName();
            var reportType = this.GetReportType();
            var type = this.GetType();
            if (string.IsNullOrWhiteSpace(name))
            {
                return new List<ExtensionColumnEntity>();
            }
            // The third argument is the int from this class's GetType, which is 0 unless a
            // subclass overrides it.
            return IocInstance.Resolve<IReportUserDefine>().ColumnsInfo(name, reportType, type);
        }

        public virtual string GetReportType()
        {
            // Sent to both IReportUserDefine lookups, so a subclass that overrides it changes
            // which settings are found.
            return "report";
        }

        /// <summary>
        /// Hides object.GetType, so inside this class GetType() returns this int, not the runtime
        /// type.
        /// </summary>
        public virtual int GetType()
        {
            return 0;
        }

        public void AddSummaryItems(SummaryItemCollection items, bool IsHead, bool IsDetail, bool IsUseDefineTextSum)
        {
            // A section is added only when its stored flag is above 0 and the caller's flag is
            // true. For example, with IsHeader 1, IsDetail 0, IsHead true and IsDetail true, only
            // the head fields are added.
            var pidata = this.GetIsUseDefine();
            if (pidata.IsHeader > 0 && IsHead)
            {
                // Fields 16 to 25 are always added; fields 1 to 15 only when IsUseDefineTextSum is
                // true, so it is false gives 10 items per section.
                for (var i = 1; i <= 25; i++)
                {
                    if (IsUseDefineTextSum || i > 15)
                    {
                        items.Add("head_billdiy_ud" + i);
                    }
                }
            }
            if (pidata.IsDetail > 0 && IsDetail)
            {
                for (var i = 1; i <= 25; i++)
                {
                    if (IsUseDefineTextSum || i > 15)
                    {
                        items.Add("detail_billdiy_ud" + i);
                    }
                }
            }
        }

        /// <summary>
        /// This overload repeats the field logic of the overload above, so any change to the field
        /// names or ranges must be made in both.
        /// </summary>
        public void AddSummaryItems(SummaryItemCollection items, bool IsHead, bool IsDetail, bool IsUseDefineTextSum, IHashObject sumData)
        {
            var pidata = this.GetIsUseDefine();
            if (pidata.IsHeader > 0 && IsHead)
            {
                for (var i = 1; i <= 25; i++)
                {
                    if (IsUseDefineTextSum || i > 15)
                    {
                        items.Add("head_billdiy_ud" + i);
                    }
                }
            }
            if (pidata.IsDetail > 0 && IsDetail)
            {
                for (var i = 1; i <= 25; i++)
                {
                    if (IsUseDefineTextSum || i > 15)
                    {
                        items.Add("detail_billdiy_ud" + i);
                    }
                }
            }
            if (sumData != null)
            {
                // Extra sums are added after the user-defined fields.
                foreach (var o in sumData)
                {
                    items.Add(o.Key, o.Value);
                }
            }
        }

        /// <summary>
        /// Takes the type value but does not pass it to the lookup.
        /// </summary>
        public ReportInfo GetIsUseDefine()
        {
            var name = this.reportName();
            var reportType = this.GetReportType();
            var type = this.GetType();
            if (string.IsNullOrWhiteSpace(name))
            {
                return new ReportInfo();
            }
            return IocInstance.Resolve<IReportUserDefine>().GetIsUseDefine(name, reportType);
        }

        /// <summary>
        /// Adds only the extra sums and no user-defined fields. A null sumData leaves the
        /// collection unchanged.
        /// </summary>
        public virtual void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            if (sumData == null)
            {
                return;
            }
            foreach (var o in sumData)
            {
                items.Add(o.Key, o.Value);
            }
        }
    }
}
