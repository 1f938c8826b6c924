/*
 * Runs the page for accounts-payable processing-fee reduction bills (应付加工费减少单). The constructor
 * and Initialize decide whether the page works on an opening-balance (期初) bill or a normal one,
 * then either load an existing bill or create a blank one, and fill the page Context with display
 * flags. The [WebMethod] endpoints pass bill work (load, save, approve, audit) to
 * IProcessingFeeReduceBillAppService and shared lookups to IPublicAppService. Both services are
 * resolved once per page instance. The _IsIni flag on PublicAppService is shared state, and the
 * constructor, Initialize and GetNewBillData each overwrite it before later calls read it.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application.Arap.ProcessingFeeReduceBill;
using TelriDor.Web.CoreModules.Application.Arap.ProcessingFeeReduceBill.Dtos;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.Logger.BillOperationLog;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.CoreModules.UI.Arap.ProcessingFeeReduceBill
{
    /// <summary>
    /// 应付加工费减少单页的行为代码。
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(ProcessingFeeReduceBillLimitValidator), ProcessingFeeReduceBillPagePowerItem.SeePage)]
    public class ProcessingFeeReduceBill : BillBaseController<ProcessingFeeReduceBillPageParams>, IBillPages, IGridConfigColumns
    {
        /// <summary>
        /// This bill type is fixed and is passed to every service call that needs one, so every
        /// endpoint here works only on processing-fee reduction bills.
        /// </summary>
        public TelriDor.Web.Models.BillType BillTypes
        {
            get
            {
                return TelriDor.Web.Models.BillType.PROCESSINGFEE_REDUCE_VCHTYPE;
            }
        }

        /// <summary>
        /// 应付加工费减少单的应用服务
        /// </summary>
        public IProcessingFeeReduceBillAppService ProcessingFeeReduceBillAppService { get; private set; }

        /// <summary>
        /// This service answers lookups, creates new bills and handles navigation, and it carries
        /// the _IsIni flag that several methods here set.
        /// </summary>
        public IPublicAppService PublicAppService { get; private set; }

        public ProcessingFeeReduceBill()
        {
            // The query string value "ini" turns on the opening-balance flag only when it is
            // exactly "1"; a missing value or any other value leaves the flag false.
            string ini = Request.QueryString["ini"];
            bool _IsIni = false;
            if (ini == "1")
            {
                _IsIni = true;
            }

            this.ProcessingFeeReduceBillAppService = this.Resolve<IProcessingFeeReduceBillAppService>();
            // The app service is bound to this page's bill type straight after it is resolved,
            // before any endpoint can use it.
            this.ProcessingFeeReduceBillAppService.Bind(this.BillTypes);

            this.PublicAppService = this.Resolve<IPublicAppService>();
            // This is only the starting value of the shared flag; Initialize replaces it with the
            // loaded bill's own IsIni when an existing bill is opened.
            this.PublicAppService._IsIni = _IsIni;
            this.Configuration.IsUserDefine = false;
        }

        private string getTitle()
        {
            // A missing ini becomes an empty string, so only "1" gives the opening-balance title.
            // For example, ini=1 gives "期初应付加工费减少单", and any other value gives the plain name.
            string ini = Request.QueryString["ini"];
            if (ini == null)
            {
                ini = "";
            }
            string laserName = "应付加工费减少单";
            if (ini == "1")
            {
                laserName = "期初" + laserName;
            }
            return laserName;
        }

        public override void Initialize()
        {
            base.Initialize();

            // A positive BillNumberId means an existing bill is opened; zero or a negative value
            // falls through to a blank new bill.
            if (this.pageParams.BillNumberId > 0)
            {
                long BillNumberId = this.pageParams.BillNumberId;

                ProcessingFeeReduceBillOutput Bill = this.LoadBill(BillNumberId);
                Context["Bill"] = Bill;
                // The stored bill's IsIni overrides the flag taken from the query string, so an
                // opened bill keeps its own opening-balance status whatever the URL says. This
                // must run before the Import flag is worked out below.
                PublicAppService._IsIni = Bill.IsIni;
            }
            else
            {
                // In this branch the public service makes a blank bill of this page's type, so
                // Context "Bill" holds either a loaded bill or a new one.
                Context["Bill"] = this.PublicAppService.NewBill(this.BillTypes);
            }

            // IsShow equal to 1 selects the "MyFlexBlock" style with isshow false; any other value
            // gives "MyFlexBlock2" with isshow true.
            if (this.pageParams.IsShow == 1)
            {
                Context["style"] = "MyFlexBlock";
                Context["isshow"] = false;
            }
            else
            {
                Context["style"] = "MyFlexBlock2";
                Context["isshow"] = true;
            }


            Context["title"] = getTitle();
            Context["GridReadOnly"] = false; // 表格能否编辑
            Context["RedWordColor"] = string.Empty;
            Context["RedWord"] = string.Empty;
            Context["IsPass"] = false;
            Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;
            Context["Currencies"] = this.PublicAppService.GetAccountCurrency();
            Context["IsT9Version"] = VersionInfo.IsS9Version();
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            Context["configId"] = 170;
            Context["ntotalVisible"] = true;
            Context["ShowGridComment"] = true;
            Context["ShowAuditBillProcess"] = false;
            Context["ShowPrintOrder"] = true;
            Context["QueryAtypeVisible"] = true;
            Context["CloseVisible"] = false;

            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
            // Import is offered only for opening-balance bills that also have the import
            // permission. It reads _IsIni after the override above, so for an opened bill it
            // follows that bill's own status.
            Context["Import"] = this.PublicAppService._IsIni && LimitSetting.LIMIT_INI_BILL_IMPORT;
        }

        /// <summary>
        /// 期初仓库设置标识读取
        /// </summary>
        /// <param name="SID"></param>            
        /// <returns></returns>
        public IHashObject GetIniSflag(int SID)
        {
            // Reads the first row of the Value column for the given SID with ConfigNo '1' through
            // a parameterised query; the using block disposes the connection before the row is
            // returned.
            IHashObject obj = null;
            using (var conn = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var conParameters = new TelriDor.DbConnection.SqlDbParameters();
                conParameters.Add("@SID", SID);

                obj = conn.SelectFirstRow("SELECT Value FROM Sys_SType_UserConfig WHERE  ConfigNo = '1' AND SID = @SID "
                         , conParameters
                          );
            }

            return obj;
        }

        [WebMethod]
        public ProcessingFeeReduceBillOutput LoadBill(long billnumberId)
        {
            // Initialize calls this too when an existing bill is opened, so the first page load
            // and a reload from the client follow the same path.
            return this.ProcessingFeeReduceBillAppService.LoadBill(billnumberId);
        }


        #region 整单操作(更新时、保存前、保存后、审核前、审核后)

        /// <summary>
        /// 保存后调用
        /// </summary>
        /// <param name="refreshparams">保存后的单据记录</param>
        /// <returns>保存后刷新界面信息</returns>
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // The saved header is passed to the NewBill overload, so the page is reset from the
            // record that was just saved.
            return this.PublicAppService.NewBill(this.BillTypes, refreshparams);
        }

        #endregion

        #region 获取信息(业务类型(销售)、业务员属性、部门属性)

        /// <summary>
        /// 获取业务类型中的月结日(销售)
        /// </summary>
        /// <param name="bid">业务类型ID</param>
        /// <returns>业务类型中的月结日(销售)</returns>
        [WebMethod]
        public BtypeMonthDayDto GetBtypeMonthDay(int bid)
        {
            return this.PublicAppService.GetBtypeMonthDay(bid);
        }

        /// <summary>
        /// 根据往来账户对象组Id和往来账户内码，获取往来账户对象
        /// </summary>
        /// <param name="sid">往来账户内码</param>
        /// <param name="billType">单据类型</param>
        /// <returns>往来账户对象对象</returns>
        [WebMethod]
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
        {
            return this.PublicAppService.GetAtypeInfo(sid, billType);
        }

        /// <summary>
        /// 获取业务类型的应收应付账户
        /// </summary>
        /// <param name="bid">业务类型id</param>
        /// <param name="sid">往来账户内码</param>
        /// <param name="cid">币别id</param>
        /// <param name="billType">单据类型</param>
        /// <returns>应收应付账户</returns>
        [WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            return this.PublicAppService.GetBtypeArapInfo(bid, sid, cid, billType);
        }

        /// <summary>
        /// 获取单据编号
        /// </summary>
        /// <param name="bill">单据编号所需参数对象</param>
        /// <returns>单据编号所需参数对象</returns>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return this.PublicAppService.GetBillCode(bill);
        }

        /// <summary>
        /// 获取业务类型中的业务员属性
        /// </summary>
        /// <param name="bid">业务类型ID</param>
        /// <param name="eid">业务员ID</param>
        /// <returns>业务员属性</returns>  
        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            return this.PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }

        /// <summary>
        /// 获取打印提示
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <param name="draft">是否草稿</param>
        /// <returns>是否打印</returns>
        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            // A draft value of 1 maps to status 0, and any other value maps to status 1. For
            // example, draft=0 sends status 1 and draft=1 sends status 0.
            var status = 0;
            if (draft == 1)
            {
                status = 0;
            }
            else
            {
                status = 1;
            }
            return this.PublicAppService.IsPrintTipRequired(billtype, status);
        }

        /// <summary>
        /// 获取业务类型
        /// </summary>
        /// <param name="bid">业务类型ID</param>
        /// <returns>业务类型</returns>
        [WebMethod]
        public BtypeDto GetBtypeInfo(int bid)
        {
            return this.PublicAppService.GetBtypeInfo(bid);
        }

        /// <summary>
        /// 获取业务员属性
        /// </summary>
        /// <param name="eid">业务员Id</param>
        /// <returns>业务员属性</returns>
        [WebMethod]
        public EmployeeDto GetEmployeeInfo(int eid)
        {
            return this.PublicAppService.GetEmployeeInfo(eid);
        }

        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return this.PublicAppService.GetBillHearderDiyData(billtype);
        }
        #endregion

        /// <summary>
        /// 取得一些常用的基本数据. 目前支持币别对象和职员部门对象.
        /// </summary>
        /// <param name="typeid">获取对象的ID</param>
        /// <param name="type">需要获取的对象类型 如: 'Employee', 'Currency', 'ContactsBase', 'ACName'
        /// , 'ACProject', 'ACType', 'Store', 'Batch', 'Btype' , 'Department'</param>
        /// <returns>需要获取的对象类型对象</returns>
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return this.PublicAppService.GetBaseData(typeid, type);
        }

        /// <summary>
        /// 获取单据辅助信息 往来账户或者员工或者部门发生变化时获取相关单据辅助信息
        /// </summary>
        /// <param name="billAssist">单据辅助信息</param>
        /// <returns>单据辅助信息</returns>
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return this.PublicAppService.GetBillAssist(billAssist);
        }

        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="ProcessingFeeReduceBill">当前窗体的单据</param>
        /// <returns>单据保存结果对象</returns>
        [WebMethod]
        public BillResultOutput Auditing(ProcessingFeeReduceBillInput ProcessingFeeReduceBill)
        {
            // Unlike Save and Pass, this call has no ValidationException handling around it.
            return this.ProcessingFeeReduceBillAppService.Auditing(ProcessingFeeReduceBill);
        }

        /// <summary>
        /// 保存 
        /// </summary>
        /// <param name="ProcessingFeeReduceBill">保存的单据</param>
        /// <returns>单据保存结果对象</returns>
        [WebMethod]
        [MethodAuthority(ProcessingFeeReduceBillPagePowerItem.SaveDraft)]
        [BillOperationLog(BillOperationType.Modify)]
        public BillResultOutput Save(ProcessingFeeReduceBillInput ProcessingFeeReduceBill)
        {
            // The SaveDraft check in ProcessingFeeReduceBillLimitValidator asks for the modify
            // right on an existing bill and the add right on a new one.
            try
            {
                return this.ProcessingFeeReduceBillAppService.Save(ProcessingFeeReduceBill);
            }
            catch (TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException ex)
            {
                // A ValidationException is turned into an ordinary result. The errors of every
                // failing object are flattened into one list and converted with AsResult, so the
                // client gets the messages instead of an exception.
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 审批保存
        /// </summary>
        /// <param name="ProcessingFeeReduceBill">当前窗体的单据对象</param>
        /// <returns>单据保存结果对象</returns>
        [WebMethod]
        [MethodAuthority(ProcessingFeeReduceBillPagePowerItem.Pass)]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Pass(ProcessingFeeReduceBillInput ProcessingFeeReduceBill)
        {
            try
            {
                return this.ProcessingFeeReduceBillAppService.Pass(ProcessingFeeReduceBill);
            }
            catch (TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException ex)
            {
                // Validation errors are flattened into one result here as in Save, so a failed
                // approval also comes back as a result and not an exception.
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 撤销审核
        /// </summary>
        /// <param name="ProcessingFeeReduceBill">保存的单据</param>
        /// <returns>单据保存结果对象</returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(ProcessingFeeReduceBillInput ProcessingFeeReduceBill)
        {
            // The session's employee id goes with the revoke request; IsContainAudit builds the
            // same parameters without EID.
            var contact = new TelriDor.Web.Models.Auditing.RevokeAuditParams()
            {
                BillnumberID = ProcessingFeeReduceBill.BillNumberId,
                BillType = ProcessingFeeReduceBill.BillType,
                EID = SessionManager.EID
            };
            return this.Resolve<IBillAuditingProvider>().RevokeAuditBill(contact);
        }

        /// <summary>
        /// 判断该单据是否又被审核
        /// </summary>
        /// <param name="ProcessingFeeReduceBill"></param>
        /// <returns>如果单据被审核返回True否则返回False</returns>
        [WebMethod]
        public bool IsContainAudit(ProcessingFeeReduceBillInput ProcessingFeeReduceBill)
        {
            // Only the bill id and bill type are sent; checking the audit state needs no employee
            // id.
            var contact = new TelriDor.Web.Models.Auditing.RevokeAuditParams()
            {
                BillnumberID = ProcessingFeeReduceBill.BillNumberId,
                BillType = ProcessingFeeReduceBill.BillType,
            };
            return this.Resolve<IBillAuditingProvider>().IsContainAudit(contact);
        }

        /// <summary>
        /// 获取一张新的单据
        /// </summary>
        /// <param name="param">参数</param>
        /// <returns>Bill类型的对象</returns>
        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // The client sends IsIni, which defaults to false when absent. It overwrites the
            // shared flag before NewBill runs, and the value stays on PublicAppService for later
            // calls on this instance.
            PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);
            return this.PublicAppService.NewBill(this.BillTypes);
        }

        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys fall back to billNumberID -1, falg 1 and IsIni false. The page's own
            // bill type is always passed.
            long billNumberID = param.GetValue<Int64>("billNumberID", -1L);
            int falg = param.GetValue<int>("falg", 1);
            bool IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, falg, IsIni);
        }

        #region IGridConfigColumns成员

        /// <summary>
        /// 表格列配置
        /// </summary>
        /// <param name="configParams">表格列配置参数，比如说单据列配置所需参数</param>
        /// <returns></returns>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            var config = new FxGridColumnsConfigCollection();
            // Each row is a pair of field name and state, read for the given config id and the
            // session employee.
            DataTable billGridControlVisible = this.PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);

            // Only these three columns can be configured here; rights rows for any other field are
            // ignored.
            var gridDataFielList = "ntotal,total,remarks".Split(',').ToList();
            if (billGridControlVisible != null)
            {
                for (int i = 0; i < billGridControlVisible.Rows.Count; i++)
                {
                    var DbField = billGridControlVisible.Rows[i][0].ToString();
                    var state = billGridControlVisible.Rows[i][1].ToString();
                    // A row with an empty state is skipped, and that column keeps its default.
                    if (string.IsNullOrEmpty(state))
                    {
                        continue;
                    }
                    // A state that is not a number makes Convert.ToInt32 throw, which ends the
                    // whole configuration call.
                    int ST = Convert.ToInt32(state);

                    if (gridDataFielList.Contains(DbField))
                    {
                        // State 1 keeps the column automatic, state 2 hides it, and other values
                        // add nothing. For example, rows (total,2), (remarks,1) and (ntotal,3)
                        // give total Hidden/Auto and remarks Auto/Auto, and leave ntotal out.
                        if (ST == 1)
                        {
                            config.Add(DbField, DatafieldStatus.Auto, DatafieldStatus.Auto);
                        }
                        else if (ST == 2)
                        {
                            config.Add(DbField, DatafieldStatus.Hidden, DatafieldStatus.Auto);
                        }
                    }
                }
            }
            // When the rights table is null, the collection is returned empty.
            return config;
        }



        #endregion
    }
}
