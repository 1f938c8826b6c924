/*
 * Validates a cash expense bill before it is saved or passed, stopping at the first rule that
 * fails. The constructor binds one bill entity and one database context, and wraps that context in
 * a CommonDomainValidator that does the actual lookups. ProcessValidation runs the header checks,
 * then the detail checks, then the totals check, and last the combined pre-save check, so callers
 * should use it rather than the steps alone. PassProcessValidation is the separate entry point for
 * the pass step and only rechecks the bill code. The bill-code checks depend on several
 * Config.UserConfigSetting flags, which are read each time a check is called.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Expense.CashExpenseBill.Domain;

namespace TelriDor.Web.CoreModules.Core.Expense.CashExpenseBill.Validation
{
       /// <summary>
       /// Implements both the bill-specific interface and IDomainValidator, and holds no state
       /// beyond the three properties set in the constructor.
       /// </summary>
       public class CashExpenseBillDomainValidator : ICashExpenseBillDomainValidator, IDomainValidator
       {
            /// <summary>
            /// 数据库连接
            /// </summary>
            protected DbContext DbContext { get; set; }
            /// <summary>
            /// 现金费用单实体
            /// </summary>
            protected CashExpenseBillEntity CashExpenseBillEntity { get; set; }
            /// <summary>
            /// 校验工具类
            /// </summary>
            protected CommonDomainValidator ValidatorUtil { get; set; }

            #region 构造函数
            /// <summary>
            /// 构造函数
            /// </summary>
            /// <param name="dbContext">数据库连接</param>
            /// <param name="cashExpenseBillEntity">现金费用单实体</param>
            public CashExpenseBillDomainValidator(DbContext dbContext, CashExpenseBillEntity cashExpenseBillEntity)
            {
                  // The entity and the context are captured once, and every later check reads this
                  // same instance, so one validator serves a single bill.
                  DbContext = dbContext;
                  CashExpenseBillEntity = cashExpenseBillEntity;
                  // The helper shares the caller's context, so its queries run on the same
                  // connection and in any transaction the caller opened on it.
                  ValidatorUtil = new CommonDomainValidator(dbContext);
            }
            #endregion

            #region 校验方法
            /// <summary>
            /// 处理校验
            /// </summary>
            public void ProcessValidation()
            {
                  // The header rules run first: account validity, then the bill code, then the
                  // account item, the counterpart and the bill date.
                  CheckBillIndex();
                  CheckBillDetails();
                  CheckBillEnd();

                  // The combined check runs last, after the bill-specific rules, and receives the
                  // bill date, type, SID and IsIni flag together with -999.
                  BeforeSaveIndexValidate();
            }

            /// <summary>
            /// 校验主单据
            /// </summary>
            public void CheckBillIndex()
            {
                  //校验单据的有效期限
                  ValidatorUtil.CheckValidateAccount();

                  //如果开启单据号码不重复
                  //如果是草稿单据并且"单据号的存储方式"==第1张单据打印时分配
                  if (!Config.UserConfigSetting.BillCodeAllowRepeat)
                  {
                        // For example, a non-draft bill skips this branch and enters the next one
                        // whatever AlertBillCodeRepeat says, while a draft with BillCodeCreateTime
                        // "2" gets no code check at all.
                        if (CashExpenseBillEntity.Draft && Config.UserConfigSetting.BillCodeCreateTime == "2")
                        {
                              //不校验单据号码
                        }
                        //如果要求及时更新屏幕号码
                        //而且此单据是草稿单据或者修改日期删除等事先保存 那么考虑文本框随机数的生成
                        else if ((Config.UserConfigSetting.AlertBillCodeRepeat && CashExpenseBillEntity.Draft) ||
                                    !CashExpenseBillEntity.Draft)
                        {
                              // IfBillCode chooses between the plain uniqueness check and the
                              // variant that goes through a confirmation.
                              if (!Config.UserConfigSetting.IfBillCode)
                              { //如果不询问 校验单据号不能重复 因为单据需要保存成功

                                    ValidatorUtil.CheckBillCode(CashExpenseBillEntity.BillType, CashExpenseBillEntity.BillCode, CashExpenseBillEntity.BillNumberID);


                              }
                              else //如果是询问的话
                                    ValidatorUtil.CheckBillCodeWithConfirm(CashExpenseBillEntity.BillType,
                                          CashExpenseBillEntity.BillCode, CashExpenseBillEntity.BillNumberID);

                        }
                        //不需要及时更新屏幕 而此单据是草稿单据
                        else if (!Config.UserConfigSetting.AlertBillCodeRepeat && CashExpenseBillEntity.Draft)
                        {
                              // This branch is reached only for a draft when AlertBillCodeRepeat
                              // is off and BillCodeCreateTime is not "2"; the auto variant handles
                              // the code check in that case.
                              ValidatorUtil.CheckBillCodeWithAuto(CashExpenseBillEntity.BillType, CashExpenseBillEntity.BillCode, CashExpenseBillEntity.BillNumberID);
                        }
                  }

                  //验证科目是否合法
                  ValidatorUtil.CheckAcItems(CashExpenseBillEntity.ARAPACID, CashExpenseBillEntity.SID);

                  //验证对方单位是否合法
                  ValidatorUtil.CheckCid(CashExpenseBillEntity.ARAPACID, CashExpenseBillEntity.SID, CashExpenseBillEntity.CID);

                  //验证单据在单据日期中是否合法
                  ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(CashExpenseBillEntity.SID, false,
                        CashExpenseBillEntity.BillDate, CashExpenseBillEntity.Draft, CashExpenseBillEntity.BillType, 0);
            }

            /// <summary>
            /// 校验子单据
            /// </summary>
            public void CheckBillDetails()
            {
                  //校验分录
                  CheckOrder();
            }

            /// <summary>
            /// 校验单据末尾
            /// </summary>
            public void CheckBillEnd()
            {
                  // The error condition is NTotalInMoney differing from NTotalMoney, so the two
                  // totals must match exactly: 100 against 90 fails with the message, while equal
                  // totals pass.
                  BillHandleResultException.ThrowError(CashExpenseBillEntity.NTotalInMoney != CashExpenseBillEntity.NTotalMoney, "单据中金额与账户付款金额不一致，请修改！");
            }

            /// <summary>
            /// 在单据保存前的总校验
            /// </summary>
            public void BeforeSaveIndexValidate()
            {
                  //全方位校验
                  ValidatorUtil.BeforeSaveIndexValidate(CashExpenseBillEntity.BillDate, CashExpenseBillEntity.BillType, CashExpenseBillEntity.SID, CashExpenseBillEntity.IsIni, -999);
            }

            /// <summary>
            /// 审批时的校验处理
            /// </summary>
            public void PassProcessValidation()
            {
                  //添加判断，如果不允许单据号码重复并且单据号码是1次性使用
                  if (Config.UserConfigSetting.BillCodeCreateTime == "2" &&
                        !Config.UserConfigSetting.BillCodeAllowRepeat)
                  {
                        //重新自动生成单据号码并且校验单据是否合法
                        ValidatorUtil.CheckBillCodeWithConfirm(CashExpenseBillEntity.BillType, CashExpenseBillEntity.BillCode, CashExpenseBillEntity.BillNumberID);
                  }
            }
            #endregion

            #region 私有方法

            /// <summary>
            /// 校验通用耗用子表类型
            /// </summary>
            private void CheckCommonDetails()
            {
            }

            /// <summary>
            /// 校验分录
            /// </summary>
            private void CheckOrder()
            {
            }
            #endregion
       }
}
