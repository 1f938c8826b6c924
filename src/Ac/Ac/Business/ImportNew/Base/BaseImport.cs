/*
 * Shared base for Excel imports. It reads the configured sheet into DTO rows and can split them
 * into groups of consecutive rows that share key columns. It also picks the implementation type
 * that does the real work, and sets codes and messages on rows. Results are stored in the session
 * under "ExcelImport" plus the import type. Only Export_Voucher is mapped; other types get null or
 * an exception. Subclasses override ExecuteImport and call these helpers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using Ac.Core.Extension;
using Ac.Core.Tools.Npoi;
using Ac.IBusiness.Import;
using Ac.Model.Enum;           
using Ac.Model.System.Excel;
using Ac.Model.System.ExcelNew;
using Ac.Model.System.ExcelNew.Entity;
using Ac.Core.Session;

namespace Ac.Business.ImportNew.Base
{
    public class BaseImport
    {

        /// <summary>
        /// Set once in the constructor; its ExcelConfig supplies both the import type and the sheet
        /// data read by GetDataList.
        /// </summary>
        protected ImportParametersDto config;
        protected ExcelImportType importType;
        /// <summary>
        /// Written by subclasses with the outcome of the latest verification or import step.
        /// </summary>
        protected bool isSuccess;


        public BaseImport(ImportParametersDto par)
        {
            this.config = par;
            this.importType = par.ExcelConfig.ImportType;

        }

        /// <summary>
        /// The base version always throws, so every usable subclass must override it.
        /// </summary>
        public virtual ObjResult<bool> ExecuteImport()
        {
            throw new Exception("导入类型 " + importType.ToString() + " 未实现 ExecuteImport");
        }

        public IEnumerable<ImportExportBase> GetDataListRaw()
        {


            if (importType == ExcelImportType.Export_Voucher)
            {
                return GetDataList<Ac_Bill_Voucher_Import_Dto>();
            }
            return null;
        }

        /// <summary>
        /// 设置缓存分组列表
        /// </summary>
        /// <param name="groupList"></param>
        public void SetCacheGroupList(IEnumerable<IEnumerable<ImportExportBase>> groupList)
        {
            var listBase = groupList.SelectMany(p => p);
            // Declared dynamic so it can hold whichever typed DTO list the import type needs. It
            // stays null for unmapped types, which raises the exception below.
            dynamic list = null;
            if (importType == ExcelImportType.Export_Voucher)
            {
               list = listBase.OfType<Ac_Bill_Voucher_Import_Dto>().ToList();
            }
            if (list == null)
            {
                throw new Exception("导入类型 " + importType.ToString() + " 未实现 GetExportList");
            }
            // The key must match the one NormalImport builds, so both paths cache to the same
            // session slot.
            string key = "ExcelImport" + importType.ToString();
            SessionTools.SetValue(key, list);
        }

        private List<T> GetDataList<T>() where T : class, new()
        {
            // Reads the sheet into a DataTable, then maps its columns onto new T instances.
            var dt = ObjConvertNew.GetImportDataTableBefore(config.ExcelConfig).data;
            return dt.DataTableToList<T>();
        }


        /// <summary>
        /// 获取分组后的导入数据
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IEnumerable<ImportExportBase>> GetDataListGroup()
        {
            if (importType == ExcelImportType.Export_Voucher)
            {
                // A voucher is identified by date, type, number, attachment count and comment
                // taken together.
                return GetDataListGroup(GetDataList<Ac_Bill_Voucher_Import_Dto>(), p => p.BillDate, p => p.Type, p => p.VoucherNo, p => p.AttachCount, p => p.Comment);
            }
            return null;
        }

        private List<List<T>> GetDataListGroup<T>(List<T> list, params Expression<Func<T, string>>[] propertyLambda) where T : ImportExportBase, new()
        {

            var proList = new List<PropertyInfo>(propertyLambda.Length);
            foreach (var p in propertyLambda)
            {
                // Each lambda must be a direct property access such as p => p.BillDate. Any other
                // shape makes a cast yield null and the next member access throw.
                proList.Add((((p as LambdaExpression).Body as MemberExpression).Member as PropertyInfo));
            }


            List<List<T>> listGroup = new List<List<T>>();
            List<T> firstList = new List<T>();
            StringBuilder currentGroupKey = new StringBuilder(200);
            StringBuilder firstGroupKey = new StringBuilder(200);
            // Only adjacent rows are grouped. Keys A, B, A give three groups, because the later A
            // does not rejoin the first group.
            for (int i = 0; i < list.Count; i++)
            {
                if (i == 0)
                {
                    firstList.Add(list[i]);
                    SetGroupKey(list[i], proList, ref firstGroupKey);
                    continue;
                }

                SetGroupKey(list[i], proList, ref currentGroupKey);
                // An empty key means every key column is blank, so the row is treated as a
                // continuation line. Keys A, "", A, B give the groups [A, "", A] and [B].
                if (currentGroupKey.ToString() == "" || currentGroupKey.ToString() == firstGroupKey.ToString())
                {
                    firstList.Add(list[i]);
                }
                else
                {
                    listGroup.Add(firstList);

                    firstList = new List<T>
                    {
                        list[i]
                    };
                    SetGroupKey(list[i], proList, ref firstGroupKey);
                }
            }
            // The open group is added after the loop. An empty list therefore yields one empty
            // group, not zero groups.
            listGroup.Add(firstList);
            return listGroup;
        }

        /// <summary>
        /// 设置分组使用的KEY，KEY为空的行并入当前分组
        /// </summary>
        /// <param name="lineData"></param>
        /// <param name="proList">分组KEY</param>
        /// <param name="groupKey">生成的分组KEY</param>
        private void SetGroupKey<T>(T lineData, List<PropertyInfo> proList, ref StringBuilder groupKey) where T : ImportExportBase, new()
        {
            // The builder is reused for every row, so it is cleared first; otherwise keys would
            // pile up across rows.
            groupKey.Clear();
            foreach (var pro in proList)
            {
                groupKey.Append(pro.GetValue(lineData));
            }
        }


        /// <summary>
        /// 获取当前导入类的实现实例
        /// </summary>
        /// <returns></returns>
        protected Type GetImplementation()
        {
            if (importType == ExcelImportType.Export_Voucher)
            {
                // Subclasses create this type with Activator.CreateInstance and cast it to
                // ImportBaseNew. It needs a public parameterless constructor and must derive from
                // that class.
                return typeof(Tallenex.Business.ImportNew.Bill.ImportVoucherBillService);
            }
            throw new Exception("未配置当前类型导入服务");

        }


        /// <summary>
        /// 将数据错误，全部设置成-1 
        /// </summary>
        protected void ErrorLineCodeSet<T>(List<T> list, string errorMessage = null) where T : ImportExportBase
        {
            // Only the group's first row gets the message, and the rest just get code -1. Passing
            // a message with an empty list makes list[0] throw.
            if (errorMessage != null)
            {
                list[0].Message = errorMessage;
            }
            list.ForEach(x =>
            {
                x.Code = -1;
            });
        }

        /// <summary>
        /// 设置成功的行，提示语
        /// </summary>
        /// <param name="list"></param>
        protected void SuccessMessageSet<T>(IEnumerable<T> list) where T : ImportExportBase
        {
            // Code 200 marks a successful row; other rows keep their own message.
            foreach (var pro in list?.Where(x => x.Code == 200))
            {
                pro.Message = "导入成功";
            }
        }

        /// <summary>
        /// 设置分组消息
        /// </summary>
        /// <param name="groupList"></param>
        protected void GroupMessageSet(IEnumerable<IEnumerable<ImportExportBase>> groupList)
        {
            // Groups are numbered from 1 in order. Rows in the third group read as the type's
            // description, then 3, then either the success text or their existing error message.
            int index = 1;
            var desc = importType.GetDescription();
            foreach (var list in groupList)
            {
                foreach (var pro in list)
                {
                    pro.Message = $"{desc} {index} {(pro.Code == 200 ? "导入成功" : pro.Message)}";
                }
                index++;
            }
        }
    }
}
