// Stand-in replacement for the SqlSugar library: the hooks run around each statement.
using System;

namespace SqlSugar
{
    public class AopProvider
    {
        public Action<string, SugarParameter[]> OnLogExecuting { get; set; }
        public Action<string, SugarParameter[]> OnLogExecuted { get; set; }
        public Action<SqlSugarException> OnError { get; set; }
    }
}
