/*
 * Watches WMI for Win32_Process instances being created or deleted and matches each event against
 * the one process name or process id given to the constructor. On a match it can kill the process,
 * and it raises EventProcessStarted with the process id. StartWatcherProcess builds the
 * ManagementEventWatcher on first use, attaches watcher_EventArrived and starts it.
 * StopWatcherProcess detaches the handler and stops the watcher, and _isStarted keeps a second
 * start from attaching the handler twice.
 */
using System.Management;
using Utilities.Exceptions;

namespace Utilities.ProcessOperation;

/// <summary>
/// 监视系统启动的进程
/// </summary>
public class WatcherProcess
{
    //用于监视windows系统事件的监视类ManagementEventWatcher  
    private ManagementEventWatcher _watcher = null;
    /// <summary>
    /// A non-empty name selects name matching; otherwise events are matched against _watcherid.
    /// </summary>
    private string _watcherName = "";
    private int _watcherid = -1;

    private bool _isKillProcess = false;
    private bool _isStarted = false;


    public WatcherProcess(string watchProcessName, bool isKillWhenProcessStarted)
    {
        _watcherName = watchProcessName;
        _isKillProcess = isKillWhenProcessStarted;
    }

    public WatcherProcess(int watchProcessid, bool isKillWhenProcessStarted)
    {
        _watcherid = watchProcessid;
        _isKillProcess = isKillWhenProcessStarted;
    }

    /// <summary>
    /// 开始监视指定进程
    /// </summary>
    /// <param name="callBack">进程触发后</param>
    /// <param name="watchOpen">是否监视指定进程打开事件</param>
    /// <returns></returns>
    public bool StartWatcherProcess(Action<WatcherProcessException> callBack, bool watchOpen = true)
    {
        // Also true when already started, in which case nothing is done.
        bool result = true;
        if (!_isStarted)
        {
            try
            {
                // The watcher is built once and reused, so watchOpen only counts on the first
                // start; later starts keep the first event type.
                if (_watcher == null)
                {
                    //创建WMI查询主干ManagementScope  
                    ManagementScope scope = new ManagementScope(@"\\.\root\CIMV2");

                    //创建事件查询类对象
                    WqlEventQuery _query = new WqlEventQuery(
                        watchOpen ? "__InstanceCreationEvent" : "__InstanceDeletionEvent", //事件类型
                        new TimeSpan(0, 0, 1),//是监视事件的扫描周期（单位秒）
                        "TargetInstance isa \"Win32_Process\""
                        ); //查询条件（空表示没条件）


                    //创建事件监视对象
                    _watcher = new ManagementEventWatcher(scope, _query);
                }



                //检测到新进程进入系统时执行的事件  
                _watcher.EventArrived += watcher_EventArrived;
                //开始监视  
                _watcher.Start();


                _isStarted = true;
            }
            catch (Exception ex)
            {
                result = false;

                // The exception is wrapped and passed to callBack, never rethrown.
                var exception = new WatcherProcessException() { exception = ex };
                if (callBack is not null)
                    callBack(exception);
            }
        }
        return result;
    }

    /// <summary>
    /// Raised for each matching event, including deletion events when the watcher was started with
    /// watchOpen set to false.
    /// </summary>
    public event Action<int> EventProcessStarted;
    //检测到进程发生的事件之后的处理方法  
    void watcher_EventArrived(object sender, EventArrivedEventArgs e)
    {
        // TargetInstance carries the Win32_Process that was created or deleted.
        var WmiProperty = ((ManagementBaseObject)e.NewEvent.Properties["TargetInstance"].Value);

        if (WmiProperty != null)
        {
            if (string.IsNullOrEmpty(_watcherName))
            {
                //根据ID 监视
                var pID = (WmiProperty.Properties["ProcessId"].Value)?.ToString();

                if (!string.IsNullOrEmpty(pID))
                {
                    int id;
                    //转换ID
                    if (int.TryParse(pID, out id))
                    {
                        if (id == _watcherid)
                        {
                            if (_isKillProcess)
                            {
                                // The kill runs before the event, so subscribers may get the id of
                                // a process that is already gone.
                                ProcessTool.KillProcess(id);
                            }

                            //进程已启动
                            if (EventProcessStarted is not null)
                                EventProcessStarted(id);
                        }


                        // Once an id parses, the method returns whether or not it matched; only a
                        // missing or unparsable ProcessId falls through to name matching.
                        return;
                    }
                }
            }

            //根据进程名称监视
            //进程名称
            var pName = (WmiProperty.Properties["Name"].Value)?.ToString();

            //监听的进程的启动实例ID
            var pID2 = (WmiProperty.Properties["ProcessId"].Value)?.ToString();

            // The Win32_Process Name includes the extension and the comparison below is
            // case-sensitive, so _watcherName has to be written like notepad.exe.
            if (!string.IsNullOrEmpty(pName))
            {

                int id = 0;
                // id stays 0 if ProcessId cannot be parsed.
                int.TryParse(pID2, out id);

                //监视需要符合进程名称
                if (!string.IsNullOrEmpty(pName) && pName == _watcherName)
                {

                    //需求进行关闭此进程
                    if (_isKillProcess)
                    {
                        // Kills by name rather than by id, so every running process with that name
                        // is ended, not just the new one.
                        ProcessTool.KillProcess(_watcherName.Replace(".exe", ""));
                    }

                    //进程已启动
                    if (EventProcessStarted is not null)
                        EventProcessStarted(id);

                }

            }
        }
    }

    /// <summary>
    /// 停止监视
    /// </summary>
    public void StopWatcherProcess()
    {
        if (_watcher != null)
        {
            // Detaching first lets a later StartWatcherProcess attach the handler again without
            // doubling it.
            _watcher.EventArrived -= watcher_EventArrived;
            _watcher.Stop();
        }

        _isStarted = false;
    }
}
