/*
 * Welcome window that plays a bundled MP4 found under Resources\Videos in the application folder,
 * hides its top system buttons, rounds its border on Windows 11 and logs a GA4 show event when
 * loaded. The media player is created in the constructor, shown as MEC's content and disposed when
 * the window begins closing, so the window owns it.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using UI.Controls.Controls;

using Project.Structure;
using Core.GA4Tracing;
using Service.GFFMediaPlayer;
using NamePipe.Core.IPC;
using Utilities.TWeb;
using Resource.Utilities;
using Microsoft.Win32;
using Utilities.UI.UI;
using Utilities.Win32;
using Prism.Commands;

namespace AllaZo.View.Windows
{
    public partial class GuideWindows : CustomWindow
    {
        private GMediaPlayer gMedia;
        public GuideWindows()
        {
            InitializeComponent();

            VisibilityTopSystemButton = Visibility.Collapsed;

            string gifPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources\\Videos\\fs_step_video_welcome.mp4");

            gMedia = new Service.GFFMediaPlayer.GMediaPlayer(false, true);
            gMedia.Load += GMedia_Load;
            gMedia.createPlayer(gifPath, Codec.AV_CODEC_ID_H264, true, true);
            MEC.Content = gMedia;
        }

        private void GMedia_Load(object sender, EventArgs e)
        {
            
        }

        private void IButtonBase_Click(object sender, RoutedEventArgs e)
        {
            var _ga4Service = Project.Structure.SPrism.ServiceLocator.GetInstance<IGA4Service>();
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Win 11: 8, Win 10: 0.
            var currentVersion = new Version(WindowsTool.GetOSInfo("Version"));
            // Windows 11 still reports major version 10, so only the build number (22000 and up)
            // tells it apart; for example 10.0.22631 gets 8 and 10.0.19045 gets 0.
            if (currentVersion.Major == 10 && currentVersion.Build >= 22000)
            {
                b.CornerRadius = new CornerRadius(8);
            }
            else
            {
                b.CornerRadius = new CornerRadius(0);
            }

            var _ga4Service = Project.Structure.SPrism.ServiceLocator.GetInstance<IGA4Service>();
            _ga4Service.Tracing("Banner", "Banner_Welcome_Show", "Way:Welcome");
        }
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Releases the player created in the constructor, so gMedia must not be used after
            // this point.
            gMedia.Dispose();
        }
    }
}
