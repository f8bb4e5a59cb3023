/*
 * Code-behind for a question's answer list. It lets ungrouped radio buttons be cleared by clicking
 * them again and keeps the answers scroll viewer on the relevant entry. Scroll offsets treat each
 * answer row as 40 units high, so a row's offset is its index times 40. A new QuestionModel
 * scrolls to its first checked answer or to the top. Focusing or typing in the input box scrolls
 * to the bottom.
 */
using Module.AnyQuestionnaire.Model;
using Module.AnyQuestionnaire.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Module.AnyQuestionnaire.Views.PartView
{
    /// <summary>
    /// QuestionControl.xaml
    /// </summary>
    public partial class QuestionControl : UserControl
    {
        public QuestionControl()
        {
            InitializeComponent();
        }

        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is RadioButton radioButton && string.IsNullOrEmpty(radioButton.GroupName))
            {
                _ = radioButton.IsChecked ?? false;
            }
        }

        /// <summary>
        /// This runs on the preview event, ahead of the RadioButton's own click handling. Only
        /// ungrouped buttons can be cleared this way, and grouped ones keep the standard behavior.
        /// </summary>
        private void RadioButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is RadioButton radioButton && string.IsNullOrEmpty(radioButton.GroupName))
            {
                // 判断是否已选中
                if (radioButton.IsChecked ?? false)
                {
                    // 主动取消选中，让按钮状态回退到 false
                    radioButton.SetValue(RadioButton.IsCheckedProperty, false);

                    // 标记事件已处理，阻止内部框架重复处理 Click 事件
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// An answer with a user prompt scrolls to the bottom, where the input sits. An answer with
        /// nested answerModels then scrolls to its own row, overriding that if both apply.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            var radioButton = sender as RadioButton;
            if (radioButton != null)
            {
                var dataContext = radioButton.DataContext as AnswerModel;
                if (dataContext != null)
                {
                    if(!string.IsNullOrEmpty(dataContext.UserPrompt))
                        Answers_SV.ScrollToBottom();
                    if (dataContext.answerModels != null)
                    {
                        // This requires ic_answer's ItemsSource to be a List<AnswerModel>. The
                        // fourth item, index 3, scrolls to offset 120.
                        int index = (ic_answer.ItemsSource as List<AnswerModel>).IndexOf(dataContext);
                        Answers_SV.ScrollToVerticalOffset(index * 40);
                    }
                }
            }
        }

        private void ItemsControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is QuestionModel qm && qm.Answers!=null)
            {
                // If the second answer is the first checked one, its index is 1 and the offset is
                // 40.
                if (qm.Answers.Any(J => J.IsChecked))
                {
                    var checkedAnswer = qm.Answers.FirstOrDefault(J => J.IsChecked);
                    int index = qm.Answers.IndexOf(checkedAnswer);
                    Answers_SV.ScrollToVerticalOffset(index*40);
                    return;
                }
            }
            // Reached when the new context is not a QuestionModel, its Answers is null, or no
            // answer is checked.
            Answers_SV.ScrollToHome();
        }

        private void InputTB_GotFocus(object sender, RoutedEventArgs e)
        {
            Answers_SV.ScrollToBottom();
        }

        private void InputTB_TextChanged(object sender, TextChangedEventArgs e)
        {
            Answers_SV.ScrollToBottom();
        }

        private void InputTB_M_TextChanged(object sender, TextChangedEventArgs e)
        {
            var viewModel = Answers_SV.DataContext;
         
        }
    }
}
