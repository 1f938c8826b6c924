/*
 * Serves the manual report of production completion acceptance bills (bill type 705) to a web
 * page. Initialize puts the data provider, feature switches, permission flags and a default date
 * range into Context for the page. The Ajax methods then work from coarse to fine:
 * GetSelfMadeReceiveList returns one paged row per bill, GetSelfMadeReceiveTaskData returns one
 * bill's header with its main-product rows, and GetAssistantDataList returns the auxiliary rows of
 * a single main-product row. The two detail methods share billUISearchUtils to add image URLs to
 * rows whose product has a picture.
 */
using System;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core;
using TelriDor.Web.BillPublicService.UIServices;

using Newtonsoft.Json;
using System.Data;

using TelriDor.DbConnection;
using JalviTec.ORM;

using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.BillPublicService;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeReceive
{
    /// <summary>
    /// [Description("人工报表-完工验收明细表")]
    /// </summary>
    public class SelfMadeReceiveDetail : ReportBaseController<SelfMadeReceiveDetailPageParams>
    {
        /// <summary>
        /// Created once in the constructor and used by both detail methods to build the imageurl
        /// value for rows flagged withpic.
        /// </summary>
        protected BillUISearchUtil billUISearchUtils;

        public SelfMadeReceiveDetail()
        {
            billUISearchUtils = new BillUISearchUtil();
        }

        public override void Initialize()
        {
            base.Initialize();

            // The data provider is built from the page parameters that base.Initialize has already
            // prepared, so this line must stay after that call.
            Context["DataSource"] = new SelfMadeReceiveDetailDataProvider(pageParams);

            Context["usefreeitem"] = UserConfigSetting.IsFreeItem;
            Context["usegoodsnumber"] = UserConfigSetting.IfUseGoodsNumber;
            Context["useproducate"] = UserConfigSetting.IfUseProduceDate;
            Context["usevaliddate"] = UserConfigSetting.IfUseValidDate;
            Context["useviceproduct"] = UserConfigSetting.allowsideproductfunction;
            // The two branches differ only in style, which is "LabelStyle" when the page is opened
            // from the menu and empty otherwise; both set the default range from the first day of
            // the current month to today.
            if (pageParams.IsMenu == true)
            {
                Context["style"] = "LabelStyle";
                Context["startdate"] = DateTime.Now.FirstDayOfMonth_String("yyyy-MM-dd");
                Context["enddate"] = DateTime.Today.FormatCN();
            }
            else {
                Context["style"] = string.Empty;
                Context["startdate"] = DateTime.Now.FirstDayOfMonth_String("yyyy-MM-dd");
                Context["enddate"] = DateTime.Today.FormatCN();
            }
            // Export and print rights go to the page as flags so it can show or hide those
            // actions.
            Context["isExport"] = LimitSetting.LIMIT_SELFMADERECEIVEDETAIL_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_SELFMADERECEIVEDETAIL_PRINT;
            Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;
            // The quality-check items show only when the self-made QC feature is enabled and the
            // user also holds the QC report view right.
            Context["showQCItem"] = UserConfigSetting.AllowSelfMadeQC && LimitSetting.LIMIT_SELFMADEQC_REPORT_VIEW;
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_SELFMADERECEIVEDETAIL",
                PageTitle = "完工验收明细表"
            };
        }
        /// <summary>
        /// 根据单据类型获取单据加载地址
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Delegates to the shared selector service, which maps a bill type to the address used
            // to open that bill.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        /// <summary>
        /// 生产完工验收明细表Ajax加载
        /// </summary>
        /// <param name="EID"></param>        
        /// <param name="pageNo"></param>
        /// <param name="type"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageParams"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObjectList GetSelfMadeReceiveList(int EID, int pageNo, int type, int pageSize, string pageParams)
        {
            // The pageParams argument here is a JSON string that hides the inherited
            // page-parameter object; its filter values are read from the deserialized copy, while
            // the company id comes from the session, not from the EID argument.
            SelfMadeReceiveDetailPageParams pageParamObject = JsonConvert.DeserializeObject<SelfMadeReceiveDetailPageParams>(pageParams);
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var param = new SqlDbParameters();
                param.Add("@eid", SessionManager.EID);
                param.Add("@StartDate", pageParamObject.StartDate);
                param.Add("@EndDate", pageParamObject.EndDate);
                param.Add("@BillCode", pageParamObject.BillCode);
                param.Add("@EIDs", pageParamObject.EID);
                param.Add("@PIDs", pageParamObject.PID.AsEmptyIfNull());
                param.Add("@status", pageParamObject.AuditState);
                param.Add("@kid", pageParamObject.KID);
                param.Add("@type", type);
                param.Add("@OrderBy", "");
                param.Add("@PageNo", pageNo);
                param.Add("@PageSize", pageSize);
                param.Add("@filter", pageParamObject.Filter.AsEmptyIfNull().Trim());
                // Groups by bill number, type, date and code so each bill yields one row, numbered
                // newest first by date and then code. pfullname joins the names of the bill's main
                // products (ProductType 1) with commas, and STUFF removes the leading comma. @type
                // 0 keeps all bills, 1 only drafts and 2 only posted ones. @status "1" keeps
                // posted bills only, "2" drafts only, and empty or "1,2" both. Product, employee
                // and stock lists are comma-split and match any record whose TypeID starts with a
                // chosen one's TypeID, so picking a category includes its children.
                string sql = @"select * from (select ROW_NUMBER() over(order by si.billdate desc, si.billcode desc)r,  max(BillCode) BillCode
                                ,max(si.RedWord) RedWord,max(cast(si.Draft as int )) draft
                                ,rp.BillNumberId,rp.BillType,max(si.Comment) comment,max(si.maker) maker,max(e.FullName) efullname
                                ,max(k.FullName) as kfullname
                                ,case when max(cast(si.draft as int))=1 then '草稿' else '过账' end as billstate
                                ,STUFF((select ','+max(p.FullName) from Bill_SelfMadeReceiveBill_Product b 
                                inner join Bas_PType p on b.PID=p.PID where BillNumberId=rp.billnumberid  
                                and ProductType=1 group by RelativeProductRowID,b.PID for xml path('')),1,1,'') as pfullname 
                                from Bill_SelfMadeIndex si 
                                inner join Bill_SelfMadeReceiveBill_Product rp on si.BillNumberId=rp.BillNumberId and si.BillType=rp.BillType 
                                left join Bas_Employee e on si.EID=e.EID left join Bas_Stock k  on si.KInID=k.KID  
                                where 1=1 and si.billtype=705 and si.redword=0 and (isnull(@filter,'')='' or si.billcode like '%'+@filter+'%' or 
                                si.BillNumberId in (select BillNumberId from Bill_SelfMadeReceiveBill_Product mb inner join bas_Ptype p on mb.pid=p.pid where p.fullname like '%'+@filter+'%' or p.usercode like '%'+@filter+'%')) and(@type=0 or @type=1 and si.draft=1 or @type=2 and si.draft=0) 
                                and (si.BillNumberId in (
                                select BillNumberId from Bill_SelfMadeReceiveBill_Product mb 
                                inner join F_BaseGetManDetailPType(@eid)fp on mb.PID=fp.PID 
                                inner join Bas_PType p on fp.TypeID like p.typeId +'%' 
                                inner join f_split(@pids,',')f on  p.PID=f.a) or ISNULL(@pids,'')='') 
                                and (si.Draft=1 and isnull(@status,'0')!='1' or si.Draft=0 and isnull(@status,'')!='2' or isnull(@status,'1,2')='1,2')  
                                and si.BillDate>=convert(nvarchar(200),@startdate,23) and si.BillDate<=convert(nvarchar(200),@enddate,23) 
                                and (si.BillCode like '%'+@billcode+'%' or ISNULL(@billcode,'')='') 
                                and (si.EID in (select fe.EID from F_EType_Line(@eid) fe inner join Bas_Employee e on fe.TypeID like e.Typeid +'%' inner join f_split(@eids,',') fee on e.EID=fee.a) or ISNULL(@eids,'')='') 
                                and (si.KInID in (select fk.KID from F_BaseGetManDetailKType(@eid) fk 
                                                                inner join Bas_Stock k on fk.TypeID like k.Typeid +'%' 
                                                                inner join f_split(@kid,',') fkk on k.KID=fkk.a) or ISNULL(@kid,'')='') 
                                and (rp.KID in (select fk.KID from F_BaseGetManDetailKType(@eid) fk 
                                                                inner join Bas_Stock k on fk.TypeID like k.Typeid +'%' 
                                                                inner join f_split(@kid,',') fkk on k.KID=fkk.a) or ISNULL(@kid,'')='') 
                                group by rp.billnumberid,rp.BillType,si.BillDate,si.BillCode) t 
                                where t.r between (@PageNo-1)*@PageSize+1 and @PageNo*@PageSize";
                // Without the right to view other users' draft bills, the "1=1" placeholder is
                // rewritten so only bills made by the session user are listed, posted ones
                // included. This works only while the SQL text keeps that exact placeholder.
                if (!LimitSetting.LIMIT_OTHER_DRAFT_BILL_VIEW)
                {
                    sql = sql.Replace("1=1", "si.Maker=@eid");
                }
                // Paging is done in SQL: page 3 with size 20 returns rows 41 to 60 of the numbered
                // set.
                return context.Select(sql, param);
            }
        }
        /// <summary>
        /// 获取生产完工验收明细表单据详细（包括单据子表信息[主产品信息]）
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObject GetSelfMadeReceiveTaskData(int billnumberid)
        {
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                //绑定主单
                var param = new SqlDbParameters();
                param.Add("@billnumberid", billnumberid);
                // Reads the bill header with the date formatted as yyyy-mm-dd and draft state
                // shown as a text label; the stock is the receiving one (KInID) and the workshop
                // the issuing one (WOutID).
                string sql = @"select  si.BillCode,CONVERT(nvarchar,si.BillDate,23) BillDate,si.Comment,si.Explain,e.FullName as efullname,si.Draft,si.maker,maker.FullName as makername,k.FullName kfullname,w.FullName wfullname,case when Draft=1 then '草稿' else '过账' end as auditstate 
from Bill_SelfMadeIndex si left join Bas_Employee e on si.EID=e.EID left join Bas_Employee maker on si.Maker=maker.EID left join Bas_Stock k on si.KInID=k.KID 
left join Bas_Workshop w on si.WOutID=w.WID where si.BillNumberId=@billnumberid;";
                // Only the first row is used; the child lists below are attached to this object.
                IHashObject taskbill = context.SelectFirstRow(sql, param);
                //绑定子表1
                sql = @"SELECT  bb.taskbillnumberid,
                                bb.frombilltype,
                                bb.frombillnumberid,
                                bb.frombillid,
                                max(bb.id)id,bb.BillNumberId ,
                                bb.BillType ,
		                        case when bb.FromBillType = 707 then DB.BillCode when bb.FromBillType=0 and TaskBillType = 701 then si.BillCode
		                        else '' end as BillCode,
                                bb.PID,
                                p.FullName,
                                p.UserCode,
                                p.WithPic,
                                bb.UID,
                                bpu.FullName as ufullname,  --基本单位      
								bb.RelativeProductRowID,
                                tp.Qty as TaskQty,
                                tp.ReachQty,
                                tp.DispatchQty,
								max(case bb.FinishType when 0 then bb.qty else 0 end) as qpqty,
								max(case bb.FinishType when 1 then bb.qty else 0 end) as dpqty,
								max(case bb.FinishType when 2 then bb.qty else 0 end) as trashqty,
(select COUNT(*) from Bill_SelfMadeReceiveBill_Product where ProductType=0 and billnumberid=bb.billnumberid and bb.RelativeProductRowID=RelativeProductRowID) as asscount     
                                FROM dbo.Bill_SelfMadeReceiveBill_Product bb
                                LEFT JOIN dbo.Bill_SelfMadeOrderIndex si ON bb.TaskBillNumberID = si.BillNumberID AND bb.TaskBillType = si.BillType
                                LEFT JOIN BILL_SELFMADETASKBILL_PRODUCT TP ON bb.TaskBillNumberID = TP.BillNumberID AND bb.TaskBillID = TP.ID AND bb.TaskBillType = TP.BillType
                                LEFT JOIN Bill_SelfMadeDispatchBill SDB ON bb.FromBillID = SDB.ID AND BB.FromBillNumberID = SDB.BillNumberId AND BB.FromBillType = SDB.FromBillType
		                        LEFT JOIN Bill_SelfMadeDispatchIndex DB ON bb.FromBillNumberID = DB.BillNumberID 
		                        LEFT JOIN dbo.Bas_PType  p ON p.PID=bb.PID
		                        LEFT JOIN dbo.Bas_PType  p2 ON p2.PID=bb.MainProductPID
		                        LEFT JOIN dbo.Bas_PType_Unit bpu ON bpu.UID=bb.UID  --基本单位
                             WHERE bb.BillNumberId = @billnumberid AND bb.BillType=705 AND bb.ProductType = 1			
							 group by 
                                bb.taskbillnumberid,
                                bb.frombilltype,
                                bb.frombillnumberid,
                                bb.frombillid,
                                bb.BillNumberId ,
                                bb.BillType ,
                                bb.PID ,
                                p.WithPic,
                                p.FullName,
                                p.UserCode,
                                bb.UID ,
                                bpu.FullName ,  --基本单位      
								bb.RelativeProductRowID,
                                tp.Qty,
                                tp.ReachQty,
                                tp.DispatchQty,
								DB.BillCode, 
								TaskBillType,
								si.BillCode
								 order by bb.RelativeProductRowID ";
                // Returns main-product rows (ProductType 1) in RelativeProductRowID order.
                // BillCode is the dispatch bill code when the row came from type 707, the order
                // bill code when it has no source and its task type is 701, and empty otherwise.
                // Rows are grouped so the FinishType values 0, 1 and 2 go into qpqty, dpqty and
                // trashqty. asscount is the number of auxiliary rows sharing the same
                // RelativeProductRowID, which is what GetAssistantDataList returns for that row.
                IHashObjectList propary = context.Select(sql, param);

                // Only rows whose product has a picture get an imageurl entry; the others are left
                // without that key.
                foreach (IHashObject item in propary)
                {
                    if (item.GetValue<bool>("withpic"))
                    {
                        var imageurl = billUISearchUtils.GetImageUrl(item.GetValue<int>("pid"));
                        item.Add("imageurl", imageurl);
                    }
                }
                // The client reads the main-product rows from the "tasklist" key of the header
                // object.
                taskbill.Add("tasklist", propary);
                return taskbill;
            }
        }
        /// <summary>
        /// 获取生产完工验收明细表单据详细（包括单据子表信息[辅料信息]）
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <param name="RelativeProductRowID"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObjectList GetAssistantDataList(long BillNumberID, int RelativeProductRowID)
        {
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var param = new SqlDbParameters();
                param.Add("@BillNumberID", BillNumberID);
                param.Add("@RelativeProductRowID", RelativeProductRowID);
                // Selects the auxiliary rows (ProductType 0) tied to one main-product row through
                // RelativeProductRowID, with their own stock, unit, quantity and share rate; these
                // are the rows counted by asscount in the detail query.
                string assistantsql = @"select rp.pid,p.UserCode,p.FullName,p.WithPic,rp.Qty,rp.ShareRate,rp.remarks,rp.ProductType,k.FullName as kfullname,u.FullName as ufullname 
                From Bill_SelfMadeReceiveBill_Product rp 
                left join Bas_Stock k on rp.KID=k.KID left join Bas_PType p on rp.PID=p.PID 
                left join Bas_PType_Unit u on rp.UID=u.UId 
                where rp.ProductType=0 and rp.BillNumberID=@BillNumberID and rp.RelativeProductRowID = @RelativeProductRowID ";

                IHashObjectList propary = context.Select(assistantsql, param);
                // Adds image URLs in the same way as the main-product rows, so the page can show
                // both kinds of row with the same layout.
                foreach (IHashObject item in propary)
                {
                    if (item.GetValue<bool>("withpic"))
                    {
                        var imageurl = billUISearchUtils.GetImageUrl(item.GetValue<int>("pid"));
                        item.Add("imageurl", imageurl);
                    }
                }
                return propary;
            }
        }
    }
}
