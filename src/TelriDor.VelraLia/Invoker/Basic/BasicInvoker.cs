/*
 * Acts as a shared helper base for service invokers: it keeps the target service type, method name
 * and dynamic parameter handed to the constructor, and exposes routines that invokers call
 * directly. Most data helpers resolve an IDbContextFactory from the IoC container, open a context
 * for one account database (or the master database) inside a using block, run one parameterised
 * statement, and map the first row or scalar into a plain value. Several helpers catch exceptions,
 * log them and return a default instead of throwing. Other helpers cover enum descriptions,
 * mapping DataTables to objects, page slicing, random digit codes, and saving base64 images into
 * numbered folders on disk.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JalviTec.ORM;
using Galbenia;
using TelriDor.DbConnection;
using TelriDor.VelraLia.Dto.Enum.Basic;
using TelriDor.VelraLia.Dto.Model;
using Galbenia.Web.Script;
using System.Text;
using Galbenia.Dependency;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Web;
using System.Data.SqlClient;
using TelriDor.VelraLia.Invoker.MainBill.Domain;
using ICSharpCode.SharpZipLib.Zip;
using System.Security.Cryptography;
using Newtonsoft.Json;
using System.Reflection;
namespace TelriDor.VelraLia.Invoker.Basic
{
    public class BasicInvoker
    {
        /// <summary>
        /// Default page size; paging itself reads NewPageSize, not this constant.
        /// </summary>
        public const int DefPageSize = 50;
        /// <summary>
        /// Separator character that GetSerialRemarks strips out of a serial before looking it up.
        /// </summary>
        public const string DefSplit="я";
        /// <summary>
        /// Static and writable, so a change here alters the page size used by GetPageTable for
        /// every instance in the process.
        /// </summary>
        public static int NewPageSize = 50;
        public ILogger Logger { get; set; }

        protected Type ServiceType { get; set; }

        protected string MethodName { get; set; }

        protected dynamic Param { get; set; }

        /// <summary>
        /// Field initialisers run before the constructor body, so this container reference is
        /// already set when the constructor calls GetLog.
        /// </summary>
        protected IIocManager Manger=IocManager.Instance;

        /// <summary>
        /// Only stores the arguments; nothing in this class reads ServiceType, MethodName or Param,
        /// so any use of them is left to code built on this class.
        /// </summary>
        public BasicInvoker(Type serviceType, string methodName, dynamic param)
        {
            Logger = GetLog();
            ServiceType = serviceType;
            MethodName = methodName;
            Param = param;
        }

        /// <summary>
        /// Returns the registered ILogger, or a NullLogger when none is registered, so calls to
        /// Logger.Error elsewhere never hit a null logger.
        /// </summary>
        private ILogger GetLog()
        {
            if (Manger.IsRegistered<ILogger>())
            {
                return Manger.Resolve<ILogger>();
            }
            return new NullLogger();
        }


      
        #region 用于自己方法
        /// <summary>
        /// 获取枚举的描述
        /// </summary>
        /// <param name="enumValue">枚举名称</param>
        /// <returns>返回枚举相对应的描述</returns>
        public string GetDescriptionByEnum(Enum enumValue)
        {
          
            // The enum value's ToString must be a declared member name for the GetField lookup
            // below to find a field; the attribute is then read from that field.
            string str = enumValue.ToString();
            global::System.Reflection.FieldInfo field = enumValue.GetType().GetField(str);
            object[] objs = field.GetCustomAttributes(typeof(global::System.ComponentModel.DescriptionAttribute), false);    //获取描述属性
            if (objs.Length == 0)    //当描述属性没有时，直接返回名称
                return str;
            global::System.ComponentModel.DescriptionAttribute descriptionAttribute = (global::System.ComponentModel.DescriptionAttribute)objs[0];
            return descriptionAttribute.Description;

        }

        /// <summary>
        /// 通过描述获取枚举值
        /// </summary>
        /// <typeparam name="T">枚举名称</typeparam>
        /// <param name="description">描述</param>
        /// <returns>返回枚举名称</returns>
        public T GetEnumByDescription<T>(string description)
        {

            // GetFields returns the public static member fields of the enum, plus its instance
            // value field, which has no Description and is skipped. The first field whose
            // description matches exactly, case-sensitively, wins; for example "采购价" returns the
            // member carrying that description.
            foreach (global::System.Reflection.FieldInfo field in typeof(T).GetFields())
            {
                object[] objs = field.GetCustomAttributes(typeof(global::System.ComponentModel.DescriptionAttribute), false);    //获取描述属性
                if (objs.Length != 0)
                {
                    global::System.ComponentModel.DescriptionAttribute descriptionAttribute = (global::System.ComponentModel.DescriptionAttribute)objs[0];
                    if (descriptionAttribute.Description == description)
                        return (T)field.GetValue(null);
                }
            }
            // Reached only when no field has a matching description, so callers get an exception
            // rather than a default value.
            throw new ArgumentException(string.Format("{0} 未能找到对应的枚举.", description), "Description");
        }

        /// <summary>
        /// 将DataTable数据动态转换为泛型
        /// </summary>
        /// <param name="DataTable数据"></param>
        /// <returns>List集合</returns>
        public static IList<T> DataTableConverterList<T>(DataTable table)
        {
            //定义集合
            IList<T> ts = new List<T>();

            // 获得此模型的类型
            //定义临时变量
            T s = default(T);
            //定义临时变量，存放类型名称
            string tempName = string.Empty;
            //遍历dataTable中所有的数据行
            foreach (DataRow row in table.Rows)
            {
                //Activator 快速创建实例
                s = Activator.CreateInstance<T>();

                //根据类型，获取它里面的所有选择公共属性
                PropertyInfo[] propertys = s.GetType().GetProperties();

                //循环出该类型所有的公共属性
                foreach (PropertyInfo propertyInfo in propertys)
                {
                    //获得属性名
                    tempName = propertyInfo.Name;
                    //检查DataTable是否包含此列
                    if (table.Columns.Contains(tempName.ToUpper()))
                    {
                        //判断此属性是否有Setter
                        if (!propertyInfo.CanWrite) continue;

                        #region   -------这里对价格类型做特殊操作

                        //获取该行与实体类同名的属性的值
                        //判断value是否为空或者空字符串
                        object value;
                        // Each target property receives value.ToString(), so mapped properties
                        // have to accept a string. These two price-type columns store integers
                        // that are turned into enum member names first: a column value of 1
                        // becomes the name of the member with value 1, or null if no member has
                        // that value.
                        switch (tempName)
                        {
                            // This case and the next match only when the property name is written
                            // in exactly this upper case form.
                            case "BUYPRICETYPE":  //采购价格类型
                                value = Enum.GetName(typeof(BuyPriceTypeEnum), Convert.ToInt32(row[tempName]));
                                break;
                            case "SALEPRICETYPE":  //销售价格类型
                                value = Enum.GetName(typeof(SalePriceTypeEnum), Convert.ToInt32(row[tempName]));
                                break;
                            default:
                                //获取该行与实体类同名的属性的值
                                value = row[tempName];
                                break;
                        }

                        #endregion

                        // DBNull cells are skipped, so the property keeps the value set by the
                        // type's parameterless constructor.
                        if (value != DBNull.Value)
                        {
                            //将属性的值赋给实体类
                            propertyInfo.SetValue(s, value.ToString(), null);
                        }
                    }
                }

                //将这个实体类添加到集合中去
                ts.Add(s);
            }

            //返回实体
            return ts;
        }

        /// <summary>
        /// 将DataTable数据动态转换为泛型实体
        /// </summary>
        /// <param name="DataTable数据"></param>
        /// <returns>实体类</returns>
        public static T DataTableConverter<T>(DataTable table)
        {
            //定义实体
            T ts = default(T);

            //定义临时变量，存放类型名称
            string tempName = string.Empty;

            //Activator 快速创建实例
            ts = Activator.CreateInstance<T>();

            //根据类型，获取它里面的所有选择公共属性
            PropertyInfo[] propertys = ts.GetType().GetProperties();

            //循环出该类型所有的公共属性
            foreach (PropertyInfo propertyInfo in propertys)
            {
                //获得属性名
                tempName = propertyInfo.Name;
                //检查DataTable是否包含此列
                if (table.Columns.Contains(tempName.ToUpper()))
                {
                    //判断此属性是否有Setter
                    if (!propertyInfo.CanWrite) continue;

                    //获取该行与实体类同名的属性的值
                    //判断value是否为空或者空字符串
                    object value = table.Rows[0][tempName];
                    // Only the first row is read, so the table must contain at least one row or
                    // the indexer throws; any later rows are ignored.
                    if (value != DBNull.Value)
                    {
                        //将属性的值赋给实体类
                        propertyInfo.SetValue(ts, value.ToString(), null);
                    }
                }
            }

            //返回实体
            return ts;
        }
        #endregion

        #region  分页处理
        /// <summary>
        /// 获取当前记录
        /// </summary>
        /// <param name="dt">来源表</param>
        /// <param name="beginSize">起始记录条数如:1、20、40</param>
        /// <param name="pageSize">每页显示条数</param>
        /// <returns></returns>
         private DataTable GetPageTables(DataTable dt, int beginSize, int pageSize)
        {
            // Clone copies the columns but no rows, so an out-of-range page still returns a table
            // with the same schema.
            DataTable dtNew = dt.Clone();
            // Returns the empty clone once the start index reaches the row count; for example, 120
            // rows with a start of 150.
            if (dt.Rows.Count <= beginSize)
            {
                return dtNew;
            }
            beginSize = beginSize < 0 ? 0 : beginSize;
            // The end is capped at the row count. With 120 rows, a start of 100 and a page size of
            // 50, the end becomes 120 and 20 rows are copied.
            int endSize = beginSize + pageSize;
            endSize = endSize > dt.Rows.Count ? dt.Rows.Count : endSize;
            for (int i = beginSize; i < endSize; i++)
            {
                // ImportRow copies values and row state into the new table, leaving the source
                // table unchanged.
                dtNew.ImportRow(dt.Rows[i]);
            }
            return dtNew;
        }

        /// <summary>
        /// 获取DataTable对应页数的table
        /// </summary>
        /// <param name="dt">DataTable</param>
        /// <param name="page">页数</param>
        /// <returns>DataTable</returns>
        public DataTable GetPageTable(DataTable dt,int page)
        {
            // Pages are zero based: page 0 returns rows 0 to 49 and page 2 returns rows 100 to 149
            // with the default size of 50.
            return GetPageTables(dt, page* NewPageSize, NewPageSize);
        }
        #endregion

        /// <summary>
        /// 生产验证码
        /// </summary>
        /// <returns></returns>
        public static string GenerateRandomCode(int length)
        {
            // Each digit comes from a cryptographic random 32-bit value reduced modulo 10, so the
            // result holds digits only and is exactly length characters long. A length of zero or
            // less returns an empty string.
            StringBuilder sb = new StringBuilder();
            //利用随机数产生器产生指定位数的验证码
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                byte[] buffer = new byte[4];
                for (int i = 0; i < length; i++)
                {
                    rng.GetBytes(buffer);
                    sb.Append(BitConverter.ToUInt32(buffer, 0) % 10);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 判断某功能是否有权限
        /// </summary>
        /// <param name="LoginID"></param>
        /// <param name="LimitID"></param>
        /// <returns></returns>
        public bool GetUserLimit(string ZTDBName, string LoginID, int LimitID)
        {
            // The script returns 1 when the login is not an employee with IsSys = '0' (including
            // system users and unknown IDs), or when that employee has a row for the requested
            // permission. It returns 0 only for a non-system employee without that row.
            string sql = string.Format(@"
                    DECLARE @State INT
                    SET @State = 0;
                    
                    IF EXISTS (SELECT 1 FROM dbo.Bas_Employee WHERE EID =@LoginID AND IsSys ='0')
                    BEGIN
                        IF EXISTS (SELECT 1 FROM dbo.Sys_LoginUserLimit WHERE LimitID =@LimitID AND EID =@LoginID)
                    		SET @State = 1;
                    END
                    ELSE
                    BEGIN
                        SET @State = 1;
                    END
                    
                    SELECT @State");

            int result;
            using (IDbContext conn = Manger.Resolve<IDbContextFactory>().CreateString(ZTDBName))
            {
                SqlDbParameters paras = new SqlDbParameters();
                paras.Add("@LoginID", LoginID);
                paras.Add("@LimitID", LimitID);
                // The parameter values are sent separately from the SQL text, so no input is
                // embedded in the script.
                result = conn.ExecuteScalar<int>(sql, paras);
            }
            // Any scalar other than 1 counts as no permission.
            if (result == 1)
                return true;

            return false;
        }

        /// <summary>
        /// 读取UserConfig参数
        /// </summary>
        /// <param name="DbName"></param>
        /// <param name="CfgName"></param>
        /// <returns></returns>
        public string GetSys_UserConfigDataByName(string DbName,string CfgName)
        {
            // Stays empty when no config row has this name, so callers cannot tell a missing
            // setting from an empty one.
            string value = string.Empty;
            using (IDbContext conn = Manger.Resolve<IDbContextFactory>().CreateString(DbName))
            {
                var result = conn.SelectFirstRow("SELECT [Value] FROM dbo.Sys_Userconfig WHERE ConfigName=@ConfigName;", new { ConfigName = CfgName });
                if (result != null)
                {
                    value = result.GetValue<string>("value");
                }
            }
            return value;
        }

        /// <summary>
        /// 读取账套数据库对应的账套ID
        /// </summary>
        /// <param name="ZTDBName"></param>
        /// <returns></returns>
        public string GetAccountID(string ZTDBName)
        {
            string value = string.Empty;
            try
            {
                // Account records are kept in the master database, not in the account database
                // named by ZTDBName.
                using (IDbContext conn = Manger.Resolve<IDbContextFactory>().CreateFxMaster())
                {
                    var param = new { DBName = ZTDBName };
                    string sql = $"SELECT ID FROM [FMD_AccountList] WHERE DBName=@DBName";
                    var result = conn.SelectFirstRow(sql, param);
                    if (result != null)
                    {
                        value = result.GetValue<string>("id");
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so the caller receives an empty string on
                // error as well as when no account matches.
                Logger.Error("GetAccountID ,错误内容:" + ex.ToString());
            }
            return value;
        }

        /// <summary>
        /// 获取账套AGUID和云CID
        /// </summary>
        /// <param name="ZTDBName"></param>
        /// <param name="AGUID"></param>
        /// <param name="YunCID"></param>
        /// <returns></returns>
        public string GetAccountList(string ZTDBName, ref string AGUID, ref string YunCID)
        {
            // Results reach the caller through the two ref arguments, which keep their incoming
            // values when no row matches or the query fails; the return value is always this empty
            // string.
            string value = string.Empty;
            try
            {
                using (IDbContext conn = Manger.Resolve<IDbContextFactory>().CreateFxMaster())
                {
                    var param = new { DBName = ZTDBName };
                    string sql = $"SELECT AGUID,YunCID FROM [FMD_AccountList] WHERE DBName=@DBName";
                    var result = conn.SelectFirstRow(sql, param);
                    if (result != null)
                    {
                        AGUID = result.GetValue<string>("aguid");
                        YunCID = result.GetValue<string>("yuncid");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("GetAccountID ,错误内容:" + ex.ToString());
            }
            return value;
        }
        /// <summary>
        /// 获取账套AGUID
        /// </summary>
        /// <param name="ZTDBName"></param>
        /// <returns></returns>
        public string GetAccountZTCode(string ZTDBName)
        {
            // Reads the AGUID column of the matching account row; an empty string means no match
            // or a logged failure.
            string value = string.Empty;
            try
            {
                using (IDbContext conn = Manger.Resolve<IDbContextFactory>().CreateFxMaster())
                {
                    var param = new { DBName = ZTDBName };
                    string sql = $"SELECT AGUID FROM [FMD_AccountList] WHERE DBName=@DBName";
                    var result = conn.SelectFirstRow(sql, param);
                    if (result != null)
                    {
                        value = result.GetValue<string>("aguid");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("GetAccountID ,错误内容:" + ex.ToString());
            }
            return value;
        }

        /// <summary>
        /// 将逗号分隔的ID列表转换为参数化的IN列表
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="paras"></param>
        /// <returns></returns>
        private static string BuildInParameters(string ids, SqlDbParameters paras)
        {
            // Turns text such as "1, '2',,3" into "@p0,@p1,@p2" and adds the parameters "1", "2"
            // and "3". Quotes and spaces are trimmed and blank items are skipped. Names come from
            // the count of items added so far, so skipped blanks leave no gaps in the numbering.
            List<string> names = new List<string>();
            foreach (string item in ids.Split(','))
            {
                string value = item.Trim().Trim('\'').Trim();
                if (value.Length == 0) continue;
                string name = "@p" + names.Count;
                paras.Add(name, value);
                names.Add(name);
            }
            // With no usable items the result is "NULL", giving IN(NULL), which matches no rows
            // instead of producing invalid SQL.
            return names.Count == 0 ? "NULL" : string.Join(",", names);
        }

        /// <summary>
        /// 获取往来单位\职员\仓库类别ID
        /// </summary>
        /// <param name="ZTDBName"></param>
        /// <param name="Table"></param>
        /// <param name="TypeID"></param>
        /// <returns></returns>
        public string GetTypeID(string ZTDBName, string Table, string TypeID)
        {
            // Maps one or more category IDs to the comma-joined IDs of the records in those
            // categories, for the table chosen by Table.
            string TypeIDs = "";
            string sql = "";
            // A null or empty TypeID returns early, before any parameters are built or a
            // connection is opened.
            if (string.IsNullOrEmpty(TypeID))
            {
                return "";
            }

            SqlDbParameters paras = new SqlDbParameters();
            string inList = BuildInParameters(TypeID, paras);

            // Only the whitelisted table names below select a query; table and column names are
            // fixed in each string, and only the ID list comes from input, as parameters. Any
            // other Table leaves the SQL text empty.
            switch (Table)
            {
                case "Bas_BType":  //往来单位
                    // FOR XML PATH('') joins the rows into ",5,9,12" and STUFF removes the first
                    // character, giving "5,9,12".
                    sql = $"SELECT STUFF((SELECT ','+CAST(BID as varchar(100))  FROM  Bas_BType (NOLOCK)  WHERE typeId IN({inList}) for xml path('')),1,1,'') AS ID";
                    break;
                case "Bas_PType":  //物料
                    sql = $"SELECT STUFF((SELECT ','+CAST(PID as varchar(100))  FROM  Bas_PType (NOLOCK)  WHERE typeId IN({inList}) for xml path('')),1,1,'') AS ID";
                    break;
                case "Bas_Employee": //职员
                    sql = $"SELECT STUFF((SELECT ','+CAST(EID as varchar(100))  FROM  Bas_Employee (NOLOCK)  WHERE typeId IN({inList}) for xml path('')),1,1,'') AS ID";
                    break;
                case "Bas_Department": //部门
                    sql = $"SELECT STUFF((SELECT ','+CAST(DID as varchar(100))  FROM  Bas_Department (NOLOCK)  WHERE typeId IN({inList}) for xml path('')),1,1,'') AS ID";
                    break;
                case "Bas_Stock": //仓库
                    sql = $"SELECT STUFF((SELECT ','+CAST(KID as varchar(100))  FROM  Bas_Stock (NOLOCK)  WHERE typeId IN({inList}) for xml path('')),1,1,'') AS ID";
                    break;
                case "Bas_SType": //分支机构
                    sql = $"SELECT STUFF((SELECT ','+CAST(SID as varchar(100))  FROM  Bas_SType (NOLOCK)  WHERE typeId IN({inList}) for xml path('')),1,1,'') AS ID";
                    break;
                case "Wlt_Sys_BillName": //单据类型
                    // Unlike the other cases, this one filters on BillType and returns BillTypeID
                    // values.
                    sql = $"SELECT STUFF((SELECT ','+CAST(BillTypeID as varchar(100))  FROM  Ralmevel_Sys_BillName (NOLOCK)  WHERE BillType IN({inList}) for xml path('')),1,1,'') AS ID";
                    break;
                default:
                    break;
            }
            using (IDbContext conn = Manger.Resolve<IDbContextFactory>().CreateString(ZTDBName))
            {
                var result = conn.QueryDataTable(sql, paras);
                if (result.Rows.Count > 0)
                {
                    // When nothing matches, the aggregate is DBNull, and its ToString gives an
                    // empty string.
                    TypeIDs = result.Rows[0][0].ToString();
                }
            }
            return TypeIDs;
        }

        /// <summary>
        /// 保存提交单据日志
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="DBName"></param>
        public void SaveBillSubmitLog(BillSubmitLogEntity entity, string DBName)
        {
            // Log writes are best effort: any failure is logged and never reaches the caller, so a
            // bill submission is not blocked by its log entry.
            try
            {
                using (IDbContext conn = Manger.Resolve<IDbContextFactory>().CreateString(DBName))
                {
                    // The anonymous object's property names supply the @ parameter names used in
                    // the insert.
                    var param = new
                    {
                        entity.LoginID,
                        entity.AppBillID,
                        entity.BillCode,
                        entity.BillType,
                        entity.BillDate,
                        entity.SubmitBillStatus,
                        entity.CreateTime,
                        entity.Comment
                    };

                    string sql = $@"
                    INSERT dbo.Ralmevel_Bill_SubmitLog( LoginID ,AppBillID ,BillType ,BillCode ,BillDate ,SubmitBillStatus ,CreateTime ,Comment)
                    VALUES(@LoginID, @AppBillID, @BillType, @BillCode, @BillDate, @SubmitBillStatus, @CreateTime, @Comment)";

                    conn.Execute(sql, param);

                }
            }
            catch (Exception ex)
            {
                Logger.Error("SaveBillSubmitLog ,错误内容:" + ex.ToString());
            }

        }

        /// <summary>
        /// 记录审核单据日志
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="DBName"></param>
        public void SaveOperateLog(SaveOperateLogEntity entity, string DBName)
        {
            // Like the submit log, this insert swallows and logs any exception.
            try
            {
                using (IDbContext conn = Manger.Resolve<IDbContextFactory>().CreateString(DBName))
                {
                    var param = new
                    {
                        entity.OperateType,
                        entity.OperateEID,
                        entity.BillnumberID,
                        entity.BillType,
                        entity.BillCode,
                        entity.BillDate,
                        entity.Draft,
                        entity.RedWord,
                        entity.BID,
                        entity.DealBID,
                        entity.EID,
                        entity.DID,
                        entity.NTotalMoney
                    };

                    // The server stamps OperateTime with its own clock and fixes IP to 'APP'. The
                    // year-bill and initial flags are always 0 and the comment fields are always
                    // empty for entries written here.
                    string sql = $@"
                    INSERT INTO dbo.Bill_OperateLog
                            ( OperateType,OperateEID,OperateTime,IP,BillnumberID,
                              BillType,BillCode,BillDate,Draft,RedWord,BID,DealBID,
                              EID,DID,NTotalMoney,IfYearBill,IsIni,Comment,JsonString
                            )
                    VALUES  ( @OperateType , -- OperateType - smallint
                              @OperateEID , -- OperateEID - int
                              CONVERT(VARCHAR(20),GETDATE(),120), -- OperateTime - datetime
                              N'APP' , -- IP - nvarchar(50)
                              @BillnumberID , -- BillnumberID - bigint
                              @BillType , -- BillType - int
                              @BillCode , -- BillCode - nvarchar(200)
                              @BillDate , -- BillDate - datetime
                              @Draft , -- Draft - bit
                              @RedWord , -- RedWord - tinyint
                              @BID , -- BID - int
                              @DealBID , -- DealBID - int
                              @EID , -- EID - int
                              @DID , -- DID - int
                              @NTotalMoney , -- NTotalMoney - numeric
                              0 , -- IfYearBill - bit
                              0 , -- IsIni - bit
                              N'' , -- Comment - nvarchar(max)
                              N''  -- JsonString - nvarchar(max)
                            )";

                    conn.Execute(sql, param);

                }
            }
            catch (Exception ex)
            {
                Logger.Error("SaveOperateLog ,错误内容:" + ex.ToString());
            }

        }

        /// <summary>
        /// 新增商品默认的货位信息
        /// </summary>
        /// <param name="ZTDBName"></param>
        /// <param name="Kid"></param>
        /// <returns></returns>
        public StockCargoModel GetStockCargoInfo(string ZTDBName, string Kid)
        {
            // The model is created before the query, so callers get an object with unset fields,
            // not null, when the stock has no default cargo slot or the query fails.
            StockCargoModel model = new StockCargoModel();
            try
            {
                using (IDbContext conn = Manger.Resolve<IDbContextFactory>().CreateString(ZTDBName))
                {
                    // IsDefault = '1' selects the stock's default cargo slot; if several rows
                    // match, only the first one returned is used.
                    string sql = $@"SELECT CargoID,UserCode,FullName FROM dbo.Bas_CargoType WHERE IsDefault = '1' AND KID = @Kid";
                    SqlDbParameters paras = new SqlDbParameters();
                    paras.Add("@Kid", Kid);
                    var result = conn.SelectFirstRow(sql, paras);
                    if (result != null)
                    {
                        model.CargoID = result.GetValue<string>("cargoid");
                        model.CargoCode = result.GetValue<string>("usercode");
                        model.CargoFullName = result.GetValue<string>("fullname");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("wlt方法：GetStockCargoInfo ,错误内容:" + ex.ToString());
            }
            return model;
        }

        /// <summary>
        /// Works in the opposite direction to GetTypeID: it takes record IDs (BID or EID) and
        /// returns the comma-joined category IDs of those records. Only Bas_BType and Bas_Employee
        /// select a query.
        /// </summary>
        public string GetTypeIDs(string ZTDBName, string Table, string ID)
        {
            string sql = string.Empty;
            string TypeIDs = string.Empty;
            // A null or empty ID skips the database call and returns an empty string.
            if (!string.IsNullOrEmpty(ID))
            {
                SqlDbParameters paras = new SqlDbParameters();
                string inList = BuildInParameters(ID, paras);
                switch (Table)
                {
                    case "Bas_BType":  //往来单位
                        sql = $@"  SELECT  STUFF(( SELECT  ',' + CAST(TypeID AS VARCHAR(100))
                                            FROM    Bas_BType (NOLOCK)
                                            WHERE BID IN({inList})
                                            FOR
                                            XML PATH('') ), 1, 1, '') AS ID;";
                        break;
                    case "Bas_Employee": //职员
                        sql = $@"  SELECT  STUFF(( SELECT  ',' + CAST(TypeID AS VARCHAR(100))
                                            FROM    Bas_Employee (NOLOCK)
                                            WHERE EID IN({inList})
                                            FOR
                                            XML PATH('') ), 1, 1, '') AS ID;";
                        break;
                    default:
                        break;
                }
                using (IDbContext conn = Manger.Resolve<IDbContextFactory>().CreateString(ZTDBName))
                {
                    var result = conn.QueryDataTable(sql, paras);
                    if (result.Rows.Count > 0)
                    {
                        TypeIDs = result.Rows[0][0].ToString();
                    }
                }
            }
            return TypeIDs;
        }

        #region  电子档案相关

        /// <summary>
        /// Base64图片转Bitmap
        /// </summary>
        /// <param name="base64Str">Base64图片格式字符串</param>
        /// <returns>Bitmap</returns>
        public Bitmap Base64StrToImage(string base64Str)
        {
            // Invalid base64 or undecodable image bytes are logged and give null, which the saving
            // overload treats as a failed save.
            Bitmap retBmp = null;
            try
            {
                MemoryStream ms = new MemoryStream(Convert.FromBase64String(base64Str));
                Bitmap bitmap;
                // GDI+ needs the source stream for as long as a bitmap built from it is alive, so
                // the image is copied into a new Bitmap. The stream and the stream-backed bitmap
                // can then be released. The caller owns and must dispose the returned copy.
                using (Bitmap source = new Bitmap(ms))
                {
                    bitmap = new Bitmap(source);
                }
                if (ms != null)
                    ms.Close();

                retBmp = bitmap;
            }
            catch (Exception ex)
            {
                Logger.Error("wlt方法：Base64StrToImage ,错误内容:" + ex.ToString());
            }

            return retBmp;
        }

        /// <summary>
        /// 保存附件
        /// </summary>
        /// <param name="base64Str"></param>
        /// <param name="FileName"></param>
        /// <param name="savePath"></param>
        public bool Base64StrToImage(string base64Str, string FileName, ref string savePath)
        {
            // Returns false only when the image could not be decoded. On success savePath holds
            // the relative path "PhotoData\<folder>\<FileName>", and the file is written under the
            // matching physical folder.
            bool result = true;
            string dir = "PhotoData";
            try
            {
                Bitmap bitmap = Base64StrToImage(base64Str);
                if (bitmap != null)
                {
                    //创建上传文件目录
                    string AppDir = dir;
                    // The root folder must exist before CreateMoreDir lists its subfolders.
                    CreateDir(AppDir, false);
                    // Picks the numbered subfolder that still has room for the file.
                    int pathnum = CreateMoreDir(AppDir, false);

                    string folderPath = AppDir + "\\" + pathnum.ToString();
                    // savePath is assigned before the check below, so the caller's variable is
                    // already changed even if an exception follows.
                    savePath = folderPath + "\\" + FileName;

                    // Both paths are fully resolved so that names such as "..\x.png" or an
                    // absolute path, which end up outside the chosen folder, fail the prefix
                    // check. The trailing separator stops a sibling folder such as "10" from
                    // passing as "1".
                    string folderFullPath = Path.GetFullPath(GetPath(folderPath)).TrimEnd('\\') + "\\";
                    string fileFullPath = Path.GetFullPath(GetPath(savePath));
                    if (!fileFullPath.StartsWith(folderFullPath, StringComparison.OrdinalIgnoreCase))
                    {
                        bitmap.Dispose();
                        throw new ArgumentException("Invalid file name.", "FileName");
                    }

                    ///保存文件格式
                    string fileType = savePath.Substring(savePath.LastIndexOf('.') + 1, savePath.Length - (savePath.LastIndexOf('.') + 1)).ToLower();
                    ImageFormat format;
                    if (fileType == "png")
                    {
                        format = ImageFormat.Png;
                    }
                    else if (fileType == "jpg" || fileType == "jpeg")
                    {
                        format = ImageFormat.Jpeg;
                    }
                    else if (fileType == "bmp")
                    {
                        format = ImageFormat.Bmp;
                    }
                    else if (fileType == "gif")
                    {
                        format = ImageFormat.Gif;
                    }
                    else
                    {
                        // Any extension other than png, jpg, jpeg, bmp or gif is saved as JPEG
                        // data, while the file name keeps its own extension.
                        format = ImageFormat.Jpeg;
                    }
                    // The image is saved from a second copy, and both bitmaps are disposed after
                    // the write. Image.Save replaces an existing file with the same name.
                    Bitmap imgTemp = new Bitmap(bitmap);
                    imgTemp.Save(fileFullPath, format);

                    imgTemp.Dispose();
                    bitmap.Dispose();
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception)
            {
                throw;
            }


            return result;
        }

        /// <summary>
        /// 获取实际路径
        /// </summary>
        /// <returns></returns>
        public string GetPath(string virtualPath)
        {
            // Outside a web request, virtual paths are resolved against the application base
            // directory, with forward slashes changed to backslashes. Inside a request, the
            // server's MapPath rules apply instead.
            if (HttpContext.Current == null)
            {
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, virtualPath.Replace("/", "\\"));
            }
            else
            {
                return HttpContext.Current.Server.MapPath(virtualPath);
            }
        }

        /// <summary>
        /// 创建文件夹
        /// </summary>
        /// <param name="dir">文件夹虚拟目录，如:/PhotoData</param>
        /// <param name="isPhyPath">是否是实际路径，若是那不做任何变化</param>
        public void CreateDir(string dir, bool isPhyPath = false)
        {
            // An empty path is ignored. Directory.CreateDirectory also creates any missing parent
            // folders.
            if (dir.Length == 0)
            {
                return;
            }
            dir = isPhyPath ? dir : GetPath(dir);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

        }

        /// <summary>
        /// 创建文件夹，并判断有多少个文件夹（每个文件夹保存不超过3000文件）
        /// </summary>
        /// <param name="dir">文件夹虚拟目录，如:/PhotoData</param>
        /// <param name="isPhyPath">是否是实际路径，若是那不做任何变化</param>
        /// <returns>返回选中的文件夹数字名</returns>
        public int CreateMoreDir(string dir, bool isPhyPath = false)
        {
            // Subfolders are expected to be named 0, 1, 2 and so on. With folders 0 to 2, folder
            // "2" is checked. If it already holds 3000 or more entries, folder "3" is created and
            // 3 is returned; otherwise 2 is returned. With no subfolders, "0" is created and 0 is
            // returned.
            int result = 0;
            dir = isPhyPath ? dir : GetPath(dir);

            DirectoryInfo directoryInfo = new DirectoryInfo(dir);
            DirectoryInfo[] dirs = directoryInfo.GetDirectories();
            SortAsFolderName(ref dirs);
            int dirCount = dirs.Length;
            if (dirCount == 0)//不存在文件夹
            {
                Directory.CreateDirectory(dir + "\\" + result.ToString());
            }
            else
            {
                // CreateDirectory returns the existing folder when it is already present, so this
                // line both fetches and, if needed, recreates the last numbered folder.
                DirectoryInfo tempdir = Directory.CreateDirectory(dir + "\\" + (dirCount - 1).ToString());
                // Files and subfolders both count towards the 3000-entry limit.
                if (tempdir.GetFileSystemInfos().Length >= 3000) //大于最大数，则新建
                {
                    Directory.CreateDirectory(dir + "\\" + dirCount.ToString());
                    result = dirCount;
                }
                else
                {
                    result = dirCount - 1;
                }
            }

            return result;
        }

        /// <summary>
        /// 文件夹按名称大小排序
        /// </summary>
        /// <param name="dirs"></param>
        private void SortAsFolderName(ref DirectoryInfo[] dirs)
        {
            Array.Sort<DirectoryInfo>(dirs, delegate (DirectoryInfo x, DirectoryInfo y)
            {
                // Compares names as text, not as numbers, so "10" sorts before "2".
                return x.Name.CompareTo(y.Name);
            });
        }


        /// <summary>
        /// 判断单据是否有附件
        /// </summary>
        /// <param name="ZTDBName"></param>
        /// <param name="BillNumberId"></param>
        /// <param name="BillTypeId"></param>
        /// <returns></returns>
        public int GetBillFileCount(string ZTDBName, string BillNumberId, int BillTypeId)
        {
            // Gives the number of attachment rows for one bill; 0 means the bill has none.
            int Count = 0;
            using (IDbContext conn = Manger.Resolve<IDbContextFactory>().CreateString(ZTDBName))
            {
                var result = conn.SelectFirstRow("SELECT COUNT(1) AS filecount FROM dbo.Bill_AttachFiles WHERE BillNumberId =@BillNumberId AND BillType =@BillTypeId", new { BillNumberId, BillTypeId });
                if (result != null)
                {
                    Count = result.GetValue<int>("filecount");
                }
            }

            return Count;
        }

        /// <summary>
        /// 附件上传保存
        /// </summary>
        /// <param name="ZTDBName"></param>
        /// <param name="EID"></param>
        /// <param name="BillNumberId"></param>
        /// <param name="BillTypeId"></param>
        /// <param name="BillGuid"></param>
        /// <param name="FileName"></param>
        /// <param name="FileType"></param>
        /// <param name="AttachDate"></param>
        /// <param name="ImageBase64"></param>
        /// <param name="BillIndexType"></param>
        /// <param name="Comment"></param>
        /// <returns></returns>
        public bool UpLoadBillFile(string ZTDBName, string EID, string BillNumberId, string BillTypeId, string BillGuid,
            string FileName, string FileType, DateTime AttachDate, string ImageBase64, string BillIndexType, string Comment)
        {
            bool result = false;

            // Bad base64 throws a FormatException here, before any parameter or connection is
            // created.
            byte[] imageBuffer = Convert.FromBase64String(ImageBase64);

            SqlDbParameters sqlPara = new SqlDbParameters();
            sqlPara.Add("@EID", EID);
            sqlPara.Add("@BillNumberId", BillNumberId);
            sqlPara.Add("@BillType", BillTypeId);
            sqlPara.Add("@BillGuid", BillGuid);
            sqlPara.Add("@FileName", FileName);
            sqlPara.Add("@FileType", FileType);
            // Size is the length in bytes of the decoded data, not of the base64 text.
            sqlPara.Add("@Size", imageBuffer.Length);
            sqlPara.Add("@AttachDate", AttachDate);
            sqlPara.Add("@Data", imageBuffer);
            sqlPara.Add("@BillIndexType", BillIndexType);
            sqlPara.Add("@Comment", Comment);

            using (IDbContext conn = Manger.Resolve<IDbContextFactory>().CreateString(ZTDBName))
            {
                // Success depends on the stored procedure's return value, so the call counts as
                // saved only when the procedure returns exactly 1.
                if (conn.ExecuteReturnValueProcedure("Belrator_UpLoadFile", sqlPara) == 1)
                {
                    result = true;
                }
            }
            return result;
        }
        #endregion

        /// <summary>
        /// 按成本定价获取数量的成本单价
        /// </summary>
        /// <param name="PID"></param>
        /// <param name="KID"></param>
        /// <param name="Qty"></param>
        /// <returns></returns>
        public decimal GetCostPrice(string ZTDBName, int PID, int KID, decimal Qty)
        {
            using (IDbContext conn = Manger.Resolve<IDbContextFactory>().CreateString(ZTDBName))
            {
                // The costing function computes the unit cost for the given quantity of product
                // PID in stock KID.
                var result = conn.Query("SELECT dbo.F_GetCostingPrice(@pid,@kid,@qty) AS costprice", new { pid = PID, kid = KID, qty = Qty });
                var data = Enumerable.FirstOrDefault(result);
                // Both an empty result and a NULL from the function give zero, so callers cannot
                // tell "no cost" from "cost of zero".
                if (data == null||data.costprice==null)
                    return Decimal.Zero;
                return Convert.ToDecimal(data.costprice);

            }
        }

        /// <summary>
        /// 获取存货核算
        /// </summary>
        /// <param name="ZTDBName"></param>
        /// <returns></returns>
        public int GetCosting(string ZTDBName)
        {
            // Reads the 'costing' setting as an integer; a missing row or any failure gives 0, and
            // failures are logged.
            int Costing = 0;
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(" SELECT [Value] as costing FROM dbo.sys_userconfig WHERE ConfigName='costing'; ");

                using (IDbContext conn = Manger.Resolve<IDbContextFactory>().CreateString(ZTDBName))
                {
                    var result = conn.SelectFirstRow(sb.ToString(), null);
                    if (result != null)
                    {
                        Costing = result.GetValue<int>("costing");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("wlt方法：GetCostingByPid ,错误内容:" + ex.ToString());
            }
            return Costing;
        }

        /// <summary>
        /// 获取是否启用唯一码
        /// </summary>
        /// <param name="ZTDBName"></param>
        /// <returns></returns>
        public bool GetUniqueIsUsed(string ZTDBName)
        {
            bool isUsed = false;
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("  Select typevalues From Belrator_Sysdata where TypeName='UniqueIsUsed'; ");

                using (IDbContext conn = Manger.Resolve<IDbContextFactory>().CreateString(ZTDBName))
                {
                    var result = conn.SelectFirstRow(sb.ToString(), null);
                    // The flag counts as on only when the stored text exactly equals the literal
                    // compared here; any other value, a missing row or an error leaves it off.
                    if (result != null && result.GetValue<string>("typevalues") == "是")
                    {
                        isUsed = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("wlt方法：GetUniqueIsUsed ,错误内容:" + ex.ToString());
            }
            return isUsed;

        }

        /// <summary>
        /// 获取存货的成本计价方式
        /// </summary>
        /// <param name="ZTDBName"></param>
        /// <param name="PID"></param>
        /// <returns></returns>
        public int GetPTypeCostingMethod(string ZTDBName, int PID)
        {
            using (IDbContext conn = Manger.Resolve<IDbContextFactory>().CreateString(ZTDBName))
            {
                SqlDbParameters paras = new SqlDbParameters();
                paras.Add("@PID", PID);
                // A product that does not exist gives the default value 0.
                return conn.QueryFirstOrDefault<int>("SELECT CostingMethod FROM Bas_PType WHERE PID=@PID",paras);
            }
        }

        /// <summary>
        /// 获取序列号档案是否一对多关系
        /// </summary>
        /// <param name="ZTDBName"></param>
        /// <returns></returns>
        public int SerialRelation(string ZTDBName)
        {
            using (IDbContext conn = Manger.Resolve<IDbContextFactory>().CreateString(ZTDBName))
            {

                // Reads the 'serialrelation' setting from the user config table as an integer.
                return conn.ExecuteSingle<int>(0, "SELECT [Value] FROM dbo.Sys_Userconfig WHERE ConfigName='serialrelation'", null, null, null, CommandType.Text);
            }
        }

        /// <summary>
        /// 获取结账期：0可修改，1不可修改
        /// </summary>
        /// <param name="ZTDBName"></param>
        /// <param name="SID"></param>
        /// <returns></returns>
        public int GetPeriod(string ZTDBName, int SID)
        {
            using (IDbContext conn = Manger.Resolve<IDbContextFactory>().CreateString(ZTDBName))
            {
                SqlDbParameters paras = new SqlDbParameters();
                // The user config is filtered on b.SID in the WHERE clause, so only branches with
                // their own 'Period' row return a result. The stored value is matched to an
                // Ac_Period ID and that period's FPeriod is returned.
                string sql = $@"SELECT c.FPeriod Value
                        FROM Sys_SType_Config a
                        LEFT JOIN Sys_SType_UserConfig b
                        ON a.ConfigNo=b.ConfigNo
                        INNER JOIN Ac_Period c
                        ON ISNULL(b.Value,0)=c.ID
                        WHERE b.SID=@SID AND a.ConfigName='Period' ";
                paras.Add("@SID", SID);
                return conn.ExecuteScalar<int>(sql, paras);
            }
        }

        /// <summary>
        /// 获取改串号是否有备注
        /// </summary>
        /// <param name="ZTDBName"></param>
        /// <param name="serial"></param>
        /// <param name="Comment1"></param>
        /// <param name="Comment2"></param>
        public void GetSerialRemarks(string ZTDBName, string serial, ref string Comment1, ref string Comment2)
        {
            DataTable sb = new DataTable();
            using (IDbContext conn = Manger.Resolve<IDbContextFactory>().CreateString(ZTDBName))
            {
                // The separator held in DefSplit is removed from the serial first, so a serial
                // sent with the separator still matches the stored value.
                sb = conn.QueryDataTable("SELECT * FROM dbo.Main_CruPtypeSerial WHERE serial=@serial", new { serial = serial.Replace(DefSplit,"") });

                // When no row matches, Comment1 and Comment2 keep the values the caller passed in.
                if (sb.Rows.Count > 0)
                {
                    Comment1 = sb.Rows[0]["Remarks1"].ToString();
                    Comment2 = sb.Rows[0]["Remarks2"].ToString();
                }
            }
        }

        /// <summary>
        /// 获取序列中档案记录
        /// </summary>
        /// <param name="ZTDBName"></param>
        /// <param name="Billnumberid"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        public DataTable GetBillindex(string ZTDBName, string Billnumberid, int billtype)
        {
            DataTable sb = new DataTable();
            using (IDbContext conn = Manger.Resolve<IDbContextFactory>().CreateString(ZTDBName))
            {
                // Only sale, sale order and sale return bill types query the database; any other
                // type returns an empty DataTable with no columns.
                if (billtype == (int)TelriDor.Web.Models.BillType.SALE_VCHTYPE |
                   billtype == (int)TelriDor.Web.Models.BillType.SALEORDER_VCHTYPE ||
                   billtype == (int)TelriDor.Web.Models.BillType.SALEBACK_VCHTYPE)
                {
                    sb = conn.QueryDataTable("SELECT IndexTable FROM dbo.Sys_BillName WHERE BillType=@billtype",new {billtype });
                    if (sb.Rows.Count > 0)
                    {
                        // The index table's name is read from Sys_BillName and placed into the SQL
                        // text as is, because table names cannot be passed as parameters. The
                        // result table replaces the lookup table and holds the VIPID values for
                        // the bill.
                        sb = conn.QueryDataTable("SELECT VIPID FROM " + sb.Rows[0]["IndexTable"].ToString() + " WHERE BillNumberId=@BillNumberId", new { BillNumberId = Billnumberid });
                    }
                }
            }
            return sb;
        }
    }
}
