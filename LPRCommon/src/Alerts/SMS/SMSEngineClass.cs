/*
 * Base class for SMS gateway engines. It holds the gateway URL and credentials, which subclasses
 * read through the protected fields, and requires a blocking SendMessage. SendMessageAsync runs
 * SendMessage on a background thread and reports the outcome through the SMSSendComplete event.
 */
using System.Threading;
using LPRCommon.Utility.SystemTools;
namespace LPRCommon.Alerts.SMS
{
public abstract class SMSEngineClass : BaseNotificationClass
{
 protected string _URL;
 public string URL
  {
   get
   {
    return _URL;
   }
   set
   {
    _URL = value;
   }
  }
 protected string _Password;
 public string Password
  {
   get
   {
    return _Password;
   }
   set
   {
    _Password = value;
   }
  }
 protected string _Username;
 public string Username
  {
   get
   {
    return _Username;
   }
   set
   {
    _Username = value;
   }
  }

 public delegate void SMSSendCompleteHandler(bool success, string Message);
 /// <summary>
 /// Raised on the SMS thread rather than the caller's thread, with the success flag and error text;
 /// with no subscriber, the outcome is discarded.
 /// </summary>
 public event SMSSendCompleteHandler SMSSendComplete;

 public abstract bool SendMessage(string message,string cellnumber, out string ErrorMessage);
 public void SendMessageAsync(string Message,string cellnumber)
 {
  TrackedThread scheduler = new TrackedThread(new ThreadStart(()=>{
   string Error = "";
   bool success;
   // A gateway reply that cannot be parsed is reported as a failed send, not thrown on this thread.
   try { success = SendMessage(Message, cellnumber, out Error); }
   catch (System.Exception ex) { success = false; Error = ex.Message; }
   if (SMSSendComplete!=null)
   {
   SMSSendComplete(success,Error);
    }
   }))
  { Name = "SMS Thread" };
  scheduler.Start();
  }
 }
}
