/*
 * Turns a detail row's packed serial and remark strings into one entity per serial, appended to a
 * list the caller owns. Both overloads split the strings the same way; the second also stamps a
 * direction value on each row.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.Serial.Entity;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.BillPublicService.Serial
{
    public class SerialService
    {
 

        /// <summary>
        /// 保存之前,整理明细表的序列号和备注1和备注2字段,将它们插入临时表
        /// </summary>
        /// <param name="serialDt">序列号临时表</param>
        /// <param name="serial">附加序列号,比如10101010,10101011,需要拆分成一行一个序列号并且可以合单</param>
        /// <param name="remarks1">附加备注1</param>
        /// <param name="remarks2">附加备注2</param>
        /// <param name="billNumberId">单据ID</param>
        /// <param name="rowNumber">明细ID号</param>
        public void AppendSerialToTable(List<SerialEntity> serialDt,
            string serial, 
            string remarks1,
            string remarks2,
            long billNumberId,
            int  rowNumber)
        {
            // A null or empty serial adds nothing, but remarks1 and remarks2 are split without a
            // check afterwards, so they must be non-null whenever serial has text.
            if(string.IsNullOrEmpty(serial))
            {
                return;
            }

            // Empty serial pieces are dropped while remark pieces are kept, so remark i pairs with
            // the i-th non-empty serial: serial "AяB" with remarks1 "x" gives A with remark x and
            // B with an empty remark.
            List<string> serialList = serial.Split('я').Where(i => !string.IsNullOrEmpty(i)).ToList();
            List<string> remarks1List = remarks1.Split('я').ToList();
            List<string> remarks2List = remarks2.Split('я').ToList();
            // ShowOrder is 1-based within this detail row; the list is only appended to, so
            // calling twice for the same row adds duplicate rows.
            for (int i = 0; i < serialList.Count(); i++)
            {
                serialDt.Add(new SerialEntity()
                {
                    BillNumberId = billNumberId,
                    BillDetailID = rowNumber,
                    Serial =serialList[i],
                    Remarks1 = remarks1List.Count>i? remarks1List[i].AsEmptyIfNull():string.Empty,
                    Remarks2 = remarks2List.Count>i? remarks2List[i].AsEmptyIfNull():string.Empty,
                    ShowOrder = i+1
                });
            }
        }

        /// <summary>
        /// Uses the same splitting as the overload above, but each row carries inOrOut, which
        /// defaults to -1 here while SerialProvider.SetSerialColumns matches 0 by default.
        /// </summary>
        public void AppendSerialToTable(List<SerialInOutEntity> serialDt,
           string serial,
           string remarks1,
           string remarks2,
           long billNumberId,
           int rowNumber,
           int inOrOut = -1)
        {
            if (string.IsNullOrEmpty(serial))
            {
                return;
            }

            List<string> serialList = serial.Split('я').Where(i => !string.IsNullOrEmpty(i)).ToList();
            List<string> remarks1List = remarks1.Split('я').ToList();
            List<string> remarks2List = remarks2.Split('я').ToList();
            for (int i = 0; i < serialList.Count(); i++)
            {
                serialDt.Add(new SerialInOutEntity()
                {
                    BillNumberId = billNumberId,
                    BillDetailID = rowNumber,
                    Serial = serialList[i],
                    Remarks1 = remarks1List.Count > i ? remarks1List[i].AsEmptyIfNull() : string.Empty,
                    Remarks2 = remarks2List.Count > i ? remarks2List[i].AsEmptyIfNull() : string.Empty,
                    ShowOrder = i + 1,
                    InOrOut = inOrOut
                });
            }
        }
    }
}
