/*
 * Data classes for the browser host's events: the navigation-failure args carry no data, and the
 * new-window args expose a Uri that only this assembly can set.
 */
using System;

namespace UI.Controls.Controls.WinForm.EventArgs
{
    public class WFWebBroswerNavigateFailedEventArgs
    {
        #region ctor
        public WFWebBroswerNavigateFailedEventArgs()
        {

        }
        #endregion
    }
    /// <summary>
    /// New Window Event Args
    /// </summary>
    public class WFWebBroswerNewWindowArgs
    {
        #region Property
        public string Uri { get; internal set; }
        #endregion


        #region ctor

        public WFWebBroswerNewWindowArgs()
        {

        }
        #endregion
    }
}
