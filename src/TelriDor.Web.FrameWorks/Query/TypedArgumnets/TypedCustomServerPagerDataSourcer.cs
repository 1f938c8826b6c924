/*
 * Adapts a custom server pager data source to typed query arguments. The sealed untyped override
 * passes the hash to the base first, then converts it into TQueryArgument for the abstract typed
 * overload that subclasses implement.
 */
using System;

using Galbenia.Web.Ajax;
using Galbenia.Web.Script;


namespace TelriDor.Web.FrameWorks.Query.TypedArgumnets
{
    public abstract class TypedCustomServerPagerDataSourcer<TQueryArgument> : CustomServerPagerDataSource,
        ITypedArgument<TQueryArgument>
    {
        public abstract void SetQueryParams(TQueryArgument argumnet);

        [Obsolete]
        public sealed override void SetQueryParams(IHashObject argument)
        {
            base.SetQueryParams(argument);
            if (argument != null && argument.Count > 0)
            {
                SetQueryParams(JavaScriptSerializer.CreateInstance().ConvertToType<TQueryArgument>(argument));
            }
        }
    }
}
