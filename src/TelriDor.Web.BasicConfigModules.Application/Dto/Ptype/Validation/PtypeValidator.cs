/*
 * Validates a product save request (SavePtypeInput). Validate runs five checks in a fixed order:
 * required fields and settings, the existing record, the unit rows, barcode overlap, and opening
 * stock for service products. The first BasicException stops the run and becomes the only
 * validation error. Any other exception is rethrown wrapped. The checks that touch the database
 * each open their own context and rebind _ptypeRepository to it, so that field is only valid
 * inside the method that set it.
 */
namespace TelriDor.Web.BasicConfigModules.Application.Dto.Ptype.Validation
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using TelriDor;
    using TelriDor.DbConnection;
    using TelriDor.Web.BasicConfigModules.Domain;
    using TelriDor.Web.BasicConfigModules.Domain.Model.Ptype;
    using TelriDor.Web.BasicConfigModules.Domain.Repositories;
    using TelriDor.Web.BasicConfigModules.Domain.Repositories.Ptype;
    using TelriDor.Web.FrameWorks.Runtime.Validation;
    using TelriDor.Web.BasicConfigModules.Domain.Services.Ptype;
    using JalviTec.ORM;
    using TelriDor.DbConnection;
    using TelriDor.Web.Core;
    using TelriDor.Web.FrameWorks.Runtime;
    using TelriDor.Web.Logger;

    /// <summary>
    /// 商品数据验证
    /// </summary>
    public class PtypeValidator : BasicValidator
    {
        /// <summary>
        /// 商品仓储
        /// </summary>
        private IPtypeRepository _ptypeRepository;

        /// <summary>
        /// The factory from the base class is used by each check that needs its own database
        /// context.
        /// </summary>
        public PtypeValidator(IDbContextFactory dbConnectionFactory) : base(dbConnectionFactory)
        {
            
        }

        /// <summary>
        /// 字段验证
        /// </summary>
        /// <param name="dto"></param>
        protected void CheckRequiredOptions(SavePtypeInput dto)
        {
            // Field checks run in a fixed order and the first failure throws, so one message is
            // reported even when several fields are wrong.
            using (IDbContext dbContext = _dbConnectionFactory.Create())
            {
                _ptypeRepository = new PtypeRepository(dbContext);
                if (dto.FullName.IsNullOrEmpty()) { throw new BasicException("名称不能为空!"); }
                if (dto.UserCode.IsNullOrEmpty()) { throw new BasicException("编号不能为空!"); }
                if (dto.UserCode == "0") { throw new BasicException("与系统商品编号重复，不能输入这样的商品编号！"); }                
                if (dto.FullName == "全部商品") { throw new BasicException("与系统商品名称重复，不能输入这样的商品名称！"); }
                // The duplicate lookup excludes the record's own Id, so re-saving a product under
                // its current name passes. A duplicate name is allowed only when the EqualProName
                // setting is on.
                if (_ptypeRepository.FirstOrDefault(t => t.Id != dto.Id && t.FullName == dto.FullName) != null && !Web.Config.UserConfigSetting.EqualProName)
                {
                    throw new BasicException("系统内已有相同名称的商品记录，当前不支持商品名称重名！\n\n您可以进入【系统配置】->【高级配置】->【其他配置】中勾选");
                }
                // Unit ids must be positive only in multi-unit (DoubleUnit) mode; 0 or a negative
                // id means no unit was chosen.
                if (Web.Config.UserConfigSetting.DoubleUnit)
                {
                    if (dto.BaseUnitId <= 0) { throw new BasicException("请选择基本计量单位！"); }
                    if (dto.StockUnitId <= 0) { throw new BasicException("请选择存货默认单位！"); }
                    if (dto.SaleUnitId <= 0) { throw new BasicException("请选择采购默认单位！"); }
                    if (dto.BuyUnitId <= 0) { throw new BasicException("请选择采购默认单位!"); }
                }
                // The && binds tighter than ||, so with barcodes enabled this fails when no
                // EntryCodes value has a Codes list, or when there are entries but none has a UId
                // other than -1. When IfUseEntryCode is false, neither half can fail.
                if (dto.IfUseEntryCode && dto.EntryCodes.Values.FirstOrDefault(item => item != null && item.Codes != null) == null || dto.IfUseEntryCode && dto.EntryCodes.Count > 0 && !dto.EntryCodes.Values.Any(t => t != null && t.UId!=-1))
                {
                    throw new BasicException(Config.UserConfigSetting.DoubleUnit ? "勾选了“启用条码”，至少要填写一个条码！" : "商品条码为空！");
                }
                // Bid values 1, 2 and 3 are rejected as top-level nodes; 0 and 4 and above pass.
                if (dto.Bid >= 1 && dto.Bid <= 3)
                {
                    throw new BasicException("供应商不允许选取顶层节点，请重新选择！");
                }
                // Validdays of 0 skips the check. For example, Validdays 30 with Usefullifeday 30
                // fails, and Validdays 29 passes.
                if (dto.Validdays != 0 && dto.Validdays >= dto.Usefullifeday)
                {
                    throw new BasicException("近效期必须小于有效期!");
                }
                if(Web.Config.UserConfigSetting.UseAtypeFrom && dto.ITID <= 0)
                {
                    throw new BasicException("存货类型不能为空!");
                }               


            }
        }

        /// <summary>
        /// 多单位验证
        /// </summary>
        /// <param name="dto"></param>
        protected void CheckPTypeUnit(SavePtypeInput dto)
        {
            // Outside multi-unit mode only the first unit row is checked, and only when its
            // MinBuyQty is set.
            if (!Web.Config.UserConfigSetting.DoubleUnit)
            {
                if (dto.Units != null && dto.Units.Count > 0 && dto.Units[0].MinBuyQty != null && dto.Units[0].MinBuyQty <= 0)
                {
                    // This throws Exception, not BasicException, so Validate rethrows it wrapped
                    // instead of returning it as a validation error.
                    throw new Exception("最低采购量必须大于0!");
                }
                return;
            }
            // Row numbers in the messages are __rowIndex + 1, so row index 0 is reported as row 1.
            foreach (var item in dto.Units)
            {
                if (item.UserCode.IsNullOrEmpty() || item.FullName.IsNullOrEmpty())
                {
                    throw new BasicException("多单位第" + (item.__rowIndex + 1) + "行编号或名称未填写!");
                }
                // A missing rate is an error only for RateType 0.
                if (item.UnitRate == null && item.RateType == 0)
                {
                    throw new BasicException("多单位第" + (item.__rowIndex + 1) + "行换算率未填写!");
                }
                // A rate of 0 passes only for RateType 1 and negative rates always fail: RateType
                // 1 with 0 passes, RateType 0 with 0 fails, and any type with -1 fails.
                if (item.UnitRate <= 0 && item.UnitRate != null && !(item.RateType == 1 && item.UnitRate == 0))
                {
                    throw new BasicException("多单位第" + (item.__rowIndex + 1) + "行换算率必须大于等于0!");
                }
                //商品多单位不能添加相同单位，
                var same = dto.Units.FirstOrDefault(n => n.UId == item.UId && n.__rowIndex != item.__rowIndex);
                // Two rows with the same UId clash; the row's own entry is excluded by comparing
                // __rowIndex.
                if (same != null)
                {
                    throw new BasicException("多单位第" + (item.__rowIndex + 1) + "行与第" + (same.__rowIndex + 1) + "行重复!");
                }
                if (item.MinBuyQty != null && item.MinBuyQty <= 0)
                {
                    throw new BasicException("多单位第" + (item.__rowIndex + 1) + "行最低采购量必须大于0!");
                }
            }
        }

        /// <summary>
        /// 多条码验证
        /// </summary>
        /// <param name="dto"></param>
        protected void CheckEntryCodeRepeated(SavePtypeInput dto)
        {
            // EntryCodes is keyed by the unit UId as a string. Every key with codes is compared
            // against every other key with codes, so each pair is checked in both directions.
            if (!dto.IfUseEntryCode) { return; }
            foreach (var item in dto.EntryCodes.Where(item => item.Value != null && item.Value.Codes != null && item.Value.Codes.Count > 0))
            {
                foreach (var entry in dto.EntryCodes.Where(n => n.Key != item.Key && n.Value != null && n.Value.Codes != null && n.Value.Codes.Count > 0))
                {
                    // The join uppercases both sides, so "abc" and "ABC" count as the same
                    // barcode. The original spellings from the outer list are kept for the
                    // message.
                    var result = item.Value.Codes.Join(entry.Value.Codes, outer => outer.ToUpper(), inner => inner.ToUpper(), (outer, inner) => outer);
                    if (result != null && result.Count() > 0)
                    {
                          var unit1 = dto.Units.FirstOrDefault(i => i.UId.ToString() == item.Key)?.FullName;
                          var unit2 = dto.Units.FirstOrDefault(i => i.UId.ToString() == entry.Key)?.FullName;
                          if (unit1.IsNullOrEmpty()) { unit1 = string.Empty; }
                          // unit2 turns into a fixed multi-unit marker when the other key matches
                          // a named unit row, and into an empty string otherwise.
                          unit2 = unit2.IsNullOrEmpty() ? string.Empty : "多单位处";
                          throw new BasicException("您所录入的多条码【" + String.Join(",", result) + "】与商品"+ unit2 + "条码重复!");
                    }
                }
            }
        }

        /// <summary>
        /// 基本信息验证
        /// </summary>
        /// <param name="dto"></param>
        protected void BaseInfoCheck(SavePtypeInput dto)
        {
            // An Id of 0 or less marks a new product, which has no stored record to check.
            if(dto.Id <= 0)
            {
                return;
            }
            using (IDbContext dbContext = _dbConnectionFactory.Create())
            {
                _ptypeRepository = new PtypeRepository(dbContext);
                //判断商品是否存在
                TB_Bas_Ptype entity = _ptypeRepository.FirstOrDefault(LambdaUtils.CreateEqual<TB_Bas_Ptype>("Id", dto.Id));
                if (entity == null)
                {
                    throw new BasicException("该商品信息不存在,请检查后重试！");
                }
                // Deleted is treated as the stopped flag, so stopped products cannot be edited
                // here.
                if (entity.Deleted)
                {
                    throw new BasicException("【" + entity.FullName + "】商品信息已停用,请检查后重试！");
                }
            }
        }

        /// <summary>
        /// 检查服务商品是否存在期初库存
        /// </summary>
        /// <param name="dto"></param>
        protected void CheckIsService(SavePtypeInput dto)
        {
            // Only products marked as service are checked; the query uses dto.Id as PID, which for
            // a new product is 0 or less.
            if (dto.IsService)
            {
                using (IDbContext dbContext = _dbConnectionFactory.Create())
                {
                    // The query returns one row with 1 when any of the four opening-stock tables
                    // holds a nonzero Qty for the product, and 0 otherwise.
                    var strSql = @"IF((SELECT COUNT(*) FROM dbo.Ini_Main_GoodsStocks_Product WHERE PID=@PID AND Qty<>0)>0
OR
(SELECT COUNT(*) FROM dbo.Ini_Main_GoodsStocks WHERE PID=@PID AND Qty<>0)>0
OR
(SELECT COUNT(*) FROM dbo.Ini_Main_GoodsStocks_WorkShop WHERE PID=@PID AND Qty<>0)>0
OR
(SELECT COUNT(*) FROM dbo.Ini_Main_GoodsStocks_Subcontract WHERE PID=@PID AND Qty<>0)>0)
BEGIN 
	SELECT 1 AS COUNTNUM
END
ELSE
BEGIN
	SELECT 0 AS COUNTNUM
END";
                    var parameters = new SqlDbParameters();
                    parameters.Add("@PID", dto.Id);
                    var result = dbContext.SelectFirstRow(strSql, parameters);
                    // A missing row or a missing key counts as no opening stock.
                    if (result != null && result.ContainsKey("countnum") && result.GetValue<int>("countnum") > 0)
                    {
                        throw new BasicException("商品" + dto.FullName + "存在库存期初，不允许启用服务商品！");
                    }
                }
            }
        }

        /// <summary>
        /// 验证
        /// </summary>
        /// <param name="target">验证对象</param>
        /// <returns>返回验证结果</returns>
        public override List<ValidationResult> Validate(object target)
        {
            // Targets that are not SavePtypeInput pass with no errors.
            SavePtypeInput input = target as SavePtypeInput;
            if (input == null)
            {
                return null;
            }
            var list = new List<ValidationResult>();
            try
            {
                //1.验证必填信息
                CheckRequiredOptions(input);
                //2.校验修改商品是否存在及是否停用
                BaseInfoCheck(input);
                //3.验证多单位
                CheckPTypeUnit(input);
                //4.验证多条码是否重复
                CheckEntryCodeRepeated(input);
                //5.验证服务商品是否存在期初库存
                CheckIsService(input);
                // Null is returned when all five checks pass.
                return null;
            }
            catch (BasicException bex)
            {
                list.AddError(bex.Message);
                return list;
            }
            catch (Exception ex)
            {
                // Only the message is carried over, so a failure from a check, a null list or the
                // SQL query reaches the caller as a generic Exception.
                throw new Exception(string.Format("商品数据校验过程：{0}", ex.Message));
            }

        }
    }
}
