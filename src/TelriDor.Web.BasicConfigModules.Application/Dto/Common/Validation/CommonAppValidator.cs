/*
 * Static checks for one row of a document, each returning the list built by AddError when the row
 * fails, or null when it passes or the check is switched off. The UserConfigSetting flags decide
 * whether a check runs. The product tables decide whether it applies to the given pid. CheckUnit,
 * CheckGoodsNumber and CheckFreeItem each create and dispose their own context from the factory.
 * CheckGoodsNumberN runs on a context the caller already holds. Callers must treat null as
 * success, since no method returns an empty list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Config;
using TelriDor.DbConnection;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Common.Validation
{
    /// <summary>
    /// 商品规则验证
    /// </summary>
    public class CommonAppValidator
    {

        /// <summary>
        /// 检查单位是否存在
        /// </summary>
        /// <param name="dbConnect"></param>
        /// <param name="pid"></param>
        /// <param name="uid"></param>
        /// <param name="rowindex"></param>
        /// <param name="name"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        public static List<ValidationResult> CheckUnit(IDbContextFactory dbConnect, int pid,int uid, int rowindex, string name, string field)
        {
            // The list is only filled on failure; a passing row returns null instead of this empty
            // list.
            var results = new List<ValidationResult>();
            using (var dbContext = dbConnect.Create())
            {
                // A uid or pid of zero or less skips the lookup, so a row with no unit or product
                // chosen passes.
                if (uid > 0 && pid > 0)
                {
                    // "TOP 1 1" yields a row only when this unit is registered for the product; no
                    // match gives null.
                    var u = dbContext.QueryFirstOrDefault("SELECT TOP 1 1 FROM dbo.Bas_PType_Unit_Assist WHERE pid = @pid AND UID = @uid ", new { pid, uid });
                    if (u == null)
                    {
                        return results.AddError(
                        $"单据第{rowindex}商品 [{name}] 的单位不存在，请确认后重试！",
                       rowindex, field);
                    }
                }              
            }
            // Reached both when the unit exists and when the check was skipped.
            return null;
        }

        /// <summary>
        /// 检查货号是否匹配
        /// </summary>
        /// <param name="dbConnect"></param>
        /// <param name="pid"></param>
        /// <param name="goodsnumber"></param>
        /// <param name="rowindex"></param>
        /// <param name="name"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        public static List<ValidationResult> CheckGoodsNumber(IDbContextFactory dbConnect, int pid, string goodsnumber, int rowindex, string name, string field)
        {
            var results = new List<ValidationResult>();
            using (var dbContext = dbConnect.Create())
            {
                // 检查是否使用货号和笔数
                if (UserConfigSetting.IfUseGoodsNumber && pid > 0)
                {
                    // The product's own IfUseGoodsNum flag is only looked up when the global
                    // goods-number setting is on.
                    var ifUseGoodsNumber = dbContext.QueryFirstOrDefault("SELECT TOP 1 1 FROM dbo.bas_PType WHERE pid = @pid AND IfUseGoodsNum = 1", new { pid });
                    // Fails when the product uses goods numbers and either none was given or
                    // Costing is 0 or 3. For example, with Costing 3 and goodsnumber "A1", the row
                    // still fails.
                    if (ifUseGoodsNumber != null && (string.IsNullOrEmpty(goodsnumber) || UserConfigSetting.Costing == 0 || UserConfigSetting.Costing == 3))
                    {
                        return results.AddError(
                             $"该商品采用批号管理，请双击“批号”选择批号信息！",
                            rowindex, field);
                    }                       
                }
            }
            // Null also covers the case where the product does not use goods numbers.
            return null;
        }


        /// <summary>
        /// 检查货号是否匹配NEW
        /// </summary>
        /// <param name="dbConnect"></param>
        /// <param name="pid"></param>
        /// <param name="goodsnumber"></param>
        /// <param name="rowindex"></param>
        /// <param name="name"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        public static List<ValidationResult> CheckGoodsNumberN(IDbContext dbConnect, int pid, string goodsnumber, int rowindex, string name, string field)
        {
            // Same rule as CheckGoodsNumber, but it neither creates nor disposes a context, so the
            // caller owns the connection's lifetime.
            var results = new List<ValidationResult>();           
            // 检查是否使用货号和笔数
            if (UserConfigSetting.IfUseGoodsNumber && pid > 0)
            {
                var ifUseGoodsNumber = dbConnect.QueryFirstOrDefault("SELECT TOP 1 1 FROM dbo.bas_PType WHERE pid = @pid AND IfUseGoodsNum = 1", new { pid });
                if (ifUseGoodsNumber != null && (string.IsNullOrEmpty(goodsnumber) || UserConfigSetting.Costing == 0 || UserConfigSetting.Costing == 3))
                {
                    return results.AddError(
                         $"该商品采用批号管理，请双击“批号”选择批号信息！",
                        rowindex, field);
                }
            }
           
            return null;
        }

        /// <summary>
        /// 检查自由项是否填写
        /// </summary>
        /// <param name="dbConnect"></param>
        /// <param name="pid"></param>
        /// <param name="itemid"></param>
        /// <param name="rowindex"></param>
        /// <param name="name"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        public static List<ValidationResult> CheckFreeItem(IDbContextFactory dbConnect, int pid, int itemid, int rowindex, string name, string field)
        {
            var results = new List<ValidationResult>();
            using (var dbContext = dbConnect.Create())
            {
                // 检查是否使用自由项
                if (UserConfigSetting.IsFreeItem && pid > 0)
                {
                    // A product counts as free-item managed when its ItemTypeid is greater than
                    // zero.
                    var ifUseFreeItem = dbContext.QueryFirstOrDefault("SELECT TOP 1 1 FROM dbo.bas_PType WHERE pid = @pid AND ItemTypeid > 0", new { pid });
                    // Only itemid 0 counts as missing; any other value, negative included, passes.
                    if (ifUseFreeItem != null && itemid == 0)
                    {
                        return results.AddError(
                               $"单据第{rowindex}商品 [{name}] 属于自由项管理，请填写自由项信息！",
                              rowindex, field);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 检查单据保质期是否有效
        /// </summary>
        /// <param name="validate"></param>
        /// <param name="rowindex"></param>
        /// <param name="name"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        public static List<ValidationResult> CheckPtypeValidate(string validate, int rowindex, string name, string field)
        {
            // The expiry check runs only while InvalidGoodsForbidSale is off; when it is on, this
            // method always returns null.
            if (!UserConfigSetting.InvalidGoodsForbidSale)
            {
                // 检查是否使用保质期
                if (UserConfigSetting.IfUseValidDate && !string.IsNullOrEmpty(validate))
                {
                    var results = new List<ValidationResult>();
                    // A string that does not parse leaves expDate at DateTime.MinValue, which is
                    // before today, so it is reported as expired.
                    DateTime.TryParse(validate, out DateTime expDate);
                    // Compared with today's date at midnight: an expiry of today passes, yesterday
                    // fails.
                    if (expDate < DateTime.Now.Date)
                    {
                        // The error is located on the fixed field "usercode", not on the field
                        // argument.
                        return results.AddError(
                               $"单据第{rowindex}行商品 [{name}] 已超过有效期{validate}，不能销售！",
                              rowindex, "usercode");

                    }
                }
            }
            return null;
        }
    }
}
