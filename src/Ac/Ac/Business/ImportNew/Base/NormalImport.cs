/*
 * Imports rows one at a time, each through its own implementation instance that verifies and then
 * imports it. A failed import or an exception sets that row's code to -1 with a message, and rows
 * with code 200 then get the success text. The whole list is cached in the session under the same
 * key that BaseImport uses.
 */
using System;
using Ac.IBusiness.Import;
using Ac.Model.System.ExcelNew;

namespace Ac.Business.ImportNew.Base
{
    public class NormalImport:BaseImport
    {

        public NormalImport(ImportParametersDto par):base(par)
        {
        }

        /// <summary>
        /// 执行导入
        /// </summary>
        /// <returns></returns>
        public override ObjResult<bool> ExecuteImport()
        {
            var list = GetDataListRaw();
            var importType = GetImplementation();
            foreach (var pro in list)
            {
                try
                {
                    var ent = (ImportBaseNew)Activator.CreateInstance(importType);
                    ent.Initialization(pro, config);
                    isSuccess = ent.SimpleVerification();
                    // A row that fails verification is skipped without any change to its Code or
                    // Message here.
                    if (!isSuccess) continue;
                    isSuccess = ent.Import();
                    if (isSuccess) continue;
                    pro.Code = -1;
                    // The implementation's msg becomes the row's error text.
                    pro.Message = ent.msg;
                }
                catch (Exception e)
                {
                    pro.Code = -1;
                    pro.Message = e.Message;
                }
            }
            // Only rows whose code is 200 get the success text; failed rows keep the messages set
            // above.
            SuccessMessageSet(list);
            // 保存缓存
            Ac.Core.Session.SessionTools.SetValue("ExcelImport" + this.importType.ToString(), list);
            return new ObjResult<bool>(true);

        }

        
    }
}
