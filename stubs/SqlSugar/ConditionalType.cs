// Stand-in replacement for the SqlSugar library: how a ConditionalModel compares.
namespace SqlSugar
{
    public enum ConditionalType
    {
        Equal
    }
}
