/*
 * Sends text messages and checks credit through an HTTP gateway that answers with a short
 * JSON-like object, which is parsed by hand into an SMSResult. Both public calls build a URL and
 * fetch it through DownloadString. Any exception during the fetch becomes error code 1 with the
 * exception's message, and only a fetched reply reaches ParseServerResult. The parser strips the
 * outer characters, splits the reply into key-value pairs, and copies the error, status and credit
 * fields, falling back to fixed values when a key is missing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Net;
using System.Collections.Specialized;

namespace ApplicationEngine
{
    public class SMSGatewayXwireless : ISendSMS
    {
        public SMSGatewayXwireless(string username, string password)
        {
            this.username = username;
            this.password = password;
        }

        /// <summary>
        /// Utility method for creating Url
        /// </summary>
        private string BuildUrl(string method, string sender, string msg, string destinationNumbers)
        {
            // The method argument chooses the API action. Sender, recipients and message are
            // encoded as ISO-8859-1, the credentials use the UTF-8 default of UrlEncode, and the
            // reply format is fixed to json.
            string url = "http://smsc.xwireless.net/API/WebSMS/Http/v3.0/?" +
                                  "method=" + method +
                                  "&username=" + HttpUtility.UrlEncode(username) +
                                  "&password=" + HttpUtility.UrlEncode(password) +
                                  "&sender=" + HttpUtility.UrlEncode(sender, Encoding.GetEncoding("ISO-8859-1")) +
                                  "&to=" + HttpUtility.UrlEncode(destinationNumbers, Encoding.GetEncoding("ISO-8859-1")) +
                                  "&message=" + HttpUtility.UrlEncode(msg, Encoding.GetEncoding("ISO-8859-1")) +
                                  "&international=1&format=json";
            return url.Trim();
        }

        /// <summary>
        /// Check Credit Balance
        /// </summary>
        private string CheckCreditUrl()
        {
            // Carries only the credentials and the credit_check method, on a different API path
            // from BuildUrl.
            string url = "http://smsc.xwireless.net/API/WebSMS/Http/v1.0a/?" +
                          "method=credit_check&username=" + HttpUtility.UrlEncode(username) +
                          "&password=" + HttpUtility.UrlEncode(password) + 
                          "&format=json";
            return url;
        }

        #region ISendSMS Members
        /// <summary>
        /// Check Balance
        /// </summary>
        public SMSResult CheckCreditBalance()
        {
            string msg = null;
            SMSResult smsresult = null;
            string url = CheckCreditUrl();
            try
            {
                msg = DownloadString(url);
            }
            catch (Exception ex)
            {
                smsresult = new SMSResult();
                smsresult.ErrorCode = 1;
                smsresult.ErrorMessage = ex.Message;
            }
            // A null result here means the download succeeded, so only a fetched reply is parsed.
            if (smsresult == null)
                smsresult = ParseServerResult(msg);

            return smsresult;
        }

        /// <summary>
        /// Sending SMS through XWIRELESSGateway
        /// </summary>
        public SMSResult sendSMS(string msgsender, string destinationaddr, string message)
        {
            string msg = null;
            string url;
            SMSResult smsresult = null;
            string composeUrl = BuildUrl("compose", msgsender, message, destinationaddr);
            long number;
            // The sender is already in the URL as sender. A numeric one such as "12345" is also
            // added as sourceAddr, and any other sender as URL-encoded fromAlpha.
            if (long.TryParse(msgsender, out number))
            {
                url = composeUrl + "&sourceAddr=" + msgsender;
            }
            else
            {
                url = composeUrl + "&fromAlpha=" + HttpUtility.UrlEncode(msgsender, Encoding.GetEncoding("ISO-8859-1"));
            }
            try
            {
                msg = DownloadString(url);
            }
            catch (Exception ex)
            {
                smsresult = new SMSResult();
                smsresult.ErrorCode = 1;
                smsresult.ErrorMessage = ex.Message;
            }
            if (smsresult == null)
                smsresult = ParseServerResult(msg);

            return smsresult;
        }
        #endregion

        /// <summary>
        /// Utility method for downloading the server response
        /// </summary>
        private string DownloadString(string URL)
        {
            using (WebClient client = new WebClient())
                try
                {
                    return client.DownloadString(URL);
                }
                catch (WebException we)
                {
                    throw new WebException("Error occurred while connecting to server. " + we.Message, we);
                }
        }

        /// <summary>
        /// Utility method for  formatting XWIRELESS response message 
        /// </summary>
        private SMSResult ParseServerResult(string SResult)
        {
            // {"status1":"OK","credit":  1525,"availablecredit":  1505,"validity":  'MAY 10 2010'}
            string body = SResult.Remove(0, 2).Trim();
            // Together with the line above, this cuts two characters off each end of the reply, so
            // the reply must be at least four characters long. For a reply shaped like the sample,
            // the brace and its neighbouring quote go from each end.
            body = body.Remove(body.Length - 2, 2);
            SMSResult smsresult = new SMSResult();

            // A reply with no comma is taken as a bare failure message: balance and purchased
            // credit become -1 and the error code becomes 1.
            if (!body.Contains(",")) // failure
            {
                smsresult.Balance = -1;
                smsresult.ErrorCode = 1;
                smsresult.ErrorMessage = body;
                smsresult.TotalCreditPurchased = -1;
                smsresult.Success = false;
            }
            else
            {
                string[] data = body.Split(',');
                HybridDictionary responseData = new HybridDictionary();

                foreach (string s in data)
                {
                    // Pairs are split on ',' and each pair on ':', so keys keep their quotes,
                    // which is why the lookups below use quoted keys such as "\"error\"". Add
                    // throws if a key appears twice.
                    string[] res = s.Split(':');
                    responseData.Add(res[0], res[1]);
                }
                try
                {
                    // A missing key makes the indexer return null, so ToString throws
                    // NullReferenceException and the error code falls back to 0. A present but
                    // non-numeric value throws FormatException, which is not caught here.
                    smsresult.ErrorCode = int.Parse(responseData["\"error\""].ToString());
                }
                catch (NullReferenceException)
                {
                    smsresult.ErrorCode = 0;
                }
                try
                {
                    // Remove(0, 1) drops the first character of the value. If status is missing,
                    // the message depends on the error code already found.
                    smsresult.ErrorMessage = responseData["\"status\""].ToString().Remove(0, 1);
                }
                catch (Exception ex)
                {
                    if (smsresult.ErrorCode == 0)
                    {
                        smsresult.ErrorMessage = "Message Sent Succesfully";
                    }
                    else
                    {
                        smsresult.ErrorMessage = ex.Message;
                    }
                }
                try
                {
                    // Quotes and spaces are stripped before parsing, so a value like "  1505"
                    // gives a balance of 1505.
                    string av = responseData["\"availablecredit\""].ToString();
                    av = av.Replace("\"", "");
                    smsresult.Balance = Double.Parse(av.Trim());
                    smsresult.TotalCreditPurchased = Double.Parse(
                        responseData["\"credit\""].ToString().Replace("\"", "").Trim()
                        );
                    smsresult.Validity = responseData["\"validity\""].ToString().Remove(0, 1) + " days";
                }
                catch (Exception ex1)
                {
                    
                    // Any missing or unparsable credit field is logged with the method and file
                    // name, and all three credit fields get their failure values.
                    FileUtility.WriteToLogFile(ex1.Message +" ParseServerResult(str),SMSGatewayXwireless.cs");
                    smsresult.Balance = -1;
                    smsresult.TotalCreditPurchased = -1;
                    smsresult.Validity = "invalid";
                }
                // Success depends on the error code alone, so a reply without an error key counts
                // as success.
                smsresult.Success = smsresult.ErrorCode == 0;
            } //end test for Failure
            return smsresult;

        }

        private string username, password;
    }//End Class
}
