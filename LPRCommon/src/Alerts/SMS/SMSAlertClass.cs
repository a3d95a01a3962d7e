/*
 * Declares an internal SMS alert type whose only member is an empty constructor.
 */
using System.Timers;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using LPRCommon.Utility.SystemTools;

namespace LPRCommon.Alerts.SMS
{
 internal class SMSAlertClass
 {
  public SMSAlertClass()
  {
  }
 }
}
