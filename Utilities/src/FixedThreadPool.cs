/*
 * Runs queued actions on a fixed set of long-running worker tasks that all drain one bounded
 * BlockingCollection. Producers call EnqueueTask, then call Complete once nothing more will be
 * added, then call WaitAll. Calling WaitAll without Complete blocks forever, because the workers
 * keep waiting for items.
 */
using System.Collections.Concurrent;
using System.Diagnostics;

public class FixedThreadPool
{
    private readonly BlockingCollection<TaskWrapper> taskQueue;
    private readonly List<Task> workers = new();
    public int poolSize;
    public FixedThreadPool(int threadCount)
    {
        poolSize = threadCount * 3;
        // The capacity is twice the worker count; for example, 4 workers allow 8 waiting items,
        // after which EnqueueTask blocks until a worker takes one.
        taskQueue = new BlockingCollection<TaskWrapper>(threadCount * 2);
        
        for (int i = 0; i < threadCount; i++)
        {
            int index = i;
            var worker = Task.Factory.StartNew(() =>
            {
                Thread.CurrentThread.Name = index.ToString();
                Console.WriteLine($"Task <{Thread.CurrentThread.ManagedThreadId}> Begin!");
                foreach (var task in taskQueue.GetConsumingEnumerable())
                {
                    try
                    {
                        // An exception from one action is only logged, so the worker moves on to
                        // the next item instead of ending.
                        task.Action(task.Param);
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceWarning($"Fixed Thread Invoke Error:{ex}");
                    }
                }
                Console.WriteLine($"Task <{Thread.CurrentThread.ManagedThreadId}> Exit!");
            }, TaskCreationOptions.LongRunning);
            
            workers.Add(worker);
        }
    }

    public void EnqueueTask(TaskWrapper taskParam)
    {
        this.taskQueue.Add(taskParam);
    }
    public void Complete()
    {
        this.taskQueue.CompleteAdding();
    }

    public void WaitAll()
    {
        Task.WaitAll(workers.ToArray());
    }

    public class TaskWrapper
    {
        public Action<object> Action { get; set; }
        public object Param { get; set; }
    }
}
