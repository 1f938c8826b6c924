/*
 * Checks the header of an OperateProduceModelInput and stops at the first failure, returning a
 * list with one error tied to a field key. It checks, in order, that the name is present, that the
 * name is unique, the outbound and inbound warehouses, and then the planned quantity when a draft
 * is requested. It returns null when the target is not this input type or when every check passes.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace TelriDor.Web.CoreModules.UI.Stocks.PacketBill
{
    /// <summary>
    /// 组装拆卸单表头校验
    /// </summary>
    public class OperateProduceModelHeaderValidator : ValidatorBase
    {
        /// <summary>
        /// Set from outside the class. It performs the warehouse limit checks for both the outbound
        /// and inbound warehouse.
        /// </summary>
        public IBillStockValidator StockValidator { get; set; }

        public override List<ValidationResult> Validate(object target)
        {
            var input = target as OperateProduceModelInput;

            if (input == null)
            {
                return null;
            }

            var result = new List<ValidationResult>();
            #region 组装拆卸单模板名称
            if (string.IsNullOrEmpty(input.ModelName))
            {
                return result.AddError("请输入模板名称！", "modelname");
            }
            // Save as passes -1, so the name is compared against every template. A plain save
            // passes its own ID, so its own row is excluded. Example: saving template 7 as "A"
            // conflicts only with another template named "A".
            if (CheckModelNameExists(input.ModelName.Trim(), input.SaveType == 2 ? -1 : input.PacketModelID))
            {
                return result.AddError($"模板“{input.ModelName}”已存在，请重新输入模板名称!", "modelname");
            }
            #endregion

            #region 组装单
            //组装拆卸单出库仓库校验

            //非草稿拆卸单保存时仓库可以不填写
            if ((input.KoutID != null && input.KoutID != 0) || input.IsCreateDraftBill)
            {
                // Warehouse checks run only when an ID is set and non-zero, or when a draft is
                // requested. In the draft case a missing ID is passed as 0.
                var kinValidateResult = StockValidator.ValidateLimit(input.KoutID ?? 0, input.SID, -1, input.KOutFullName, "koutid", "出库仓库", BillType.PACKET_VCHTYPE);
                if (kinValidateResult.HasError())
                {
                    return kinValidateResult;
                }
            }
            //组装拆卸单入库仓库校验
            if ((input.KinID != null && input.KinID != 0) || input.IsCreateDraftBill)
            {
                var kinValidateResult = StockValidator.ValidateLimit(input.KinID ?? 0, input.SID, -1, input.KInFullName, "kinid", "入库仓库", BillType.PACKET_VCHTYPE);
                if (kinValidateResult.HasError())
                {
                    return kinValidateResult;
                }
            }

            // Planned quantity is checked only for drafts: null or 0 fails first, then negative
            // values fail. Without a draft, any planned quantity is accepted.
            if (input.IsCreateDraftBill == true && (input.PlanQty == 0 || input.PlanQty == null))
            {
                return result.AddError("计划生产数量没有填写！", "planqty");
            }
            if (input.IsCreateDraftBill == true && input.PlanQty < 0)
            {
                return result.AddError("计划生产数量不能为负数！", "planqty");
            }
            #endregion

            return null;
        }

        private bool CheckModelNameExists(string modelname, int? packetmodelid)
        {
            bool isModelNameExist = false;
            using (var myDB = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The name and ID are sent as parameters. A null ID becomes 0, so for a new
                // template every row with the same name counts.
                string commandText = $"select top 1 1 from PacketModel_Index where packetmodelname=@modelname and packetmodelid != @packetmodelid";

                if (myDB.ExecuteScalar<int>(commandText, new { modelname = modelname, packetmodelid = packetmodelid ?? 0 }) > 0)
                {
                    isModelNameExist = true;
                }
            }
            return isModelNameExist;
        }

    }
}
