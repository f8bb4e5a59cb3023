/*
 * Runs actions on one dedicated background thread and makes each caller wait for its action to
 * finish, rethrowing any exception the action raised on the calling thread. The constructor
 * returns only after the thread has recorded its id, so the same-thread check in Invoke sees the
 * real id.
 */
using System.Collections.Concurrent;

public class SyncThreadDispatcher : IDisposable
{
    private readonly Thread _workerThread;
    private readonly BlockingCollection<DispatchItem> _actions = new();
    private volatile int _threadId;

    public SyncThreadDispatcher(string name = "OpenGLThread")
    {
        var ready = new ManualResetEventSlim(false);

        _workerThread = new Thread(() =>
        {
            _threadId = Thread.CurrentThread.ManagedThreadId;
            ready.Set();

            foreach (var item in _actions.GetConsumingEnumerable())
            {
                try
                {
                    item.Action();
                }
                catch (Exception ex)
                {
                    item.Error = ex;
                }
                finally
                {
                    item.Done?.Set();
                }
            }
        })
        {
            IsBackground = true,
            Name = name
        };

        _workerThread.Start();
        ready.Wait();
    }

    public void Invoke(Action action)
    {
        // 已经在绑定线程里直接执行
        if (Thread.CurrentThread.ManagedThreadId == _threadId)
        {
            // Running the action inline here is required: queuing it from the worker thread and
            // waiting on Done would deadlock, because that thread is the only consumer.
            action();
            return;
        }

        var item = new DispatchItem
        {
            Action = action,
            Done = new ManualResetEventSlim(false)
        };

        _actions.Add(item);
        item.Done.Wait();

        if (item.Error != null)
            throw item.Error;
    }

    /// <summary>
    /// Lets items already queued finish, then waits for the thread to exit; a later Invoke throws
    /// from Add because adding is closed.
    /// </summary>
    public void Dispose()
    {
        _actions.CompleteAdding();
        _workerThread.Join();
    }

    private class DispatchItem
    {
        public Action Action;
        public ManualResetEventSlim Done;
        public Exception Error;
    }
}
