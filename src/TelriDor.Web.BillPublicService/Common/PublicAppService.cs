/*
 * Reads product unit and conversion-rate data, unit prices, product details and the handling
 * employee of a trading partner or workshop for bill screens. Each method opens its own database
 * context, runs SQL text or a stored procedure, maps the rows to DTOs and disposes the context
 * before returning. The unit lookups choose which product column holds the bill's default unit
 * from the bill type, splice that column name into the SQL, then attach the product's auxiliary
 * units from a second query on the same context. The two employee lookups first check whether the
 * linked employee is deleted, then call a procedure, then blank the department fields when the
 * operator checks fail.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using JalviTec.ORM;
using System.Data;
using System.Dynamic;
using TelriDor.Web.Config;
using TelriDor.PushMessageSDK;

namespace TelriDor.Web.BillPublicService.Common
{
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {
        /// <summary>
        /// 是否启用对表字段的缓存管理
        /// </summary>
        public bool _IsIni { get; set; } = false;

        /// <summary>
        /// Factory used by every method except GetPTypeInfo; each call to Create gives a fresh
        /// context that the method disposes through its using block, so no context is shared
        /// between calls.
        /// </summary>
        private IDbContextFactory _dbConnectionFacotry;

        /// <summary>
        /// 多账套服务
        /// </summary>
        private MultipleAccountAsBillService multAccountAppService;

        /// <summary>
        /// 价格字典：
        ///     key:int数值对应BillPrice对象中的属性InputUnitPriceType
        ///     value:对应的价格名称
        /// </summary>
        private Dictionary<int, string> PriceSourceDic = new Dictionary<int, string>();

        /// <summary>
        /// Both dependencies are supplied by the container because the class is registered as
        /// transient.
        /// </summary>
        public PublicAppService(IDbContextFactory dbConnectionFacotry, MultipleAccountAsBillService _multAccountAppService)
        {
            _dbConnectionFacotry = dbConnectionFacotry;
            multAccountAppService = _multAccountAppService;
        }

        #region 商品基本信息和单位信息、系数信息

        /// <summary>
        /// 获取商品的单位和辅单位信息
        /// </summary>
        /// <param name="pidList">商品代号列表</param>
        /// <param name="billType">单据类型</param>
        /// <returns></returns>
        public List<PtypeUnitsDto> GetPtypeUnitInfoList(List<int> pidList, BillType billType)
        {
            // The {0} placeholder is filled by string.Format with the default-unit column name.
            // The base-unit joins are INNER, so a product lacking its base unit or base rate row
            // is left out of the result. The default-unit and float-unit joins are LEFT, so those
            // fields come back null when missing. The join on f_split limits the rows to the
            // comma-separated PIDs.
            string sql = @"SELECT
                                p.PID,p.typeId,p.ParId,p.IfUseGoodsNum,
                                p.BaseUnitId AS uid,
                                pu.FullName AS unit,
                                pua.UnitRate AS rate,
                                puam.UID AS muid,
                                pum.FullName AS munit,
                                puam.UnitRate AS munitrate,
                                pun.FullName AS FloatUnit ,
                                p.FloatUID AS FloatUID ,
                                puan.UnitRate AS FloatUnitRate
                            FROM dbo.Bas_PType p
                            LEFT JOIN Bas_PType_Unit pun ON p.FloatUID = pun.UID
                            LEFT JOIN Bas_PType_Unit_Assist puan ON p.PID = puan.PID AND p.FloatUID = puan.UID
                            INNER JOIN Bas_PType_Unit pu ON p.BaseUnitId = pu.UID
                            INNER JOIN Bas_PType_Unit_Assist pua ON p.PID = pua.PID AND p.BaseUnitId = pua.UID
                            LEFT JOIN Bas_PType_Unit pum ON p.{0} = pum.UID
                            LEFT JOIN Bas_PType_Unit_Assist puam ON p.PID = puam.PID AND p.{0} = puam.UID
                            INNER JOIN dbo.f_split(@PIDS,',') A ON p.PID=A.a ";


            string unitField = string.Empty; //主单位对应的列名
            // A non-empty value is used as a prefix for the column name; for example, a prefix of
            // buy gives the column buyunitid.
            string unitFiledOfUnitsTable = CheckBillTypeModel(billType);
            if (!string.IsNullOrEmpty(unitFiledOfUnitsTable))
            {
                unitField = unitFiledOfUnitsTable + "unitid"; //从BillType对应的商品单位数据表获取主单位id的列名
            }
            else
            {
                // Null or empty from CheckBillTypeModel falls back to the sale unit column.
                unitField = "saleunitid"; //默认从销售单位获取商品的普通默认单位
            }
            //查询语句
            SqlDbParameters query_param = new SqlDbParameters();

            using (IDbContext dbContext = _dbConnectionFacotry.Create())
            {
                // The ids are sent as one comma-separated string, for example [3, 7, 12] becomes
                // "3,7,12"; a null pidList makes string.Join throw.
                string pidStr = string.Join(",", pidList);
                // The same parameter set is reused by the auxiliary-unit query below, so both
                // queries cover the same products.
                query_param.Add("@PIDS", pidStr);
            
                // The column name is formatted into the SQL text rather than passed as a
                // parameter, because SQL parameters cannot name columns.
                List<PtypeUnitsDto> ptypeUnits = dbContext.Query<PtypeUnitsDto>(string.Format(sql, unitField), query_param).ToList();
                //查询辅助单位
                List<Assistant> asss = dbContext.Query<Assistant>(@"
                        SELECT AU.PID,AU.UID AS assistantuid,pu.FullName AS assistantunit ,AU.UnitRate AS assistantunitrate
                        FROM Bas_PType_AuxiliaryUnits AU
                        INNER JOIN Bas_PType_Unit PU ON PU.UId = AU.UID
                        INNER JOIN dbo.f_split(@PIDS,',') A ON AU.PID=A.a
                        ORDER BY AU.PID,AU.UnitRate", query_param).ToList();
                // Auxiliary units are matched to products in memory. The query sorts them by PID
                // and then by UnitRate, so each product's list is in ascending rate order. A
                // product with no auxiliary units gets an empty list.
                ptypeUnits.ForEach(ptypeUnit =>
                {
                    //赋值自定义单位辅助信息
                    ptypeUnit.CustomAssistantUnits = asss.Where(ass => ass.PID == ptypeUnit.PID).ToList();
                });
                return ptypeUnits;
            }
        }

        /// <summary>
        /// 查询商品的单位和辅单位信息
        /// </summary>
        /// <param name="pid">商品代号</param>
        /// <param name="billType">单据类型</param>
        /// <returns></returns>
        public PtypeUnitsDto GetPtypeUnitInfo(int pid, BillType billType)
        {
            //重新获取系数字段
            string sql = @"SELECT
                                p.PID,p.typeId,p.ParId,p.IfUseGoodsNum,
                                (SELECT TOP 1 STUFF((SELECT ';'+EntryCode FROM dbo.Bas_PType_EntryCode
                                    WHERE PID=p.PID AND UId=-1
                                    FOR XML PATH('')),1,1,'')
                                ) AS PtypeCode,
                                p.BaseUnitId AS uid,
                                pu.FullName AS unit,
                                pua.UnitRate AS rate,
                                p.{0} AS muid,
                                pum.FullName AS munit,
                                puam.UnitRate AS munitrate,
                                (SELECT TOP 1 STUFF((SELECT ';'+EntryCode FROM dbo.Bas_PType_EntryCode
                                    WHERE PID=p.PID AND UId=p.{0}
                                    FOR XML PATH('')),1,1,'')
                                ) AS MUnitCode,
                                pun.FullName AS FloatUnit ,
                                p.FloatUID AS FloatUID ,
                                puan.UnitRate AS FloatUnitRate ,
                                VPA.auxrate1,
                                VPA.auxrate2,
                                VPA.auxrate3,
                                VPA.auxfullname1,
                                VPA.auxfullname2,
                                VPA.auxfullname3
                            FROM dbo.Bas_PType p
                            LEFT JOIN V_PType_AuxiliaryUnits VPA ON P.PID = VPA.PID
                            LEFT JOIN Bas_PType_Unit pun ON p.FloatUID = pun.UID
                            LEFT JOIN Bas_PType_Unit_Assist puan ON p.PID = puan.PID AND p.FloatUID = puan.UID
                            INNER JOIN Bas_PType_Unit pu ON p.BaseUnitId = pu.UID
                            INNER JOIN Bas_PType_Unit_Assist pua ON p.PID = pua.PID AND p.BaseUnitId = pua.UID
                            INNER JOIN Bas_PType_Unit pum ON p.{0} = pum.UID
                            INNER JOIN Bas_PType_Unit_Assist puam ON p.PID = puam.PID AND p.{0} = puam.UID
                            WHERE p.PID=@PID ";
            // The switch below maps purchase bills to buyunitid, sales and related bills to
            // saleunitid, and stock-movement bills to stockunitid. Any other type falls through to
            // saleunitid, which is the same result CheckBillTypeModel's fallback gives in the list
            // method.
            string unitField = string.Empty; //主单位对应的列名
            switch (billType)
            {
                case BillType.BUY_VCHTYPE:
                case BillType.BUYBACK_VCHTYPE:
                case BillType.BUYORDER_VCHTYPE:
                case BillType.BUYREQUESTBILL_VCHTYPE:
                case BillType.采购预算:
                case BillType.外购入库:
                case BillType.外购退货:
                case BillType.采购材料检验单:
                case BillType.采购费用单:
                case BillType.采购运费单:
                case BillType.海关代缴进口增值税发票:
                case BillType.进口资料登记:
                case BillType.采购根据销售断码:
                case BillType.采购运费分摊单:
                case BillType.采购运费分摊单删除:
                case BillType.INVOICE_BUY_VCHTYPE:
                case BillType.采购发票退回:
                case BillType.采购发票根据订单:
                case BillType.采购发票根据检验:
                case BillType.采购发票根据入库:
                    // Every purchase-side case shares this column, so adding a purchase bill type
                    // means adding its case here.
                    unitField = "buyunitid";
                    break;


                case BillType.SALE_VCHTYPE:
                case BillType.SALEBACK_VCHTYPE:
                case BillType.SALEORDER_VCHTYPE:
                case BillType.出口发票:
                case BillType.销售预算:
                case BillType.发票:
                case BillType.批核:
                case BillType.套装出货:
                case BillType.换货出货:
                case BillType.销售工销开票:
                case BillType.成品入库:
                case BillType.生产退料:
                case BillType.组装确认:
                case BillType.出口装箱:
                case BillType.销售通知:
                case BillType.备料单:
                case BillType.送货单:
                case BillType.零售确认:
                case BillType.OffsetOrder:
                case BillType.欠货调配:
                case BillType.开票计划:
                case BillType.OTHEROUTBILL_VCHTYPE:
                case BillType.OTHERINBILLL_VCHTYPE:
                    unitField = "saleunitid";
                    break;
                case BillType.委托收货:
                case BillType.委托发货:
                case BillType.借料出库:
                case BillType.还料入库:
                case BillType.委外订单:
                case BillType.拆零入库:
                case BillType.拆零出库:
                case BillType.PACKET_VCHTYPE:
                case BillType.表装单:
                case BillType.进仓单:
                case BillType.SELFMADE_MATERIALBILL_VCHTYPE:
                    // Consignment, lending, splitting, outsourcing and packing bills use the stock
                    // unit.
                    unitField = "stockunitid";
                    break;
                default:
                    // Unlisted bill types, including any added to the enum later, use the sale
                    // unit.
                    unitField = "saleunitid";
                    break;
            }
            // Unlike the list query, this SQL joins the default unit with INNER joins. A product
            // whose default-unit row or rate row is missing returns no row, and the method then
            // returns null. PtypeCode and MUnitCode join the matching entry codes with ';' via FOR
            // XML PATH, and STUFF removes the leading separator; for example, codes A1 and B2 give
            // ";A1;B2" and then "A1;B2".
            SqlDbParameters pidParam = new SqlDbParameters();
            using (IDbContext dbContext = _dbConnectionFacotry.Create())
            {
                pidParam.Add("@PID", pid);
                // Only the column name chosen by the switch is formatted in; the pid stays a
                // parameter.
                var fsql = string.Format(sql, unitField);
                // FirstOrDefault is null when no row matches, for example an unknown pid or a
                // missing default-unit row, and null is then returned.
                var ptypeInfo = dbContext.Query<PtypeUnitsDto>(fsql, pidParam).FirstOrDefault();
                if (ptypeInfo == null)
                {
                    return null;
                }
                //查询辅助单位
                ptypeInfo.CustomAssistantUnits = dbContext.Query<Assistant>(@"SELECT  AU.UID AS assistantuid,pu.FullName AS assistantunit ,AU.UnitRate AS assistantunitrate FROM Bas_PType_AuxiliaryUnits AU
                                            INNER JOIN Bas_PType_Unit PU ON PU.UId = AU.UID WHERE AU.PID= @PID ORDER BY AU.UnitRate", pidParam).ToList();
                // CustomAssistantUnits is filled from the second query, which reuses pidParam and
                // sorts by UnitRate ascending.
                return ptypeInfo;
            }
        }

        /// <summary>
        /// 根据子单位id查询商品单位信息
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="muid"></param>
        /// <returns></returns>
        public PtypeUnitsDto GetPtypeUnitInfoByMUID(int pid, int muid)
        {
            //重新获取系数字段
            string sql = @"
                    SELECT
                        p.PID,p.typeId,p.ParId,p.IfUseGoodsNum,
                        p.BaseUnitId AS uid,
                        pu.FullName AS unit,
                        pua.UnitRate AS rate,
                        puam.UID AS muid,
                        pum.FullName AS munit,
                        puam.UnitRate AS munitrate,
                        pun.FullName AS FloatUnit ,
                        p.FloatUID AS FloatUID ,
                        puan.UnitRate AS FloatUnitRate
                    FROM dbo.Bas_PType p
                    LEFT JOIN Bas_PType_Unit pun ON p.FloatUID = pun.UID
                    LEFT JOIN Bas_PType_Unit_Assist puan ON p.PID = puan.PID AND p.FloatUID = puan.UID
                    INNER JOIN Bas_PType_Unit pu ON p.BaseUnitId = pu.UID
                    INNER JOIN Bas_PType_Unit_Assist pua ON p.PID = pua.PID AND p.BaseUnitId = pua.UID
                    LEFT JOIN Bas_PType_Unit pum ON pum.UId=@MUID
                    LEFT JOIN Bas_PType_Unit_Assist puam ON p.PID = puam.PID AND puam.UID=@MUID
                    WHERE p.PID=@PID";
            // Here the default unit comes from the muid argument rather than from a product
            // column. Its joins are LEFT, so a muid that does not exist, or has no rate row for
            // this product, still yields a row, but muid, munit and munitrate are null in it.
            SqlDbParameters pidParam = new SqlDbParameters();
            using (IDbContext dbContext = _dbConnectionFacotry.Create())
            {
                pidParam.Add("@PID", pid);
                // @MUID is used in both default-unit joins; @PID also feeds the auxiliary-unit
                // query below.
                pidParam.Add("@MUID", muid);
                // As in the single lookup, an unknown pid gives null here, and null is then
                // returned.
                var ptypeInfo = dbContext.Query<PtypeUnitsDto>(sql, pidParam).FirstOrDefault();
                if (ptypeInfo == null)
                {
                    return null;
                }
                //查询辅助单位
                ptypeInfo.CustomAssistantUnits = dbContext.Query<Assistant>(@"SELECT  AU.UID AS assistantuid,pu.FullName AS assistantunit ,AU.UnitRate AS assistantunitrate FROM Bas_PType_AuxiliaryUnits AU
                                            INNER JOIN Bas_PType_Unit PU ON PU.UId = AU.UID WHERE AU.PID= @PID ORDER BY AU.UnitRate", pidParam).ToList();
                return ptypeInfo;
            }
        }
        #endregion

        #region 调用商品资料组件

        /// <summary>
        /// 调用商品资料组件(Web_QueryConvertUnitPriceInfo)，查询商品单位价格信息
        /// </summary>
        /// <param name="queryParam"></param>
        /// <returns></returns>
        public List<PtypePriceDto> GetPtypePriceList(PtypePriceQueryParamsDto queryParam)
        {
            // All twelve fields of queryParam are passed straight to the
            // Web_QueryConvertUnitPriceInfo procedure; a null queryParam throws on the first field
            // access.
            using (IDbContext dbContext = _dbConnectionFacotry.Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@MUID", queryParam.MUID);
                param.Add("@PID", queryParam.PID);
                param.Add("@CID", queryParam.CID);
                param.Add("@SID", queryParam.SID);
                param.Add("@BID", queryParam.BID);
                param.Add("@DealBID", queryParam.DealBID);
                param.Add("@BillType", queryParam.BillType);
                param.Add("@KID", queryParam.KID);
                param.Add("@EID", queryParam.EID);
                param.Add("@BillDate", queryParam.BillDate);
                param.Add("@VipCardNo", queryParam.VipCardNo);
                param.Add("@InputPrice", queryParam.InputPrice);
                // The rows are turned into a list inside the using block, so they are read while
                // the context is still open.
                IEnumerable<PtypePriceDto> list = dbContext.Query<PtypePriceDto>("Web_QueryConvertUnitPriceInfo", param, commandType: CommandType.StoredProcedure);
                return list.ToList();
            }
        }
        #endregion

        /// <summary>
        /// 查询往来单位经办人信息
        /// </summary>
        /// <param name="bid"></param>
        /// <param name="eid"></param>
        /// <returns></returns>
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            // 检查往来单位是否含有经办人
            string checkBtypeEidSql = "SELECT isnull(bas_employee.deleted,'') as deleted FROM bas_BTYPE left join bas_employee on bas_BTYPE.eid = bas_employee.eid where bas_BTYPE.bid = @bid";
            // 检查完经办人是否删除之后传进来的经办人信息
            EmployeeDto employeeFromBtype = null;
            using (IDbContext dbContext = _dbConnectionFacotry.Create())
            {
                // The check row comes from the partner's employee joined to Bas_Employee, and
                // deleted is ISNULL-wrapped for partners with no employee. When the linked
                // employee is flagged deleted, null is returned and the procedure is never called.
                if (Convert.ToBoolean(dbContext.Query(checkBtypeEidSql, new { bid }).FirstOrDefault().deleted))
                {
                    return null;
                }
                // The procedure receives both the partner id and the operator's eid; its first
                // row, or null, becomes the result.
                employeeFromBtype = dbContext.Query<EmployeeDto>("GP_QueryBtypeEmployeeInfo", new { bid, @eid = eid }, commandType: CommandType.StoredProcedure).FirstOrDefault();
            }

            // 检查当前操作员权限
            if (employeeFromBtype != null)
            {
                // 经办人的部门id
                int employeeDid = employeeFromBtype.DID;
                // The employee is still returned when either check fails, but without a
                // department. IsEmployeeOper decides from the employee's department and the
                // operator's eid, and IsDepartmentDisable decides from the department alone.
                if (!IsEmployeeOper(employeeDid, eid) || IsDepartmentDisable(employeeDid))
                {
                    // Zero and an empty name are what callers receive when the department must not
                    // be shown.
                    employeeFromBtype.DID = 0;
                    employeeFromBtype.DFullName = string.Empty;
                }
            }
            return employeeFromBtype;
        }

        /// <summary>
        /// 查询商品详细信息
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        public PTypeInfoDto GetPTypeInfo(int pid)
        {
            PTypeInfoDto result = null;
            // Unlike the other methods, this one resolves a factory from IocInstance at call time
            // instead of using the injected _dbConnectionFacotry.
            using (IDbContext dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // The brand and item-type joins are LEFT with ISNULL, so missing ones give empty
                // names instead of dropping the row. Deleted products are not filtered out; the
                // Deleted column is returned so the caller can decide.
                string sql = @"
                    SELECT a.PID,a.IfSerial,a.IfUseGoodsNum,a.BrandID,a.ItemTypeid,ISNULL(c.FullName,'') BrandName,ISNULL(b.FullName,'') ItemTypeFullName,a.Deleted
                    ,a.pqtype,a.pqratio 
                    FROM Bas_PType a
                    LEFT JOIN Bas_PType_ItemType b
                    ON a.ItemTypeid=b.ItemTypeID
                    LEFT JOIN Bas_Brand c
                    ON a.BrandID=c.BrandID
                    WHERE a.PID=@PID
                ";
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@PID", pid);
                // FirstOrDefault gives null for an unknown pid, and result stays null.
                result = dbContext.Query<PTypeInfoDto>(sql,p, commandType: CommandType.Text).FirstOrDefault();
            }
            return result;
        }
        #region 车间相关
        /// <summary>
        /// 查询车间经办人信息
        /// </summary>
        /// <param name="wid"></param>
        /// <param name="eid"></param>
        /// <returns></returns>
        public EmployeeDto GetWtypeEmployeeInfo(int wid, int eid)
        {
            // This is the workshop counterpart of the partner check in GetBtypeEmployeeInfo. It
            // reads the deleted flag of the employee linked to the workshop, and the flag is
            // ISNULL-wrapped for a workshop with no employee.
            string checkWtypeEidSql = @"SELECT ISNULL(e.deleted,'') as deleted FROM Bas_Workshop w
                        LEFT JOIN Bas_Employee e ON w.EID = e.eid where w.WID = @wid";
            EmployeeDto employeeFromWtype = null;
            using (IDbContext dbContext = _dbConnectionFacotry.Create())
            {
                // When the workshop's employee is flagged deleted, null is returned before
                // GP_QueryWtypeEmployeeInfo runs.
                if (Convert.ToBoolean(dbContext.Query(checkWtypeEidSql, new { wid }).FirstOrDefault().deleted))
                {
                    return null;
                }
                // The procedure receives the workshop id and the operator's eid; its first row, or
                // null, is kept.
                employeeFromWtype = dbContext.Query<EmployeeDto>("GP_QueryWtypeEmployeeInfo", new { wid, @eid = eid }, commandType: CommandType.StoredProcedure).FirstOrDefault();
            }
            // 检查当前操作员权限
            if (employeeFromWtype != null)
            {
                // 经办人的部门id
                int employeeDid = employeeFromWtype.DID;
                // The same permission and disabled-department rule as the partner lookup applies.
                // The employee is kept, but its department is cleared when the operator may not
                // see it or the department is disabled.
                if (!IsEmployeeOper(employeeDid, eid) || IsDepartmentDisable(employeeDid))
                {
                    employeeFromWtype.DID = 0;
                    employeeFromWtype.DFullName = string.Empty;
                }
            }
            return employeeFromWtype;
        }
        #endregion
    }
}
