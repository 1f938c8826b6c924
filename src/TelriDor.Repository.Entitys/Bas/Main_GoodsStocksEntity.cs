/*
 * Maps Main_GoodsStocks rows: identity key _ID plus PID, KID and decimal Qty and FloatQty.
 * DataVerSion is typed object, so readers must cast its value.
 */
using JalviTec.ORM;

namespace TelriDor.Repository.Entitys.Bas
{
    [TableMapper("Main_GoodsStocks", "")]
    public class Main_GoodsStocksEntity
    {
        [ColumnMapper(IsPrimaryKey =true,IsIdentity =true)]
        public int _ID { get; set; }

        public int PID { get; set; }

        public int KID { get; set; }

        public decimal  Qty { get; set; }

        public decimal  FloatQty { get; set; }

        public object DataVerSion { get; set; }

    }
}
