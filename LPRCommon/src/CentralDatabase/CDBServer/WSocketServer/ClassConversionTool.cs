/*
 * Converts an object to type T by serialising it to JSON and reading that text back as T; null
 * input or any failure returns null, and failures are logged.
 */
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.CentralDatabase.CDBServer.WSocketServer
{
	public class ClassConversionTool
	{
		public static T Convert<T>(object i) where T : class
		{
			if(i is null)
			{
				return null;
			}
			
			T returnValue = (T)null;
			
			try
			{
				returnValue = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(Utility.JSONUtilities.SerialiseToString(i));
			}
			catch (System.Exception ex)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Convert Error: " + ex.Message, ex);
			}
			
			
			return returnValue;
		}
	}
}
