using System;
using System.Diagnostics;
using System.Threading;

namespace Utilities.ThreadOperation;

/// <summary>
/// 线程控制抽象类
/// <para> 线程的每一次执行都会重置跳过</para>
/// </summary>
public abstract class ThreadControl
{
    /// <summary>
    /// 线程是否跳过
    /// </summary>
    public bool IsSkip { get; private set; }

    private AutoResetEvent? _autoReset = new(false);
    private bool _isPaused;

    /// <summary>
    /// 线程暂停回调事件
    /// </summary>
    public virtual void OnThreadPaused()
    {
    }

    /// <summary>
    /// 当前线程跳过回调事件
    /// <para>可重写以记录自定义状态信息 use GetType().Name to handle Event</para>
    /// </summary>
    /// <param name="handle"></param>
    public virtual void OnCurretnThreadSkiped(ThreadHandle? handle)
    {
    }

    /// <summary>
    /// 线程暂停延时锁定操作方法
    /// <para>与线程所在代码块放置同一位置</para>
    /// </summary>
    public void CheckThread()
    {
        if (_isPaused) _autoReset?.WaitOne();
    }

    /// <summary>
    /// 跳过线程
    /// <para><b>当闭包执行完毕后会重置线程</b></para>
    /// </summary>
    /// <param name="callBack">跳过回调</param>
    public void SkipThread(Func<bool>? callBack)
    {
        SkipThread(null, callBack);
    }

    public void SkipThread(ThreadHandle? handleModel, Func<bool>? callBack = null)
    {
        if (handleModel == null) handleModel = new ThreadHandle();

        if (handleModel.IsHandled)
        {
            IsSkip = handleModel.IsSkip;
        }
        else if (callBack != null)
        {
            PauseThread();
            OnThreadPaused();
            IsSkip = callBack();
            handleModel.IsHandled = true;
            handleModel.IsSkip = IsSkip;
        }
        else
        {
            IsSkip = true;
            handleModel.IsHandled = true;
            handleModel.IsSkip = IsSkip;
        }

        ResetThread();
        OnCurretnThreadSkiped(handleModel);
    }

    /// <summary>
    /// 跳过线程但是不发出回调请求
    /// <para><b>当闭包执行完毕后会重置线程</b></para>
    /// </summary>
    public void SkipThreadWithoutRequest()
    {
        var model = new ThreadHandle
        {
            IsHandled = true,
            IsSkip = true
        };
        SkipThread(model);
    }

    /// <summary>
    /// 暂停当前线程
    /// </summary>
    public void PauseThread()
    {
        _autoReset?.Reset();
        _isPaused = true;
    }

    /// <summary>
    /// 线程睡眠
    /// <para>等价Thread.Sleep(time);</para>
    /// </summary>
    /// <param name="time">睡眠时间</param>
    public void Sleep(int time)
    {
        Thread.Sleep(time);
    }

    /// <summary>
    /// 重置线程
    /// </summary>
    public void ResetThread()
    {
        if (_isPaused)
        {
            _autoReset?.Set();
            _isPaused = false;
        }
    }

    public void WriteInfo(string msg)
    {
        Trace.TraceInformation(GetType().Name + ": " + msg);
    }

    public void WriteDebugInfo(string msg)
    {
#if DEBUG
        Trace.TraceInformation(GetType().Name + ": " + msg);
#endif
    }

    public void WriteError(string msg)
    {
        Trace.TraceError(GetType().Name + ": " + msg);
    }

    public void WriteDEBUGError(string msg)
    {
#if DEBUG
        Trace.TraceError(GetType().Name + ": " + msg);
#endif
    }

    public void WriteWarning(string msg)
    {
        Trace.TraceWarning(GetType().Name + ": " + msg);
    }

    public void WriteDBUGWarning(string msg)
    {
#if DEBUG
        Trace.TraceWarning(GetType().Name + ": " + msg);
#endif
    }
}
