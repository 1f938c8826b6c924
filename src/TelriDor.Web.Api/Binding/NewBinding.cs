/*
 * Resolves a database context factory from the process-wide IoC container and creates an FxMaster
 * context for an API call, which the using block disposes afterwards.
 */
using Galbenia.Dependency;
using TelriDor.Web.Api.Dto;

namespace TelriDor.Web.Api.Binding
{
    public class NewBinding
    {
        private readonly IocManager IocMgrs ;
        public NewBinding()
        {
            // Taken once per instance from the shared singleton container.
            IocMgrs = IocManager.Instance;
        }
        public ExecuteResult Invoke(ApiParameter apiParameter)
        {
            using (IocMgrs.Resolve<DbConnection.IDbContextFactory>().CreateFxMaster())
            {

            }
            
            return null;
        }
    }
}
