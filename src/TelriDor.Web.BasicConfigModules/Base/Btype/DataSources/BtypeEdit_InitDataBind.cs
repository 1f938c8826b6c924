/*
 * Builds the starting field set for the partner edit page from the page parameters. GetData
 * chooses a path by operation type. Empty add and add-under-class fill defaults. Copy-to-add loads
 * an existing record and resets its identity and audit fields. Modify and look reload the stored
 * record and its contact rows. Every path except add-under-class then gets null numeric fields
 * converted and the operation type stored under "type". Each lookup opens its own DbContext from
 * the injected factory.
 */
using Galbenia.Web.Script;
using TelriDor.Repository;
using TelriDor.Web.BasicConfigModules.Base.Btype.PageRefrences;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using TelriDor.Web.BaseModules.Utils;
using System;
using System.Data;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using System.Linq;
using TelriDor.DbConnection;

namespace TelriDor.Web.BasicConfigModules.Base.Btype.DataSources
{
    public class BtypeEdit_InitDataBind
    {
        protected BtypeEditPageParams pageParamsObject;
        /// <summary>
        /// Id is copied from BId at construction and read only by QueryIsDel. Other methods read
        /// pageParamsObject.BId directly, so both must still match when GetData runs.
        /// </summary>
        private int Id;
        private IDbContextFactory dbContextFacotry { get; set; }
        /// <summary>
        /// 基本信息类别
        /// </summary>
        private BtypeType btypeType { get; set; }
        public BtypeEdit_InitDataBind(BtypeEditPageParams pageParams, IDbContextFactory dbFactory)
        {
            this.pageParamsObject = pageParams;
            this.Id = pageParams.BId;
            this.btypeType = pageParams.BtypeType;
            dbContextFacotry = dbFactory;
        }
        /// <summary>
        /// 基本信息类别名称
        /// </summary>
        public string BtypeTypeName
        {
            get
            {
                return EnumDescriptionAttribute.GetFieldText(this.pageParamsObject.BtypeType);
            }
        }
        public IHashObject GetData( )
        {
            IHashObject data = new HashObject();
            // The add paths keep this hash and overwrite bid with -1, and copy-to-add writes the
            // source row into it. Modify and look discard it and use the queried row instead.
            data["bid"] = this.Id;
            switch (this.pageParamsObject.Type)
            {
                case OperationType.Add:
                    {
                        data = this.InitEmptyAdd(data);
                        break;
                    }
                case OperationType.CopyToAdd:       //复制添加
                    {
                        data = this.InitWithCopyToAdd(data);
                        break;
                    }
                case OperationType.Modify:
                    {
                        data = this.InitWithModify(data);
                        break;
                    }
                case OperationType.Look:
                    {
                        // Look reuses the modify loader, so viewing runs the same existence and
                        // permission checks as editing.
                        data = this.InitWithModify(data);
                        break;
                    }
                case OperationType.Class:
                    {
                        data = this.InitClass(data);
                        // Returns early, so add-under-class data skips the null conversion and
                        // never gets the "type" key.
                        return data;
                    }
            }
            //将控件的decimal类型的数据且数据库为空的初始化值替换为空值为控件提供支持
            data.ConvertNull(-9999m, "salediscount","buydiscount");
            data.ConvertNull(9999m, "paymentltime", "arlimittime");

            data["type"] = this.pageParamsObject.Type;

            return data;
        }
        /// <summary>
        /// 复制添加
        /// </summary>
        /// <param name="inputData"></param>
        /// <returns></returns>
        private IHashObject InitWithCopyToAdd(IHashObject inputData)
        {
            // Reads the source record through the same stored procedure as the modify path, using
            // BId as the source id.
            var copyData = this.SelectDataWithCopyAdd(this.pageParamsObject.BId);
            ApplicationUtil.CheckError(copyData == null, this.BtypeTypeName + "已被删除，请刷新后重试！");             
            copyData.CopyTo(inputData);
            #region
            inputData["usercode"] = this.pageParamsObject.UserCode;
            // 复制只是复制基本资料
            inputData["bid"] = -1;
            if (inputData == null || inputData.Count == 0)
            {
                throw new Exception("该节点不存在，无法复制，请刷新后再试！");
            }
            // These resets stop the copy from carrying over the source's picture flag,
            // denomination, child count, stop date, lt day fields and reviser data.
            inputData["withpic"] = 0;
            inputData["denominatedid"] = 0;
            inputData["denname"] = null;
            inputData["sonnum"] = 0;
            inputData["stopdate"] = null;

            inputData["ltbuyinsday"] = null;
            inputData["ltbuyorderday"] = null;
            inputData["ltbuyrtday"] = null;
            inputData["ltsaleoutsday"] = null;
            inputData["ltsaleorderday"] = null;
            inputData["ltsalertday"] = null;

            inputData["reviser"] = 0;
            inputData["lastupdatetime"] = null;
            inputData["importtype"] = -999;
            #endregion
            return inputData;
        }

        private IHashObject InitWithModify(IHashObject inputData)
        {
            var flag = this.QueryIsDel();
            // The existence check throws only for a positive BId with no row in bas_Btype, so a
            // missing record is reported before the permission check below.
            if (this.pageParamsObject.BId > 0 &&  flag)
            {
                throw new Exception("该" + this.BtypeTypeName + "不存在或已被删除，请刷新后重新查询！");
            }
            inputData = this.QueryDataWithModify(this.pageParamsObject.BId);
            // The procedure also receives the session EID. A null row for a positive BId that
            // passed the existence check is reported with the permission message.
            if (this.pageParamsObject.BId> 0 && inputData == null)
            {
                throw new Exception(this.BtypeTypeName + "不在管辖的权限范围内！");
            }
            // For a BId of zero or less neither check throws, and GetLinkManDetails returns an
            // empty list without querying. The linkmandetails key is added only when contact rows
            // exist.
            var linkData = this.GetLinkManDetails(this.pageParamsObject.BId);
            if (linkData.Count > 0)
            {
                inputData["linkmandetails"] = linkData;
            }
            return inputData;
        }

        /// <summary>
        /// 修改-查看初始化
        /// </summary>
        private IHashObject QueryDataWithModify(int id)
        {
            var sql = "Web_QueryBtypeEdit";
            using (IDbContext dbContext = this.dbContextFacotry.Create())
            {
                var pit = new SqlDbParameters();
                pit.Add("@bid", id);
                pit.Add("@eid", SessionManager.EID);
                var dt = dbContext.SelectFirstRow(sql, pit, null, null, CommandType.StoredProcedure);
                return dt;
            }
        }

        /// <summary>
        /// 添加下级初始化
        /// </summary>
        private IHashObject InitClass(IHashObject inputData)
        {
            inputData["sonnum"] = 0;
            inputData["bid"] = -1;
            inputData["typeid"] = string.Empty;
            inputData["parid"] = this.pageParamsObject.ParentTypeId;
            inputData["btypetype"] =this.pageParamsObject.BtypeType;
            inputData["pricetrackenable"] = true;
            inputData["createdate"] = DateTime.Today.ConverterDate();
            inputData["iscarrier"] = this.IsCarrier(); 
            inputData["importtype"] = Convert.ToInt32(-999);
            inputData["usercode"] = this.pageParamsObject.UserCode;
            return inputData;
        }

        /// <summary>
        /// 添加初始化
        /// </summary>
        private IHashObject InitEmptyAdd(IHashObject inputData)
        {
            // Sets the same keys as InitClass, only in a different order, so both add paths start
            // from identical defaults. IsCarrier adds a database read unless the parent check
            // returns early.
            inputData["usercode"] = this.pageParamsObject.UserCode;
            inputData["sonnum"] = 0;
            inputData["bid"] = -1;
            inputData["typeid"] = string.Empty;
            inputData["parid"] = this.pageParamsObject.ParentTypeId;
            inputData["btypetype"] =this.pageParamsObject.BtypeType;
            inputData["pricetrackenable"] = true;
            inputData["createdate"] = DateTime.Today.ConverterDate();
            inputData["iscarrier"] = this.IsCarrier();
            inputData["importtype"] = Convert.ToInt32(-999);
            return inputData;
        }

        internal string GetTitle()
        {
            return EnumDescriptionAttribute.GetFieldText(this.pageParamsObject.BtypeType);
        }

        #region 根据bid字段检查是否存在下级类别
        /// <summary>
        /// 根据bid字段检查是否存在下级类别
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        internal bool IfExistSon(int bid)
        {
            // The CASE turns the child count into a flag: sonnum 3 gives 1, and sonnum 0 gives 0.
            var sql = "SELECT case when sonnum>0 then 1 else 0 end as ifson FROM dbo.bas_btype WHERE bid=@bid";
            using (IDbContext dbContext = this.dbContextFacotry.Create())
            {
                var pit = new SqlDbParameters();
                pit.Add("@bid", bid);
                var row = dbContext.SelectFirstRow(sql, pit, null, null, CommandType.Text);
                // When no row matches the bid, an empty hash is substituted so the read below does
                // not run on null.
                if (row == null) row = new HashObject();
                return row.GetValue<int>("ifson") == 1;
            }
        }
        #endregion

        /// <summary>
        /// 图片上传名称随机值
        /// </summary>
        private string imgRandom
        {
            get
            {
                // An existing record uses its own id. Otherwise the int hash code is concatenated
                // as text with a random draw from 0 to 9998: hash 12345 and draw 42 give
                // "1234542".
                if (this.pageParamsObject.BId > 0)
                {
                    return this.pageParamsObject.BId.ToString();
                }
                else
                {
                    return this.GetHashCode() + new Random().Next(9999).ToString();
                }
            }
        }
        /// <summary>
        /// 是否已删除
        /// </summary>
        /// <returns></returns>
        private bool QueryIsDel()
        {
            var sql = @"select  TOP 1  bid  from bas_Btype  b where b.bid=@bid";
            using (var dbContext = dbContextFacotry.Create())
            {
                var pit = new SqlDbParameters();
                pit.Add("@bid", Id);
                var dt = dbContext.SelectFirstRow(sql, pit, null, null, CommandType.Text);
                // No row means the record counts as deleted (true), and a found row gives false.
                return (dt == null || dt.Count == 0);
            }
        }
        /// <summary>
        /// 根据ID获得用于复制添加的基本档案数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private IHashObject SelectDataWithCopyAdd(int id)
        {
            using (IDbContext dbContext = this.dbContextFacotry.Create())
            {
                var sql = "Web_QueryBtypeEdit";
                var pit = new SqlDbParameters();
                pit.Add("@bid", id);
                pit.Add("@eid", SessionManager.EID);
                var data = dbContext.SelectFirstRow(sql, pit, null, null, CommandType.StoredProcedure);
                return data;
            }
        }

        /// <summary>
        /// 联系方式集合
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private IHashObjectList GetLinkManDetails(int id)
        {
            IHashObjectList data = new HashObjectList();
            // Ids of zero or less skip the query and return an empty list.
            if (id <= 0) return data;
            var sql =$@" SELECT
                                       ID
                                      ,bid
                                      ,linkman
                                      ,linksex
                                      ,linkbirthday
                                      ,linkjob
                                      ,linkcall
                                      ,linktel
                                      ,ProvinceName,cityname,ExpAreaName
                                      ,linkmobile
                                      ,linkpost
                                      ,linkaddress
                                      ,linkemail
                                      ,linkcomment
                                      ,showorder
                                  FROM Bas_BType_LinkMan
                                  WHERE bid = @bid";
            using (IDbContext dbContext = this.dbContextFacotry.Create())
            {
                var pit = new SqlDbParameters();
                pit.Add("@bid", id);
                data = dbContext.Select(sql,pit);
                return data;
            }
        }

        /// <summary>
        /// 判断是否是物流供应商
        /// 目前功能是根据父节点判断父节点是不是虚节点，根目录不是其父类，如果类别大于05，则获取父节点的是否是物流供应商信息
        /// </summary>
        /// <returns></returns>
        private bool IsCarrier()
        {
            var parid = this.pageParamsObject.ParentTypeId;
            // The parent id is passed through GetTypeIdOfFive. When the result equals "00002", the
            // method returns false without touching the database.
            string typeID5 = parid.GetTypeIdOfFive();
            if (typeID5.Equals("00002"))
            {
                return false;
            }
            return this.IfParidCarrier(parid);
        }

        /// <summary>
        /// 是否是物流供应商
        /// </summary>
        /// <param name="parid">父节点</param>
        /// <returns></returns>
        private bool IfParidCarrier(string parid)
        {
            using (var dbContext = this.dbContextFacotry.Create())
            {
                var sql = "SELECT TOP 1 iscarrier FROM dbo.bas_btype where typeid=@parid";
                var pit = new SqlDbParameters();
                pit.Add("@parid", parid);
                // Reads iscarrier from the first row whose typeid equals the parent id, so a new
                // child takes the parent's flag.
                var dt = dbContext.QuerySingle<bool>(sql, param: pit);
                return dt;
            }
        }
    }
}
