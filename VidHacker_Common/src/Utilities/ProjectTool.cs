/*
 * Decides whether a project still needs opening by checking a JSON sync file that maps project
 * names to process IDs. If the given path is listed and its process has a main window, that window
 * is restored if minimized and brought to the front, and false is returned. Every other outcome
 * returns true, including a missing or unreadable file, no match, a process that is gone, or an
 * exception.
 */
using System.Diagnostics;
using System.Linq;
using System.Windows;

using VidHacker_Common.Model;

using System.IO;
using Utilities.AppTool;
using Utilities.Win32;
using Utilities.Extensions;
using System;
using Utilities.UI;
using Core.Json;

namespace VidHacker_Common.Utilities
{
    public class ProjectTool
    {
        public static bool OnOpenProject(string FilaPath)
        {
            ProjectList info = null; //获取本地查看的进度
            string syncFileProject = ApplicationTool.GetProjectSyncFile();
            if (File.Exists(syncFileProject))
            {
                try
                {
                    // Any read or parse failure means the project should be opened.
                    info = calriVioJsonConvert.DeserializeObject<ProjectList>(File.ReadAllText(syncFileProject));
                }
                catch (Exception)
                {
                    return true;
                }
                if (info != null)
                {
                    Process process = null;
                    try
                    {
                        // Exact, case-sensitive comparison with the stored project name.
                        var ProceModel = info.processModels.FirstOrDefault(c => c.projectname == FilaPath);
                        if (ProceModel != null)
                        {
                            // Throws if no process has that ID, for example after the editor has
                            // closed; the catch below turns that into true.
                            process = System.Diagnostics.Process.GetProcessById(ProceModel.processID);
                            if (process != null)
                            {
                                IntPtr processHandle = process.MainWindowHandle;
                                // A zero handle, meaning no main window, falls through to true.
                                if (processHandle != IntPtr.Zero)
                                {
                                    // 如果窗口最小化，恢复窗口
                                    if (NativeSharedMethods.IsIconic(processHandle))
                                    {
                                        NativeSharedMethods.ShowWindow(processHandle, SwpOption.Restore);
                                    }

                                    //解决Windows 有时候会屏蔽其他进程，允许提前到 前端
                                    IntPtr cIntPtr = Win32API.GetForegroundWindow();
                                    var f_id = 0;
                                    // The two GetWindowThreadProcessId results are compared below
                                    // as the threads that own the foreground window and the target
                                    // window.
                                    var iFg_id = Win32API.GetWindowThreadProcessId(cIntPtr, ref f_id);

                                    var f_pcId = 0;
                                    var iselectap_id = Win32API.GetWindowThreadProcessId(processHandle, ref f_pcId);

                                    // When another thread owns the foreground, its input is
                                    // attached to the target's thread so the foreground change is
                                    // allowed, and it is detached again afterwards.
                                    if (iFg_id != iselectap_id)
                                    {
                                        Win32API.AttachThreadInput(iFg_id, iselectap_id, true);
                                        Win32API.SetForegroundWindow(processHandle);
                                        Win32API.keybd_event((byte)0x12, (byte)0, 2, 0);
                                        Win32API.BringWindowToTop(processHandle);
                                        Win32API.AttachThreadInput(iFg_id, iselectap_id, false);
                                    }
                                    else
                                    {
                                        Win32API.SetForegroundWindow(processHandle);
                                    }

                                    // False tells the caller the project is already open in
                                    // another window.
                                    return false;
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        return true;
                    }
                }
            }
            return true;
        }

    }
}
