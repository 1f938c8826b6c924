/*
 * Declares one method that returns query parameters typed only as object.
 */
namespace Galbenia.Web.Script
{
    public interface IPagerDataSourceGetQueryParams
    {
        object GetQueryParams();
    }
}
