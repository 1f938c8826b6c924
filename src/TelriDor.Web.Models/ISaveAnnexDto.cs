/*
 * Ties a string list of file ids to one bill by type and number id.
 */
namespace TelriDor.Web.Models
{
    public interface ISaveAnnexDto : IDto
    {
        string FileIDList { get; set; }

        BillType BillType { get; set; }

        long BillNumberID { get; set; }
    }
}
