/*
 * Refreshes every server in the current server view in the background. ProcessServers empties the
 * shared queue and waits for any workers still running. It then refills the queue from
 * Data.ServersCollectionView and starts TaskCount long-running workers that drain it. Access to
 * the queue is guarded by QueueLock, and Total reports how many servers are still waiting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LauncherCommon.JSON;

namespace LauncherCommon.Steam
{
    public static class QueryManager
    {
        private static readonly object QueueLock = new object();

        private static readonly Queue<Server> Queue = new Queue<Server>();

        private static readonly List<Task> ProcessTasks = new List<Task>();

        public static int Total => Queue.Count;

        private const int TaskCount = 2;

        public static void ProcessServers()
        {
            var collectionView = Data.ServersCollectionView;

            if (Queue.Count > 0)
            {
                lock (QueueLock)
                {
                    Queue.Clear();
                }
            }

            // The queue was just cleared, so unfinished workers exit after their current server.
            // Wait blocks the caller until then, so an old worker set never shares the refilled
            // queue with the new one.
            if (ProcessTasks.Count() != 0)
            {
                ProcessTasks.ForEach(t =>
                {
                    if (t.IsCompleted)
                    {
                        return;
                    }
                    LauncherLog.Logger.Log("server query queue cancelled");
                    t.Wait();
                    t.Dispose();
                });
                ProcessTasks.Clear();
                Console.WriteLine("All query tasks killed");
            }

            lock (QueueLock)
            {
                foreach (Server item in collectionView)
                {
                    Queue.Enqueue(item);
                }
            }

            for (var i = 0; i < TaskCount; i++)
            {
                ProcessTasks.Add(Task.Factory.StartNew(() =>
                    {
                        while (Queue.Count > 0)
                        {
                            Server server;
                            // Count is checked again under the lock because the other worker may
                            // have taken the last server since the loop test. Without this check,
                            // Dequeue would throw on an empty queue.
                            lock (QueueLock)
                            {
                                if (Queue.Count == 0)
                                {
                                    break;
                                }
                                server = Queue.Dequeue();
                            }
                            server.RefreshServer(false);
                            // With two workers each pausing 100 ms, at most about 20 servers are
                            // dequeued per second.
                            Thread.Sleep(100);
                        }
                    },
                    TaskCreationOptions.LongRunning));
            }
        }
    }
}
