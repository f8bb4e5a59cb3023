using System.Collections.Generic;

namespace Module.AnyQuestionnaire.Model
{
    /// <summary>
    /// One question of the survey file (Survey-xx.json). One answer entry makes a free-text
    /// question, more make a choice list; multi lets several choices be checked.
    /// </summary>
    public class question
    {
        public string title { get; set; }
        public bool required { get; set; }
        public bool multi { get; set; }
        public List<answer> answers { get; set; }
    }

    /// <summary>
    /// A choice (prefer) or, with user, the prompt of a text box; next skips that many of the
    /// following questions; NodeAnswer holds sub-choices.
    /// </summary>
    public class answer
    {
        public string prefer { get; set; }
        public string user { get; set; }
        public int? next { get; set; }
        public List<answer> NodeAnswer { get; set; }
    }

    /// <summary>
    /// One answer as sent: the typed text, or the 1-based numbers of the checked choices.
    /// </summary>
    public class Answer_send
    {
        public string user { get; set; }
        public List<Dictionary<int, Answer_send>> prefer { get; set; }
    }

    /// <summary>
    /// What ServiceAPI.Submit sends: answer is the answers' JSON.
    /// </summary>
    public class questionsendmodel
    {
        public string answer { get; set; }
        public string lang { get; set; }
        public string topic { get; set; }
        public string product { get; set; }
        public string source { get; set; }
        public string country { get; set; }
        public string paid { get; set; }
        public string userid { get; set; }
        public string email { get; set; }
        public string version { get; set; }
    }
}
