using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Office.Tools.Ribbon;
using Newtonsoft.Json.Linq;
using Xunit;
using ZalviTro.Outlook.Lib;

namespace ZalviTro.Outlook.Tests
{
    [Collection("addin")]
    public class RuleTests
    {
        private readonly AddinFixture addin;

        public RuleTests(AddinFixture addin) { this.addin = addin; }

        [Fact]
        public void TemplatesAreReadAcrossPages()
        {
            var templates = addin.Service.Emails.Count;
            // 120 extras, ids 1000 to 1119, so a full count shows every page was read, not only
            // the first.
            var extra = Enumerable.Range(1000, 120).Select(id => new JObject
            {
                ["email_id"] = id,
                ["email_name"] = $"Extra {id}",
                ["email_content_subject"] = "Extra",
                ["enable_conversation"] = false,
            }).ToList();
            extra.ForEach(addin.Service.Emails.Add);
            try
            {
                Assert.Equal(templates + 120, Request.GetEmails(0).Count);
            }
            finally
            {
                // Removed in finally so the other tests see the service's own list.
                extra.ForEach(e => e.Remove());
            }
        }

        [Fact]
        public void RequestErrorPaths()
        {
            // A refused request gives null, not an exception.
            addin.WithCredentials("d3Xefdh1k0Ptquk=", () => Assert.Null(Request.GetEmails(0)));

            var records = new List<EmailRecord>();
            Assert.Equal(-1, Request.GetEmailPage(0, 0, ref records));
            Assert.Equal(EmailContent.Null, Request.GetEmailContent(999));
            // A null recipient makes shortening throw.
            Assert.ThrowsAny<Exception>(() => Request.ShortenContent(
                new LinkedEmailData("label", "me@zalvitro.test", null, "subject", new EmailContent("<p>hi</p>", "hi"))));
        }

        [Fact]
        public void IniValueWithEqualsSignsReadsBackWhole()
        {
            // Stored alongside, to show that the value ending in "==" doesn't spoil the other
            // lines.
            Settings.PreviewSend = false;
            addin.WithCredentials("YWI6Yw==", () =>
            {
                Assert.Equal("YWI6Yw==", Settings.BasicAuthInfo);
                Assert.False(Settings.PreviewSend);
            });
        }

        [Fact]
        public void TrackedSendWithoutOneRecipientOrASubjectIsRefusedAndPlainSendIsNotTracked()
        {
            var send = addin.Control<RibbonButton>("nr_send");
            var mail = addin.Mail;
            var linked = addin.Service.LinkedEmails.Count;
            mail.Subject = "Refused";

            // First refusal: a subject but no recipient.
            Assert.Single(AddinFixture.WithDialogs(send.PerformClick));
            mail.Recipients.Add("bob@example.net");
            // A blank subject counts as empty.
            mail.Subject = " ";
            Assert.Single(AddinFixture.WithDialogs(send.PerformClick));

            // Refused sends keep the mail open and record nothing on the service.
            Assert.Same(mail, addin.Mail);
            Assert.Equal(linked, addin.Service.LinkedEmails.Count);
            var log = File.ReadAllText(Log.LogPath);
            Assert.Contains("MSG A tracked email must have exactly one recipient.", log);
            Assert.Contains("MSG The subject line cannot be empty on a tracked email.", log);

            mail.Subject = "Plain";
            // A plain send leaves the inspector, but adds no record.
            mail.Send();
            Assert.NotSame(mail, addin.Mail);
            Assert.Equal(linked, addin.Service.LinkedEmails.Count);
        }
    }
}
