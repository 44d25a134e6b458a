using System;
using System.Windows.Forms;
using Microsoft.Office.Tools.Outlook;
using Microsoft.Office.Tools.Ribbon;
using ZalviTro.Outlook.Lib;

namespace ZalviTro.Outlook
{
    using Outlook = Microsoft.Office.Interop.Outlook;

    /// <summary>
    /// The add-in that Outlook creates and starts.
    /// </summary>
    public class Addin : OutlookAddInBase
    {
        public Addin(Factory factory, Outlook.Application application)
        : base(factory, application)
        {
        }

        /// <summary>
        /// Set by "Send and Track" around its send, so that ItemSend tracks only that one.
        /// </summary>
        public bool SendingTracked { get; set; }

        /// <summary>
        /// The mail of the compose window in front.
        /// </summary>
        public Outlook.MailItem CurrentMailItem
        {
            get { return this.Application.ActiveInspector().CurrentItem as Outlook.MailItem; }
        }

        /// <summary>
        /// Has the service shorten the links of the mail, giving the tracked content.
        /// </summary>
        /// <param name="mail">Mail to track.</param>
        /// <returns>The linked email, as the service stored it.</returns>
        public static LinkedEmailData FetchShortContent(Outlook.MailItem mail)
        {
            return Request.ShortenContent(new LinkedEmailData(mail.Subject, Util.GetSender(mail),
                Util.GetRecipient(mail.Recipients), mail.Subject, new EmailContent(mail.HTMLBody, mail.Body)));
        }

        protected override void Initialize()
        {
            Globals.Factory = this.Factory;
            Globals.Addin = this;
            this.Startup += this.OnStartup;
        }

        protected override RibbonBase CreateRibbonObject()
        {
            return new EmailSelector();
        }

        private void OnStartup(object sender, EventArgs e)
        {
            AuthForm.Check();
            this.Application.ItemSend += this.OnItemSend;
        }

        /// <summary>
        /// Puts the tracked content into a mail sent by "Send and Track" and records it as sent.
        /// </summary>
        /// <param name="Item">The mail being sent.</param>
        /// <param name="Cancel">Set to stop the send.</param>
        private void OnItemSend(object Item, ref bool Cancel)
        {
            var mailItem = Item as Outlook.MailItem;
            if (!this.SendingTracked || mailItem == null)
                return;

            try
            {
                var shortContent = FetchShortContent(mailItem);
                mailItem.Body = shortContent.Content.TextContent;
                mailItem.HTMLBody = shortContent.Content.HTMLContent;
                Request.AddNotifies(shortContent.LinkedEmailId, Settings.NotifyOnClick, Settings.NotifyOnOpen);
            }
            catch (Exception ex)
            {
                Log.ShowDialog(ex.Message, MessageBoxIcon.Error);
                Cancel = true;
            }
        }
    }

    internal sealed class ThisRibbonCollection
    {
        internal ThisRibbonCollection(RibbonFactory factory)
        {
        }
    }
}
