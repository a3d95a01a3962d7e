/*
 * Forum > Open: shows one of the data server's forums (phpBB boards) in a browser window. Where no
 * embedded browser can be made (as under Mono without one), the window offers the address to open
 * in the system's browser instead.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using LPRCommon.Config;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.UI.ClientForms
{
    public class ForumForm : Form
    {
        /// <summary>
        /// The forum this window shows; the main form keys its open windows by Forum.GUID.
        /// </summary>
        public PhpBBForumClass Forum { get; protected set; }

        public ForumForm(PhpBBForumClass forum)
        {
            Forum = forum;
            Text = "Forum: " + forum.Name;
            ClientSize = new Size(1000, 700);
            ShowIcon = false;

            string url = ForumUrl(forum);
            try
            {
                WebBrowser browser = new WebBrowser();
                browser.Dock = DockStyle.Fill;
                browser.ScriptErrorsSuppressed = true;
                Controls.Add(browser);
                browser.Navigate(url);
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "No embedded browser for the forum window: " + ex.Message, ex);
                Controls.Clear();
                LinkLabel link = new LinkLabel { Text = url, Location = new Point(12, 12), AutoSize = true };
                link.LinkClicked += (s, e) =>
                {
                    try { Process.Start(url); }
                    catch (Exception pe) { MessageBox.Show("Unable to open " + url + ": " + pe.Message); }
                };
                Controls.Add(link);
                ClientSize = new Size(500, 50);
            }
        }

        /// <summary>
        /// The forum's address as a URL; a bare domain is taken as http.
        /// </summary>
        public static string ForumUrl(PhpBBForumClass forum)
        {
            string domain = (forum.Domain ?? "").Trim();
            if (!domain.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !domain.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                domain = "http://" + domain;
            }
            return domain;
        }
    }
}
