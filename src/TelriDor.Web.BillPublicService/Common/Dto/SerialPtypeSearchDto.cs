using Galbenia.Web.Ajax;
using TelriDor.Web.Models;
using System.Collections.Generic;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    /// <summary>
    /// 串号查询用Dto
    /// </summary>
    public class SerialPtypeSearchDto
    {
        /// <summary>
        /// 串号查询表头Dto
        /// </summary>
        public SerialPtypeSearchHeaderDto Header { get; set; }

        /// <summary>
        /// 串号查询表体Dto
        /// </summary>
        public List<SerialPtypeSearchBodyDto> Body { get; set; }

        /// <summary>
        /// 聚焦行信息
        /// </summary>
        public InKtypeCargoDto FocusRow { get; set; }

        /// <summary>
        /// 表体库位
        /// </summary>
        public InKtypeCargoDto BodyKtype { get; set; }

        /// <summary>
        /// 聚焦行车间
        /// </summary>
        public InWtypeDto FocusRowWtype { get; set; }

        /// <summary>
        /// 表体车间
        /// </summary>
        public InWtypeDto BodyWtype { get; set; }

        /// <summary>
        /// 聚焦行往来单位
        /// </summary>
        public InBtypeDto FocusRowBtype { get; set; }

        /// <summary>
        /// 表体往来单位
        /// </summary>
        public InBtypeDto BodyBtype { get; set; }

    }

    /// <summary>
    /// 串号查询表头
    /// </summary>
    public class SerialPtypeSearchHeaderDto
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 出入库标识
        /// </summary>
        public int InOrOut { get; set; }

        /// <summary>
        /// 门店
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 业务员
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 客商id
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// 仓库ID
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 库位
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        public string KFullName { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 会员卡号
        /// </summary>
        public string VipCardNo { get; set; }

        /// <summary>
        /// 转出库ID
        /// </summary>
        public int KOutID { get; set; }

        /// <summary>
        /// 转出库
        /// </summary>
        public string KOutFullName { get; set; }

        /// <summary>
        /// 转入库ID
        /// </summary>
        public int KInID { get; set; }

        /// <summary>
        /// 转入库
        /// </summary>
        public string KInFullName { get; set; }

        /// <summary>
        /// 输入价
        /// </summary>
        public decimal InputPrice { get; set; }

        /// <summary>
        /// 车间ID
        /// </summary>
        public int WID { get; set; }

        /// <summary>
        /// 车间名称
        /// </summary>
        public string WFullName { get; set; }

        /// <summary>
        /// 转入车间ID
        /// </summary>
        public int WInID { get; set; }

        /// <summary>
        /// 转入车间名称
        /// </summary>
        public string WInFullName { get; set; }

        /// <summary>
        /// 转出车间ID
        /// </summary>
        public int WOutID { get; set; }

        /// <summary>
        /// 转出车间名称
        /// </summary>
        public string WOutFullName { get; set; }

        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        /// 价目ID
        /// </summary>
        public int PrePriceId { get; set; }
    }

    /// <summary>
    /// 串号查询表体
    /// </summary>
    public class SerialPtypeSearchBodyDto
    {
        /// <summary>
        /// 行号
        /// </summary>
        public int __rowIndex { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 商品库存性质
        /// </summary>
        public int PtypeFreshFlag { get; set; }

        /// <summary>
        /// 计量单位id
        /// </summary>
        public int MUID { get; set; }

        /// <summary>
        /// 仓库ID
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        public string KFullName { get; set; }

        /// <summary>
        /// 货位ID
        /// </summary>
        public int CargoID { get; set; }

        /// <summary>
        /// 货位名称
        /// </summary>
        public string CargoFullName { get; set; }

        /// <summary>
        /// 成本价
        /// </summary>
        public decimal InputPrice { get; set; }

        /// <summary>
        /// 转出 仓库ID
        /// </summary>
        public int KOutID { get; set; }

        /// <summary>
        /// 转出 仓库名称
        /// </summary>
        public string KOutFullName { get; set; }

        /// <summary>
        /// 转出 货位ID
        /// </summary>
        public int OutCargoID { get; set; }

        /// <summary>
        /// 转出 货位名称
        /// </summary>
        public string OutCargoFullName { get; set; }

        /// <summary>
        /// 转入 仓库ID
        /// </summary>
        public int KInID { get; set; }

        /// <summary>
        /// 转入 仓库名称
        /// </summary>
        public string KInFullName { get; set; }

        /// <summary>
        /// 转入 货位ID
        /// </summary>
        public int InCargoID { get; set; }

        /// <summary>
        /// 转入 货位名称
        /// </summary>
        public string InCargoFullName { get; set; }

        /// <summary>
        /// 生产日期格式化
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 有效期格式化
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// 多属性ID
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 货号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 串号成本价
        /// </summary>
        public decimal GoodsCostPrice { get; set; }

        /// <summary>
        /// 串号积分价
        /// </summary>
        public decimal Integral { get; set; }

        /// <summary>
        /// 串号所属车间ID
        /// </summary>
        public int WID { get; set; }

        /// <summary>
        /// 串号所属车间名称
        /// </summary>
        public string WFullName { get; set; }

        /// <summary>
        /// 转入往来单位ID
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 转入往来单位
        /// </summary>
        public string DealBName { get; set; }
    }

    /// <summary>
    /// 焦点行库位信息
    /// </summary>
    public class InKtypeCargoDto
    {

        /// <summary>
        /// 仓库ID
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        public string KFullName { get; set; }

        /// <summary>
        /// 货位ID
        /// </summary>
        public int CargoID { get; set; }

        /// <summary>
        /// 货位名称
        /// </summary>
        public string CargoFullName { get; set; }

        /// <summary>
        /// 转出 仓库ID
        /// </summary>
        public int KOutID { get; set; }

        /// <summary>
        /// 转出 仓库名称
        /// </summary>
        public string KOutFullName { get; set; }

        /// <summary>
        /// 转出 货位ID
        /// </summary>
        public int OutCargoID { get; set; }

        /// <summary>
        /// 转出 货位名称
        /// </summary>
        public string OutCargoFullName { get; set; }

        /// <summary>
        /// 转入 仓库ID
        /// </summary>
        public int KInID { get; set; }

        /// <summary>
        /// 转入 仓库名称
        /// </summary>
        public string KInFullName { get; set; }

        /// <summary>
        /// 转入 货位ID
        /// </summary>
        public int InCargoID { get; set; }

        /// <summary>
        /// 转入 货位名称
        /// </summary>
        public string InCargoFullName { get; set; }
    }

    /// <summary>
    /// 焦点行车间信息
    /// </summary>
    public class InWtypeDto
    {
        /// <summary>
        /// 车间ID
        /// </summary>
        public int WID { get; set; }

        /// <summary>
        /// 车间名称
        /// </summary>
        public string WFullName { get; set; }


    }

    /// <summary>
    /// 库位信息
    /// </summary>
    public class KtypeCargoDto
    {
        /// <summary>
        /// 仓库ID
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        public string KFullName { get; set; }

        /// <summary>
        /// 货位ID
        /// </summary>
        public int CargoID { get; set; }

        /// <summary>
        /// 货位名称
        /// </summary>
        public string CargoFullName { get; set; }

    }

    /// <summary>
    /// 车间信息
    /// </summary>
    public class WtypeDto
    {
        /// <summary>
        /// 车间ID
        /// </summary>
        public int WID { get; set; }

        /// <summary>
        /// 车间名称
        /// </summary>
        public string WFullName { get; set; }
    }

    /// <summary>
    /// 焦点行往来单位信息
    /// </summary>
    public class InBtypeDto
    {
        /// <summary>
        /// 转入往来单位ID
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 转入往来单位
        /// </summary>
        public string DealBName { get; set; }

    }
    /// <summary>
    /// 往来单位Dto
    /// </summary>
    public class BtypeInfoDto
    {
        /// <summary>
        /// 往来单位ID
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>
        public string DealBName { get; set; }
    }

}
