/*
 * Builds the next child TypeId for a parent in bas_Btype and keeps a static, process-wide list of
 * pending entries for each type. Gen checks the parent id, then reads the parent's TypeId with
 * SonCount+1 appended as a zero-padded five-digit block. When no row is found it falls back to the
 * parent plus "00000", and it hands the result to StringExtensions.GenNewTypeID for the final id.
 * GenerateNewTypeIDQueue groups TypeIDQueue entries by the enum name of GenerateNewTypeID_Type:
 * Write adds entries, GetCount counts them by parent id and Remove drops them by key.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.BasicConfigModules.Domain.Services.PublicSerivce.GenerateNewTypeID
{
    /// <summary>
    /// 基础单位生成typeid工具类
    /// </summary>
    [IocServiceNamed("BtypeGenerateNewTypeID")]
    public class Btype_GenerateNewTypeID : IGenerateNewTypeID, ITransientDependency
    {

        /// <summary>
        /// Supplies a new database context on each Gen call; the using block disposes it when Gen
        /// returns or throws.
        /// </summary>
        protected IDbContextFactory dbContextFacotry { get; }

        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;

        public Btype_GenerateNewTypeID(IDbContextFactory factory)
        {
            dbContextFacotry = factory;
        }

        /// <summary>
        /// 传入父级节点生成typeid
        /// </summary>
        /// <param name="parid"></param>
        /// <returns></returns>
        public string Gen(string parid)
        {
            // A parid that fails IsMultipleOfFive is rejected with BasicException before any
            // database access.
            if (!parid.IsMultipleOfFive())
            {//不是5的倍数的话，就不是标准typeid，抛出不支持异常
                throw new BasicException("parid不符合规则，必须为5的倍数");
            }

           

            using (IDbContext conn = dbContextFacotry.Create())
            {
                //在typeid     SonCount++   查出上个Typeid的sonCount+1 系统上的Typeid的sonCount+1是为下次生成TypeidID使用
                var sql = "SELECT TypeId+REPLICATE('0',5-LEN(SonCount+1))+CAST(SonCount+1 AS VARCHAR(5))FROM bas_Btype WHERE TypeId=@parid";
                // The query pads SonCount+1 to five digits and appends it to the parent; for
                // example, parent "00001" with SonCount 3 gives "00001" + "0000" + "4" =
                // "0000100004".
                var pars = new SqlDbParameters();
                pars.Add("@parid", parid);
                // FirstOrDefault yields null when no bas_Btype row has this TypeId, and the next
                // check treats that the same as an empty result.
                string typeidNumber = conn.Query<string>(sql, pars, null, true, null, null).FirstOrDefault();

                // Example of the fallback: parent "00001" becomes "0000100000", which is passed to
                // GenNewTypeID as the starting value.
                if (string.IsNullOrWhiteSpace(typeidNumber))
                {
                    //如果父级节点dao没有检索出数据就证明是第一次添加    添加的是XXX00001或者XXX00000001
                    typeidNumber = $"{parid}00000";
                }

                string newTypeId = string.Empty;

                if (typeidNumber == "99999")
                {
                    throw new BasicException("生成typeid已经达到99999，不支持该层级下继续添加!");
                }

                // newTypeId comes only from GenNewTypeID; when that call reports failure, the
                // parent id is logged and a BasicException is thrown instead of returning.
                if (!StringExtensions.GenNewTypeID(typeidNumber, 0, out newTypeId))
                {
                     this.Logger.Error(string.Format("生成typeid过程中出现异常！方法：Btype_GenerateNewTypeID.Gen，rows(50)，typeid:({0})",
                        parid));

                    throw new BasicException("生成typeid过程中出现异常!");
                }

                return newTypeId;
            }
        }

    }

    /// <summary>
    /// 生成TypeID队列存储
    /// </summary>
    public class GenerateNewTypeIDQueue
    {
        /// <summary>
        /// 生成TypeID队列
        /// Key：子类型ID
        /// Value：子类型队列
        /// </summary>
        static ConcurrentDictionary<string, List<TypeIDQueue>> typeIDQueue = new ConcurrentDictionary<string, List<TypeIDQueue>>();

        /// <summary>
        /// 当前队列中指定父级ID的记录数
        /// </summary>
        /// <returns></returns>
        public static int GetCount(GenerateNewTypeID_Type type, string parID)
        {
            // GetOrAdd creates an empty list the first time a type is used, so counting an unseen
            // type returns 0 instead of failing.
            var list = typeIDQueue.GetOrAdd(type.ToString(),(o)=> { return new List<TypeIDQueue>(); });
            int num = 0;
            foreach (var item in list)
            {
                // Counts every entry whose parent id equals parID, duplicates included; for
                // example, two Write calls with parent "00001" give 2.
                if (item.TypeID.Equals(parID))
                    ++num;
            }
            return num;
        }

        public static bool Remove(GenerateNewTypeID_Type type, string key)
        {
            var list = typeIDQueue.GetOrAdd(type.ToString(), (o) => { return new List<TypeIDQueue>(); });
            if (list == null || list.Count <= 0)
            {
                return false;
            }
            int remove = -1;
            // Only the first entry with a matching Key is removed, so if Write added the same key
            // twice, one copy stays and a second Remove is needed.
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Key == key)
                {
                    remove = i;
                    break;
                }
            }
            if (remove >= 0)
            {
                list.RemoveAt(remove);
                return true;
            }


            return false;
        }



        /// <summary>
        /// 往队列写入内容
        /// </summary>
        /// <param name="key">类型</param>
        /// <param name="parID">父级ID</param>
        /// <returns></returns>
        public static bool Write(GenerateNewTypeID_Type type, string key, string parID)
        {
            try
            {
                // Write does not check for an existing Key, so repeated calls append duplicate
                // entries to the same type's list.
                var list = typeIDQueue.GetOrAdd(type.ToString(), (o) => { return new List<TypeIDQueue>(); });
                TypeIDQueue queueItem = new TypeIDQueue();
                queueItem.Key = key;
                queueItem.TypeID = parID;
               list.Add(queueItem);

                return true;
            }
            catch
            {
                // Any exception raised while adding is swallowed and reported as false.
                return false;
            }
        }



    }

    /// <summary>
    /// One pending entry: Remove matches on Key, and GetCount matches on TypeID, which holds the
    /// parent id given to Write.
    /// </summary>
    public class TypeIDQueue
    {
        /// <summary>
        /// 类型
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// 父级ID
        /// </summary>
        public string TypeID { get; set; }
    }
}
