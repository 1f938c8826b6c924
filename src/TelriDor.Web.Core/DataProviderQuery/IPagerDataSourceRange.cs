/*
 * Names the score and primary-key columns, and gets a range from a row score and optional key,
 * which defaults to -1.
 */
using TelriDor.DbConnection;

namespace TelriDor.Web.Core.DataProviderQuery
{
    public interface IPagerDataSourceRange
    {
        string ScoreName();
        string PrimaryKey();
        DataSourceRange GetRange(int currRowScore,int PrimaryKeyID=-1);
    }
   
}
