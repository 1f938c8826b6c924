/*
 * Application service for shared-fee bills that turns client input into domain calls and
 * client-ready results. After their input checks, Save, Pass and Auditing each run PrepareData,
 * which fills in the summary, resolves the maker and recomputes the totals. Save and Pass then map
 * the input to an entity for the domain service and turn null results and exceptions into failed
 * outputs. Auditing checks the bill with the auditing provider, logs each step, runs the maker
 * audit and may call Pass itself. LoadBill reads a saved bill through three stored procedures and
 * merges user-defined fields into its rows, and GetUserDefine copies those fields onto input
 * details.
 */
using System; 
using System.Collections.Generic; 
using System.Data;
using System.Linq; 
using System.Text.RegularExpressions;
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using Castle.Core;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.CoreModules.Application.Application.Expense.SharedFeeBill.Dtos;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Expense.SharedFeeBill.Dtos;
using TelriDor.Web.CoreModules.Core.Expense.SharedFeeBill.Domain;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.CoreModules.Application.Application.Expense.SharedFeeBill
{
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public partial class SharedFeeBillAppService : BillBaseAppProvider, ISharedFeeBillAppService
    {
        /// <summary>
        /// Built in the constructor from the logger, defineManager, the database factory and
        /// session; Auditing uses it to copy user-defined header and detail values into the
        /// auditing parameters.
        /// </summary>
        private readonly BillAppUtils _appUtils;
        /// <summary>
        /// Database factory taken from the configuration when the service is built.
        /// </summary>
        private readonly IDbContextFactory _factory;
        /// <summary>
        /// Resolved from the IoC container in the constructor; Save and Pass only run it when it is
        /// not null.
        /// </summary>
        protected IObjectMemberNullValueHandler ValueHandler { get; set; }
        /// <summary>
        /// 单据服务合集
        /// </summary>
        protected IPublicAppCaculator PublicAppCaculator { get; }
        /// <summary>
        /// 领域服务
        /// </summary>
        protected ISharedFeeBillDomainService _isharedFeeBillDomainService { get; }


        /// <summary>
        /// Used by Save and Pass to build a SharedFeeBillEntity from the input, with attribute maps
        /// created on each call for the header input and its three detail input types.
        /// </summary>
        protected ICreateMapper mapper { get; set; }
        /// <summary>
        /// 领域服务
        /// </summary>
        /// <param name="sharedFeeBillDomainService"></param>
        /// <param name="log"></param> 
        public SharedFeeBillAppService(ISharedFeeBillDomainService sharedFeeBillDomainService, ILogger log, IPublicAppCaculator publicAppCaculator, IBillAppConfiguration configuration, ICreateMapper mapper, IIocManager iocManager)
            : base(configuration)
        {
            // The domain service receives every entity built by Save and Pass.
            this._isharedFeeBillDomainService = sharedFeeBillDomainService;
            this._factory = configuration.DBFactory;
            // _factory must be assigned on the line above, because the helper is constructed with
            // it.
            this._appUtils = new BillAppUtils(log, defineManager, _factory, session);
            this.PublicAppCaculator = publicAppCaculator;
            this.mapper = mapper;
            // The handler is resolved once here, so every later call on this instance uses the
            // same one.
            ValueHandler = iocManager.Resolve<IObjectMemberNullValueHandler>();
        }

        /// <summary>
        /// An invalid input returns its own result untouched; otherwise the input is handled,
        /// prepared, mapped and saved by the domain service. A null domain result is logged and
        /// reported as a plain failure. A BillHandleResultException returns the result it carries,
        /// and any other exception is logged with its log ID appended to the failure message.
        /// </summary>
        public BillResultOutput Save(SharedFeeBillInput input)
        {
            BillResultOutput outs;

            // IsValid is checked first, so an invalid input never reaches the value handler,
            // PrepareData or the mapper.
            if (!input.IsValid)
            {
                outs = input.AsResult();
                return outs;
            }
            try
            {
                // Runs before PrepareData, so the summary, maker and totals are computed from the
                // handled object.
                if (ValueHandler != null)
                    ValueHandler.HandleObject(input);

                // Any exception thrown here, such as First on an empty Details or SourceDetails
                // list, falls into the general catch below and becomes a failed result.
                PrepareData(input);

                // The four CreateAutoAttributeMaps calls cover the header input and the three
                // detail input types; Pass builds its entity with the same set.
                SharedFeeBillEntity entity = mapper.Map<SharedFeeBillEntity>(input, expression =>
                {
                    expression.CreateAutoAttributeMaps(typeof(SharedFeeBillInput));
                    expression.CreateAutoAttributeMaps(typeof(SharedFeeBillFeeDetailInput));
                    expression.CreateAutoAttributeMaps(typeof(SharedSourceBillDetailInput));
                    expression.CreateAutoAttributeMaps(typeof(SharedSourceFeeBillDetailInput));
                });

                // Any non-null result, whatever its type, is returned to the caller as is; only
                // null falls through to the failure below.
                BillHandleResult validate = _isharedFeeBillDomainService.Save(entity);

                if (validate != null)
                {
                    outs = new BillResultOutput(validate);
                    return outs;
                }

                Logger.Error("单据保存失败，billcode：" + input.BillCode);
                outs = BillResultOutput.Failed("单据保存失败！");
                return outs;

            }
            catch (BillHandleResultException ex1)
            {
                // A failure carried by this exception is reported with its own result rather than
                // the generic message.
                Logger.Error(input.BillCode, ex1);
                outs = new BillResultOutput(ex1.HandleResult);
                return outs;
            }
            catch (Exception ex)
            {
                // The string that Logger.Error returns is appended as the exception ID only when
                // it is not empty.
                string exceptionLogID = Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);

                outs = BillResultOutput.Failed("单据保存失败！" + (!string.IsNullOrEmpty(exceptionLogID) ? "异常ID：" + exceptionLogID : string.Empty));
                return outs;
            }
        }

        /// <summary>
        /// Same flow as Save, including validation, value handling, PrepareData and mapping, but
        /// the entity goes to the domain Pass call. Auditing also calls this method on an input it
        /// has already prepared, so PrepareData runs twice on that path.
        /// </summary>
        public BillResultOutput Pass(SharedFeeBillInput input)
        {
            BillResultOutput outs;

            if (!input.IsValid)
            {
                outs = input.AsResult();

                return outs;
            }

            try
            {
                if (ValueHandler != null)
                    ValueHandler.HandleObject(input);

                PrepareData(input);

                SharedFeeBillEntity entity = mapper.Map<SharedFeeBillEntity>(input, expression =>
                {
                    expression.CreateAutoAttributeMaps(typeof(SharedFeeBillInput));
                    expression.CreateAutoAttributeMaps(typeof(SharedFeeBillFeeDetailInput));
                    expression.CreateAutoAttributeMaps(typeof(SharedSourceBillDetailInput));
                    expression.CreateAutoAttributeMaps(typeof(SharedSourceFeeBillDetailInput));
                });

                // As in Save, only a null result is treated as a failure here.
                BillHandleResult handleResult = _isharedFeeBillDomainService.Pass(entity);

                if (handleResult != null)
                {
                    outs = new BillResultOutput(handleResult);
                    return outs;
                }

                Logger.Error("单据过账失败，billcode：" + input.BillCode);

                outs = BillResultOutput.Failed("单据过账失败！");
                return outs;

            }
            catch (BillHandleResultException ex1)
            {
                Logger.Error(input.BillCode, ex1);
                outs = new BillResultOutput(ex1.HandleResult);
                return outs;
            }
            catch (Exception ex)
            {
                // Same exception handling as Save, with the posting message in place of the saving
                // one.
                string exceptionLogID = Logger.Error("单据过账异常，billcode：" + input.BillCode, ex);

                outs = BillResultOutput.Failed("单据过账失败！" + (!string.IsNullOrEmpty(exceptionLogID) ? "异常ID：" + exceptionLogID : string.Empty));
                return outs;
            }
        }
        /// <summary>
        /// 数据准备
        /// </summary>
        /// <param name="input"></param>
        private void PrepareData(SharedFeeBillInput input)
        {
            // First() throws on an empty Details or SourceDetails list, so each needs at least one
            // row; the bill codes of the first rows feed the generated summary.
            input.Comment = AutoCreateComment(input.Comment, input.Details.First().BillCode, input.SourceDetails.First().BillCode, input.EFullName);

            DealChecke(input);

            // Runs last, so the totals come from the detail rows as they stand. A second
            // PrepareData on the same input recomputes the same sums and keeps a summary that was
            // already set.
            CaculateMoney(input);
        }

        /// <summary>
        /// (1)如果没有输入单据摘要则用规则自动创建摘要；
        /// (2)如果输入了单据摘要则直接用输入的单据摘要；
        /// </summary>
        /// <param name="comment"></param>
        /// <param name="costBillCode"></param>
        /// <param name="feeBillCode"></param>
        /// <param name="efullname"></param>
        /// <returns></returns>
        private string AutoCreateComment(string comment, string costBillCode, string feeBillCode, string efullname)
        {
            // Three cases: an empty comment with AutoCreateResume on gets the generated text, a
            // non-empty comment is kept unchanged, and an empty comment with the setting off
            // becomes string.Empty, so a null comment never comes back as null.
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                return string.Format("使用{0}对待摊单据{1}进行费用分摊：{2}", costBillCode, feeBillCode, efullname);
            }

            if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }

            return string.Empty;
        }

        private void DealChecke(SharedFeeBillInput input)
        {
            // Only a non-empty MakerName is looked up; otherwise Maker and MakerName keep what the
            // client sent, and Auditing later reads Maker.Value.
            if (!string.IsNullOrEmpty(input.MakerName))
            {
                int maker = 0;
                string makerName = string.Empty;
                // Whatever the two ref variables hold after the call overwrites the input,
                // starting from 0 and an empty name if the lookup leaves them untouched.
                PublicAppCaculator.FetchCheckeId(input.MakerName, ref maker, ref makerName);
                input.Maker = maker;
                input.MakerName = makerName;
            }
        }

        /// <summary> 
        /// 计算总金额
        /// </summary>
        /// <param name="input"></param>
        private void CaculateMoney(SharedFeeBillInput input)
        {
            // Totals are recomputed only when FeeDetails exists; with a null list, TotalMoney and
            // the source totals keep their input values.
            if (input.FeeDetails != null)
            {
                // TotalMoney is the sum of TotalFee over every fee row.
                input.TotalMoney = input.FeeDetails.Sum(a => a.TotalFee);
                foreach (var item in input.SourceDetails)
                {
                    // Each source row's Total sums the fee rows whose FeeDetailID equals that
                    // row's __RowIndex. For example, fee rows (FeeDetailID 0, 100), (0, 50) and
                    // (1, 30) give TotalMoney 180, a Total of 150 for source row 0 and 30 for row
                    // 1; a source row with no matching fee row gets 0.
                    item.Total = input.FeeDetails.Where(a => a.FeeDetailID == item.__RowIndex).Sum(a => a.TotalFee);
                }
            }
        }


        /// <summary>
        /// 读取单据数据带到前台
        /// </summary>
        /// <param name="billnumberId">FBillNumberID</param>
        /// <param name="billtype">FBillType</param>
        public SharedBill_LoadBillDto LoadBill(long billnumberId, int billtype)
        {
            // One context serves all three stored procedure calls and is disposed when the method
            // returns or throws.
            using (IDbContext db = Configuration.DBFactory.Create())
            {
                // Only the first row returned by the header procedure is used.
                SharedBill_LoadBillDto data = db.Query<SharedBill_LoadBillDto>("[Web_SharedFeeIndexQuery]",
                    new
                    {
                        billnumberId = billnumberId,
                        billtype = billtype
                    }, commandType: CommandType.StoredProcedure).FirstOrDefault();
                // A missing header stops the load before any detail query runs.
                if (data == null)
                {
                    throw new FatalException("单据不存在或已被删除！");
                }

                // The same provider binds the header's user-defined data here and later fetches
                // the detail user-defined records for the whole bill.
                QueryBillUserDefineDataProvider getUserDefineProvider = new QueryBillUserDefineDataProvider();
                // The keys come from the loaded header rather than the method arguments.
                getUserDefineProvider.UserDefineIndexDataBind(new QueryBillSelectorIndexDto()
                {
                    BillNumberId = data.BillNumberID,
                    BillType = data.BillType,
                    DId = data.DID,
                    EId = data.EID,
                }, data);

                // Fee detail rows map straight onto typed output objects.
                List<SharedFeeBillFeeDetailOutput> details = db.Query<SharedFeeBillFeeDetailOutput>("[Web_SharedFeeDetailsQuery]",
                    new
                    {
                        billnumberId = billnumberId,
                        billtype = billtype
                    }, commandType: CommandType.StoredProcedure).ToList();

                //获取自定义自段

                QueryBillUserDefineDetailsDto getUserDefineDetailsEntity = new QueryBillUserDefineDetailsDto()
                {
                    BillNumberId = data.BillNumberID,
                    BillType = data.BillType,
                };

                // Fetched once for the whole bill and reused for both fee rows and source rows,
                // each row picking its own match.
                IList<BillUserDefineEntity> getDetails = getUserDefineProvider.GetDetailsData(getUserDefineDetailsEntity);

                details.ForEach(item =>
                {
                    // Every fee detail row is set to InOrOut 0 before its user-defined values are
                    // bound.
                    item.InOrOut = 0;
                    SetUserDefineDetailsDataBinder(getDetails, item);
                });

                data.Details = details;

                // Source rows come back as untyped hash objects, so their user-defined values are
                // set by key in SetUserDefineDetailsHashObject rather than by property.
                List<IHashObject> SharedSource = db.Select("[Web_SharedSourceBillDetailsQuery]",
                    new
                    {
                        billnumberId = billnumberId,
                        billtype = billtype
                    }, commandType: CommandType.StoredProcedure).ToList();

                List<Dictionary<string, object>> SharedSource_List = new List<Dictionary<string, object>>();

                SharedSource.ForEach(item =>
                {
                    SetUserDefineDetailsHashObject(getDetails, item);

                    // Keys made only of digits get the prefix aid&, so a key 12 becomes aid&12
                    // while billcode stays as it is.
                    Dictionary<string, object> theDictionary = item.ToDictionary(k => IsNumber(k.Key) ? "aid&" + k.Key : k.Key, k => k.Value);

                    SharedSource_List.Add(theDictionary);
                });

                data.SourceDetails = SharedSource_List;
                return data;
            }
        }

        public static bool IsNumber(string s)
        {
            // The pattern's * also matches an empty string, so this check is what keeps null,
            // empty and whitespace-only keys from counting as numbers.
            if (String.IsNullOrWhiteSpace(s))
            {
                return false;
            }
            // Only ASCII digits match, so 007 counts as a number but -1 and 1.5 do not.
            Regex r = new Regex("^[0-9]*$");
            return r.IsMatch(s);
        }
        private void SetUserDefineDetailsHashObject(IList<BillUserDefineEntity> getUserDefineEntity, IHashObject detailBillEntity)
        {
            if (detailBillEntity == null) return;

            // A record matches on id, billnumberid and inorout, with 1 passed as the fallback for
            // inorout; fee rows, by contrast, are set to 0 in LoadBill.
            BillUserDefineEntity getEntity = getUserDefineEntity.Where(findItems => findItems.Id == detailBillEntity.GetValue<int>("id") && findItems.BillNumberId == detailBillEntity.GetValue<int>("billnumberid") && findItems.InOrOut == detailBillEntity.GetValue<int>("inorout", 1)).FirstOrDefault();
            // A row with no matching user-defined record is left unchanged.
            if (getEntity == null) return;

            // Fields 1 to 15 pass through AsEmptyIfNull, while fields 16 to 31 and the full names
            // are copied as they are.
            detailBillEntity["billdiy_ud1"] = getEntity.BillDIY_Ud1.AsEmptyIfNull();
            detailBillEntity["billdiy_ud2"] = getEntity.BillDIY_Ud2.AsEmptyIfNull();
            detailBillEntity["billdiy_ud3"] = getEntity.BillDIY_Ud3.AsEmptyIfNull();
            detailBillEntity["billdiy_ud4"] = getEntity.BillDIY_Ud4.AsEmptyIfNull();
            detailBillEntity["billdiy_ud5"] = getEntity.BillDIY_Ud5.AsEmptyIfNull();
            detailBillEntity["billdiy_ud6"] = getEntity.BillDIY_Ud6.AsEmptyIfNull();
            detailBillEntity["billdiy_ud7"] = getEntity.BillDIY_Ud7.AsEmptyIfNull();
            detailBillEntity["billdiy_ud8"] = getEntity.BillDIY_Ud8.AsEmptyIfNull();
            detailBillEntity["billdiy_ud9"] = getEntity.BillDIY_Ud9.AsEmptyIfNull();
            detailBillEntity["billdiy_ud10"] = getEntity.BillDIY_Ud10.AsEmptyIfNull();
            detailBillEntity["billdiy_ud11"] = getEntity.BillDIY_Ud11.AsEmptyIfNull();
            detailBillEntity["billdiy_ud12"] = getEntity.BillDIY_Ud12.AsEmptyIfNull();
            detailBillEntity["billdiy_ud13"] = getEntity.BillDIY_Ud13.AsEmptyIfNull();
            detailBillEntity["billdiy_ud14"] = getEntity.BillDIY_Ud14.AsEmptyIfNull();
            detailBillEntity["billdiy_ud15"] = getEntity.BillDIY_Ud15.AsEmptyIfNull();
            detailBillEntity["billdiy_ud16"] = getEntity.BillDIY_Ud16;
            detailBillEntity["billdiy_ud17"] = getEntity.BillDIY_Ud17;
            detailBillEntity["billdiy_ud18"] = getEntity.BillDIY_Ud18;
            detailBillEntity["billdiy_ud19"] = getEntity.BillDIY_Ud19;
            detailBillEntity["billdiy_ud20"] = getEntity.BillDIY_Ud20;
            detailBillEntity["billdiy_ud21"] = getEntity.BillDIY_Ud21;
            detailBillEntity["billdiy_ud22"] = getEntity.BillDIY_Ud22;
            detailBillEntity["billdiy_ud23"] = getEntity.BillDIY_Ud23;
            detailBillEntity["billdiy_ud24"] = getEntity.BillDIY_Ud24;
            detailBillEntity["billdiy_ud25"] = getEntity.BillDIY_Ud25;
            detailBillEntity["billdiy_ud26"] = getEntity.BillDIY_Ud26;
            detailBillEntity["billdiy_ud27"] = getEntity.BillDIY_Ud27;
            detailBillEntity["billdiy_ud28"] = getEntity.BillDIY_Ud28;
            detailBillEntity["billdiy_ud29"] = getEntity.BillDIY_Ud29;
            detailBillEntity["billdiy_ud30"] = getEntity.BillDIY_Ud30;
            detailBillEntity["billdiy_ud31"] = getEntity.BillDIY_Ud31;

            // Full names exist only for fields 26 to 31.
            detailBillEntity["billdiyfullname_ud26"] = getEntity.BillDIYFullname_Ud26;
            detailBillEntity["billdiyfullname_ud27"] = getEntity.BillDIYFullname_Ud27;
            detailBillEntity["billdiyfullname_ud28"] = getEntity.BillDIYFullname_Ud28;
            detailBillEntity["billdiyfullname_ud29"] = getEntity.BillDIYFullname_Ud29;
            detailBillEntity["billdiyfullname_ud30"] = getEntity.BillDIYFullname_Ud30;
            detailBillEntity["billdiyfullname_ud31"] = getEntity.BillDIYFullname_Ud31;

            // Field 32 is stored as the text that FormatDateCN returns rather than its raw value.
            detailBillEntity["billdiy_ud32"] = getEntity.BillDIY_Ud32.FormatDateCN();
        }

        /// <summary>
        /// 获取自定义参数
        /// </summary>
        /// <param name="input"></param> 
        public void GetUserDefine(SharedUserDefineInput input)
        {
            // One provider serves every item, and each item runs its own query for its bill and
            // ID.
            QueryBillUserDefineDataProvider provider = new QueryBillUserDefineDataProvider();
            foreach (var item in input.Details)
            {
                QueryBillUserDefineDetailsDto getUserDefineDetailsEntity = new QueryBillUserDefineDetailsDto()
                {
                    BillNumberId = item.BillNumberID,
                    BillType = item.BillType,
                    Ids = new List<int>() { item.ID }
                };

                // Only the first returned record is used; an item with none keeps its current
                // values.
                BillUserDefineEntity getUserDefineEntity = provider.GetDetailsData(getUserDefineDetailsEntity).FirstOrDefault();

                if (getUserDefineEntity != null)
                {
                    // Unlike the hash rows in LoadBill, every field is copied raw here, field 32
                    // included; note the full-name properties are spelled FullName on the item and
                    // Fullname on the entity.
                    item.BillDIY_Ud1 = getUserDefineEntity.BillDIY_Ud1;
                    item.BillDIY_Ud2 = getUserDefineEntity.BillDIY_Ud2;
                    item.BillDIY_Ud3 = getUserDefineEntity.BillDIY_Ud3;
                    item.BillDIY_Ud4 = getUserDefineEntity.BillDIY_Ud4;
                    item.BillDIY_Ud5 = getUserDefineEntity.BillDIY_Ud5;
                    item.BillDIY_Ud6 = getUserDefineEntity.BillDIY_Ud6;
                    item.BillDIY_Ud7 = getUserDefineEntity.BillDIY_Ud7;
                    item.BillDIY_Ud8 = getUserDefineEntity.BillDIY_Ud8;
                    item.BillDIY_Ud9 = getUserDefineEntity.BillDIY_Ud9;
                    item.BillDIY_Ud10 = getUserDefineEntity.BillDIY_Ud10;
                    item.BillDIY_Ud11 = getUserDefineEntity.BillDIY_Ud11;
                    item.BillDIY_Ud12 = getUserDefineEntity.BillDIY_Ud12;
                    item.BillDIY_Ud13 = getUserDefineEntity.BillDIY_Ud13;
                    item.BillDIY_Ud14 = getUserDefineEntity.BillDIY_Ud14;
                    item.BillDIY_Ud15 = getUserDefineEntity.BillDIY_Ud15;
                    item.BillDIY_Ud16 = getUserDefineEntity.BillDIY_Ud16;
                    item.BillDIY_Ud17 = getUserDefineEntity.BillDIY_Ud17;
                    item.BillDIY_Ud18 = getUserDefineEntity.BillDIY_Ud18;
                    item.BillDIY_Ud19 = getUserDefineEntity.BillDIY_Ud19;
                    item.BillDIY_Ud20 = getUserDefineEntity.BillDIY_Ud20;
                    item.BillDIY_Ud21 = getUserDefineEntity.BillDIY_Ud21;
                    item.BillDIY_Ud22 = getUserDefineEntity.BillDIY_Ud22;
                    item.BillDIY_Ud23 = getUserDefineEntity.BillDIY_Ud23;
                    item.BillDIY_Ud24 = getUserDefineEntity.BillDIY_Ud24;
                    item.BillDIY_Ud25 = getUserDefineEntity.BillDIY_Ud25;
                    item.BillDIY_Ud26 = getUserDefineEntity.BillDIY_Ud26;
                    item.BillDIY_Ud27 = getUserDefineEntity.BillDIY_Ud27;
                    item.BillDIY_Ud28 = getUserDefineEntity.BillDIY_Ud28;
                    item.BillDIY_Ud29 = getUserDefineEntity.BillDIY_Ud29;
                    item.BillDIY_Ud30 = getUserDefineEntity.BillDIY_Ud30;
                    item.BillDIY_Ud31 = getUserDefineEntity.BillDIY_Ud31;
                    item.BillDIYFullName_Ud26 = getUserDefineEntity.BillDIYFullname_Ud26;
                    item.BillDIYFullName_Ud27 = getUserDefineEntity.BillDIYFullname_Ud27;
                    item.BillDIYFullName_Ud28 = getUserDefineEntity.BillDIYFullname_Ud28;
                    item.BillDIYFullName_Ud29 = getUserDefineEntity.BillDIYFullname_Ud29;
                    item.BillDIYFullName_Ud30 = getUserDefineEntity.BillDIYFullname_Ud30;
                    item.BillDIYFullName_Ud31 = getUserDefineEntity.BillDIYFullname_Ud31;
                    item.BillDIY_Ud32 = getUserDefineEntity.BillDIY_Ud32;
                }
            }
        }

        /// <summary>
        /// 单据审核
        /// </summary> 
        public BillResultOutput Auditing(SharedFeeBillInput input)
        {
            // Submits a saved bill for audit. After two guards it prepares the input, builds
            // auditing parameters from the header and both detail lists, runs the auditing check,
            // logs each step and may post the bill at once. Unlike Save and Pass it has no
            // try/catch, so exceptions reach the caller; a null input, though, gets an error
            // result.
            if (input == null)
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = string.Format("数据异常：{0}", "SharedFeeBillInput")
                });
            }
            // A BillNumberID of 0 or below is rejected with a message that only saved bills can be
            // submitted.
            if (input.BillNumberID <= 0)
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = "提交审核的单据必须已经保存",
                });
            }
            // Recomputes TotalMoney before it is copied into the parameters and the operation
            // logs.
            PrepareData(input);
            AuditingReasonParams reasonparams = new AuditingReasonParams
            {
                /*内码*/
                BillNumberId = input.BillNumberID,
                BillType = input.BillType,
                DID = input.DID.HasValue ? input.DID.GetValueOrDefault() : 0,
                SID = input.SID.HasValue ? input.SID.GetValueOrDefault() : 0,
                TotalMoney = input.TotalMoney,
                Details = new List<AuditingReasonDetailsParams>()
            };
            // Missing IDs become 0, while FromBillType and FromBillID are cast directly.
            foreach (var item in input.Details)
            {
                AuditingReasonDetailsParams auditingDetailsReasonParams = new AuditingReasonDetailsParams()
                {
                    FeeAID = item.FeeAID,
                    ID = item.ID.HasValue ? item.ID.GetValueOrDefault() : 0,
                    FromBillNumberId = item.FromBillNumberID,
                    FromBillType = (int)item.FromBillType,
                    FromBillId = (long)item.FromBillID,
                };
                reasonparams.Details.Add(auditingDetailsReasonParams);
            }
            // Source rows read .Value on FromBillNumberID, FromBillType and FromBillID, so each
            // must be set or InvalidOperationException is thrown.
            foreach (var item in input.SourceDetails)
            {
                AuditingReasonDetailsParams sourceDetails = new AuditingReasonDetailsParams()
                {
                    ID = item.ID.HasValue ? item.ID.GetValueOrDefault() : 0,
                    FromBillNumberId = (int)item.FromBillNumberID.Value,
                    FromBillType = item.FromBillType.Value,
                    FromBillId = (long)item.FromBillID.Value
                };
                reasonparams.SourceDetails.Add(sourceDetails);
            }
            //单据自定义字段参数转换
            _appUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, reasonparams.UserDefineIndex);
            // Detail user-defined values are copied the same way as the header values on the line
            // above.
            _appUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, reasonparams.UserDefineDetail);

            //单据审核数据校验
            AuditingVerifyResult auditingVerifyResult = base.IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(reasonparams);
            // WithAuditConfirm ends the submission with an exception-state error saying the bill
            // is kept as a draft, including the verifier's message; no operation log is written in
            // that case.
            if (auditingVerifyResult.Result(AuditingResult.WithAuditConfirm))
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    BillNumberid = (long)reasonparams.BillNumberId,
                    State = BillHandleState.Exception,
                    Type = MsgType.WithError,
                    Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}", input.BillCode, auditingVerifyResult.Msg),
                });
            }
            //单据审核操作日志信息
            base.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID.HasValue ? input.EID.GetValueOrDefault() : 0, input.DID.HasValue ? input.DID.GetValueOrDefault() : 0, input.TotalMoney, BillOperationType.Auditing, true);
            //单据审核业务处理
            IBillAuditingActionManager verifier = base.IocManager.Resolve<IBillAuditingActionManager>();
            // Maker.Value throws when Maker is null, so DealChecke or the client must have set it.
            // The maker audit runs whatever the check returned, but its outcome only counts
            // together with a successful check.
            MakerAuditResult indentAuditingResult = verifier.MakerAudit(new AuditingWayOfMakerParams { BillNumberID = input.BillNumberID, BillType = input.BillType, Maker = input.Maker.Value });
            if (auditingVerifyResult.IsSuccess())
            {
                // The bill counts as audited only when both the check and the maker audit succeed
                // and IfAudit is Auditing, which logs AuditedPass.
                if (indentAuditingResult.IsSuccess() && indentAuditingResult.IfAudit == IfAuditStatus.Auditing)
                {
                    base.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID.HasValue ? input.EID.GetValueOrDefault() : 0, input.DID.HasValue ? input.DID.GetValueOrDefault() : 0, input.TotalMoney, BillOperationType.AuditedPass, true);
                    // Automatic posting needs a non-draft bill and LIMIT_AUDIT_BILL_AUTO_PASS.
                    // Pass then validates, prepares and posts the same input again, and its
                    // result, success or failure, is returned with AuditStatu and BillNumberid
                    // overwritten.
                    if (!input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                    {
                        BillResultOutput passResult = Pass(input);
                        if (passResult.Result.Type == MsgType.WithOk)
                        {
                            // Pass is logged only when Pass returned WithOk.
                            base.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID.HasValue ? input.EID.GetValueOrDefault() : 0, input.DID.HasValue ? input.DID.GetValueOrDefault() : 0, input.TotalMoney, BillOperationType.Pass, false);
                        }
                        passResult.Result.AuditStatu = IfAuditStatus.Auditing;
                        passResult.Result.BillNumberid = input.BillNumberID;
                        return passResult;
                    }
                }
            }
            // A check result of Success means no audit was needed. Otherwise a non-draft bill that
            // passed both audits, which only reaches here when auto-posting is off, is reported as
            // audited, and anything else as submitted.
            string msg = auditingVerifyResult.Result(AuditingResult.Success) ? "\n 单据无需审核！" : (!input.Draft && auditingVerifyResult.IsSuccess() && indentAuditingResult.IsSuccess() && indentAuditingResult.IfAudit == IfAuditStatus.Auditing) ? "\n 单据审核完成！" : "\n 单据已经提交审核！";
            // Whichever text was chosen, this reply is marked as a success and carries the
            // verifier's message as MetaData.
            return new BillResultOutput(new BillHandleResult()
            {
                BillNumberid = (long)reasonparams.BillNumberId,
                State = BillHandleState.Success,
                Type = MsgType.WithOk,
                MetaData = auditingVerifyResult.Msg,
                Message = string.Format("编号为：{0}的单据保存成功！", input.BillCode) + msg
            });
        }
    }
}
