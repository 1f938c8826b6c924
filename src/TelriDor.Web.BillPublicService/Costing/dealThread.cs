/*
 * Runs one costing pass on a static background thread and reports progress to callers that poll
 * Start. Start copies the input flags into static fields and returns 0 when no run is requested.
 * It starts the thread only when progress is 0 and the thread is Unstarted. Once progress reaches
 * 100, it resets everything and returns 100. All state is static and shared by every caller
 * without locking. In this file progress is set to 100 only in showProgress's catch.
 */
using System;
using System.Linq;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using Galbenia.Dependency;
using TelriDor.Web.Models;
using TelriDor.Web.Logger;
using System.Threading;

namespace TelriDor.Web.BillPublicService.Costing
{
    public static class dealThread
    {
        /// <summary>
        /// This is created once when the type initializes. A .NET Thread can be started only once,
        /// so Start later drops it and builds a fresh one for the next run.
        /// </summary>
        public static Thread dealGrogress = new Thread(obj => { showProgress(obj); });
        public static int _costingProgress = 0;
        public static string _dealState = "";
        public static string _newGUID = Guid.NewGuid().ToString();
        public static CostingInput CostParams=null;

       public static string _connectionString=string.Empty;
        public static int _ifautofreeze;
        public static int _ifautomonthproc;
        public static int _computemode;
        public static int _workperiod;
        public static string _billdate;
     

        static dealThread()
        {
            // A background thread does not keep the process alive, so shutdown does not wait for
            // an unfinished costing pass.
            dealGrogress.Priority = ThreadPriority.Highest;
            dealGrogress.IsBackground = true;
        }

        public static int Start(CostingInput input)
        {
            // These copies are refreshed on every call, even when no run is started.
            _ifautofreeze = input.IfAutoFreeze ;
            _ifautomonthproc = input.IfAutoMonthProc ;
            _computemode = input.ComputeMode ;
            _workperiod = input.WorkPeriod;
            _billdate = input.BillDate  ;

            // A positive CostingProgress on the input turns IfStart on. For example, a poll with
            // CostingProgress 1 and IfStart 0 goes on as a running request.
            if (input.CostingProgress > 0)
            {
                if (input.IfStart == 0)
                {
                    input.IfStart = 1;
                }
            }
            //成本重算标记为0
            if (input.IfStart == 0)
            {
                // When no run is requested, the GUID is cleared and 0 is returned without touching
                // the thread or progress.
                _newGUID = "";
                return 0;
            }


            // The thread is null after a finished run, and this clears progress, GUID and
            // connection string before a new one is prepared.
            if (dealGrogress == null)
            {
                _costingProgress = 0;
                _newGUID = "";
                _connectionString = string.Empty;
            }
            if (_costingProgress == 0)
            {
                if (dealGrogress != null)
                {//线程是否启动过
                    // IsAlive is false both before Start and after the body ends, so ThreadState
                    // is checked below to tell the two apart.
                    if (!dealGrogress.IsAlive)
                    {
                        CostParams = input;
                        if (dealGrogress.ThreadState.ToString().Contains("Unstarted"))
                        {
                            // The input is passed as the thread's argument, and progress becomes 1
                            // so later polls skip this block while the run is active.
                            dealGrogress.Start(input);
                            _costingProgress = 1;
                            _newGUID = Guid.NewGuid().ToString();
                            _connectionString = input.connectionString;
                        }
                        else if (dealGrogress.ThreadState.ToString().Contains("Stopped"))
                        {
                            _costingProgress = 0;
                            // A stopped thread is dropped and this call returns 0. The next call
                            // finds it null and builds a new Thread.
                            dealGrogress = null;
                        }
                    }
                }
                else
                {
                    //如果IfStart==1【且不是新的线程】，则重新生成GUID。否则说明是新的成本重算，不产生新的GUID，以保证前端判断成本重算
                    //是否开始的逻辑在没有结束时不会出错。
                    if (input.IfStart == 1 )
                    {
                        // An existing GUID is kept, so only the first preparation after a reset
                        // creates one.
                        if (_newGUID == string.Empty)
                        {
                            _newGUID = Guid.NewGuid().ToString();
                            _connectionString = input.connectionString;
                        }

                        // This thread is not started here. Trace: a call that finds it Stopped
                        // nulls it and returns 0, the next call builds it and returns 0, and the
                        // call after that finds it Unstarted, starts it and returns 1.
                        dealGrogress = new Thread(obj => { showProgress(obj); });
                    }

                }
            }

            //成本重算完毕
            if (_costingProgress == 100)
            {
                // Progress 100 is reported once. State goes back to 0, the thread and CostParams
                // are dropped, and the caller's input gets IfStart 0.
                _costingProgress = 0;
                if (dealGrogress != null)
                {
                    CostParams = null;
                    dealGrogress = null;
                }
               
                input.IfStart= 0;
                return 100;
            }

            // While a run is active this is 1, and it is 0 when nothing could be started.
            return _costingProgress;
        }

        /// <summary>
        /// Runs on the worker thread. An exception thrown from Compute is logged and ends the run
        /// with progress 100, so the next Start can begin a new one.
        /// </summary>
        public static void showProgress(object costingInput)
        {
            //成本计算
            
            try
            {
                // The cast needs a CostingInput, which Start supplies. A normal return from
                // Compute leaves _costingProgress unchanged in this method.
                IocInstance.Resolve<ICostingCompute>().Compute((CostingInput)costingInput);
            }
            catch (Exception ex)
            {
                IocInstance.Log.Error(ex);
                _costingProgress = 100;
            }
        }
    }
}
