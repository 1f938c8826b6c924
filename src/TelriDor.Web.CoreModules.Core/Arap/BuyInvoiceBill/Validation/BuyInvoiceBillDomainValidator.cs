/*
 * Checks a purchase invoice settlement bill against business rules before it is saved. The
 * constructor keeps the database context and bill, and builds a CommonDomainValidator over the
 * same context; every check uses that validator. ProcessValidation runs the header, detail, end
 * and pre-save checks in that order. Only CheckBillIndex has code, and it reports problems through
 * BillHandleResultException and the shared validator.
 */
using System;
using TelriDor.DbConnection;
using TelriDor.Web.Config;

using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Arap.BuyInvoiceBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.SysInitIni.Query;

namespace TelriDor.Web.CoreModules.Core.Arap.BuyInvoiceBill.Validation
{
    /// <summary>
    /// 进项发票结算单据业务规则校验类
    /// </summary>
    public class BuyInvoiceBillDomainValidator : IBuyInvoiceBillDomainValidator
    {
        protected DbContext DbContext { get; set; }
        protected BuyInvoiceBillEntity BuyInvoiceBillEntity { get; set; }
        protected CommonDomainValidator ValidatorUtil { get; set; }


        public BuyInvoiceBillDomainValidator(DbContext dbContext, BuyInvoiceBillEntity buyinvoiceBillEntity)
        {
            DbContext = dbContext;
            BuyInvoiceBillEntity = buyinvoiceBillEntity;
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        public void ProcessValidation()
        {
            //单据表头校验
            CheckBillIndex();
            //单据表体校验
            CheckBillDetails();
            //单据表尾校验
            CheckBillEnd();
            // 单据保存前整体校验
            BeforeSaveIndexValidate();
        }

        /// <summary>
        /// Stops at once when IniCanModify is "0", compared without regard to case. The bill-code
        /// checks depend on the configuration. The accounting-entry and bill-date checks that
        /// follow run for every bill.
        /// </summary>
        public void CheckBillIndex()
        {
            //判断业务系统是否已经开账
            BillHandleResultException.ThrowError(UserConfigSetting.IniCanModify.ToLower() == "0",
                                                 "业务系统还没有开账，不能保存！");
            //正式保存时进行单据编号的检查                        
            if (!UserConfigSetting.BillCodeAllowRepeat) //不允许单据编号重复时，进行校验
            {
                // Code checks are skipped only for a draft when BillCodeCreateTime is "2". A saved
                // bill with the same setting is still checked.
                if (!BuyInvoiceBillEntity.Draft || !(UserConfigSetting.BillCodeCreateTime == "2"))
                {
                    // A saved bill is always checked here. A draft is checked only when
                    // AlertBillCodeRepeat is on.
                    if ((UserConfigSetting.AlertBillCodeRepeat && BuyInvoiceBillEntity.Draft) ||
                        (!BuyInvoiceBillEntity.Draft))
                    {
                        // Manually entered codes must be unique. Generated codes go through the
                        // confirm variant instead.
                        if (!UserConfigSetting.IfBillCode) //非自动生成单据编号时，单据编号不能重复
                        {
                            ValidatorUtil.CheckBillCode(BuyInvoiceBillEntity.BillType,
                                                        BuyInvoiceBillEntity.BillCode,
                                                        BuyInvoiceBillEntity.BillNumberID);
                        }
                        else
                        {
                            //自动生成单据编号，且区分草稿 且提示单据编号重复时，需要进行数据提示和重新获取单据编号
                            ValidatorUtil.CheckBillCodeWithConfirm(BuyInvoiceBillEntity.BillType,
                                                                   BuyInvoiceBillEntity.BillCode,
                                                                   BuyInvoiceBillEntity.BillNumberID);
                        }
                    }
                    else if ((!UserConfigSetting.AlertBillCodeRepeat) && (BuyInvoiceBillEntity.Draft)) //非内容区分草稿
                    {
                        // Reached only for drafts with AlertBillCodeRepeat off. The code is then
                        // checked through the automatic variant.
                        ValidatorUtil.CheckBillCodeWithAuto(BuyInvoiceBillEntity.BillType,
                                                            BuyInvoiceBillEntity.BillCode,
                                                            BuyInvoiceBillEntity.BillNumberID);
                    }
                }
            }

            // 检查会计分录
            ValidatorUtil.CheckAcItems(BuyInvoiceBillEntity.ARAPACID, BuyInvoiceBillEntity.SID);
            
            //校验单据日期：独立帐套第一次开账后校验是否在第一次会计期间
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(BuyInvoiceBillEntity.SID, 
                BuyInvoiceBillEntity.IsIni, BuyInvoiceBillEntity.BillDate, 
                BuyInvoiceBillEntity.Draft, BuyInvoiceBillEntity.BillType,0);
        }

        public void CheckBillDetails()
        {
            
        }

        public void CheckBillEnd() {}

        public void BeforeSaveIndexValidate() {}

        public void PassProcessValidation()
        {
            
        }        
    }
}
