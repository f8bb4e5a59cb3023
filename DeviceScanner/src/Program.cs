/*
 * Lists the enabled cameras, microphones, speakers and monitors found through Windows device
 * enumeration and prints them to standard output as one JSON array. Main starts all four queries
 * at once and waits for every one of them. It then hands each result collection, with its
 * category, to ProcessCollection, which appends records to one shared list. For monitors, the name
 * is replaced by an uppercase path built from the device instance id. Any exception ends the
 * process with exit code 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
// Important: This links Windows.Devices.Enumeration in .NET 8 Console apps
using Windows.Devices.Enumeration; 

namespace DeviceScanner
{
    /// <summary>
    /// JsonSerializer without options writes these as integers (Monitor is 0, Unknown is 4), so
    /// reordering the members changes the output.
    /// </summary>
    public enum DeviceClassType
    {
        Monitor,
        Camera,
        AudioCapture,
        AudioRender,
        Unknown
    }

    
class Program
    {
        static async Task Main(string[] args)
        {
            try
            {
                // 1. Fire off async tasks for all 4 device types concurrently; don't await them yet
                var taskCameras = DeviceInformation.FindAllAsync(DeviceClass.VideoCapture).AsTask();
                var taskMics = DeviceInformation.FindAllAsync(DeviceClass.AudioCapture).AsTask();
                var taskSpeakers = DeviceInformation.FindAllAsync(DeviceClass.AudioRender).AsTask();
                
                // The DisplayMonitor interface GUID that matches PowerShell's Get-PnpDevice -Class Monitor
                string displayMonitorInterfaceGuid = "{E6F07B5F-EE97-4A90-B076-33F57BF4EAA7}";
                // Asking for this property is what lets ProcessCollection find it in
                // device.Properties for monitors.
                string[] additionalProperties = { "System.Devices.DeviceInstanceId" };
                var taskMonitors = DeviceInformation.FindAllAsync(
                    $"System.Devices.InterfaceClassGuid:=\"{displayMonitorInterfaceGuid}\"",
                    additionalProperties
                ).AsTask();

                // WhenAll rethrows a query failure, which the catch turns into exit code 1; after
                // it, each Result is already complete and does not block.
                await Task.WhenAll(taskCameras, taskMics, taskSpeakers, taskMonitors);
                
                // Records appear in the order cameras, microphones, speakers, monitors, regardless
                // of which query finished first.
                List<DeviceData> results = new List<DeviceData>();
                ProcessCollection(taskCameras.Result, DeviceClassType.Camera, results);
                ProcessCollection(taskMics.Result, DeviceClassType.AudioCapture, results);
                ProcessCollection(taskSpeakers.Result, DeviceClassType.AudioRender, results);
                ProcessCollection(taskMonitors.Result, DeviceClassType.Monitor, results);
                
                var jsonOutput = JsonSerializer.Serialize(results);
                
                // Write to UTF-8 stdout stream without BOM
                using (var stdout = new StreamWriter(Console.OpenStandardOutput(), new UTF8Encoding(false)))
                {
                    // Each write is flushed at once, so the JSON reaches the stream before
                    // Environment.Exit ends the process.
                    stdout.AutoFlush = true;
                    stdout.WriteLine(jsonOutput);
                }
                
                // Ensure clear process shutdown without hanging
                Environment.Exit(0);
            }
            catch (Exception)
            {
                // The exception is swallowed, and only the exit code reports the failure.
                Environment.Exit(1);
            }
        }

        static void ProcessCollection(DeviceInformationCollection collection, DeviceClassType targetType, List<DeviceData> results)
        {
            foreach (var device in collection)
            {
                // Disabled devices are left out of the output entirely.
                if (!device.IsEnabled) continue;
                
                string name = device.Name;

                if (targetType == DeviceClassType.Monitor)
                {
                    if (device.Properties.TryGetValue("System.Devices.DeviceInstanceId", out var instanceIdObj) && instanceIdObj != null)
                    {
                        // For example, an instance id of display\abc\1 becomes \DISPLAY\ABC\1.
                        name = "\\" + instanceIdObj.ToString()!.ToUpper();
                    }
                    else
                    {
                        // For example, an Id of \\?\DISPLAY#ABC#1&2#{...} splits into parts whose
                        // first one loses its four-character \\?\ prefix, giving \DISPLAY\ABC\1&2.
                        // If the Id has fewer than three parts or lacks that prefix, the name
                        // stays device.Name.
                        string[] parts = device.Id.Split('#');
                        if (parts.Length >= 3 && parts[0].StartsWith("\\\\?\\"))
                        {
                            string extracted = parts[0].Substring(4);
                            name = $"\\{extracted}\\{parts[1]}\\{parts[2]}".ToUpper();
                        }
                    }
                }

                results.Add(new DeviceData
                {
                    Id = device.Id,
                    Name = name,
                    Type = targetType
                });
            }
        }
    }
}
