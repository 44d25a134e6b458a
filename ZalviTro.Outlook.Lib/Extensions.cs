/*
 * Small string, URI, byte and builder helpers. Truncate serves the records' display text, and
 * AddQueryString adds the controller name to the API URL.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Web;

public static class Extensions
{
	/// <summary>
	/// A cut result is exactly length characters: a 60-character string with length 50 keeps 47
	/// characters plus "...". length must be at least 3, or Substring throws.
	/// </summary>
	public static string Truncate(this string self, int length)
	{
		if (self.Length > length)
			return self.Substring(0, length - 3) + "...";
		return self;
	}
	

	/// <summary>
	/// Existing query parameters are kept, and a key that is already present is overwritten.
	/// </summary>
	public static Uri AddQueryString(this Uri self, IDictionary<string, string> queryParameters)
	{
		var builder = new UriBuilder(self);
		NameValueCollection query = HttpUtility.ParseQueryString(builder.Query);
		foreach (KeyValuePair<string, string> kv in queryParameters)
		{
			query[kv.Key] = kv.Value;
		}
		builder.Query = query.ToString();
		return builder.Uri;
	}
	
	public static string Format(this String self, params object[] args)
	{
		return String.Format(self, args);
	}
	
	public static string AsText(this byte[] self)
	{
		// Decoding stops at the first zero byte, or covers the whole array if there is none.
		var end = Array.FindIndex(self, b => b == 0);
		return Encoding.UTF8.GetString(self, 0, end < 0 ? self.Length : end);
	}
	
	public static byte[] ToByteArray(this string self)
	{
		return self.ToByteArray(Encoding.UTF8);
	}
	
	public static byte[] ToByteArray(this string self, Encoding encoding)
	{
		return encoding.GetBytes(self);
	}
	
	public static StringBuilder AppendAll(this StringBuilder self, params Object[] args)
	{
		foreach (var o in args)
		{
			self = self.Append(o);
		}
		return self;
	}
	
	public static string ToIsoDate(this DateTime self)
	{
		return self.ToString("o"); // "o" represents the exact ISO 8601 Standard.
	}
}
