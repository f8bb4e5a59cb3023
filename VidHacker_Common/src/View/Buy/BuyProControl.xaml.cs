/*
 * Purchase prompt whose two title lines are filled once, in the constructor, from localized
 * resource strings chosen by the user's status and by the window type passed in.
 */
using Core.UMS;
using Project.Structure.SEnum;
using Resource.Utilities;
using System.Windows.Controls;

namespace VidHacker_Common.View.Buy
{
    /// <summary>
    /// BuyProControl.xaml 的交互逻辑
    /// </summary>
    public partial class BuyProControl : UserControl
    {
        public BuyProControl(BuyWindonType type)
        {
            InitializeComponent();
            // The version-1 VIP check takes priority over the type: such users always see the
            // upgrade title and description, whatever type was passed.
            if (UMSCenter.Instance.IsVerion1VipUser())
            {
                Title1.Text = ResourceManager.GetResourceValue("Upgrade_2_Tile");
                Title2.Text = ResourceManager.GetResourceValue("Upgrade_2_Desc");
            }
            else
            {
                switch (type)
                {
                    case BuyWindonType.ExportLimit720P:
                        Title1.Text = ResourceManager.GetResourceValue("Purchase_Export_Feature_Title3");
                        Title2.Text = ResourceManager.GetResourceValue("Purchase_Export_Feature_Desc3");
                        break;
                    case BuyWindonType.PurchaseExpireWindon:
                        Title1.Text = ResourceManager.GetResourceValue("Purchase_Expire_Title");
                        Title2.Text = ResourceManager.GetResourceValue("Purchase_Expire_Desc");
                        break;
                    // Any type other than ExportLimit720P and PurchaseExpireWindon gets the
                    // generic purchase title and description.
                    default:
                        Title1.Text = ResourceManager.GetResourceValue("Purchase_Title");
                        Title2.Text = ResourceManager.GetResourceValue("Purchase_Desc");
                        break;
                }

            }
        }
    }
}
