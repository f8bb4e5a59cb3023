/*
 * Builds the coupon note each time the control loads. The localized note, its {0} and {1} markers,
 * the coupon code and time-limit strings and two style names go to UITool.CreateClickTextBlock.
 * The result is placed in Tip, centered, at a font size of 14 and a line height of 24.
 */
using Module.AnyQuestionnaire.Bindable;
using Module.AnyQuestionnaire.ViewModels;
using Resource.Utilities;
using System.Windows;
using System.Windows.Controls;
using Module.AnyQuestionnaire.Utilities;

namespace Module.AnyQuestionnaire.Views.PartView
{
    /// <summary>
    /// CouponView.xaml
    /// </summary>
    public partial class CouponView : UserControl
    {
        public CouponView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The content is rebuilt on every Loaded event, so a reloaded control picks up the
        /// resource strings current at that moment.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var text = UITool.GetResourceString("Question_Coupon_Note");
            var resCode = UITool.GetResourceString("Question_CouponCode");
            var resTime = UITool.GetResourceString("Question_Coupon_LimitTime");

            // The casts below expect CreateClickTextBlock to return a TextBlock. Any other type
            // makes the as-cast yield null, and the property assignments then throw.
            Tip.Content = UITool.CreateClickTextBlock(text, UITool.GetResourceBrush("Brush_Foreground_InputTip"),
              new[] { "{0}", "{1}" }, new[] { resCode, resTime }, null, new[] { "TextStyle", "TextStyle1" });
            (Tip.Content as TextBlock).TextAlignment = TextAlignment.Center;
            (Tip.Content as TextBlock).FontSize = 14;
            (Tip.Content as TextBlock).LineHeight = 24;
        }
    }
}
