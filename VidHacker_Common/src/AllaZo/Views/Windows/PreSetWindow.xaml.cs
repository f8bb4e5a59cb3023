/*
 * Runs a small preset-naming dialog. On load it logs a tracking event and focuses the name box,
 * and it strips characters that file names forbid as the user types. Each template row's load,
 * focus and blur events go to that row's TemplateModel commands, and any mouse press moves focus
 * away so an edited row name loses focus.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UI.Controls.Controls;
using Core.GA4Tracing;
using Utilities.AppTool;
using UI.Controls.Controls.Material;
using Project.Structure.SPrism;
using Project.Structure.SModel;
using VidHacker_Common.ViewModel;


namespace AllaZo.Views.Windows
{
    /// <summary>
    /// PreSetWindow.xaml çš„äº’åŠ¨é€»è¾‘
    /// </summary>
    public partial class PreSetWindow : CustomWindow
    {
        private IGA4Service _gA4;
        /// <summary>
        /// Characters Windows forbids in file names; each is removed from the typed name, so
        /// "a/b:c" becomes "abc".
        /// </summary>
        private List<string> IllegalChar1 = new List<string>()
        {
            "\\",
            "/",
            ":",
            "*",
            "?",
            "<",
            ">",
            "|"
        };
        public PreSetWindow()
        {
            InitializeComponent();
             _gA4 = ServiceLocator.GetInstance<IGA4Service>();
        }

        private void CustomWindow_Loaded(object sender, RoutedEventArgs e)
        {
            _gA4.Tracing("Edit_Video", "EV_Preset_Prompt_Show", "1");
            TB_name.Focus();
        }

        private void ClockClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void TB_name_TextChanged(object sender, TextChangedEventArgs e)
        {
            foreach (var item in IllegalChar1)
            {
                // Assigning Text raises TextChanged again, but the nested pass finds nothing left
                // to remove, so the recursion stops after one level.
                TB_name.Text= TB_name.Text.Replace(item, "");
            }           
        }

        // Each preset row's name box hands itself to its TemplateModel, which renames the preset
        // folder when the box loses focus.
        private void TemplateName_Loaded(object sender, RoutedEventArgs e) => ((TemplateModel)((FrameworkElement)sender).DataContext).TextLoadedCommand.Execute(sender);

        private void TemplateName_GotFocus(object sender, RoutedEventArgs e) => ((TemplateModel)((FrameworkElement)sender).DataContext).GotFocusAction.Execute(sender);

        private void TemplateName_LostFocus(object sender, RoutedEventArgs e) => ((TemplateModel)((FrameworkElement)sender).DataContext).LostFocusAction.Execute(sender);

        private void CustomWindow_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Moving focus here takes it from any template name box, which fires that box's
            // LostFocus handler.
            FocuseTB.Focus();
        }
    }
}
