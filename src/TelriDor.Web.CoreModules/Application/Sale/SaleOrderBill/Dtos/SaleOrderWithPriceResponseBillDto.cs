using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill.Dtos;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.SaleModules;
using System.Collections.Generic; 

namespace TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill.Dtos
{
    /// <summary>
    /// 销售业务单-PriceResponseBill
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class SaleOrderWithPriceResponseBillDto :
        IBillUserDefineIndexAgreeOn,
        IBillUserDefineAgreeOn,
        IBillUserDefineStringAgreeOn,
        IAgreeOn,
        IModel,
        IBillUserDefineNumberAgreeOn,
        IBillUserDefineBaseSelectorAgreeOn
    {
        #region PriceResponseBill
        /// <summary>
        /// 说明
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 财务员ID
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 财务员职员全称
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 部门ID
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 部门全称
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 带出库仓库
        /// </summary>
        public int KId { get; set; }

        /// <summary>
        /// 带出库仓库全称
        /// </summary>
        public string KFullname { get; set; }

        /// <summary>
        /// Line items of the source bill, typed to the sales-order detail DTO rather than the
        /// sales-bill one. The list is null until assigned.
        /// </summary>
        public List<SaleOrderWithPriceResponseBillDetailsDto> Details { get; set; }
        #endregion

        #region SaleOrder
        /// <summary>
        /// 客户ID
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 客户全称
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 成交对象ID
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// 成交对象名称
        /// </summary>
        public string DealBName { get; set; }
        /// <summary>
        /// 业务员
        /// </summary>
        public int SId { get; internal set; }
        /// <summary>
        /// 兑换率
        /// </summary>
        public decimal Rate { get; set; }
        /// <summary>
        /// 付款类型
        /// </summary>
        public FeePayType FeePayType { get; set; }
        /// <summary>
        /// 优惠
        /// </summary>
        public decimal npreferencemoney { get; set; }


        #endregion


        #region Fee

        /// <summary>
        /// 自定义科目-收支账单-费用明细
        /// </summary>
        [IgnoreColumn]
        public List<UserDefineFeeAccountEntity> UserDefineFeeAccount { get; set; }
        /// <summary>
        /// 收支账单-费用明细
        /// </summary>
        [IgnoreColumn]
        public List<FeeAccountEntity> FeeAccount { get; set; }
        /// <summary>
        /// 计算合计信息
        /// </summary>
        [IgnoreColumn]
        public List<FeeDetailEntity> FeeDetails { get; set; }

        #endregion


        #region 自定义
        /// <summary>
        /// 自定义字符串 
        /// </summary>
        public string BillDIY_Ud1 { get; set; }
        /// <summary>
        /// 自定义字符串 
        /// </summary>
        public string BillDIY_Ud2 { get; set; }
        /// <summary>
        /// 自定义字符串 
        /// </summary>
        public string BillDIY_Ud3 { get; set; }
        /// <summary>
        /// 自定义字符串 
        /// </summary>
        public string BillDIY_Ud4 { get; set; }
        /// <summary>
        /// 自定义字符串 
        /// </summary>
        public string BillDIY_Ud5 { get; set; }
        /// <summary>
        /// 自定义字符串 
        /// </summary>
        public string BillDIY_Ud6 { get; set; }
        /// <summary>
        /// 自定义字符串 
        /// </summary>
        public string BillDIY_Ud7 { get; set; }
        /// <summary>
        /// 自定义字符串 
        /// </summary>
        public string BillDIY_Ud8 { get; set; }
        /// <summary>
        /// 自定义字符串 
        /// </summary>
        public string BillDIY_Ud9 { get; set; }
        /// <summary>
        /// 自定义字符串 
        /// </summary>
        public string BillDIY_Ud10 { get; set; }
        /// <summary>
        /// 自定义字符串 
        /// </summary>
        public string BillDIY_Ud11 { get; set; }
        /// <summary>
        /// 自定义字符串 
        /// </summary>
        public string BillDIY_Ud12 { get; set; }
        /// <summary>
        /// 自定义字符串 
        /// </summary>
        public string BillDIY_Ud13 { get; set; }
        /// <summary>
        /// 自定义字符串 
        /// </summary>
        public string BillDIY_Ud14 { get; set; }
        /// <summary>
        /// 自定义字符串 
        /// </summary>
        public string BillDIY_Ud15 { get; set; }
        /// <summary>
        /// 自定义数值 
        /// </summary>
        public decimal? BillDIY_Ud16 { get; set; }
        /// <summary>
        /// 自定义数值 
        /// </summary>
        public decimal? BillDIY_Ud17 { get; set; }
        /// <summary>
        /// 自定义数值 
        /// </summary>
        public decimal? BillDIY_Ud18 { get; set; }
        /// <summary>
        /// 自定义数值 
        /// </summary>
        public decimal? BillDIY_Ud19 { get; set; }
        /// <summary>
        /// 自定义数值 
        /// </summary>
        public decimal? BillDIY_Ud20 { get; set; }
        /// <summary>
        /// 自定义数值 
        /// </summary>
        public decimal? BillDIY_Ud21 { get; set; }
        /// <summary>
        /// 自定义数值 
        /// </summary>
        public decimal? BillDIY_Ud22 { get; set; }
        /// <summary>
        /// 自定义数值 
        /// </summary>
        public decimal? BillDIY_Ud23 { get; set; }
        /// <summary>
        /// 自定义数值 
        /// </summary>
        public decimal? BillDIY_Ud24 { get; set; }
        /// <summary>
        /// 自定义数值 
        /// </summary>
        public decimal? BillDIY_Ud25 { get; set; }

        /// <summary>
        /// 自定义整数 
        /// </summary>
        public int? BillDIY_Ud26 { get; set; }
        /// <summary>
        /// 自定义整数 
        /// </summary>
        public int? BillDIY_Ud27 { get; set; }
        /// <summary>
        /// 自定义整数 
        /// </summary>
        public int? BillDIY_Ud28 { get; set; }
        /// <summary>
        /// 自定义整数 
        /// </summary>
        public int? BillDIY_Ud29 { get; set; }
        /// <summary>
        /// 自定义整数 
        /// </summary>
        public int? BillDIY_Ud30 { get; set; }
        /// <summary>
        /// 自定义整数 
        /// </summary>
        public int? BillDIY_Ud31 { get; set; }

        /// <summary>
        /// 自定义基础资料
        /// </summary>
        public string BillDIYFullname_Ud26 { get; set; }
        /// <summary>
        /// 自定义基础资料
        /// </summary>
        public string BillDIYFullname_Ud27 { get; set; }
        /// <summary>
        /// 自定义基础资料
        /// </summary>
        public string BillDIYFullname_Ud28 { get; set; }
        /// <summary>
        /// 自定义基础资料
        /// </summary>
        public string BillDIYFullname_Ud29 { get; set; }
        /// <summary>
        /// 自定义基础资料
        /// </summary>
        public string BillDIYFullname_Ud30 { get; set; }
        /// <summary>
        /// 自定义基础资料
        /// </summary>
        public string BillDIYFullname_Ud31 { get; set; }

        /// <summary>
        /// 自定义表头多选（自定义表头多选Key）
        /// </summary>
        public string BillDIY_Ud32 { get; set; }

        /// <summary>
        /// 备用项: 销售人员备忘</br>
        /// 字符串类型
        /// </summary>
        public string BillDisplay_Ud33 { get; set; }
        /// <summary>
        /// 备用项: 备用字段2</br>
        /// 字符串类型
        /// </summary>
        public string BillDisplay_Ud34 { get; set; }
        /// <summary>
        /// 备用项: 备用字段3</br>
        /// 字符串类型
        /// </summary>
        public string BillDisplay_Ud35 { get; set; }
        /// <summary>
        /// 备用项: 备用字段4</br>
        /// 字符串类型
        /// </summary>
        public string BillDisplay_Ud36 { get; set; }
        /// <summary>
        /// 备用项: 备用字段5</br>
        /// 字符串类型
        /// </summary>
        public string BillDisplay_Ud37 { get; set; }

        /// <summary>
        /// 备用项: 备用字段6</br>
        /// 字符串类型
        /// </summary>
        public string BillDisplay_Ud38 { get; set; }
        /// <summary>
        /// 备用项: 备用字段7</br>
        /// 字符串类型
        /// </summary>
        public string BillDisplay_Ud39 { get; set; }
        /// <summary>
        /// 备用项: 备用字段8</br>
        /// 字符串类型
        /// </summary>
        public string BillDisplay_Ud40 { get; set; }

        /// <summary>
        /// 备用项: 备用字段9</br>
        /// 字符串类型
        /// </summary>
        public string BillDisplay_Ud41 { get; set; }
        /// <summary>
        /// 备用项: 备用字段10</br>
        /// 字符串类型
        /// </summary>
        public string BillDisplay_Ud42 { get; set; }
        /// <summary>
        /// 备用项: 备用字段11</br>
        /// 字符串类型
        /// </summary>
        public string BillDisplay_Ud43 { get; set; }
        /// <summary>
        /// 备用项: 备用字段12</br>
        /// 字符串类型
        /// </summary>
        public string BillDisplay_Ud44 { get; set; }
        /// <summary>
        /// 备用项: 备用字段13</br>
        /// 字符串类型
        /// </summary>
        public string BillDisplay_Ud45 { get; set; }
        /// <summary>
        /// 备用项: 备用字段14</br>
        /// 字符串类型
        /// </summary>
        public string BillDisplay_Ud46 { get; set; }
        /// <summary>
        /// 备用项: 备用字段15</br>
        /// 字符串类型
        /// </summary>
        public string BillDisplay_Ud47 { get; set; }
        /// <summary>
        /// 备用项: 备用字段16</br>
        /// 字符串类型
        /// </summary>
        public string BillDisplay_Ud48 { get; set; }
        /// <summary>
        /// 备用项: 备用字段17</br>
        /// 字符串类型
        /// </summary>
        public string BillDisplay_Ud49 { get; set; }
        /// <summary>
        /// 备用项: 备用字段18</br>
        /// 字符串类型
        /// </summary>
        public string BillDisplay_Ud50 { get; set; }
        #endregion
    }
}
