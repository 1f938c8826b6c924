/*
 * Validates price bills before they are stored, using one validator for date order on complex
 * price-rule bills, one for the price table header and one for its detail rows. Each validator
 * casts the target to its DTO and returns null if the cast fails. Each also returns null when all
 * checks pass. A failure is never returned as a ValidationResult; it is thrown as a BasicException
 * whose text names the problem. Checks run in a fixed order and stop at the first failure, so only
 * one error reaches the caller. The header validator wraps whatever it throws in a plain Exception
 * with a fixed prefix.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using Galbenia;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;

using TelriDor.Web.BasicConfigModules.Domain;
using TelriDor.Web.BasicConfigModules.Domain.Model.PriceInfo;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.PriceInfo.Validation
{
    public class ComplexRuleForPriceBillDtoValidator : BasicValidator
    {
        public ComplexRuleForPriceBillDtoValidator(TelriDor.DbConnection.IDbContextFactory dbConnectionFactory)
            : base(dbConnectionFactory)
        {

        }
        public override List<ValidationResult> Validate(object target)
        {
            ComplexRuleForPriceBillDto dto = target as ComplexRuleForPriceBillDto;
            if (dto == null)
            {
                return null;
            }
            // Both dates must be present for the order check, so if either is empty the bill
            // passes unchecked. Convert.ToDateTime parses with the current culture, so the same
            // text can read differently under another locale.
            if (!string.IsNullOrEmpty(dto.StartDate) && !string.IsNullOrEmpty(dto.EndDate))
            {
                // Equal start and end dates pass, since only a strictly later start is rejected.
                if (Convert.ToDateTime(dto.StartDate) > Convert.ToDateTime(dto.EndDate))
                {
                    throw new BasicException("生效日期不能在失效日期之后");
                }
            }
            return null;
        }
    }
    public class PriceBillDetailValidator : BasicValidator
    {
        public PriceBillDetailValidator(TelriDor.DbConnection.IDbContextFactory dbConnectionFactory)
            : base(dbConnectionFactory)
        {

        }

        public override List<ValidationResult> Validate(object target)
        {
            PriceBillDto dto = target as PriceBillDto;
            if (dto == null)
            {
                return null;
            }
            // Rejects an empty list before the loop, so the row checks below never see a bill
            // without lines.
            if (dto.Details == null || dto.Details.Count == 0)
            {
                throw new BasicException("价格明细信息不能为空!");
            }

            // Rows are counted from 0, and the messages add 1, so the first row is reported as row
            // 1.
            int rowIndex = 0;
            foreach (var row in dto.Details)
            {
                if (string.IsNullOrEmpty(row.usercode))
                {
                    throw new BasicException( string.Format("第{0}行数据的商品编号不能为空！",rowIndex+1));
                }
                if (string.IsNullOrEmpty(row.fullname))
                {
                    throw new BasicException(string.Format("第{0}行数据的商品名称不能为空！", rowIndex + 1));
                }                
                if (string.IsNullOrEmpty(row.price.ToString()) && row.pricestyle == 0)
                {
                    throw new BasicException(string.Format("第{0}行数据的单价不能为空！", rowIndex + 1));
                }
                if (string.IsNullOrEmpty(row.DiscountPrice.ToString()) && Convert.ToBoolean(dto.IsDiscount) &&row.pricestyle == 1)
                {
                    throw new BasicException(string.Format("第{0}行数据的折后单价不能为空！", rowIndex + 1));
                }
                if (string.IsNullOrEmpty(row.TaxPrice.ToString()) && Convert.ToBoolean(dto.IsRate) && row.pricestyle == 2)
                {
                    throw new BasicException(string.Format("第{0}行数据的含税单价不能为空！", rowIndex + 1));
                }
                // Only an explicit 0 fails here. A null Muid compares unequal to 0 and passes.
                if (row.Muid == 0 && Convert.ToBoolean(dto.IsUnitPrice))
                {
                    throw new BasicException(string.Format("第{0}行数据的报价计量单位不能为空！", rowIndex + 1));
                }
                if (string.IsNullOrEmpty(row.Discount.ToString()) && Convert.ToBoolean(dto.IsDiscount))
                {
                    throw new BasicException(string.Format("第{0}行数据的扣率不能为空！", rowIndex + 1));
                }
                if (string.IsNullOrEmpty(row.Tax.ToString()) && Convert.ToBoolean(dto.IsRate))
                {
                    throw new BasicException(string.Format("第{0}行数据的税率不能为空！", rowIndex + 1));
                }              
                // Applies to every row regardless of pricestyle, so even rows priced by discount
                // or tax price need a positive price.
                if (row.price <= 0)
                {
                    throw new BasicException(string.Format("第{0}行数据的单价不能小于等于0！", rowIndex + 1));
                }
                if (string.IsNullOrEmpty(row.pricestyle.ToString()))
                {
                    throw new BasicException(string.Format("第{0}行数据的报价方式不能为空！", rowIndex + 1));
                }
                // Upper limit of ten integer digits and four decimals. With pricestyle 0 and
                // IsDiscount false, a price of 10000000000 fails while 9999999999.9999 passes.
                if (row.price > 9999999999.9999M && !Convert.ToBoolean(dto.IsDiscount) && row.pricestyle == 0 )
                {
                    throw new BasicException(string.Format("第{0}行数据的单价太大不能为保存！", rowIndex + 1));
                }
                // Applies the same limit to DiscountPrice, only on pricestyle 1 rows and only
                // while IsDiscount is false.
                if (row.DiscountPrice > 9999999999.9999M && !Convert.ToBoolean(dto.IsDiscount) && row.pricestyle == 1)
                {
                    throw new BasicException(string.Format("第{0}行数据的折后单价太大不能为保存！", rowIndex + 1));
                }

                // Applies the same limit to TaxPrice, only on pricestyle 2 rows and only while
                // IsRate is false.
                if (row.TaxPrice > 9999999999.9999M && !Convert.ToBoolean(dto.IsRate) && row.pricestyle == 2)
                {
                    throw new BasicException(string.Format("第{0}行数据的含税单价太大不能为保存！", rowIndex + 1));
                }
                rowIndex++;
            }
            return null;
        }
    }

    public class PriceBillHeaderValidator : BasicValidator
    {
        public PriceBillHeaderValidator(TelriDor.DbConnection.IDbContextFactory dbConnectionFactory)
            : base(dbConnectionFactory)
        {

        }
        public override List<ValidationResult> Validate(object target)
        {
            PriceBillDto dto = target as PriceBillDto;
            if (dto == null)
            {
                return null;
            }

            // Any failure, including a BasicException thrown below, leaves as a plain Exception
            // with a prefix on its message. Callers catching BasicException therefore do not see
            // these errors.
            try
            {
                if (string.IsNullOrEmpty(dto.Pricedatacode))
                {
                    throw new BasicException("价格表编号不能为空！");
                }
                if (string.IsNullOrEmpty(dto.Pricedataname))
                {
                    throw new BasicException("价格表名称不能为空！");
                }
                // Only the empty string is refused here, so a null Sids passes this check.
                if (dto.Sids == "")
                {
                    throw new BasicException("适用分支机构不能为空！");
                }
                if (dto.Details.Count == 0)
                {
                    throw new BasicException("价格明细不能为空！");
                }
                return null;
            }
            catch (Exception ex)
            {
                throw new Exception("价格表校验过程：" + ex.Message);
            }            
        }
    }
}
