/*
 * Holds the search filters for the serial number state query as a flat, serializable set of
 * properties. Most filters, including IDs, names, dates and serial text, are strings, while the
 * mode and option switches are Int32 values. The EntityClass attribute sets LowerCaseKey to true.
 * The constructor fills in the current operator, so every instance carries OperatorID without the
 * page having to set it.
 */
using System;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;


namespace TelriDor.Web.ReportModules.Stocks.SerialManagement.SerialDeal
{
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SerialDealPageParam : PageBaseParams
    {
        /// <summary>
        /// The operator comes from SessionManager.EID at construction, before any other values are
        /// assigned; the public setter still lets a later assignment replace it.
        /// </summary>
        public SerialDealPageParam()
        {
            OperatorID = SessionManager.EID;
        }

        /// <summary>
        /// Int32, unlike the string filters around it, and filled in by the constructor.
        /// </summary>
        public int OperatorID { get; set; }

        /// <summary>
        /// Dates are kept as strings; this class does no parsing and no range check.
        /// </summary>
        public String StartDate { get; set; }
        public String EndDate { get; set; }

        public String PID { get; set; }
        public String PCID { get; set; }
        public String BrandID { get; set; }

        public String DealBID { get; set; }
        public String DealBName { get; set; }
        public String WID { get; set; }
        public String WFullName { get; set; }
        public String BID { get; set; }
        public String BFullName { get; set; }
        public String KID { get; set; }
        public String KFullName { get; set; }

        /// <summary>
        /// Serial number text filter; this class neither trims nor validates it.
        /// </summary>
        public String Serial { get; set; }

        public String UserCode { get; set; }

        public String pUserCode { get; set; }
        public String pFullname { get; set; }
        public String State { get; set; }

        /// <summary>
        /// Int32 options that are never assigned default to 0.
        /// </summary>
        public Int32 SearchMode { get; set; }
        public Int32 isModal { get; set; }

        public String User { get; set; }
        /// <summary>
        /// ShowAllUser is a String, while the similar switches below it are Int32.
        /// </summary>
        public String ShowAllUser { get; set; }

        public Int32 RbValidDate { get; set; }

        public Int32 ShowIniSerial { get; set; }

        public String SID { get; set; }


        /// <summary>
        /// 备注1
        /// </summary>
        public String Remarks1 { get; set; }

        /// <summary>
        /// 备注2
        /// </summary>
        public String Remarks2 { get; set; }


        /// <summary>
        /// 品名ID
        /// </summary>
        public String ItemID { get; set; }

        /// <summary>
        /// 货名ID
        /// </summary>
        public String CargoID { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public String ProduceDate { get; set; }

        /// <summary>
        /// 有效期
        /// </summary>
        public String ValidDate { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public String itemname { get; set; }

        /// <summary>
        /// 货名
        /// </summary>
        public String cargoname { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        public String goodsnumber { get; set; }

        /// <summary>
        /// 结存成本价
        /// </summary>
        public Decimal costprice { get; set; }

        /// <summary>
        /// 出库计算类型
        /// </summary>
        public String OutKtypeTime { get; set; }

        /// <summary>
        /// 入库计算类型
        /// </summary>
        public String InKtypeTime { get; set; }


        /// <summary>
        /// 供应商ID(首入库供应HID)
        /// </summary>
        public String ProviderbID { get; set; }

        /// <summary>
        /// 首入库供应商
        /// </summary>
        public String ngfullname { get; set; }

        /// <summary>
        /// 客户ID(末出库客户HID)
        /// </summary>
        public String clientbid { get; set; }

        /// <summary>
        /// 末出库客户
        /// </summary>
        public String nxfullname { get; set; }


        /// <summary>
        /// 结存算法
        /// </summary>
        public Int32 CostingMethod { get; set; }

        /// <summary>
        /// 是否首次查询
        /// </summary>
        public Int32 IsFirstQuery { get; set; }

        /// <summary>
        /// 采购单位
        /// </summary>
        public String BuyEid { get; set; }

        /// <summary>
        /// 销售单位
        /// </summary>
        public String SaleEid { get; set; }
    }
}
