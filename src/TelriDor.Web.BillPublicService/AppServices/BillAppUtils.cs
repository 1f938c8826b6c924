/*
 * Provides shared helpers for bill services: employee and default-carrier lookups, the currency
 * list, currency conversion of amounts and multi-account rows, and copying user-defined fields
 * from DTOs into entities. Each database helper opens its own context from the factory and
 * disposes it before returning. Lookups report results through ref parameters and leave the
 * caller's values unchanged when no row matches, so callers should pre-fill defaults. ConvertAtype
 * calls Currency once per row and once for the summed amount, then pushes any rounding difference
 * onto the last row.
 */
using Galbenia;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.AttachFiles;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.BillPublicService.AppServices
{
    /// <summary>
    /// 单据通用服务工具类
    /// </summary>
    public class BillAppUtils : ITransientDependency
    {
        protected readonly IDbContextFactory factory;
        protected readonly ILogger logger;
        public IBillAttachFilesManager AttachFiles { get; private set; }
        public IBillCodeManager BillCodeManager { get; private set; }
        public IBillUserDefineManager BillUserDefineManager { get; private set; }
        public IMultipleAccountManager MultipleAccountManager { get; private set; }

        /// <summary>
        /// Builds the four managers once per instance, sharing the injected session, logger and
        /// cache, and keeps the factory so each helper can open a short-lived context.
        /// </summary>
        public BillAppUtils(ILogger log, ICacheDefineManager cache, IDbContextFactory factory,
                            ITelriDorSession session)
        {
            this.factory = factory;
            this.logger = log;
            this.AttachFiles = new BillAttachFilesManager(session);
            this.BillCodeManager = new BillCodeManager(factory, session, log, cache);
            this.BillUserDefineManager = new BillUserDefineManager(session);
            this.MultipleAccountManager = new MultipleAccountManager(log);
        }

        /// <summary>
        /// 获取默认的审核人
        /// </summary>
        /// <param name="fullname">fullname属性中文（用户名称）</param>
        /// <param name="maker"></param>
        /// <param name="makername"></param>
        public void FetchCheckeId(string fullname, ref int maker, ref string makername)
        {
            using (var dbContext = factory.Create())
            {
                // The query has no ORDER BY, so if several employees share the same full name, the
                // database decides which one is returned.
                var makerRow = dbContext.QueryFirstOrDefault("SELECT TOP 1 EID,FullName FROM Bas_Employee WHERE FullName = @fullname", new
                {
                    fullname = fullname
                });
                if (makerRow != null)
                {
                    // EID arrives on a dynamic row, so Convert.ToInt32 turns it into the int the
                    // ref parameter needs.
                    maker = Convert.ToInt32(makerRow.EID);
                    makername = makerRow.FullName;
                }
            }
        }

        /// <summary>
        /// 获取审核人名称
        /// </summary>
        /// <param name="id"></param>
        /// <param name="makername"></param>
        public void FetchCheckeId(long id, ref string makername)
        {
            using (var dbContext = factory.Create())
            {
                var makerRow = dbContext.QueryFirstOrDefault("SELECT TOP 1 EID,FullName FROM Bas_Employee WHERE EID = @id", new
                {
                    id = id
                });
                // If no employee has this id, makername keeps whatever value the caller passed in.
                if (makerRow != null) makername = makerRow.FullName;
            }
        }

        /// <summary>
        /// 获取默认的承运商
        /// </summary>
        /// <param name="kid"></param>
        /// <param name="cargoid"></param>
        /// <param name="cargofullname"></param>
        public void FetchCargoId(int kid, ref int cargoid, ref string cargofullname)
        {
            using (var dbContext = factory.Create())
            {
                // Filters on kid and IsDefault = 1; if more than one default row exists, only the
                // first row returned is used.
                var cargoidRow = dbContext.QueryFirstOrDefault(@"select cargoid, fullname from bas_CargoType where kid = @kid and IsDefault = 1", new
                {
                    kid = kid
                });
                if (cargoidRow != null)
                {
                    cargoid = cargoidRow.cargoid;
                    cargofullname = cargoidRow.fullname;
                }
            }
        }

        /// <summary>
        /// 获取默认公司信息
        /// </summary>
        /// <returns></returns>
        public StypeEntity GetDefaultStype()
        {
            // Returns fixed values without touching the database.
            return new StypeEntity() { SID = 2, SFullname = "默认分支机构" };
        }

        /// <summary>
        /// 获取所有货币枚举
        /// </summary>
        /// <returns></returns>
        public List<AcCurrencyDto> GetAccountCurrency()
        {
            using (var dbContext = factory.Create())
            {
                // Soft-deleted currencies are excluded, and the list is ordered by sysrow, highest
                // first.
                var list = dbContext.Query<AcCurrencyDto>("SELECT cid,usercode,fullname,Sysrow,basistype,rate FROM ac_currency WHERE Deleted = 0 order by sysrow desc");
                return list.ToList();
            }
        }

        /// <summary>
        /// 转换 多账户数据{T}Total为T本币金额
        /// </summary>
        /// <param name="atypeInfo">要转换的对象</param>
        /// <returns></returns>
        public List<ATypeDetailEntity> ConvertAtype(List<ATypeDetailEntity> atypeInfo, int cid, decimal rate, ref decimal totalInMoney)
        {
            if (atypeInfo == null)
            {
                // A null list is handed straight back, and totalInMoney is left untouched.
                return atypeInfo;
            }
            // a sums the unconverted row amounts, and total sums the converted amounts of every
            // row except the last.
            decimal a = 0;
            decimal total = 0;
            for (int i = 0; i < atypeInfo.Count; i++)
            {
                var item = atypeInfo[i];
                // Passing any extra argument to Currency selects the "0" basis comparison; the
                // argument's value itself is never read.
                item.Total = this.Currency(cid, item.NTotalInMoney, Convert.ToDecimal(rate), "0");
                a += item.NTotalInMoney;

                // The last row is left out of total because its Total is replaced below.
                if (i < atypeInfo.Count - 1)
                {
                    total += item.Total;
                }
            }
            totalInMoney = this.Currency(cid, a, Convert.ToDecimal(rate), "0");
            // The last row receives the converted grand total minus the other converted rows, so
            // the row Totals add up exactly to totalInMoney. For example, if the first two rows
            // convert to 3.33 each and the sum converts to 10.00, the last row gets 3.34. For an
            // empty list, this step is skipped, but totalInMoney is still set from converting
            // zero.
            if (atypeInfo.Count > 0) atypeInfo[atypeInfo.Count - 1].Total = totalInMoney - total;
            return atypeInfo;
        }

        /// <summary>
        /// 按汇率计算当前币别
        /// </summary>
        /// <param name="cid"></param>
        /// <param name="money"></param>
        /// <param name="rate"></param>
        /// <param name="type">默认为0 为1时为当前币 转换成本币</param>
        /// <returns></returns>
        public decimal Currency(int cid, decimal money, decimal rate, params string[] type)
        {
            using (var dbContext = factory.Create())
            {
                var total = 0M;
                // A cid of 0 skips the database and returns money unchanged apart from ToTotal.
                if (cid != 0)
                {
                    string types = "1";
                    // types is "0" whenever at least one type argument is given and "1" otherwise;
                    // the contents of the arguments do not matter.
                    if (type.Length > 0) types = "0";
                    var currencyrow = dbContext.QueryFirstOrDefault("SELECT basistype FROM Ac_Currency WHERE CId=@cid", new
                    {
                        cid = cid
                    });
                    // A rate of exactly 1 returns money as is, although the basistype has already
                    // been queried.
                    if (rate == 1)
                    {
                        total = money;
                    }
                    else
                    {
                        // When the currency's basistype text equals types, money is multiplied by
                        // rate; otherwise it is divided. For example, with basistype 0, money 100
                        // and rate 6.5, a call with "0" gives 650, while a call with no type
                        // argument gives 100 / 6.5 ≈ 15.38 before ToTotal.
                        total = (currencyrow.basistype.ToString() == types ? money * rate : money / rate);
                    }
                }
                else
                {
                    total = money;
                }
                // ToTotal is applied on every path, including the cid 0 and rate 1 shortcuts.
                return total.ToTotal();
            }
        }

        /// <summary>
        /// 绑定自定义数据
        /// </summary>
        public void SetUserDefineIndexDataBinder(UserDefineBillIndexDto dto, UserDefineBillIndexEntity data)
        {
            // A null dto leaves data untouched; data itself is assumed to be non-null.
            if (dto == null) return;
            // Fields 1 to 25 are copied exactly as they are, including nulls.
            data.BillDIY_Ud1 = dto.BillDIY_Ud1;
            data.BillDIY_Ud2 = dto.BillDIY_Ud2;
            data.BillDIY_Ud3 = dto.BillDIY_Ud3;
            data.BillDIY_Ud4 = dto.BillDIY_Ud4;
            data.BillDIY_Ud5 = dto.BillDIY_Ud5;
            data.BillDIY_Ud6 = dto.BillDIY_Ud6;
            data.BillDIY_Ud7 = dto.BillDIY_Ud7;
            data.BillDIY_Ud8 = dto.BillDIY_Ud8;
            data.BillDIY_Ud9 = dto.BillDIY_Ud9;
            data.BillDIY_Ud10 = dto.BillDIY_Ud10;
            data.BillDIY_Ud11 = dto.BillDIY_Ud11;
            data.BillDIY_Ud12 = dto.BillDIY_Ud12;
            data.BillDIY_Ud13 = dto.BillDIY_Ud13;
            data.BillDIY_Ud14 = dto.BillDIY_Ud14;
            data.BillDIY_Ud15 = dto.BillDIY_Ud15;
            data.BillDIY_Ud16 = dto.BillDIY_Ud16;
            data.BillDIY_Ud17 = dto.BillDIY_Ud17;
            data.BillDIY_Ud18 = dto.BillDIY_Ud18;
            data.BillDIY_Ud19 = dto.BillDIY_Ud19;
            data.BillDIY_Ud20 = dto.BillDIY_Ud20;
            data.BillDIY_Ud21 = dto.BillDIY_Ud21;
            data.BillDIY_Ud22 = dto.BillDIY_Ud22;
            data.BillDIY_Ud23 = dto.BillDIY_Ud23;
            data.BillDIY_Ud24 = dto.BillDIY_Ud24;
            data.BillDIY_Ud25 = dto.BillDIY_Ud25;
            // Fields 26 to 31 are nullable on the DTO, and a null becomes 0 on the entity.
            data.BillDIY_Ud26 = dto.BillDIY_Ud26 ?? 0;
            data.BillDIY_Ud27 = dto.BillDIY_Ud27 ?? 0;
            data.BillDIY_Ud28 = dto.BillDIY_Ud28 ?? 0;
            data.BillDIY_Ud29 = dto.BillDIY_Ud29 ?? 0;
            data.BillDIY_Ud30 = dto.BillDIY_Ud30 ?? 0;
            data.BillDIY_Ud31 = dto.BillDIY_Ud31 ?? 0;
        }

        /// <summary>
        /// Appends one new entity per DTO to the caller's list without clearing it or matching
        /// existing entries, so calling it twice with the same input adds duplicates. A null
        /// dtoList adds nothing.
        /// </summary>
        public void SetUserDefineDetailsBinder(List<UserDefineBillDetailDto> dtoList, List<UserDefineBillDetailEntity> detailBillEntityList)
        {
            if (dtoList == null) return;
            foreach (var dtoSub in dtoList)
            {
                var newDtoDefineBillIndexSub = new UserDefineBillDetailEntity();
                // A missing BillNumberId or ID becomes 0 on the new entity.
                newDtoDefineBillIndexSub.BillNumberID = dtoSub.BillNumberId ?? 0;
                newDtoDefineBillIndexSub.InOrOut = dtoSub.InOrOut;
                newDtoDefineBillIndexSub.ID = dtoSub.ID ?? 0;
                newDtoDefineBillIndexSub.BillDIY_Ud1 = dtoSub.BillDIY_Ud1;
                newDtoDefineBillIndexSub.BillDIY_Ud2 = dtoSub.BillDIY_Ud2;
                newDtoDefineBillIndexSub.BillDIY_Ud3 = dtoSub.BillDIY_Ud3;
                newDtoDefineBillIndexSub.BillDIY_Ud4 = dtoSub.BillDIY_Ud4;
                newDtoDefineBillIndexSub.BillDIY_Ud5 = dtoSub.BillDIY_Ud5;
                newDtoDefineBillIndexSub.BillDIY_Ud6 = dtoSub.BillDIY_Ud6;
                newDtoDefineBillIndexSub.BillDIY_Ud7 = dtoSub.BillDIY_Ud7;
                newDtoDefineBillIndexSub.BillDIY_Ud8 = dtoSub.BillDIY_Ud8;
                newDtoDefineBillIndexSub.BillDIY_Ud9 = dtoSub.BillDIY_Ud9;
                newDtoDefineBillIndexSub.BillDIY_Ud10 = dtoSub.BillDIY_Ud10;
                newDtoDefineBillIndexSub.BillDIY_Ud11 = dtoSub.BillDIY_Ud11;
                newDtoDefineBillIndexSub.BillDIY_Ud12 = dtoSub.BillDIY_Ud12;
                newDtoDefineBillIndexSub.BillDIY_Ud13 = dtoSub.BillDIY_Ud13;
                newDtoDefineBillIndexSub.BillDIY_Ud14 = dtoSub.BillDIY_Ud14;
                newDtoDefineBillIndexSub.BillDIY_Ud15 = dtoSub.BillDIY_Ud15;
                newDtoDefineBillIndexSub.BillDIY_Ud16 = dtoSub.BillDIY_Ud16;
                newDtoDefineBillIndexSub.BillDIY_Ud17 = dtoSub.BillDIY_Ud17;
                newDtoDefineBillIndexSub.BillDIY_Ud18 = dtoSub.BillDIY_Ud18;
                newDtoDefineBillIndexSub.BillDIY_Ud19 = dtoSub.BillDIY_Ud19;
                newDtoDefineBillIndexSub.BillDIY_Ud20 = dtoSub.BillDIY_Ud20;
                newDtoDefineBillIndexSub.BillDIY_Ud21 = dtoSub.BillDIY_Ud21;
                newDtoDefineBillIndexSub.BillDIY_Ud22 = dtoSub.BillDIY_Ud22;
                newDtoDefineBillIndexSub.BillDIY_Ud23 = dtoSub.BillDIY_Ud23;
                newDtoDefineBillIndexSub.BillDIY_Ud24 = dtoSub.BillDIY_Ud24;
                newDtoDefineBillIndexSub.BillDIY_Ud25 = dtoSub.BillDIY_Ud25;
                // As in the index binder, null values in fields 26 to 31 become 0, while fields 1
                // to 25 are copied unchanged.
                newDtoDefineBillIndexSub.BillDIY_Ud26 = dtoSub.BillDIY_Ud26 ?? 0;
                newDtoDefineBillIndexSub.BillDIY_Ud27 = dtoSub.BillDIY_Ud27 ?? 0;
                newDtoDefineBillIndexSub.BillDIY_Ud28 = dtoSub.BillDIY_Ud28 ?? 0;
                newDtoDefineBillIndexSub.BillDIY_Ud29 = dtoSub.BillDIY_Ud29 ?? 0;
                newDtoDefineBillIndexSub.BillDIY_Ud30 = dtoSub.BillDIY_Ud30 ?? 0;
                newDtoDefineBillIndexSub.BillDIY_Ud31 = dtoSub.BillDIY_Ud31  ?? 0;
                detailBillEntityList.Add(newDtoDefineBillIndexSub);
            }
        }
    }
}
