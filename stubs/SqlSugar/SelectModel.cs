// Stand-in replacement for the SqlSugar library: one column of a select list given by name.
namespace SqlSugar
{
    public class SelectModel
    {
        public string FieldName { get; set; }
        public string AsName { get; set; }
    }
}
