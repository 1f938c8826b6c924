    /*
     * Maps one row of the Bas_PQSolution table through the ORM attributes. The string PQSId is the
     * primary key and Id is marked IsIgnored. The other columns link a product, a step and an item
     * with a creator, remarks and a display order.
     */
    using System.ComponentModel.DataAnnotations;

    using JalviTec.ORM;
    using TelriDor.Web.BasicConfigModules.Domain.BaseModel;

namespace TelriDor.Web.BasicConfigModules.Domain.Model.QcOption {
    [TableMapper("Bas_PQSolution", "")]
    public class TB_Bas_QcOption_Entity : AggregateRoot {
        
        #region Constructors

        /// <summary>
        /// The constructor is empty, so ints start at 0 and strings at null.
        /// </summary>
        public TB_Bas_QcOption_Entity() {
        }
        #endregion

        #region Properties
        /// <summary>
        /// ID;
        /// 
        /// </summary>
        [ColumnMapperAttribute(IsIgnored = true)]                 
        public int Id {
            // This is the only property marked IsIgnored in ColumnMapperAttribute, and this int Id
            // is not the key.
            get;
            set;
        }
        
        /// <summary>
        ///质检路线ID;
        ///
        /// </summary>
        [ColumnMapperAttribute( IsPrimaryKey = true)]                 
        public string PQSId {
            // The primary key is this string, so lookups by key need the PQSId text, not the int
            // Id.
            get;
            set;
        }
        
        /// <summary>
        ///质检路线名称;
        ///
        /// </summary>
        public string PQSComment {
            get;
            set;
        }
        
        /// <summary>
        ///商品ID;
        ///
        /// </summary>
        public int PID {
            get;
            set;
        }
        
        /// <summary>
        ///工序ID;
        ///
        /// </summary>
        public int ProcedureID {
            get;
            set;
        }
        
        /// <summary>
        ///质检项目ID;
        ///
        /// </summary>
        public int PQID {
            get;
            set;
        }
        
        /// <summary>
        ///制单人;
        ///
        /// </summary>
        public int Creater {
            get;
            set;
        }
        
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks {
            get;
            set;
        }
        
        /// <summary>
        /// 显示顺序号
        /// </summary>
        public int ShowOrder {
            get;
            set;
        }

        #endregion
    }
}
