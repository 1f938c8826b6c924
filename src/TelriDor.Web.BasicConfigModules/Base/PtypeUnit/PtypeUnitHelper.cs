/*
 * Static bridge between the unit pages and IPtypeUnitService. Each method gets the service from
 * BasicConfigModuleDependencyProvider.Default inside a using block, so the wrapper is disposed
 * after the call. The methods differ only in how they report failure: DoDelete throws, DeleteAll
 * collects errors per item, and DoSave returns the message.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Base.PtypeUnit.Dtos;
using TelriDor.Web.BasicConfigModules.Base.PtypeUnit.Service;
using TelriDor.Web.BasicConfigModules.Domain;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeUnit
{
    public class PtypeUnitHelper
    {
        private static IDependencyProvider Dependencies
        {
            get
            {
                return BasicConfigModuleDependencyProvider.Default;
            }
        }
        public static void DoDelete(PtypeUnitDto dto)
        {
            using (IDisposableDependencyObjectWrapper<IPtypeUnitService> wrapper = PtypeUnitHelper.Dependencies.GetService<IPtypeUnitService>())
            {
                try
                {
                    wrapper.Object.DoDelete(dto);
                }
                catch (Exception ex)
                {
                    // Throws a new Exception that carries only the original message. Callers see
                    // the same text but not the original exception type or stack.
                    throw new Exception(ex.Message.ToString());
                }
            }
        }
        /// <summary>
        /// 删除商品单位
        /// </summary>
        /// <param name="list"></param>
        public static List<HashObject> DeleteAll(List<PtypeUnitDto> list)
        {
            List<HashObject> result = new List<HashObject>();
            using (IDisposableDependencyObjectWrapper<IPtypeUnitService> wrapper = PtypeUnitHelper.Dependencies.GetService<IPtypeUnitService>())
            {
                // One service wrapper serves the whole batch, and a failing unit does not stop the
                // rest. For example, three units where the second fails give one result entry with
                // that unit's fullname and error.
                foreach(var dto in list)
                {
                    try
                    {
                        wrapper.Object.DoDelete(dto);
                    }catch(Exception ex)
                    {
                        HashObject o = new HashObject();
                        o["fullname"] = dto.FullName;
                        o["error"] = ex.Message;
                        result.Add(o);
                    }
                }
                
            }
            return result;
        }
        public static string DoSave(PtypeUnitDto dto)
        {

            using (IDisposableDependencyObjectWrapper<IPtypeUnitService> wrapper = PtypeUnitHelper.Dependencies.GetService<IPtypeUnitService>())
            {
                try
                {
                    wrapper.Object.DoSave(dto);
                }
                catch (Exception ex)
                {
                    // A failure returns the exception message instead of throwing.
                    return ex.Message.ToString();
                }
            }
            // "1" marks success; any other returned string is an error message.
            return "1";

        }
    }
}
