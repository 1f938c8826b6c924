/*
 * Lookup request that finds products from a serial number within a bill context. SID, the string
 * BillType code, the warehouse and the storage location frame the search. The batch fields (cost
 * order, batch number, dates and cost price) pin down an exact stock lot. Page returns a single
 * page when given and everything when omitted, and is capped at 20.
 */
namespace TelriDor.VelraLia.Dto.Input.MainBill
{
    public class BillBodyGetPTypeBySerialInputDto : PubReqDataModel
    {
        public string SID { get; set; }
        /// <summary>
        /// 单据类型（0其他，1采购,2销售，3展会，4换货，5备货，6促销，7样品，8VIP）
        /// <para>9退订， 10借出，11领用，12报损，13组装入库，14拆卸入库，15调拨，16盘点，17盘赢，18盘亏，19其他出库，20其他入库）</para>
        /// </summary>
        public string BillType { get; set; }

        /// <summary>
        /// Warehouse ID for the lookup, paired with CargoID for the storage location inside it.
        /// </summary>
        public string KID { get; set; }

        public string CargoID { get; set; }
        /// <summary>
        /// 商品ID
        /// <para>备注（手持商商品滚条码调用该接口时传入）</para>
        /// </summary>
        public string PID { get; set; }

        /// <summary>
        /// Serial code to resolve to a product.
        /// </summary>
        public string Serial { get; set; }

        public string GoodsCostOrder { get; set; }
        /// <summary>
        /// 商品批号
        /// <para>备注（手持商商品滚条码调用该接口时传入，以便于确定条码精准度:条码，批号，序列号编码方式已知，则生成的条码唯一确定）</para>
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 商品生产日期
        /// <para>备注（手持商商品滚条码调用该接口时传入，以便于确定条码精准度:条码，批号，序列号编码方式已知，则生成的条码唯一确定）</para>
        /// </summary>
        public string ProduceDate { get; set; }
        /// <summary>
        /// 商品有效日期
        /// <para>备注（手持商商品滚条码调用该接口时传入，以便于确定条码精准度:条码，批号，序列号编码方式已知，则生成的条码唯一确定）</para>
        /// </summary>
        public string ValidDate { get; set; }

        public string GoodsCostPrice { get; set; }
        /// <summary>
        /// 页数
        /// (传入时表示仅返回当前页，不传入表示返回所有数据，最大值20)
        /// </summary>
        public string Page { get; set; }
    }

}
