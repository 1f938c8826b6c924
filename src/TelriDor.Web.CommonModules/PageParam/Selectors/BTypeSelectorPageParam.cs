using System;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 往来单位类型参数
    /// </summary>
    [Serializable]
    public class BTypeSelectorPageParam : PageBaseParams
    {
        /// <summary>
        /// IsOutsourcing is compared with "1" in ChrBTypeLx; its empty default leaves that override
        /// off.
        /// </summary>
        public string IsOutsourcing { get; set; } = "";
        /// <summary>
        /// 编辑选中行数
        /// </summary>
        public int SelectedIndex { get; set; } = -1;
        /// <summary>
        /// 联系人集合
        /// </summary>
        public string LinkManStr { get; set; } = "";
        /// <summary>
        /// 地区
        /// </summary>
        public string Areaid { get; set; } = "0";
        /// <summary>
        ///  核算类型参数
        /// </summary>
        public BTypeSelectorPageParam()
        {
            // Takes the merchant from configuration and the operator from the session, turns
            // exact-query skipping off and marks IsFirst as true.
            Sid = UserInfoSetting.SID;
            OperatorId = SessionManager.EID;
            IsSkipExactQuery = false;
            IsFirst = true;
        }

        /// <summary>
        /// 0供应商 1客户
        /// </summary>
        public int BidType { get; set; }

        /// <summary>
        /// 是否是经手人
        /// </summary>
        public bool IsFirst { get; set; }

        /// <summary>
        /// 是否强制跳过精准查询模式
        /// </summary>
        public bool IsSkipExactQuery { get; set; }


        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 商家ID
        /// </summary>
        public int Sid { get; set; }

        /// <summary>
        /// 款款科目ID
        /// </summary>
        public int Cid { get; set; }

        /// <summary>
        /// 是否物流商
        /// </summary>
        public int IsCarrier { get; set; }

        /// <summary>
        /// 往来单位类型
        /// </summary>
        public string BTypeLx { get; set; }

        /// <summary>
        /// 操作员 单据下录入往来单位当前值
        /// </summary>
        public int OperatorId { get; set; }

        /// <summary>
        /// 过滤文本
        /// </summary>
        public string Filter { get; set; }

        /// <summary>
        /// 父级Id
        /// </summary>
        public string ParId { get; set; }

        /// <summary>
        /// 查询方式
        /// </summary>
        public string Mode
        {
            get
            {
                // Switches to name/code search when any of filter text, contact list or area is
                // set. Areaid defaults to "0", which counts as no area.
                return Filter.IsNotNullOrEmpty() || LinkManStr.IsNotNullOrEmpty() || (Areaid != "0")
                                ? "FullNameOrUserCode"
                                : string.Empty;
            }
        }

        /// <summary>
        /// 是否多选
        /// </summary>
        public bool IfMult { get; set; }
        /// <summary>
        /// 是否是表格内的单元格选择
        /// </summary>
        public bool IsGridColumn { get; set; }
        /// <summary>
        /// 1精准人脉1.0 2精准人脉2.0 
        /// </summary>
        public int QueryType { get; set; }

        /// <summary>
        /// 传给服务端表示是否还有数据项可传递 (客户 供应商 复合类型查询)
        /// </summary>
        public string ChrBTypeLx
        {
            get
            {
                // An outsourcing request always sends "2" and ignores BTypeLx.
                if (IsOutsourcing == "1")
                {
                    return "2";
                }
                // When the configuration flag BtypeAll is on, a type of "1" or "2" is widened to
                // "3". Otherwise BTypeLx goes through unchanged, including null.
                if (BTypeLx == "1" || BTypeLx == "2")
                {
                    if (UserConfigSetting.BtypeAll)
                    {
                        return "3";
                    }
                }
                return BTypeLx;
            }
        }


}

}
