/*
 * Holds a serial number with two comment strings, all as plain string properties.
 */
using TelriDor.DbConnection;


namespace TelriDor.VelraLia.Dto.Output.MainBill
{
    public class BillBodyGetPTypeBySerialOutputDto
    {

        public string Serial { get; set; }
        public string Comment1 { get; set; }
        public string Comment2 { get; set; }

    }
}
