// Stand-in for the ZalviTro JSON-RPC web service, which can't be reached from here. It serves the
// calls of Request.cs (Email.getMultiple, Email.getOneContent, LinkedEmail.linkContent,
// LinkedEmail.recordOneSent) on 127.0.0.1, with the accounts and templates of a JSON data file,
// and keeps contacts and linked emails in memory. Each link of a linked email is replaced by a
// short link to /t/CODE here, which redirects to the original.
//   mono ZalviTroService.exe --port 8250 --data service-data.json
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace ZalviTroService
{
    public class Service
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string address;
        private readonly JArray accounts;
        private readonly List<JObject> contacts = new List<JObject>();
        private readonly Dictionary<string, string> shortLinks = new Dictionary<string, string>();

        public JArray Emails { get; }
        public List<JObject> LinkedEmails { get; } = new List<JObject>();

        public Service(int port, string dataFile)
        {
            var data = JObject.Parse(File.ReadAllText(dataFile));
            accounts = (JArray)data["accounts"];
            Emails = (JArray)data["emails"];
            address = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(address);
        }

        public static void Main(string[] args)
        {
            string Option(string name, string fallback)
            {
                var i = Array.IndexOf(args, name);
                return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
            }
            var service = new Service(int.Parse(Option("--port", "8250")), Option("--data", "service-data.json"));
            service.Start();
            Console.WriteLine($"ZalviTro service stand-in listening on {service.address}");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    var context = listener.GetContext();
                    try
                    {
                        Handle(context);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine($"failed: {e.Message}");
                        context.Response.StatusCode = 500;
                    }
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        private void Handle(HttpListenerContext context)
        {
            var path = context.Request.Url.AbsolutePath;
            if (path.StartsWith("/t/") && shortLinks.TryGetValue(path.Substring(3), out var target))
            {
                Console.WriteLine($"click {path} -> {target}");
                context.Response.Redirect(target);
                return;
            }
            if (!Authorized(context.Request.Headers["Authorization"]))
            {
                Console.WriteLine("refused: wrong or missing credential");
                context.Response.StatusCode = 401;
                return;
            }

            JObject call;
            using (var reader = new StreamReader(context.Request.InputStream))
                call = JObject.Parse(reader.ReadToEnd());
            var name = $"{context.Request.QueryString["Controller"]}.{call["method"]}";
            var request = call["request"] as JObject ?? new JObject();
            var answer = new JObject { ["jsonrpc"] = "2.0", ["id"] = call["id"] };
            try
            {
                answer["result"] = Call(name, request);
            }
            catch (ServiceError e)
            {
                Console.WriteLine($"{name}: error {e.Code} {e.Message}");
                answer["code"] = e.Code;
                answer["message"] = e.Message;
            }
            var body = Encoding.UTF8.GetBytes(answer.ToString());
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }

        private bool Authorized(string header)
        {
            if (header == null || !header.StartsWith("Basic "))
                return false;
            string pair;
            try
            {
                pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
            }
            catch (FormatException)
            {
                return false;
            }
            var parts = pair.Split(new[] { ':' }, 2);
            return parts.Length == 2 && accounts.Any(a => (string)a["username"] == parts[0] && (string)a["password"] == parts[1]);
        }

        private JToken Call(string name, JObject request)
        {
            switch (name)
            {
                case "Email.getMultiple": return GetMultiple(request);
                case "Email.getOneContent": return GetOneContent((int)request["emailId"]);
                case "LinkedEmail.linkContent": return LinkContent(request);
                case "LinkedEmail.recordOneSent": return RecordOneSent(request);
                default: throw new ServiceError(-32601, $"No method {name}.");
            }
        }

        private JToken GetMultiple(JObject request)
        {
            var offset = (int?)request["offsetRecords"] ?? 0;
            var limit = (int?)request["limitRecords"] ?? Emails.Count;
            if (limit < 1)
                throw new ServiceError(400, "limitRecords must be at least 1.");
            var field = (string)request["sortField"] ?? "email_id";
            var sorted = Emails.OrderBy(e => e[field] as JValue);
            if (string.Equals((string)request["sortType"], "DESC", StringComparison.OrdinalIgnoreCase))
                sorted = Emails.OrderByDescending(e => e[field] as JValue);
            var rows = sorted.Skip(offset).Take(limit).Select(e => new JObject
            {
                ["email_id"] = e["email_id"],
                ["email_name"] = e["email_name"],
                ["email_content_subject"] = e["email_content_subject"],
                ["enable_conversation"] = e["enable_conversation"],
            }).ToList();
            Console.WriteLine($"Email.getMultiple offset={offset} limit={limit} sort={field} {request["sortType"]}: {rows.Count} of {Emails.Count}");
            return new JObject { ["results"] = new JArray(rows), ["totalRecords"] = Emails.Count };
        }

        private JToken GetOneContent(int emailId)
        {
            var email = Emails.FirstOrDefault(e => (int)e["email_id"] == emailId)
                ?? throw new ServiceError(404, $"No email with id {emailId}.");
            Console.WriteLine($"Email.getOneContent emailId={emailId}: {email["email_name"]}");
            return new JObject
            {
                ["email_id"] = emailId,
                ["email_content_html"] = email["email_content_html"],
                ["email_content_text"] = email["email_content_text"],
            };
        }

        private JToken LinkContent(JObject request)
        {
            var recipient = (string)request["linkedEmailTo"];
            if (string.IsNullOrWhiteSpace(recipient))
                throw new ServiceError(400, "linkedEmailTo is missing.");
            var contact = contacts.FirstOrDefault(c => string.Equals((string)c["email"], recipient, StringComparison.OrdinalIgnoreCase));
            if (contact == null)
            {
                contact = new JObject { ["contact_id"] = contacts.Count + 1, ["email"] = recipient };
                contacts.Add(contact);
            }

            var id = LinkedEmails.Count + 1;
            var links = new Dictionary<string, string>();
            string Track(string content) => content == null ? null : Regex.Replace(content, @"https?://[^\s""'<>]+", m =>
            {
                if (!links.TryGetValue(m.Value, out var shortLink))
                {
                    var code = (shortLinks.Count + 1).ToString("x");
                    shortLinks[code] = m.Value;
                    links[m.Value] = shortLink = address + "t/" + code;
                }
                return shortLink;
            });
            var linked = new JObject
            {
                ["linked_email_id"] = id,
                ["contact_id"] = contact["contact_id"],
                ["linked_email_label"] = request["linkedEmailLabel"],
                ["linked_email_from_address"] = request["linkedEmailFromAddress"],
                ["linked_email_recipient"] = recipient,
                ["linked_email_subject"] = request["linkedEmailSubject"],
                ["linked_email_html"] = Track((string)request["linkedEmailHtml"]),
                ["linked_email_text"] = Track((string)request["linkedEmailText"]),
                ["linked_email_app_name"] = request["linkedEmailAppName"],
                ["sent"] = false,
            };
            LinkedEmails.Add(linked);
            Console.WriteLine($"LinkedEmail.linkContent from={request["linkedEmailFromAddress"]} to={recipient} subject={request["linkedEmailSubject"]}: linked email {id}, contact {contact["contact_id"]}, {links.Count} link(s) shortened");
            return linked;
        }

        private JToken RecordOneSent(JObject request)
        {
            var id = (int)request["linkedEmailId"];
            var linked = LinkedEmails.FirstOrDefault(l => (int)l["linked_email_id"] == id)
                ?? throw new ServiceError(404, $"No linked email with id {id}.");
            linked["sent"] = true;
            linked["notify_on_click"] = (bool)request["notifyOnClick"];
            linked["notify_on_open"] = (bool)request["notifyOnOpen"];
            Console.WriteLine($"LinkedEmail.recordOneSent linkedEmailId={id} notifyOnClick={linked["notify_on_click"]} notifyOnOpen={linked["notify_on_open"]}: sent");
            return linked;
        }

        private class ServiceError : Exception
        {
            public ServiceError(int code, string message) : base(message) { Code = code; }
            public int Code { get; }
        }
    }
}
