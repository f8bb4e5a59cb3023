/*
 * A lazily created singleton that carries connection events from static entry points to whoever
 * subscribes. OnRequestConnect rejects a null or empty IP, records the IP in a queue, then returns
 * the subscriber's verdict, or false when nobody subscribes. OnConnectionClosed and
 * OnConnectFailed only forward to their events when handlers exist. The window handle is fetched
 * through an assignable delegate field rather than an event.
 */
using System;
using System.Collections.Concurrent;

namespace Core.MirroringConnection
{
    public class EventCenter
    {
        private static object _lockInit = new();
        private static EventCenter _instance;

        private EventCenter()
        {
        }

        public static EventCenter Instance
        {
            get
            {
                // Double-checked locking: the outer check skips the lock once the instance exists,
                // and the inner check stops two threads that both passed the outer check from each
                // creating an instance.
                if (_instance == null)
                {
                    lock (_lockInit)
                    {
                        if (_instance == null) _instance = new EventCenter();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// 请求与指定设备建立连接。
        /// 接收一个 IP 字符串，
        /// 由外部订阅者决定是否允许连接。
        /// 返回 true 表示允许连接。
        /// </summary>
        public event Func<string, bool> EventRequestConnect;

        /// <summary>
        /// 指定设备的连接已经关闭。
        /// </summary>
        public event Action<string> EventConnectionClosed;

        /// <summary>
        /// 连接请求失败。
        /// </summary>
        public event Action EventConnectFailed;

        /// <summary>
        /// 获取应用程序窗口句柄。
        /// 返回类型为 nint。
        /// </summary>
        public Func<nint> EventGetWindowHandle;


        /// <summary>
        /// 请求连接
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        public static bool OnRequestConnect(string ip)
        {
            // 入参校验
            if (string.IsNullOrEmpty(ip))
                return false;

            // The IP is queued before the subscriber check, so it is recorded even when the call
            // returns false. With several handlers on the Func event, only the last handler's
            // return value counts.
            var instance = Instance;
            // 入队
            instance.connectedIP.Enqueue(ip);

            // 无订阅者
            if (instance.EventRequestConnect == null)
                return false;

            // 通知订阅者
            return instance.EventRequestConnect(ip);
        }

        /// <summary>
        /// 通断连接
        /// </summary>
        /// <param name="ip"></param>
        public static void OnConnectionClosed(string ip)
        {
            // 入参校验
            if (string.IsNullOrEmpty(ip))
            {
                return;
            }

            var instance = Instance;

            // 通知订阅者
            instance.EventConnectionClosed?.Invoke(ip);
        }

        /// <summary>
        /// 请求连接失败
        /// </summary>
        public static void OnConnectFailed()
        {
            var instance = Instance;
            // 通知订阅者
            instance.EventConnectFailed?.Invoke();
        }

        public nint OnGetWindowHandle()
        {
            // No null check here, so calling this before EventGetWindowHandle is assigned throws
            // NullReferenceException.
            return EventGetWindowHandle();
        }

        /// <summary>
        /// 等待连接的队列
        /// </summary>
        private ConcurrentQueue<string> connectedIP = new();
    }
}
