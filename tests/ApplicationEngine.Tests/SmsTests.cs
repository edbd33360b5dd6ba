/*
 * Drives SMSUtility and the two gateway classes against SmsGatewayStandIn, which listens on a
 * local port and receives every HTTP request because it is set as the default web proxy. The
 * gateway is built with accounts that each have a username, a password and credit, and it records
 * every message it accepts. The constructor stores the church account in settings for SMSUtility
 * to read, and Dispose shuts the gateway down after each test.
 */
using System;
using System.Linq;
using System.Net;
using Stubs;
using Xunit;

namespace ApplicationEngine.Tests
{
    /// <summary>SMSUtility and both gateway classes, through the SMS gateway stand-in.</summary>
    public class SmsTests : IDisposable
    {
        /// <summary>
        /// Each tuple is a username, a password and starting credit.
        /// </summary>
        private readonly SmsGatewayStandIn gateway = new SmsGatewayStandIn(("church", "secret", 100), ("aa", "bb", 10));

        public SmsTests()
        {
            Database.Setting("SMSUsername", "church");
            Database.Setting("SMSPassword", "secret");
            // Requests that use the default proxy now go to the local gateway port.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + gateway.Port);
        }

        public void Dispose()
        {
            gateway.Dispose();
        }

        [Fact]
        public void SendsThroughTheSettingsAccountAndTakesCredit()
        {
            string text = new string('x', 170);
            // Numbers may contain spaces, an empty item and a leading +. Both real numbers become
            // 234 numbers, and the blank item is dropped. 170 characters make two pages, so two
            // recipients cost 4 of the 100 credits and leave 96.
            var sms = new SMSUtility("Grace", "0803 123 4567, ,+2348051234567", text);
            SMSResult sent = sms.Send();
            Assert.True(sent.Success, sent.ErrorMessage);
            Assert.Equal(new[] { "2348031234567", "2348051234567" }, gateway.Messages.Select(m => m.Destination));
            Assert.All(gateway.Messages, m => Assert.Equal(text, m.Text));
            Assert.Equal("Grace", gateway.Messages[0].Sender);

            SMSResult credit = sms.CheckCreditBalance();
            Assert.True(credit.Success);
            Assert.Equal(96, credit.Balance);
            Assert.Equal(100, credit.TotalCreditPurchased);
        }

        [Fact]
        public void GatewayFailuresComeBackAsResults()
        {
            // With a wrong password, the gateway's refusal text comes back in ErrorMessage and
            // nothing is delivered.
            SMSResult refused = new SMSGatewayXwireless("church", "wrong").sendSMS("Grace", "2348031234567", "hi");
            Assert.False(refused.Success);
            Assert.Equal("Invalid username or password", refused.ErrorMessage);
            Assert.Empty(gateway.Messages);

            // With the gateway closed, a connection failure becomes ErrorCode 1 and a message
            // instead of an exception.
            gateway.Dispose();
            SMSResult unreachable = new SMSGatewayXwireless("church", "secret").CheckCreditBalance();
            Assert.Equal(1, unreachable.ErrorCode);
            Assert.StartsWith("Error occurred while connecting to server.", unreachable.ErrorMessage);
        }

        [Fact]
        public void VianettDeliversThroughTheStandIn()
        {
            // SelectGateway(1) returns a gateway object that sends with the given sender number
            // and reports ErrorCode 0 on success.
            SMSResult sent = new SMSUtility().SelectGateway(1).sendSMS("2348000000000", "2348031234567", "Service at 9");
            Assert.True(sent.Success, sent.ErrorMessage);
            Assert.Equal(0, sent.ErrorCode);
            Assert.Equal("2348000000000", gateway.Messages.Single().Sender);
            Assert.Equal("Service at 9", gateway.Messages.Single().Text);
        }

        [Fact]
        public void NormalisesAndCountsNumbers()
        {
            var sms = new SMSUtility();
            // Non-digits are removed, items with no digits are discarded, and a leading 0 is
            // replaced by 234.
            Assert.Equal("2348031234567", sms.ValidateDestinationNumbers("0803-123-4567"));
            Assert.Equal("2348051112222,2349012345678", sms.ValidateDestinationNumbers("abc, 0805 111 2222,,xyz,09012345678"));
            Assert.Equal(1, sms.CountNumbers("08031234567"));
            // CountNumbers counts comma-separated items, including empty ones, so 1,,2 counts as
            // 3.
            Assert.Equal(3, sms.CountNumbers("1,,2"));
            Assert.Equal("2348031234567", sms.AppendCountryCode("2348031234567", "234"));
            // AppendCountryCode adds the code only when the number does not already start with it.
            Assert.Equal("2348031234567", sms.AppendCountryCode("8031234567", "234"));
            sms.SenderID = "Grace Chapel Lagos";
            // SenderID is cut to 11 characters through both the setter and the constructor.
            Assert.Equal("Grace Chape", sms.SenderID);
            Assert.Equal("Grace Chape", new SMSUtility("Grace Chapel Lagos", "0803", "m").SenderID);
            // 159 characters fit in one page, and 161 need two.
            Assert.Equal(1, new SMSUtility("s", "0803", new string('x', 159)).Pages);
            Assert.Equal(2, new SMSUtility("s", "0803", new string('x', 161)).Pages);
        }
    }
}
