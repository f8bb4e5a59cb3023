/*
 * Process-wide singleton that drives the floating camera preview window resolved from the service
 * locator. Operate_Camera_OpenOrClose always closes the current camera first, then either hides
 * the window or binds the chosen camera and capability and starts it. HideCamara and ShowCamara
 * re-resolve the window from the locator before acting, and StopCamera forwards a device id to the
 * camera service. OpenFailedType is a flag set whose Camera bit is cleared after a successful
 * start.
 */
using Project.Structure;
using SPrism = Project.Structure.SPrism;
using Service.CameraCapture;
using Service.MultiMediaRecord;
using System;
using System.Threading.Tasks;
using VidHacker_Recorder.Models;
using VidHacker_Recorder.View.Windows;

namespace VidHacker_Recorder.Uitilities
{
    class DeviceManager
    {
        static object _lockInit = new object();
        static DeviceManager _instance;
        /// <summary>
        /// Static, so it is shared through the singleton; HideCamara and ShowCamara reassign it on
        /// each call.
        /// </summary>
        static CameraWindow cameraWindow;
        public DeviceEnum OpenFailedType;
        public delegate void WorkerLifeChangedHandle();
        public event WorkerLifeChangedHandle WorkerRevive;
        public event WorkerLifeChangedHandle WorkerDiedEvent;
        ICameraServer cameraServer;
        IMultiMediaRecord multiMedia;
        DeviceManager()
        {
            cameraServer = SPrism.ServiceLocator.GetInstance<ICameraServer>();
            multiMedia = SPrism.ServiceLocator.GetInstance<IMultiMediaRecord>();
            cameraWindow = SPrism.ServiceLocator.GetInstance<CameraWindow>();
        }
        public static DeviceManager Instance
        {
            get
            {
                // Fast path without locking; the second null check inside the lock stops two
                // threads that both saw null from building two instances.
                if (_instance != null)
                {
                    return _instance;
                }
                lock (_lockInit)
                {
                    if (_instance == null)
                    {
                        _instance = new DeviceManager();
                    }
                }
                return _instance;
            }
        }

        public async Task Operate_Camera_OpenOrClose(CameraModel camera = null, CapbilityModel capbility = null)
        {
            // Closing first means that neither the hide path nor a failed start leaves the
            // previous camera running.
            await cameraWindow.CloseCamera();
            // A null camera or a constant placeholder entry means close and hide only.
            if (camera == null ||camera.IsConstant)
            {
                cameraWindow.camera = null;
                cameraWindow.HidePosition();
                return;
            }
            cameraWindow.camera = camera;
            cameraWindow.capbility = capbility;
            if (await cameraWindow.StartupCamera())
            {
                // Clears only the Camera bit and leaves other recorded device failures as they
                // are; on a failed start the flags are untouched and the window is not shown.
                OpenFailedType &= ~DeviceEnum.Camera;

                // Exceptions from showing or positioning the window are swallowed, so the camera
                // stays started even if the window cannot appear.
                try
                {
                    cameraWindow.Show();
                    cameraWindow.RestorePosition();
                }
                catch
                {

                }
           
            }
        }
        public void HideCamara()
        {
            System.Diagnostics.Trace.TraceInformation("Call DeviceManager HideCamara!");
            cameraWindow = SPrism.ServiceLocator.GetInstance<CameraWindow>();        
            cameraWindow.HidePosition();
        }

        public void ShowCamara()
        {
            cameraWindow = SPrism.ServiceLocator.GetInstance<CameraWindow>();
            // Shows the window only when a camera has been bound; a negative Top triggers
            // RestorePosition, which moves the window back to its restored position.
            if (cameraWindow.camera != null)
            {
                cameraWindow.Show();
                if (cameraWindow.Top < 0)
                {
                    cameraWindow.RestorePosition();
                }
            }
        }

        public void StopCamera(string id)
        {
            // Stops the device by id on the camera service directly, without touching the preview
            // window.
            cameraServer.Stop(id);
        }
    }
}
