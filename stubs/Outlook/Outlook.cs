// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook) and the VSTO add-in
// runtime (Microsoft.Office.Tools.Outlook), which no registry serves. It holds one compose window;
// its mail raises ItemSend on Send() and, unless a handler cancels, is delivered (printed) and a
// new empty mail takes its place. An address entry may stand for an Exchange user; no MAPI
// properties are kept.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Ribbon;

namespace Microsoft.Office.Interop.Outlook
{
    public delegate void ItemSendEventHandler(object Item, ref bool Cancel);

    public enum OlDisplayType { olUser, olDistList, olPrivateDistList }

    public enum OlAddressEntryUserType { olExchangeUserAddressEntry, olExchangeRemoteUserAddressEntry, olSmtpAddressEntry }

    public class Application
    {
        private readonly Inspector inspector;

        public Application(string version, string accountAddress)
        {
            Version = version;
            inspector = new Inspector(this, new NameSpace(new Account(accountAddress)));
        }

        public string Version { get; }
        public event ItemSendEventHandler ItemSend;
        public Inspector ActiveInspector() => inspector;

        internal bool RaiseItemSend(MailItem item)
        {
            var cancel = false;
            ItemSend?.Invoke(item, ref cancel);
            return !cancel;
        }
    }

    public class Explorer { }

    public class Inspector
    {
        internal Inspector(Application application, NameSpace session)
        {
            Application = application;
            Session = session;
            CurrentItem = new MailItem(this);
        }

        internal Application Application { get; }
        public NameSpace Session { get; }
        public object CurrentItem { get; internal set; }
    }

    public class NameSpace
    {
        internal NameSpace(params Account[] accounts) { Accounts = accounts; }
        public IEnumerable<Account> Accounts { get; }
    }

    public class Account
    {
        internal Account(string smtpAddress) { SmtpAddress = smtpAddress; }
        public string SmtpAddress { get; }
    }

    public class MailItem
    {
        internal MailItem(Inspector inspector) { GetInspector = inspector; }

        public string Subject { get; set; } = "";
        public string Body { get; set; } = "";
        public string HTMLBody { get; set; } = "";
        public Recipients Recipients { get; } = new Recipients();
        public Account SendUsingAccount { get; set; }
        public AddressEntry Sender { get; set; }
        public string SenderEmailType { get; set; }
        public string SenderEmailAddress { get; set; }
        public Inspector GetInspector { get; }

        // Drafts are not kept here.
        public void Save() { }

        public void Send()
        {
            if (!GetInspector.Application.RaiseItemSend(this))
                return;
            Console.WriteLine("Delivered:" + Environment.NewLine + this);
            GetInspector.CurrentItem = new MailItem(GetInspector);
        }

        public override string ToString() => new StringBuilder()
            .AppendLine("To: " + string.Join("; ", Recipients.Cast<Recipient>().Select(r => r.Address)))
            .AppendLine("Subject: " + Subject)
            .AppendLine("Body: " + Body)
            .Append("HTMLBody: " + HTMLBody).ToString();
    }

    public class Recipients : IEnumerable
    {
        private readonly List<Recipient> recipients = new List<Recipient>();
        public int Count => recipients.Count;

        public Recipient Add(string address)
        {
            var recipient = new Recipient(address);
            recipients.Add(recipient);
            return recipient;
        }

        public IEnumerator GetEnumerator() => recipients.GetEnumerator();
    }

    public class Recipient
    {
        internal Recipient(string address)
        {
            Name = Address = address;
            AddressEntry = new AddressEntry(address);
        }

        public string Name { get; }
        public string Address { get; }
        public AddressEntry AddressEntry { get; }
    }

    public class AddressEntry
    {
        private readonly ExchangeUser exchangeUser;

        // An Exchange user's entry has its directory name as Address.
        public AddressEntry(string address, ExchangeUser exchangeUser = null)
        {
            Address = address;
            this.exchangeUser = exchangeUser;
        }

        public string Address { get; }
        /// <summary>
        /// Always olUser in this stub; Outlook gives olDistList or olPrivateDistList for a
        /// distribution list.
        /// </summary>
        public OlDisplayType DisplayType => OlDisplayType.olUser;
        /// <summary>
        /// Always olSmtpAddressEntry in this stub, even for an entry built with an ExchangeUser;
        /// Outlook reports an Exchange user type for those.
        /// </summary>
        public OlAddressEntryUserType AddressEntryUserType => OlAddressEntryUserType.olSmtpAddressEntry;
        public PropertyAccessor PropertyAccessor { get; } = new PropertyAccessor();
        public ExchangeUser GetExchangeUser() => exchangeUser;
    }

    public class ExchangeUser
    {
        public ExchangeUser(string primarySmtpAddress) { PrimarySmtpAddress = primarySmtpAddress; }
        public string PrimarySmtpAddress { get; }
    }

    public class PropertyAccessor
    {
        /// <summary>
        /// Always null in this stub; Outlook returns the property's value and throws when the
        /// property is absent.
        /// </summary>
        public object GetProperty(string schemaName) => null;
    }
}

namespace Microsoft.Office.Tools.Outlook
{
    public class Factory
    {
        private readonly RibbonFactory ribbonFactory = new RibbonFactory();
        public RibbonFactory GetRibbonFactory() => ribbonFactory;
    }

    public interface IFormRegion { }

    public abstract class FormRegionCollectionBase : ReadOnlyCollection<IFormRegion>
    {
        protected FormRegionCollectionBase(IList<IFormRegion> list) : base(list) { }
    }

    // What Outlook loads: Start() is Outlook's part, once the add-in is created.
    public abstract class OutlookAddInBase
    {
        protected OutlookAddInBase(Factory factory, Application application)
        {
            Factory = factory;
            Application = application;
        }

        protected Factory Factory { get; }
        public Application Application { get; }
        public RibbonBase Ribbon { get; private set; }
        public event EventHandler Startup;

        protected virtual void Initialize() { }
        protected abstract RibbonBase CreateRibbonObject();

        public void Start()
        {
            Initialize();
            Startup?.Invoke(this, EventArgs.Empty);
            Ribbon = CreateRibbonObject();
        }

        // This stand-in shows no form regions.
        public IList<IFormRegion> GetFormRegions() => new List<IFormRegion>();

        public FormRegionCollectionBase GetFormRegions(object window, Type type) =>
            (FormRegionCollectionBase)Activator.CreateInstance(type, GetFormRegions());
    }
}

namespace Microsoft.Office.Tools.Outlook.Extensions
{
    // Globals.cs imports this namespace; nothing in it is called.
    internal static class OutlookExtensions { }
}
