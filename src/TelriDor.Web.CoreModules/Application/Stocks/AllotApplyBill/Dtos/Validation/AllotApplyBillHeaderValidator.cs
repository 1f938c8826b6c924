/*
 * Checks the header of an allot apply bill by running the injected validators in a fixed order:
 * StypeValidator, EtypeValidator, DtypeValidator, then StockValidator for the outgoing and
 * incoming stock. The first failing result list is returned at once, so later checks don't run.
 * After that, it rejects a bill whose out and in stock IDs are equal.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.FrameWorks.Runtime.Validation;

namespace TelriDor.Web.CoreModules.Application.Stocks.AllotApplyBill.Dtos.Validation
{
	/// <summary>
	/// 调拨申请单
	/// </summary>
	public class AllotApplyBillHeaderValidator : ValidatorBase
	{	
		/// <summary>
		/// 业务类型验证器
		/// </summary>
		public IBillStypeValidator StypeValidator { get; set; }
		/// <summary>
		/// 经手人验证器	
		/// </summary>
		public IBillETypeValidator EtypeValidator { get; set; }
		/// <summary>
		/// 单据类型验证器
		/// </summary>
		public IBillDTypeValidator DtypeValidator { get; set; }
		/// <summary>
		/// 往来单位验证器
		/// </summary>
		public IBillBTypeValidator BtypeValidator { get; set; }
		/// <summary>
		/// 仓库类型验证器
		/// </summary>
		public IBillStockValidator StockValidator { get; set; }
		
		/// <summary>
		/// 调拨申请单头部信息验证
		/// </summary>
		/// <param name="target">验证对象</param>
		/// <returns>验证错误</returns>
		public override List<ValidationResult> Validate(object target)
		{
			// A null target or one of another type gives null, which is the same value as a
			// passing bill.
			var allotApplyBillInput = target as AllotApplyBillInput;
			if (allotApplyBillInput == null)
			{
				return null;
			}
			
			// The string argument, such as "sid", is the field key that the errors are tied to.
			var result = StypeValidator.Validate(allotApplyBillInput.SID, allotApplyBillInput.SFullName, "sid");
			if (result.HasError()) return result;
			
			result = EtypeValidator.Validate(allotApplyBillInput.EID, -1, allotApplyBillInput.EFullName, "eid", "经手人");
			if (result.HasError()) return result;

			result = DtypeValidator.Validate(allotApplyBillInput.DID, allotApplyBillInput.DFullName, "did");
			if (result.HasError()) return result;
			
			// Both stock checks pass the same SID and BillType and differ only in ID, name, field
			// key and label.
			result = StockValidator.Validate(allotApplyBillInput.KOutID, allotApplyBillInput.SID, -1, allotApplyBillInput.KOutFullName, "koutid", "出库仓库",allotApplyBillInput.BillType);
			if (result.HasError()) return result;
			
			result = StockValidator.Validate(allotApplyBillInput.KInID, allotApplyBillInput.SID, -1, allotApplyBillInput.KInFullName, "kinid", "入库仓库",allotApplyBillInput.BillType);
			if (result.HasError()) return result;
			// For example, KOutID 5 and KInID 5 give one error under "koutid".
			if (allotApplyBillInput.KOutID == allotApplyBillInput.KInID)
			{
				return new List<ValidationResult>().AddError("出库仓库和入库仓库不能相同", "koutid");
			}
			return null;
		}
	}
}
