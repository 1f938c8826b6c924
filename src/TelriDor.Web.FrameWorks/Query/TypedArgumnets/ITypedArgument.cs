/*
 * Contract for a data source whose query conditions are set from a typed argument object.
 */
namespace TelriDor.Web.FrameWorks.Query.TypedArgumnets
{
    /// <summary>
    /// 以类型化参数设置查询条件的数据源
    /// </summary>
    public interface ITypedArgument<TQueryArgument>
    {
        void SetQueryParams(TQueryArgument arguemnt);
    }
}
