using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;


namespace Utilities
{
    public class SocketTool
    {
        /// <summary>
        /// 从指定端口起递增，直到找到本机未被占用的端口
        /// </summary>
        /// <param name="port">起始端口，返回时为可用端口</param>
        public static void CheckPort(ref int port)
        {
            // The result is a snapshot; another process may take the port before the caller binds
            // it.
            while(!IsPortAvailable(port))
            {
                ++port;
            }
        }

        /// <summary>
        /// 检测端口是否可用（未被 TCP 监听、TCP 连接或 UDP 套接字占用）
        /// </summary>
        /// <param name="port">要检测的端口（1-65535）</param>
        /// <returns>true 表示端口可用，false 表示已被占用</returns>
        public static bool IsPortAvailable(int port)
        {
            // 获取本机所有 TCP 监听端口
            var props = IPGlobalProperties.GetIPGlobalProperties();
            IPEndPoint[] tcpListeners = props.GetActiveTcpListeners();
            foreach (var listener in tcpListeners)
            {
                // Matched on port alone, whatever the local address, so a listener on any
                // interface makes the port unavailable.
                if (listener.Port == port)
                {
                    return false; // TCP 端口被占用
                }
            }
            // 额外检查 TCP 已建立连接（可选，增强贴切性）
            TcpConnectionInformation[] tcpConnections = props.GetActiveTcpConnections();
            foreach (var conn in tcpConnections)
            {
                // Also counts ports held by outgoing connections, not only listeners.
                if (conn.LocalEndPoint.Port == port)
                {
                    return false; // TCP 连接端口被占用
                }
            }

            // 检测 UDP 端口是否被其他进程占用（关键步骤）
            IPEndPoint[] udpListeners = props.GetActiveUdpListeners();
            foreach (var udpListener in udpListeners)
            {
                // A port busy only for UDP is rejected too, so the result is free for both
                // protocols.
                if (udpListener.Port == port)
                {
                    return false; // UDP 端口已被占用
                }
            }

            return true; // 端口可用
        }

    }
}
