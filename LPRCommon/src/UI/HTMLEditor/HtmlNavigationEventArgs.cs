/*
 * Event data for a navigation to a URL, which a handler can cancel by setting Cancel.
 */
namespace LPRCommon.UI.HTMLEditor
{
    using System;

    public class HtmlNavigationEventArgs : EventArgs
    {
        /// <summary>
        /// Cancel starts false, and Url is fixed at construction.
        /// </summary>
        private bool _cancel;
        private string _url = string.Empty;

        public HtmlNavigationEventArgs(string url)
        {
            this._url = url;
        }

        public bool Cancel
        {
            get
            {
                return this._cancel;
            }
            set
            {
                this._cancel = value;
            }
        }

        public string Url
        {
            get
            {
                return this._url;
            }
        }
    }
}
