namespace DataServerClient
{
    public partial class NotificationSetup
    {
        protected class ForumDropDownItem
        {
            public string ID;
            public string Name;
            public ForumDropDownItem(string id, string name)
            {
                ID = id;
                Name = name;
            }

            public override string ToString()
            {
                return Name;
            }
        }

        private class JustParkTriggerListViewItem : System.Windows.Forms.ListViewItem
        {
            public LPRCommon.Config.JustParkNotificationConfig.JP_CameraTrigger Trigger;
            public JustParkTriggerListViewItem(LPRCommon.Config.JustParkNotificationConfig.JP_CameraTrigger trigger)
            {
                Trigger = trigger;
                Text = trigger.DelayInSeconds.ToString();
                SubItems.Add(trigger.Parameters);
            }

            public override string ToString()
            {
                return Trigger.DelayInSeconds.ToString() + " - " + Trigger.Parameters;
            }
        }

        private class CameraTriggerListViewItem : System.Windows.Forms.ListViewItem
        {
            public LPRCommon.Config.CameraNotificationConfig.CameraTrigger Trigger;
            public CameraTriggerListViewItem(LPRCommon.Config.CameraNotificationConfig.CameraTrigger trigger)
            {
                Trigger = trigger;
                Text = trigger.DelayInSeconds.ToString();
                SubItems.Add(trigger.Parameters);
            }

            public override string ToString()
            {
                return Trigger.DelayInSeconds.ToString() + " - " + Trigger.Parameters;
            }
        }

        private class HttpGetURLListViewItem : System.Windows.Forms.ListViewItem
        {
            public LPRCommon.Config.HttpGetNotificationConfig.URLParameters URL;
            public HttpGetURLListViewItem(LPRCommon.Config.HttpGetNotificationConfig.URLParameters url)
            {
                URL = url;
                Text = url.DelayInSeconds.ToString();
                SubItems.Add(url.URL);
            }

            public override string ToString()
            {
                return URL.DelayInSeconds.ToString() + " - " + URL.URL;
            }
        }

        private class FieldListItem
        {
            public string Field;
            public string Description;
            public FieldListItem(string field, string description)
            {
                Field = field;
                Description = description;
            }

            public override string ToString()
            {
                return Description;
            }
        }
    }
}
