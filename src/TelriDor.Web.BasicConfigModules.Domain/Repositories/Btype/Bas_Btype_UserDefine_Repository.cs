using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.Model.Btype;
using TelriDor.Web.Core.Billings.ValueHandlers;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using JalviTec.ORM.DapperExtensions;

namespace TelriDor.Web.BasicConfigModules.Domain.Repositories.Btype
{
    public class Bas_Btype_UserDefine_Repository : BaseRepository<TB_Bas_BType_UserDefine_Entity>
    {
        // Value Handler
        public IObjectMemberNullValueHandler ValueHandler { get; set; }

        #region 构造函数
        public Bas_Btype_UserDefine_Repository(IDbContext db) : base(db)
        {

        } 
        #endregion

        public override int Insert(TB_Bas_BType_UserDefine_Entity entity)
        {
            if (entity.UD1 == 0 && entity.UD2 == 0 && entity.UD3 == 0 && entity.UD4 == 0 && entity.UD5 == 0 && entity.UD6 == 0 && entity.UD7 == 0 && entity.UD8 == 0 && entity.UD9 == 0 && entity.UD10 == 0)
            {
                if (entity.UD11 == null || entity.UD11 == "")
                {
                    if (entity.UD12 == null || entity.UD12 == "")
                    {
                        if (entity.UD13 == null || entity.UD13 == "")
                        {
                            if (entity.UD14 == null || entity.UD14 == "")
                            {
                                if (entity.UD15 == null || entity.UD15 == "")
                                {
                                    if (entity.UD16 == null || entity.UD16 == "")
                                    {
                                        if (entity.UD17 == null || entity.UD17 == "")
                                        {
                                            if (entity.UD18 == null || entity.UD18 == "")
                                            {
                                                if (entity.UD19 == null || entity.UD19 == "")
                                                {
                                                    if (entity.UD20 == null || entity.UD20 == "")
                                                    {
                                                        if (entity.UD21 == null || entity.UD21 == "")
                                                        {
                                                            if (entity.UD22 == null || entity.UD22 == "")
                                                            {
                                                                if (entity.UD23 == null || entity.UD23 == "")
                                                                {
                                                                    if (entity.UD24 == null || entity.UD24 == "")
                                                                    {
                                                                        if (entity.UD25 == null || entity.UD25 == "")
                                                                        {
                                                                            if (entity.UD26 == null || entity.UD26 == "")
                                                                            {
                                                                                if (entity.UD27 == null || entity.UD27 == "")
                                                                                {
                                                                                    if (entity.UD28 == null || entity.UD28 == "")
                                                                                    {
                                                                                        if (entity.UD29 == null || entity.UD29 == "")
                                                                                        {
                                                                                            if (entity.UD30 == null || entity.UD30 == "")
                                                                                            {
                                                                                                if (entity.UD31 == null)
                                                                                                {
                                                                                                    if (entity.UD32 == null)
                                                                                                    {
                                                                                                        if (entity.UD33 == null)
                                                                                                        {
                                                                                                            if (entity.UD34 == null)
                                                                                                            {
                                                                                                                if (entity.UD35 == null)
                                                                                                                {
                                                                                                                    if (entity.UD36 == null)
                                                                                                                    {
                                                                                                                        if (entity.UD37 == null)
                                                                                                                        {
                                                                                                                            if (entity.UD38 == null)
                                                                                                                            {
                                                                                                                                if (entity.UD39 == null)
                                                                                                                                {
                                                                                                                                    if (entity.UD40 == null)
                                                                                                                                    {
                                                                                                                                        if (entity.UD41 == null)
                                                                                                                                        {
                                                                                                                                            if (entity.UD42 == null)
                                                                                                                                            {
                                                                                                                                                if (entity.UD43 == null)
                                                                                                                                                {
                                                                                                                                                    if (entity.UD44 == null)
                                                                                                                                                    {
                                                                                                                                                        if (entity.UD45 == null)
                                                                                                                                                        {
                                                                                                                                                            if (entity.UD46 == null)
                                                                                                                                                            {
                                                                                                                                                                if (entity.UD47 == null)
                                                                                                                                                                {
                                                                                                                                                                    if (entity.UD48 == null)
                                                                                                                                                                    {
                                                                                                                                                                        if (entity.UD49 == null)
                                                                                                                                                                        {
                                                                                                                                                                            if (entity.UD50 == null)
                                                                                                                                                                            {
                                                                                                                                                                                return 0;
                                                                                                                                                                            }
                                                                                                                                                                        }
                                                                                                                                                                    }
                                                                                                                                                                }
                                                                                                                                                            }
                                                                                                                                                        }
                                                                                                                                                    }
                                                                                                                                                }
                                                                                                                                            }
                                                                                                                                        }
                                                                                                                                    }
                                                                                                                                }
                                                                                                                            }
                                                                                                                        }
                                                                                                                    }
                                                                                                                }
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (entity.UD11 == null || entity.UD11 == "")
            {
                entity.UD11 = "";
            }
            if (entity.UD12 == null || entity.UD12 == "")
            {
                entity.UD12 = "";
            }
            if (entity.UD13 == null || entity.UD13 == "")
            {
                entity.UD13 = "";
            }
            if (entity.UD14 == null || entity.UD14 == "")
            {
                entity.UD14 = "";
            }
            if (entity.UD15 == null || entity.UD15 == "")
            {
                entity.UD15 = "";
            }
            if (entity.UD16 == null || entity.UD16 == "")
            {
                entity.UD16 = "";
            }
            if (entity.UD17 == null || entity.UD17 == "")
            {
                entity.UD17 = "";
            }
            if (entity.UD18 == null || entity.UD18 == "")
            {
                entity.UD18 = "";
            }
            if (entity.UD19 == null || entity.UD19 == "")
            {
                entity.UD19 = "";
            }
            if (entity.UD20 == null || entity.UD20 == "")
            {
                entity.UD20 = "";
            }
            if (entity.UD21 == null || entity.UD21 == "")
            {
                entity.UD21 = "";
            }
            if (entity.UD22 == null || entity.UD22 == "")
            {
                entity.UD22 = "";
            }
            if (entity.UD23 == null || entity.UD23 == "")
            {
                entity.UD23 = "";
            }
            if (entity.UD24 == null || entity.UD24 == "")
            {
                entity.UD24 = "";
            }
            if (entity.UD25 == null || entity.UD25 == "")
            {
                entity.UD25 = "";
            }
            if (entity.UD26 == null || entity.UD26 == "")
            {
                entity.UD26 = "";
            }
            if (entity.UD27 == null || entity.UD27 == "")
            {
                entity.UD27 = "";
            }
            if (entity.UD28 == null || entity.UD28 == "")
            {
                entity.UD28 = "";
            }
            if (entity.UD29 == null || entity.UD29 == "")
            {
                entity.UD29 = "";
            }
            if (entity.UD30 == null || entity.UD30 == "")
            {
                entity.UD30 = "";
            }
            return dbContext.Insert(entity, dbContext.Transaction);
        }
        public override int BatchInsert(List<TB_Bas_BType_UserDefine_Entity> entity)
        {
            var list = entity.AsEnumerable();
            dbContext.Insert(list, dbContext.Transaction);
            return 0;
        }
        public override bool Update(TB_Bas_BType_UserDefine_Entity entity)
        {
            IFieldPredicate pg;
            if (entity.UD1 == 0 && entity.UD2 == 0 && entity.UD3 == 0 && entity.UD4 == 0 && entity.UD5 == 0 && entity.UD6 == 0 && entity.UD7 == 0 && entity.UD8 == 0 && entity.UD9 == 0 && entity.UD10 == 0)
            {
                if (entity.UD11 == null || entity.UD11 == "")
                {
                    if (entity.UD12 == null || entity.UD12 == "")
                    {
                        if (entity.UD13 == null || entity.UD13 == "")
                        {
                            if (entity.UD14 == null || entity.UD14 == "")
                            {
                                if (entity.UD15 == null || entity.UD15 == "")
                                {
                                    if (entity.UD16 == null || entity.UD16 == "")
                                    {
                                        if (entity.UD17 == null || entity.UD17 == "")
                                        {
                                            if (entity.UD18 == null || entity.UD18 == "")
                                            {
                                                if (entity.UD19 == null || entity.UD19 == "")
                                                {
                                                    if (entity.UD20 == null || entity.UD20 == "")
                                                    {
                                                        if (entity.UD21 == null || entity.UD21 == "")
                                                        {
                                                            if (entity.UD22 == null || entity.UD22 == "")
                                                            {
                                                                if (entity.UD23 == null || entity.UD23 == "")
                                                                {
                                                                    if (entity.UD24 == null || entity.UD24 == "")
                                                                    {
                                                                        if (entity.UD25 == null || entity.UD25 == "")
                                                                        {
                                                                            if (entity.UD26 == null || entity.UD26 == "")
                                                                            {
                                                                                if (entity.UD27 == null || entity.UD27 == "")
                                                                                {
                                                                                    if (entity.UD28 == null || entity.UD28 == "")
                                                                                    {
                                                                                        if (entity.UD29 == null || entity.UD29 == "")
                                                                                        {
                                                                                            if (entity.UD30 == null || entity.UD30 == "")
                                                                                            {
                                                                                                if (entity.UD31 == null)
                                                                                                {
                                                                                                    if (entity.UD32 == null)
                                                                                                    {
                                                                                                        if (entity.UD33 == null)
                                                                                                        {
                                                                                                            if (entity.UD34 == null)
                                                                                                            {
                                                                                                                if (entity.UD35 == null)
                                                                                                                {
                                                                                                                    if (entity.UD36 == null)
                                                                                                                    {
                                                                                                                        if (entity.UD37 == null)
                                                                                                                        {
                                                                                                                            if (entity.UD38 == null)
                                                                                                                            {
                                                                                                                                if (entity.UD39 == null)
                                                                                                                                {
                                                                                                                                    if (entity.UD40 == null)
                                                                                                                                    {
                                                                                                                                        if (entity.UD41 == null)
                                                                                                                                        {
                                                                                                                                            if (entity.UD42 == null)
                                                                                                                                            {
                                                                                                                                                if (entity.UD43 == null)
                                                                                                                                                {
                                                                                                                                                    if (entity.UD44 == null)
                                                                                                                                                    {
                                                                                                                                                        if (entity.UD45 == null)
                                                                                                                                                        {
                                                                                                                                                            if (entity.UD46 == null)
                                                                                                                                                            {
                                                                                                                                                                if (entity.UD47 == null)
                                                                                                                                                                {
                                                                                                                                                                    if (entity.UD48 == null)
                                                                                                                                                                    {
                                                                                                                                                                        if (entity.UD49 == null)
                                                                                                                                                                        {
                                                                                                                                                                            if (entity.UD50 == null)
                                                                                                                                                                            {
                                                                                                                                                                                SqlDbParameters para = new SqlDbParameters();
                                                                                                                                                                                para.Add("@bid", entity.BID); dbContext.Execute("delete Bas_Btype_UserDefine where BID=@bid", para, dbContext.Transaction);
                                                                                                                                                                                return true;
                                                                                                                                                                            }
                                                                                                                                                                        }
                                                                                                                                                                    }
                                                                                                                                                                }
                                                                                                                                                            }
                                                                                                                                                        }
                                                                                                                                                    }
                                                                                                                                                }
                                                                                                                                            }
                                                                                                                                        }
                                                                                                                                    }
                                                                                                                                }
                                                                                                                            }
                                                                                                                        }
                                                                                                                    }
                                                                                                                }
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (entity.UD11 == null || entity.UD11 == "")
            {
                entity.UD11 = "";
            }
            if (entity.UD12 == null || entity.UD12 == "")
            {
                entity.UD12 = "";
            }
            if (entity.UD13 == null || entity.UD13 == "")
            {
                entity.UD13 = "";
            }
            if (entity.UD14 == null || entity.UD14 == "")
            {
                entity.UD14 = "";
            }
            if (entity.UD15 == null || entity.UD15 == "")
            {
                entity.UD15 = "";
            }
            if (entity.UD16 == null || entity.UD16 == "")
            {
                entity.UD16 = "";
            }
            if (entity.UD17 == null || entity.UD17 == "")
            {
                entity.UD17 = "";
            }
            if (entity.UD18 == null || entity.UD18 == "")
            {
                entity.UD18 = "";
            }
            if (entity.UD19 == null || entity.UD19 == "")
            {
                entity.UD19 = "";
            }
            if (entity.UD20 == null || entity.UD20 == "")
            {
                entity.UD20 = "";
            }
            if (entity.UD21 == null || entity.UD21 == "")
            {
                entity.UD21 = "";
            }
            if (entity.UD22 == null || entity.UD22 == "")
            {
                entity.UD22 = "";
            }
            if (entity.UD23 == null || entity.UD23 == "")
            {
                entity.UD23 = "";
            }
            if (entity.UD24 == null || entity.UD24 == "")
            {
                entity.UD24 = "";
            }
            if (entity.UD25 == null || entity.UD25 == "")
            {
                entity.UD25 = "";
            }
            if (entity.UD26 == null || entity.UD26 == "")
            {
                entity.UD26 = "";
            }
            if (entity.UD27 == null || entity.UD27 == "")
            {
                entity.UD27 = "";
            }
            if (entity.UD28 == null || entity.UD28 == "")
            {
                entity.UD28 = "";
            }
            if (entity.UD29 == null || entity.UD29 == "")
            {
                entity.UD29 = "";
            }
            if (entity.UD30 == null || entity.UD30 == "")
            {
                entity.UD30 = "";
            }
            pg = Predicates.Field<TB_Bas_BType_UserDefine_Entity>(f => f.BID, Operator.Eq, entity.BID);
            return dbContext.Update(entity, dbContext.Transaction, pg);
        }
    }
}
