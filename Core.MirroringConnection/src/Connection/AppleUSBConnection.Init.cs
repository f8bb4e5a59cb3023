/*
 * Handles notifications from the shell client. Restart notices are passed straight to
 * OnUnderlyingProcessRestarted. Output lines carrying the wrapper marker are split into a numeric
 * code and a text, which are raised through OnConnectMsg.
 */
using NamePipe.Core.IPC;
using Project.Structure.SPrism;
using System;
using System.Diagnostics;
using Utilities;

namespace Core.MirroringConnection.Connection {
    public partial class AppleUSBConnection {
        private void Client_ProcessRestarted() {
            OnUnderlyingProcessRestarted?.Invoke();
        }

        private void Client_StdOutputReceived(string msg) {
            if (msg != null && msg.Contains("[AppleUSBWrapper]") && msg.Contains("[")) {
                try {
                    int wrapperIndex = msg.IndexOf("[AppleUSBWrapper]");
                    // The search starts 17 characters after the marker, which is exactly the
                    // marker's length, so the marker's own brackets are skipped. For
                    // "[AppleUSBWrapper] [10000] Connected" the code is 10000 and the text is
                    // "Connected".
                    int firstBracket = msg.IndexOf("[", wrapperIndex + 17);
                    int secondBracket = msg.IndexOf("]", firstBracket + 1);
                    if (firstBracket >= 0 && secondBracket > firstBracket) {
                        string msgTypeCallString = msg.Substring(firstBracket + 1, secondBracket - firstBracket - 1).Trim();
                        // A line whose bracketed part is not an integer is dropped without any
                        // report.
                        if (int.TryParse(msgTypeCallString, out int code)) {
                            string connectedMsg = msg.Substring(secondBracket + 1).Trim();
                            Trace.TraceInformation($"AppleUSBConnection ConnectMsg: {code} - {connectedMsg}");
                            OnConnectMsg?.Invoke(code, connectedMsg);
                        }
                    }
                } catch (Exception ex) {
                    Trace.TraceWarning("[AppleUSBConnection] Parse error: " + ex.Message);
                }
            }
        }
    }
}
