/*
 * Shapes a stored other-outbound bill for the response. The header is mapped from
 * OtherOutBillOutputEntity on top of OtherBill_IndexBaseModel. Each row is mapped from
 * OtherOutBillDetailOutputEntity on top of OtherBill_DetailsBaseDto, and both classes carry
 * EntityClass with LowerCaseKey set. Many fields that are nullable in OtherOutBillInput are
 * non-nullable here, so they cannot hold null and an unset value stays at its type default, such
 * as 0. Rows also carry warehouse stock quantities that the input rows have no field for.
 */
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Core.Stocks.OtherOutBill.Domain;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.OtherBills;

using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Stocks.OtherOutBill.Dtos
{
    /// <summary>
    /// 返回的数据模型
    /// </summary>
    [CreateMapFrom(typeof(OtherOutBillOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class OtherOutBillOutput: OtherBill_IndexBaseModel
    {
        /// <summary>
        /// 转入仓库
        /// </summary>
        public int KInID
        {
            get;
            set;
        }

        public string KInFullName
        {
            get;
            set;
        }

        /// <summary>
        /// 出库仓库ID
        /// </summary>
        public int KOutID
        {
            // Non-nullable, unlike the input's int? KOutID, so a bill without an outbound
            // warehouse would read as 0 here instead of null.
            get;
            set;
        }

        public string KOutFullName
        {
            get;
            set;
        }


        /// <summary>
        /// 金额合计
        /// </summary>
        public decimal TotalMoney
        {
            // Non-nullable decimal, whereas the input's TotalMoney and TotalQty are decimal?, so a
            // missing total reads as 0.
            get;
            set;
        }

        /// <summary>
        /// 数量合计
        /// </summary>
        public decimal TotalQty
        {
            get;
            set;
        }

        /// <summary>
        /// 会计期间
        /// </summary>
        public int Period
        {
            get;
            set;
        }

        /// <summary>
        /// 是否存在附件
        /// </summary>
        public int WithFile
        {
            get;
            set;
        }

        /// <summary>
        /// 是否红冲 0-正常 1-红冲 2-已红冲
        /// </summary>
        public string RedReason
        {
            get;
            set;
        }

        /// <summary>
        /// 是否审核 0-未审核 
        /// </summary>
        public int IfAudit
        {
            get;
            set;
        }


        /// <summary>
        /// 红冲单是否已加入统计
        /// </summary>
        public int RedWord
        {
            get;
            set;
        }

        /// <summary>
        /// 往来帐类型
        /// </summary>
        public int ATID
        {
            // ATID and the other int flags below are plain ints, while their input counterparts
            // are int?. That keeps them at 0 when unset instead of null.
            get;
            set;
        }

        /// <summary>
        /// 往来帐款结构ID
        /// </summary>
        public int ARAPACID
        {
            get;
            set;
        }

        /// <summary>
        /// 是否核销
        /// </summary>
        public int WriteOff
        {
            get;
            set;
        }

        /// <summary>
        /// 核销时间
        /// </summary>
        public DateTime WriteOffDate
        {
            get;
            set;
        }

        /// <summary>
        /// 核销后修改
        /// </summary>
        public int IsRevisedAfterChecked
        {
            get;
            set;
        }

        /// <summary>
        /// 终止
        /// </summary>
        public int IsAppended
        {
            get;
            set;
        }

        /// <summary>
        /// 多账户分配值
        /// </summary>
        public List<ATypeDetailEntity> MultAType
        {
            get;
            set;
        }

        public List<OtherOutBillDetailOutput> Details
        {
            get;
            set;
        }
        /// <summary>
        /// The header carries entity types from the UserDefine.Entity namespace, while the input
        /// uses the Dto types from UserDefine.Dto for the same two fields. A value returned here
        /// may need converting before it is sent back as input.
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex
        {
            get;
            set;
        }


        public List<UserDefineBillDetailEntity> UserDefineDetail
        {
            get;
            set;
        }
        /// <summary>
        /// 单据导入类型
        /// </summary>
        public int ImportType { get; set; } = -999;


    }

    /// <summary>
    /// 返回明细
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    [CreateMapFrom(typeof(OtherOutBillDetailOutputEntity))]
    public class OtherOutBillDetailOutput: OtherBill_DetailsBaseDto, IBillSerialEntityAgreeOn, IBillDetailsIDAgreeOn
    {
        /// <summary>
        /// 输入的商品成本价
        /// </summary>
        public decimal InputCostPrice
        {
            get;
            set;
        }

        /// <summary>
        /// 商品成本计算订单（用于保存商品成本价）
        /// </summary>
        public int GoodsCostOrder
        {
            // GoodsCostOrder and GoodsCostPrice are non-nullable here, while the input row uses
            // int? and decimal? for them.
            get;
            set;
        }

        /// <summary>
        /// 货位具体商品批号
        /// </summary>
        public string GoodsNumber
        {
            get;
            set;
        }

        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate
        {
            get;
            set;
        }

        /// <summary>
        /// 有效日期
        /// </summary>
        public string ValidDate
        {
            get;
            set;
        }

        /// <summary>
        /// 商品成本价
        /// </summary>
        public decimal GoodsCostPrice
        {
            get;
            set;
        }

        /// <summary>
        /// 是否允许修改商品成本价，前台显示用
        /// </summary>
        public bool IsInputCostPrice
        {
            get;
            set;
        }

        

        /// <summary>
        /// 是否红字 0-正常 1-红字 2-已红冲 -1不需要红冲
        /// </summary>
        public byte RedWord
        {
            // Stored as a byte here, whereas OtherOutBillInputDetail.RedWord is int?.
            get;
            set;
        }

        /// <summary>
        /// 商品序列号字符串
        /// </summary>
        public string Serial
        {
            get;

            set;

        }

        /// <summary>
        /// 0,1自动生成,2不自动生成
        /// </summary>
        public int IfSerial
        {
            get;

            set;

        }

        /// <summary>
        /// 整个序列号字符串长度
        /// </summary>
        public int SerialLength
        {
            get;

            set;

        }

        public string Remarks1
        {
            get;
            set;
        }

        public string Remarks2
        {
            get;
            set;
        }

        /// <summary>
        /// 仓库最后账存量
        /// </summary>
        public decimal? AccountQty { get; set; }


        /// <summary>
        /// 仓库虚拟库存量
        /// </summary>
        public decimal? VirtualstockQty { get; set; }
    }
}
