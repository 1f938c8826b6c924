/*
 * Supplies bill screens with database lookups and small rule checks. These cover subcontract cost
 * prices, employee status, serial number searches, unit settlement days, print prompt decisions,
 * customer product codes, and saved bill header or bill generation defaults. Each method that
 * queries directly creates its own connection from the _dbConnectionFacotry field and runs one SQL
 * statement or stored procedure inside a using block, so the connection is disposed before the
 * method returns. The print and costing checks read UserConfigSetting instead of the database.
 * GetSerialPtypeRowKtypeInfo merges caller-supplied warehouse data and falls back to
 * GetGoodsOnlyCargo and GetDefaultCargo for the cargo location.
 */
using Galbenia;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.BillPublicService.Common
{
    /// <summary>
    /// 功能: App端单据 公共后台 AppService
    /// 日期: 2016.03.24
    /// </summary>
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {
        #region print优化之前后台源码，不再使用

        /// <summary>
        /// 获得加工或拆解商品的成本价
        /// </summary>
        /// <param name="PID">商品ID</param>
        /// <param name="BID">客户ID</param>
        /// <param name="Qty">数量</param>
        /// <returns>返回成本价</returns>
        public decimal GetSubcontractCostPrice(int PID, int BID, decimal Qty)
        {
            using (var connection = _dbConnectionFacotry.Create())
            {
                // The scalar function returns a single row with one costprice column; the values
                // are bound from the anonymous object's PID, BID and Qty properties.
                var obj = connection.Query<dynamic>("SELECT dbo.F_GetSubcontractCostingPrice(@pid,@bid,@qty) AS costprice", new { PID, BID, Qty }).FirstOrDefault();
                // Returns 0 when no row comes back or the function yields NULL, so callers never
                // see a null price.
                if (obj == null || obj.costprice == null) return 0;
                else return Convert.ToDecimal(obj.costprice);
            }
        }

        /// <summary>
        /// 批量获取成本价（后台批量获取成本价）
        /// </summary>
        /// <param name="dto">商品与客户信息集合</param>
        public IHashObjectList GetSubcontractCostPriceBatch(List<PtypeBtypeDto> dto)
        {
            using (var connection = _dbConnectionFacotry.Create())
            {
                // 定义表格数据（商品信息）
                var parameters = new SqlDbParameters();
                // The whole DTO list is sent in one call as a table-valued parameter, so the
                // stored procedure prices every goods and unit pair in a single round trip.
                parameters.Add("@PTypeList", dto.ToDataTable());
                var iHashObject = connection.Select("Web_SubcontractStockCostPriceBatch", parameters, commandType: CommandType.StoredProcedure);
                return iHashObject;
            }
        }

        #endregion print优化之前后台源码

        #region 辅助方法

        /// <summary>
        /// 检查员工是否离职 true已离职
        /// </summary>
        /// <param name="eid">员工ID</param>
        /// <returns>true已离职，false未离职</returns>
        public bool ValidEtypeIsDelete(int eid)
        {
            using (var connection = _dbConnectionFacotry.Create())
            {
                // FirstOrDefault on int yields 0 when no employee matches. An unknown eid
                // therefore reads as not left, and only a deleted value of exactly 1 counts as
                // left.
                var result = connection.Query<int>("select deleted from bas_employee where eid=@eid", new { eid }).FirstOrDefault();
                return result == 1;
            }
        }

        /// <summary>
        /// 获取序列号信息
        /// </summary>
        /// <returns>返回序列号信息对象集合</returns>
        public List<SerialDto> GetSerialInfos(SerialQueryParamDto serialParam)
        {
            // Builds a one-column table holding the requested serial numbers, which is passed to
            // the stored procedure as a table-valued parameter.
            var dt = new DataTable();
            dt.Columns.Add(new DataColumn("Serial"));

            // serialParam.Serial must not be null or the loop throws. An empty list sends an empty
            // table.
            foreach (var s in serialParam.Serial)
            {
                DataRow dr = dt.NewRow();
                dr["Serial"] = s;
                dt.Rows.Add(dr);
            }

            using (var connection = _dbConnectionFacotry.Create())
            {
                var parameters = new SqlDbParameters();
                // The operator comes from the current session's employee ID, not from serialParam,
                // so results follow whoever is logged in.
                parameters.Add("@OperatorID", SessionManager.EID);
                parameters.Add("@InOrOut", serialParam.InOrOut);
                parameters.Add("@SID", serialParam.SID);
                parameters.Add("@BID", serialParam.BID);
                parameters.Add("@DealBId", serialParam.DealBId);
                parameters.Add("@BillType", serialParam.BillType);
                parameters.Add("@PID", serialParam.PID);
                parameters.Add("@KID", serialParam.KID);
                parameters.Add("@CargoId", serialParam.CargoId);
                parameters.Add("@ItemId", serialParam.ItemId);
                parameters.Add("@GoodsNumber", serialParam.GoodsNumber);
                parameters.Add("@ProduceDate", serialParam.ProduceDate);
                parameters.Add("@ValidDate", serialParam.ValidDate);
                parameters.Add("@CostPrice", serialParam.CostPrice);
                parameters.Add("@WxProperty", serialParam.WxProperty);
                parameters.Add("@LendToSaleOrBuy", serialParam.LendToSaleOrBuy); 
                parameters.Add("@Serial", dt);

                // Each row the stored procedure returns is mapped to one SerialDto by column name.
                return connection.Query<SerialDto>("Web_SearchSerialMore", parameters, commandType: CommandType.StoredProcedure).ToList();
            }
        }

        #endregion 辅助方法

        /// <summary>
        /// 去除中间函数
        /// </summary>
        /// <param name="ModuleID"></param>
        /// <param name="EID"></param>
        /// <returns></returns>
        public System.Data.DataTable GetBillGridVisibleControlRight(string ModuleID, int EID)
        {             
            return new DataTable();
        }

        /// <summary>
        /// 获取报表,打印表头列和表体列信息
        /// </summary>
        /// <param name="ReportName">报表名称</param>
        /// <param name="EID">员工ID</param>
        /// <returns>空的列信息表</returns>
        public System.Data.DataTable GetReportGridVisibleControlRight(string ReportName, int EID)
        {
            return new DataTable();
        }

        /// <summary>
        /// 控制单据打印界面列
        /// </summary>
        [Obsolete("此方法具有无效的返回值，请注意处理")]
        public bool GetBillGridVisibleControlAccurateRight(int BillType, string columname, int EID)
        {
            return false;
        } 

        /// <summary>
        /// 获取销售或采购客户月结结算日等信息
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        public BtypeMonthDayDto GetBtypeMonthDay(int bid)
        {
            // The LEFT JOIN keeps a unit that has no Bas_BType_Assist row. Such a unit comes back
            // with its payment and receipt day columns null instead of being dropped.
            string sql = @" SELECT bb.BID,bb.IsClient,bba.chkfkmonthday,bba.apmonth,bba.fkmonthday,bba.paymentLTime,
                                bba.chkskmonthday,bba.armonth,bba.skmonthday,bba.ARLimitTime
                            FROM dbo.Bas_BType bb
                            LEFT JOIN dbo.Bas_BType_Assist bba ON bb.BID = bba.BID
                            WHERE bb.BID = @BID";

            using (var connection = _dbConnectionFacotry.Create())
            {
                // Returns null when no unit has the given BID.
                return connection.Query<BtypeMonthDayDto>(sql, new { BID = bid }).FirstOrDefault();
            }
        }

        /// <summary>
        /// 方法功能：判断指定单据保存后是否有打印提示;
        /// 开发日期：2012-11-07;
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <param name="flag">1表示审核后打印标识</param>
        /// <returns></returns>
        public bool IsPrintTipRequired(int billtype, int flag = 0)
        {
            // Both skip flags are read once and reused by the branches below.
            bool isPrintOrderPromptSkip = UserConfigSetting.BillPrintOrderSkip(billtype);
            bool isPrintDraftPromptSkip = UserConfigSetting.BillPrintDraftSkip(billtype);
            // The branches are checked in order and the first match wins. A retail sale bill being
            // printed after review (flag 1), with retail direct print and order printing both
            // enabled, returns true whatever the skip settings are.
            if (billtype == (int)BillType.RETAILSALE_VCHTYPE && flag == 1 && UserConfigSetting.RetailbillDirectPrint && UserConfigSetting.BillPrintOrder(BillType.RETAILSALE_VCHTYPE))
            {
                return true;
            }
            else if (isPrintDraftPromptSkip && isPrintOrderPromptSkip)
            {
                // When both the draft and the order prompt skips are set, the result is true for
                // every bill type and flag.
                return true;
            }
            else if (BillTypesHelper.IsPrintTipRequired((BillType)billtype) && isPrintOrderPromptSkip && flag == 1)
            {
                // Only bill types that need a print tip reach this branch. They also need the
                // order skip set and flag 1.
                return true;
            }
            else if ((BillTypesHelper.IsPrintTipRequired((BillType)billtype) == false || flag == 0) && isPrintDraftPromptSkip)
            {
                // Example: draft skip true, order skip false, a bill type that needs a tip, and
                // flag 1. Branch two fails, branch three fails because order skip is false, and
                // here the bracket is false, so the method returns false.
                return true;
            }

            return false;

        }

        /// <summary>
        /// 获取客户订单代码
        /// </summary>
        /// <param name="bid">客户ID</param>
        /// <param name="pid">商品ID</param>
        /// <returns></returns>
        public IHashObject GetCustomerCode(int bid, int pid)
        {
            using (var connection = _dbConnectionFacotry.Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@pid", pid);
                parameters.Add("@bid", bid);

                // Looks up the customer's own code, name, type and standard for this goods and
                // unit pair.
                var iHashObj = connection.Select("SELECT PBUsercode,pbfullname,pbtype,pbstandard,_ID FROM Bas_PType_PBUsercode WHERE PID = @PID AND BID = @BID", parameters, commandType: CommandType.Text);

                // A row is returned only when exactly one match exists. Zero matches or duplicates
                // both give an empty HashObject, so callers must check for missing keys rather
                // than null.
                if (iHashObj.Count == 1) return iHashObj[0];
                else return new HashObject();
            }
        }

        /// <summary>
        /// 检查是否允许期初单或成本调整单采用序列号日期生码成本模式
        /// </summary>
        /// <returns></returns>
        public bool AllowDateGoodsnumberCosting()
        {
            //以下成本方式允许使用序列号日期生码成本模式
            if ((UserConfigSetting.Costing == (int)CostType.First || UserConfigSetting.Costing == (int)CostType.后进先出 || UserConfigSetting.Costing == (int)CostType.保质期内日期先进先出) ||
                UserConfigSetting.Costing == (int)CostType.Specified)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns the serial numbers of one goods item in one warehouse as a single string, in the
        /// order the query returns them. The values are joined by the separator character used
        /// below, with no leading or trailing separator, and an empty string means no match.
        /// </summary>
        public string GetAllSerialInfos(int kid, int pid)
        {
            string allSerial = "";
            var dt = new DataTable();
            if (!string.IsNullOrEmpty(kid.ToString()) && !string.IsNullOrEmpty(pid.ToString()))
            {
                using (var dbContext = _dbConnectionFacotry.Create())
                {
                    // (允许库存状态) 状态为出库(1)移库(7)的才允许查到
                    dt = dbContext.QueryDataTable("SELECT Serial FROM  Main_CruPtypeSerial WHERE KID = @kid AND pid = @pid AND State IN (1,7)", new { kid,pid });
                    // The loop runs only when the query produced a table. Zero rows leave
                    // allSerial empty.
                    if(dt != null)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            // Only the first serial is added without a separator, so two rows "A"
                            // and "B" become "A", then "A" + separator + "B".
                            if (i == 0)
                            {
                                allSerial +=  dt.Rows[i]["Serial"].ToString();
                            }
                            else
                            {
                                allSerial = allSerial + "я" + dt.Rows[i]["Serial"].ToString();
                            }
                        }
                    }
                  
                }
            }
            return allSerial;
        }

        #region 单据判断权限所需的方法

        /// <summary>
        /// 方法功能：缓存内取单据排版信息;
        /// 开发日期：2011-02-16;
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <param name="eid">员工ID</param>
        /// <returns>返回，缓存内取单据排版信息</returns>
        public BillHeaderDto GetBillPhysicalMemory(BillType billtype, int eid)
        {
            // Reads the header defaults saved for this bill type and operator, with display names
            // joined in. Discount is taken only when the GridType config value is '2' or '4',
            // otherwise 1. Tax is taken only when it is '1' or '4', otherwise 0. prepricenum picks
            // the deal unit's buy price type for one list of bill types, its sale price type for
            // another, and 0 for the rest.
            string sql = @" select s.SID, st.FullName AS SFullName,s.cid,
                           s.BID, b.FullName AS BFullName,
                           s.DealBID, db.FullName AS DealBName ,
                           s.EID,e.FullName AS EFullName,
                           s.DID, d.FullName AS DFullName,
                           s.KInID, kin.FullName AS KInFullName,
                           s.KOutID, kout.FullName AS KOutFullName,
                           s.Rate
                           ,(SELECT TOP 1 CASE WHEN  value='2' OR value='4' THEN  s.Discount   ELSE 1 END FROM  Sys_Userconfig   where configname='GridType') as discount 
                           ,(SELECT TOP 1 CASE WHEN  value='1' OR value='4' THEN  s.tax   ELSE 0 END FROM  Sys_Userconfig   where configname='GridType') as tax 
                           ,s.Aid,ac.FullName AS afullname,ac.TypeID,ac.ParId,s.SettleStyle,s.PacketDiff,s.ARType,s.IfTrashInStock,s.IsAutoGenerateMaterBill,s.ModifyProductionMaterialQty
                           ,case when @billtype in (204, 185, 301, 34, 6, 161, 126) then db.buypricetype when @billtype in (184, 305, 215, 300, 313, 11, 45, 160, 139, 12, 46) then db.salepricetype else 0 end prepricenum
                           ,makeoutmode
                            from Sys_RecordInfo s
                           LEFT  JOIN dbo.Bas_BType b ON b.BID = s.BID
                           LEFT JOIN dbo.Bas_BType db ON db.BID = s.DealBID
                           LEFT JOIN dbo.Bas_Employee e ON e.EID = s.EID
                           LEFT JOIN dbo.Bas_Department d ON d.DID = s.DID
                           LEFT JOIN dbo.Bas_Stock kin ON kin.KID=s.KInID
                           LEFT JOIN dbo.Bas_Stock kout ON kout.KID=s.KOutID
                           LEFT JOIN dbo.Bas_SType st ON st.SID = s.SID
                           LEFT JOIN DBO.Ac_Items ac ON ac.AId=s.aid
                           where billtype=@billtype and OPID=@eid";

            BillHeaderDto BillHeader = new BillHeaderDto();

            using (var connection = _dbConnectionFacotry.Create())
            {
                // This assignment overwrites the object created above. With no saved record the
                // result is null.
                BillHeader = connection.Query<BillHeaderDto>(sql, new { billtype = billtype, eid = eid }).FirstOrDefault();
                var mult = new List<MultipleAccount.ATypeDetailEntity>();
                var entity = new MultipleAccount.ATypeDetailEntity();
                // Callers get null, not an empty DTO, when nothing was saved.
                if (BillHeader == null) return null;
                // AID is nullable, and the lifted comparison is false when it is null. In that
                // case the account list stays empty.
                if (BillHeader.AID > 0)
                {
                    entity.AID = BillHeader.AID ?? 0;
                    entity.ParID = BillHeader.ParId;
                    entity.ATypeID = BillHeader.TypeId;
                    entity.AFullName = BillHeader.AFullName;
                    mult.Add(entity);
                }
                // MultAType is always set on a non-null header. It holds one entry built from the
                // saved account when AID is positive, and is empty otherwise.
                BillHeader.MultAType = mult;
                return BillHeader;
            }
        }

        /// <summary>
        /// 方法功能：取生单记录;
        /// 开发日期：2011-02-16;
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <param name="pageID">排版ID</param>
        /// <param name="eid">员工ID</param>
        /// <returns>返回生单记录</returns>
        public IHashObject GetGeBillRecord(BillType billtype, string pageID, int eid)
        {
            // Loads the generation settings stored per bill type, operator and page layout ID.
            // Unit, warehouses, employee, department and receivable or payable accounts are joined
            // to their full names.
            string sql = @" select
                           GenType,GenBillIsPass,GenScope,GridCount,
                           GenGatheringBill,GenPaymentBill,
                           s.BID, b.FullName AS BFullName,
                           s.KOUTID, kout.FullName AS KOUTFullName,
                           s.KID, k.FullName AS KFullName,
                           s.EID,e.FullName AS EFullName,
                           s.DID, d.FullName AS DFullName,
                           s.Record,s.ARAID,s.APAID,
                           ar.FullName ARFullName,ap.FullName APFullName
                           from Bill_GenBillRecord s
                           LEFT  JOIN dbo.Bas_BType b ON b.BID = s.BID
                           LEFT JOIN dbo.Bas_Employee e ON e.EID = s.EID
                           LEFT JOIN dbo.Bas_Department d ON d.DID = s.DID
                           LEFT JOIN dbo.Bas_Stock k ON k.KID=s.KID
                           LEFT JOIN dbo.Bas_Stock kout ON kout.KID=s.KOUTID
                           LEFT JOIN dbo.AC_Items ar ON ar.AID=s.ARAID
                           LEFT JOIN dbo.AC_Items ap ON ap.AID=s.APAID
                           where billtype=@billtype and OperatorID=@eid and pageID=@pageID";

            using (var connection = _dbConnectionFacotry.Create())
            {
                // Only the first matching row is used. The three filters together identify one
                // saved record.
                return connection.SelectFirstRow(sql, new { billtype = billtype, eid = eid, pageID = pageID }, commandType: CommandType.Text);
            }
        }

        /// <summary>
        /// 查询杂项出库类型默认值
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        public IHashObject GetBillOtherInOutType(BillType billtype)
        {
            // The INNER JOIN keeps only business types whose AID exists in Ac_Items. Ordering by
            // id makes the lowest id the default.
            string sql = @"select a.id,a.FullName
                           from Sys_BusinessType a
                           inner join dbo.Ac_Items B ON B.AId=A.AID
                           where billtype=@billtype order by a.id";

            using (var connection = _dbConnectionFacotry.Create())
            {
                // Returns the first row, which is the lowest-id business type for the bill type.
                return connection.SelectFirstRow(sql, new { billtype = billtype }, commandType: CommandType.Text);
            }
        }

        /// <summary>
        /// 获取序列号商品信息
        /// </summary>
        /// <param name="ptypeRow">序列号商品信息</param>
        /// <param name="headKtype">表头仓库信息</param>
        /// <param name="bodyKtype">表体仓库信息</param>
        /// <param name="focusedRowKtype">当前行仓库信息</param>
        /// <param name="BillType">单据类型</param>
        /// <param name="db">数据库链接</param>
        /// <returns>返回序列号商品信息</returns>
        public KtypeCargoDto GetSerialPtypeRowKtypeInfo(SerialPtypeDto ptypeRow, KtypeCargoDto headKtype, KtypeCargoDto bodyKtype, KtypeCargoDto focusedRowKtype, BillType BillType, IDbContext db)
        {
            // Picks the warehouse and cargo location for a serial goods row. Which source wins
            // depends on whether multiple warehouses are enabled for this bill type.
            KtypeCargoDto dto = new KtypeCargoDto();
            // 未启用多仓
            if (!MulStockSetting.GetIsMulStock(BillType))
            {
                // Without multiple warehouses, the header warehouse has priority and the focused
                // row's warehouse is used only when the header has none.
                if (headKtype.KID > 0)
                {
                    dto.KID = headKtype.KID;
                    dto.KFullName = headKtype.KFullName;
                }
                else if (focusedRowKtype.KID > 0)
                {
                    dto.KID = focusedRowKtype.KID;
                    dto.KFullName = focusedRowKtype.KFullName;
                }

                // A cargo location on the focused row ends the method at once. That skips the
                // lookups below even if no warehouse was found.
                if (focusedRowKtype.CargoID > 0)
                {
                    dto.CargoID = focusedRowKtype.CargoID;
                    dto.CargoFullName = focusedRowKtype.CargoFullName;
                    return dto;
                }
            }
            else
            {
                // 入库单据所有入库都需指定仓库
                if (focusedRowKtype.KID > 0)
                {
                    // With multiple warehouses the order is focused row, then the goods row's
                    // assigned warehouse, then the body, then the header. Example: focused KID 0,
                    // AssignKid 5, body KID 3 gives KID 5.
                    dto.KID = focusedRowKtype.KID;
                    dto.KFullName = focusedRowKtype.KFullName;

                    // The focused row's cargo location is taken only together with its own
                    // warehouse.
                    if (focusedRowKtype.CargoID > 0)
                    {
                        dto.CargoID = focusedRowKtype.CargoID;
                        dto.CargoFullName = focusedRowKtype.CargoFullName;
                        return dto;
                    }
                }
                else if (ptypeRow.AssignKid > 0)
                {
                    dto.KID = ptypeRow.AssignKid;
                    dto.KFullName = ptypeRow.AssignKfullname;
                }
                else if (bodyKtype.KID > 0)
                {
                    dto.KID = bodyKtype.KID;
                    dto.KFullName = bodyKtype.KFullName;
                }
                else if (headKtype.KID > 0)
                {
                    dto.KID = headKtype.KID;
                    dto.KFullName = headKtype.KFullName;
                }
            }

            // Cargo is looked up only when a warehouse was chosen but no cargo location came from
            // the inputs.
            if (dto.KID > 0 && dto.CargoID == 0)
            {
                // A location tied to this goods item, warehouse and item is tried first.
                var cargo = GetGoodsOnlyCargo(ptypeRow.PID, dto.KID, ptypeRow.ItemID);
                if (cargo == null)
                {
                    // Falls back to the warehouse's default location. If that is missing too, the
                    // warehouse is returned with CargoID still 0.
                    cargo = GetDefaultCargo(dto.KID);
                    if (cargo == null) return dto;
                }

                dto.CargoID = cargo.CargoID;
                dto.CargoFullName = cargo.CargoFullName;
            }

            return dto;
        }

        #endregion 单据判断权限所需的方法
    }
}
