/*
 * Carries the SQL pieces that a data source's DoPrepare fills in, together with the requested
 * first row and row count, which are fixed at construction.
 */
namespace Galbenia.Web.Script
{
    public class SqlPagerParams
    {
        private string selectClause;
        private string limitSelectClause;
        private string orderClause;
        private string primaryField;

        private int rowStart;
        private int rowCount;

        /// <summary>
        /// Only this assembly creates instances: the count path in SqlPagerDataSourceBase uses (0,
        /// 0), and the page path passes the requested first row and count.
        /// </summary>
        internal SqlPagerParams(int rowStart, int rowCount)
        {
            this.rowStart = rowStart;
            this.rowCount = rowCount;
        }

        /// <summary>
        /// Builds a MySQL-style limit from the stored range; for example, start 40 and count 20
        /// give " limit 40,20".
        /// </summary>
        public string LimitClause
        {
            get
            {
                return " limit " + this.rowStart + "," + this.rowCount;
            }
        }

        /// <summary>
        /// When set, this text is run as the page query as it is, and generated paging is skipped.
        /// </summary>
        public string LimitSelectClause
        {
            get
            {
                return this.limitSelectClause;
            }
            set
            {
                this.limitSelectClause = value;
            }
        }

        /// <summary>
        /// The unpaged query: it is wrapped as a subquery for counting and for SQL Server 2000
        /// paging, and for MySQL it is followed directly by OrderClause.
        /// </summary>
        public string SelectClause
        {
            get
            {
                return this.selectClause;
            }
            set
            {
                this.selectClause = value;
            }
        }

        /// <summary>
        /// MSSQL 2000用于分页的主字段名。注意别加 groupCols的项。假设需要使用 PrepareSQL("select a.A, a.B, b.C from A, 
        /// B where A.B=B.B`PrimaryField=a.A");
        /// </summary>
        public string PrimaryField
        {
            get
            {
                return this.primaryField;
            }
            set
            {
                this.primaryField = value;
            }
        } 

        /// <summary>
        /// Appended verbatim after the select or subquery, so it must contain the ORDER BY keyword
        /// itself.
        /// </summary>
        public string OrderClause
        {
            get
            {
                return this.orderClause;
            }
            set
            {
				this.orderClause = value;
            }
        }

        public int RowStart
        {
            get
            {
                return this.rowStart;
            }
        }

        public int RowCount
        {
            get
            {
                return this.rowCount;
            }
        }
    }
}
