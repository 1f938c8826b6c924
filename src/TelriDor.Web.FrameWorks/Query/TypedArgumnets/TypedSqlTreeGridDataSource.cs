/*
 * Lets a SQL tree-grid data source receive typed query arguments. The constructor forwards the
 * connection string and the expand ID field, parent-ID field and root value unchanged to the base.
 */
using System;

using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

namespace TelriDor.Web.FrameWorks.Query.TypedArgumnets
{
    public abstract class TypedSqlTreeGridDataSource<TQueryArgument> : SqlTreeGridDataSource
        , ITypedArgument<TQueryArgument>
    {
       
        public abstract void SetQueryParams(TQueryArgument argumnet);

        protected TypedSqlTreeGridDataSource(string connectionString, string expandIDField, string expandParentIDField,
            object expandRootValue)
            : base(connectionString, expandIDField, expandParentIDField, expandRootValue)
        {
        }

        [Obsolete]
        public sealed override void SetQueryParams(IHashObject argument)
        {
            // The base handles the raw hash before conversion, so the typed overload runs only
            // after the base call, and only for a non-empty hash.
            base.SetQueryParams(argument);
            if (argument != null && argument.Count > 0)
            {
                SetQueryParams(JavaScriptSerializer.CreateInstance().ConvertToType<TQueryArgument>(argument));
            }
        }
    }
}
