/*
 * Holds one email template's summary as parsed from the API and fetches its body lazily. Every
 * constructed record registers itself in a shared static list, and equality and ordering both go
 * by Id alone.
 */
using Newtonsoft.Json.Linq;
using System.Web;
using System;
using System.Collections.Generic;
using System.Diagnostics;


namespace ZalviTro.Outlook.Lib
{
	[DebuggerDisplay("{ToString(),nq}")]
	public struct EmailRecord : IEquatable<EmailRecord>, IComparable<EmailRecord>
	{
		/// <summary>
		/// Filled by the constructor. A record whose Id is already listed is not added again, so
		/// the first instance for each Id stays.
		/// </summary>
		static private List<EmailRecord> allRecords = new List<EmailRecord>();
		public static IReadOnlyList<EmailRecord> AllRecords { get { return allRecords; } }
		

		readonly int id;
		readonly string name;
		readonly string subject;
		readonly bool enableConversation;
		EmailContent? content;
		
		public int Id { get { return id; } }
		public string Name { get { return name; } }
		public string Subject { get { return subject; } }
		public bool EnableConversation { get { return enableConversation; } }
		
		/// <summary>
		/// Fetched from the API on first read. Since this is a struct, the cached value lands only
		/// in the copy that was read, so copies in AllRecords fetch again.
		/// </summary>
		public EmailContent Content
		{
			get
			{
				if (!content.HasValue)
					content = Request.GetEmailContent(this.Id);
				return content.Value;
			}
		}

		public static EmailRecord FromJson(JToken json)
		{
			return new EmailRecord((int)json["email_id"], HttpUtility.HtmlDecode((string)json["email_name"]), (string)json["email_content_subject"], (bool)json["enable_conversation"]);
		}
		
		public EmailRecord(int id, string name, string subject, bool enableConversation)
		{
			this.id = id;
			this.name = name;
			this.subject = subject;
			this.enableConversation = enableConversation;
			content = null;
			
			if (!allRecords.Contains(this))
				allRecords.Add(this);
		}
		
		public bool Equals(EmailRecord other)
		{
			return Id == other.Id;
		}

		public int CompareTo(EmailRecord other)
		{
			return Id.CompareTo(other.Id);
		}
		
		public override string ToString()
		{
			return $"Email Record - Id: {Id}, Name: {Name}.";
		}
	}
}
