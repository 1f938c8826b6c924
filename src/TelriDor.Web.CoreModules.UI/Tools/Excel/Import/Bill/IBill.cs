/*
 * Contract for a bill importer: fill bills from an Excel DataTable or a HashObject list, return
 * the validated bills, save them, and write messages back into the table through DealMessage,
 * whose validOrSave defaults to 验证 (validate).
 */
using Galbenia.Web.Script;
using System;
using System.Collections.Generic;
using System.Data;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill
{
    public interface IBill
    {
        /// <summary>
        /// 返回验证后的单据List
        /// </summary>
        List<Object> GetBillList();

        /// <summary>
        /// 将Excel DataTable的数据转成单据List
        /// </summary>
        void DataTableToBillList(DataTable excelData);
        void HashObjectListToBillList(List<HashObject> billListData);
        
        /// <summary>
        /// 保存单据
        /// </summary>
        void SaveBill();

        /// <summary>
        /// 处理验证信息
        /// </summary>
        DataTable DealMessage(DataTable excelData, string validOrSave = "验证");


    }
}
