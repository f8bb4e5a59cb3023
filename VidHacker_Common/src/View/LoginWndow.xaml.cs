/*
 * Login dialog that logs two analytics events. A new-user event is logged at construction. Once
 * loaded, it logs an event naming where the login was opened from and the current module. The top
 * system buttons are hidden, and the button closes the window.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Core.GA4Tracing;
using Module.AnyQuestionnaire;
using Module.AnyQuestionnaire.Bindable;
using Project.Structure.SModel;
using Project.Structure.SPrism;
using UI.Controls.Controls;
using Utilities.Config;
using Utilities.AppTool;

namespace VidHacker_Common.View
{
       /// <summary>
   /// LoginWndow.xaml çš„äº’åŠ¨é€»è¾‘
   /// </summary>
   public partial class LoginWndow : CustomWindow
   {
       /// <summary>
       /// Must be set by the opener before the window loads, because the Loaded handler reads it
       /// once.
       /// </summary>
       internal string pagesource;
       private IGA4Service ga4;
       public LoginWndow()
       {
           InitializeComponent();
           ga4 = ServiceLocator.GetInstance<IGA4Service>();
           ga4.TracingNewUser("Newuser_track", CSecondNodeKey.Loginpage_open, "");
           VisibilityTopSystemButton = Visibility.Collapsed;
           Loaded += LoginWndow_Loaded;
       }

       private void LoginWndow_Loaded(object sender, RoutedEventArgs e)
       {
           var builder = new StringBuilder();
           builder.Append("Way:");
           // Comparisons are exact and case-sensitive: "user" gives "Way:User;Position:" plus the
           // module name, while null, "Export" or any other unmatched value falls through to
           // "Feature".
           if (pagesource == "export")
           {
               builder.Append("Export");
           }
           else if (pagesource == "user")
           {
               builder.Append("User");
           }
           else if (pagesource == "Guide")
           {
               builder.Append("Guide");
           }
           else
           {
               builder.Append("Feature");
           }
           builder.Append(";");
           builder.Append("Position:");
           builder.Append(SoftwareInfo.ModuleName);
           ga4.Tracing("Login", "Open_Login_Popup", builder.ToString());
       }

       private void ITextBoxBase_PreviewMouseDown(object sender, MouseButtonEventArgs e)
       {
       }

       private void Button_Click(object sender, RoutedEventArgs e)
       {
           this.Close();
       }

       private void CustomWindow_SizeChanged(object sender, SizeChangedEventArgs e)
       {
       }
   }
}
