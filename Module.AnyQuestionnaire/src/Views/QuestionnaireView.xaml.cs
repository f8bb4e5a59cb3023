/*
 * Code-behind for the questionnaire view; it only loads the layout defined in XAML.
 */
using System.Windows.Controls;

namespace Module.AnyQuestionnaire.Views
{
    /// <summary>
    /// QuestionnaireView.xaml 的交互逻辑
    /// </summary>
    public partial class QuestionnaireView : UserControl
    {
        public QuestionnaireView()
        {
            this.InitializeComponent();
        }
    }
}
