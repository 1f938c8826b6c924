/*
 * Writes back the edited custom column settings of one module. DoSave issues one UPDATE per DTO
 * inside a single transaction on the context DbHelper. Each row is matched by module id and
 * UserDefineColumnName, and the transaction commits only after every DTO has been written.
 */
using Galbenia.Web.Script;
using System.Collections.Generic;
using TelriDor.Web.BasicConfigModules.Base.CustomDesign.Dtos;

namespace TelriDor.Web.BasicConfigModules.Base.CustomDesign.Service
{
    /// <summary>
    /// 保存一个模块的自定义列设置(显示名, 启用, 必填, 值域, 顺序), 在一个事务里.
    /// </summary>
    public class CustomDesignService : ICustomDesignService
    {
        public bool DoSave(List<CustomDesignDto> dtos, string configmoduleid)
        {
            using (var dbHelper = DbHelper.GetContextDbHelper())
            {
                dbHelper.BeginTransaction();
                try
                {
                    // An empty list commits an empty transaction and returns true. A DTO whose
                    // column name matches no row changes nothing and raises no error, since only
                    // UPDATE is issued and nothing is inserted.
                    foreach (var dto in dtos)
                    {
                        // The module id comes from the method argument, not from the DTO, so every
                        // row is written under the same module.
                        dbHelper.AddParameter("@ConfigModuleID", configmoduleid);
                        dbHelper.AddParameter("@UserDefineColumnName", dto.UserDefineColumnName);
                        dbHelper.AddParameter("@DisplayName", dto.DisplayName);
                        dbHelper.AddParameter("@IsUsed", dto.IsUsed);
                        dbHelper.AddParameter("@IsNullable", dto.IsNullable);
                        dbHelper.AddParameter("@CodeTypeID", dto.CodeTypeID);
                        dbHelper.AddParameter("@ShowOrder", dto.ShowOrder);
                        dbHelper.ExecuteNonQuerySQL(@"UPDATE Sys_Column_UserDefine SET DisplayName=@DisplayName,IsUsed=@IsUsed,IsNullable=@IsNullable,CodeTypeID=@CodeTypeID,ShowOrder=@ShowOrder
                                                   WHERE ConfigModuleID=@ConfigModuleID AND UserDefineColumnName=@UserDefineColumnName");
                    }
                    dbHelper.CommitTransaction();
                    return true;
                }
                catch
                {
                    dbHelper.RollbackTransaction();
                    return false;
                }
            }
        }
    }
}
