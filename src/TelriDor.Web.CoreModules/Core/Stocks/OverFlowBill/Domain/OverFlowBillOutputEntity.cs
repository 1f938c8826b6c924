using System;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models.Bill.StocksModules;

namespace TelriDor.Web.CoreModules.Core.Stocks.OverFlowBill.Domain
{
    #region 表头
    /// <summary>
    ///     报溢单表头输出
    /// </summary>
    public class OverFlowBillOutputEntity:StocksModules_IndexBaseModel
    {
        /// <summary>
        ///     入库部门
        /// </summary>
        public int KInID { get; set; }

        /// <summary>
        ///     审核过账人
        /// </summary>
        public int Poster { get; set; }

        /// <summary>
        /// 经手人姓名
        /// </summary>
        public string PosterName { get; set; }

        /// <summary>
        ///     审核日期
        /// </summary>
        public DateTime CheckTime { get; set; }

        /// <summary>
        ///     过账日期
        /// </summary>
        public DateTime PostTime { get; set; }

        /// <summary>
        ///     总金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        ///     总数量
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        ///     会计期间
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        /// Int flag on the output header. Nothing shown sets or reads it, so its values are defined
        /// wherever the output is filled. It sits apart from the entity's own fields and has no
        /// counterpart on OverFlowBillEntity.
        /// </summary>
        public int WithFile { get; set; }
        /// <summary>
        ///     红冲原因
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        ///     是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        ///     审核状态
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        ///     是否红冲
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        ///     出入类别
        /// </summary>
        public int OtherInOutType { get; set; }

        /// <summary>
        ///     核算类别
        /// </summary>
        public int ATID { get; set; }

        /// <summary>
        ///     核算项目
        /// </summary>
        public int ARAPACID { get; set; }

        /// <summary>
        ///     核销状态
        /// </summary>
        public int WriteOff { get; set; }

        /// <summary>
        ///     核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        ///     部门
        /// </summary>
        public string KInFullName { get; set; }

        /// <summary>
        ///     部门
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        ///     审核人姓名
        /// </summary>
        public string AuditorName { get; set; }

        /// <summary>
        /// 预设价格套
        /// </summary>
        public int PrePriceNum { get; set; }

        /// <summary>
        /// 多帐户
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        #region 表体
        /// <summary>
        ///     明细信息
        /// </summary>
        public List<OverFlowBillDetailOutputEntity> Details { get; set; }
        #endregion

        /// <summary>
        /// 自定义信息
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义信息
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// 导入类型
        /// </summary>
        public int ImportType { get; set; } = -999;
    }
    #endregion

    #region 表体
    /// <summary>
    ///     报溢单表体输出
    /// </summary>
    public class OverFlowBillDetailOutputEntity :StocksModules_DetailsBaseModel
    {
        /// <summary>
        /// 预设价格
        /// </summary>
        public decimal InputCostPrice { get; set; }

        /// <summary>
        /// 出库顺序
        /// </summary>
        public int GoodsCostOrder { get; set; }

        /// <summary>
        /// 商品单号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 有效期至
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// 出库单价
        /// </summary>
        public decimal GoodsCostPrice { get; set; }

        /// <summary>
        /// 是否预设价格
        /// </summary>
        public bool IsInputCostPrice { get; set; }

        /// <summary>
        ///     仓库
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        ///     单价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        ///     金额
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        ///     大单位单价
        /// </summary>
        public decimal MPrice { get; set; }

        /// <summary>
        ///     是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        ///     出入类别
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        ///     是否已修复单据
        /// </summary>
        public int IfRepair { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 是否序列号
        /// </summary>
        public int IfSerial { get; set; }

        /// <summary>
        /// 序列号长度
        /// </summary>
        public int SerialLength { get; set; }

        /// <summary>
        /// 自定义备注1
        /// </summary>
        public string Remarks1 { get; set; }

        /// <summary>
        /// 自定义备注2
        /// </summary>
        public string Remarks2 { get; set; }

        /// <summary>
        /// 是否全面修改使用商品单号
        /// </summary>
        public bool IfUseGoodsNum { get; set; }
    }
    #endregion
}
