using Newtonsoft.Json.Linq;
using System.Diagnostics;

namespace ZalviTro.Outlook.Lib
{
	[DebuggerDisplay("{ToString(),nq}")]
	public struct EmailContent
	{
		/// <summary>
		/// Shared fallback returned when a template cannot be fetched; both parts carry the same
		/// message.
		/// </summary>
		public static EmailContent Null { get; } = new EmailContent("Unable to load the email template.", "Unable to load the email template.");

		public string HTMLContent { get; }
		public string TextContent { get; }

		public static EmailContent FromJson(JToken json)
		{
			return new EmailContent((string)json["email_content_html"], (string)json["email_content_text"]);
		}
		
		public EmailContent(string htmlContent, string textContent)
		{
			HTMLContent = htmlContent;
			TextContent = textContent;
		}
		
		public override string ToString()
		{
			// Truncate already adds "..." on long text, so long parts show it twice. A null part
			// shows empty.
			return $"Email Content - Text: {TextContent?.Truncate(50)}..., HTML: {HTMLContent?.Truncate(50)}...";
		}
	}
}
