/*
 * Supplies the lookups and checks used while a bill is being edited: stock types, combination
 * product lines, customer or supplier payment terms, member card details, customer product codes,
 * unit rows, serial numbers and the header values remembered for a bill type and operator. The
 * query methods each open their own DbContext from _dbConnectionFacotry inside a using block, run
 * SQL and map the rows, so no connection or result is kept between calls. The print-tip, costing
 * and discount checks decide their answers from UserConfigSetting and, for discounts, from the
 * logged-in employee in SessionManager. QueryCombinationPtypeInfo runs two queries in order, first
 * finding the combination's model ID and then reading that model's detail lines.
 */
using System;
using System.Collections.Generic;
using TelriDor.DbConnection;
using Galbenia.Web.Script;
using System.Linq;
using System.Data;
using Galbenia.Dependency;
using Galbenia.Extensions;
using TelriDor.Web.Core;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using TelriDor.Web.Models;
using System.Web;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Logger;
using TelriDor.Versions;
using TelriDor.Web.Caches;
using TelriDor.ShareHelpers;
using AutoMapper;
using TelriDor.Web.CoreModules.Application.Ptypes.Dtos;
using TelriDor.Web.BasicConfigModules.Application.BillUserConfig;
using TelriDor.Web.BasicConfigModules.Application.BillUserConfig.Dto;
using Checked = TelriDor.Web.Config.Checked;
using Galbenia.Web.UI;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService;

namespace TelriDor.Web.CoreModules.Application.Common
{
    /// <summary>
    /// 单据保存提示验证服务
    /// </summary>
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {
        /// <summary>
        /// 获取库存类型列表
        /// </summary>
        /// <returns>库存类型列表</returns>
        public IHashObjectList GetStockList()
        {
            using (DbContext db = _dbConnectionFacotry.Create())
            {
                // Runs an unfiltered text command over every stock type; callers read the columns
                // by the aliases stocktypeid, stocktypename and type.
                return db.Select("select pst.id as stocktypeid,pst.fullname as stocktypename,pst.type from Bas_ptypestocktype pst ", null, null, null, System.Data.CommandType.Text, true);
            }
        }

        /// <summary>
        /// 获取单据编辑界面某个控件是否显示
        /// </summary>
        /// <returns>返回是否能用</returns>
        [Obsolete("此方法具有无效的返回值，请注意处理")]
        public bool GetBillGridVisibleControlAccurateRight(int BillType, string columname, int EID)
        {
            // The arguments are ignored and every call reports the control as usable.
            return true;
        }
        /// <summary>
        /// 获取组合品品信息
        /// </summary>
        /// <returns>返回组合品品信息</returns>
        public List<CombinationDetailDto> QueryCombinationPtypeInfo(int PID)
        {
            // Starts empty so the method still has a list to return on the path that leaves the
            // catch block.
            List<CombinationDetailDto> listdtos = new List<CombinationDetailDto>();
            using (DbContext db = _dbConnectionFacotry.Create())
            {

                try
                {
                    SqlDbParameters par = new SqlDbParameters();

                    par.Add("@CombinPID", PID);
                    // Maps the combination product PID to its model ID; FirstOrDefault yields 0
                    // when no row matches.
                    var modelID = db.Query<int>(@"
                        SELECT
                            CombinModelID
                        FROM Mo_CombinProduct
                        WHERE CombinPID=@CombinPID
                    ", par).FirstOrDefault();
                    int result = 0;
                    // The round trip leaves result equal to modelID, so a missing combination is
                    // passed to the second query as model ID 0.
                    int.TryParse(modelID.ToString(), out result);
                    // A fresh parameter set keeps @CombinPID from the first query out of the
                    // second.
                    par = new SqlDbParameters();
                    par.Add("@CombinModelID", result);
                    // totalrate is each line's share of the combination's value: lines of 2×5=10
                    // and 1×30=30 give 0.25 and 0.75. If a model's lines sum to zero the division
                    // fails and control lands in the catch block. A product with several
                    // default-stock rows produces one result row per stock.
                    listdtos = db.Query<CombinationDetailDto>(@"
                        SELECT
                            c.PID,
                            p.UserCode,
                            p.FullName,
                            u.FullName AS Unit,
                            c.Qty as combinationqty,
                            c.Price as  combinationprice,
                            c.Qty * c.Price AS Total,
                            c.ItemID,
                            i.FullName AS ItemName,
                            p.Standard,
                            p.EntryCode,
                            c.Remark,
                            d.KID,
                            k.FullName AS KFullName,
                          (c.price * c.qty)/(SELECT SUM(qty * price) FROM  Mo_CombinProductDetail cd WHERE cd.CombinModelID=c.CombinModelID)     as  totalrate,
                            P.IfSerial,P.SerialCount,P.ItemTypeid,P.IfUseGoodsNum,P.CostingMethod
                        FROM Mo_CombinProductDetail c
                        INNER JOIN Bas_PType p ON c.PID = p.PID
                        INNER JOIN Bas_PType_Unit u ON p.BaseUnitId = u.UID
                        LEFT JOIN Bas_PType_Item i ON c.ItemID = i.ItemID
                        LEFT JOIN Bas_PType_DefaultStock d ON d.PID=p.PID
                        LEFT JOIN Bas_Stock k ON k.KID=d.KID
                        WHERE CombinModelID = @CombinModelID
                    ", par).ToList();
                }
                catch
                {
                    // Any failure in either query is reported with this single message, and the
                    // caught exception is not passed on.
                    BillHandleResultException.ThrowError(true, "读取组合品明细错误！");
                }
                return listdtos;
            }
        }
        /// <summary>
        /// 获取客户供应商默认账期
        /// </summary>
        /// <returns>返回客户供应商默认账期对象</returns>
        public BtypeMonthDayDto GetBtypeMonthDay(int bid)
        {
            // The LEFT JOIN keeps the BType row when it has no assist record, leaving the term
            // columns null in the DTO.
            string sql = @" SELECT bb.BID,bb.IsClient,bba.chkfkmonthday,bba.apmonth,bba.fkmonthday,bba.paymentLTime,
                                bba.chkskmonthday,bba.armonth,bba.skmonthday,bba.ARLimitTime
                            FROM dbo.Bas_BType bb
                            LEFT JOIN dbo.Bas_BType_Assist bba ON bb.BID = bba.BID
                            WHERE bb.BID = @BID";
            using (DbContext db = _dbConnectionFacotry.Create())
            {
                // Null when bid matches no BType row.
                var dto = db.Query<BtypeMonthDayDto>(sql, new { BID = bid }).FirstOrDefault();
                return dto;
            }
        }
        /// <summary>
        /// 获取单据默认会员信息
        /// </summary>
        /// <returns>返回会员信息</returns>
        public VipCardInfoDto GetBillVIPInfo(int vipid)
        {
            // endcent adds opening and accumulated points. The config subquery joined ON 1=1
            // attaches the setting to the row: value '0' takes the card's own balance, anything
            // else, including a missing setting (null), takes the per-store balance or 0. A card
            // with several store-balance rows yields several rows, and FirstOrDefault keeps the
            // first.
            string sql = @" SELECT bvc.ID AS VIPID,bvc.VipCardCode,bvc.VipCardTypeID,bvct.DiscountType,bb.FullName AS bfullname,
                                bvc.Name,bvc.IsValueCard,bvc.BeginCent+bvc.totalCent AS endcent,bvct.TypeName,bvc.BeginCent,bvc.totalCent,
                                CASE config.Value WHEN '0' THEN bvc.BalanceChargeMoney ELSE ISNULL(bvcs.BalanceChargeMoney,0) END AS stypeczyemoney
                            FROM dbo.Bas_VipCard bvc
                            LEFT JOIN dbo.Bas_VipCardType bvct ON bvc.VipCardTypeID = bvct.VipCardTypeID
                            LEFT JOIN dbo.Bas_BType bb ON bvc.BID=bb.BID
                            LEFT JOIN Bas_VipCard_Stype bvcs ON bvc.ID = bvcs.VipID
                            LEFT JOIN (SELECT Value FROM dbo.Sys_Userconfig WHERE ConfigName = 'vipBillStoredByStypeId') config ON 1=1
                            WHERE bvc.ID=@VIPID";
            using (DbContext db = _dbConnectionFacotry.Create())
            {
                // Null when no card has this ID.
                var dto = db.Query<VipCardInfoDto>(sql, new { VIPID = vipid }).FirstOrDefault();
                return dto;
            }
        }
        /// <summary>
        /// 获取配置是否需要打印直接服务
        /// </summary>
        /// <returns>返回打印tip直接服务</returns>
        public bool IsPrintTipRequired(int billtype, int flag = 0)
        {
            bool orderflag = UserConfigSetting.BillPrintOrderSkip(billtype);//是否打印
            bool draftflag = UserConfigSetting.BillPrintDraftSkip(billtype);//是否打印草稿

            //检查是否已勾选直接打印,如已勾选直接打印，返回true
            if (billtype == 305 && flag == 1 && UserConfigSetting.RetailbillDirectPrint && UserConfigSetting.BillPrintOrder((BillType)305))
                return true;

            // When both skip flags are set the answer is true whatever flag is. Example: a type
            // needing a tip, flag 1, orderflag false, draftflag true fails the second test and
            // also the third, since that test needs the type not to need a tip or flag 0, so the
            // method returns false.
            if (draftflag && orderflag)
                return true;
            else if (BillTypesHelper.IsPrintTipRequired((BillType)billtype) && orderflag && flag == 1)
                return true;
            else if (!BillTypesHelper.IsPrintTipRequired((BillType)billtype) || flag == 0)//草稿打印
            {
                if (draftflag)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 获取客户编码
        /// </summary>
        /// <param name="bid"></param>
        /// <param name="pid"></param>
        /// <returns></returns>
        public IHashObject GetCustomerCode(int bid, int pid)
        {
            using (DbContext db = _dbConnectionFacotry.Create())
            {
                SqlDbParameters par = new SqlDbParameters();
                par.Add("@pid", pid);
                par.Add("@bid", bid);
                IHashObjectList resultlist = db.Select("SELECT PBUsercode,pbfullname,pbtype,pbstandard,_ID FROM Bas_PType_PBUsercode WHERE PID = @PID AND BID = @BID", par);
                // Only a single exact match is returned; zero or several matches give an empty
                // HashObject, not null.
                if (resultlist.Count == 1)
                    return resultlist[0];
                else
                    return new HashObject();
            }
        }
        /// <summary>
        /// 检测是否符合条件
        /// </summary>
        /// <returns></returns>
        public IHashObject CheckPtypeUnit(int pid, int uid)
        {
            using (DbContext db = _dbConnectionFacotry.Create())
            {
                SqlDbParameters par = new SqlDbParameters();
                par.Add("@pid", pid);
                par.Add("@uid", uid);
                // Only unit assignments with IsUse=1 count, and EntryCode is computed by the
                // database function for this product and unit.
                IHashObject hash = db.SelectFirstRow(@"select pua.*,pu.FullName,pu.UserCode,dbo.F_GetAllEntrycode(@PID,@uid) AS EntryCode 
                        from Bas_PType_Unit_Assist pua inner join Bas_PType_Unit pu on pua.UId=pu.UId where PID=@pid and pu.UId=@uid and IsUse=1", par);
                // Both branches pass the row or null through unchanged.
                if (hash != null)
                    return hash;
                else
                    return null;
            }
        }


        /// <summary>
        /// 根据基础配置判断是否允许日期生产批号的核算方式
        /// </summary>
        /// <returns></returns>
        public bool AllowDateGoodsnumberCosting()
        {
            // True for Costing 0, 2, 3 or 4; for example Costing 1 makes the negated part false
            // and the final test false, so it returns false.
            return !(UserConfigSetting.Costing != 0
                && UserConfigSetting.Costing != 2
                && UserConfigSetting.Costing != 3)
                || UserConfigSetting.Costing == 4;
        }

        /// <summary>
        /// 获取串号
        /// </summary>
        /// <returns></returns>
        public string GetAllSerialInfos(int kid, int pid)
        {
            // Stays empty when no serial matches, so callers get "" rather than null.
            string value = "";
            DataTable dt = new DataTable();
            if (!string.IsNullOrEmpty(kid.ToString()) && !string.IsNullOrEmpty(pid.ToString()))
            {
                using (DbContext db = _dbConnectionFacotry.Create())
                {
                    // Only serials with State 1 or 7 in this stock and product are read; with no
                    // ORDER BY they come back in whatever order the server gives.
                    dt = db.QueryDataTable(@"SELECT Serial FROM  Main_CruPtypeSerial WHERE KID = @kid AND pid = @pid AND State IN (1,7)", new { kid = kid, pid = pid });
                    if (dt != null)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            if (i == 0)
                            {
                                value += dt.Rows[i]["Serial"].ToString();
                            }
                            else
                            {
                                // Serials are joined with this separator character, so A1 and B2
                                // become "A1яB2"; callers must split on the same character.
                                value += "я" + dt.Rows[i]["Serial"].ToString();
                            }
                        }
                    }
                }
            }
            return value;

        }
        /// <summary>
        /// 获取单据折扣验证
        /// </summary>
        /// <returns></returns>
        public ResultInfo CheckDiscount(BillType billtype, decimal discount)
        {
            // Returned with Code and Msg left unset when the discount passes.
            ResultInfo info = new ResultInfo();
            string sql = @"SELECT BuyerMinvalue,SaleMinvalue FROM bas_employee_assist WHERE eid=@eid";
            using (DbContext db = _dbConnectionFacotry.Create())
            {
                // The limits belong to the logged-in employee from SessionManager.EID, not to a
                // parameter.
                var value = db.QueryFirstOrDefault(sql, new { eid = SessionManager.EID });
                // Zero defaults apply when the employee has no assist row, so any discount of zero
                // or more passes.
                decimal salevalue = 0, buyval = 0;
                if (value != null)
                {
                    salevalue = value.SaleMinvalue;
                    buyval = value.BuyerMinvalue;
                }
                // Sales-side bill types are checked against SaleMinvalue and purchase-side types
                // against BuyerMinvalue. For example, SaleMinvalue 0.8 and discount 0.75 on type
                // 305 fail. Types in neither list always pass.
                if (salevalue > discount && (billtype == (BillType)305 || billtype == (BillType)215 || billtype == (BillType)45 || billtype == (BillType)160 || billtype == (BillType)300 || billtype == (BillType)11 || billtype == (BillType)184))
                {
                    info.Code = "FAIL";
                    // The limit in the message is formatted with the precision that DigitType 3
                    // gives.
                    info.Msg = string.Format("您所输入的折扣值低于您权限的最低折扣值【{0}】，不能保存，请确认后重试！", DigitConfigSetting.FormaDigit(salevalue, (DigitType)3));


                }
                else if (buyval > discount && (billtype == (BillType)6 || billtype == (BillType)161 || billtype == (BillType)301 || billtype == (BillType)34 || billtype == (BillType)185 || billtype == (BillType)204))
                {
                    info.Code = "FAIL";
                    info.Msg = string.Format("您所输入的折扣值低于您权限的最低折扣值【{0}】，不能保存，请确认后重试！", DigitConfigSetting.FormaDigit(buyval, (DigitType)3));
                }

            }
            return info;
        }

        /// <summary>
        /// 单据物理内存版单头信息
        /// </summary>
        /// <returns></returns>
        public BillHeaderDto GetBillPhysicalMemory(BillType billtype, int eid)
        {
            // Reads the header remembered for this bill type and operator. discount is kept only
            // when the GridType setting is '2' or '4', otherwise 1. tax is kept only for '1' or
            // '4', otherwise 0. prepricenum takes the deal unit's buy or sale price type by
            // bill-type list, else 0.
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
                           ,s.Aid,ac.FullName AS afullname
                           ,ac.TypeID,ac.ParId
                           ,s.SettleStyle
                           ,s.PacketDiff
                           ,s.ARType
                           ,S.ModifyProductionMaterialQty       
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
            // This default instance is replaced by the query result below.
            BillHeaderDto dto = new BillHeaderDto();//单据默认赋值
            using (DbContext db = _dbConnectionFacotry.Create())
            {
                dto = db.Query<BillHeaderDto>(sql, new { BillType = billtype, eid = eid }).FirstOrDefault();
                List<ATypeDetailEntity> atypeentitylist = new List<ATypeDetailEntity>();
                ATypeDetailEntity atypeentity = new ATypeDetailEntity();
                // Null when nothing has been remembered for this bill type and operator.
                if (dto == null) return null;
                // The account is attached only when AID is positive; otherwise MultAType is set to
                // an empty list, never null.
                if (dto.AID != null && dto.AID > 0)
                {
                    // HasValue is already known true here because of the check above.
                    atypeentity.AID = dto.AID.HasValue ? dto.AID.Value : 0;
                    atypeentity.ParID = dto.ParId;
                    atypeentity.ATypeID = dto.TypeId;
                    atypeentity.AFullName = dto.AFullName;
                    atypeentitylist.Add(atypeentity);
                }

                dto.MultAType = atypeentitylist;
                return dto;
            }
        }
    }
}
