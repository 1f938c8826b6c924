/*
 * Looks up a ServiceDescriptor by service name, referring to the type through its Descriptor
 * namespace.
 */
namespace TelriDor.Web.Api.Management
{
   public interface IApiManager
    {
        Descriptor.ServiceDescriptor GetServiceDescriptor(string serviceName);
    }
}
