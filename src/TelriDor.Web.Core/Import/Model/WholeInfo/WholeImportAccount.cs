/*
 * Holds one account line with non-nullable amounts that read 0 when unset, plus an error message.
 */
namespace TelriDor.Web.Core.Import.Model.WholeInfo
{
    public class WholeImportAccount
    {
        public int DetailId { get; set; }
        public decimal NTotalInMoney { get; set; }
        public decimal TotalInMoney { get; set; }
        public int AID { get; set; }

        public string AFullName { get; set; }

        public string ErrMsg { get; set; }
    }
}
