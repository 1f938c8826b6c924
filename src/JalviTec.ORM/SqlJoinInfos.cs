/*
 * Declares no fields; each public constructor accepts one to twelve pairs of a SqlJoinType and a
 * boolean, one pair per join, and has an empty body.
 */
namespace JalviTec.ORM
{
    /// <summary>
    /// 多连接封装 
    /// 最多支持12个连表
    /// </summary>
    public class SqlJoinInfos
    {
        /// <summary>
        /// Being private, the parameterless constructor keeps outside code from creating an
        /// instance without at least one join pair.
        /// </summary>
        private SqlJoinInfos() { }
        /// <summary>
        /// The overload for n joins takes 2n arguments in join order, alternating type then
        /// boolean; a single join needs two arguments.
        /// </summary>
        public SqlJoinInfos(SqlJoinType joinType, bool whereExpress) { }

        public SqlJoinInfos(SqlJoinType joinType, bool whereExpress, SqlJoinType joinType2, bool whereExpress2) { }

        /// <summary>
        /// For three joins the arguments run joinType, whereExpress, joinType2, whereExpress2,
        /// joinType3, whereExpress3, six in all.
        /// </summary>
        public SqlJoinInfos(SqlJoinType joinType, bool whereExpress, SqlJoinType joinType2, bool whereExpress2,
            SqlJoinType joinType3, bool whereExpress3)
        {
        }
        public SqlJoinInfos(SqlJoinType joinType, bool whereExpress, SqlJoinType joinType2, bool whereExpress2,
            SqlJoinType joinType3, bool whereExpress3, SqlJoinType joinType4, bool whereExpress4) { }

        public SqlJoinInfos(SqlJoinType joinType, bool whereExpress, SqlJoinType joinType2, bool whereExpress2,
            SqlJoinType joinType3, bool whereExpress3, SqlJoinType joinType4, bool whereExpress4, SqlJoinType joinType5, bool whereExpress5) { }

        /// <summary>
        /// Six joins take twelve arguments, the sixth pair being joinType6 and whereExpress6.
        /// </summary>
        public SqlJoinInfos(SqlJoinType joinType, bool whereExpress, SqlJoinType joinType2, bool whereExpress2,
            SqlJoinType joinType3, bool whereExpress3, SqlJoinType joinType4, bool whereExpress4, SqlJoinType joinType5, bool whereExpress5,
            SqlJoinType joinType6, bool whereExpress6) { }

        public SqlJoinInfos(SqlJoinType joinType, bool whereExpress, SqlJoinType joinType2, bool whereExpress2,
            SqlJoinType joinType3, bool whereExpress3, SqlJoinType joinType4, bool whereExpress4, SqlJoinType joinType5, bool whereExpress5,
            SqlJoinType joinType6, bool whereExpress6, SqlJoinType joinType7, bool whereExpress7) { }

        public SqlJoinInfos(SqlJoinType joinType, bool whereExpress, SqlJoinType joinType2, bool whereExpress2,
            SqlJoinType joinType3, bool whereExpress3, SqlJoinType joinType4, bool whereExpress4, SqlJoinType joinType5, bool whereExpress5,
            SqlJoinType joinType6, bool whereExpress6, SqlJoinType joinType7, bool whereExpress7, SqlJoinType joinType8, bool whereExpress8) { }

        /// <summary>
        /// Nine joins take eighteen arguments, the ninth pair being joinType9 and whereExpress9.
        /// </summary>
        public SqlJoinInfos(SqlJoinType joinType, bool whereExpress, SqlJoinType joinType2, bool whereExpress2,
            SqlJoinType joinType3, bool whereExpress3, SqlJoinType joinType4, bool whereExpress4, SqlJoinType joinType5, bool whereExpress5,
            SqlJoinType joinType6, bool whereExpress6, SqlJoinType joinType7, bool whereExpress7, SqlJoinType joinType8, bool whereExpress8,
            SqlJoinType joinType9, bool whereExpress9) { }

        public SqlJoinInfos(SqlJoinType joinType, bool whereExpress, SqlJoinType joinType2, bool whereExpress2,
            SqlJoinType joinType3, bool whereExpress3, SqlJoinType joinType4, bool whereExpress4, SqlJoinType joinType5, bool whereExpress5,
            SqlJoinType joinType6, bool whereExpress6, SqlJoinType joinType7, bool whereExpress7, SqlJoinType joinType8, bool whereExpress8,
            SqlJoinType joinType9, bool whereExpress9, SqlJoinType joinType10, bool whereExpress10) { }

        public SqlJoinInfos(SqlJoinType joinType, bool whereExpress, SqlJoinType joinType2, bool whereExpress2,
            SqlJoinType joinType3, bool whereExpress3, SqlJoinType joinType4, bool whereExpress4, SqlJoinType joinType5, bool whereExpress5,
            SqlJoinType joinType6, bool whereExpress6, SqlJoinType joinType7, bool whereExpress7, SqlJoinType joinType8, bool whereExpress8,
            SqlJoinType joinType9, bool whereExpress9, SqlJoinType joinType10, bool whereExpress10,
            SqlJoinType joinType11, bool whereExpress11) { }
        /// <summary>
        /// The twelve-pair overload, with 24 arguments, is the largest; a thirteenth join has no
        /// matching constructor.
        /// </summary>
        public SqlJoinInfos(SqlJoinType joinType, bool whereExpress, SqlJoinType joinType2, bool whereExpress2,
            SqlJoinType joinType3, bool whereExpress3, SqlJoinType joinType4, bool whereExpress4, SqlJoinType joinType5, bool whereExpress5,
            SqlJoinType joinType6, bool whereExpress6, SqlJoinType joinType7, bool whereExpress7, SqlJoinType joinType8, bool whereExpress8,
            SqlJoinType joinType9, bool whereExpress9, SqlJoinType joinType10, bool whereExpress10,
            SqlJoinType joinType11, bool whereExpress11, SqlJoinType joinType12, bool whereExpress12) { }
    }
}
