/*
 * Validates a StandardBomEditRequest in two passes, header fields and then detail lines. Each
 * validator stops at the first failing rule and returns a one-item list holding the message, row
 * and field key. It returns null when every rule passes or when the target is not a
 * StandardBomEditRequest. Header errors use row -1, and detail errors use the one-based line
 * number.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Manufacture.Core.Entitys;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.BOM
{
    #region 标准BOM编辑验证

    /// <summary>
    /// Header checks run in a fixed order, so only the first problem among code, name, product,
    /// quantity and fixed time is reported.
    /// </summary>
    public class StandardBomValidator : ValidatorBase
    {
        public override List<ValidationResult> Validate(object target)
        {
            var model = target as StandardBomEditRequest;
            if(model==null)return null;
            List<ValidationResult> results = new List<ValidationResult>();

            if (string.IsNullOrEmpty(model.BomCode))
                return results.AddError("BOM编号不能为空！", -1, "bomcode");
            if (string.IsNullOrEmpty(model.BomName))
                return results.AddError("BOM名称不能为空！", default(GridIDList), -1, "bomname");
            if (model.PID < 1)
                return results.AddError("产成品未选择！", default(GridIDList), -1, "pid");
            if (model.Qty < 1)
                return results.AddError("产成品数量不能小于1", default(GridIDList), -1, "qty");
            if (model.FixedTime < 0)
                return results.AddError("定额工时不能小于0", default(GridIDList), -1, "fixedtime");
            // Success is signalled by null rather than an empty list, the same value returned for
            // a target of another type.
            return null;
        }
    }

    public class StandardBomDetailValidator : ValidatorBase
    {
        public override List<ValidationResult> Validate(object target)
        {
            var entity = target as StandardBomEditRequest;
            if (entity == null) return null;

            // A missing or empty detail list fails before any line is inspected, with row -1 and
            // the usercode field key.
            if (entity.Details == null || entity.Details.Count < 1)
                return new List<ValidationResult>().AddError("请选择BOM物料", default(GridIDList), -1, "usercode");

            foreach (var model in entity.Details)
            {
                // __RowIndex is zero-based, so the line at index 0 is reported as row 1.
                int row = model.__RowIndex + 1;
                List<ValidationResult> results = new List<ValidationResult>();

                if (model.PID < 1)
                    return results.AddError(
                        string.Format("BOM物料表体中第{0}行物料编号没有填写",
                            row), default(GridIDList), row, "usercode");
                if (model.PID < 1)
                    return results.AddError(
                        string.Format("BOM物料表体中第{0}行物料名称没有填写",
                            row), default(GridIDList), row, "fullname");
                if (model.Qty < 1)
                    return results.AddError(
                        string.Format("BOM物料表体中第{0}行数量没有填写",
                           row), default(GridIDList), row, "qty");

                if (model.LossRate < 0)
                    return results.AddError(
                         string.Format("BOM物料表体中第{0}行损耗率没有填写或小于0",
                            row), default(GridIDList), row, "lossrate");

                // Expected consumption must be at least the quantity: Qty 10 with RequireQty 9
                // fails here, while RequireQty 10 passes.
                if (model.RequireQty < model.Qty)
                    return results.AddError(
                        string.Format("BOM物料表体中第{0}行 预计耗用量 必需 大于或等  数量",
                            row), default(GridIDList), row, "requireqty");
            }
            return null;
        }
    }



    #endregion
}
