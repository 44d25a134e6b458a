/*
 * Carries a message's sender, recipient, label, subject and body to the link-shortening call and
 * back. Request.ShortenContent reads it to build the request and rebuilds it from the server's
 * answer through FromJson.
 */
using System;
using Newtonsoft.Json.Linq;
using System.Web;


namespace ZalviTro.Outlook.Lib
{
	// A struct representing the linked email data we use to shorten links and track emails.
	public struct LinkedEmailData
	{
		public EmailContent Content { get; }
		public string Subject { get; }
		public string Recipient { get; }
		public string Label { get; }
		public string Sender { get; }
		public int ContactId { get; }
		public int LinkedEmailId { get; }

		/// <summary>
		/// Both id keys must be present, because the int casts throw on a missing value. Content is
		/// rebuilt from the linked HTML and text keys.
		/// </summary>
		public static LinkedEmailData FromJson(JToken json)
		{
			return new LinkedEmailData((string)json["linked_email_label"],
					(string)json["linked_email_from_address"],
					(string)json["linked_email_recipient"],
					(string)json["linked_email_subject"],
					new EmailContent((string)json["linked_email_html"], (string)json["linked_email_text"]),
					(int)json["linked_email_id"],
					(int)json["contact_id"]
				);
		}

		/// <summary>
		/// The ids default to 0 when they are not given, as for data built locally to send.
		/// </summary>
		public LinkedEmailData(string label, string sender, string recipient, string subject, EmailContent content, int linkedEmailId = 0, int contactId = 0)
		{
			Label = label;
			Sender = sender;
			Recipient = recipient;
			Subject = subject;
			Content = content;
			LinkedEmailId = linkedEmailId;
			ContactId = contactId;
		}
		
		public override string ToString()
		{
			return String.Join(", ", $"Label = {Label}", $"Sender = {Sender}", $"Recipient = {Recipient}"
			                   , $"Subject = {Subject}", $"Content = {Content}", $"LinkedEmailId = {LinkedEmailId}"
			                   , $"ContactId = {ContactId}");
		}
	}
}
