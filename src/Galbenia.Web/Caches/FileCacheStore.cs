/*
 * Caches DataTables as one binary file per item, laid out as root\sessionID\itemID.dat. Add
 * records the table's view settings in the session and then writes the file on a background
 * thread. Get reads the file back and reapplies those settings through DataTableCache. A named
 * mutex built from the session and item IDs holds readers back while the writer thread owns it.
 * ClearAll deletes files older than 24 hours and removes session folders it has emptied; delete
 * and write failures are logged, while read failures throw.
 */
using Galbenia.Logging;
using Galbenia.Serialization.Binary;
using Galbenia.Web.Script;
using Galbenia.Web.Script.Internal;
using System;
using System.Data;
using System.IO;
using System.Threading;

namespace Galbenia.Web.Caches
{
    internal sealed class FileCacheStore : CacheStoreBase, IPagerDataSourceCacheProvider
    {
        private string cacheFilePath;

        #region 初始化
        private void DebugLog(string format, params object[] args)
        {
            if (!isDebugging)
                return;
            Log.Info(string.Format(format, args));
        }

        public FileCacheStore(string cacheFilePath, bool isDebugging)
            : base(isDebugging)
        {
            // A null or empty path falls back to data\cache under the application base directory.
            if (string.IsNullOrEmpty(cacheFilePath))
                cacheFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"data\cache");
            this.cacheFilePath = cacheFilePath;
        }
        #endregion

        #region 基本API
        public void Write(string sessionID, string itemID, DataTable table, System.Diagnostics.Stopwatch watch)
        {
            string path;
            string fileName = GetCacheFileName(sessionID, itemID, out path);

            // A session's folder exists only after its first write and is removed by Clear or
            // ClearAll, so it is created on demand.
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            // Serialize returns the number of bytes written, which is used only in the debug
            // message.
            long size = DataTableSerializer.Serialize(table, fileName);
            DebugInfo(@"写表到缓存：记录数 {0}，费时 {1}，大小 {2:n0}，文件 {3}", table.Rows.Count, watch.Elapsed, size, fileName);
        }
        public DataTable Read(string sessionID, string itemID, System.Diagnostics.Stopwatch watch)
        {
            string fileName = GetCacheFileName(sessionID, itemID);

            bool createNew;
            // If the mutex already existed, the reader takes ownership and releases it at once,
            // which blocks until a writer thread holding it has finished the file. If this call
            // created the mutex, no other handle was open, so no writer held it.
            using (Mutex writeLocker = new Mutex(false, GetMutexName(sessionID, itemID), out createNew))
            {
                if (!createNew)
                {
                    try
                    {
                        // When a previous owner ended without releasing, WaitOne throws
                        // AbandonedMutexException but still grants ownership, so the release below
                        // remains valid.
                        writeLocker.WaitOne();
                    }
                    catch (AbandonedMutexException)
                    {
                        //ignore
                    }
                    writeLocker.ReleaseMutex();
                }
            }

            if (File.Exists(fileName))
            {
                DataTable table;
                int size;
                try
                {
                    table = DataTableSerializer.Deserialize(fileName, out size);
                }
                catch (Exception exc)
                {
                    throw new ScriptException(string.Format("读取缓存文件“{0}”失败，{1}", fileName, exc.Message), exc);
                }
                // Reapplies the session's stored sort and filter for this item, so this step
                // relies on the request's HttpContext.
                DataTableCache.DealCacheTable(table, itemID);
                DebugInfo(@"从缓存读表：记录数 {0}，费时 {1}，大小 {2:n0}，文件 {3}", table.Rows.Count, watch.Elapsed, size, fileName);
                return table;
            }
            else
            {
                DebugWarn(@"缓存文件不存在：{0}", fileName);
                // A file that was never written, was removed by Remove or was aged out by ClearAll
                // gives null rather than an exception.
                return null;
            }
        }
        public void Remove(string sessionID, string itemID)
        {
            string fileName = GetCacheFileName(sessionID, itemID);
            if (File.Exists(fileName))
            {
                try
                {
                    File.Delete(fileName);
                    DebugInfo(@"删除了缓存文件：{0}", fileName);
                }
                catch (Exception exc)
                {
                    // A failed delete is logged and swallowed, so Remove never passes an exception
                    // to its caller.
                    Log.Fatal(string.Format(@"删除缓存文件“{0}”失败", fileName), exc);
                }
            }
        }
        public void Clear(string sessionID)
        {
            string path = GetSessionCacheFilePath(sessionID);
            // Removes the whole session folder recursively, together with every cached item in it.
            DeleteDir(path);
        }
        public bool Exists(string sessionID, string itemID)
        {
            return File.Exists(GetCacheFileName(sessionID, itemID));
        }
        #endregion

        #region 定期处理
        /// <summary>
        /// 定期处理：文件修改时间大于24小时的文件会被清空
        /// </summary>
        public void ClearAll()
        {
            if (!Directory.Exists(cacheFilePath))
                return;

            // Only the direct subfolders, one per session, are checked; files lying directly in
            // the root are left alone.
            foreach (string dir in Directory.GetDirectories(cacheFilePath, "*", SearchOption.TopDirectoryOnly))
            {
                CheckClear(dir);
            }
        }

        private void CheckClear(string sessionDir)
        {
            if (!Directory.Exists(sessionDir))
                return;

            string[] fns = Directory.GetFiles(sessionDir, "*.dat", SearchOption.TopDirectoryOnly);

            int count = 0;
            foreach (string fileName in fns)
            {
                // Age is measured from the local last-write time, and a file written exactly 24
                // hours ago already qualifies.
                if ((DateTime.Now - File.GetLastWriteTime(fileName)).TotalHours >= 24)
                {
                    try
                    {
                        File.Delete(fileName);
                        count++;
                    }
                    catch (Exception exc)
                    {
                        Log.Fatal(string.Format(@"删除缓存文件“{0}”失败", fileName), exc);
                    }
                }
            }
            // With 3 files of which 2 are old, count is 2 and the folder stays; a folder with no
            // .dat files gives 0 == 0 and is deleted recursively, along with any other files in
            // it.
            if (fns.Length == count)
                DeleteDir(sessionDir);
        }

        private void DeleteDir(string path)
        {
            if (Directory.Exists(path))
            {
                try
                {
                    Directory.Delete(path, true);
                    DebugInfo(@"删除了缓存目录：{0}", path);
                }
                catch (Exception exc)
                {
                    Log.Fatal(string.Format(@"删除缓存目录“{0}”失败", path), exc);
                }
            }
        }
        #endregion

        private string GetCacheFileName(string sessionID, string itemID)
        {
            string path;
            return GetCacheFileName(sessionID, itemID, out path);
        }
        private string GetCacheFileName(string sessionID, string itemID, out string path)
        {
            path = GetSessionCacheFilePath(sessionID);
            return Path.Combine(path, itemID + ".dat");
        }
        private string GetSessionCacheFilePath(string sessionID)
        {
            return Path.Combine(cacheFilePath, sessionID);
        }

        #region IDataStoreProvider 成员
        public DataStoreType StoreType()
        {
            return DataStoreType.Files;
        }
        public void Add(string userIdentifier, string itemID, object data)
        {
            DataTable table = data as DataTable;
            // InitCacheInfo keys the session entry by table name, while Read looks it up by item
            // ID, so the two must be equal.
            table.TableName = itemID; //注意：表名需要与缓存ID相同
            // This runs on the request thread, because HttpContext.Current is not available on the
            // new writer thread.
            DataTableCache.InitCacheInfo(table);
            var info = new DataTableCacheInfo();
            info.TableReference = new WeakReference(table);
            // A background thread lets Add return without waiting for serialization and does not
            // keep the process alive at shutdown.
            Thread thread = new Thread(new ParameterizedThreadStart(Thread_WriteDataTable));
            thread.IsBackground = true;
            ThreadStartParam param = new ThreadStartParam();
            param.Info = info;
            param.SessionID = userIdentifier;
            param.ItemID = itemID;
            param.Table = table;
            thread.Start(param);
        }

        private void Thread_WriteDataTable(object state)
        {
            ThreadStartParam param = (ThreadStartParam)state;
            string sessionID = param.SessionID;
            string itemID = param.ItemID;

            Mutex writeLocker = null;

            try
            {
                var watch = System.Diagnostics.Stopwatch.StartNew();
                // First waits for any writer that already holds this item's mutex to finish, then
                // takes the mutex itself.
                WaitWriteEnd(@"写缓存时", sessionID, itemID, watch);

                string mutexName = GetMutexName(sessionID, itemID);
                // Holding the named mutex makes later readers and writers of the same item wait
                // in WaitWriteEnd until the file is fully written.
                writeLocker = new Mutex(false, mutexName);
                try
                {
                    writeLocker.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                    //ignore
                }
                Write(sessionID, itemID, param.Table, watch);
            }
            catch (Exception exc)
            {
                Log.Fatal(string.Format(@"写表到缓存“{0}”失败", DataTableCache.FormatCacheID(sessionID, itemID)), exc);
            }
            finally
            {
                // Clearing the reference lets the table be collected once the request no longer
                // holds it.
                param.Table = null;
                if (writeLocker != null)
                {
                    writeLocker.ReleaseMutex();
                    writeLocker.Close();
                }
            }
        }
        /// <summary>
        /// Returns true after waiting when the mutex already existed and false when this call
        /// created it; the handle is disposed in both cases, so nothing stays owned.
        /// </summary>
        private bool WaitWriteEnd(string state, string sessionID, string itemID, System.Diagnostics.Stopwatch watch)
        {
            string mutexName = GetMutexName(sessionID, itemID);
            bool createNew;
            Mutex writeLocker = new Mutex(false, mutexName, out createNew);

            using (writeLocker)
            {
                if (!createNew)
                {
                    try
                    {
                        writeLocker.WaitOne();
                    }
                    catch (AbandonedMutexException)
                    {
                        //ignore
                    }
                    writeLocker.ReleaseMutex();
                    DebugLog(@"{0}等待缓存写完成：费时 {1:n0}毫秒，SessionID {2}，ItemID {3}", state, watch.ElapsedMilliseconds, sessionID, itemID);
                    return true;
                }
            }
            return false;
        }

        private string GetMutexName(string sessionID, string itemID)
        {
            string name = sessionID + "_" + itemID;
            // Names longer than 260 characters are cut to their first 260, so items whose combined
            // names share that prefix share one mutex.
            if (name.Length > 260)
                return name.Substring(0, 260);
            return name;
        }

        public object Get(string userIdentifier, string itemID)
        {
            // The stopwatch starts before the mutex wait, so the logged time covers both the wait
            // and the deserialization.
            var watch = System.Diagnostics.Stopwatch.StartNew();
            DataTable result = Read(userIdentifier, itemID, watch);
            return result;
        }

        /// <summary>
        /// Carries the write arguments to the thread, because ParameterizedThreadStart accepts only
        /// a single object.
        /// </summary>
        private sealed class ThreadStartParam
        {
            public string SessionID;
            public string ItemID;
            public DataTableCacheInfo Info;
            public DataTable Table;
        }
        #endregion
    }
}
