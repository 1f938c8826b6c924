// Stand-in replacement for the SqlSugar library: a condition given as data.
namespace SqlSugar
{
    public interface IConditionalModel
    {
    }
}
