// Stand-in replacement for the SqlSugar library: one caller frame of a statement.
namespace SqlSugar
{
    public class StackTraceInfoItem
    {
        public string FileName { get; set; }
        public int Line { get; set; }
        public string MethodName { get; set; }
    }
}
