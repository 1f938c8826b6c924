/*
 * Checks a purchase QC reject bill before it is saved. The constructor keeps the database context
 * and the bill, and builds a common validator on the same context. ProcessValidation runs the
 * index checks (account, duplicate bill code by user settings, business date), then compares each
 * detail line with its QC fail record in the database, then the end and pre-save hooks. Errors are
 * raised through BillHandleResultException.ThrowError. The explicit IDomainValidator members and
 * PassProcessValidation throw NotSupportedException, so callers must use the public methods on
 * this class.
 */
using System;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Repository.Entitys;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyQCRejectBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.Models;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Application.Domain.Buy.BuyQCRejectBill.Validation
{
	internal class BuyQCRejectBillDomainValidator : IBuyQCRejectBillDomainValidator, IDomainValidator
	{
		#region Property

		protected IDbContext IDbContext { get; set; }

		/// <summary>
		/// The bill being checked; its Details list must not be null, because CheckBillDetails
		/// calls Select on it directly.
		/// </summary>
		protected BuyQCRejectBillEntity BuyQCRejectBillEntity { get; set; }

		/// <summary>
		/// 通用校验器对象
		/// </summary>
		protected CommonDomainValidator ValidatorUtil { get; set; }

		#endregion

		#region Constructor
		/// <summary>
		/// 构造函数
		/// </summary>
		public BuyQCRejectBillDomainValidator(IDbContext dbContext, BuyQCRejectBillEntity buyPQSendBillEntity)
		{
			this.IDbContext = dbContext;
			this.BuyQCRejectBillEntity = buyPQSendBillEntity;
			// Shares the same dbContext, so the code and date checks read through the same
			// connection as the detail query.
			this.ValidatorUtil = new CommonDomainValidator(dbContext);
		}
		#endregion

		#region ProcessValidation

		public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
		{
			//单据索引信息的验证
			this.CheckBillIndex(IsCruxDataModify);

			//单据明细资料的验证
			this.CheckBillDetails(IsCruxDataModify, false);

			//单据的结尾处理
			this.CheckBillEnd(true, true);
			this.BeforeSaveIndexValidate();
		}


		/// <summary>
		/// 单据索引信息的校验
		/// </summary>
		public void CheckBillIndex(bool IsCruxDataModify)
		{
			//验证用户的有效性
			this.ValidatorUtil.CheckValidateAccount();

			//判断是否要检查单据编号重复
			if (!UserConfigSetting.BillCodeAllowRepeat)                                               //不允许编号重复
			{
				// The code check runs only when repeats are not allowed: with alerts on, manual
				// numbering uses CheckBillCode and automatic numbering uses
				// CheckBillCodeWithConfirm; with alerts off, CheckBillCodeWithAuto is used.
				if (UserConfigSetting.AlertBillCodeRepeat)                                              //发生重复是否提示            
				{
					if (!UserConfigSetting.IfBillCode)                                                   //系统是否选择自动编号
					{
						this.ValidatorUtil.CheckBillCode(BuyQCRejectBillEntity.BillType, this.BuyQCRejectBillEntity.BillCode, this.BuyQCRejectBillEntity.BillNumberID);
					}
					else//自动编号单据校验编号是否重复
					{
						this.ValidatorUtil.CheckBillCodeWithConfirm(BuyQCRejectBillEntity.BillType, this.BuyQCRejectBillEntity.BillCode, this.BuyQCRejectBillEntity.BillNumberID);
					}
				}
				else if (!UserConfigSetting.AlertBillCodeRepeat)                                        //发生重复是否提示
				{

					this.ValidatorUtil.CheckBillCodeWithAuto(BuyQCRejectBillEntity.BillType, this.BuyQCRejectBillEntity.BillCode, this.BuyQCRejectBillEntity.BillNumberID);

				}
			}
			// 单据业务日期是否可修改 若为草稿单据用草稿单据的录入日期判断，若是非草稿单独用非草稿单据的最后一个月度开启日，与会计期间开关判断
			this.ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(this.BuyQCRejectBillEntity.SID, false, BuyQCRejectBillEntity.BillDate, BuyQCRejectBillEntity.Draft, this.BuyQCRejectBillEntity.BillType, 0);
		}

		public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
		{
			// Each of the three distinct sets filters the query on its own, so rows may mix values
			// from different lines; the exact match of all three is checked later through the
			// composite key.
			var fromBillNumberIDs = BuyQCRejectBillEntity.Details.Select(a => a.FromBillNumberID).Distinct();
			var fromBillTypes = BuyQCRejectBillEntity.Details.Select(a => (int)a.FromBillType).Distinct();
			var fromFailBillIDs = BuyQCRejectBillEntity.Details.Select(a => a.FromFailBillID).Distinct();

			var db = this.IDbContext.Queryable<Bill_BuyQCFailBill>().Where(a => fromBillNumberIDs.Contains(a.BillNumberId) && fromBillTypes.Contains(a.BillType) && fromFailBillIDs.Contains((long)a.ID));
			// Builds a lookup keyed by source bill, type and fail record; for example, bill 1001,
			// type 5 and fail record 7 give the key "1001_5_7".
			var ToBillconfigDic = db.Select(a => new { FromBillNumberID = a.BillNumberId, FromBillType = a.BillType, FromFailBillID = a.ID, a.Qty }).ToList().ToLookup(a => string.Format("{0}_{1}_{2}", a.FromBillNumberID, a.FromBillType, a.FromFailBillID));

			foreach (var item in BuyQCRejectBillEntity.Details)
			{
				// FromBillType is cast to int so the key text matches the integer BillType read
				// from the database.
				var ToBillconfigs = ToBillconfigDic[string.Format("{0}_{1}_{2}", item.FromBillNumberID, (int)item.FromBillType, item.FromFailBillID)];
				//判错
				if (ToBillconfigs == null || ToBillconfigs.Count() <= 0)
				{
					// Rows are shown starting at one, so __RowIndex 0 is reported as row 1.
					BillHandleResultException.ThrowError(string.Format("单据第 [{0}] 行商品引用的采购质检记录已被删除或修改，请确认后重试！", item.__RowIndex + 1));
				}

				// Uses the first matching fail record and compares quantities as decimals, so 10
				// and 10.00 count as equal; FloatQty is not compared.
				if (item.Qty != ToBillconfigs.FirstOrDefault().Qty)
				{
					BillHandleResultException.ThrowError(string.Format("单据第 [{0}] 行商品数量与采购质检记录数量不相等不能保存，请确认后重试！", item.__RowIndex + 1));
				}
			}
		}

		/// <summary>
		/// 单据的结尾验证
		/// </summary>
		public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
		{

		}

		/// <summary>
		/// 索引保存前最终的验证
		/// </summary>
		public void BeforeSaveIndexValidate()
		{
		}
		#endregion

		/// <summary>
		/// Calls made through an IDomainValidator reference reach these members and throw
		/// NotSupportedException.
		/// </summary>
		void IDomainValidator.CheckBillIndex(bool IsCruxDataModify)
		{
			throw new NotSupportedException();
		}

		void IDomainValidator.CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
		{
			throw new NotSupportedException();
		}

		void IDomainValidator.CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
		{
			throw new NotSupportedException();
		}

		void IDomainValidator.BeforeSaveIndexValidate()
		{
			throw new NotSupportedException();
		}

		public void PassProcessValidation()
		{
			throw new NotSupportedException();
		}
	}
}
