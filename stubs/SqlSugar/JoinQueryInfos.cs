// Stand-in replacement for the SqlSugar library: the joins of a multi-table query, written in its
// join lambda as pairs of join type and condition. Only the lambda's expression is read.
namespace SqlSugar
{
    public class JoinQueryInfos
    {
        public JoinQueryInfos(JoinType joinType, bool on) { }
        public JoinQueryInfos(JoinType joinType, bool on, JoinType joinType2, bool on2) { }
        public JoinQueryInfos(JoinType joinType, bool on, JoinType joinType2, bool on2, JoinType joinType3, bool on3) { }
        public JoinQueryInfos(JoinType joinType, bool on, JoinType joinType2, bool on2, JoinType joinType3, bool on3, JoinType joinType4, bool on4) { }
        public JoinQueryInfos(JoinType joinType, bool on, JoinType joinType2, bool on2, JoinType joinType3, bool on3, JoinType joinType4, bool on4, JoinType joinType5, bool on5) { }
        public JoinQueryInfos(JoinType joinType, bool on, JoinType joinType2, bool on2, JoinType joinType3, bool on3, JoinType joinType4, bool on4, JoinType joinType5, bool on5, JoinType joinType6, bool on6) { }
        public JoinQueryInfos(JoinType joinType, bool on, JoinType joinType2, bool on2, JoinType joinType3, bool on3, JoinType joinType4, bool on4, JoinType joinType5, bool on5, JoinType joinType6, bool on6, JoinType joinType7, bool on7) { }
        public JoinQueryInfos(JoinType joinType, bool on, JoinType joinType2, bool on2, JoinType joinType3, bool on3, JoinType joinType4, bool on4, JoinType joinType5, bool on5, JoinType joinType6, bool on6, JoinType joinType7, bool on7, JoinType joinType8, bool on8) { }
        public JoinQueryInfos(JoinType joinType, bool on, JoinType joinType2, bool on2, JoinType joinType3, bool on3, JoinType joinType4, bool on4, JoinType joinType5, bool on5, JoinType joinType6, bool on6, JoinType joinType7, bool on7, JoinType joinType8, bool on8, JoinType joinType9, bool on9) { }
        public JoinQueryInfos(JoinType joinType, bool on, JoinType joinType2, bool on2, JoinType joinType3, bool on3, JoinType joinType4, bool on4, JoinType joinType5, bool on5, JoinType joinType6, bool on6, JoinType joinType7, bool on7, JoinType joinType8, bool on8, JoinType joinType9, bool on9, JoinType joinType10, bool on10) { }
    }
}
