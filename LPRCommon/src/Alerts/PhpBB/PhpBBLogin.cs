/*
 * A session with one phpBB board over its web forms. Login runs on a background thread: it reads
 * the login form (ucp.php?mode=login), posts the user name and password with the form's hidden
 * fields, keeps the session cookies, reads the forum list from index.php into AvailableForums and
 * then raises OnLoginFinish (IsLoggedIn tells whether it worked) or OnError on an exception.
 * PostNewTopicToForum reads the new-topic form of a forum, uploads each attachment through the
 * form's "add file" step, then submits the subject and message; it returns whether the board
 * accepted the post. Logout ends the session and raises OnLogoutFinish.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using System.Threading;
using LPRCommon.Config;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;

namespace LPRCommon.Alerts.PhpBB
{
    /// <summary>
    /// Every request goes through the one HttpClient built in the constructor, so later Get and
    /// Post calls reuse the cookies and session that Login set up.
    /// </summary>
    public class PhpBBLogin
    {
        /// <summary>
        /// Raised only by the Login thread when an exception escapes it; Logout and
        /// PostNewTopicToForum log their failures and return instead of raising this.
        /// </summary>
        public event EventHandler OnError;
        /// <summary>
        /// Raised on the background login thread even when the board rejected the credentials, so
        /// handlers must read IsLoggedIn and move to their own thread if they touch UI.
        /// </summary>
        public event EventHandler OnLoginFinish;
        public event EventHandler OnLogoutFinish;

        protected PhpBBForumClass Forum;
        /// <summary>
        /// Owns the CookieContainer that holds the login session; replacing or disposing this
        /// client ends the session for every later call.
        /// </summary>
        protected HttpClient Client;
        protected string BaseURL;

        public bool IsLoggedIn { get; protected set; }
        public string LastError { get; protected set; }

        /// <summary>
        /// Forum id to forum name, as listed on the board's index page after login.
        /// </summary>
        public Dictionary<string, string> AvailableForums { get; protected set; }

        public PhpBBLogin(PhpBBForumClass forum)
        {
            Forum = forum;
            AvailableForums = new Dictionary<string, string>();
            // A null domain becomes empty; surrounding spaces and any trailing '/' are removed so
            // that paths beginning with '/' can be appended directly.
            string domain = (forum.Domain ?? "").Trim().TrimEnd('/');
            BaseURL = domain.StartsWith("http", StringComparison.OrdinalIgnoreCase) ? domain : "http://" + domain;
            // Redirects are followed, so each Get and Post returns the final page, which the login
            // and posting checks below inspect.
            HttpClientHandler handler = new HttpClientHandler { CookieContainer = new CookieContainer(), UseCookies = true, AllowAutoRedirect = true };
            Client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(60) };
        }

        public void Login(string username, string password)
        {
            // The call returns at once and the work runs on a TrackedThread, so the caller must
            // wait for OnLoginFinish or OnError before reading IsLoggedIn or AvailableForums.
            new TrackedThread(() =>
            {
                try
                {
                    // The login page is fetched first so its hidden inputs in the form named
                    // "login" can be sent back with the credentials.
                    string page = Get("/ucp.php?mode=login");
                    Dictionary<string, string> fields = GetFormFields(page, "login");
                    // These entries overwrite any same-named inputs read from the page; "login"
                    // stands in for the submit button, which GetFormFields leaves out.
                    fields["username"] = username;
                    fields["password"] = password;
                    fields["login"] = "Login";
                    fields["autologin"] = "on";
                    page = Post("/ucp.php?mode=login", new FormUrlEncodedContent(fields));
                    // Success is taken from the returned HTML containing a logout link, not from
                    // the HTTP status code.
                    IsLoggedIn = page.Contains("mode=logout");
                    // The forum list is refreshed only after a successful login; after a failed
                    // one AvailableForums keeps whatever it held before.
                    if (IsLoggedIn)
                        ReadForums(Get("/index.php"));
                    else
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to log in to forum '" + Forum.Name + "' as " + username + ".");
                }
                catch (Exception ex)
                {
                    // On an exception LastError is set, OnError is raised and the method returns,
                    // so OnLoginFinish is not raised for that attempt.
                    IsLoggedIn = false;
                    LastError = ex.Message;
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error logging in to forum '" + Forum.Name + "': " + ex.Message, ex);
                    OnError?.Invoke(this, EventArgs.Empty);
                    return;
                }
                OnLoginFinish?.Invoke(this, EventArgs.Empty);
            }) { Name = "PhpBB Login" }.Start();
        }

        public void Logout()
        {
            try
            {
                string page = Get("/index.php");
                // The index page's logout link carries the session id; the pattern accepts both
                // "&amp;" and "&". If no link is found, the logout request is sent without a sid.
                Match m = Regex.Match(page, "ucp\\.php\\?mode=logout(?:&amp;|&)sid=([0-9a-fA-F]+)");
                Get("/ucp.php?mode=logout" + (m.Success ? "&sid=" + m.Groups[1].Value : ""));
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error logging out of forum '" + Forum.Name + "': " + ex.Message, ex);
            }
            // The state is cleared and OnLogoutFinish is raised even when the requests above
            // failed and were only logged.
            IsLoggedIn = false;
            OnLogoutFinish?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Attachments are referenced from the message by [attachment=n]filename[/attachment], n being
        /// the index in the array.
        /// </summary>
        public bool PostNewTopicToForum(string forumid, string subject, string message, PhpBBAttachments[] attachments)
        {
            // Runs synchronously on the caller's thread and blocks through every round trip, each
            // one bounded by the client's 60-second timeout.
            try
            {
                // The forum id is URL-escaped and null becomes an empty id; every upload and the
                // final submit post back to this same path.
                string path = "/posting.php?mode=post&f=" + Uri.EscapeDataString(forumid ?? "");
                string page = Get(path);
                Dictionary<string, string> fields = GetFormFields(page, "postform");
                if (attachments != null)
                {
                    // phpBB lists uploaded files newest first; uploading in reverse keeps index n on attachment n.
                    for (int i = attachments.Length - 1; i >= 0; i--)
                    {
                        PhpBBAttachments att = attachments[i];
                        // A null entry or an entry without bytes is skipped, and nothing is
                        // uploaded for it.
                        if (att == null || att.FileContents == null)
                            continue;
                        // Each upload sends the whole form again, including the subject and
                        // message, together with the "add_file" button value and the file part.
                        MultipartFormDataContent upload = BuildForm(fields, subject, message);
                        upload.Add(new StringContent("Add the file"), "add_file");
                        ByteArrayContent file = new ByteArrayContent(att.FileContents);
                        file.Headers.ContentType = new MediaTypeHeaderValue(att.MimeType ?? "application/octet-stream");
                        upload.Add(file, "fileupload", att.Filename);
                        page = Post(path, upload);
                        // The hidden fields are read again from each reply, so the next upload and
                        // the final submit carry the values the board returned after the previous
                        // step.
                        fields = GetFormFields(page, "postform");
                    }
                }
                MultipartFormDataContent form = BuildForm(fields, subject, message);
                form.Add(new StringContent("Submit"), "post");
                page = Post(path, form);
                // The post counts as accepted when the reply mentions viewtopic.php and no longer
                // contains the posting form; a reply that shows the form again is treated as a
                // rejection.
                bool posted = page.Contains("viewtopic.php") && !page.Contains("name=\"postform\"");
                if (!posted)
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "The forum '" + Forum.Name + "' did not accept the new topic in forum " + forumid + ".");
                return posted;
            }
            catch (Exception ex)
            {
                // Failures return false and set LastError; OnError is not raised here.
                LastError = ex.Message;
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error posting to forum '" + Forum.Name + "': " + ex.Message, ex);
                return false;
            }
        }

        /// <summary>
        /// Builds the form from the collected fields but leaves out subject, message and the button
        /// names, so the caller's subject and message appear once and only the button the caller
        /// adds is sent.
        /// </summary>
        private MultipartFormDataContent BuildForm(Dictionary<string, string> fields, string subject, string message)
        {
            MultipartFormDataContent form = new MultipartFormDataContent();
            foreach (var f in fields)
            {
                if (f.Key == "subject" || f.Key == "message" || f.Key == "post" || f.Key == "preview" || f.Key == "save" || f.Key == "add_file")
                    continue;
                form.Add(new StringContent(f.Value ?? ""), f.Key);
            }
            form.Add(new StringContent(subject ?? ""), "subject");
            form.Add(new StringContent(message ?? ""), "message");
            return form;
        }

        /// <summary>
        /// Each link to viewforum.php with an f=digits query entry gives an id and its link text,
        /// with inner tags removed and entities decoded; for example a link to viewforum.php?f=3
        /// with text "Alerts" adds "3" -&gt; "Alerts". The first name seen for an id is kept, and
        /// empty names are skipped.
        /// </summary>
        private void ReadForums(string page)
        {
            AvailableForums.Clear();
            foreach (Match m in Regex.Matches(page, "<a[^>]*href=\"[^\"]*viewforum\\.php\\?(?:[^\"]*?&amp;)?f=(\\d+)[^\"]*\"[^>]*>(.*?)</a>", RegexOptions.Singleline))
            {
                string name = WebUtility.HtmlDecode(Regex.Replace(m.Groups[2].Value, "<[^>]+>", "")).Trim();
                if (name.Length > 0 && !AvailableForums.ContainsKey(m.Groups[1].Value))
                    AvailableForums.Add(m.Groups[1].Value, name);
            }
        }

        /// <summary>
        /// Hidden and text inputs of the named form (or of the whole page when the form is absent).
        /// </summary>
        private static Dictionary<string, string> GetFormFields(string page, string formname)
        {
            // The form is found by an id or name attribute equal to formname. The match ends at
            // the first "</form>" after it, and when no such form exists the whole page is
            // searched instead.
            Match form = Regex.Match(page, "<form[^>]*(?:id|name)=\"" + formname + "\"[^>]*>(.*?)</form>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            string html = form.Success ? form.Groups[1].Value : page;
            Dictionary<string, string> fields = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(html, "<input[^>]*>", RegexOptions.IgnoreCase))
            {
                string type = Attribute(input.Value, "type").ToLower();
                string name = Attribute(input.Value, "name");
                // Inputs without a name, and submit, file, checkbox and radio inputs, are not
                // collected. A later input with the same name overwrites an earlier one.
                if (name.Length == 0 || type == "submit" || type == "file" || type == "checkbox" || type == "radio")
                    continue;
                // Values are HTML-decoded because the form content classes encode them again when
                // the form is sent.
                fields[name] = WebUtility.HtmlDecode(Attribute(input.Value, "value"));
            }
            return fields;
        }

        private static string Attribute(string tag, string name)
        {
            // Only double-quoted attributes preceded by whitespace are matched, so asking for
            // "name" does not match "username"; a missing attribute gives "".
            Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"", RegexOptions.IgnoreCase);
            return m.Success ? m.Groups[1].Value : "";
        }

        private string Get(string path)
        {
            // Blocks on the task, and returns the body whatever the HTTP status is; network errors
            // surface as exceptions to the callers' catch blocks.
            HttpResponseMessage response = Client.GetAsync(BaseURL + path).Result;
            return response.Content.ReadAsStringAsync().Result;
        }

        private string Post(string path, HttpContent content)
        {
            HttpResponseMessage response = Client.PostAsync(BaseURL + path, content).Result;
            return response.Content.ReadAsStringAsync().Result;
        }
    }
}
