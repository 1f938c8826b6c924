/*
 * Request to check a batch of serial numbers for one product in a bill. BillType is sent as its
 * enum name, and InOutType says whether goods enter (1), leave (2) or need no stock movement (0).
 * KID and CargoID give the location. ItemID gives the product type, and PID with the batch fields
 * gives the exact product lot being checked.
 */
using TelriDor.VelraLia.Dto.Enum.Basic;
using System.Collections.Generic;


namespace TelriDor.VelraLia.Dto.Input.MainBill
{
    public class BillBodyPTypeCheckSerialInputDto: PubReqDataModel
    {
        public string SID { get; set; }
        /// <summary>
        /// 单据类型（1:采购直发,2:销售直发,3:销售出货,4:借入借条,5:借出借条,6:销售退货,7:采购退货,8:其他出货,9:其他入货,10:采购入货,11:销售入货,
        //  // 12:采购退货发票,13:销售退货发票,15:零售出货,16:零售退货,17:采购退订单,18:销售退订单,20:业务调拨,21:采购订货,22:销售订货,23:调价,
        //// *    24:商品零售,25:会员服务,26:门店结算,27:会员服务退货,29:零售退货退款,30:会员服务退款,31:赠送,32:销售指定价,33:订金销售返利抵预收,34:销售返利,
        //// *    35:积分,37:借出归还,38:学分,39:网上零售,40:电子优惠券核销,41:D记赠送,42:企业积分,43:抵用券核销,44:抵用券核销退货,45:抵用券返还)
        /// </summary>
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public BillTypeToId BillType { get; set; }
        /// <summary>
        /// 出入库类型（0:无需出入库,1:入货,2:出货）
        /// </summary>
        public string InOutType { get; set; }
        /// <summary>
        /// 仓库ID
        /// </summary>
        public string KID { get; set; }
        /// <summary>
        /// 库位ID
        /// </summary>
        public string CargoID { get; set; }
        /// <summary>
        /// 商品类型ID
        /// </summary>
        public string ItemID { get; set; }


        /// <summary>
        /// Product ID, separate from ItemID, which carries the product type ID.
        /// </summary>
        public string PID { get; set; }

        public string GoodsCostOrder { get; set; }

        public string GoodsNumber { get; set; }

        public string ProduceDate { get; set; }

        public string ValidDate { get; set; }

        public string GoodsCostPrice { get; set; }

        /// <summary>
        /// All serials to check together in this one request, one string per serial.
        /// </summary>
        public List<string> SerialList { get; set; }
    }
}
