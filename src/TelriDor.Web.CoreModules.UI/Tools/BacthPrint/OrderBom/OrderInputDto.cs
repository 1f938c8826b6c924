/*
 * Input shapes for order BOM printing: a wrapper list of pairs, each pairing a bill number id with
 * an id.
 */
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.UI.Tools.BacthPrint.OrderBom
{
    public  class OrderBomInputDto
    {
        public List<OrderInputDto> OrderInputDto { get; set; }
    }
    public class OrderInputDto
    {
        public long BillNumberId { get; set; }
        public int Id { get; set; }
    }
}
