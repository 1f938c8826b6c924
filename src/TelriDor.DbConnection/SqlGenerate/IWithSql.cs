/*
 * Extends the SQL builder contract with a second method that also returns SQL text.
 */
namespace TelriDor.DbConnection.SqlGenerate
{
    public interface IWithSql : ISqlGenerate
    {
        string SqlBuilder();
    }
}
