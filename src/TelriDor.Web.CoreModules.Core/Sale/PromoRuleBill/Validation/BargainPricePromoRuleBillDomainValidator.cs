/*
 * Checks a bargain-price promo rule bill before it is saved. The constructor stores the database
 * context and the bill entity, and builds a CommonDomainValidator on that same context.
 * ProcessValidation runs the header check and then the detail check. The header check first runs
 * the shared account validation. It then looks in Bas_PromoRule for any other row with the bill's
 * code and throws BillHandleResultException if one is found.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Sale.PromoRuleBill.Domain;
using System.Text;

namespace TelriDor.Web.CoreModules.Core.Sale.PromoRuleBill.Validation
{
	public class BargainPricePromoRuleBillDomainValidator : IBargainPricePromoRuleBillDomainValidator, IDomainValidator
	{
		protected IDbContext DbContext { get; set; }

		protected BargainPricePromoRuleBillEntity PromoRuleBillEntity { get; set; }

		protected CommonDomainValidator ValidatorUtil { get; set; }

		public BargainPricePromoRuleBillDomainValidator( IDbContext dbContext, BargainPricePromoRuleBillEntity promoRuleBillEntity )
		{
			DbContext = dbContext;
			PromoRuleBillEntity = promoRuleBillEntity;
			ValidatorUtil = new CommonDomainValidator( dbContext );
		}

		public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
		{
			CheckBillIndex(IsCruxDataModify);
			CheckBillDetails(IsCruxDataModify, IsPreSaveCheck);
		}

		public void CheckBillIndex(bool IsCruxDataModify)
		{
			ValidatorUtil.CheckValidateAccount();

			var sqlBuilder = new StringBuilder( 100 );
			sqlBuilder.Append( "SELECT 1 FROM Bas_PromoRule WHERE BillCode = @billcode" );
			// A positive ID excludes the bill's own row. If bill 12 is saved again with code X,
			// row 12 is ignored, and the save fails only if another row has X. A bill with ID 0
			// must match no row at all.
			if (PromoRuleBillEntity.ID > 0)
			{
				sqlBuilder.Append( " AND ID <> @ID" );
			}

			// The query runs in the context's current transaction, so rows written earlier in that
			// transaction count as taken codes.
			var existingBillCode = DbContext.QueryFirstOrDefault( sqlBuilder.ToString(), new
			{
				ID = PromoRuleBillEntity.ID,
				billcode = PromoRuleBillEntity.BillCode
			}, DbContext.Transaction );
			BillHandleResultException.ThrowError( existingBillCode != null, $"系统数据库中已经存在与 [ {PromoRuleBillEntity.BillCode} ] 相同编号的单据，不允许保存" );
		}

		public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
		{
			CheckCommonDetails();
		}

		private void CheckCommonDetails()
		{
		}

		public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
		{
		}

		public void BeforeSaveIndexValidate()
		{
		}

		/// <summary>
		/// Runs the full check, passing true for IsCruxDataModify and false for IsPreSaveCheck.
		/// </summary>
		public void PassProcessValidation()
		{
			ProcessValidation(true, false);
		}
	}
}
