/*
 * Runs queued Task<T> items with at most MaxThreadCount of them active at once. One background
 * worker takes a semaphore slot, dequeues an item, starts it if it is unstarted, and attaches a
 * continuation that gives the slot back and calls the shared completion callback. The worker ends
 * when it finds the queue empty or when its cancellation token fires. Suspend, Cancel and the
 * optional timeout all act through that token. Continue, Start, or QueueTask with AutoRunWorker,
 * then starts a fresh worker that reuses the kept semaphore.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TaskScheduler
{
    public class AsyncTaskScheduler<T>
    {
        /// <summary>
        /// Guards taskQueue. SpinLock is a mutable struct, so this must stay a non-readonly field,
        /// or Enter and Exit would act on copies.
        /// </summary>
        SpinLock workLock;
        /// <summary>
        /// Held while checking IsWorking and starting a worker, and while clearing IsWorking after
        /// a worker ends.
        /// </summary>
        readonly object startLock = new object();
        /// <summary>
        /// Holds one slot per dispatched task that has not yet finished.
        /// </summary>
        SemaphoreSlim workSemaphore;
        /// <summary>
        /// Replaced on each start because a cancelled source cannot be reused; its token ends the
        /// current worker.
        /// </summary>
        CancellationTokenSource ctsCancel;
        readonly Queue<Task<T>> taskQueue = new Queue<Task<T>>();
        int timeoutMillisecond;
        Task worker;
        Func<Task<T>, T> callbackOnAnyTaskComplited = null;
        bool IsWorking { get; set; }
        public int MaxThreadCount { get; }
        public bool AutoRunWorker { get; }

        /// <param name="maxThreadCount">最大线程数 (默认为无穷大)</param>
        /// <param name="callbackOnAnyTaskComplited">所有Task执行完毕回调函数,入参的Task为最后一个执行完的任务(默认为null)</param>
        /// <param name="autoRunWorker">自动运行任务调度器线程(默认自动运行) 如果为false,则需要手动调用<seealso cref="Start"/>方法来运行</param>
        public AsyncTaskScheduler(
            int maxThreadCount,
            Func<Task<T>, T> callbackOnAnyTaskComplited = null,
            bool autoRunWorker = true,
            int timeoutMillisecond = 0)
        {
            this.callbackOnAnyTaskComplited = callbackOnAnyTaskComplited;
            this.AutoRunWorker = autoRunWorker;
            // A non-positive count means no limit: 0 or -1 becomes int.MaxValue slots.
            this.MaxThreadCount = maxThreadCount <= 0 ? int.MaxValue : maxThreadCount;
            this.timeoutMillisecond = timeoutMillisecond <= 0 ? 0 : timeoutMillisecond;
        }

        /// <summary>
        /// 入队Task任务
        /// </summary>
        /// <param name="task"></param>
        /// <param name="callbackOnTaskComplited">当前Task执行完毕回调函数,入参的Task为当前任务</param>
        public void QueueTask(Task<T> task, Func<Task<T>, T> callbackOnTaskComplited = null)
        {
            if (task == null) return;

            // With a per-task callback, the queued item wraps the task and its callback, so the
            // limit and the all-done callback see the callback's result, not the raw task.
            if (callbackOnTaskComplited == null) EnqueueTask(task);
            else EnqueueTask(withCallback(task, callbackOnTaskComplited));

            // Without AutoRunWorker, queued items wait until Start or Continue is called.
            if (AutoRunWorker) notifyStartWork();
        }
        /// <summary>
        /// 入队Task任务
        /// </summary>
        /// <param name="tasks"></param>
        /// <param name="callbackOnTaskComplited">当前Task执行完毕回调函数,入参的Task为当前任务</param>
        public void QueueTask(IEnumerable<Task<T>> tasks, Func<Task<T>, T> callbackOnTaskComplited = null)
        {
            foreach (var task in tasks)
            {
                // Stops at the first null. For [t1, null, t2] only t1 is queued, but the worker is
                // still started.
                if (task == null) break;
                if (callbackOnTaskComplited == null) EnqueueTask(task);
                else EnqueueTask(withCallback(task, callbackOnTaskComplited));
            }
            if (AutoRunWorker) notifyStartWork();
        }
        
        Task<T> withCallback(Task<T> task, Func<Task<T>, T> callback)
        {
            // An unstarted task is run inside the queued item, so it starts when the item starts.
            if (task.Status == TaskStatus.Created) return new Task<T>(() => { task.RunSynchronously(); return callback(task); });
            // An already running task gets a continuation that runs the callback as soon as the
            // task finishes, whether or not the worker has dequeued it. Its status is not Created,
            // so the worker never starts it.
            return task.ContinueWith(callback);
        }

        /// <summary>
        /// Returns a snapshot of the items not yet handed out, or null rather than an empty array
        /// when nothing is queued.
        /// </summary>
        public Task[] GetQueueTask()
        {
            bool lockTaken = false;
            try
            {
                workLock.Enter(ref lockTaken);

                if (taskQueue.Count > 0)
                {
                    return taskQueue.ToArray();
                }
                return null;
            }
            finally
            {
                if (lockTaken) workLock.Exit();
            }
        }

        /// <summary>
        /// 启动AsyncTaskScheduler的工作线程(此方法不会阻塞当前线程)
        /// </summary>
        public void Start()
        {
            notifyStartWork();
        }

        /// <summary>
        /// 等待AsyncTaskScheduler的工作线程执行完毕
        /// </summary>
        public TaskStatus WaitTaskSchdulerComplited()
        {
            if (worker == null) return TaskStatus.Created;
            // Waits only for the dispatch loop, not for the tasks it started. A run stopped by its
            // token throws here and shows up in the returned status as Canceled; a run that
            // drained the queue gives RanToCompletion.
            try { worker.Wait(); } catch (Exception) { }
            return worker.Status;
        }

        /// <summary>
        /// 挂起(Suspend)AsyncTaskScheduler的工作线程
        /// </summary>
        public void Suspend()
        {
            // Keeps the queue, so Continue resumes with the remaining items; tasks already started
            // keep running.
            stopWorkThread(false);
        }

        /// <summary>
        /// 取消(Cancel)AsyncTaskScheduler的工作线程
        /// </summary>
        public void Cancel()
        {
            stopWorkThread(true);
        }

        void stopWorkThread(bool clearTasks)
        {
            // With no worker running this does nothing, so Cancel then leaves the queue intact.
            if (IsWorking)
            {
                ctsCancel.Cancel();
                if (clearTasks)
                {
                    bool lockTaken = false;
                    try
                    {
                        workLock.Enter(ref lockTaken);
                        this.taskQueue.Clear();
                    }
                    finally
                    {
                        if (lockTaken) workLock.Exit();
                    }
                }
            }
        }

        /// <summary>
        /// 继续启动(Continue)AsyncTaskScheduler的工作线程
        /// </summary>
        public void Continue()
        {
            notifyStartWork();
        }

        void notifyStartWork()
        {
            lock (startLock)
            {
                // While a worker runs, a call returns at once and newly queued items are left to
                // that worker.
                if (IsWorking) return;
                ctsCancel = new CancellationTokenSource();
                // A timeout stops the run like Suspend does, keeping the queue.
                if (timeoutMillisecond > 0) ctsCancel.CancelAfter(timeoutMillisecond);
                // The semaphore is created once and kept across starts, so slots still held by
                // tasks from a suspended or cancelled run are given back to it.
                if (workSemaphore == null) workSemaphore = new SemaphoreSlim(MaxThreadCount, MaxThreadCount);
                IsWorking = true;
                worker = Task.Run(workerThread, ctsCancel.Token);
                // The identity check stops an older worker's continuation from marking a newer run
                // as stopped.
                worker.ContinueWith(t => { lock (startLock) { if (worker == t) IsWorking = false; } });
            }
        }

        /// <summary>
        /// Runs for each dispatched item when it finishes, in any final state. The slot is released
        /// before the callback, so a slow or throwing callback does not hold it.
        /// </summary>
        T anyTaskComplited(Task<T> task)
        {
            workSemaphore.Release();
            if (callbackOnAnyTaskComplited != null) return callbackOnAnyTaskComplited(task);
            return default(T);
        }

        void workerThread()
        {
            this.IsWorking = true;

            try
            {
                Task<T> task = null;
                while (true)
                {
                    // With MaxThreadCount 2 and three items, the third item waits here until one
                    // of the first two finishes. Throws once the token is cancelled, which ends
                    // the run.
                    this.workSemaphore.Wait(ctsCancel.Token);
                    task = DequeueTask();
                    if (task != null)
                    {
                        if (task.Status == TaskStatus.Created) task.Start();
                        task.ContinueWith(anyTaskComplited);
                    }
                    else
                    {
                        // No task took the slot, so it is given back to the kept semaphore.
                        this.workSemaphore.Release();
                        // If items arrived after the empty dequeue, the loop carries on instead of
                        // ending.
                        if (taskQueue.Count == 0) break;
                    }
                }
            }
            finally
            {
                this.IsWorking = false;
            }
        }

        void EnqueueTask(Task<T> task)
        {
            bool lockTaken = false;
            try
            {
                workLock.Enter(ref lockTaken);
                taskQueue.Enqueue(task);
            }
            finally
            {
                if (lockTaken) workLock.Exit();
            }
        }

        Task<T> DequeueTask()
        {
            bool lockTaken = false;
            try
            {
                workLock.Enter(ref lockTaken);
                if (taskQueue.Count > 0)
                {
                    return taskQueue.Dequeue();
                }
                else return null;
            }
            finally
            {
                if (lockTaken) workLock.Exit();
            }

        }


    }

}
