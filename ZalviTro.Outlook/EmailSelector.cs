using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Tools.Ribbon;
using ZalviTro.Outlook.Lib;

namespace ZalviTro.Outlook
{
    public partial class EmailSelector : RibbonBase
    {
        internal RibbonTab nr_addins;
        internal RibbonGroup nr_emails;
        internal RibbonButton nr_send;
        internal RibbonMenu email_list;
        private System.ComponentModel.IContainer components;
        internal RibbonSeparator separator;
        internal RibbonToggleButton openNotify;
        internal RibbonToggleButton clickNotify;
        internal RibbonToggleButton sendPreview;

        #region Event Handlers

        /// <summary>
        /// Loads the ribbon for the page.
        /// </summary>
        /// <param name="sender">Sender object, not used.</param>
        /// <param name="e">Arguments, not used.</param>
        private void OnLoad(object sender, RibbonUIEventArgs e)
        {
            // Show the records that are already known.
            if (EmailRecord.AllRecords.Count > 0)
                this.AddItemsToList(EmailRecord.AllRecords);

            // Fetch templates.
            this.AddNewItems();
        }

        /// <summary>
        /// Being async void, an exception is not returned to OnLoad, so it is logged here.
        /// </summary>
        private async void AddNewItems()
        {
            try
            {
                // Only the fetch runs on a thread-pool thread; the clear and the adds below touch
                // the ribbon menu back on the thread that raised OnLoad.
                var emails = await System.Threading.Tasks.Task.Run(() => Request.GetEmails(0));
                // Clearing here drops the known records added by OnLoad and the "Loading"
                // placeholder, so the list ends up holding only what GetEmails returned.
                this.email_list.Items.Clear();
                this.AddItemsToList(emails);
            }
            catch (Exception e)
            {
                Log.Exception("Unable to load the email templates.", e);
            }
        }

        /// <summary>
        /// Adds the given emails to the email list.
        /// </summary>
        /// <param name="emails">Emails to add.</param>
        private void AddItemsToList(IEnumerable<EmailRecord> emails)
        {
            // Only records with EnableConversation set get a button; the rest are skipped without
            // a log entry.
            foreach (var record in emails)
            {
                try
                {
                    // Create the button to go there.
                    if (record.EnableConversation)
                    {
                        // The drop-down item only supplies the label and the record Id as the tag;
                        // the button shown in the menu is a separate RibbonButton.
                        var menuItem = this.CreateNewItem(record);
                        var templateButton = this.Factory.CreateRibbonButton();
                        templateButton.Label = menuItem.Label;
                        templateButton.Tag = menuItem.Tag;
                        templateButton.Click += this.OnMenuItemChanged;
                        this.email_list.Items.Add(templateButton);
                    }
                }
                catch (Exception e)
                {
                    // A failure on one record is logged and the loop moves on, so one bad record
                    // does not empty the whole list.
                    Log.Exception($"Unable to add item ({record.ToString()}) to list.", e);
                }
            }

            // Conclude the addition to the list.
            this.email_list.PerformDynamicLayout();
        }

        /// <summary>
        /// Creates a new list item from a email record.
        /// </summary>
        /// <param name="record">Email record to create list items from.</param>
        /// <returns>The new setup list item.</returns>
        private RibbonDropDownItem CreateNewItem(EmailRecord record)
        {
            // Setup the new drop down item.
            var newDropDownItem = this.Factory.CreateRibbonDropDownItem();
            newDropDownItem.Tag = record.Id;
            newDropDownItem.Label = record.Name;
            return newDropDownItem;
        }

        public EmailSelector()
        : base(Globals.Factory.GetRibbonFactory())
        {
            // Handle details of rendering the control.
            this.InitializeComponent();
            // Wired after InitializeComponent because email_list does not exist until that call
            // has run.
            this.email_list.ItemsLoading += this.OnMenuItemsLoading;

            // Handle the 'send' button.
            this.nr_send.Click += this.OnSendClick;

            // Each toggle first takes its stored setting, which overrides the Checked value set in
            // InitializeComponent, and its Click handler then writes changes back to Settings.
            this.sendPreview.Checked = Settings.PreviewSend;
            this.sendPreview.Click += this.OnSendPreviewClick;

            this.openNotify.Checked = Settings.NotifyOnOpen;
            this.openNotify.Click += this.OnOpenNotifyClick;

            this.clickNotify.Checked = Settings.NotifyOnClick;
            this.clickNotify.Click += this.OnClickNotifyClick;
        }

        /// <summary>
        /// Called when the email menu loads its entries.
        /// </summary>
        /// <param name="sender">Object that sent this event.</param>
        /// <param name="e">Information about the event.</param>
        private void OnMenuItemsLoading(object sender, RibbonControlEventArgs e)
        {
            var originalMenu = sender as RibbonMenu;
            // The placeholder is added only while the menu is empty, so a menu that already lists
            // templates is left as it is.
            if (originalMenu?.Items != null && originalMenu.Items.Count == 0)
            {
                // Add loading information to the menu until the records are loaded.
                var loadingButton = this.Factory.CreateRibbonButton();
                loadingButton.Label = "Loading";
                // Disabled so the placeholder cannot be clicked as a template.
                loadingButton.Enabled = false;
                originalMenu.Items.Add(loadingButton);
            }
        }

        /// <summary>
        /// Event called when a menu item is changed.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Information about the change.</param>
        private void OnMenuItemChanged(object sender, RibbonControlEventArgs e)
        {
            UI.SwapCursorDuring(() =>
            {
                // Place as HTML the body in the mail item.
                var mailItem = Globals.Addin.CurrentMailItem;
                // The placeholder text stays in the body if anything below throws.
                mailItem.Body = mailItem.HTMLBody = "Loading email content...";

                var button = sender as RibbonButton;

                // Fetch the email content of the record whose Id the button carries as its tag.
                var record = EmailRecord.AllRecords.Single(r => r.Id == (int)button.Tag);
                // The subject is HTML-decoded before it is set; the body parts are assigned as
                // they are.
                mailItem.Subject = System.Net.WebUtility.HtmlDecode(record.Subject);
                mailItem.Body = record.Content.TextContent;
                mailItem.HTMLBody = record.Content.HTMLContent;
            });
        }

        /// <summary>
        /// Fired when the user clicks the send button.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Information passed to the event.</param>
        private void OnSendClick(object sender, RibbonControlEventArgs e)
        {
            // Do nothing if preview cannot load correctly.
            try
            {
                // Mark the update as being sent.
                Globals.Addin.SendingTracked = true;

                // Save the item before sending.
                var mailItem = Globals.Addin.CurrentMailItem;
                Log.Info($"Sending email {mailItem.Subject}.");
                // The item is saved before the recipient and subject checks, so it is stored even
                // when those checks then refuse to send it.
                mailItem.Save();

                // Verify that the user has added the right number of recipients.
                if (mailItem.Recipients.Count != 1)
                {
                    Log.ShowDialog(
                    "A tracked email must have exactly one recipient.",
                    MessageBoxIcon.Error);
                }
                // Verify that the user has added a subject.
                else if (string.IsNullOrWhiteSpace(mailItem.Subject))
                {
                    Log.ShowDialog(
                    "The subject line cannot be empty on a tracked email.",
                    MessageBoxIcon.Error);
                }
                // Display the mail item as a preview, if required.
                else
                {
                    // Display the preview if required.
                    var previewActive = false;
                    // The preview runs only when the client version is below
                    // Util.PreviewCutoffVersion; from that version on, previewActive stays false
                    // and the message is sent straight away.
                    if (Util.CurrentOutlookVersion < Util.PreviewCutoffVersion)
                    {
                        try
                        {
                            // A true result from DisplayPreview suppresses the send below, so only
                            // a false result lets the message go out.
                            previewActive =
                                Util.DisplayPreview(Addin.FetchShortContent(mailItem).Content.HTMLContent);
                        }
                        // Must be caught separately for some reason - without this the addin would break.
                        catch (Exception preEx)
                        {
                            // Any failure while building or showing the preview is treated as an
                            // active preview, so the message is not sent and the user sees the
                            // error as a warning.
                            previewActive = true;
                            Log.ShowDialog(preEx.Message, MessageBoxIcon.Warning);
                        }
                    }

                    // Send the email (if the user has not cancelled out of the preview).
                    if (!previewActive)
                        UI.SwapCursorDuring(() =>
                        {
                            mailItem.Send();
                            Globals.Addin.SendingTracked = false;
                        });
                }
            }
            catch (System.Runtime.InteropServices.COMException com)
            {
                // Only COM errors are caught here; any other exception escapes after the finally
                // block clears SendingTracked.
                Log.ShowDialog(com.Message, MessageBoxIcon.Warning);
            }
            finally
            {
                // Runs on every path, including validation failures and COM errors, so
                // SendingTracked never stays true after this handler returns.
                Globals.Addin.SendingTracked = false;
            }
        }

        /// <summary>
        /// Updates the settings when the user toggles the 'send preview' control.
        /// </summary>
        /// <param name="sender">Sender of the event, a toggle button.</param>
        /// <param name="e">Not used.</param>
        private void OnSendPreviewClick(object sender, RibbonControlEventArgs e) => Settings.PreviewSend =
            (sender as RibbonToggleButton).Checked;

        /// <summary>
        /// Updates the settings when the user toggles the 'open notify' control.
        /// </summary>
        /// <param name="sender">Sender of the event, a toggle button.</param>
        /// <param name="e">Not used.</param>
        private void OnOpenNotifyClick(object sender, RibbonControlEventArgs e) => Settings.NotifyOnOpen =
            (sender as RibbonToggleButton).Checked;

        /// <summary>
        /// Updates the settings when the user toggles the 'email notify' control.
        /// </summary>
        /// <param name="sender">Sender of the event, a toggle button.</param>
        /// <param name="e">Not used.</param>
        private void OnClickNotifyClick(object sender, RibbonControlEventArgs e) => Settings.NotifyOnClick =
            (sender as RibbonToggleButton).Checked;

        #endregion

        #region Ribbon UI Setup

        /// <summary>
        /// Releases the resources used by the ribbon.
        /// </summary>
        /// <param name="disposing">Whether managed resources should be disposed.</param>
        protected override void Dispose(bool disposing)
        {
            // components is released only on an explicit dispose and only when it was created.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.nr_addins = this.Factory.CreateRibbonTab();
            this.nr_emails = this.Factory.CreateRibbonGroup();
            this.nr_send = this.Factory.CreateRibbonButton();
            this.email_list = this.Factory.CreateRibbonMenu();
            this.separator = this.Factory.CreateRibbonSeparator();
            this.openNotify = this.Factory.CreateRibbonToggleButton();
            this.clickNotify = this.Factory.CreateRibbonToggleButton();
            this.sendPreview = this.Factory.CreateRibbonToggleButton();
            this.nr_addins.SuspendLayout();
            this.nr_emails.SuspendLayout();
            this.SuspendLayout();
            // 
            // nr_addins
            // 
            this.nr_addins.ControlId.ControlIdType = RibbonControlIdType.Office;
            this.nr_addins.ControlId.OfficeId = "TabNewMailMessage";
            this.nr_addins.Groups.Add(this.nr_emails);
            this.nr_addins.Label = "TabNewMailMessage";
            this.nr_addins.Name = "nr_addins";
            this.nr_addins.Position = this.Factory.RibbonPosition.BeforeOfficeId("GroupClipboard");
            // 
            // nr_emails
            // 
            this.nr_emails.Items.Add(this.nr_send);
            this.nr_emails.Items.Add(this.email_list);
            this.nr_emails.Items.Add(this.separator);
            this.nr_emails.Items.Add(this.openNotify);
            this.nr_emails.Items.Add(this.clickNotify);
            this.nr_emails.Items.Add(this.sendPreview);
            this.nr_emails.Label = "ZalviTro Emails";
            this.nr_emails.Name = "nr_emails";
            this.nr_emails.Position = this.Factory.RibbonPosition.BeforeOfficeId("GroupClipboard");
            // 
            // nr_send
            // 
            this.nr_send.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.nr_send.Image = global::ZalviTro.Outlook.Properties.Resources.nr_logo_send;
            this.nr_send.Label = "Send and Track";
            this.nr_send.Name = "nr_send";
            this.nr_send.OfficeImageId = "SendDefault";
            this.nr_send.ShowImage = true;
            // 
            // email_list
            // 
            this.email_list.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.email_list.Dynamic = true;
            this.email_list.Image = global::ZalviTro.Outlook.Properties.Resources.nr_logo_template;
            this.email_list.Label = "Email Templates";
            this.email_list.Name = "email_list";
            this.email_list.OfficeImageId = "MessageFormatHtml";
            this.email_list.ShowImage = true;
            // 
            // separator
            // 
            this.separator.Name = "separator";
            // 
            // openNotify
            // 
            this.openNotify.Label = "Notify on Open";
            this.openNotify.Name = "openNotify";
            this.openNotify.OfficeImageId = "MailMergeStartMailMergeMenu";
            this.openNotify.ShowImage = true;
            // 
            // clickNotify
            // 
            this.clickNotify.Checked = true;
            this.clickNotify.Label = "Notify on Click";
            this.clickNotify.Name = "clickNotify";
            this.clickNotify.OfficeImageId = "PropertySheet";
            this.clickNotify.ShowImage = true;
            // 
            // sendPreview
            // 
            this.sendPreview.Label = "Preview Send";
            this.sendPreview.Name = "sendPreview";
            this.sendPreview.OfficeImageId = "FilePrintPreview";
            this.sendPreview.ShowImage = true;
            // 
            // EmailSelector
            // 
            this.Name = "EmailSelector";
            this.RibbonType = "Microsoft.Outlook.Mail.Compose, Microsoft.Outlook.Post.Compose, Microsoft.Outlook.Response.Compose, Microsoft.Outlook.Sharing.Compose";
            this.Tabs.Add(this.nr_addins);
            this.Load += new RibbonUIEventHandler(this.OnLoad);
            this.nr_addins.ResumeLayout(false);
            this.nr_addins.PerformLayout();
            this.nr_emails.ResumeLayout(false);
            this.nr_emails.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
