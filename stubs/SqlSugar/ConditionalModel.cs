// Stand-in replacement for the SqlSugar library: "column compared with value", given as data.
namespace SqlSugar
{
    public class ConditionalModel : IConditionalModel
    {
        public string FieldName { get; set; }
        public ConditionalType ConditionalType { get; set; }
        public string FieldValue { get; set; }
    }
}
