// Stand-in replacement for SqlSugar (see SqlSugar.csproj): one column of a query by table name. FieldName is
// a column, or "{string}:text" for a constant text that goes in as a parameter; AsName is the result's name.
namespace SqlSugar
{
    public class SelectModel
    {
        public string FieldName { get; set; }
        public string AsName { get; set; }
    }
}
