/*
 * Validates the user-defined fields of a bill of materials against stored column configuration.
 * Validate reads the save and audit flags, the bom type and four user-defined parts from the
 * target by reflection. It then loads the config rows for that bom type, maps the parts to DTOs
 * and hands them to UserParamValidator in a fixed order: header, detail, side products, then
 * procedures. The first part that has an error returns its results, so later parts go unchecked.
 * UserParamValidator is not set by the constructor and must be assigned before Validate gets past
 * the config lookup.
 */
using AutoMapper;
using AutoMapper.Configuration;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Caches;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using  TelriDor.Web.BillPublicService.UserDefine.Dto;


namespace TelriDor.Web.CommonModules.Validation.UserParam
{
    /// <summary>
    /// Validates user-defined bill-of-material fields on the header, detail, side-product and
    /// procedure grids.
    /// </summary>
    public class BomDefineValidator : ValidatorBase
    {
        /// <summary>
        /// Supplies connections for GetUserParam only; GetCustomControls resolves its own factory
        /// from IocInstance.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;

        public IUserParamValidator UserParamValidator { get; set; }
        /// <summary>
        /// Property names looked up on the target; both sides are lowercased, so a bill property
        /// spelled "bomtype" or "BOMTYPE" also matches.
        /// </summary>
        private string BomTypeName = "BomType";
        private string UserDefineIndexName="UserDefineIndex";
        private string UserDefineDetailName = "UserDefineDetail";
        private string UserDefineSideProductName = "UserDefineSideProducts";
        private string UserDefineProceduresName = "UserDefineProcedures";

        public BomDefineValidator(IDbContextFactory dbConnectionFactory)
        {
            this._dbConnectionFactory = dbConnectionFactory;
        }

      

        /// <summary>
        /// Returns null when target is null, when neither saving nor auditing, when no config
        /// exists, or when every part passes; otherwise the first failing part's results.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            if (target == null)
            {
                return null;
            }
            // Reads the bill through reflection; First throws if any expected property is missing,
            // and name matching ignores case.
            var All_Classify = target.GetType().GetProperties().ToList();
            var SaveOrAudit = All_Classify.First(item => item.Name.ToLower() == "SaveOrAudit".ToLower()).GetValue(target, null);
            // Both values are unboxed below, so SaveOrAudit must hold an int and IfAudit a bool,
            // or the casts throw.
            var IfAudit = All_Classify.First(item => item.Name.ToLower() == "IfAudit".ToLower()).GetValue(target, null);
            // Validation runs only when saving (SaveOrAudit 0) or when an audit is requested.
            if ((int)SaveOrAudit == 0 || (bool)IfAudit)
            {
                // Unboxed as int in the next call, so the property must hold an int.
                var bomtype = All_Classify.First(item => item.Name.ToLower() == BomTypeName.ToLower()).GetValue(target,null);
                // Bom type 0 reads the config for bill type 800100, any other value reads 800200.
                var list = GetUserParam((int)bomtype);

                // Without user-defined config there is nothing to check, so the bill passes.
                if (list == null || list.Count() <= 0)
                {
                    return null;
                }
                // The mapper is built on every call, so each validation pays the configuration
                // cost.
                var mapper = new MapperConfiguration(configExpression =>
                {
                    // Only these two maps exist; the three grid parts map element by element
                    // through the detail map into lists.
                    configExpression.CreateMap<UserDefineBillIndexEntity, UserDefineBillIndexDto>();
                    configExpression.CreateMap<UserDefineBillDetailEntity, UserDefineBillDetailDto>();

                }).CreateMapper();
                // Each part is fetched with the same case-insensitive name lookup, using the name
                // fields above.
                UserDefineBillIndexDto UserDefineIndex = mapper.Map<UserDefineBillIndexDto>(All_Classify.First(item => item.Name.ToLower() == UserDefineIndexName.ToLower()).GetValue(target, null));
                List<UserDefineBillDetailDto> UserDefineDetailList = mapper.Map<List<UserDefineBillDetailDto>>(All_Classify.First(item => item.Name.ToLower() == UserDefineDetailName.ToLower()).GetValue(target, null));
                List<UserDefineBillDetailDto> UserDefineSideProductsList = mapper.Map<List<UserDefineBillDetailDto>>(All_Classify.First(item => item.Name.ToLower() == UserDefineSideProductName.ToLower()).GetValue(target, null));
                List<UserDefineBillDetailDto> UserDefineProceduresList = mapper.Map<List<UserDefineBillDetailDto>>(All_Classify.First(item => item.Name.ToLower() == UserDefineProceduresName.ToLower()).GetValue(target, null));
                // The header check always passes BillType.BOM_ING, even though the config list
                // came from 800100 or 800200.
                var indexresults = this.UserParamValidator.Validate(BillType.BOM_ING, list, UserDefineIndex);
                if (indexresults.HasError())
                {
                    // Returning here means the caller sees only one part's errors per call, and
                    // the grids are not checked until the header passes.
                    return indexresults;
                }
                // The last argument identifies the grid part: 2 detail, 1 side products, 3
                // procedures; the grid names are the field keys used in errors.
                var detailresults = this.UserParamValidator.BomDetailValidate(list, UserDefineDetailList, "grid", 2);
                if (detailresults.HasError())
                {
                    return detailresults;
                }
                // The same bill-type config list is reused for side products.
                var Productresults = this.UserParamValidator.BomDetailValidate(list,UserDefineSideProductsList, "gridsideproduct", 1);
                if (Productresults.HasError())
                {
                    return Productresults;
                }
                // Procedures are checked against a separate fixed set of custom columns rather
                // than the bill-type config.
                list = GetCustomControls();
                // From here list holds the custom-column rows, not the bill-type config.
                var Procresults = this.UserParamValidator.BomDetailValidate(list, UserDefineProceduresList, "gridproceduretype", 3);
                if (Procresults.HasError())
                {
                    return Procresults;
                }
            }
            // Reached when all four parts pass or when neither save nor audit applies.
            return null;
        }
        private IHashObjectList GetUserParam(int bomtype)
        {
            // Example: bomtype 0 gives 800100; 1, 5 or -1 all give 800200.
            int BillType = 0;
            if (bomtype == 0)
            {
                BillType = 800100;
            }
            else
            {
                BillType = 800200;
            }
            IHashObjectList list = new HashObjectList();
            using (var db =_dbConnectionFactory.Create())
            {
                SqlDbParameters p = new SqlDbParameters();
                // Config is filtered by the session's SessionManager.EID, so different operators
                // can get different column rules for the same bill type.
                p.Add("@OperatorID", SessionManager.EID).Add("@BillType", BillType);
                // The empty HashObjectList created above is replaced by the procedure's result.
                list= db.Select
                (
                    "GP_GetBillUserDefine",
                    p,
                    null, null,
                    System.Data.CommandType.StoredProcedure
                );
                return list;
                    
            }
        }
        private IHashObjectList GetCustomControls()
        {
            // Resolves a connection from the container instead of _dbConnectionFactory.
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // DetailPart is fixed at 3 to match the procedures grid part passed to
                // BomDetailValidate.
                return db.Select(@"SELECT 4939 AS ConfigModuleID,scudd.ColumnID,cd.ColumnName,3 DetailPart,scu.DefaultName,scu.DisplayName,scu.ShowOrder,IsUsed IsDisplay,IsMustInput,IsReadOnly,FromColumnID,IsTextSelector,scu.DataTypeID,scu.IsNullable
                                        FROM dbo.Sys_Column_UserDefine  scu 
                                        join Sys_Column_UserDefineDisplayName scudd on scu.DefaultName=scudd.DefaultName and scudd.UseType=2  
                                        INNER JOIN Sys_Column_DisplayName cd ON  scudd.ColumnID=cd.ColumnID
                                        WHERE ConfigModuleID = '524' and scu.IsNullable=1");
                
            }
        }

        /// <summary>
        /// Flattens properties into a map, skipping the user-defined members; exceptions while
        /// reading a property are swallowed.
        /// </summary>
        private Dictionary<PropertyInfo, object> GetProperties(object value)
        {
            // Keys are property metadata, so the same property reached twice through recursion
            // collides on Add.
            var ps = new Dictionary<PropertyInfo, object>();

            if (value != null)
            {
                foreach (var item in value.GetType().GetProperties())
                {
                    // Only these three names are skipped; every other member, including
                    // UserDefineProcedures, is walked.
                    if (item.Name == "UserDefineIndex" || item.Name == "UserDefineDetail" || item.Name == "UserDefineSideProducts")
                    {
                        continue;
                    }

                    var type = item.PropertyType;
                    try
                    {
                        object propvalue = item.GetValue(value, null);
                        // For a non-string concrete class, a null value is skipped, an enumerable
                        // value is recursed into, and any other class value is left out of the
                        // map.
                        if (type != typeof(string) && type.IsClass && !type.IsAbstract && !type.IsInterface) //类
                        {
                            if (propvalue == null)
                            {
                                continue;
                            }
                            if (propvalue is System.Collections.IEnumerable)
                            {
                                // Recursion walks the collection object's own properties, not its
                                // elements.
                                foreach (var innerItem in GetProperties(propvalue))
                                {
                                    // A duplicate key makes Add throw; the catch below then skips
                                    // the rest of this property's inner entries.
                                    ps.Add(innerItem.Key, innerItem.Value);
                                }
                            }
                        }
                        else
                        {
                            // The stored value is the owning object, not the property's value.
                            ps.Add(item, value);
                        }
                    }
                    catch { }
                }
            }
            // Empty when value is null.
            return ps;
        }
    }
}
