/*
 * Item record as an aggregate root, keyed by an int PQID. It holds codes and names, three int
 * sourcing flags and a norm text. It also holds tree placement through string TypeID and Parid
 * plus Level, Sonnum and Soncount counters. Every member is an auto-property with no defaults or
 * checks.
 */
using JalviTec.ORM;
using TelriDor.Web.BasicConfigModules.Domain.BaseModel;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;

namespace TelriDor.Web.BasicConfigModules.Domain.Model.QcItem 
{
    public class TB_Bas_QcItem_Entity : AggregateRoot
    {
        public int PQID { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }
        
        public string Name { get; set; }
        
        public string PyCode { get; set; }
        
        public string Comment { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// IsBuy, IsSelfMade and IsSubcontract are non-nullable ints here, while BatchModifyEntity
        /// carries them as int?, so a null from there needs a chosen value before it is stored
        /// here.
        /// </summary>
        public int IsBuy { get; set; }

        public int IsSelfMade { get; set; }

        public int IsSubcontract { get; set; }
        public string PQNorm { get; set; }

        /// <summary>
        /// TypeID and Parid are strings while PQID is an int, so tree lookups and key lookups use
        /// different types.
        /// </summary>
        public string TypeID { get; set; }
        
        /// <summary>
        /// 父分类ID;
        /// 
        /// </summary>
        public string Parid {
            get;
            set;
        }
        
        /// <summary>
        /// Level;
        /// 
        /// </summary>
        public int Level {
            get;
            set;
        }
        
        /// <summary>
        /// Sonnum;
        /// 
        /// </summary>
        public int Sonnum {
            get;
            set;
        }
        
        /// <summary>
        /// Soncount;
        /// 
        /// </summary>
        public int Soncount {
            // Sonnum and Soncount are stored counters, and neither is recalculated here when
            // children change.
            get;
            set;
        }
        
        /// <summary>
        /// 删除标志;
        /// 
        /// </summary>
        public bool Deleted {
            get;
            set;
        }

        public CustomValueEntity CustomData {
            get;
            set;
        }

        /// <summary>
        /// 记录在视景中锁定的数据，比如某个数据存在视景中，无法删除
        /// </summary>
        public string BaseGuid {
            get; set;
        }

        /// <summary>
        /// 图片随机数
        /// </summary>
        public int Imgrandom {
            get; set;
        }

        public int ShowOrder { get; set; }

        public int ImportType
        {
            get; set;
        }
    }
}
