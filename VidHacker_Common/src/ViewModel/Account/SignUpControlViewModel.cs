/*
 * View model for the sign-up step of the login window: it checks the entered email, and on success
 * tells the window's LoginViewModel to move to the sign-up-success step with that email. It
 * inherits the Google sign-in buttons, error tip and loading state from
 * ThirdParyLoginControlViewModel and only relabels the buttons for sign-up. The clickable privacy
 * and terms text is built in InitContent and built again whenever the language changes.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using Project.Structure.SModel;
using Resource.Utilities;
using UI.Controls.Controls;
using Utilities.Extensions;
using Utilities.TWeb;
using Utilities.UI.UI;
using VidHacker_Common.View;

namespace VidHacker_Common.ViewModel.Account
{
    internal class SignUpControlViewModel : ThirdParyLoginControlViewModel
    {
        private string email;
        private object protectConntent;
        private bool emailError;

        /// <summary>
        /// Typing a new email clears both the error text and the error flag, so a stale message
        /// does not stay under a changed address.
        /// </summary>
        public string Email
        {
            get { return email; }
            set
            {
                ErrorTip = "";
                EmailError = false;
                SetProperty(ref email, value);
            }
        }

        public object ProtectConntent
        {
            get { return protectConntent; }
            set { SetProperty(ref protectConntent, value); }
        }

        public bool EmailError
        {
            get { return emailError; }
            set { SetProperty(ref emailError, value); }
        }

        public ICommand CommandSignUp { get; set; }
        public ICommand CommandSignIn { get; set; }

        /// <summary>
        /// The loginWndow field is inherited and must be set before the commands run, since both
        /// navigate through the window's LoginViewModel DataContext.
        /// </summary>
        public SignUpControlViewModel(LoginWndow loginWndow)
        {
            GoogleButtonContent = GetResourceStringValue("SignUp_Google");
            AppleButtonContent = GetResourceStringValue("SignUp_Apple");
            this.loginWndow = loginWndow;
            InitContent();
            LanguageSwitchTool.Instance.LanguageChangedEvent += Instance_LanguageChangedEvent;
            CommandSignUp = new RelayCommand(OnSignup);
            CommandSignIn = new RelayCommand(OnSignIn);
        }

        private void Instance_LanguageChangedEvent()
        {
            InitContent();
        }

        private void OnSignIn()
        {
            (loginWndow.DataContext as LoginViewModel).GoToSignIn();

        }

        /// <summary>
        /// Validates the email and, if it passes, hands it to the sign-up-success step without
        /// contacting the server here.
        /// </summary>
        private void OnSignup()
        {
            ErrorTip = "";
            EmailError = false;
            // An empty email only raises the error flag with no tip text. A malformed one such as
            // "name@" also sets the localized invalid-email message.
            if (string.IsNullOrEmpty(Email))
            {
                EmailError = true;
                return;
            }
            else if (!email.IsValidEmail_Web())
            {
                ErrorTip = GetResourceStringValue("Feedback_Error_Valid_Email");
                EmailError = true;
                return;
            }
            (loginWndow.DataContext as LoginViewModel).GoToSignUpSuccess(Email);
            Loading = false;
        }

        /// <summary>
        /// Builds the agreement line as a TextBlock in which the placeholders {0}, {1} and {2}
        /// become the privacy link, the terms link and a textless hover-tip element, each bound to
        /// its own command.
        /// </summary>
        private void InitContent()
        {
            ICommand privacyCommand = new RelayCommand(OnOpenPrivacy);
            ICommand termsCommand = new RelayCommand(OnOpenTerms);
            ICommand tipCommand = new RelayCommand(OnTip);
            // "{2}" is appended to the localized description so the third placeholder always
            // exists, even though the resource text only carries {0} and {1}.
            TextBlock textBlock = UITool.CreateClickTextBlock($"{GetResourceStringValue("SignUp_Privacy_Desc")}" + "{2}", GetResourceBrushValue("Brush_Explain_Text"), new string[] { "{0}", "{1}", "{2}" }, new[] { GetResourceStringValue("SignUp_Privacy"), GetResourceStringValue("SignUp_Terms"), "" }, new ICommand[] { privacyCommand, termsCommand, tipCommand}, new string[] { "StyleFontButton12", "StyleFontButton12", "HoverImageTip" }, new Thickness(0, 0, 0, 0));
            textBlock.TextAlignment = TextAlignment.Center;
            textBlock.FontSize = 12;
            ProtectConntent = textBlock;
        }

        private void OnTip()
        {
         
        }

        private void OnOpenTerms()
        {
            WebTool.OpenWebPage(GetResourceStringValue("Link_Terms"));
        }

        private void OnOpenPrivacy()
        {
            WebTool.OpenWebPage(GetResourceStringValue("Link_Privacy"));
        }

        protected override void OnThirdPartLoginSuccess(string email)
        {
        }
    }
}
