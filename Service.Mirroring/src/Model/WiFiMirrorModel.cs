/*
 * Holds a Wi-Fi target's IP and remote ID, plus a callback taking the mirroring mode.
 */
using Core.MD.Transit.Model;
using System;

namespace Service.Mirroring.Model
{ 
    public class WiFiMirrorModel
    {
        public string IP { get; set; }
        public string RemoteID { get; set; }

        /// <summary>
        /// 开始连接
        /// </summary>
        public Action<MirroringMode> Connecting;
    }
}
