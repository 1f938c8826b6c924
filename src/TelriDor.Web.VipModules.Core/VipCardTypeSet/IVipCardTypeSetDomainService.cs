/*
 * DealLxSet takes the entity and returns a bool; DelLxSet takes a string nid and returns an int.
 */
namespace TelriDor.Web.VipModules.Core.VipCardTypeSet
{
    public interface IVipCardTypeSetDomainService
    {
        bool DealLxSet(VipCardTypeSetEntity entity);

        int DelLxSet(string nid);
    }
}
