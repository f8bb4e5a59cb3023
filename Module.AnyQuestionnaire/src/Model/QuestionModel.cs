using System.Collections.Generic;
using System.Windows;
using Module.AnyQuestionnaire.Bindable;

namespace Module.AnyQuestionnaire.Model
{
    /// <summary>
    /// A question as shown; Answers is null for a free-text question, whose text is User.
    /// </summary>
    public class QuestionModel : PropertyChangable
    {
        private string _user;
        private int _pageIndex;
        private Visibility _mainTextBoxVisibility = Visibility.Collapsed;
        private Visibility _secondTextBoxVisibility = Visibility.Collapsed;

        public string Title { get; set; }
        public int Idx { get; set; }
        public int TotalCount { get; set; }
        public bool required { get; set; }
        public string UserPrompt { get; set; }
        public List<AnswerModel> Answers { get; set; }
        public Visibility MainSelectionVisibility { get; set; } = Visibility.Visible;
        public Visibility MustAnswer { get; set; }

        public string User
        {
            get { return _user; }
            set { SetProperty(ref _user, value); }
        }

        public Visibility MainTextBoxVisibility
        {
            get { return _mainTextBoxVisibility; }
            set { SetProperty(ref _mainTextBoxVisibility, value); }
        }

        public Visibility SecondTextBoxVisibility
        {
            get { return _secondTextBoxVisibility; }
            set { SetProperty(ref _secondTextBoxVisibility, value); }
        }

        /// <summary>
        /// Page number shown by the progress bar.
        /// </summary>
        public int PageIndex
        {
            get { return _pageIndex; }
            set { SetProperty(ref _pageIndex, value); }
        }

        public void CreatePageCount(int page)
        {
            PageIndex = page;
        }
    }

    /// <summary>
    /// A choice as shown; NeedInput adds a text box (User) prompted by UserPrompt.
    /// </summary>
    public class AnswerModel : PropertyChangable
    {
        private bool _isChecked;
        private string _user;

        public string prefer { get; set; }
        public string UserPrompt { get; set; }
        public bool NeedInput { get; set; }
        public string groupNN { get; set; }
        public int NextOffset { get; set; }
        public List<AnswerModel> answerModels { get; set; }

        public bool IsChecked
        {
            get { return _isChecked; }
            set { SetProperty(ref _isChecked, value); }
        }

        public string User
        {
            get { return _user; }
            set { SetProperty(ref _user, value); }
        }
    }
}
