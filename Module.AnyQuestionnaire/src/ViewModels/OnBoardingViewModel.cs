/*
 * Runs a two-question onboarding form. On construction it switches the UI language, fills both
 * option lists from localized resources and sends a show event through the GA4 service. The view
 * binds the selected strings, and each setter reruns validation so the error flags follow empty
 * choices. Submitting checks the choices again and turns each one into a 1-based position in its
 * list. It packs both positions into a JSON map keyed "1" and "2", invokes CloseAction and sends
 * the payload. The completion event is logged only when the send reports success.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Prism.Commands;
using Module.AnyQuestionnaire.Bindable;
using Resource.Utilities;
using Module.AnyQuestionnaire.Model;
using Module.AnyQuestionnaire.Utilities;
using Module.AnyQuestionnaire.HttpAPI;
using Module.AnyQuestionnaire.Resources;
using CommonServiceLocator;
using Core.GA4Tracing;

namespace Module.AnyQuestionnaire.ViewModels
{
    public class OnBoardingViewModel : PropertyChangable
    {
        private readonly IGA4Service _gA4;
        private string _questionOneSelect;
        private string _questionTwoSelect;
        private bool _questionOneError;
        private bool _questionTwoError;
        private bool _hasError;

        public Action CloseAction { get; set; }
        public OnBoardingViewModel()
        {
            _gA4 = ServiceLocator.Current.GetInstance<IGA4Service>();
            this.SubmitCommand = new DelegateCommand(OnSubmit);
            // The language is switched before LoadQuestion reads the resource strings, so the
            // option texts use the active language.
            LanguageSwitchManager.Instance.SwitchLang(LanguageSwitchTool.Instance.LanguageSortHandName);
            LoadQuestion();
            _gA4.Tracing("Onboarding", "Onboarding_Show", "");
        }

        /// <summary>
        /// The position of each string in these lists becomes the answer number sent on submit.
        /// Because IndexOf finds the first match, two options with identical localized text would
        /// both report the earlier number.
        /// </summary>
        List<string> questionOneList = new List<string>();
        List<string> questionTwoList = new List<string>();

        /// <summary>
        /// Question one gets seven options and question two gets eight. Reordering these calls
        /// changes the numbers submitted for each option.
        /// </summary>
        private void LoadQuestion()
        {
            questionOneList.Add(ResourceManager.GetResourceValue("Welcome_Q1_Result1"));
            questionOneList.Add(ResourceManager.GetResourceValue("Welcome_Q1_Result2"));
            questionOneList.Add(ResourceManager.GetResourceValue("Welcome_Q1_Result3"));
            questionOneList.Add(ResourceManager.GetResourceValue("Welcome_Q1_Result4"));
            questionOneList.Add(ResourceManager.GetResourceValue("Welcome_Q1_Result5"));
            questionOneList.Add(ResourceManager.GetResourceValue("Welcome_Q1_Result6"));
            questionOneList.Add(ResourceManager.GetResourceValue("Welcome_Q1_Result7"));
            questionTwoList.Add(ResourceManager.GetResourceValue("Welcome_Q2_Result1"));
            questionTwoList.Add(ResourceManager.GetResourceValue("Welcome_Q2_Result2"));
            questionTwoList.Add(ResourceManager.GetResourceValue("Welcome_Q2_Result3"));
            questionTwoList.Add(ResourceManager.GetResourceValue("Welcome_Q2_Result4"));
            questionTwoList.Add(ResourceManager.GetResourceValue("Welcome_Q2_Result5"));
            questionTwoList.Add(ResourceManager.GetResourceValue("Welcome_Q2_Result6"));
            questionTwoList.Add(ResourceManager.GetResourceValue("Welcome_Q2_Result7"));
            questionTwoList.Add(ResourceManager.GetResourceValue("Welcome_Q2_Result8"));
        }

        public ICommand SubmitCommand { get; set; }

        public string QuestionOneSelect
        {
            get { return _questionOneSelect; }
            set
            {
                SetProperty(ref _questionOneSelect, value);
                // UpdateError checks both questions, so choosing an answer for one question also
                // raises the other question's flag if that one is still empty.
                UpdateError();
            }
        }

        public string QuestionTwoSelect
        {
            get { return _questionTwoSelect; }
            set
            {
                SetProperty(ref _questionTwoSelect, value);
                UpdateError();
            }
        }

        public bool QuestionOneError
        {
            get { return _questionOneError; }
            set { SetProperty(ref _questionOneError, value); }
        }

        public bool QuestionTwoError
        {
            get { return _questionTwoError; }
            set { SetProperty(ref _questionTwoError, value); }
        }

        public bool HasError
        {
            get { return _hasError; }
            set { SetProperty(ref _hasError, value); }
        }

        public List<string> QuestionOneList
        {
            get { return questionOneList; }
        }

        public List<string> QuestionTwoList
        {
            get { return questionTwoList; }
        }
        private void UpdateError()
        {
            QuestionOneError = string.IsNullOrEmpty(QuestionOneSelect);
            QuestionTwoError = string.IsNullOrEmpty(QuestionTwoSelect);
            // HasError is true when either selection is null or empty.
            HasError = QuestionOneError || QuestionTwoError;
        }

        private async void OnSubmit()
        {
            _gA4.Tracing("Onboarding", "Onboarding_Submit", "");
            // The fields are checked here again, so pressing submit before touching either list
            // shows both errors instead of relying on the setters having run.
            QuestionOneError = string.IsNullOrEmpty(_questionOneSelect);
            QuestionTwoError = string.IsNullOrEmpty(_questionTwoSelect);
            HasError = QuestionOneError || QuestionTwoError;
            if (HasError)
                return;

            questionsendmodel questionsendmodel = new questionsendmodel();
            // IndexOf gives -1 for a value not in the list, which becomes 0. Picking the third
            // option of question one gives index 2, so the answer is "3".
            var answerOne = questionOneList.IndexOf(QuestionOneSelect)+1;
            var answerTwo = questionTwoList.IndexOf(QuestionTwoSelect) + 1;

            var answer = new Dictionary<string, string>
            {
                { "1", answerOne.ToString() },
                { "2", answerTwo.ToString() }
            };
            // The answer map is serialized here and the whole model is serialized again at the
            // send. The server therefore receives the answers as a JSON string such as
            // {"1":"3","2":"1"} nested inside the outer JSON.
            questionsendmodel.answer = Core.Json.calriVioJsonConvert.SerializeObject(answer);
            questionsendmodel.lang = UITool.ConvertLanguage(LanguageSwitchTool.Instance.LanguageSortHandName);
            questionsendmodel.topic = "onboarding20260205";
            questionsendmodel.product = "FS";
            questionsendmodel.source = "Win";
            questionsendmodel.country = _gA4.getCountry();

            // The window closes before the request is awaited, so the user never waits on the
            // network. The send result only decides whether the completion event is logged.
            CloseAction?.Invoke();
            if (await ServiceAPI.Submit(Core.Json.calriVioJsonConvert.SerializeObject(questionsendmodel)))
            {
                _gA4.Tracing("Onboarding", "Onboarding_Submit_Done", "");
            }
        }
    }
}
