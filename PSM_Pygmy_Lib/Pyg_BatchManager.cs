/*
 * Keeps the shared list of batches and guards it with one lock for additions, removals and
 * flushes. Removal is deferred: RemoveBatch only queues a batch, and CleanUp later removes and
 * disposes everything queued, logging a debug warning when a batch still holds primitives. Two
 * static indices flip between 0 and 1 and are shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PSM_Pygmy_Lib
{
    public class Pyg_BatchManager : IDisposable
    {
        //draw index should ALWAYS be equal or one ahead of the queue index
        public static int miDrawIdx = 0;
        public static int miQueueIdx = 0;
        /// <summary>
        /// Number of per-batch primitive counters that CleanUp checks before disposal.
        /// </summary>
        public static int miThreadDataCount = Pyg_ConfigLib.miNumDataBuffers;

        //mutex to prevent simultaneous access
        //use two objects for safety of access
        private Object mpoBatchMgrMutex_MainList;
        /// <summary>
        /// Separate locks let a batch be queued for removal while a flush holds the main-list lock.
        /// </summary>
        private Object mpoBatchMgrMutex_DestroyList;

        //Batches List
        public List<Pyg_BatchBase> mpBatchList;
        public List<Pyg_BatchBase> mpBatchDestroyList;

        public Pyg_BatchManager()
        {
            mpBatchList = new List<Pyg_BatchBase>();
            mpBatchDestroyList = new List<Pyg_BatchBase>();

            mpoBatchMgrMutex_MainList = new Object();
            mpoBatchMgrMutex_DestroyList = new Object();
        }

        public void Init()
        {
        }

        public void ResetBatchQueueAndDrawData()
        {
            miDrawIdx = 0;
            miQueueIdx = 0;
        }

        public void SwitchAllDrawData()
        {
            // Wraps at 2, so the index cycles 0, 1, 0, 1.
            ++miDrawIdx;
            if (miDrawIdx >= 2)
                miDrawIdx = 0;
        }

        public void SwitchAllQueueData()
        {
            ++miQueueIdx;
            if (miQueueIdx >= 2)
                miQueueIdx = 0;
        }
        
        public void Add(Pyg_BatchBase pBatch)
        {
            bool bLockTaken = false;
            try
            {
                // Releases the lock only if Enter actually took it, even when an exception occurs.
                Monitor.Enter(mpoBatchMgrMutex_MainList, ref bLockTaken);
                mpBatchList.Add(pBatch);
            }
            finally
            {
                if (bLockTaken) System.Threading.Monitor.Exit(mpoBatchMgrMutex_MainList);
            }
        }

        public void RemoveBatch(Pyg_BatchBase pBatch)
        {
            // Only batches already in the main list are queued; this membership check itself runs
            // outside the main-list lock.
            bool bContainsBatch = mpBatchList.Contains(pBatch);
            if (bContainsBatch == true)
            {
                bool bLockTaken = false;
                try
                {
                    Monitor.Enter(mpoBatchMgrMutex_DestroyList, ref bLockTaken);
                    mpBatchDestroyList.Add(pBatch);
                }
                finally
                {
                    if (bLockTaken) System.Threading.Monitor.Exit(mpoBatchMgrMutex_DestroyList);
                }
            }
        }

        /// <summary>
        /// Takes the destroy-list lock, then the main-list lock, one after the other and never
        /// nested.
        /// </summary>
        public void CleanUp()
        {
            //get list of things to be removed
            List<Pyg_BatchBase> pRemoveList = new List<Pyg_BatchBase>();
            lock (mpoBatchMgrMutex_DestroyList)
            {
                foreach (Pyg_BatchBase pB in mpBatchDestroyList)
                {
                    bool bHasLeftOverQueue = false;
                    for (int i = 0; i < miThreadDataCount; ++i)
                    {
                        // Any non-zero counter in any slot counts as leftover work.
                        if (pB.miCurrentPrimativeCount[i] != 0)
                            bHasLeftOverQueue = true;
                    }

                    if (bHasLeftOverQueue == false)
                        pRemoveList.Add(pB);
                    else
                    {
                        string msg = "WARNING: Disposing of Batch with un-rendered primatives! Count: ";
                        for (int i = 0; i < miThreadDataCount; ++i)
                        {
                            msg += " " + pB.miCurrentPrimativeCount[i];
                        }
                        if (Pyg_Debug.mbDebug_BatchText == true)
                            Console.WriteLine(msg);
                        // A batch with leftover primitives is still removed; the check only
                        // decides whether a warning is logged.
                        pRemoveList.Add(pB);
                    }
                }
                //remove them from the destroy list
                foreach (Pyg_BatchBase pB in pRemoveList)
                {
                    // Removal happens after the loop because changing a list while enumerating it
                    // with foreach throws.
                    mpBatchDestroyList.Remove(pB);
                }
            }

            //remove the batches from the main list and destroy them
            lock (mpoBatchMgrMutex_MainList)
            {
                // Disposed under the main-list lock, so no flush can be using the batch at that
                // moment.
                foreach (Pyg_BatchBase pB in pRemoveList)
                {
                    mpBatchList.Remove(pB);
                    pB.Dispose();
                }
            }

            //cleanup
            pRemoveList.Clear();
        }

        /// <summary>
        /// Disposes every batch in both lists and nulls them; no lock is taken here.
        /// </summary>
        public void Dispose()
        {
            if (mpBatchList != null)
            {
                foreach (Pyg_BatchBase pB in mpBatchList)
                {
                    pB.Dispose();
                }
                mpBatchList.Clear();
                mpBatchList = null;
            }

            if (mpBatchDestroyList != null)
            {
                foreach (Pyg_BatchBase pB in mpBatchDestroyList)
                {
                    pB.Dispose();
                }
                mpBatchDestroyList.Clear();
                mpBatchDestroyList = null;
            }
        }

        public void FlushAllUpdateAndRender()
        {
            if (mpBatchList != null)
            {
                // Holding the main-list lock keeps Add and CleanUp from changing the list while it
                // is enumerated.
                lock (mpoBatchMgrMutex_MainList)
                {
                    foreach (Pyg_BatchBase pB in mpBatchList)
                    {
                        pB.FlushUpdateAndRender();
                    }
                }
            }
        }
    }
}
