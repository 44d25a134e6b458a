using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Tools.Ribbon;
using Newtonsoft.Json.Linq;
using Xunit;
using ZalviTro.Outlook.Lib;

namespace ZalviTro.Outlook.Tests
{
    using Outlook = Microsoft.Office.Interop.Outlook;

    [Collection("addin")]
    public class JobTests
    {
        private readonly AddinFixture addin;

        public JobTests(AddinFixture addin) { this.addin = addin; }

        [Fact]
        public void StartsWithStoredCredentialsAndShowsItsRibbon()
        {
            Assert.Empty(addin.StartDialogs);
            Assert.Equal("Send and Track", addin.Control<RibbonButton>("nr_send").Label);
            Assert.Equal("Email Templates", addin.Control<RibbonMenu>("email_list").Label);
        }

        [Fact]
        public void TemplateMenuListsTheConversationTemplates()
        {
            addin.Control<RibbonMenu>("email_list").PerformItemsLoading();
            // Sorted, so the order the service returns them in doesn't matter.
            Assert.Equal(new[] { "Pricing", "Q&A follow-up", "Welcome" }, MenuItems().Select(b => b.Label).OrderBy(l => l));

            // The menu is changed on the thread that raised Load, not by the fetch.
            var menu = LoadOnUiThread(out var loaded, out var fetched);
            // Nothing in the menu has changed by the time the fetch posts its result.
            Assert.Equal(loaded, fetched);
            // The menu changes only once the posted actions run on the UI thread.
            Assert.NotEqual(loaded, menu.Items);

            // A failed fetch is logged, not thrown on that thread.
            addin.WithCredentials("d3Xefdh1k0Ptquk=", () => LoadOnUiThread(out _, out _));
            Assert.Contains("ERROR Unable to load the email templates.", File.ReadAllText(Log.LogPath));
        }

        [Fact]
        public void PickingATemplateFillsTheMail()
        {
            ClickTemplate("Pricing");
            var template = addin.Data["emails"].Single(e => (int)e["email_id"] == 3);
            Assert.Equal("Plans & pricing", addin.Mail.Subject);
            Assert.Equal((string)template["email_content_text"], addin.Mail.Body);
            Assert.Equal((string)template["email_content_html"], addin.Mail.HTMLBody);

            // Two templates of one name each fill their own.
            var twin = (JObject)template.DeepClone();
            twin["email_id"] = 5;
            twin["email_content_subject"] = "Plans for teams";
            addin.Service.Emails.Add(twin);
            try
            {
                ((RibbonButton)LoadOnUiThread(out _, out _).Items.Last(b => b.Label == "Pricing")).PerformClick();
                Assert.Equal("Plans for teams", addin.Mail.Subject);
            }
            finally
            {
                // Removed in finally so later tests see the service's own list.
                twin.Remove();
            }
        }

        [Fact]
        public void SendAndTrackSendsShortLinksAndRecordsTheToggles()
        {
            // Opposite values, so the record shows that each toggle is read on its own.
            Settings.NotifyOnOpen = true;
            Settings.NotifyOnClick = false;
            ClickTemplate("Q&A follow-up");
            var mail = addin.Mail;
            mail.Recipients.Add("bob@example.net");
            // The record must carry the Exchange user's SMTP address, not the X.500 address.
            mail.Sender = new Outlook.AddressEntry("/o=ZalviTro/ou=Exchange/cn=Recipients/cn=sales", new Outlook.ExchangeUser("sales@zalvitro.test"));

            // No dialog means the send was not refused.
            Assert.Empty(AddinFixture.WithDialogs(addin.Control<RibbonButton>("nr_send").PerformClick));

            Assert.NotSame(mail, addin.Mail);
            Assert.Contains($"http://127.0.0.1:{addin.Port}/t/", mail.HTMLBody);
            // The original link must be gone from both bodies, replaced by a short link.
            Assert.DoesNotContain("https://www.example.com/faq", mail.HTMLBody + mail.Body);
            var linked = addin.Service.LinkedEmails.Last();
            Assert.Equal("bob@example.net", (string)linked["linked_email_recipient"]);
            Assert.Equal("sales@zalvitro.test", (string)linked["linked_email_from_address"]);
            Assert.Equal(mail.HTMLBody, (string)linked["linked_email_html"]);
            Assert.True((bool)linked["sent"]);
            Assert.True((bool)linked["notify_on_open"]);
            Assert.False((bool)linked["notify_on_click"]);
        }

        [Fact]
        public void ToggleIsStoredAndComesBackInANewRibbon()
        {
            var toggle = addin.Control<RibbonToggleButton>("openNotify");
            // The current state is read first, since the shared fixture and test order leave it
            // unknown.
            var before = toggle.Checked;
            toggle.PerformClick();

            Assert.Contains($"notifyopen={!before}", File.ReadAllLines(Path.Combine(Settings.SavePath, "userinfo.ini")));
            // A new ribbon must read the stored value back.
            var ribbon = new EmailSelector();
            Assert.Equal(!before, ribbon.Tabs[0].Groups[0].Items.OfType<RibbonToggleButton>().Single(t => t.Name == "openNotify").Checked);
        }

        [Fact]
        public void SignInRefusesAWrongPasswordAndStoresARightOne()
        {
            var account = addin.Data["accounts"][0];
            using (var form = new AuthForm())
            {
                // Shown, so that Visible reports whether login closed the form.
                form.Show();
                form.Controls["username"].Text = (string)account["username"];
                form.Controls["password"].Text = "wrong";
                ((Button)form.Controls["login_button"]).PerformClick();
                Assert.Equal("Invalid credentials. Please try again.", form.Controls["info_label"].Text);
                Assert.True(form.Visible);

                form.Controls["password"].Text = (string)account["password"];
                ((Button)form.Controls["login_button"]).PerformClick();
                // A right sign-in stores the same value the fixture wrote.
                Assert.Equal(addin.Credentials, Settings.BasicAuthInfo);
                Assert.False(form.Visible);
            }
        }

        private void ClickTemplate(string label)
        {
            ((RibbonButton)MenuItems().First(b => b.Label == label)).PerformClick();
        }

        // The menu's items once the templates are in: the fetch after Load runs on another thread.
        private List<RibbonControl> MenuItems()
        {
            var items = addin.Control<RibbonMenu>("email_list").Items.ToList();
            // Waits up to 50 × 100 ms = 5 s for something other than the "Loading" placeholder.
            for (var i = 0; i < 50 && !items.Any(b => b.Label != "Loading"); i++)
            {
                Thread.Sleep(100);
                items = addin.Control<RibbonMenu>("email_list").Items.ToList();
            }
            return items;
        }

        // Raises Load of a new ribbon on a UI thread whose message loop runs only once the fetch
        // has ended; gives the menu's items as Load left them and as they were then.
        private static RibbonMenu LoadOnUiThread(out List<RibbonControl> loaded, out List<RibbonControl> fetched)
        {
            var ui = new UiThread();
            var ribbon = new EmailSelector();
            var menu = ribbon.Tabs[0].Groups[0].Items.OfType<RibbonMenu>().Single();
            var previous = SynchronizationContext.Current;
            // The context is installed only around Load, so that Load captures it and the caller's
            // context is restored right after.
            SynchronizationContext.SetSynchronizationContext(ui);
            ribbon.PerformLoad();
            SynchronizationContext.SetSynchronizationContext(previous);
            loaded = menu.Items.ToList();
            // Waits up to 10 s for the fetch's first post; on timeout next is null and the
            // snapshot is taken anyway.
            ui.Posted.TryTake(out var next, 10000);
            fetched = menu.Items.ToList();
            next?.Invoke();
            // Runs posts in order until OperationCompleted completes the collection.
            foreach (var action in ui.Posted.GetConsumingEnumerable())
                action();
            return menu;
        }

        private class UiThread : SynchronizationContext
        {
            public BlockingCollection<Action> Posted { get; } = new BlockingCollection<Action>();
            /// <summary>
            /// Queued, not run, so nothing reaches the menu until the test invokes it.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) => Posted.Add(() => d(state));
            public override void OperationCompleted() => Posted.CompleteAdding();
        }
    }
}
