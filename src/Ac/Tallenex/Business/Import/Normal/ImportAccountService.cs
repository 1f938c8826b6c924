/*
 * Validates one spreadsheet row describing an account and, if every rule passes, inserts it under
 * its parent in account set 2. Import walks the columns in a fixed order and returns at the first
 * failure, with a message for the user. Each step fills the shared dbModel, and dbParent is
 * resolved along the way. The later steps depend on the level and parent settled earlier.
 * Initialization must run first so that excelData is set. On success the row is written and the
 * parent's child counters are updated in one transaction.
 */
using System;
using System.Linq;
using Ac.Model.System.Excel;
using Ac.Model.System.Excel.Entity;
using Ac.IBusiness.BasicSet.BaseInfo;

namespace Tallenex.Business.Import.Normal
{
    public class ImportAccountService : Ac.IBusiness.Import.ImportBase
    {
        /// <summary>
        /// Set by Initialization. dbModel is built up column by column. dbParent stays null until a
        /// parent code is given or a level-1 type lookup fills it.
        /// </summary>
        private Ac_Bas_Account_Import_Dto excelData;
        private Models.Ac_Bas_Account_Db dbModel = new Models.Ac_Bas_Account_Db();
        private Models.Ac_Bas_Account_Db dbParent ;

        /// <summary>
        /// Returns null when the row was saved, otherwise the first error message found. No later
        /// column is checked after an error.
        /// </summary>
        public override string Import()
        {
            string tmpValue = string.Empty;
            string errMsg = string.Empty;

            dbModel.Sid = 2;//目前帐套1科目由厂家维护，为了和其他帐套兼容，所以将导入设定为帐套编码为2
            dbModel.AcType = 1;
            //上一级科目编号
            tmpValue = excelData.ParentUserCode.Trim();
            if (tmpValue.Length > 200)
            {
                return string.Format("父类编号【{0}】长度超范围", tmpValue);//公共部分不需要用多语言资源文件赋值
            }
            // A blank parent code makes this a level-1 account. Otherwise the parent must already
            // exist in account set 2.
            if(!tmpValue.IsNullOrEmpty())
            {
                dbParent = DbManger.GetFirst<Models.Ac_Bas_Account_Db>(p => p.Sid == 2 && p.UserCode == tmpValue);
                //支持在某一级科目下进行批量创建
                if (dbParent == null)
                {
                    return string.Format("父类编号【{0}】不存在", tmpValue);
                }

                // A parent already at the configured maximum depth cannot take children. With
                // AccountLevel 4, a parent at level 3 gives a level-4 child, while a parent at
                // level 4 is rejected.
                if (dbParent.Leveal >= Ac.Core.Cache.CacheFinancialParameterSetting.Data.AccountLevel)
                {
                    return string.Format("系统科目次级为{0}级，不能进行子级的科目建立", Ac.Core.Cache.CacheFinancialParameterSetting.Data.AccountLevel);
                }
                dbModel.Leveal = dbParent.Leveal + 1;
            }
            else
            {
                dbModel.Leveal = 1;
            }

            //科目编号
            tmpValue = excelData.UserCode.Trim();
            if(tmpValue.IsNullOrEmpty())
            {
                return "科目编号为空";
            }
            if (tmpValue.Length > 50)
            {
                return string.Format("科目编号【{0}】长度超范围", tmpValue);
            }
            // Reads the per-level code length setting, whose property name is built from the new
            // level, for example NumberLength2 for a level-2 account.
            var length = Ac.Core.Cache.CacheFinancialParameterSetting.Data.GetPropertyValue("NumberLength" + dbModel.Leveal, 1);
            // The code must be the parent's code followed by exactly that many digits. With parent
            // 1001 and length 2 the pattern is ^1001\d{2}$, so 100101 passes and 10011 fails. At
            // level 1 with length 4 the pattern is ^\d{4}$.
            var regularExpression = "^" + (dbParent?.UserCode ?? string.Empty) + "\\d{" + length + "}$";
            if (!System.Text.RegularExpressions.Regex.IsMatch(tmpValue, regularExpression))
            {
                if(dbModel.Leveal == 1)
                {
                    return string.Format("科目编号【{0}】请使该级长度[{1}]填写科目编号", tmpValue, length);
                }
                else
                {
                    return "请使父类编号继承+该级长度规则填写科目编号";
                }
            }
            if (dbParent?.Leveal >=  Ac.Core.Cache.CacheFinancialParameterSetting.Data.AccountLevel)
            {
                return string.Format("系统科目次级为{0}级，不能进行子级的科目建立", Ac.Core.Cache.CacheFinancialParameterSetting.Data.AccountLevel);
            }
            // The duplicate check has no Sid filter, so the code is compared against accounts in
            // every account set.
            if (DbManger.Queryable<Models.Ac_Bas_Account_Db>().Any(p => p.UserCode == tmpValue))
            {
                return string.Format("编号【{0}】已经存在", tmpValue);
            }
            dbModel.UserCode = tmpValue;

            //科目全名
            tmpValue = excelData.FullName.Trim();
            if (tmpValue.IsNullOrEmpty())
            {
                return "科目名称为空";
            }
            if (tmpValue.Length > 200)
            {
                return string.Format("科目名称【{0}】长度超范围", tmpValue);
            }
            dbModel.FullName = tmpValue;

            //科目简名
            tmpValue = excelData.Name.Trim();
            if (!tmpValue.IsNullOrEmpty())
            {
                if (tmpValue.Length > 200)
                {
                    return string.Format("科目简名【{0}】长度超范围", tmpValue);
                }
                dbModel.Name = tmpValue;
            }

            //拼音码
            tmpValue = excelData.PyCode.Trim();
            if (tmpValue.IsNullOrEmpty())
            {
                // When no pinyin code is supplied, one is generated from the full name that was
                // already validated above.
                dbModel.PyCode = DbSqlFun.GetPyCode(dbModel.FullName);
            }
            else
            {
                if (tmpValue.Length > 200)
                {
                    return string.Format("拼音码【{0}】长度超范围", tmpValue);
                }
                dbModel.PyCode = tmpValue;
            }

            //方向
            tmpValue = excelData.Direction.Trim();
            if(tmpValue.IsNullOrEmpty())
            {
                return "余额方向为空";
            }
            // 借 (debit) stores false and 贷 (credit) stores true. Any other text is rejected.
            if (tmpValue == "借")
            {
                dbModel.Direction = false;
            }
            else if (tmpValue == "贷")
            {
                dbModel.Direction = true;
            }
            else
            {
                return "余额方向录入不对";
            }

            //科目类型
            tmpValue = excelData.Type.Trim();
            // A type is required only for a top-level account. A child with a blank type takes its
            // parent's type later.
            if (dbParent is null && tmpValue.IsNullOrEmpty())//新增仅一级科目
            {
                return "科目类型为空";
            }
            if(!tmpValue.IsNullOrEmpty())
            {
                if (tmpValue == "资产")
                {
                    dbModel.Type = 1;
                }
                else if (tmpValue == "负债")
                {
                    dbModel.Type = 2;
                }
                else if (tmpValue == "共同")
                {
                    dbModel.Type = 3;
                }
                else if (tmpValue == "权益")
                {
                    dbModel.Type = 4;
                }
                else if (tmpValue == "成本")
                {
                    dbModel.Type = 5;
                }
                else if (tmpValue == "损益")
                {
                    dbModel.Type = 6;
                }
                else
                {
                    return "科目类型录入不对";
                }
                // For a level-1 account the parent becomes the existing root record (ParId 00000)
                // of the same type. For example, type 资产 (1) attaches to the root asset account. A
                // deeper account must match its parent's type instead.
                if (dbModel.Leveal == 1)
                {
                    dbParent = DbManger.GetFirst<Models.Ac_Bas_Account_Db>(p => p.Sid == 2 && p.ParId == "00000"  && p.Type == dbModel.Type);
                }
                else
                {
                    if (dbModel.Type != dbParent.Type)
                    {
                        return "父类科目类型和当前科目类型不一致";
                    }
                }
            }


            //外币核算
            tmpValue = excelData.ValidCurrency.Trim();
            if (!tmpValue.IsNullOrEmpty())
            {
                // The value 9999 marks every currency as allowed. Any other value must match an
                // existing currency code, and its id is stored.
                if (tmpValue == "所有币种")
                {
                    dbModel.ValidCid = 9999;
                }
                else
                {
                    var currency = IocManager.Resolve<ICurrencyService>().GetFirst(p => p.usercode == tmpValue);
                    if (currency == null)
                    {
                        return string.Format("外币编号【{0}】不存在", tmpValue);
                    }
                    dbModel.ValidCid = currency.cid;
                }
                dbModel.ValidCurrency = true;
            }

            //期末调汇
            if(dbModel.ValidCurrency)
            {
                // The period-end adjustment column is read only when foreign currency accounting
                // was turned on above. Otherwise that column must be left blank.
                errMsg = CheckBool("期末调汇", p => p.FinalAdjustment, p => p.FinalAdjustment);
                if (!errMsg.IsNullOrEmpty())
                {
                    return errMsg;
                }
            }
            else
            {
                tmpValue = excelData.FinalAdjustment.Trim();
                if (!tmpValue.IsNullOrEmpty())
                {
                    return "期末调汇只在外币核算列里有值时，才允许填值";
                }
            }


            //数量核算
            errMsg = CheckBool("数量核算", p => p.ValidQty, p => p.ValidQty);
            if (!errMsg.IsNullOrEmpty())
            {
                return errMsg;
            }
            // When quantity accounting is enabled, a unit code is required and must resolve to an
            // existing unit, whose id is stored.
            if (dbModel.ValidQty)
            {
                tmpValue = excelData.UnitUserCode.Trim();
                if (tmpValue.IsNullOrEmpty())
                {
                    return "数量核算里有值是，计量单位必须录入";
                }
                var unti = IocManager.Resolve<IPtypeUnitService>().GetFirst(p => p.UserCode == tmpValue);
                if (unti == null)
                {
                    return string.Format("计量单位【{0}】不存在", tmpValue);
                }
                dbModel.UnitId = (int)unti.UId;
            }



            //现金科目
            tmpValue = excelData.BankType.Trim();
            // The BankType column sets Type1 to 1 and the CashType column sets it to 2. They are
            // checked in this order, so filling both is caught by the Type1 > 0 test.
            if (!tmpValue.IsNullOrEmpty())
            {
                if(!tmpValue.Equals("是"))
                {
                    return "现金科目录入不对";
                }
                dbModel.Type1 = 1;
            }

            //银行科目
            tmpValue = excelData.CashType.Trim();
            if (!tmpValue.IsNullOrEmpty())
            {
                if (dbModel.Type1 > 0)
                {
                    return "现金科目和银行科目不能同时设置";
                }
                if (!tmpValue.Equals("是"))
                {
                    return "银行科目录入不对";
                }
                dbModel.Type1 = 2;
            }


            //核算部门
            errMsg = CheckBool("核算部门", p => p.CheckBtype, p => p.CheckBtype);
            if (!errMsg.IsNullOrEmpty())
            {
                return errMsg;
            }

            //核算部门
            errMsg = CheckBool("数量核算", p => p.CheckDepartment, p => p.CheckDepartment);
            if (!errMsg.IsNullOrEmpty())
            {
                return errMsg;
            }

            //核算职员
            errMsg = CheckBool("核算职员", p => p.CheckEmployee, p => p.CheckEmployee);
            if (!errMsg.IsNullOrEmpty())
            {
                return errMsg;
            }

            //核算商品
            errMsg = CheckBool("核算商品", p => p.CheckPtype, p => p.CheckPtype);
            if (!errMsg.IsNullOrEmpty())
            {
                return errMsg;
            }

            // From here on dbParent is dereferenced without a null check, so the earlier steps
            // must have resolved it. The parent's type overrides whatever type was parsed from the
            // row.
            dbModel.ParId = dbParent.TypeId;
            dbModel.Type = dbParent.Type;
            dbModel.Leveal = dbModel.Leveal == 1? dbModel.Leveal : dbParent.Leveal + 1 ;
            // The new TypeId is derived from the account category and the parent's TypeId. An
            // empty result stops the import before anything is written.
            dbModel.TypeId = DbSqlFun.CreateAccountTypeId(dbModel.AcType, dbModel.ParId);
            if (dbModel.TypeId.IsNullOrEmpty())
            {
                return "创建科目TypeId异常";
            }
            try
            {
                // The insert, the parent counter update and the classification update share one
                // transaction, so a failure in any of them undoes all three.
                DbManger.BizDb.Ado.BeginTran();
                // Returns the new identity, which is copied into dbModel only when positive,
                // because ClassifyUpdate below needs it.
                var id = DbManger.BizDb.Insertable(dbModel).IgnoreColumns(p => new { p.ModifyDate }).IgnoreColumns(true, false).ExecuteReturnIdentity();
                if (id > 0) { dbModel.Id = id; }
                // Increments both SonCount and SonNum on the parent row, identified by the
                // parent's Id.
                DbManger.Updateable<Models.Ac_Bas_Account_Db>(p => new Models.Ac_Bas_Account_Db()
                {
                    SonCount = p.SonCount + 1,
                    SonNum = p.SonNum + 1
                },
                p => p.Id == dbParent.Id
                );
                // Classification is updated for the parent and the new account unless the new
                // TypeId is 00000.
                if (dbModel.TypeId != "00000")
                {
                    IocManager.Resolve<IAccountService>().ClassifyUpdate(dbParent.Id, dbModel.Id);
                }
                DbManger.BizDb.Ado.CommitTran();
            }
            catch (Exception ex)
            {
                DbManger.BizDb.Ado.RollbackTran();
                // The transaction is rolled back and the exception text becomes the row's error
                // message.
                return ex.Message;
            }
            return null;
        }

        /// <summary>
        /// Validates a yes/no column. Blank or 是 (yes) is accepted and anything else returns
        /// "&lt;columnName&gt;录入不对".
        /// </summary>
        private string CheckBool(string columnName, System.Linq.Expressions.Expression<Func<Ac_Bas_Account_Import_Dto, string>> sourceLambda, System.Linq.Expressions.Expression<Func<Models.Ac_Bas_Account_Db, bool>> targetLambda)
        {
            var boolStr = excelData.GetPropertyValue(sourceLambda, "");
            if (!boolStr.IsNullOrEmpty() && !boolStr.Equals("是"))
            {
                return string.Format("{0}录入不对", columnName);
            }
            // The target flag becomes true only for 是. A blank cell stores false.
            dbModel.SetPropertyValue(targetLambda, boolStr.Equals("是"));
            return string.Empty;
        }


        /// <summary>
        /// Only the row is kept; the import type is not used by this service.
        /// </summary>
        public override void Initialization(ImportExportBase currentData, Ac.Model.Enum.ExcelImportType importType)
        {
            excelData = (Ac_Bas_Account_Import_Dto)currentData;
        }
    }
}
