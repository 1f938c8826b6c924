// Stand-in replacement for the SqlSugar library: functions that only have a meaning inside a
// query lambda, where they become SQL (LIKE 'x%' and LIKE '%x').
using System;

namespace SqlSugar
{
    public static class SqlFunc
    {
        public static bool StartsWith(string thisValue, string parameterValue) => throw new NotSupportedException("SqlFunc is for query lambdas only");
        public static bool EndsWith(string thisValue, string parameterValue) => throw new NotSupportedException("SqlFunc is for query lambdas only");
    }
}
