// Stand-in for the two HTTP SMS gateways that ApplicationEngine calls, smsc.xwireless.net
// (SMSGatewayXwireless) and smsc.vianett.no (SMSGatewayVianett), which deliver to phones and can't be had
// here. A small HTTP/1.1 server on 127.0.0.1 that the caller sets as WebClient's proxy,
//     WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + gateway.Port);
// so that each request reaches it with its whole URL. It keeps the accounts it is given, records each
// message and takes one credit for each 160 characters or part of them, for each destination. The
// Xwireless gateway answers in JSON only when asked with format=json, and in plain text otherwise.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace Stubs
{
    public class SmsGatewayStandIn : IDisposable
    {
        public class Account
        {
            public string Password;
            public int Bought;
            public int Left;
        }

        /// <summary>One message as delivered to one destination number.</summary>
        public class Message
        {
            public string Sender;
            public string Destination;
            public string Text;
        }

        private const int CharactersPerCredit = 160;
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();

        public List<Message> Messages { get; } = new List<Message>();

        /// <summary>The date until which the accounts' credit is valid: a year from the gateway's start.</summary>
        public string Validity { get; } = DateTime.Today.AddYears(1).ToString("MMM d yyyy", CultureInfo.InvariantCulture).ToUpperInvariant();

        /// <summary>Starts the gateway on a free port with the accounts given.</summary>
        public SmsGatewayStandIn(params (string username, string password, int credit)[] logins)
        {
            foreach (var login in logins)
                accounts[login.username] = new Account { Password = login.password, Bought = login.credit, Left = login.credit };
            listener.Start();
            Task.Run(Serve);
        }

        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        public void Dispose()
        {
            listener.Stop();
        }

        private async Task Serve()
        {
            while (true)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Handle(client));
            }
        }

        private void Handle(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                string[] request = (reader.ReadLine() ?? "").Split(' ');
                while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                Uri uri;
                string body = request.Length > 1 && Uri.TryCreate(request[1], UriKind.Absolute, out uri) ? Answer(uri) : null;
                string status = body == null ? "404 Not Found" : "200 OK";
                byte[] content = Encoding.UTF8.GetBytes(body ?? "");
                byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: text/plain; charset=utf-8\r\n" +
                    "Content-Length: " + content.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(head, 0, head.Length);
                stream.Write(content, 0, content.Length);
            }
        }

        /// <summary>The gateway's answer to a request, by host and path; null when no gateway serves it.</summary>
        private string Answer(Uri uri)
        {
            var query = HttpUtility.ParseQueryString(uri.Query, Encoding.Latin1);
            string sender = query["fromAlpha"] ?? query["sourceAddr"];
            lock (accounts)
            {
                Account account;
                string error;
                if (uri.Host == "smsc.vianett.no" && uri.AbsolutePath == "/ActiveServer/MT/")
                {
                    error = Send(query["username"], query["password"], sender, query["destinationaddr"], query["message"]);
                    return "<ack errorcode=\"" + (error == null ? 0 : 1) + "\">" + (error ?? "Message accepted") + "</ack>";
                }
                if (uri.Host != "smsc.xwireless.net") return null;
                if (query["method"] == "compose")
                    error = Send(query["username"], query["password"], query["sender"] ?? sender, query["to"], query["message"]);
                else if (query["method"] == "credit_check")
                    error = Login(query["username"], query["password"], out account);
                else
                    error = "Unknown method";
                bool json = query["format"] == "json";
                if (error != null) return json ? "{\"" + error + "\"}" : error;
                account = accounts[query["username"]];
                if (!json) return "OK credit=" + account.Bought + " availablecredit=" + account.Left + " validity=" + Validity;
                return "{\"status1\":\"OK\",\"credit\":  " + account.Bought + ",\"availablecredit\":  " + account.Left +
                       ",\"validity\":  '" + Validity + "'}";
            }
        }

        private string Login(string username, string password, out Account account)
        {
            if (accounts.TryGetValue(username ?? "", out account) && account.Password == password) return null;
            return "Invalid username or password";
        }

        /// <summary>Takes the credit and records the message for each destination; null on success.</summary>
        private string Send(string username, string password, string sender, string to, string text)
        {
            Account account;
            string error = Login(username, password, out account);
            if (error != null) return error;
            string[] numbers = (to ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            text = text ?? "";
            int cost = Math.Max(1, (text.Length + CharactersPerCredit - 1) / CharactersPerCredit) * numbers.Length;
            if (cost > account.Left) return "Insufficient credit";
            account.Left -= cost;
            Messages.AddRange(numbers.Select(n => new Message { Sender = sender, Destination = n, Text = text }));
            return null;
        }
    }
}
