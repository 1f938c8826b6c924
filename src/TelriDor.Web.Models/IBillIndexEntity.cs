/*
 * Identifies a bill by its number id and its type as an int.
 */
namespace TelriDor.Web.Models
{
    public interface IBillIndexEntity : IEntity
    {
        long BillNumberID { get; set; }

        int BillType { get; set; }
    }
}
