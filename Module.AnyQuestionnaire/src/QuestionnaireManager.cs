/*
 * Holds one QuestionnaireManager, created lazily and reached through Instance, with a settable
 * Version number that starts at 2.
 */
using Module.AnyQuestionnaire.ViewModels;
using Module.AnyQuestionnaire.Views;
using System;
using Prism.Regions;
using CommonServiceLocator;
using View = Module.AnyQuestionnaire.Views.QuestionnaireView;

namespace Module.AnyQuestionnaire
{
    public class QuestionnaireManager
    {
        private static QuestionnaireManager _instance;
        public static QuestionnaireManager Instance
        {
            get
            {
                // The object is built on the first read of Instance, and every later read returns
                // that same object.
                if (_instance == null)
                {
                    _instance = new QuestionnaireManager();
                }
                return _instance;
            }
        }

        public int Version { get; set; } = 2;
    }
}
