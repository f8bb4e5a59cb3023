/*
 * Runs a paged questionnaire window: it loads question definitions for the chosen language from an
 * embedded JSON resource, builds one QuestionModel per visited question, and switches between the
 * start screen, question pages and result pages by setting the Visibility properties the view
 * binds to. OnNext and OnPrevious move qIdx through the question list, follow per-option jump
 * offsets recorded in lastQOffests, and drop the models of skipped questions. PropertyChanged
 * handlers attached in CreateUI keep NextEnabled in step with the user's input. OnSubmit flattens
 * the models into a positional answer list, serializes it into the send model, posts it, and
 * reports progress through the submit callback. Each command handler also sends an analytics
 * event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Core.GA4Tracing;
using Core.Json;
using Core.UMS;
using Module.AnyQuestionnaire.Bindable;
using Module.AnyQuestionnaire.HttpAPI;
using Module.AnyQuestionnaire.Model;
using Module.AnyQuestionnaire.Resources;
using Module.AnyQuestionnaire.Utilities;
using Newtonsoft.Json;
using Resource.Utilities;
using CommonServiceLocator;
using System.Diagnostics;
using Utilities.TWeb;
using Path = System.IO.Path;

namespace Module.AnyQuestionnaire.ViewModels
{
    public class QuestionnaireViewModel : PropertyChangable
    {
        /// <summary>
        /// Analytics service taken from the service locator in the constructor; each command
        /// handler reports an event through it.
        /// </summary>
        private IGA4Service _gA4;

        //文本数据List
        private List<question> questions = new List<question>();

        //ViewModel集合属性数据
        public List<QuestionModel> QuestionModels { get; private set; }

        public FrameworkElement LoadingControl { get; set; }

        /// <summary>
        /// Passed as the event label for the show, submit and complete-show analytics events.
        /// </summary>
        private string _wayLable = "";

        /// <summary>
        /// Text that NewMethod puts on the clipboard when IsCopyCheck is set.
        /// </summary>
        private string CouponID = "FSUS10";

        /// <summary>
        /// Order matters here: _gA4 must be set before LoadQuestion and Init run, and Init needs
        /// the questions that LoadQuestion loads.
        /// </summary>
        public QuestionnaireViewModel(string lang, questionsendmodel sendModel, Action<bool> closeCallback, Action<bool?> submitCallback, FrameworkElement loadingControl, string wayLable)
        {
            _wayLable = wayLable;
            _closeCallback = closeCallback;
            _submitCallback = submitCallback;
            _lang = lang;
            _sendModel = sendModel;
            // _lang keeps the caller's value unchanged, and OnSubmit converts that value. Only the
            // resource file name and the UI language fall back to "en". For example, "de" loads
            // Survey-en.json, but the send model still gets ConvertLanguage("de").
            if (!"ch".Equals(lang) && !"en".Equals(lang))
            {
                lang = "en";
            }

            _filename = $"Survey-{lang}.json";
            LoadingControl = loadingControl;
            LanguageSwitchManager.Instance.SwitchLang(lang);
            NextCommand = new RelayCommand(OnNext);
            PreviousCommand = new RelayCommand(OnPrevious);
            SubmitCommand = new RelayCommand(OnSubmit);
            StartCommand = new RelayCommand(OnStart);
            NotNowCommand = new RelayCommand(OnClose);
            BuyCommand = new RelayCommand(OnBuy);
            
            _gA4 = ServiceLocator.Current.GetInstance<IGA4Service>();
            //参数初始化
           
            LoadQuestion();
            // Init builds the first page immediately, so the view opens on the start screen with
            // question one already prepared behind it.
            Init();
            
            _gA4.Tracing("Survey", "Survey_Show", _wayLable);
        }
        /// <summary>
        /// Sends two tracking events, then opens the upgrade URL with the user token appended for
        /// version-1 VIP users and the plain buy URL for everyone else.
        /// </summary>
        private void OnBuy()
        {
            _gA4.Tracing("Survey", "Survey_Complete_button", "Button:getCoupon"); 
            _gA4.Tracing("Store", "Click_Buy_Now", $"Swid:14;Pid:allazo;");
            URLManager.SetSwid(SwidType.AllaZo);
            if (UMSCenter.Instance.IsVerion1VipUser())
            {
                WebTool.OpenWebPage(URLManager.GetBuy1To2URL() + UMSCenter.GetUserToken2());
            }
            else
            {
                WebTool.OpenWebPage(URLManager.GetBuyURL());
            }
        }
        /// <summary>
        /// Closes the window through the callback with false and submits nothing.
        /// </summary>
        private void OnClose()
        {
            _gA4.Tracing("Survey", "Survey_Home_Button", "Button:Not_Now");
            _closeCallback?.Invoke(false);
        }

        /// <summary>
        /// Leaves the start screen for the question pages and enlarges the control to 700 by 600 to
        /// fit them.
        /// </summary>
        private void OnStart()
        {
            _gA4.Tracing("Survey", "Survey_Home_Button", "Button:Yes");
            ShowQuestion = Visibility.Visible;
            ShowStart = Visibility.Collapsed;
            ControlHeight = 600;
            ControlWidth = 700;
        }

        private string _lang;
        private questionsendmodel _sendModel;
        private string _filename;

        /// <summary>
        /// Picks the title and slogan from the paid flag, then builds page one and starts the page
        /// counter at startIndex (1).
        /// </summary>
        private void Init()
        {
            // Only the exact string "0" counts as free; any other value, null included, gets the
            // VIP texts.
            if (_sendModel.paid == "0")
            { 
                Title = Module.AnyQuestionnaire.Utilities.UITool.GetResourceString("Question_Tip_Free"); 
                Tip = Module.AnyQuestionnaire.Utilities.UITool.GetResourceString("Question_Slogen_Free"); 
            }
            else
            { 
                Title = Module.AnyQuestionnaire.Utilities.UITool.GetResourceString("Question_Tip_Vip");
                Tip = Module.AnyQuestionnaire.Utilities.UITool.GetResourceString("Question_Slogen_Vip"); 
            }
            qIdx = 0;
            CreateUI();
            //设置问题进度条
            CurrentQuestion.CreatePageCount(startIndex);
        }

        /// <summary>
        /// Zero-based position in questions of the page on screen. The matching QuestionModel has
        /// Idx equal to qIdx + 1.
        /// </summary>
        private int qIdx = 0;

        private QuestionModel _currentQuestion;
        public QuestionModel CurrentQuestion
        {
            get { return _currentQuestion; }
            set { SetProperty(ref _currentQuestion, value); }
        }

        private Visibility _showQuestion = Visibility.Collapsed;
        public Visibility ShowQuestion
        {
            get { return _showQuestion; }
            set { SetProperty(ref _showQuestion, value); }
        }

        /// <summary>
        /// No initializer, so this starts at Visibility.Visible (the enum's default value), and the
        /// start screen is the first thing shown.
        /// </summary>
        private Visibility _showStart;
        public Visibility ShowStart
        {
            get { return _showStart; }
            set { SetProperty(ref _showStart, value); }
        }

        private Visibility _showEnd = Visibility.Collapsed;
        public Visibility VIPResultPageVisibility
        {
            get { return _showEnd; }
            set { SetProperty(ref _showEnd, value); }
        }

        private Visibility _FreeResultPageVisibility = Visibility.Collapsed;
        public Visibility FreeResultPageVisibility
        {
            get { return _FreeResultPageVisibility; }
            set { SetProperty(ref _FreeResultPageVisibility, value); }
        }

        private Visibility _submiting = Visibility.Collapsed;
        public Visibility Submiting
        {
            get { return _submiting; }
            set { SetProperty(ref _submiting, value); }
        }

        private bool _submitEnable = true;

        public bool SubmitEnable
        {
            get { return _submitEnable; }
            set { SetProperty(ref _submitEnable, value); }
        }

        private Visibility _pNBtnVisibility = Visibility.Collapsed;
        public Visibility PNBtnVisibility
        {
            get { return _pNBtnVisibility; }
            set { SetProperty(ref _pNBtnVisibility, value); }
        }

        private Visibility _pSBtnVisibility = Visibility.Collapsed;
        public Visibility PSBtnVisibility
        {
            get { return _pSBtnVisibility; }
            set { SetProperty(ref _pSBtnVisibility, value); }
        }

        /// <summary>
        /// Also starts at Visibility.Visible by default, matching the first page's button layout.
        /// </summary>
        private Visibility _nBtnVisibility;
        public Visibility NBtnVisibility
        {
            get { return _nBtnVisibility; }
            set { SetProperty(ref _nBtnVisibility, value); }
        }

        private Visibility _failTipVisibility = Visibility.Collapsed;
        public Visibility FailedResultPageVisibility
        {
            get { return _failTipVisibility; }
            set { SetProperty(ref _failTipVisibility, value, OnFailTipVisibleChanged); }
        }

        /// <summary>
        /// Showing the failure page schedules it to hide itself after five seconds.
        /// </summary>
        private void OnFailTipVisibleChanged()
        {
            if (_failTipVisibility == Visibility.Visible)
            {
                // Each time the page becomes visible a new timer is created. Its tick stops the
                // timer, so it fires only once.
                System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer()
                {
                    // 5s自动关闭提示
                    Interval = TimeSpan.FromSeconds(5),
                };
                timer.Tick += (s, e) =>
                {
                    FailedResultPageVisibility = Visibility.Collapsed;
                    var timini = s as System.Windows.Threading.DispatcherTimer;
                    if (timini != null)
                    {
                        timini.Stop();
                        timini = null;
                    }
                };
                timer.Start();
            }
        }

        private bool _nextEnabled;

        public bool NextEnabled
        {
            get { return _nextEnabled; }
            set { SetProperty(ref _nextEnabled, value); }
        }

        private double _controlHeight = 518;

        public double ControlHeight
        {
            get { return _controlHeight; }
            set { SetProperty(ref _controlHeight, value); }
        }

        private double _controlWidth = 660;

        public double ControlWidth
        {
            get { return _controlWidth; }
            set { SetProperty(ref _controlWidth, value); }
        }

        /// <summary>
        /// Computed on each read: the 1-based question number while questions are shown, 0 on the
        /// start screen, and -1 on any result page.
        /// </summary>
        public int CurrentQIdx
        {
            get
            {
                if (ShowQuestion == Visibility.Visible)
                {
                    return qIdx + 1;
                }
                else if (ShowStart == Visibility.Visible)
                {
                    return 0;
                }
                return -1;
            }
        }

        private bool _IsCopyCheck = false;
        public bool IsCopyCheck
        {
            get { return _IsCopyCheck; }
            set { SetProperty(ref _IsCopyCheck, value, ChangedCopyChecked); }
        }

        /// <summary>
        /// Tracks the copy, puts CouponID on the clipboard, and after two seconds unticks
        /// IsCopyCheck. Clipboard and other exceptions are swallowed.
        /// </summary>
        private async Task NewMethod()
        {
            try
            {
                _gA4.Tracing("Survey", "Survey_Complete_button", "Button:copyCoupon");
                Clipboard.SetDataObject(CouponID);


                await Task.Delay(2000);
                // Writing the field directly instead of using the setter keeps ChangedCopyChecked
                // from running again when the box is unticked.
                _IsCopyCheck = false;
                RaisePropertyChanged("IsCopyCheck");
            }
            catch (Exception)
            {

            }
        }
        private void ChangedCopyChecked()
        {
            // Not awaited, so the setter returns at once while the two-second delay runs in the
            // background.
            NewMethod();
        }

        private string _Title;
        public string Title
        {
            get { return _Title; }
            set { SetProperty(ref _Title, value); }
        }

        private string _Tip;
        public string Tip
        {
            get { return _Tip; }
            set { SetProperty(ref _Tip, value); }
        }

        public ICommand NextCommand { get; set; }
        public ICommand PreviousCommand { get; set; }
        public ICommand SubmitCommand { get; set; }
        public ICommand StartCommand { get; set; }
        public ICommand NotNowCommand { get; set; }
        public ICommand BuyCommand { get; set; }

        private Action<bool> _closeCallback;
        private Action<bool?> _submitCallback;
        /// <summary>
        /// Indexed by zero-based question position. An entry holds the jump length that landed on
        /// that position, so OnPrevious can jump back over the skipped questions. It is sized to
        /// the question count in LoadQuestion.
        /// </summary>
        private int[] lastQOffests;

        /// <summary>
        /// Shows the page for qIdx: it sets the button layout, reuses the existing model for that
        /// question or builds and wires a new one, and recomputes NextEnabled.
        /// </summary>
        private void CreateUI()
        {
            // Next stays disabled unless one of the branches below finds a valid answer.
            NextEnabled = false;
            FailedResultPageVisibility = Visibility.Collapsed;
            //设置按钮显示

            if (qIdx == 0)
            {
                // The first page shows only NBtnVisibility. A one-question list also takes this
                // branch, because the qIdx == 0 test comes first.
                PNBtnVisibility = Visibility.Collapsed; NBtnVisibility = Visibility.Visible; PSBtnVisibility = Visibility.Collapsed;
            }
            else if (qIdx == questions.Count - 1)
            {
                // The last page shows only PSBtnVisibility, and every page in between shows
                // PNBtnVisibility.
                PNBtnVisibility = Visibility.Collapsed; NBtnVisibility = Visibility.Collapsed; PSBtnVisibility = Visibility.Visible;
            }
            else
            {
                PNBtnVisibility = Visibility.Visible; NBtnVisibility = Visibility.Collapsed; PSBtnVisibility = Visibility.Collapsed;
            }

            question tq = questions[qIdx];

            // A model already exists when the user comes back by Previous, so their earlier
            // answers are kept rather than rebuilt.
            if (QuestionModels != null && QuestionModels.Any(propa => propa.Idx == qIdx + 1))
            {
                //获得上一回答并设置
                CurrentQuestion = QuestionModels.First(p => p.Idx == qIdx + 1);
                // If choices exist but none is checked, neither branch runs and NextEnabled stays
                // false from the start of CreateUI.
                if (CurrentQuestion.Answers == null ||
                    CurrentQuestion.Answers.Any(p => p.IsChecked))
                {
                    //存在不为空的数据
                    if (CurrentQuestion.Answers != null)
                    {
                        // For a checked option with sub-options, Next needs at least one checked
                        // sub-option. An option without them is enough on its own.
                        AnswerModel anw = CurrentQuestion.Answers.FirstOrDefault(p => p.IsChecked);
                        if (anw.answerModels != null && anw.answerModels.Any())
                        {
                            NextEnabled = anw.answerModels.Any(p => p.IsChecked);
                        }
                        else
                        {
                            NextEnabled = true;
                        }
                    }
                    else
                    {
                        // A text question can go on when it is optional or already has text.
                        NextEnabled = !CurrentQuestion.required || (!string.IsNullOrEmpty(CurrentQuestion.User));
                    }
                }
            }
            else
            {
                if (QuestionModels == null)
                {
                    QuestionModels = new List<QuestionModel>();
                }
                //先创建ViewModel
                QuestionModel model = new QuestionModel()
                {
                    Title = tq.title,
                    Idx = qIdx + 1,
                    TotalCount = questions.Count,
                    required = tq.required,
                };

                // A question with exactly one answer entry is shown as a free-text question, and
                // its required marker is hidden.
                if (tq.answers.Count == 1)
                {
                    model.MainTextBoxVisibility = Visibility.Visible;
                    model.MainSelectionVisibility = Visibility.Collapsed;
                    model.MustAnswer = Visibility.Hidden;

                    var tans = tq.answers.First();
                    model.UserPrompt = tans.user;
                    // Only the prompt matters here. Without a prompt, Next is always enabled; with
                    // one, Next follows the User text on every change.
                    if (tq.answers.Count == 1 && !string.IsNullOrEmpty(model.UserPrompt))
                    {
                        model.PropertyChanged += (s, e) =>
                        {
                            if (e.PropertyName == "User")
                            {
                                var prop = s as QuestionModel;
                                NextEnabled = !prop.required || !string.IsNullOrEmpty(prop.User);
                            }
                        };
                        NextEnabled = (!model.required) || (!string.IsNullOrEmpty(model.User));

                    }
                    else
                    {
                        NextEnabled = true;
                    }
                }
                else
                {
                    // Two or more entries become a choice list, with one AnswerModel per entry in
                    // JSON order. OnSubmit later reports that order as 1-based indexes.
                    model.MustAnswer = Visibility.Visible;
                    model.Answers = new List<AnswerModel>();
                    for (int idx = 0; idx < tq.answers.Count; idx++)
                    {
                        //选择或者其他情况
                        //分为选择 用户输入 或者其他
                        var cans = tq.answers[idx];
                        // Single-choice options share the question title as groupNN, while
                        // multi-choice options get null.
                        AnswerModel anw = new AnswerModel()
                        {
                            prefer = cans.prefer,
                            UserPrompt = cans.user,
                            NeedInput = !string.IsNullOrEmpty(cans.user),
                            groupNN = tq.multi ? null : tq.title,
                        };
                        // A next value is the number of following questions that OnNext skips when
                        // this option is picked.
                        if (cans.next.HasValue)
                        {
                            anw.NextOffset = cans.next.Value;
                        }
                        // Sub-options carry only their text; they have no prompt, group or jump of
                        // their own.
                        if (cans.NodeAnswer != null)
                        {
                            anw.answerModels = new List<AnswerModel>();
                            foreach (var mt in cans.NodeAnswer)
                            {
                                anw.answerModels.Add(new AnswerModel()
                                {
                                    prefer = mt.prefer,
                                });
                            }
                        }
                        // This handler is attached only when NodeAnswer exists but is empty. Such
                        // an option then controls NextEnabled directly through its own IsChecked.
                        if (anw.answerModels != null && !anw.answerModels.Any())
                        {
                            anw.PropertyChanged += (s, e) =>
                              {
                                  if (e.PropertyName == "IsChecked")
                                  {
                                      var prop = s as AnswerModel;
                                      NextEnabled = prop.IsChecked;
                                  }
                              };
                        }

                        model.Answers.Add(anw);
                    }
                    // Every option and sub-option reports to the shared handlers, which recompute
                    // NextEnabled and hide the failure page on any change.
                    foreach (var item in model.Answers)
                    {
                        item.PropertyChanged += Item_PropertyChanged;
                        if (item.answerModels != null)
                        {
                            foreach (var subitem in item.answerModels)
                                subitem.PropertyChanged += itemChildChanged;
                        }
                    }
                }

                QuestionModels.Add(model);

                CurrentQuestion = model;
            }

            // For the question with Idx 19, the second text box is shown instead of the main one.
            if (CurrentQuestion.Idx == 19)
            {
                CurrentQuestion.MainTextBoxVisibility = Visibility.Collapsed;
                CurrentQuestion.SecondTextBoxVisibility = Visibility.Visible;
            }


        }

        /// <summary>
        /// Runs for sub-option changes. Only IsChecked changes recompute Next, but any change hides
        /// the failure page.
        /// </summary>
        private void itemChildChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsChecked")
            {
                RefreshNextEnable();
            }
            FailedResultPageVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Next is allowed when some checked option is complete: either it has no sub-options, or
        /// at least one of its sub-options is checked. For example, checking an option that has
        /// unchecked sub-options gives false, and checking one of those sub-options gives true.
        /// </summary>
        private void RefreshNextEnable()
        {
            var checkedIt = CurrentQuestion.Answers.Where(p => p.IsChecked).ToList();
            NextEnabled = CurrentQuestion.Answers.Any(p => p.IsChecked &&
                ((p.answerModels == null || !p.answerModels.Any()) ||
                p.answerModels.Any(sub => sub.IsChecked)));
        }

        private void Item_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {

            if (e.PropertyName == "IsChecked")
            {
                RefreshNextEnable();
            }
            FailedResultPageVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Builds one Answer_send per question in Idx order, plus empty entries for skipped
        /// questions. It then serializes the list into the send model and submits it. Submit stays
        /// disabled until the request fails.
        /// </summary>
        private async void OnSubmit()
        {
            FailedResultPageVisibility = Visibility.Collapsed;
            Submiting = Visibility.Visible;
            SubmitEnable = false;
            _gA4.Tracing("Survey", "Survey_Submit", _wayLable);

            List<Answer_send> ansmodels = new List<Answer_send>();
            foreach (var item in QuestionModels.OrderBy(p => p.Idx).ToList())
            {
                // Text questions send just the typed text, with an empty string when nothing was
                // entered.
                if (item.Answers == null)
                {
                    ansmodels.Add(new Answer_send() { user = item.User ?? "" });
                }
                else
                {
                    //单选情况
                    Answer_send pmodels = new Answer_send();
                    // Choice answers become a list of one-entry dictionaries, each keyed by the
                    // 1-based option position.
                    pmodels.prefer = new List<Dictionary<int, Answer_send>>();
                    int lastN = 0;
                    foreach (var anitem in item.Answers)
                    {
                        if (anitem.IsChecked)
                        {
                            // IndexOf finds the option's position in the list, so the key matches
                            // the option's place in the JSON answers.
                            int idxN = item.Answers.IndexOf(anitem) + 1;
                            Dictionary<int, Answer_send> aansd = new Dictionary<int, Answer_send>();
                            Answer_send tans = new Answer_send();
                            aansd.Add(idxN, tans);
                            //其他数据给出
                            if (anitem.answerModels != null)
                            {
                                tans.prefer = new List<Dictionary<int, Answer_send>>();
                                //子选择情况
                                foreach (var subitem in anitem.answerModels)
                                {
                                    if (subitem.IsChecked)
                                    {
                                        //OnlyAnswer上传情况
                                        Answer_send oans = new Answer_send();
                                        oans.user = subitem.User;
                                        int idx = anitem.answerModels.IndexOf(subitem) + 1;
                                        // Checked sub-options are sent only as their 1-based
                                        // position with a null value, so the sub-option's User
                                        // text is not included.
                                        tans.prefer.Add(new Dictionary<int, Answer_send>()
                                        {
                                            { idx, null }
                                        });
                                    }
                                }
                                aansd[idxN] = tans;
                                pmodels.prefer.Add(aansd);
                            }
                            else
                            {
                                // Text typed into an option's input box is sent with that option's
                                // entry.
                                if (!string.IsNullOrEmpty(anitem.User))
                                {
                                    tans.user = anitem.User;
                                }
                                pmodels.prefer.Add(aansd);
                                // Only a checked option without sub-options can set a jump. If
                                // several are checked, the last one wins.
                                if (anitem.NextOffset > 0)
                                {
                                    lastN = anitem.NextOffset;
                                }
                            }
                        }
                    }
                    ansmodels.Add(pmodels);
                    // Skipped questions were removed in OnNext, so placeholders keep later answers
                    // in their question's position. For example, a jump of 2 on question 3 adds
                    // two empty entries, and question 6's answer stays sixth.
                    if (lastN > 0)
                    {
                        //针对线性对于之后的结果提示
                        for (int i = 0; i < lastN; i++)
                        {
                            ansmodels.Add(new Answer_send());
                        }
                    }
                }

            }
            // This is false only when no question models exist, in which case nothing is sent and
            // the submitting state is left on.
            if (ansmodels.Count > 0)
            {
                // A null result tells the caller that a submission has started. True or false
                // follows once the request completes.
                _submitCallback?.Invoke(null);
                // With these settings, null members are left out of both the answer list and the
                // outer send model.
                JsonSerializerSettings setting = new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore };
                string answers = calriVioJsonConvert.SerializeObject(ansmodels, setting);
                _sendModel.answer = answers;
                // Uses the original, un-normalized language passed to the constructor.
                _sendModel.lang = Module.AnyQuestionnaire
                    .Utilities.UITool.ConvertLanguage(_lang);
                if (await ServiceAPI.Submit(calriVioJsonConvert.SerializeObject(_sendModel, setting)))
                {
                    ShowQuestion = Visibility.Collapsed;
                    // The VIP result page needs paid to be exactly "1". Every other value shows
                    // the free page.
                    if (_sendModel.paid == "1")
                    {
                        VIPResultPageVisibility = Visibility.Visible;
                        ControlHeight = 510;
                    }
                    else
                    {
                        FreeResultPageVisibility = Visibility.Visible;
                        ControlHeight = 510;
                    }
                    ControlWidth = 668;
                    _gA4.Tracing("Survey", "Survey_Complete_Show", _wayLable);
                    _submitCallback?.Invoke(true);
                }
                else
                {
                    _submitCallback?.Invoke(false);
                    // Setting this on the UI dispatcher also starts the five-second auto-hide
                    // timer, which is a DispatcherTimer.
                    System.Windows.Application.Current.Dispatcher.Invoke<Visibility>(() =>
                    {
                        return this.FailedResultPageVisibility = Visibility.Visible;
                    });
                    // Re-enabling Submit lets the user retry with the same answers.
                    Submiting = Visibility.Collapsed;
                    SubmitEnable = true;
                }
            }
        }



        /// <summary>
        /// Steps back one question, then further back by any jump that landed on the current page.
        /// For example, if question 3 jumped by 2 to question 6, going back from 6 does qIdx 5 → 4,
        /// reads lastQOffests[5] = 2, and returns to qIdx 2 (question 3).
        /// </summary>
        private void OnPrevious()
        {
            _gA4.Tracing("Survey", "Survey_Previous", $"Question:{qIdx + 1}");
            qIdx--;
            //特殊情况处理,针对问题列表
            int offset = lastQOffests[CurrentQuestion.Idx - 1];
            // CurrentQuestion.Idx - 1 is the qIdx before the decrement, which is the slot where
            // OnNext stored the jump that led here.
            qIdx -= offset;
            CreateUI();
            // startIndex counts pages visited rather than question numbers, so it goes down by one
            // whatever the jump size.
            CurrentQuestion.CreatePageCount(--startIndex);
        }
        /// <summary>
        /// Advances to the next question, or past as many questions as the first checked option's
        /// NextOffset says. It records that jump for OnPrevious.
        /// </summary>
        private void OnNext()
        {
            // The post-increment logs the 1-based number of the page being left while moving qIdx
            // forward by one.
            _gA4.Tracing("Survey", "Survey_Next", $"Question:{qIdx++ + 1}");
            if (CurrentQuestion.Answers != null)
            {
                //下一个问题
                AnswerModel ans = CurrentQuestion.Answers.FirstOrDefault(p => p.IsChecked);
                // The jump is stored at the landing index. A NextOffset of 0 writes 0 to the next
                // slot, which clears any jump recorded there by an earlier answer.
                lastQOffests[qIdx + ans.NextOffset] = ans.NextOffset;
                //需要更改前面的题目使得线性
                for (int idx = 1; idx <= ans.NextOffset; idx++)
                {
                    // Dropping the models of skipped questions keeps their stale answers out of
                    // OnSubmit. Those questions are rebuilt fresh if a later answer reaches them.
                    var delquestion = QuestionModels.FirstOrDefault(p => p.Idx == CurrentQuestion.Idx + idx);
                    if (delquestion != null)
                        QuestionModels.Remove(delquestion);
                }
                // With a jump of 2 from qIdx 2, qIdx goes 3 → 5, so question 6 is shown next.
                qIdx += lastQOffests[qIdx + ans.NextOffset];
            }
            CreateUI();
            // Moves the page counter forward by one. After a jump it is lower than the question
            // number; for example, it is 4 on question 6 after skipping 4 and 5.
            CurrentQuestion.CreatePageCount(++startIndex);
        }

        /// <summary>
        /// Page counter shown by CreatePageCount. It starts at 1 for the first page and changes by
        /// one on each Next or Previous.
        /// </summary>
        private int startIndex = 1;

        /// <summary>
        /// 加载JSON问卷数据
        /// 嵌入资源位于资源查看器-资源-嵌入文件
        /// </summary>
        private void LoadQuestion()
        {
            try
            {
                // Takes the first embedded resource whose name ends with Survey-{lang}.json and
                // writes each name it checks to the console.
                Assembly assembly = Assembly.GetExecutingAssembly();
                var resName = assembly.GetManifestResourceNames().FirstOrDefault(p =>
                {
                    Console.WriteLine(p);
                    return p.EndsWith(_filename);
                });
                using (var stm = assembly?.GetManifestResourceStream(resName))
                using (var stmReader = new StreamReader(stm))
                {
                    string text = stmReader.ReadToEnd();
                    questions = calriVioJsonConvert.DeserializeObjectList<question>(text);
                    if (questions != null)
                    {
                        // lastQOffests gets one slot per question, matching the qIdx range used by
                        // OnNext and OnPrevious.
                        lastQOffests = new int[questions.Count];
                    }
                }
            }
            catch (Exception exc)
            {
                // Any failure here is only written to debug output. If the exception comes before
                // the assignment, questions keeps the empty list it started with.
                Debug.WriteLine($"加载问卷数据异常{exc.Message}");
            }
        }
    }
}
