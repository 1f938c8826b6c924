/*
 * Database, company, tenant and user identity; it can be refilled from the session.
 */
namespace TelriDor.Runtime.Session
{
    public interface IUserContext : IDBIdentifier, IUserIdentifier
    {
        IUserContext ToSessionUser();
    }
}
