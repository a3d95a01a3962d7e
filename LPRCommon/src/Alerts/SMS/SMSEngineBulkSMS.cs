/*
 * Sends SMS alerts through the BulkSMS HTTP gateway, with one request per number. SendMessage
 * splits the number list and calls InternalSendMessage for each number. InternalSendMessage
 * retries SendSMS while the gateway reports a temporary status, then turns the last status code
 * into readable text. SendSMS calls Post and parses the pipe-separated reply into a Hashtable with
 * success, api_status_code, api_message, api_batch_id and details keys. Post always returns a
 * string of that shape and makes up a status 500 reply when the HTTP call fails. The remaining
 * helpers build alternative encoded request bodies and headers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;

using System.Web;
using LPRCommon.Utility.ErrorHandler;



namespace LPRCommon.Alerts.SMS
{
public     class SMSEngineBulkSMS : SMSEngineClass
    {
        /// <summary>
        /// With num_retries at 2, each number gets at most two sends, and after a retryable failure
        /// the wait grows by this factor, from 3 to 12.
        /// </summary>
        private int retry_growth_factor = 4;
        private int num_retries = 2;

         public SMSEngineBulkSMS()
        {
            
         }
         public override   bool  SendMessage(string message,string cellnumber, out string ErrorMessage)
        {
            bool Success = true; ;
          ErrorMessage = "";
          // Semicolons and commas both separate numbers, so 'a;b,,c' gives a, b and c, with the
          // blank entry skipped. Each number is sent on its own, so one failure makes the result
          // false without stopping the others. The error texts are joined with no separator.
          cellnumber = cellnumber.Replace(';', ',');
          string[] nums = cellnumber.Split(new char[] { ',' });
          foreach (string num in nums)
          {
              if (num.Trim().Length > 0)
              {
                  string err = "";
              if (!InternalSendMessage(message, num, out err))
                  {
                      Success = false;
                      ErrorMessage += err;
                  }
              }
          }
          return Success;

          
        }

         protected bool InternalSendMessage(string message, string cellnumber, out string ErrorMessage)
         {
             Hashtable result = null;
             bool success = false;
             ErrorMessage = "";
             // Passed to Thread.Sleep, so it is in milliseconds: the first retry waits 3 ms and a
             // further one would wait 12 ms.
             int retry_interval = 3;
         string msg = seven_bit_message(Username, Password, cellnumber, message);

             // Each pass makes a fresh HTTP request through SendSMS, and result keeps the reply of
             // the last pass, which the failure branch below reads.
             for (int i = 0; i < num_retries; i++)
             {       // (num_retries should be greater than one to retry.)

		 // See the documentation for the SendSMS function below to see
		 // what the result array contains after the method returns.
             result = SendSMS(message, cellnumber);
		 
		 // evaluate the result hashtable to see if we sent the SMS or not
		 // and break from the loop if we succeeded.
             if ((int)result["success"] == 1)
             {

			 // success! the SMS was sent.
                 Console.WriteLine(formatted_server_response(result));
                 success = true;
                 ErrorMessage = "Succes";
				 break;
             }
			 
			 // at this point we failed to send the SMS.

			 // evaluate the API status code to see if it is worth
			 // retrying or not.
             int api_status;
             int.TryParse((string)result["api_status_code"], out api_status);
             // Only statuses 40, 26 and 28 are retried, which the switch below describes as
             // temporary unavailability and upstream credit or quota limits. Any other status,
             // including the 500 that Post makes up, ends the loop at once.
             if (api_status == 40 || api_status == 26 || api_status == 28)
             {
				 // This means the server had a temporary problem,
				 // sleep for a bit and then retry.

                 System.Threading.Thread.Sleep(retry_interval);
                 // Grows the wait fourfold, so 3 becomes 12.
                 retry_interval *= retry_growth_factor;
             }
             else
             {
				 // This indicates a problem that we cannot retry.
				 // There was either a fatal error in our API or a
				 // bogus username/password/whatever.
                 break;
             }

         }

         

         // Any earlier text is replaced. A known status code maps to a fixed description, an
         // unknown one keeps 'Failed:', and the server's own message is appended after a line
         // break. For example, code 23 with message x gives 'Authentication failure.' followed by
         // x.
         if (!success)
         {
             ErrorMessage = "Failed:"; 
			 // showing results of attempt to SMS.
        String code = (string)result["api_status_code"];
         String descr = (string)result["api_message"];
         // Codes 0 and 1 count as success in SendSMS. They only reach this switch when success was
         // 0 for another reason, such as a reply that did not split into three parts.
         switch (code)
             {
                 case "0": 
                     ErrorMessage = "In progress.";
                     break; 
                 case "1":
                     ErrorMessage = "Scheduled.";
                     break;
                 case "22":
                                    ErrorMessage = "Internal fatal error.";
                     break;
                 case "23":
                     ErrorMessage = "Authentication failure.";
                     break;
                 case "24":
                     ErrorMessage = "Data validation failed.";
                     break;
                 case "25":
                     ErrorMessage = "You do not have sufficient credits.";
                     break;
                 case "26":
                     ErrorMessage = "Upstream credits not available.";
                     break;
                 case "27":
                     ErrorMessage = "You have exceeded your daily quota.";
                     break;
                 case "28":
                     ErrorMessage = "Upstream quota exceeded.";
                     break;
                 case "40":
                     ErrorMessage = "Temporarily unavailable.";
                     break;
                 case "201":
                     ErrorMessage = "Maximum batch size exceeded.";
                     break;
             }
         ErrorMessage +="\n\r" + descr;
         }

         return success;
         }



         
        /// <summary>
        /// Builds a readable report from a SendSMS Hashtable; a key that is absent adds an empty
        /// string. InternalSendMessage uses it only after a successful send, to write to the
        /// console.
        /// </summary>
        protected  string formatted_server_response(Hashtable result)
        {
            string report = "";
            if ((int)result["success"] == 1)
            {
                report += "Success: batch ID " + (string)result["api_batch_id"] + "API message: "
                                            + (string)result["api_message"] + "\n" +
                               "Full details " + (string)result["details"];
            }
            else
            {
                report += "Fatal error: HTTP status " + (string)result["http_status_code"] +
                          " API status " + (string)result["api_status_code"] +
                          " API message " + (string)result["api_message"] + "\n" +
                          "Full details " + (string)result["details"];
            }

            return report;
        }

        /// <summary>
        /// Sends once and converts the reply into a Hashtable. For example, '0|msg|123' gives
        /// api_status_code '0', success 1 and api_batch_id '123' followed by the newline that Post
        /// appends. A reply of '23|msg|0' gives success 0. A reply that does not split into exactly
        /// three parts is treated as a failure whatever its code.
        /// </summary>
        protected  Hashtable SendSMS(string message,string cellnumber)
        {
            string server_response = Post(message,cellnumber);

            Hashtable result = new Hashtable();
	// at this point server_response contains a string consisting of three parameters
	// separated by pipe (|) characters.  These parameters represent the following:
	//
	//      status code | status string | api_batch_id
	//
	//  if successful, then the status code will be "0" and the api_batch_id will 
	//  be set to the batch ID.
	//
	//  If we failed to send the SMS for some reason, the status code will be non-zero
	//  and the status string will contain the reason.  In this case api_batch_id will
	//  be set to zero as well.
	//
	//  To evaluate the results, we need to split the string into its component parts
	//  and then decide what to do based on the results.
	//
            string report = "";
            report += "Response from server: " + server_response + "\n";
        // Splits on every pipe, so a status string that itself contains a pipe yields more than
        // three parts and falls into the failure branch.
        string[] split = server_response.Split(new char[] { '|' });
	
	// the server returns the string delimited by pipes
	// $status_string is of the format status-code status-string api-batch-id
	// pull those apart into handy varibles.
        string status_code = split[0];
         string status_string = split.Length > 1 ? split[1] : "";


	// add these items to the result hashtable so we can do something with it.
	 result.Add("api_status_code",status_code);
	 // The code and message are recorded before the length check, so even a failed parse carries
	 // them.
	 result.Add("api_message",status_string);
	
	// if for some reason we didnt get 3 elements, then something bad has happened
	// and we must handle it appropriately.
	 if (split.Length != 3)
         {
		 // this happens when the server did not send us back three response items,
		 // the usual suspect is invalid login info, bogus URL, or the server being
		 // down.  $server_response should contain a lot of HTML in that case which
		 // you can dump to a log or echo to see what the server is feeding back.
	         result.Add("success",0);
	         report += "Error: could not parse valid return data from server.\n";
             }
             else if (status_code.Equals("0"))
             {
		 // status code 0 means the message was succesfully submitted.
		 // the third part of the return structure is the API batch ID.
	         result.Add("success",1);
                 result.Add("api_batch_id",split[2]);
                 report += "Message sent - batch ID " + split[2] + "\n";
             }
             else if (status_code.Equals("1"))
             {
		 // status code 1 means the message was succesfully scheduled for sending.
		 // the third part of the return structure is the API batch ID.
	         result.Add("success",1);
                 // A scheduled send counts as a success too, but adds nothing to the report.
                 result.Add("api_batch_id",split[2]);
                 
             }
             else
             {
		 // any other status code means there was a fatal error.
	         result.Add("success",0);
                 report += "Error sending: status code " + split[0] +
                           " description: " + split[1] + "\n";
             }

        // details holds the accumulated report, which starts with the raw server reply.
        result.Add("details",report);
         return result;
        }

        /// <summary>
        /// Posts the credentials, message and single number as a form body and blocks until the
        /// reply arrives. It always returns a pipe-separated string: the gateway's body when the
        /// status is 200, and otherwise '500|reason|0' built from the HTTP status or the exception.
        /// This lets SendSMS parse every outcome the same way.
        /// </summary>
        protected string Post(string message, string cellnumber)
        {
            String result = "";
            var nameValueCollection = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("want_report", "0"),
                new KeyValuePair<string, string>("username", _Username),
                new KeyValuePair<string, string>("password", _Password),
                new KeyValuePair<string, string>("message", message),
                new KeyValuePair<string, string>("msisdn", cellnumber),
            };

            var content = new FormUrlEncodedContent(nameValueCollection);
            var handler = new HttpClientHandler();
            var httpClient = new HttpClient(handler);
            try
            {
             var request = new HttpRequestMessage(HttpMethod.Post, URL);
             // Turns off Expect: 100-continue, so the form body goes with the request instead of
             // waiting for an interim server reply.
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
                string error = "Error access server.";
                // Only a 404 gets its own text; every other status except 200 gets the generic
                // error.
                if (httpResponse.StatusCode == HttpStatusCode.NotFound)
                {
                    error = "Page not found.";
                }
                result = "500|" + error + "|0";
            }
            }
            catch(Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.ToString(), ex);
                String exceptionMessage = "";
                Exception tmp = ex;
                // Walks to the innermost exception and keeps only its message, because Wait wraps
                // failures in an AggregateException.
                do
                {
                 exceptionMessage = tmp.Message;
                    tmp = tmp.InnerException;
                }
                while(tmp!=null);
                result = "500|" + exceptionMessage + "|0";
            }

            // Trimmed and ended with exactly one newline, so the last pipe field of the reply
            // carries that newline.
            return result.Trim() + "\n";
        }

        /// <summary>
        /// Rebuilds the text one character at a time, swapping each character found in the table
        /// for its replacement string and copying all others unchanged; an empty body gives an
        /// empty string.
        /// </summary>
        protected string character_resolve(string body)
        {
         Hashtable replace_with_single_chars = new Hashtable();
         replace_with_single_chars.Add('\u03A9',"\u00db");
         replace_with_single_chars.Add('\u0398',"\u00d4");
         replace_with_single_chars.Add('\u0394',"\u00d0");
         replace_with_single_chars.Add('\u03A6',"\u00de");
         replace_with_single_chars.Add('\u0393',"\u00ac");
         replace_with_single_chars.Add('\u039B',"\u00c2");
         replace_with_single_chars.Add('\u03A0',"\u00ba");
         replace_with_single_chars.Add('\u03A8',"\u00dd");
         replace_with_single_chars.Add('\u03A3',"\u00ca");
         replace_with_single_chars.Add('\u039E',"\u00b1");
        string result = "";
         foreach(char c in body)
            {
             if(replace_with_single_chars.ContainsKey(c))
                    {
                     result += ((string)replace_with_single_chars[c]);
                }
                    else
                        {
                         result += c;
            }
         }
         return result;
         }

        /// <summary>
        /// Builds a query string whose credentials and message are URL-encoded as ISO-8859-1, with
        /// the message first passed through character_resolve; the number is appended as given,
        /// without encoding.
        /// </summary>
        protected string seven_bit_message(string username, string password, string msisdn, string message)
        {
        string result  = "";
         result += "username=" + HttpUtility.UrlEncode(username,System.Text.Encoding.GetEncoding("ISO-8859-1"));
         result += "&password=" + HttpUtility.UrlEncode(password,System.Text.Encoding.GetEncoding("ISO-8859-1"));

	 	// message is an alpha7 string that HTTP encode to make it send correctly.
         result += "&message=" + HttpUtility.UrlEncode(character_resolve(message), System.Text.Encoding.GetEncoding("ISO-8859-1"));

	// tells the server we're sending to one phone number only.
         result += "&msisdn=" + msisdn;

	 // we want a status report back for this SMS - you may or may not want to do this.
         result += "&want_report=1";

         return result;
        }

        /// <summary>
        /// Uses the same fields, but sends the message as four hex digits per UTF-16 unit from
        /// stringToHex and adds dca=16bit, so 'Hi' becomes 00480069.
        /// </summary>
        protected string unicode_message(string username, string password, string msisdn, string message)
        {

        string result  = "";

	        result += "username=" + HttpUtility.UrlEncode(username, System.Text.Encoding.GetEncoding("ISO-8859-1"));
         result += "&password=" + HttpUtility.UrlEncode(password, System.Text.Encoding.GetEncoding("ISO-8859-1"));

	 	// message is an alpha7 string that HTTP encode to make it send correctly.
         result += "&message=" + stringToHex(message);

	// tells the server we're sending to one phone number only.
         result += "&msisdn=" + msisdn;

	 // tells the server that our submission is 16 bit
         result += "&dca=16bit";

	 // we want a status report back for this SMS - you may or may not want to do this.
         result += "&want_report=1";

         return result;

        }



        /// <summary>
        /// Puts the two fixed hex header strings in front of the message, appends the result
        /// without URL encoding, and marks it dca=8bit.
        /// </summary>
        protected string eight_bit_message(string username,string password,string msisdn,string message)
        {
	 // 8 bit wap push, phone call address for udh to mask the number

	 // push sms headers ( search the web for more details )
         string headers  = "0605040B8423F0"; // source and dest ports
         string udh_header = "DC0601AE"; // tells the phone this is wap push message

	 // we join them together
        string this_message = headers + udh_header + message;
        string result  = "";
         result += "username=" + System.Web.HttpUtility.UrlEncode(username, System.Text.Encoding.GetEncoding("ISO-8859-1"));
         result += "&password=" + System.Web.HttpUtility.UrlEncode(password, System.Text.Encoding.GetEncoding("ISO-8859-1"));

	 	// message is an alpha7 string that HTTP encode to make it send correctly.
         result += "&message=" + this_message;

	 // tells the server we're sending to one phone number only.
         result += "&msisdn=" + msisdn;

	 // tells the server that our submission is 8 bit
         result += "&dca=8bit";

	 // we want a status report back for this SMS - you may or may not want to do this.
         result += "&want_report=1";

         return result;

        }

        /// <summary>
        /// Returns fixed header hex for the named type; wap_push gives the same pair that
        /// eight_bit_message hardcodes. Any other name gives an empty string, and the match is
        /// exact and case-sensitive.
        /// </summary>
        protected string get_headers(string msg_type)
        {
	 // this function returns all the headers you might need to send 8bit sms to a phone
         string headers = "";
         if(msg_type == "wap_push")
         {
             string bind_headers = "0605040B8423F0";
             string udh_header = "DC0601AE";
             headers += bind_headers + udh_header;
         }
         else if(msg_type == "vCard" || msg_type == "vCalendar")
         {
		 // headers required to make vCard/vCalendar attachment messages work.
             string mms_header = "06050423F40000";
             headers += mms_header;
         }
         return headers;
        }

        protected string xml_to_string(string msg_body)
        {
            string converted_string = "conversion";
            return converted_string;
        }

        /// <summary>
        /// Enumerates each char as its int code, turns it into decimal text that Convert.ToUInt32
        /// parses back, and writes it as four lowercase hex digits. For example, 'é' (233) becomes
        /// 00e9, and a surrogate pair becomes two groups.
        /// </summary>
        protected string stringToHex(string s)
        {
	 // utility function which converts an alpha string to hex.
	        string retStr = "";
             foreach(int i in s.ToCharArray())
            {
             retStr += string.Format("{0:x4}",Convert.ToUInt32(i.ToString()));
            }
         return retStr;
        }

    }
   }
