/*
 * Static helpers for the Outlook add-in: version properties built from the host application's
 * version string and a fixed cutoff, a send-preview dialog gated by settings, and address
 * resolution that turns Outlook recipients and senders into SMTP-style strings. The address
 * helpers try several Outlook sources in order and stop at the first usable one.
 */
using System;
using System.Windows.Forms;
using ZalviTro.Outlook.Lib;
using Microsoft.Office.Tools.Ribbon;

namespace ZalviTro.Outlook {
    using Outlook = Microsoft.Office.Interop.Outlook;

    public static class Util {
        public static Version CurrentOutlookVersion {
            get {
                // Parsed fresh on every read; a version string that Version cannot parse throws.
                return new Version(Globals.Addin.Application.Version);
            }
        }
        
        public static Version PreviewCutoffVersion {
            get {
                // Compares as major 15, minor 0, so a version such as "15.0.4569" is greater than
                // this.
                return new Version("15.0");
            }
        }

        // Raises a dialog box to display the preview, if previews are enabled in the settings
        public static bool DisplayPreview(string previewContent) {
            if (Settings.PreviewSend) {
                using (PreviewForm f = new PreviewForm(previewContent)) {
                    // True means the user cancelled the dialog; false comes back when previews are
                    // off or the dialog closes any other way.
                    return f.ShowDialog() == DialogResult.Cancel;
                }
            }
            return false;
        }

        public static string GetRecipient(Outlook.Recipients recips) {
            // Only the first recipient is examined, since the loop returns on its first pass; an
            // empty collection yields null.
            foreach (Outlook.Recipient recip in recips) {
                var displayType = recip.AddressEntry?.DisplayType;
                if (displayType == Outlook.OlDisplayType.olDistList || displayType == Outlook.OlDisplayType.olPrivateDistList)
                    throw new Exception("Cannot send tracked emails to contact groups.");
                // Prefers the Exchange primary SMTP address, then the raw address, then the
                // display name; a name without "@" is rejected below.
                string rec = recip.AddressEntry?.GetExchangeUser()?.PrimarySmtpAddress ?? recip.Address ?? recip.Name;

                if (rec == null || !rec.Contains("@"))
                    throw new Exception("Unable to send tracked emails to this Outlook contact. Please send messages to the email address directly.");

                return rec;
            }
            return null;
        }



        public static string GetSender(Outlook.MailItem mail) {
            // Tries the sending account, then the Exchange sender, then the sender's raw address;
            // a whitespace-only result counts as missing.
            var email = mail.SendUsingAccount?.SmtpAddress ?? mail.Sender?.GetExchangeUser()?.PrimarySmtpAddress ?? mail.Sender?.Address;
            if (!string.IsNullOrWhiteSpace(email)) return email;
            // Falls back to the first session account that has a non-empty SMTP address.
            foreach (Outlook.Account acct in mail.GetInspector.Session.Accounts) {
                if (!string.IsNullOrEmpty(acct?.SmtpAddress))
                    return acct?.SmtpAddress;
            }

            const string PR_SMTP_ADDRESS = "http://schemas.microsoft.com/mapi/proptag/0x39FE001E";
            if (mail == null) {
                throw new ArgumentNullException();
            }
            // "EX" marks an Exchange-type sender, whose address is resolved through the address
            // entry rather than read directly.
            if (mail.SenderEmailType == "EX") {
                Outlook.AddressEntry sender = mail.Sender;
                if (sender != null) {
                    if (sender.AddressEntryUserType ==
                        Outlook.OlAddressEntryUserType.olExchangeUserAddressEntry
                        || sender.AddressEntryUserType ==
                        Outlook.OlAddressEntryUserType.olExchangeRemoteUserAddressEntry) {
                        //Use the ExchangeUser object PrimarySMTPAddress
                        Outlook.ExchangeUser exchUser = sender.GetExchangeUser();
                        return exchUser?.PrimarySmtpAddress;
                    } else {
                        //Use PropertyAccessor to get PR_SMTP_ADDRESS
                        //See: http://msdn.microsoft.com/en-us/library/aa454321(EXCHG.10).aspx
                        return sender.PropertyAccessor.GetProperty(PR_SMTP_ADDRESS) as string;
                    }
                }
                return null;
            }

            return mail.SenderEmailAddress;
        }
    }
}
