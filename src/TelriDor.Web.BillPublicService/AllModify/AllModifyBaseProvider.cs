/*
 * Drives the full-modification flow of a bill. AllModifyPrepareData fills the core field list and
 * runs the voucher check. It then compares the stored input with the modified object by reflection
 * and runs the core or non-core validation hook, depending on whether a listed core field changed.
 * On the core path, AllModifyCoreModifySaveBefore writes this instance's table suffix and then
 * calls the red, delete and draft hooks in that order. AllModifySaveAfter stores the input as
 * JSON, and AllModifyCommit_Before calls DropModifyTempTable. Most hooks do nothing in this class.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AcCommon;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.BillPublicService.AllModify
{
    /// <summary>
    /// TInput is the bill DTO that is compared and stored; TEntity is the domain entity passed to
    /// the save hooks through DomainEntityContext.
    /// </summary>
    public abstract class AllModifyBaseProvider<TInput, TEntity>
        where TInput : BillInputDto
        where TEntity : IEntity
    {
        /// <summary>
        /// AllModifySaveAfter reads these two fields instead of the input's own ids. Nothing in
        /// this class assigns them, so they must be set before that call.
        /// </summary>
        protected long AllModifyBillNumberId;
        protected BillType AllModifyBillType;
        /// <summary>
        /// 操作人ID,业务员ID
        /// </summary>
        protected int AllModifyEID;
        /// <summary>
        /// Holds uppercase dotted paths without the leading dot, such as DETAILS.QTY. Each path is
        /// converted to upper case and compared with case-sensitive Equals, so an entry written in
        /// lower case never matches.
        /// </summary>
        protected List<string> _AllModifyCoreFields;

        #region 全面修改的流程

        /// <summary>
        /// One 32-character hex GUID per provider instance, written to Mod_TempTableSuffix with the
        /// bill id and type.
        /// </summary>
        protected string Table_Suffix = Guid.NewGuid().ToString("N");

        /// <summary>
        /// 设置全面修改的核心字段
        /// </summary>
        protected virtual void AllModifyCoreFields()
        {
            // An empty list means no difference ever counts as core, so the non-core validation
            // hook runs.
            _AllModifyCoreFields = new List<string>();
        }

        protected virtual void AllModifyValidation(TInput input)
        {
            // The service is resolved from the container at call time and called without a
            // context, so the voucher check opens and disposes its own connection, separate from
            // the one the save hooks use.
            var _svc = IocManager.Instance.Resolve<IAcCommonService>();
            _svc.CheckCredence(input.BillNumberID, input.BillType);
        }

        protected virtual void AllModifyCoreValidation(TInput input)
        {

        }

        protected virtual void AllModifyNotCoreValidation(TInput input)
        {

        }

        /// <summary>
        /// 对比实体的属性--核心字段--不核心字段
        /// </summary>
        /// <param name="sourceDto"></param>
        /// <param name="allModifyDto"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        private bool AllModifyCompareEntities(object sourceDto, object allModifyDto, string propertyName = "")
        {
            //先核实Property，然后Field
            var isCore = AllModifyCompareEntitiesByProperty(sourceDto, allModifyDto, propertyName);
            // Fields are inspected only when no property produced a core change. The first core
            // change found ends the whole walk.
            if (!isCore)
                isCore = AllModifyCompareEntitiesByField(sourceDto, allModifyDto, propertyName);
            return isCore;
        }

        /// <summary>
        /// 对比实体的属性--核心字段--不核心字段
        /// </summary>
        /// <param name="sourceDto"></param>
        /// <param name="allModifyDto"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        private bool AllModifyCompareEntitiesByProperty(object sourceDto, object allModifyDto, string propertyName = "")
        {
            // Members are read from the source's runtime type and then from allModifyDto, so
            // allModifyDto must be an instance of that type or reflection throws.
            Type modelType = sourceDto.GetType();
            var properties = modelType.GetProperties();

            //是byTemp  还是  core
            bool isCoreFlag = false;
            // An empty prefix marks the top level. There each path is a dot plus the member name;
            // for example, .BillDate becomes BILLDATE after Substring(1) and ToUpper.
            if (string.IsNullOrEmpty(propertyName))
            {
                isCoreFlag = true;
            }
            foreach (var property in properties)
            {
                if (isCoreFlag)
                {
                    propertyName = "";
                }
                var val = property.GetValue(sourceDto);
                var valAllModify = property.GetValue(allModifyDto);
                // Nested members extend the path: a Details list of rows with a Qty member gives
                // .Details.Qty, which is matched as DETAILS.QTY.
                var proName = propertyName + "." + property.Name;

                // Both sides null, or a string that is null on one side and empty on the other,
                // counts as no change. Any other one-sided null is core only if this member's own
                // path is listed, even when the member is a nested object or list.
                if (val == null || valAllModify == null)
                {
                    if (val == null && valAllModify == null)
                    {
                        continue;
                    }
                    if (property.PropertyType == typeof(string))
                    {
                        if (string.IsNullOrEmpty((string)val) && string.IsNullOrEmpty((string)valAllModify))
                        {
                            continue;
                        }
                    }
                    if (_AllModifyCoreFields.Any(a => a.Equals(proName.Substring(1).ToUpper())))
                        return true;
                }
                else if (property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition() == typeof(List<>))
                {
                    // A List<T> member is compared element by element under this member's path.
                    if (AllModifyCompareCollections(val as IEnumerable, valAllModify as IEnumerable, proName))
                    {
                        return true;
                    }
                }
                else if (property.PropertyType.IsClass && property.PropertyType != typeof(string))
                {
                    // Any other class type recurses with the extended path; a change inside it
                    // returns true only if the nested path is listed.
                    if (AllModifyCompareEntities(val, valAllModify, proName))
                    {
                        return true;
                    }
                }
                else if (!val.Equals(valAllModify))
                {
                    // Value types and strings use Equals, so a boxed 5 equals 5. A differing
                    // non-core member is ignored and the loop goes on.
                    if (_AllModifyCoreFields.Any(a => a.Equals(proName.Substring(1).ToUpper())))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 对比实体的字段--核心字段--不核心字段
        /// </summary>
        /// <param name="sourceDto"></param>
        /// <param name="allModifyDto"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        private bool AllModifyCompareEntitiesByField(object sourceDto, object allModifyDto, string propertyName = "")
        {
            Type modelType = sourceDto.GetType();
            // Public fields are compared under the same rules as the property walk.
            var properties = modelType.GetFields();

            //是byTemp  还是  core
            bool isCoreFlag = false;
            if (string.IsNullOrEmpty(propertyName))
            {
                isCoreFlag = true;
            }
            foreach (var property in properties)
            {
                if (isCoreFlag)
                {
                    propertyName = "";
                }
                var val = property.GetValue(sourceDto);
                var valAllModify = property.GetValue(allModifyDto);
                var proName = propertyName + "." + property.Name;

                if (val == null || valAllModify == null)
                {
                    if (val == null && valAllModify == null)
                    {
                        continue;
                    }
                    if (property.FieldType == typeof(string))
                    {
                        if (string.IsNullOrEmpty((string)val) && string.IsNullOrEmpty((string)valAllModify))
                        {
                            continue;
                        }
                    }
                    if (_AllModifyCoreFields.Any(a => a.Equals(proName.Substring(1).ToUpper())))
                        return true;
                }
                else if (property.FieldType.IsGenericType && property.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                {
                    if (AllModifyCompareCollections(val as IEnumerable, valAllModify as IEnumerable, proName))
                    {
                        return true;
                    }
                }
                else if (property.FieldType.IsClass && property.FieldType != typeof(string))
                {
                    if (AllModifyCompareEntities(val, valAllModify, proName))
                    {
                        return true;
                    }
                }
                else if (!val.Equals(valAllModify))
                {
                    if (_AllModifyCoreFields.Any(a => a.Equals(proName.Substring(1).ToUpper())))
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 对比类型为 list 的集合
        /// </summary>
        /// <param name="collection1"></param>
        /// <param name="collection2"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        private bool AllModifyCompareCollections(IEnumerable collection1, IEnumerable collection2, string propertyName = "")
        {
            // A null list on either side counts as no core change here.
            if (collection1 == null || collection2 == null)
            {
                return false;
            }
            else if (collection1.Cast<object>().ToList().Count != collection2.Cast<object>().ToList().Count)
            {
                // A size change, such as 3 rows against 4, is core only if the list path itself
                // (DETAILS) is listed. Element members are not checked in that case.
                return _AllModifyCoreFields.Any(a => a.Equals(propertyName.Substring(1).ToUpper()));
            }
            var enumerator1 = collection1.GetEnumerator();
            var enumerator2 = collection2.GetEnumerator();
            // Elements are paired by position; the counts are equal at this point, so both
            // enumerators end together.
            while (enumerator1.MoveNext() && enumerator2.MoveNext())
            {
                var item1 = enumerator1.Current;
                var item2 = enumerator2.Current;
                if (item1 == null && item2 == null)
                {
                    continue;
                }
                // 如果两个项都是列表，递归比较
                if (item1.GetType().IsGenericType && item1.GetType().GetGenericTypeDefinition() == typeof(List<>) &&
                    item2.GetType().IsGenericType && item2.GetType().GetGenericTypeDefinition() == typeof(List<>))
                {
                    if (AllModifyCompareCollections(item1 as IEnumerable, item2 as IEnumerable, propertyName))
                    {
                        return true;
                    }
                }
                // 如果两个项都是类并且不是字符串，比较实体
                else if (item1.GetType().IsClass && item1.GetType() != typeof(string) && item2.GetType().IsClass && item2.GetType() != typeof(string))
                {
                    // Class elements are compared member by member with the list path as prefix,
                    // which gives paths like DETAILS.QTY.
                    if (AllModifyCompareEntities(item1, item2, propertyName))
                    {
                        return true;
                    }
                }
                // 其他类型比较
                else if (!item1.Equals(item2))
                {
                    // Simple elements have no member name, so a changed value is core only if the
                    // list path itself is listed.
                    if (_AllModifyCoreFields.Any(a => a.Equals(propertyName.Substring(1).ToUpper())))
                        return true;
                }
            }
            return false;
        }

        #endregion

        #region 蓝转草底层流程

        protected virtual void AllModifyCoreModifySaveBefore(TInput input, DomainEntityContext<TEntity> context)
        {
            // All four steps run on the caller's context in this order: the suffix row is written
            // first, then the red, delete and draft hooks run.
            CreateModifyTempTable(input, context.dbContext);
            RedBill(context.Entity, context.dbContext);
            DeleteRedBill(context.Entity, context.dbContext);
            SetBlueBillDraft(context.Entity, context.dbContext);
        }

        protected virtual void AllModifyCoreModifyPassBefore(TInput input, DomainEntityContext<TEntity> context)
        {

        }

        #region 单据修改临时表

        /// <summary>
        /// 全面修改
        /// </summary>
        /// <param name="input"></param>
        /// <param name="db"></param>
        protected virtual void CreateModifyTempTable(TInput input, IDbContext db)
        {
            // Uses the input's bill id and type, not the AllModify fields, together with
            // Table_Suffix.
            db.Execute("insert into Mod_TempTableSuffix (billnumberid,billtype,Suffix) " +
                   "values (@billnumberid,@billtype,@suffix);",
                   new { billnumberid = input.BillNumberID, billtype = input.BillType, suffix = Table_Suffix });
        }
        #endregion

        #region 外部

        /// <summary>
        /// 红冲
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="db"></param>
        protected virtual void RedBill(TEntity entity, IDbContext db)
        {

        }

        /// <summary>
        /// 删除对面红蓝
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="db"></param>
        protected virtual void DeleteRedBill(TEntity entity, IDbContext db)
        {

        }

        /// <summary>
        /// 设置蓝单草稿
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="db"></param>
        protected virtual void SetBlueBillDraft(TEntity entity, IDbContext db)
        {

        }

        #endregion

        #region 单据修改临时表
        protected virtual void DropModifyTempTable(IDbContext db)
        {
        }
        #endregion

        #endregion

        #region 底层流程

        /// <summary>
        /// TelriDor、PeldaRex 进入底层 AllModify() 流程
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public virtual BillResultOutput AllModify(TInput input)
        {
            // Returns a result with Type 0, State 0 and an empty message without doing any work.
            return new BillResultOutput(new BillHandleResult
            {
                Type = 0,
                State = 0,
                Message = ""
            });
        }

        /// <summary>
        /// 准备对比数据
        /// </summary>
        /// <param name="sourceDto"></param>
        /// <param name="allModifyDto"></param>
        /// <returns></returns>
        protected virtual bool AllModifyPrepareData(TInput sourceDto, object allModifyDto)
        {
            // Must run first: the comparison below reads _AllModifyCoreFields, and this call
            // replaces the list on every run.
            AllModifyCoreFields();
            // The voucher check runs before any comparison, whether or not a core field changed.
            AllModifyValidation(sourceDto);
            // The comparison starts with an empty prefix, so paths are built from the top level.
            var isCore = AllModifyCompareEntities(sourceDto, allModifyDto);
            if (isCore)
                AllModifyCoreValidation(sourceDto);
            else
                AllModifyNotCoreValidation(sourceDto);
            return isCore;
        }

        /// <summary>
        /// 保存前修改：包括非核心单据的修改
        /// </summary>
        /// <param name="context"></param>
        protected virtual void AllModifySaveBefore(DomainEntityContext<TEntity> context)
        {

        }

        protected virtual void AllModifySaveAfter(DomainEntityContext<TEntity> context, TInput input)
        {
            var json = input.ToJsonString();
            // The bill code is read inside the insert by a subquery on the index table for
            // AllModifyBillType. The time comes from the database server's GETDATE().
            var indexTable = BillTypeOfTable.GetIndexTable(AllModifyBillType);
            var sql = "insert into Mod_AllModifyDataRecord (billnumberid,billtype,datajson,billcode,OperateEID,OperateTime) " +
                $"VALUES (@billnumberid,@billtype,@datajson,(select billcode from {indexTable} where billnumberid=@billnumberid and billtype=@billtype),@eid,GETDATE());";
            // The operator id comes from SessionManager.EID, not from AllModifyEID.
            context.dbContext.Execute(sql,
                new { billnumberid = AllModifyBillNumberId, billtype = AllModifyBillType, datajson = json, eid = SessionManager.EID });
        }
        /// <summary>
        /// 全面修改提交前
        /// </summary>
        /// <param name="dbContext"></param>
        protected virtual void AllModifyCommit_Before(IDbContext dbContext)
        {
            // The temp table hook runs before commit; it does nothing in this base class.
            DropModifyTempTable(dbContext);
        }
        /// <summary>
        /// 全面修改提交后
        /// </summary>
        /// <param name="dbContext"></param>
        protected virtual void AllModifyCommit_After(IDbContext dbContext)
        {
        }
        #endregion
    }

}
