/*
 * Sends a text message through an HTTP gateway: sendSMS builds a query-string URL, DownloadString
 * fetches the reply, and ParseServerResult reads the errorcode attribute of the reply's first ack
 * element, where zero means success. Credit checks make no request.
 */
using System.Net;
using System.Text;
using System.Web;
using System.Xml;

namespace ApplicationEngine
{
    public class SMSGatewayVianett : ISendSMS
    {
        public SMSGatewayVianett(string username = "aa", string password = "bb")
        {
            this.username = username;
            this.password = password;
        }

        public SMSResult CheckCreditBalance()
        {
            // No request is made, so the caller gets a fresh result holding only its default
            // values.
            return new SMSResult();
        }

        public SMSResult sendSMS(string msgsender, string destinationaddr, string message)
        {
            // Destination and message are encoded as ISO-8859-1, while the credentials use the
            // UTF-8 default of UrlEncode.
            string url = "http://smsc.vianett.no/ActiveServer/MT/?" +
                            "username=" + HttpUtility.UrlEncode(username) +
                            "&password=" + HttpUtility.UrlEncode(password) +
                            "&destinationaddr=" + HttpUtility.UrlEncode(destinationaddr,Encoding.GetEncoding("ISO-8859-1")) +
                            "&message=" + HttpUtility.UrlEncode(message, Encoding.GetEncoding("ISO-8859-1")) +
                            "&refno=1";
            long number;
            // A sender that parses as a whole number, such as "12345", is sent as sourceAddr; any
            // other sender, such as "Choir", is URL-encoded as fromAlpha.
            if (long.TryParse(msgsender, out number))
            {
                url += "&sourceAddr=" + msgsender;
            }
            else
            {
                url += "&fromAlpha=" + HttpUtility.UrlEncode(msgsender, Encoding.GetEncoding("ISO-8859-1"));
            }

            string result = DownloadString(url);
            SMSResult smsresult = ParseServerResult(result);
            return smsresult;
        }

        #region I helper-methods for client -server logics 
        private string DownloadString(string URL)
        {
            using (WebClient client = new WebClient())
                try
                {

                    return client.DownloadString(URL);
                }
                catch (WebException we)
                {
                    // Only WebException is rewrapped, with a prefixed message and the original as
                    // the inner exception; other exceptions pass up unchanged.
                    throw new WebException("Error occurred while connecting to server. " + we.Message, we);
                }

        }

        private SMSResult ParseServerResult(string ServerResult)
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(ServerResult);
            // The reply must be XML holding an ack element whose errorcode attribute parses as an
            // integer; the element's inner text becomes the message.
            XmlNode x = xmlDocument.GetElementsByTagName("ack")[0];

            SMSResult result = new SMSResult();
            result.ErrorCode = int.Parse(x.Attributes["errorcode"].Value);
            result.ErrorMessage = x.InnerText;
            result.Success = result.ErrorCode == 0;

            return result;
        }
        #endregion

        private string username;
        private string password;
    }


    
}
