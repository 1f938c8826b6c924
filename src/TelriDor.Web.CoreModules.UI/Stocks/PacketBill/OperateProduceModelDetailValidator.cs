/*
 * Checks both grids of an assembly template before it is saved, stopping at the first error found.
 * Each inbound row (details1) is checked in turn, and then each outbound row (details2): the
 * product check, the unit check, a non-empty product code and a positive quantity. When the global
 * costing setting is moving-weighted, each row's costing method is read from Bas_Ptype and
 * recorded on the row. At the end, the bill is rejected if it mixes methods 0 and 2 while
 * PacketDiff is 1. A null return means the input passed.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.UI.Stocks.PacketBill
{
    /// <summary>
    /// ERP_默认站点_组装单：操作组装模板表体明细验证
    /// </summary>
    public class OperateProduceModelDetailValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;
        public OperateProduceModelDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// 商品资料验证
        /// </summary>
        public IBillPTypeValidator PTypeValidator { get; set; }


        /// <summary>
        /// 验证方法
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public override List<ValidationResult> Validate(object target)
        {
            OperateProduceModelInput input = target as OperateProduceModelInput;
            if (input == null)
            {
                // A target of any other type is not checked here, and null counts as passed.
                return null;
            }
            // An empty inbound grid is reported against row 1 and the usercode column, since there
            // is no real row to point to.
            if (input.details1 == null || input.details1.Count == 0)
            {
                return new List<ValidationResult>() { }.AddError("请选择生成商品", 1, "usercode").WithGridClassify(DetailClassify.入库);
            }
            using (var context = _dbConnectionFactory.Create())
            {
                // These two flags collect results across both grids. They are tested only after
                // every row has passed its own checks.
                var isCostFlag = false; //是否含有“移动加权算法”成本商品
                var isPerioddFlag = false; //是否含有“全月平均算法”成本商品
                foreach (var item in input.details1)
                {
                    var ptypeValidators = new List<ValidationResult> { };
                    //返回
                    var ptyverror = PTypeValidator.Validate((int)BillType.PRODUCE_MOUDLE_VCHTYPE, true, item.PID, 0, 0, item.__RowIndex + 1, item.FullName, "usercode").WithGridClassify(DetailClassify.入库);
                    if (ptyverror.HasError())
                    {
                        return ptyverror;
                    }
                    // A missing PID is passed to the unit check as 0.
                    var uniterror = CommonAppValidator.CheckUnit(_dbConnectionFactory, item.PID.HasValue ? item.PID.Value : 0, item.MUID, item.__RowIndex + 1, item.FullName, "usercode").WithGridClassify(DetailClassify.入库);
                    if (uniterror.HasError())
                    {
                        return uniterror;
                    }
                    // The message prefix is built before the code and quantity checks. Only the
                    // code check uses it.
                    string msg = string.Format("单据表体第{0}行商品没有填写", item.__RowIndex + 1);
                    if (string.IsNullOrEmpty(item.UserCode))
                    {
                        return ptypeValidators.AddError(msg + "商品！", item.__RowIndex + 1, "usercode").WithGridClassify(DetailClassify.入库);
                    }
                    // A null quantity and a quantity of zero or below both fail with the same
                    // message.
                    if (item.MQty == null || item.MQty <= 0)
                    {
                        return ptypeValidators.AddError(string.Format("单据表体第{0}行商品生产数量必须大于0！", item.__RowIndex + 1), item.__RowIndex + 1, "mqty").WithGridClassify(DetailClassify.入库);
                    }
                    //组装单金额配置 开启全月平均、移动加权算法的商品出入库量值且对应成本值全部为0
                    if (UserConfigSetting.Costing == (int)CostType.移动加权)
                    {
                        // The costing method is written back onto the input row, so the caller
                        // sees it after validation. Method 0 sets isCostFlag, method 2 sets
                        // isPerioddFlag, and any other value sets neither.
                        item.CostingMethod = context.QueryFirstOrDefault<int>(@"Select CostingMethod From Bas_Ptype where PID=@PID", new { PID = item.PID}, commandType: System.Data.CommandType.Text);
                        if (item.CostingMethod == 0)
                            isCostFlag = true;
                        else if (item.CostingMethod == 2)
                            isPerioddFlag = true;
                    }
                }//end foreach
                // The outbound grid is checked for emptiness only after every inbound row has
                // passed, so an inbound error is always reported first.
                if (input.details2 == null || input.details2.Count == 0)
                {
                    return new List<ValidationResult>() { }.AddError("请选择商品", 1, "usercode").WithGridClassify(DetailClassify.出库);
                }
                // Outbound rows go through the same checks in a slightly different order: the
                // message is built before the unit check. Errors here are tagged with the outbound
                // (出库) grid.
                foreach (var item in input.details2)
                {
                    var ptypeValidators = new List<ValidationResult> { };
                    //返回
                    var ptyverror = PTypeValidator.Validate((int)BillType.PRODUCE_MOUDLE_VCHTYPE, true,item.PID, 0, 0, item.__RowIndex + 1, item.FullName, "usercode").WithGridClassify(DetailClassify.出库);
                    if (ptyverror.HasError())
                    {
                        return ptyverror;
                    }
                    string msg = string.Format("单据表体第{0}行商品没有填写", item.__RowIndex + 1);
                    var uniterror = CommonAppValidator.CheckUnit(_dbConnectionFactory, item.PID.HasValue ? item.PID.Value : 0, item.MUID, item.__RowIndex + 1, item.FullName, "usercode").WithGridClassify(DetailClassify.出库);
                    if (uniterror.HasError())
                    {
                        return uniterror;
                    }
                    if (string.IsNullOrEmpty(item.UserCode))
                    {
                        return ptypeValidators.AddError(msg + "商品！", item.__RowIndex + 1, "usercode").WithGridClassify(DetailClassify.出库);
                    }
                    if (item.MQty == null || item.MQty <= 0)
                    {
                        return ptypeValidators.AddError(string.Format("单据表体第{0}行商品配套数量必须大于0！", item.__RowIndex + 1), item.__RowIndex + 1, "mqty").WithGridClassify(DetailClassify.出库);
                    }
                    //组装单金额配置 开启全月平均、移动加权算法的商品出入库量值且对应成本值全部为0
                    if (UserConfigSetting.Costing == (int)CostType.移动加权)
                    {
                        item.CostingMethod = context.QueryFirstOrDefault<int>(@"Select CostingMethod From Bas_Ptype where PID=@PID", new { PID = item.PID }, commandType: System.Data.CommandType.Text);

                        if (item.CostingMethod == 0)
                            isCostFlag = true;
                        else if (item.CostingMethod == 2)
                            isPerioddFlag = true;
                    }
                }//end foreach

                //组装单金额配置 开启全月平均、移动加权算法的商品出入库量值且对应成本值全部为0
                if (UserConfigSetting.Costing == (int)CostType.移动加权 && isCostFlag && isPerioddFlag && input.PacketDiff == 1)
                {
                    // Rejects the bill only when all four conditions hold: moving-weighted costing
                    // is on, both method 0 and method 2 products appear in either grid, and
                    // PacketDiff is 1. This error carries no column name.
                    return new List<ValidationResult>().AddError("使用“按金额比例重新计算差额成本”出入库明细不允许移动加权、全月平均成本算法的商品同时存在，请确认后重试！", "");
                }
                // 正确
                return null;
            }
        }
    }
}
