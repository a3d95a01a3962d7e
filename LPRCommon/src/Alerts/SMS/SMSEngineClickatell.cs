/*
 * Sends SMS through the Clickatell HTTP gateway in a single request for all numbers. SendMessage
 * posts the whole list and scans the reply line by line, treating any line that starts with ERR as
 * a failure. Post always returns text in that line format and makes up an 'ERR: 500,' line when
 * the HTTP call fails.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Net;
using System.Net.Http;
using System.IO;
using System.Text;
using LPRCommon.Utility.ErrorHandler;


namespace LPRCommon.Alerts.SMS
{
     public class SMSEngineClickatell : SMSEngineClass
    {

        protected string _ApiID;

        public string ApiID
        {
         get
         {
          return _ApiID;
         }
         set
         {
          _ApiID = value;
         }
        }
         public SMSEngineClickatell()
        {
            
         }
         public override   bool  SendMessage(string message,string cellnumber, out string ErrorMessage)
        {
         bool Success = true;
         ErrorMessage = "";
         // Only semicolons are turned into commas, and the list goes out unchanged, blanks and
         // spaces included, as one 'to' field.
         cellnumber = cellnumber.Replace(';', ',');
         string[] result = Post(message, cellnumber).Split(new char[]{'\n'});
         foreach (string s in result)
         {
          if (s.StartsWith("ERR"))
          {
           // Drops the four-character 'ERR:' prefix and takes the text after the first comma, so
           // 'ERR: 500,Page not found.' gives 'Page not found.'. Each ERR line adds its own Error
           // line.
           string[] error = s.Remove(0, 4).Split(new char[]{','});
           ErrorMessage += "Error: " + error[1] + "\n";
           Success = false;
          }
         }
         // Any reply without an ERR line, including an empty one, counts as success and replaces
         // ErrorMessage with 'Success'.
         if (Success)
         {
          ErrorMessage = "Success";
         }
         return Success;

          
        }

         protected  string Post(string message, string cellnumber)
        {
            String result = "";
                var nameValueCollection = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("user", _Username),
                new KeyValuePair<string, string>("api_id", _ApiID),
                new KeyValuePair<string, string>("password", _Password),
                new KeyValuePair<string, string>("text", message),
                new KeyValuePair<string, string>("to", cellnumber),
            };
         
            var content = new FormUrlEncodedContent(nameValueCollection);
            var handler = new HttpClientHandler();
            var httpClient = new HttpClient(handler);
            try
            {
             var request = new HttpRequestMessage(HttpMethod.Post, _URL);
             request.Headers.ExpectContinue = false;
             request.Content = content;
             var response = httpClient.SendAsync(request);
            response.Wait();
             var httpResponse = response.Result;
            
             if(httpResponse.StatusCode == HttpStatusCode.OK)
             {
              result =  new StreamReader(httpResponse.Content.ReadAsStreamAsync().Result, Encoding.UTF8).ReadToEnd();
             }
            else
            {
                string error = "Error accessing server.";
                if (httpResponse.StatusCode == HttpStatusCode.NotFound)
                {
                    error = "Page not found.";
                }
                // Built in the same shape as a gateway error line, so SendMessage handles HTTP
                // failures and exceptions like any other error.
                result = "ERR: 500," + error;
            }
            }
            catch(Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.ToString(), ex);
                String exceptionMessage = "";
                Exception tmp = ex;
                do
                {
                 exceptionMessage = tmp.Message;
                    tmp = tmp.InnerException;
                }
                while(tmp!=null);
                result = "ERR: 500," + exceptionMessage;
            }

            return result.Trim();
        }

        
    }
}
