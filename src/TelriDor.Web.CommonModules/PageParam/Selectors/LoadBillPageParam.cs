using  TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary> 加载用户自定义搜索的表抬头单据  </summary>
    [System.Serializable]
    public class LoadBillPageParam : SelectBillPageBaseParams
    {
        /// <summary>  单据类型 </summary>
        public int BillType { get; set; }
        /// <summary>  往来单位  </summary>
        public string BFullName { get; set; }
        /// <summary>  0收/1付 </summary>
        public int ChargeoffType { get; set; }
        /// <summary> 是否调出 </summary>
        public bool IsChangeOut { get; set; }
        /// <summary> 是否期初单据 1是，0否-1全部 </summary>
        public int IsIni { get; set; }
        /// <summary> 商家ID </summary>
        public int? Sid { get; set; }
        /// <summary> 款项往来科目 </summary>
        public int? Cid { get; set; }
        /// <summary> 单据类型集合 </summary>
        public string Billtypelist { get; set; }
        /// <summary> 款项类别 </summary>
        public string Inorout { get; set; }
        /// <summary> 联动的银行账号 二合一 主键Id </summary>
        public string ARID { get; set; }
        /// <summary> 单据编号 </summary>
        public string BillCode { get; set; }
        /// <summary> 常用备注 </summary>
        public string Comment { get; set; }
        /// <summary> 制单人id </summary>
        public int? Eid { get; set; }
        /// <summary> 部门 </summary>
        public string did { get; set; }
        /// <summary> 操作人 </summary>
        public string Marker { get; set; }
        /// <summary> 收款方式 </summary>
        public int ChargeType { get; set; }
        /// <summary> 往来单位id </summary>
        public int? Bid { get; set; }

        /// <summary>
        /// Nullable like Bid and Eid, so an unset salesperson can be told apart from ID 0.
        /// </summary>
        public int? DealBid { get; set; }
        
        /// <summary>
        /// 动态条件sql 格式形如@filters 为标识符 业务人员ID=89 and 核算对象ID=29030
        /// </summary>
        public string DiyConditon { get; set; }
    }
}
