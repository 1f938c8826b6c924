/*
 * Extends IUserIdentifier and ITenantIdentifier with one read-only DBName string.
 */
namespace TelriDor
{
    public interface ITenantDBIdentifier : IUserIdentifier,ITenantIdentifier
    {
        string DBName { get; }
    }
   
}
