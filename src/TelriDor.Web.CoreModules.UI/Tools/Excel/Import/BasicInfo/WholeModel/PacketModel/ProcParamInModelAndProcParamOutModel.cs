using System.Web;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo.WholeModel.PacketModel
{
    /// <summary>
    /// Bill-level input for the packet flow. Every "_In" member mirrors a base condition for the
    /// opposite side of the operation, so both sides can be resolved in one call. Their results
    /// come back in the matching "_In" members of ProcParamOutPacketBillModel. The base KtypeInfo,
    /// CargoInfo, PtypeInfo, ItemInfo and UnitInfo still describe this side, so setting only the
    /// "_In" members leaves this side unresolved.
    /// </summary>
    public class ProcParamInPacketBillModel : ProcParamInBillModel
    {
        /// <summary>
        /// 仓库条件（单据父商品）
        /// </summary>
        public string KtypeInfoSon {get;set;}
        /// <summary>
        /// 仓库条件（单据操作流水对方）
        /// </summary>
        public string KtypeInfoSon_In { get; set; }
        /// <summary>
        /// 货位条件（单据操作流水对方）
        /// </summary>
        public string CargoInfo_In { get; set; }
        /// <summary>
        /// 商品条件（单据操作流水对方）
        /// </summary>
        public string PtypeInfo_In { get; set; }
        /// <summary>
        /// 批次条件（单据操作流水对方）
        /// </summary>
        public string ItemInfo_In { get; set; }
        /// <summary>
        /// 商品条件（单据明细对方）
        /// </summary>
        public string UnitInfo_In { get; set; }
        /// <summary>
        /// 父表自定义信息
        /// </summary>
        public string BillDIYFullname_Ud26_In {get;set;}
        /// <summary>
        /// 父表自定义信息
        /// </summary>
        public string BillDIYFullname_Ud27_In {get;set;}
        /// <summary>
        /// 父表自定义信息
        /// </summary>
        public string BillDIYFullname_Ud28_In {get;set;}
        /// <summary>
        /// 父表自定义信息
        /// </summary>
        public string BillDIYFullname_Ud29_In {get;set;}
        /// <summary>
        /// 父表自定义信息
        /// </summary>
        public string BillDIYFullname_Ud30_In {get;set;}
    }

    /// <summary>
    /// Header-level input for the packet flow. KInInfo and KOutInfo are separate inbound and
    /// outbound warehouse conditions, resolved into KInID and KOutID of ProcParamOutPacketModel.
    /// They sit beside the inherited KtypeInfo, which still maps to the inherited KID.
    /// </summary>
    public class ProcParamInPacketModel : ProcParamInModel
    {
        /// <summary>
        /// 入库单据（账存储过程子单据使用）
        /// </summary>
        public string KInInfo { get; set; }
        /// <summary>
        /// 出库单据（账存储过程子单据使用）
        /// </summary>
        public string KOutInfo { get; set; }
    }

    /// <summary>
    /// Bill-level output for the packet flow. InOrOut marks the direction, 0 for outbound and 1 for
    /// inbound. Each "_In" member is the counterpart of the inherited member of the same name and
    /// pairs with the matching "_In" condition in ProcParamInPacketBillModel. Reading the base
    /// members when the "_In" ones are needed mixes up the two sides.
    /// </summary>
    public class ProcParamOutPacketBillModel : ProcParamOutBillModel
    {
        /// <summary>
        /// 出库0或者入库1
        /// </summary>
        public int InOrOut { get; set; }
        /// <summary>
        /// 对方仓库隐藏ID
        /// </summary>
        public int? KID_In { get; set; }
        /// <summary>
        /// 对方单据自定义HelpID
        /// </summary>
        public int? BillDIY_Ud26_In { get; set; }
        /// <summary>
        /// 对方单据自定义HelpID
        /// </summary>
        public int? BillDIY_Ud27_In { get; set; }
        /// <summary>
        /// 对方单据自定义HelpID
        /// </summary>
        public int? BillDIY_Ud28_In { get; set; }
        /// <summary>
        /// 对方单据自定义HelpID
        /// </summary>
        public int? BillDIY_Ud29_In { get; set; }
        /// <summary>
        /// 对方单据自定义HelpID
        /// </summary>
        public int? BillDIY_Ud30_In { get; set; }
        /// <summary>
        /// 对方商品HelpID
        /// </summary>
        public int? PID_In { get; set; }
        /// <summary>
        /// 对方货位HelpID
        /// </summary>
        public int? CargoID_In { get; set; }
        /// <summary>
        /// 对方批次HelpID
        /// </summary>
        public int? ItemID_In { get; set; }
        /// <summary>
        /// 对方主计量HelpID
        /// </summary>
        public int? MUID_In { get; set; }
        /// <summary>
        /// 对方UID
        /// </summary>
        public int? UID_In { get; set; }
        /// <summary>
        /// 对方父商品HelpID
        /// </summary>
        public int? IsBaseUnitID_In { get; set; }
        /// <summary>
        /// 对方浮动单位HelpID
        /// </summary>
        public int? FloatUID_In { get; set; }
        /// <summary>
        /// 对方主辅计量换算率
        /// </summary>
        public decimal? MUnitRate_In { get; set; }
        /// <summary>
        /// 对方主浮动单位换算率
        /// </summary>
        public decimal? FloatUnitRate_In { get; set; }
        /// <summary>
        /// 对方是否允许负库存
        /// </summary>
        public int? IsService_In { get; set; }
    }

    /// <summary>
    /// Header-level output for the packet flow. KOutID and KInID answer KOutInfo and KInInfo, while
    /// the inherited KID still answers KtypeInfo, so the three warehouse IDs are not
    /// interchangeable.
    /// </summary>
    public class ProcParamOutPacketModel : ProcParamOutModel
    {
        /// <summary>
        /// 出库仓库ID
        /// </summary>
        public int? KOutID { get; set; }
        /// <summary>
        /// 入库仓库ID
        /// </summary>
        public int? KInID { get; set; }
    }
}
