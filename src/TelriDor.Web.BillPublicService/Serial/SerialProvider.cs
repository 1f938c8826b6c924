/*
 * Reads the serial numbers and two remark columns for one bill through a stored procedure, either
 * on its own connection or on a caller's connection inside that caller's transaction. It then
 * copies the matching row onto a detail entity. The list that GetSerialColumns returns is the
 * input SetSerialColumns expects, one lookup per detail row.
 */
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.Serial.Entity;
using TelriDor.Web.Models.Serial;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.BillPublicService.Serial
{
    public class SerialProvider
    {
        /// <summary>
        /// 获取主单据的序列号和备注1和备注2
        /// </summary>
        /// <param name="dto">输入主单据ID和单据类型</param>
        public IList<SerialDto> GetSerialColumns(SerialProvider_InParams dto)
        {
            SqlDbParameters sp = new SqlDbParameters();
            sp.Add("@billNumberID", dto.BillNumberId);
            sp.Add("@BillType", dto.billtype);
            // The connection comes from the container-resolved factory and is disposed when the
            // block ends; ToList runs inside the block, so all rows are read before disposal.
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return conn.Query<SerialDto>("[GP_QuerySerial_BillDetail]", sp,null,true,null,System.Data.CommandType.StoredProcedure).ToList();
            }
        }
        /// <summary>
        /// 获取主单据的序列号和备注1和备注2
        /// </summary>
        /// <param name="dto">输入主单据ID和单据类型</param>
        public IList<SerialDto> GetSerialColumns(SerialProvider_InParams dto, IDbContext conn)
        {
            SqlDbParameters sp = new SqlDbParameters();
            sp.Add("@billNumberID", dto.BillNumberId);
            sp.Add("@BillType", dto.billtype);
            // Passing conn.Transaction makes the read take part in the caller's transaction; the
            // caller keeps ownership of the connection and must dispose it.
            return conn.Query<SerialDto>("[GP_QuerySerial_BillDetail]", sp, conn.Transaction, true,null, System.Data.CommandType.StoredProcedure).ToList();
            
        }
        /// <summary>
        /// 设置明细表实体里面的序列号和备注1和备注2字段
        /// </summary>
        public void SetSerialColumns<T>(IList<SerialDto> serialList, T detailEntity,int InOrOut = 0) where T:IBillSerialEntityAgreeOn
        {
            // A null serialList throws here; an empty one leaves the entity untouched.
            if(serialList.Count == 0)
            {
                return;
            }
           // Matches on the detail's ShowOrder, not a row ID, and on direction: with ShowOrder 3
           // and the default InOrOut 0, only a row with BillDetailID 3 and InOrOut 0 qualifies; if
           // several qualify, the first wins.
           var serial = serialList.Where(i => i.BillDetailID == detailEntity.ShowOrder && i.InOrOut== InOrOut).FirstOrDefault();
            if(serial ==null)
            {
                return;
            }
            detailEntity.Serial = serial.Serial;
            detailEntity.Remarks1 = serial.Remarks1;
            detailEntity.Remarks2 = serial.Remarks2;

        }

    }
    public class SerialProvider_InParams
    {
        public string BillNumberId { get; set; }

        /// <summary>
        /// 买卖单据类型
        /// </summary>
        public BillType billtype { get; set; }
    }
}
