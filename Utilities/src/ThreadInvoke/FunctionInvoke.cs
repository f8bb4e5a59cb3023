/*
 * Static helpers that run a delegate somewhere other than the calling code: on the WPF application
 * dispatcher, on a thread-pool task, or on a newly created Thread, optionally gated by an
 * EventWaitHandle. Most overload families forward their shorter signatures, filling in null
 * callbacks, an empty thread name, background threads and normal priority, to one full method that
 * does the work. Each full method wraps the delegate in try/catch/finally, writes the exception to
 * Trace, passes it to the optional error callbacks and then runs the completion callback. A
 * failure in the delegate is therefore reported through callbacks rather than thrown to whoever
 * started it. The methods share no state; the wait-handle variants coordinate only through the
 * handle the caller supplies.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Utilities.ThreadInvoke;

/// <summary>
/// 函数调用管理类
/// </summary>
public static class FunctionInvoke
{
    /// <summary>
    /// 调用主线程
    /// </summary>
    /// <param name="action"></param>
    public static void InvokeByMainThread(Action action)
    {
        // Forwards with no error callback, so a failing action is only written to Trace.
        InvokeByMainThread(action, null);
    }

    /// <summary>
    /// 调用主线程
    /// </summary>
    /// <param name="action"></param>
    /// <param name="errorCallback"></param>
    public static void InvokeByMainThread(Action action, Action<string>? errorCallback)
    {
        InvokeByMainThread(action, errorCallback, null);
    }

    /// <summary>
    /// 调用主线程
    /// </summary>
    /// <param name="action">委托</param>
    /// <param name="errorCallback">错误回调</param>
    /// <param name="filnallyCallback">最终回调请确保此回调不会产生异常</param>
    public static void InvokeByMainThread(Action action, Action<string>? errorCallback, Action? filnallyCallback)
    {
        // A null action is ignored before anything else, so no callback runs either.
        if (action is null) return;
        // The whole try/catch/finally sits under this check, so with no current Application or
        // dispatcher nothing runs, including the finally callback.
        if (Application.Current?.Dispatcher is not null)
            try
            {
                // Off the UI thread, Dispatcher.Invoke blocks the caller until the action has
                // finished on the UI thread, and an exception thrown by the action comes back
                // through Invoke into the catch below. On the UI thread the action runs directly,
                // which avoids queuing work onto the thread that is already executing.
                if (!Application.Current.Dispatcher.CheckAccess())
                    Application.Current.Dispatcher.Invoke(() => { action(); });
                else
                    action();
            }
            catch (Exception ex)
            {
                Trace.TraceError($@"Exception StackTrace: {ex}");
                // Only the message reaches the callback; the full exception text, including the
                // stack trace, goes to Trace.
                if (errorCallback is not null) errorCallback(ex.Message);
            }
            finally
            {
                // Runs after success or failure, but only when a dispatcher existed.
                if (filnallyCallback is not null) filnallyCallback();
            }
    }

    /// <summary>
    /// 异步调用主线程-异步方式可解决ui卡顿
    /// </summary>
    /// <param name="action"></param>
    public static Task InvokeByMainThreadAsync(Action action)
    {
        // Overload resolution picks this one-argument version over the defaulted three-argument
        // one, and it forwards with null callbacks.
        return InvokeByMainThreadAsync(action, null);
    }

    /// <summary>
    /// 异步调用主线程-可解决UI卡顿
    /// </summary>
    /// <param name="action"></param>
    /// <param name="errorCallback"></param>
    public static Task InvokeByMainThreadAsync(Action action, Action<string>? errorCallback)
    {
        return InvokeByMainThreadAsync(action, errorCallback, null);
    }

    /// <summary>
    /// 异步调用主线程-异步方式可解决ui卡顿
    /// </summary>
    /// <param name="action"></param>
    /// <param name="errorCallback"></param>
    /// <param name="finallyCallback">最终回调请确保此回调不会产生异常</param>
    public static async Task InvokeByMainThreadAsync(Action action, Action<string>? errorCallback = null
        , Action? finallyCallback = null)
    {
        if (action is null) return;
        // The dispatcher is read once into a local, so the check and the later calls use the same
        // instance.
        var dispatcher = Application.Current?.Dispatcher;
        // Returns a completed task without running the action or any callback when there is no
        // dispatcher.
        if (dispatcher is null) return;
        try
        {
            // InvokeAsync queues the action and the await lets the calling thread continue instead
            // of blocking. An exception raised on the UI thread is rethrown at the await and
            // caught below.
            if (!dispatcher.CheckAccess())
                await dispatcher.InvokeAsync(action);
            else
                action();
        }
        catch (Exception ex)
        {
            Trace.TraceError($@"Exception StackTrace: {ex}");
            errorCallback?.Invoke(ex.Message);
        }
        finally
        {
            // A null finallyCallback is skipped through the null-conditional call.
            finallyCallback?.Invoke();
        }
    }

    /// <summary>
    /// 工厂方式异步调用函数
    /// </summary>
    /// <param name="action">Net库函数</param>
    /// <param name="cts">取消令牌</param>
    /// <param name="creationOptions">工厂选项</param>
    /// <param name="completeCallback">完成回调</param>
    /// <param name="ErrorEvent">错误事件回调,</param>
    public static void InvokeByTaskFactory(Action action, int sleepTime = 0,
        TaskCreationOptions creationOptions = TaskCreationOptions.None,
        Action<string>? ErrorEvent = null,
        Action<bool>? completeCallback = null,
        CancellationTokenSource? cts = null)
    {
        if (action is null) return;
        // The token is handed to StartNew: if it is cancelled before the task starts, the delegate
        // never runs and neither callback fires. A token already running is not interrupted.
        if (cts is null) cts = new CancellationTokenSource();
        // The returned task is not handed back to the caller, so completion is reported only
        // through completeCallback.
        var factory = Task.Factory.StartNew(() =>
        {
            var isHandled = false;
            // The delay blocks the worker thread rather than awaiting; with
            // TaskCreationOptions.LongRunning that worker is a dedicated thread instead of a pool
            // thread.
            if (sleepTime != 0) Thread.Sleep(sleepTime);
            try
            {
                action();
            }
            catch (Exception ex)
            {
                isHandled = true;
                Trace.TraceError($@"Invoke factory StackTrace: {ex}");
                // Unlike the dispatcher helpers, this passes ex.ToString(), so the callback
                // receives the type, message and stack trace.
                ErrorEvent?.Invoke(ex.ToString());
            }
            finally
            {
                // Receives true when the action completed and false when it threw.
                if (completeCallback is not null) completeCallback(!isHandled);
            }
        }, cts.Token, creationOptions, TaskScheduler.Default);
    }

    /// <summary>
    /// Repeating variant: with CircalMSecond above zero it loops until the token is cancelled, and
    /// with zero it runs the action once. The action travels to the task as its state object and is
    /// recovered by the type test inside.
    /// </summary>
    public static void InvokeAsyncByTaskFactory<T>(Action<T> action, int sleepTime = 0,
        TaskCreationOptions creationOptions = TaskCreationOptions.None,
        Action<string>? ErrorEvent = null,
        Action<T>? completeCallback = null,
        CancellationToken? token = null, int CircalMSecond = 0)
    {
        if (action is null) return;

        // The lambda is async, so StartNew yields a Task<Task> whose outer task finishes at the
        // first await. The loop continues afterwards on whatever thread resumes it.
        var factory = Task.Factory.StartNew(async a =>
        {
            do
            {
                // Cancellation is checked only at the top of each pass, so a cancel issued during
                // the delay or the action takes effect on the next pass.
                if (token is not null)
                    if (token.Value.IsCancellationRequested)
                        break;
                // result is never reassigned, so the action and completeCallback both receive
                // default(T); for T = int both receive 0.
                var result = default(T);
                // Each pass costs sleepTime blocked plus CircalMSecond awaited. For example, with
                // sleepTime 100 and CircalMSecond 1000, a pass starts roughly every 1.1 s plus the
                // action's own run time.
                if (sleepTime != 0) Thread.Sleep(sleepTime);
                try
                {
                    // The state object is always the action passed in, so the type test recovers
                    // it as Action<T>.
                    if (a is Action<T> aT) aT(result!);
                }
                catch (Exception ex)
                {
                    Trace.TraceError($@"Invoke factory StackTrace: {ex}");
                    ErrorEvent?.Invoke(ex.ToString());
                }
                finally
                {
                    // Runs after every pass, whether or not the action threw.
                    completeCallback?.Invoke(result!);
                }

                if (CircalMSecond > 0) await Task.Delay(CircalMSecond);
            } while (CircalMSecond > 0);
        }, action, creationOptions);
    }

    /// <summary>
    /// 工厂方式异步调用函数
    /// </summary>
    /// <param name="action">异步任务</param>
    /// <param name="wait">线程信号</param>
    public static void InvokeByWaitHandleTaskFactory(Task action, EventWaitHandle wait)
    {
        // Returns without starting anything when either argument is null.
        if (action is null || wait is null) return;
        // The given task is not started here; this only waits for the handle and then awaits that
        // task's completion.
        var factory = Task.Factory.StartNew(async () =>
        {
            // WaitOne blocks a pool thread until the handle is signalled. With an AutoResetEvent
            // each Set releases one waiter, so several calls sharing one handle proceed one at a
            // time.
            if (wait != null) wait.WaitOne();
            try
            {
                await action;
            }
            catch (Exception ex)
            {
                // No callbacks exist here, so a faulted task is only traced.
                Trace.TraceError($@"Invoke factory StackTrace: {ex}");
            }
            finally
            {
                // Set runs whether or not the task faults, so later waiters are released.
                wait.Set();
            }
        });
    }

    /// <summary>
    /// 直接调用线程
    /// </summary>
    /// <param name="action"></param>
    public static void InvokeByThread(Action action)
    {
        // An empty name makes the full overload leave the thread unnamed.
        InvokeByThread(action, "");
    }

    /// <summary>
    /// 直接调用线程
    /// </summary>
    /// <param name="action"></param>
    public static void InvokeByThread(Action action, Action<string>? errorCallBack)
    {
        InvokeByThread(action, "", errorCallBack);
    }

    /// <summary>
    /// 直接调用线程
    /// </summary>
    /// <param name="action"></param>
    public static void InvokeByThread(Action action, Action<string>? errorCallBack, Action<bool>? completeCallback)
    {
        InvokeByThread(action, "", errorCallBack, completeCallback);
    }

    /// <summary>
    /// 直接调用线程
    /// </summary>
    /// <param name="action"></param>
    public static void InvokeByThread(Action action, string threadName)
    {
        InvokeByThread(action, threadName, true);
    }

    /// <summary>
    /// 直接调用线程
    /// </summary>
    /// <param name="action"></param>
    public static void InvokeByThread(Action action, string threadName, bool isBackground)
    {
        InvokeByThread(action, threadName, isBackground, null);
    }

    /// <summary>
    /// 直接调用线程
    /// </summary>
    /// <param name="action"></param>
    public static void InvokeByThread(Action action, string threadName, Action<string>? errorCallBack)
    {
        InvokeByThread(action, threadName, true, errorCallBack);
    }

    /// <summary>
    /// 直接调用线程
    /// </summary>
    /// <param name="action">委托函数</param>
    /// <param name="threadName">调用线程名</param>
    /// <param name="errorCallBack">错误回调</param>
    public static void InvokeByThread(Action action, string threadName, Action<string>? errorCallBack,
        Action<bool>? finalCallBack)
    {
        // This is the only short overload that forwards a completion callback; it also uses a
        // background thread and normal priority.
        InvokeByThread(action, threadName, true, errorCallBack, finalCallBack, null, ThreadPriority.Normal);
    }

    /// <summary>
    /// 直接调用线程
    /// </summary>
    /// <param name="action"></param>
    /// <param name="threadName"></param>
    /// <param name="isBackground"></param>
    /// <param name="errorEvent"></param>
    public static void InvokeByThread(Action action, string threadName, bool isBackground, Action<string>? errorEvent)
    {
        InvokeByThread(action, threadName, isBackground, errorEvent, null);
    }

    /// <summary>
    /// 直接调用线程
    /// </summary>
    /// <param name="action"></param>
    /// <param name="threadName"></param>
    /// <param name="isBackground"></param>
    /// <param name="errorEvent"></param>
    /// <param name="ExceptionEvent"></param>
    public static void InvokeByThread(Action action, string threadName, bool isBackground, Action<string>? errorEvent,
        Action<Exception>? ExceptionEvent)
    {
        // Background threads do not keep the process alive, so such an action may be stopped when
        // the application exits.
        InvokeByThread(action, threadName, isBackground, errorEvent, null, ExceptionEvent, ThreadPriority.Normal);
    }

    /// <summary>
    /// 直接调用线程
    /// </summary>
    /// <param name="action"></param>
    /// <param name="threadName"></param>
    /// <param name="isBackground"></param>
    /// <param name="errorEvent"></param>
    /// <param name="priority"></param>
    public static void InvokeByThread(Action action, string threadName, bool isBackground, Action<string>? errorEvent,
        ThreadPriority priority)
    {
        InvokeByThread(action, threadName, isBackground, errorEvent, null, null, priority);
    }

    /// <summary>
    /// 直接调用线程
    /// </summary>
    /// <param name="action">委托函数</param>
    /// <param name="threadName">调用线程名</param>
    /// <param name="isBackground">是否为后台线程</param>
    /// <param name="ErrorEvent">错误回调</param>
    /// <param name="ExceptionEvent">异常信息代理</param>
    public static void InvokeByThread(Action action, string threadName, bool isBackground, Action<string>? ErrorEvent,
        Action<bool>? finallyCallBack,
        Action<Exception>? ExceptionEvent, ThreadPriority priority = ThreadPriority.Normal)
    {
        // The action is not checked for null. Calling a null action throws inside the new thread
        // and is reported through the catch like any other failure.
        var th = new Thread(() =>
        {
            var isHandled = false;
            try
            {
                action();
            }
            catch (Exception ex)
            {
                isHandled = true;
                Trace.TraceError($@"Invoke thread exception: {ex}");
                // ErrorEvent gets only the message, then ExceptionEvent gets the whole exception
                // object, in that order.
                ErrorEvent?.Invoke(ex.Message);
                ExceptionEvent?.Invoke(ex);
            }
            finally
            {
                // The argument is true only when the action completed without throwing.
                if (finallyCallBack is not null) finallyCallBack(!isHandled);
            }
        });
        // The new thread copies the caller's culture, so number and date formatting inside the
        // action match the thread that started it.
        th.CurrentCulture = Thread.CurrentThread.CurrentCulture;
        // An empty or null name leaves the thread unnamed.
        if (!string.IsNullOrEmpty(threadName)) th.Name = threadName;
        th.IsBackground = isBackground;
        // Priority and background status are set before Start.
        th.Priority = priority;
        th.Start();
    }

    /// <summary>
    /// 安全线程信号量
    /// <para>使用前请理解信号量的用法</para>
    /// </summary>
    /// <param name="action">委托函数</param>
    /// <param name="wait">线程信号</param>
    public static void InvokeByWaitHandleThread(Action action, EventWaitHandle wait)
    {
        // Unnamed background thread without callbacks; any exception is traced only and the handle
        // is still signalled.
        InvokeByWaitHandleThread(action, "", true, null, null, null, wait);
    }

    /// <summary>
    /// 安全线程信号量
    /// <para>使用前请理解信号量的用法</para>
    /// </summary>
    /// <param name="action">委托函数</param>
    /// <param name="threadName">线程名</param>
    /// <param name="isBackground">是否为后台线程</param>
    /// <param name="wait">线程信号</param>
    /// <param name="ErrorEvent">错误回调</param>
    public static void InvokeByWaitHandleThread(Action action, string threadName, bool isBackground,
        Action<string>? ErrorEvent, Action<bool>? finallyCallBack,
        Action<Exception>? ExceptionEvent, EventWaitHandle wait, ThreadPriority priority = ThreadPriority.Normal)
    {
        // Both arguments are checked here, unlike InvokeByThread; with either one null no thread
        // is created.
        if (action is null || wait is null) return;
        // The thread starts at once and blocks on the handle inside itself, so the caller is never
        // blocked by the gate.
        var th = new Thread(() =>
        {
            var isHandled = false;
            // Same gate as the task version: wait for the signal, run, then signal the next
            // waiter, also when the action throws.
            if (wait != null) wait.WaitOne();
            try
            {
                action();
            }
            catch (Exception ex)
            {
                isHandled = true;
                Trace.TraceError($@"Invoke thread exception: {ex}");
                ErrorEvent?.Invoke(ex.Message);
                ExceptionEvent?.Invoke(ex);
            }
            finally
            {
                // The handle is signalled before finallyCallBack, so the next gated thread can
                // start while this callback is still running.
                wait.Set();
                // true means the action finished without an exception.
                if (finallyCallBack is not null) finallyCallBack(!isHandled);
            }
        });
        th.CurrentCulture = Thread.CurrentThread.CurrentCulture;
        if (!string.IsNullOrEmpty(threadName)) th.Name = threadName;
        th.IsBackground = isBackground;
        th.Priority = priority;
        th.Start();
    }

    /// <summary>
    /// 调用线程并返回线程实例
    /// </summary>
    /// <param name="action"></param>
    /// <returns></returns>
    public static Thread InvokeByThreadControl(Action action)
    {
        // Every overload of this family returns the started thread, so callers can Join it or
        // check IsAlive.
        return InvokeByThreadControl(action, "");
    }

    /// <summary>
    /// 调用线程并返回线程实例
    /// </summary>
    /// <param name="action"></param>
    /// <param name="threadName"></param>
    /// <returns></returns>
    public static Thread InvokeByThreadControl(Action action, string threadName)
    {
        return InvokeByThreadControl(action, threadName, true);
    }

    /// <summary>
    /// 调用线程并返回线程实例
    /// </summary>
    /// <param name="action"></param>
    /// <param name="threadName"></param>
    /// <param name="isBackground"></param>
    /// <returns></returns>
    public static Thread InvokeByThreadControl(Action action, string threadName, bool isBackground)
    {
        return InvokeByThreadControl(action, threadName, isBackground, null);
    }

    /// <summary>
    /// 调用线程并返回线程实例
    /// </summary>
    /// <param name="action"></param>
    /// <param name="threadName"></param>
    /// <param name="errorCallBack"></param>
    /// <returns></returns>
    public static Thread InvokeByThreadControl(Action action, string threadName, Action<string>? errorCallBack)
    {
        // A background thread with normal priority is used when these are not given.
        return InvokeByThreadControl(action, threadName, true, errorCallBack);
    }

    /// <summary>
    /// 调用线程并返回线程实例
    /// </summary>
    /// <param name="action"></param>
    /// <param name="threadName"></param>
    /// <param name="isBackground"></param>
    /// <param name="errorEvent"></param>
    /// <returns></returns>
    public static Thread InvokeByThreadControl(Action action, string threadName, bool isBackground,
        Action<string>? errorEvent)
    {
        return InvokeByThreadControl(action, threadName, isBackground, errorEvent, null);
    }

    /// <summary>
    /// 调用线程并返回线程实例
    /// </summary>
    /// <param name="action"></param>
    /// <param name="threadName"></param>
    /// <param name="isBackground"></param>
    /// <param name="errorEvent"></param>
    /// <param name="ExceptionEvent"></param>
    /// <returns></returns>
    public static Thread InvokeByThreadControl(Action action, string threadName, bool isBackground,
        Action<string>? errorEvent, Action<Exception>? ExceptionEvent)
    {
        return InvokeByThreadControl(action, threadName, isBackground, errorEvent, null, ExceptionEvent,
            ThreadPriority.Normal);
    }

    /// <summary>
    /// 调用线程并返回线程实例
    /// </summary>
    /// <param name="action"></param>
    /// <param name="threadName"></param>
    /// <param name="isBackground"></param>
    /// <param name="errorEvent"></param>
    /// <param name="priority"></param>
    /// <returns></returns>
    public static Thread InvokeByThreadControl(Action action, string threadName, bool isBackground,
        Action<string>? errorEvent, ThreadPriority priority)
    {
        return InvokeByThreadControl(action, threadName, isBackground, errorEvent, null, null, priority);
    }

    /// <summary>
    /// 调用线程并返回线程实例
    /// </summary>
    /// <param name="action"></param>
    /// <param name="threadName"></param>
    /// <param name="isBackground"></param>
    /// <param name="ErrorEvent"></param>
    /// <param name="ExceptionEvent"></param>
    /// <param name="priority"></param>
    /// <returns></returns>
    public static Thread InvokeByThreadControl(Action action, string threadName, bool isBackground,
        Action<string>? ErrorEvent,
        Action<bool>? finallyCallBack,
        Action<Exception>? ExceptionEvent, ThreadPriority priority = ThreadPriority.Normal)
    {
        // Same wrapping as InvokeByThread, including reporting a null action through the catch;
        // only the returned Thread differs.
        var th = new Thread(() =>
        {
            var isHandled = false;
            try
            {
                action();
            }
            catch (Exception ex)
            {
                isHandled = true;
                Trace.TraceError($@"Invoke thread exception: {ex}");
                ErrorEvent?.Invoke(ex.Message);
                ExceptionEvent?.Invoke(ex);
            }
            finally
            {
                // Runs on the new thread after the action, before that thread ends.
                if (finallyCallBack is not null) finallyCallBack(!isHandled);
            }
        });
        th.CurrentCulture = Thread.CurrentThread.CurrentCulture;
        if (!string.IsNullOrEmpty(threadName)) th.Name = threadName;
        th.IsBackground = isBackground;
        th.Priority = priority;
        th.Start();
        // The thread has already been started, so it may be running or even finished when the
        // caller receives it.
        return th;
    }
}
