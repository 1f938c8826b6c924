/*
 * Response after adding a product record, returning PID, PTypeID, CodeStatus and ChangeCode as
 * strings.
 */
namespace TelriDor.VelraLia.Dto.Output.BaseInfo
{
    public class AddPTypeInfoBackModel
    {
        public string PID { get; set; }
        public string PTypeID { get; set; }
        public string CodeStatus { get; set; }
        public string ChangeCode { get; set; }

    }
}
