/*
 * Pairs a serial number with its check status, both kept as strings.
 */
using TelriDor.DbConnection;


namespace TelriDor.VelraLia.Dto.Output.MainBill
{
    public class BillBodyPTypeCheckSerialOutputDto
    {

        public string Serial { get; set; }
        public string CheckStatus { get; set; }

    }
}
