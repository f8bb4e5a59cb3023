using Project.Structure;
using Project.Structure.SModel;
using Resource.Utilities;
using System.Windows.Input;

namespace VidHacker_Common.ViewModel
{
    public class AboutWindowModel : ModuleBase
    {
        string _homepage;
        public string Homepage
        {
            get => _homepage;
            set
            {
                this.SetProperty(ref _homepage, value);
            }
        }
        string _overview;
        public string Overview
        {
            get => _overview;
            set
            {
                this.SetProperty(ref _overview, value);
            }
        }

        string _aboutCopyright;

        public string AboutCopyright
        {
            get { return _aboutCopyright; }
            set { _aboutCopyright = value;}
        }

        public ICommand OpenHomepageCommand { get; set; }
        public ICommand OpenOverviewCommand { get; set; }
        
        public AboutWindowModel()
        {
            Overview = GetResourceStringValue("URL_ProductIntroduce");
            OpenHomepageCommand = new RelayCommand(OpenHomepage);
            OpenOverviewCommand = new RelayCommand(OpenOpenOverview);

            _gA4.Tracing("About", "AB_Show", "1");
            // The year passed as the single format argument is never below 2023: a clock reporting
            // an earlier year still gives 2023, and a later year is used as is.
            AboutCopyright = string.Format(GetResourceStringValue("About_Copyright_xx"), System.Math.Max(2023, System.DateTime.Now.Year));
        }

        void OpenHomepage()
        {
            global::Utilities.TWeb.WebTool.OpenWebPage( GetResourceStringValue("URL_HomePage"));
            // Each page open is followed by a click event whose label names the page, Home here
            // and Product for the overview.
            _gA4.Tracing("About", "AB_Show_Click", "Action:Home");
        }

        void OpenOpenOverview()
        {
            global::Utilities.TWeb.WebTool.OpenWebPage(GetResourceStringValue("URL_ProductIntroduce"));
            _gA4.Tracing("About", "AB_Show_Click", "Action:Product");
        }
    }
}
