/*
 * Serves the production material issue detail report and its return counterpart as Ajax web
 * methods. The list methods page through bill headers of type 703 (issue) or 704 (return), using
 * filters decoded from a JSON parameter object. The detail methods load one bill's header, its
 * linked task rows and its lines. Each web method opens its own database context from the factory
 * and runs parameterised SQL. For return bills, a method either has its own query or rewrites the
 * issue query's table and column names. Rows whose product is flagged withpic get an imageurl
 * entry from the shared BillUISearchUtil, which the constructor creates.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.UIServices;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeMaterialReport.Detail
{
    ///<summary>
    ///生产领料明细表
    ///</summary>
    [NeedLogin]
    public class SelfMadeMaterialDetail : ReportBaseController<SelfMadeMaterialDetailPageParams>
    {
        /// <summary>
        /// Turns a product id into an image URL for every detail method. It is set in the
        /// constructor, so all web methods can use it without checking.
        /// </summary>
        protected BillUISearchUtil billUISearchUtils;

        public override void Initialize()
        {
            // The base initialisation runs first and these keys are set afterwards, so any
            // same-named key the base wrote is overwritten.
            base.Initialize();
            // The default report range runs from the first day of the current month through today,
            // both taken from the user configuration.
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            Context["showStype"] = UserConfigSetting.IfSType;
            Context["ReportSettingsDoubleUnit"] = UserConfigSetting.DoubleUnit;

            //检测是否可以打印
            Context["PrintButton"] = LimitSetting.LIMIT_SELFMADEMATERIALDETAIL_PRINT;
            //检测是否可以导出Excel
            Context["ExportButton"] = LimitSetting.LIMIT_SELFMADEMATERIALDETAIL_EXPORT;
        }

        public SelfMadeMaterialDetail()
        {
            // Built here rather than per call, so one helper instance serves every image lookup
            // made by this controller's methods.
            billUISearchUtils = new BillUISearchUtil();
        }

        public override ReportPageInfo GetPageInfo()
        {
            // Fixed page identity; nothing in it depends on the request or the user.
            return new ReportPageInfo() { PageID = "NOT", PageTitle = "生产领料明细表" };
        }

        /// <summary>
        /// Returns one page of issue bill headers (bill type 703, red-word 0 only) matching the
        /// filters in pageParams. type selects all bills (0), drafts only (1) or posted only (2).
        /// pageNo and pageSize choose the slice, newest first; for example, pageNo 3 with pageSize
        /// 20 returns row numbers 41 to 60.
        /// </summary>
        [WebMethod]
        public IHashObjectList GetSelfMadeMaterialBills(int EID, int pageNo, int type, int pageSize, string pageParams)
        {
            // pageParams is JSON. BillCode, MakerID, PID and Filter become empty strings when
            // null, and the SQL treats an empty or null value as no filter for every parameter.
            SelfMadeMaterialDetailPageParams param = Newtonsoft.Json.JsonConvert.DeserializeObject<SelfMadeMaterialDetailPageParams>(pageParams);

            using (IDbContext dbCon = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters paramss = new SqlDbParameters();
                // @eid is the caller's employee id. It feeds the visibility functions in the SQL
                // and, when only own bills may be seen, the maker restriction.
                paramss.Add("@eid", EID);

                paramss.Add("@StartDate", param.StartDate);
                paramss.Add("@EndDate", param.EndDate);
                paramss.Add("@BillCode", param.BillCode.AsEmptyIfNull().Trim());
                paramss.Add("@WID", param.WID);
                paramss.Add("@EIDs", param.EID);
                paramss.Add("@Makers", param.MakerID.AsEmptyIfNull());
                paramss.Add("@PIDs", param.PID.AsEmptyIfNull());
                paramss.Add("@status", param.AuditState);
                paramss.Add("@kid", param.KID);
                paramss.Add("@type", type);
                paramss.Add("@OrderBy", "");
                paramss.Add("@PageNo", pageNo);
                paramss.Add("@PageSize", pageSize);
                // @filter searches by substring in the bill code and in any line's product name or
                // user code, so one text box covers both; trimming keeps stray spaces from
                // defeating the LIKE match.
                paramss.Add("@filter", param.Filter.AsEmptyIfNull().Trim());

                // ROW_NUMBER orders matches by bill date then code, newest first, and the outer
                // WHERE keeps one page. STUFF over FOR XML PATH joins the line product names as
                // ",A,B" and drops the leading comma. Category filters match TypeID by prefix, so
                // picking a parent node also matches its descendants. For status, '1' keeps only
                // posted rows, '2' only drafts, and null or '1,2' keeps both. Employee, stock and
                // workshop must also lie in the sets F_EType_Line, F_BaseGetManDetailKType and
                // F_BaseGetManDetailWType return for @eid; KOutID 0 is exempt from the stock set.
                string sql = @"select * from (select ROW_NUMBER() over(order by billdate desc,billcode desc)r, BillCode,RedWord,Draft,BillNumberId,BillType,maker,si.Comment,si.Explain,e.FullName efullname,k.FullName as kfullname,case when si.draft=1 then '草稿' else '过账' end as billstate,
                                        STUFF((select ','+p.FullName from Bill_SelfMadeMaterialBill b 
                                                                    inner join Bas_PType p on b.PID=p.PID 
                                                                    where BillNumberId=si.billnumberid for xml path('')),1,1,'') as pfullname 
                                        from Bill_SelfMadeIndex si 
                                        left join Bas_Employee e on si.EID=e.EID 
                                        left join Bas_Stock k on si.KOutID=k.KID  
                                        where 1=1 and si.redword=0 and billtype=703 and (isnull(@filter,'')='' or si.billcode like '%'+@filter+'%' 
                                        or BillNumberId in (
                                            select BillNumberId from Bill_SelfMadeMaterialBill mb 
                                                                inner join bas_Ptype p on mb.pid=p.pid 
                                                                where p.fullname like '%'+@filter+'%' or p.usercode like '%'+@filter+'%')) 
                                        and (@type=0 or @type=1 and draft=1 or @type=2 and draft=0) 
                                        and (BillNumberId in (select BillNumberId from Bill_SelfMadeMaterialBill mb inner join bas_ptype fp on mb.PID=fp.PID inner join Bas_PType p on fp.TypeID like p.typeId +'%' inner join f_split(@pids,',') f on p.PID=f.a) or ISNULL(@pids,'')='')
                                        and (Draft=1 and isnull(@status,'0')!='1' or draft=0 and isnull(@status,'')!='2' or isnull(@status,'1,2')='1,2') 
                                        and si.BillDate>=convert(nvarchar(200),@startdate,23) 
                                        and si.BillDate<=convert(nvarchar(200),@enddate,23) 
                                        and (si.BillCode like '%'+@billcode+'%' or ISNULL(@billcode,'')='') 
                                        and (si.EID in (select fe.EID from F_EType_Line(@eid) fe inner join Bas_Employee e on fe.TypeID like e.Typeid +'%' inner join f_split(@eids,',') fee on e.EID=fee.a) or ISNULL(@eids,'')='') 
                                        and (si.Maker in (select fe.EID from Bas_Employee fe inner join Bas_Employee e on fe.TypeID like e.Typeid +'%' inner join f_split(@makers,',') fee on e.EID=fee.a) or ISNULL(@makers,'')='') 
                                        and (si.KOutID in (select fk.KID from F_BaseGetManDetailKType(@eid) fk inner join Bas_Stock k on fk.TypeID like k.Typeid +'%' inner join f_split(@kid,',') fkk on k.KID=fkk.a) or ISNULL(@kid,'')='') 
                                        and (si.WInID in (select fw.WID from F_BaseGetManDetailWType(@eid) fw inner join Bas_Workshop w on fw.TypeID like w.Typeid +'%' inner join f_split(@wid,',') fww on w.WID=fww.a) or ISNULL(@wid,'')='')
                                        and (si.EID in (select fe.EID from F_EType_Line(@eid) fe))
                                        and (si.KOutID = 0 OR si.KOutID in (select fk.KID from F_BaseGetManDetailKType(@eid) fk))
                                        and (si.WInID in (select fw.WID from F_BaseGetManDetailWType(@eid) fw))
                                        )t where t.r between (@PageNo-1)*@PageSize+1 and @PageNo*@PageSize";

                //判断查看本人单据
                if (!LimitSetting.LIMIT_OTHER_DRAFT_BILL_VIEW)
                {
                    // Without the right to view others' drafts, the always-true "1=1" placeholder
                    // becomes a maker test, so only bills this user created are listed, posted
                    // ones included.
                    sql = sql.Replace("1=1", "si.Maker=@eid");
                }

                // Each row also carries the paging column r alongside the display fields.
                return dbCon.Select(sql, paramss);
            }
        }

        /// <summary>
        /// Loads one issue bill for display: its header, the task product rows its lines point to,
        /// and its material lines. The two lists are returned inside the header object under
        /// tasklist and detaillist.
        /// </summary>
        [WebMethod]
        /// <summary>
        /// 获取生产任务单数据
        /// </summary>
        public IHashObject GetMaterialTaskData(int billnumberid)
        {
            using (IDbContext dbCon = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters param = new SqlDbParameters();

                param.Add("@billnumberid", billnumberid);
                // Left joins keep the bill when the employee, maker, stock or workshop row is
                // missing; only that name comes back null. Style 23 formats BillDate as yyyy-mm-dd
                // text.
                string sql = @"select si.BillCode,CONVERT(nvarchar,si.BillDate,23) BillDate,si.Comment,si.Explain,si.Draft,si.IfAudit,e.FullName as efullname,si.maker,maker.FullName as makername,k.FullName kfullname,w.FullName wfullname,case when Draft=1 then '草稿' else '过账' end as auditstate 
from Bill_SelfMadeIndex si left join Bas_Employee e on si.EID=e.EID left join Bas_Employee maker on si.Maker=maker.EID left join Bas_Stock k on si.KOutID=k.KID 
left join Bas_Workshop w on si.WInID=w.WID where si.BillNumberId=@billnumberid;";
                IHashObject masterinfo = dbCon.SelectFirstRow(sql, param);

                // Task products are reached through this bill's product rows, matching on task
                // line id, bill type and bill number together. TaskQty, MaterialQty and
                // MaterialBackQty therefore come from the task row, giving issued and returned
                // totals beside the task quantity.
                sql = @"select si.BillCode,si.BillNumberID,mp.ID,mp.Qty,tp.Qty as TaskQty,tp.MaterialQty,tp.MaterialBackQty,p.UserCode,p.FullName,p.WithPic,p.pid,u.fullname as ufullname  
                        from Bill_SelfMadeTaskBill_Product tp 
                        inner join Bill_SelfMadeOrderIndex si on tp.BillNumberID=si.BillNumberID and tp.BillType=si.BillType 
                        inner join Bill_SelfMadeMaterialBill_Product mp on mp.TaskBillID = tp.ID and mp.TaskBillType = tp.BillType and mp.TaskBillNumberID = tp.BillNumberID
                        left join Bas_PType p on tp.PID=p.PID 
                        left join bas_ptype_unit u on tp.uid=u.uid 
                        where mp.BillNumberID=@billnumberid ";
                IHashObjectList producelist = dbCon.Select(sql, param);

                // The inner joins leave out any line whose product or unit row is absent, so
                // detaillist can be shorter than the bill's stored lines.
                sql = @"select A.*,P.FullName As PFullName,P.UserCode,P.WithPic,U.FullName As Unit from Bill_SelfMadeMaterialBill A
                        INNER JOIN Bas_Ptype P ON A.PID = P.PID
                        INNER JOIN bas_ptype_unit U ON A.UID = U.UID
                        Where A.BillNumberID = @billnumberid";
                IHashObjectList details = dbCon.Select(sql, param);

                // Only products flagged withpic get a URL lookup; other rows get no imageurl key
                // at all, so readers must treat that key as optional.
                foreach (IHashObject o in producelist)
                {
                    if (o.GetValue<bool>("withpic"))
                    {
                        string imgurl = billUISearchUtils.GetImageUrl(o.GetValue<int>("pid"));
                        o.Add("imageurl", imgurl);
                    }
                }

                foreach (IHashObject o in details)
                {
                    if (o.GetValue<bool>("withpic"))
                    {
                        string imgurl = billUISearchUtils.GetImageUrl(o.GetValue<int>("pid"));
                        o.Add("imageurl", imgurl);
                    }
                }

                // Both lists ride inside the header row, so one call returns everything the detail
                // view shows.
                masterinfo.Add("tasklist", producelist);
                masterinfo.Add("detaillist", details);

                return masterinfo;
            }
        }

        /// <summary>
        /// Given a task product row id, returns that row's material requirement lines. Quantities
        /// are converted to the material unit, on-hand stock is reported for the chosen stock and
        /// workshop, and each material's assist units are attached as ulist.
        /// </summary>
        [WebMethod]
        /// <summary>
        /// 通过产成品id 获取生产任务单数据(用于生产领料)
        /// </summary>
        public IHashObjectList GetMaterialDataById(int id, int kid, int wid)
        {
            // Quantities in the material unit are divided by MUnitRate and passed through
            // dbo.F_RoundQty, with 0 when the rate is 0 to avoid dividing by zero. Example: qty
            // 100, MaterialQty 60, MaterialBackQty 10 and rate 5 give MMaterialQty (60-10)/5 = 10
            // and nommaterialqty (100-60+10)/5 = 10. kqty and wqty sum stock held in @kid and
            // @wid, and are 0 when no stock row exists.
            string sql = @"select mt.id,mt.billtype,mt.billnumberid,p.ItemTypeid,p.IfUseGoodsNum,mt.ProcedureID,p.pid,p.UserCode,p.FullName,mu.FullName as mufullname,stocku.fullname as ufullname,mt.MUID,mt.FloatUID,mt.Qty,mt.MQty,p.WithPic,case when mt.MUnitRate=0 then 0 else dbo.F_RoundQty((mt.MaterialQty-mt.MaterialBackQty)/mt.MUnitRate) END as MMaterialQty,case when mt.MUnitRate=0 then 0 else dbo.F_RoundQty((mt.qty-mt.MaterialQty+mt.MaterialBackQty)/mt.MUnitRate) end as nommaterialqty
                            ,mt.MaterialQty,mt.MaterialBackQty,mt.goodsnumber,mt.producedate,mt.WID,mt.KID,mt.CargoID,mt.SelfMadeType,mt.ValidDate, mt.itemid,
                            isnull((select sum(Qty) from Main_GoodsStocks_Qty where PID=mt.PID and KID=@kid),0) as kqty,
                            isnull((select sum(Qty) from Main_GoodsStocks_Qty_WorkShop where PID=mt.PID and WID=@wid),0) as wqty,
                            mt.UID,mt.MUnitRate,mt.FloatQty,mt.FloatUnitRate 
                            From Bill_SelfMadeTaskBill mt 
                            inner join Bill_SelfMadeTaskBill_Product mp on mt.BillNumberId=mp.BillNumberId and mt.BillType=mp.BillType and mt.RelativeProductRowID=mp.RelativeProductRowID 
                            left join Bas_PType p on mt.PID=p.PID 
                            left join bas_ptype_unit mu on mt.MUID=mu.uid 
                            left join bas_ptype_unit stocku on p.stockunitid=stocku.uid 
                            where mp.ID=@id ";

            using (IDbContext dbCon = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters param = new SqlDbParameters();

                param.Add("@id", id);
                param.Add("@kid", kid);
                param.Add("@wid", wid);
                // One row per material line of the task; the loop below enriches each row in place
                // before the list is returned.
                IHashObjectList ilist = dbCon.Select(sql, param);

                foreach (IHashObject o in ilist)
                {
                    if (o.GetValue<bool>("withpic"))
                    {
                        string imgurl = billUISearchUtils.GetImageUrl(o.GetValue<int>("pid"));
                        o.Add("imageurl", imgurl);
                    }

                    //获取该商品的辅单位
                    sql = @"select distinct pu.UId as value,pu.FullName as text,pu.UserCode,pua.UnitRate 
                            from Bas_PType_Unit_Assist pua 
                            inner join Bas_PType_Unit pu on pua.UId=pu.UId 
                            where pua.PID=@pid and pua.RateType = 0 ";

                    // The same parameter collection is reused, so @id, @kid and @wid stay bound
                    // while @pid selects this material's RateType 0 assist units, shaped as value
                    // and text pairs.
                    param.Add("@pid", o.GetValue<int>("pid"));
                    o.Add("ulist", dbCon.Select(sql, param));
                }

                return ilist;
            }
        }

        /// <summary>
        /// Returns the lines of an issue or return bill that belong to one finished-product row,
        /// each with the quantities of the task line it came from; billtype picks which pair of
        /// tables is read.
        /// </summary>
        [WebMethod]
        /// <summary>
        /// 通过生产领料id 获取生产领料数据
        /// </summary>
        public IHashObjectList GetMaterialDataList(int id, int billtype)
        {
            using (IDbContext dbCon = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@id", id);

                // The left join keeps lines with no matching task line, and ISNULL reports their
                // task quantities as 0 instead of null.
                string sql = @"select distinct mb.ID,mb.Qty,ISNULL(tb.MaterialQty,0),ISNULL(tb.MaterialBackQty,0),ISNULL(tb.Qty,0) as taskqty,p.FullName,p.UserCode,p.WithPic,p.pid,u.fullname as ufullname,mu.fullname mufullname,mb.TaskBillID
                                From Bill_SelfMadeMaterialBill mb
                                inner join Bill_SelfMadeMaterialBill_product mp on mb.billnumberid = mp.billnumberid and mb.billtype = mp.billtype and mb.RelativeProductRowID = mp.RelativeProductRowID
                                left join Bill_SelfMadeTaskBill tb on tb.BillNumberID = mb.TaskBillNumberID and tb.BillType = mb.TaskBillType and mb.TaskBillID = tb.ID 
                                left join Bas_PType p on mb.PID = p.PID 
                                left join bas_ptype_unit mu on mb.muid=mu.uid 
                                left join bas_ptype_unit u on mb.uid=u.uid 
                                where mp.ID = @id ";

                // For a return bill, the query is rewritten by text replacement. The shorter table
                // name is also the prefix of the product table name, so the second replacement
                // alone turns either table into its return counterpart.
                if (billtype == (int)BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE)
                {
                    sql = sql.Replace("Bill_SelfMadeMaterialBill_Product", "Bill_SelfMadeMaterialBackBill_Product")
                             .Replace("Bill_SelfMadeMaterialBill", "Bill_SelfMadeMaterialBackBill");
                }

                IHashObjectList ilist = dbCon.Select(sql, param);

                foreach (IHashObject o in ilist)
                {
                    if (o.GetValue<bool>("withpic"))
                    {
                        string imgurl = billUISearchUtils.GetImageUrl(o.GetValue<int>("pid"));
                        o.Add("imageurl", imgurl);
                    }
                }

                return ilist;
            }
        }

        /// <summary>
        /// Loads an issue or return bill for editing. The result holds the header row plus
        /// products, details and ulist entries: product rows with order codes and task quantities,
        /// material lines with stock on hand, and the assist units of every material.
        /// </summary>
        [WebMethod]
        /// <summary>
        /// 通过生产领料编号获取生产领料数据
        /// </summary>
        public IHashObject GetMaterialData(long billnumberid, int billtype)
        {
            IHashObject hash = new HashObject();

            using (IDbContext dbCon = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@billnumberid", billnumberid);

                // The employee join is an inner join, so a header whose EID has no employee row
                // yields no header at all.
                string sql = @"select si.*,k.FullName as kfullname,e.FullName as efullname,w.FullName as wfullname from Bill_SelfMadeIndex si 
                    inner join Bas_Employee e on si.EID=e.EID left join Bas_Stock k on si.KOutID=k.KID left join Bas_Workshop w on si.WInID=w.WID where si.BillNumberId=@billnumberid";

                if (billtype == (int)BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE)
                {
                    // Return bills keep their stock in KInID and their workshop in WOutID (the
                    // same columns GetSelfMadeMaterialBackList filters on), so the column names
                    // are swapped to read them.
                    sql = sql.Replace("KOutID", "KInID")
                             .Replace("WInID", "WOutID");
                }

                hash = dbCon.SelectFirstRow(sql, param);

                // One batch with two SELECT statements: finished-product rows first, then material
                // lines. materialqty is the task's issued minus returned quantity, floored at 0;
                // for example, 30 issued and 40 returned gives 0 instead of -10. The empty
                // imageurl columns exist so the loops below can write URLs into DataTable rows,
                // which cannot gain columns row by row.
                sql = @"select bp.*,bp.Qty as nomaterialqty,soi.billcode,tp.Qty as taskqty, case when tp.MaterialQty>tp.MaterialBackQty then tp.MaterialQty-tp.MaterialBackQty else 0 end as materialqty,p.FullName as pfullname,p.UserCode as pusercode,p.WithPic 
                        ,p.ItemTypeid,p.IfUseGoodsNum,'' as imageurl,pu.fullname as unit
                        from Bill_SelfMadeMaterialBill_Product  bp 
                        left join Bill_SelfMadeTaskBill_Product tp on bp.TaskBillID=tp.ID 
                        left join bill_selfmadeorderindex soi on tp.billnumberid=soi.billnumberid and tp.billtype = soi.billtype
                        left join Bas_PType p on bp.PID=p.PID left join bas_ptype_unit pu on bp.uid=pu.uid where bp.BillNumberId=@billnumberid;
                    select mb.BillNumberId,mb.BillType,mb.ID,mb.TaskBillID,mb.TaskBillNumberID,mb.TaskBillType,mb.SelfMadeType,mb.PID,mb.ItemID,mb.KID,mb.CargoID,mb.CostPrice,mb.CostTotal,mb.WID,mb.UID,mb.MUID,mb.IsBaseUnitID,mb.MUnitRate,mb.MQty as nommaterialqty,mb.FloatUID,
                    mb.FloatQty,mb.FloatUnitRate,mb.GoodsNumber,mb.ProduceDate,mb.ValidDate,mb.Remarks,mb.SID,mb.Draft,mb.RedWord,mb.ShowOrder,mb.RelativeProductRowID,mb.ProcedureID,mb.FromBillID,mb.FromBillNumberID,mb.FromBillType,mb.CostPriceSource,tb.MQty,case when tb.MaterialQty>tb.MaterialBackQty then tb.MaterialQty-tb.MaterialBackQty else 0 end as materialqty,
                    p.FullName,p.UserCode,p.ItemTypeid,p.IfUseGoodsNum,'' as imageurl,p.WithPic,pu.fullname as ufullname,mu.fullname as mufullname,isnull((select sum(Qty) from Main_GoodsStocks_Qty where PID=mb.PID and KID=mb.kid),0) as kqty  
                    from Bill_SelfMadeMaterialBill mb 
                    left join Bill_SelfMadeTaskBill tb on mb.TaskBillID=tb.ID 
                    left join Bas_PType p on mb.PID=p.PID left join Bas_PType_Unit mu on mb.MUID=mu.UId
                    left join bas_ptype_unit pu on p.StockUnitId=pu.uid where mb.BillNumberId = @billnumberid";

                if (billtype == (int)BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE)
                {
                    sql = sql.Replace("Bill_SelfMadeMaterialBill_Product", "Bill_SelfMadeMaterialBackBill_Product")
                             .Replace("Bill_SelfMadeMaterialBill", "Bill_SelfMadeMaterialBackBill");
                }

                // Both result sets are expected back as separate tables. With any other count,
                // only the header is returned, without products, details or units.
                DataTable[] dtArray = dbCon.ExecuteProcedureEx(sql, param);

                if (dtArray.Length == 2)
                {
                    foreach (DataRow row in dtArray[0].Rows)
                    {
                        if (Convert.ToBoolean(row["withpic"]))
                        {
                            row["imageurl"] = billUISearchUtils.GetImageUrl(Convert.ToInt32(row["pid"]));
                        }
                    }

                    // Collecting the distinct material ids while scanning lets one query fetch the
                    // assist units for all of them, rather than one query per material.
                    List<int> pidlist = new List<int>();

                    foreach (DataRow row in dtArray[1].Rows)
                    {
                        //添加pid到list
                        int pid = Convert.ToInt32(row["pid"]);

                        if (!pidlist.Contains(pid))
                        {
                            pidlist.Add(pid);
                        }

                        if (Convert.ToBoolean(row["withpic"]))
                        {
                            row["imageurl"] = billUISearchUtils.GetImageUrl(Convert.ToInt32(row["pid"]));
                        }
                    }

                    // DataTables are added as they are, with the image URLs already written into
                    // their rows.
                    hash.Add("products", dtArray[0]);
                    hash.Add("details", dtArray[1]);

                    //获取所有的辅单位
                    sql = @"select pu.UId as value,pu.FullName as text,pu.UserCode,pua.UnitRate,pua.PID 
                            from Bas_PType_Unit_Assist pua 
                            inner join Bas_PType_Unit pu on pua.UId=pu.UId 
                            inner join f_split(@pids,',')f on pua.PID=f.a
                            where pua.RateType = 0 ";

                    // The ids are joined as "12,15" and split again in SQL. Each unit row carries
                    // its PID so units can be grouped by material. When there are no lines, the
                    // list is empty and no unit matches.
                    param.Add("@pids", string.Join(",", pidlist));
                    hash.Add("ulist", dbCon.Select(sql, param));
                }

                return hash;
            }
        }

        /// <summary>
        /// Applies the paging, filtering and visibility rules of GetSelfMadeMaterialBills to return
        /// bills (bill type 704). Product names and the product and filter tests read the return
        /// line table, and the stock and workshop tests use KInID and WOutID. Unlike the issue
        /// list, a stock id of 0 gets no exemption from the visibility set.
        /// </summary>
        [WebMethod]
        public IHashObjectList GetSelfMadeMaterialBackList(int EID, int pageNo, int type, int pageSize, String pageParams)
        {
            // Decoded with the same parameter class as the issue list, so both pages can send one
            // filter object shape.
            SelfMadeMaterialDetailPageParams param = Newtonsoft.Json.JsonConvert.DeserializeObject<SelfMadeMaterialDetailPageParams>(pageParams);

            using (IDbContext dbCon = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters paramss = new SqlDbParameters();
                paramss.Add("@eid", EID);

                paramss.Add("@StartDate", param.StartDate);
                paramss.Add("@EndDate", param.EndDate);
                paramss.Add("@BillCode", param.BillCode.AsEmptyIfNull().Trim());
                paramss.Add("@WID", param.WID);
                paramss.Add("@EIDs", param.EID);
                paramss.Add("@Makers", param.MakerID.AsEmptyIfNull());
                paramss.Add("@PIDs", param.PID.AsEmptyIfNull());
                paramss.Add("@status", param.AuditState);
                paramss.Add("@kid", param.KID);
                paramss.Add("@type", type);
                paramss.Add("@OrderBy", "");
                paramss.Add("@PageNo", pageNo);
                paramss.Add("@PageSize", pageSize);
                paramss.Add("@filter", param.Filter.AsEmptyIfNull().Trim());

                string sql = @"select * from (select ROW_NUMBER() over(order by billdate desc,billcode desc)r, BillCode,RedWord,Draft,BillNumberId,BillType,maker,si.Comment,si.Explain,e.FullName efullname,k.FullName as kfullname,case when si.draft=1 then '草稿' else '过账' end as billstate,
                                        STUFF((select ','+p.FullName from Bill_SelfMadeMaterialBackBill b 
                                                                    inner join Bas_PType p on b.PID=p.PID 
                                                                    where BillNumberId=si.billnumberid for xml path('')),1,1,'') as pfullname 
                                        from Bill_SelfMadeIndex si 
                                        left join Bas_Employee e on si.EID=e.EID 
                                        left join Bas_Stock k on si.KInID=k.KID  
                                        where 1=1 and si.redword=0 and billtype=704 and (isnull(@filter,'')='' or si.billcode like '%'+@filter+'%' 
                                        or BillNumberId in (
                                            select BillNumberId from Bill_SelfMadeMaterialBackBill mb 
                                                                inner join bas_Ptype p on mb.pid=p.pid 
                                                                where p.fullname like '%'+@filter+'%' or p.usercode like '%'+@filter+'%')) 
                                        and (@type=0 or @type=1 and draft=1 or @type=2 and draft=0) 
                                        and (BillNumberId in (select BillNumberId from Bill_SelfMadeMaterialBackBill mb inner join bas_ptype fp on mb.PID=fp.PID inner join Bas_PType p on fp.TypeID like p.typeId +'%' inner join f_split(@pids,',') f on p.PID=f.a) or ISNULL(@pids,'')='')
                                        and (Draft=1 and isnull(@status,'0')!='1' or draft=0 and isnull(@status,'')!='2' or isnull(@status,'1,2')='1,2') 
                                        and si.BillDate>=convert(nvarchar(200),@startdate,23) 
                                        and si.BillDate<=convert(nvarchar(200),@enddate,23) 
                                        and (si.BillCode like '%'+@billcode+'%' or ISNULL(@billcode,'')='') 
                                        and (si.EID in (select fe.EID from F_EType_Line(@eid) fe inner join Bas_Employee e on fe.TypeID like e.Typeid +'%' inner join f_split(@eids,',') fee on e.EID=fee.a) or ISNULL(@eids,'')='') 
                                        and (si.Maker in (select fe.EID from Bas_Employee fe inner join Bas_Employee e on fe.TypeID like e.Typeid +'%' inner join f_split(@makers,',') fee on e.EID=fee.a) or ISNULL(@makers,'')='') 
                                        and (si.KInID in (select fk.KID from F_BaseGetManDetailKType(@eid) fk inner join Bas_Stock k on fk.TypeID like k.Typeid +'%' inner join f_split(@kid,',') fkk on k.KID=fkk.a) or ISNULL(@kid,'')='') 
                                        and (si.WOutID in (select fw.WID from F_BaseGetManDetailWType(@eid) fw inner join Bas_Workshop w on fw.TypeID like w.Typeid +'%' inner join f_split(@wid,',') fww on w.WID=fww.a) or ISNULL(@wid,'')='')
                                        and (si.EID in (select fe.EID from F_EType_Line(@eid) fe))
                                        and (si.KInID in (select fk.KID from F_BaseGetManDetailKType(@eid) fk))
                                        and (si.WOutID in (select fw.WID from F_BaseGetManDetailWType(@eid) fw))
                                        )t where t.r between (@PageNo-1)*@PageSize+1 and @PageNo*@PageSize";

                //判断查看本人单据
                if (!LimitSetting.LIMIT_OTHER_DRAFT_BILL_VIEW)
                {
                    // Same own-bills restriction as the issue list: without the draft-view right,
                    // only bills made by @eid are returned.
                    sql = sql.Replace("1=1", "si.Maker=@eid");
                }

                return dbCon.Select(sql, paramss);
            }
        }

        /// <summary>
        /// Return-bill counterpart of GetMaterialTaskData with the same returned keys. The header
        /// names the stock from KInID and the workshop from WOutID, and the lines come from the
        /// return tables.
        /// </summary>
        [WebMethod]
        /// <summary>
        /// 获取生产任务单数据
        /// </summary>
        public IHashObject GetMaterialBackTaskData(int billnumberid)
        {
            using (IDbContext dbCon = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters param = new SqlDbParameters();

                param.Add("@billnumberid", billnumberid);
                string sql = @"select si.BillCode,CONVERT(nvarchar,si.BillDate,23) BillDate,si.Comment,si.Explain,si.draft,si.IfAudit,e.FullName as efullname,si.maker,maker.FullName as makername,k.FullName kfullname,w.FullName wfullname,case when Draft=1 then '草稿' else '过账' end as auditstate 
from Bill_SelfMadeIndex si left join Bas_Employee e on si.EID=e.EID left join Bas_Employee maker on si.Maker=maker.EID left join Bas_Stock k on si.KInID=k.KID 
left join Bas_Workshop w on si.WOutID=w.WID where si.BillNumberId=@billnumberid;";
                IHashObject masterinfo = dbCon.SelectFirstRow(sql, param);

                // Task rows are linked through the return bill's product rows, so TaskQty,
                // MaterialQty and MaterialBackQty show the totals of the task each return line
                // applies to.
                sql = @"select si.BillCode,si.BillNumberID,mp.ID,mp.Qty,tp.Qty as TaskQty,tp.MaterialQty,tp.MaterialBackQty,p.UserCode,p.FullName,p.WithPic,p.pid,u.fullname as ufullname  
                        from Bill_SelfMadeTaskBill_Product tp 
                        inner join Bill_SelfMadeOrderIndex si on tp.BillNumberID=si.BillNumberID and tp.BillType=si.BillType 
                        inner join Bill_SelfMadeMaterialBackBill_Product mp on mp.TaskBillID = tp.ID and mp.TaskBillType = tp.BillType and mp.TaskBillNumberID = tp.BillNumberID
                        left join Bas_PType p on tp.PID=p.PID 
                        left join bas_ptype_unit u on tp.uid=u.uid 
                        where mp.BillNumberID=@billnumberid ";

                IHashObjectList producelist = dbCon.Select(sql, param);

                sql = @"select A.*,P.FullName As PFullName,P.UserCode,P.WithPic,U.FullName As Unit from Bill_SelfMadeMaterialBackBill A
                        INNER JOIN Bas_Ptype P ON A.PID = P.PID
                        INNER JOIN bas_ptype_unit U ON A.UID = U.UID
                        Where A.BillNumberID = @billnumberid";
                IHashObjectList details = dbCon.Select(sql, param);

                // As in the issue version, only pictured products get an imageurl key, here and in
                // the detail loop below.
                foreach (var o in producelist)
                {
                    if (o.GetValue<bool>("withpic"))
                    {
                        string imgurl = billUISearchUtils.GetImageUrl(o.GetValue<int>("pid"));
                        o.Add("imageurl", imgurl);
                    }
                }

                foreach (var o in details)
                {
                    if (o.GetValue<bool>("withpic"))
                    {
                        string imgurl = billUISearchUtils.GetImageUrl(o.GetValue<int>("pid"));
                        o.Add("imageurl", imgurl);
                    }
                }

                // Same keys as GetMaterialTaskData, so one client view can render either bill
                // kind.
                masterinfo.Add("tasklist", producelist);
                masterinfo.Add("detaillist", details);

                return masterinfo;
            }
        }
    }
}
