/*
 * Backs the page for editing one product's opening stock in one warehouse. Initialize reads the
 * product, warehouse and costing method from the page parameters into PID, KID and Costing, then
 * fills Context with the bill header, display switches, unit list, item-type data and serial
 * summary for the view. The web methods serve later calls from the page: checking that the books
 * are still unopened, deciding on the serial panel, validating serials and saving. Save refuses to
 * run once CanModifyIni reports the books as opened.
 */
namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniStock.Edit
{
    using Galbenia.Web.Ajax;
    using Galbenia.Web.Script;
    using TelriDor.DbConnection;
    using TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniStock;
    using TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniStock.Dtos;
    using TelriDor.Web.BillPublicService.Common;
    using TelriDor.Web.CommonModules.ServiceUtils;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core.Billings;
    using TelriDor.Web.Core.Billings.Validation;
    using TelriDor.Web.Core.Operator;
    using TelriDor.Web.Core.Operator.Power;
    using TelriDor.Web.FrameWorks;
    using TelriDor.Web.FrameWorks.Runtime.Validation;
    using ValidationException = TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Data;
    using System.Linq;

    /// <summary>
    ///     成本计价方式为移动加权的编辑期初
    /// </summary>
    /// <seealso cref="TelriDor.Web.Core.Operator.IocResolvePage{TelriDor.Web.BasicConfigModules.BusinessIni.IniStock.Edit.IniStockPageAction}" />
    public class EditIni_Weighted : IocResolvePage<IniStockPageAction>
    {
        #region 初始化

        /// <summary>
        ///     Initializes a new instance of the <see cref="EditIni_Weighted"/> class.
        /// </summary>
        public EditIni_Weighted()
        {
            // Both services come from the container when the page is built, so they exist before
            // Initialize runs.
            IniStockAppService = Resolve<IIniStockAppService>();
            PublicAppService = Resolve<IPublicAppService>();
        }

        /// <summary>
        ///     初始化
        /// </summary>
        /// <remarks>
        ///     涉及到数据的初始化、菜单生成等等多种功能
        /// </remarks>
        /// <returns>无任何返回值</returns>
        public override void Initialize()
        {
            base.Initialize();
            // PID, KID and Costing must be set first, because every helper called below reads
            // them; int.Parse throws if a parameter is missing its number or is not numeric.
            this.PID = int.Parse(this.pageParams["pid"].ToString());
            this.KID = int.Parse(this.pageParams["kid"].ToString());
            this.Costing = int.Parse(this.pageParams["costing"].ToString());

            // Only Costing 0 gets the moving-weighted title; every other value, including 2 and 3,
            // gets the full-month-average title.
            if (this.Costing == 0)
            {
                this.Context["title"] = "库存期初编辑【移动加权】";
            }
            else
            {
                this.Context["title"] = "库存期初编辑【全月平均】";
            }

            this.Context["BillDataSource"] = this.IniStockAppService.LoadBill(this.PID, this.KID);  //显示单据头表
            this.InitParams();
            this.FormEnable();
            this.Context["ptypeunitslist"] = this.GetPtypeUnitsList(); //获取商品辅助单位列表
            this.Context["itemtypeid"] = this.GetPtypeItemTypeID(); //获取商品的往来类别Id
            this.Context["iscombined"] = this.GetPtypeItemIsCombined(); //往来类别是否组合
            this.Context["lblSerialInfo"] = this.GetSerialInfo(this.PID, this.KID);
            this.Context["itemProductEnable"] = ServiceUtils.ItemProduct(this.PID);//往来类别使用参数控制复合单据上往来商品是否可录入 20180702    
            // The panel flag needs serialRelation and the result of ShowSerialPanel, which is
            // called here with PID as a string and the parsed Costing.
            this.Context["SerialPanelRun"] = UserConfigSetting.serialRelation && this.ShowSerialPanel(this.PID.ToString(), this.Costing);
            // An empty string lets the view show cost totals, while "****" masks them when the
            // user lacks the cost-price limit.
            this.Context["Ptyptotal_rep"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";  //商品成本0b00011
        }

        /// <summary>
        /// 初始化参数
        /// </summary>
        private void InitParams()
        {
            // The piece-count column shows only when the user setting is on and the product itself
            // supports it.
            this.Context["goodsNumber_v"] = UserConfigSetting.IfUseGoodsNumber && ServiceUtils.GoodsNumProduct(PID); //根据商品对象的辅助计量属性动态显示“件数”
            this.Context["produceDate_v"] = UserConfigSetting.IfUseProduceDate;
            this.Context["validdate_v"] = UserConfigSetting.IfUseValidDate;
            this.Context["goodsNumProductEnable"] = ServiceUtils.GoodsNumProduct(PID);
            this.Context["cargoid_v"] = UserConfigSetting.mngcargospace;
            this.Context["itemProductEnable"] = ServiceUtils.ItemProduct(PID);//往来类别使用参数控制复合单据上往来商品是否可录入 20180702  
            this.Context["itemid_v"] = UserConfigSetting.IsFreeItem && ServiceUtils.ItemProduct(PID);
            this.Context["floatnum_v"] = ServiceUtils.FloatNum(PID);
        }

        /// <summary>
        ///     按已开帐还是未开帐来判断后续处理
        /// </summary>
        private void FormEnable()
        {
            // Editing is allowed only when the warehouse's opening flag converts to false and the
            // user may see cost prices; IsReadOnly is always the inverse.
            var forEnable = !Convert.ToBoolean(ServiceUtils.GetIniKflag(this.KID)) && LimitSetting.LIMIT_CHECKCOSTPRICE;
            this.Context["IsEnabled"] = forEnable;
            this.Context["IsReadOnly"] = !forEnable;

            // Serial entry is enabled only when the page was opened with ifserial equal to "0".
            this.Context["SerialEnable"] = this.pageParams["ifserial"].ToString() == "0";
        }

        /// <summary>
        ///     获取序列号的信息
        /// </summary>
        /// <param name="ptypeid">期初的商品</param>
        /// <param name="ktypeid">期初状态为审核的仓库</param>
        /// <returns>提示信息</returns>
        private string GetSerialInfo(int ptypeid, int ktypeid)
        {
            // With serial management off, no query runs and the label stays empty.
            if (UserConfigSetting.mngSerial)
            {
                // For a serial-tracked product the batch returns two count rows, states 1 and 7;
                // otherwise it returns the single row -1.
                const string SQL = @" IF EXISTS(SELECT TOP 1 1 FROM dbo.bas_ptype WHERE PID = @PID AND IfSerial = '1')
                                BEGIN
	                                SELECT COUNT(1) AS 'count' FROM dbo.Main_InitPtypeSerial WHERE PID=@PID AND KID=@KID AND State = 1
	                                UNION ALL
	                                SELECT COUNT(1) AS 'count' FROM dbo.Main_InitPtypeSerial WHERE PID=@PID AND KID=@KID AND State = 7
                                END
                                ELSE
                                BEGIN
	                                SELECT -1
                                END";
                using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    var sqlParameters = new SqlDbParameters();
                    sqlParameters.Add("@KID", this.KID);
                    sqlParameters.Add("@PID", this.PID);
                    var result = dbContext.Select(SQL, sqlParameters);

                    // Two rows means the product is serial-tracked, so the counts are added, e.g.
                    // 3 and 2 give "5个"; the single -1 row gives an empty label.
                    if (result.Count == 2)
                    {
                        return string.Format("该商品当前仓库总序列号个数：{0}个", int.Parse(result[0]["count"].ToString()) + int.Parse(result[1]["count"].ToString()));
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 得到商品辅助单位表列表
        /// </summary>
        private IHashObjectList GetPtypeUnitsList()
        {
            IHashObjectList data = new HashObjectList();
            // Only in-use assist units with RateType 0 are listed, with the base unit sorted
            // first.
            const string SQL = @"select u.FullName,t.RateType,t.UnitRate, t.IsBaseUnit , t.uid
                from Bas_PType_Unit as u
                inner join Bas_PType_Unit_Assist as t on u.uid=t.uid
                inner join bas_ptype p on p.pid = t.pid
                where p.pid = @pid and t.pid=@pid AND t.RateType = 0 AND t.IsUse = 1
                order by  t.IsBaseUnit desc";

            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var sqlParameters = new SqlDbParameters();
                sqlParameters.Add("@pid", this.PID);
                data = dbContext.Select(SQL, sqlParameters);
            }

            return data;
        }

        /// <summary>
        /// 获取此商品的往来类别ID
        /// </summary>
        /// <returns></returns>
        private string GetPtypeItemTypeID()
        {
            string data = string.Empty;
            // The LEFT JOIN filters nothing, so the product's own ItemTypeid is returned even when
            // no item-type row matches.
            var strSQL = string.Format(@"
                    SELECT p.ItemTypeid
                    FROM Bas_PType p
                    LEFT JOIN Bas_PType_ItemType b
                    ON p.ItemTypeid=b.ItemTypeID
                    WHERE p.PID = @pid
                ");
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var sqlParameters = new SqlDbParameters();
                sqlParameters.Add("@pid", this.PID);
                data = dbContext.ExecuteScalar<string>(strSQL, sqlParameters);
            }

            return data;
        }

        /// <summary>
        /// 获取往来类别是否组合
        /// </summary>
        /// <returns></returns>
        private int GetPtypeItemIsCombined()
        {
            int data = 0;
            // ISNULL turns a missing item-type row or a null IsCombined into 0.
            var strSQL = string.Format(@"
                    SELECT ISNULL(b.IsCombined,0)
                    FROM Bas_PType p
                    LEFT JOIN Bas_PType_ItemType b
                    ON p.ItemTypeid=b.ItemTypeID
                    WHERE p.PID = @pid
                ");
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var sqlParameters = new SqlDbParameters();
                sqlParameters.Add("@pid", this.PID);
                data = dbContext.ExecuteScalar<int>(strSQL, sqlParameters);
            }

            return data;
        }

        #endregion 初始化

        #region 跳转方法

        /// <summary>
        ///     是否允许录入期初数据（系统未开账）
        /// </summary>
        /// <returns>允许返回true</returns>
        [WebMethod]
        public bool CanModifyIni()
        {
            bool ret = false;
            // The query yields 1 when the user's ConfigNo 1 value is null or '0', i.e. the books
            // are not yet opened, and 0 otherwise.
            var strSql = @"SELECT CASE WHEN ISNULL(Value,'0')='0' THEN 1 ELSE 0 END IsOpen FROM Sys_SType_Config a INNER JOIN Sys_SType_UserConfig b ON a.ConfigNo = b.ConfigNo WHERE b.SID = @SID   AND a.ConfigNo=1 ";
            using (var dbc = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var sqlParameters = new SqlDbParameters();
                sqlParameters.Add("@SID", UserInfoSetting.SID);
                // When no config row exists for the current SID the result is the default, false,
                // so entry is refused.
                ret = dbc.QueryFirstOrDefault<bool>(strSql, sqlParameters);
            }
            return ret;
        }

        /// <summary>
        ///     是否显示序列号面板
        /// </summary>
        /// <param name="pid">商品ID</param>
        /// <param name="costting">成本计价方式</param>
        /// <returns>显示返回true</returns>
        [WebMethod]
        public bool ShowSerialPanel(string pid, int costting)
        {
            // flag is never changed, so a costing value outside 0 to 3 ends in false.
            var flag = false;
            var useGoodNumber = false;
            var isUseProduceDate = false;
            var isUseItem = false;

            // Each of the three lookups runs only when its matching user setting is on; otherwise
            // the local stays false.
            if (TelriDor.Web.Config.UserConfigSetting.mngSerial)
            {
                var strsql = @"SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@pId AND IfSerial=1)";
                using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    var sqlParameters = new SqlDbParameters();
                    sqlParameters.Add("@pId", pid);
                    // isUseItem becomes true when the product has IfSerial set to 1.
                    isUseItem = dbContext.QueryFirstOrDefault(strsql, sqlParameters) != null;
                }
            }

            if (UserConfigSetting.IfUseGoodsNumber)
            {
                var strsql = @"SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@pId AND IfUseGoodsNum=1)";
                using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    var sqlParameters = new SqlDbParameters();
                    sqlParameters.Add("@pId", pid);
                    useGoodNumber = dbContext.QueryFirstOrDefault(strsql, sqlParameters) != null;
                }
            }


            if (UserConfigSetting.IsFreeItem)
            {
                var strsql = @"SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype p inner join Bas_PType_ItemType i on p.ItemTypeid=i.ItemTypeID WHERE pid=@pid AND i.ItemTypeID IS NOT NULL AND i.ItemTypeID>0)";
                using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    var sqlParameters = new SqlDbParameters();
                    sqlParameters.Add("@pId", pid);
                    // Despite its name, isUseProduceDate is set from whether the product has an
                    // item type with an ID above 0.
                    isUseProduceDate = dbContext.QueryFirstOrDefault(strsql, sqlParameters) != null;
                }
            }

            // The lookups above have already run, but with the serial number function off the
            // panel is always hidden.
            if (!UserConfigSetting.SerialNumberFunction)
            {
                return false;
            }

            switch (costting)
            {
                // Moving weighted and FIFO share one rule, and it needs the most conditions:
                // serial management, a serial product and serialRelation, plus at least one of
                // cargo space, produce date, valid date, piece count or item type.
                case 0://移动加权
                case 2://先进先出
                    if (!UserConfigSetting.mngSerial)  //启用序列号参数为否
                    {
                        return false;
                    }

                    if (isUseItem)  //商品启用序列号为是
                    {
                        if (!UserConfigSetting.serialRelation)  //使用序列号功能参数为否
                        {
                            return false;
                        }
                        else
                        {
                            if (!UserConfigSetting.mngcargospace && !UserConfigSetting.IfUseProduceDate && !UserConfigSetting.IfUseValidDate && !useGoodNumber && !isUseProduceDate)
                            {
                                //不启用 库位管理  有效期  生产日期  等项  不显示“保存序列号”按钮
                                return false;
                            }
                            else
                            {
                                return true;
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }
                // Full-month average only asks for cargo space management or an item type once the
                // serial checks pass.
                case 1://全月平均
                    if (!UserConfigSetting.mngSerial)  //启用序列号参数为否
                    {
                        return false;
                    }

                    if (isUseItem)  //商品启用序列号为是
                    {
                        if (!UserConfigSetting.serialRelation)  //使用序列号功能参数为否
                        {
                            return false;
                        }
                        else
                        {
                            if (!UserConfigSetting.mngcargospace && !isUseProduceDate)
                            {
                                return false;
                            }
                            else
                            {
                                return true;
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }
                // Specific batch shows the panel as soon as the serial checks pass, with no
                // further conditions.
                case 3://指定批次
                    if (!UserConfigSetting.mngSerial)  //启用序列号参数为否
                    {
                        return false;
                    }

                    if (isUseItem)  //商品启用序列号为是
                    {
                        if (!UserConfigSetting.serialRelation)  //使用序列号功能参数为否
                        {
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return false;
                    }
            }

            return flag;
        }

        /// <summary>
        /// 允许负库存设置功能
        /// </summary>
        /// <param name="KID">KID</param>
        /// <returns></returns>
        [WebMethod]
        public bool AllowNegativeStock(int KID)
        {
            return ServiceUtils.AllowNegativeStock(KID);
        }

        /// <summary>
        ///     保存数据
        /// </summary>
        /// <param name="inistock">初期商品的内容</param>
        /// <returns>BillResultOutput</returns>
        [WebMethod]
        [MethodAuthority("save")]
        public BillResultOutput Save(IniStockInput inistock)
        {
            // The opened-books check runs on every save, not just at page load, so a page left
            // open cannot save after the books are opened.
            if (!CanModifyIni())
            {
                return BillResultOutput.Failed("系统已开账，不能录入期初数据！");
            }

            try
            {
                // PtypeUnits arrives as text and is parsed as the unit rate; only
                // ValidationException is caught below, so a parse failure propagates.
                return this.IniStockAppService.Save(inistock, decimal.Parse(inistock.PtypeUnits));
            }
            catch (ValidationException ex)
            {
                // Errors from all failed objects are flattened into one list and returned as the
                // bill result instead of being thrown.
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 转换辅助单位中的系数（如：1水=30箱）
        /// </summary>
        /// <param name="PID">PID</param>
        /// <returns>系数Decimal</returns>
        [WebMethod]
        public decimal NqtyRate(int PID)
        {
            return ServiceUtils.GetNqtyRate(PID);
        }

        /// <summary>
        /// 得到是否采用小数数量方式的标志
        /// </summary>
        /// <param name="PID">PID</param>
        /// <returns></returns>
        [WebMethod]
        public bool FloatNum(int PID)
        {
            return ServiceUtils.FloatNum(PID);
        }

        /// <summary>
        /// 验证序列号是否已存在（排除已删除的序列号）
        /// </summary>
        /// <param name="curserial">当前验证的序列号</param>
        /// <param name="delserials">已删除的序列号</param>
        /// <returns></returns>
        [WebMethod]
        public string CheckSerial(string curserial, string delserials)
        {
            var isexit = string.Empty;
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var sqlParameters = new SqlDbParameters();
                sqlParameters.Add("@Serial", curserial);
                // Deleted serials arrive as one string joined by the 'я' character; an empty
                // string splits into a single empty entry.
                var p = delserials.Split('я');

                string sql = "SELECT Serial FROM Main_InitPtypeSerial WHERE Serial=@Serial";

                // The single-empty-entry case means no serials were deleted, so no NOT IN clause
                // is added.
                if (!(p.Length == 1 && p[0] == string.Empty))
                {
                    var names = new List<string>();
                    for (int i = 0; i < p.Length; i++)
                    {
                        // Each deleted serial gets its own parameter, e.g. two entries give "not
                        // in(@DelSerial0,@DelSerial1)", so the values are never written into the
                        // SQL text.
                        names.Add("@DelSerial" + i);
                        sqlParameters.Add("@DelSerial" + i, p[i]);
                    }

                    sql += string.Format(" and serial not in({0})", string.Join(",", names));
                }
                
                // The result is the matching serial when it already exists outside the deleted
                // set, or the default when none matches.
                isexit = dbContext.QueryFirstOrDefault<string>(sql, sqlParameters);
            }
            return isexit;
        }

        #endregion 跳转方法

        /// <summary>
        /// Gets the ini stock application service.
        /// </summary>
        /// <value>
        /// The ini stock application service.
        /// </value>
        public IIniStockAppService IniStockAppService { get; }

        /// <summary>
        /// Gets the public application service.
        /// </summary>
        /// <value>
        /// The public application service.
        /// </value>
        public IPublicAppService PublicAppService { get; }

        /// <summary>
        /// PID, KID and Costing are filled by Initialize from the page parameters.
        /// </summary>
        public int PID;
        public int KID;
        public int Costing;
    }
}
