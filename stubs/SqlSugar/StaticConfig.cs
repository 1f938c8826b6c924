// Stand-in replacement for the SqlSugar library: process-wide switches.
namespace SqlSugar
{
    public static class StaticConfig
    {
        /// <summary>WhereIF with a false flag adds nothing; this switch is kept for the callers that set it.</summary>
        public static bool EnableAllWhereIF { get; set; }
    }
}
