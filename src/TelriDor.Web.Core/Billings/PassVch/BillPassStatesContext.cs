using System.Collections.Generic;

namespace TelriDor.Web.Core.Billings.PassVch
{
    /// <summary>
    /// 过账上下文
    /// </summary>
    public class BillPassStatesContext
    {
        /// <summary>
        /// States
        /// </summary>
        public IList<BillPassStates> States
        {
            // Returns the live list, so callers can change it; a later Initialize clears and
            // refills that same instance.
            get
            {
                return existsStates;
            }
        }

        /// <summary>
        /// 当前阶段
        /// </summary>
        public BillPassStates Stating { get { return stating; } set { stating = value; } }

        //存在的状态
        private BillPassStates stating;
        private IList<BillPassStates> existsStates = new List<BillPassStates>();


        /// <summary>
        /// constructor
        /// </summary>
        public BillPassStatesContext()
        {
            this.existsStates = new List<BillPassStates>();
        }

        /// <summary>
        /// 初始化可用状态
        /// </summary>
        /// <param name="states"></param>
        public BillPassStatesContext Initialize(params BillPassStates[] states)
        {
            this.existsStates.Clear();
            // Resetting to None means a context that has been initialized again starts with no
            // stage running.
            this.stating = BillPassStates.None;

            foreach (var state in states)
            {
                this.existsStates.Add(state);
            }
            return this;
        }


        /// <summary>
        /// 启动状态机
        /// </summary>
        /// <param name="stating"></param>
        public void Runing(BillPassStates stating)
        {
            // Sets the private field that backs the public Stating property.
            this.stating = stating;
        }
    }
}
