/*
 * Contract for an API module: bind its types into an IoC container, then answer an ApiParameter
 * with an ApiResponse.
 */
using Galbenia.Dependency;
using TelriDor.VelraLia.Dto;

namespace TelriDor.VelraLia
{
    public interface IOpenApi {

        void IocBinding(IIocManager ioc);

        ApiResponse Invoke(ApiParameter apiParameter);

    }
}
