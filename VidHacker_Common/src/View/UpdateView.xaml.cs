namespace VidHacker_Common.View
{
    /// <summary>
    /// Download of a new version; UpdateViewModel starts it on Loaded and installs on CommandStart.
    /// </summary>
    public partial class UpdateView
    {
        public UpdateView()
        {
            InitializeComponent();
        }
    }
}
