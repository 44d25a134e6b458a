/*
 * Sends JSON-RPC 2.0 POST calls to the configured endpoint and turns the answers into records.
 * Every public API call goes through Post, which names the controller in the query string and
 * wraps the method and data via BuildPostData. CallHttpCommand then reads the body of the response
 * that NewRequest returns. Post returns null on any failure, so callers check the token, except
 * ShortenContent, which throws. A shared lock lets only one thread wait on a response at a time.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System;
using System.Net;
using System.IO;
using System.Collections.Generic;
using System.Linq;


namespace ZalviTro.Outlook.Lib
{
	public enum Controller { Contact, Email, LinkedEmail }

	public static class Request
	{
		public static string UserAgent { get; set; } = "ZalviTro Outlook Addin Installer";
		private static readonly object requestLock;

		static Request()
		{
			requestLock = new object();
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
		}
		
		/// <summary>
		/// Appends the page's rows to records and returns the server's total count, or -1 on
		/// failure. Page 2 with limit 50 asks for rows 100 to 149.
		/// </summary>
		public static int GetEmailPage(int page, int limit, ref List<EmailRecord> records)
		{
			var result = Post(Controller.Email, "getMultiple", new
			{
				offsetRecords = limit * page,
				limitRecords = limit,
				sortField = "email_name",
				sortType = "ASC"
			});
			
			// An error answer of the API carries a "code" and no "result"; it counts as a failed call.
			if (result?["result"] != null && result["result"].HasValues)
			{
				var rows = (JArray)result["result"]["results"];
				for (var i = 0; i < rows.Count; i++)
				{
					records.Add(EmailRecord.FromJson(rows[i]));
				}
				return (int)result["result"]["totalRecords"];
			}
			return -1;
		}
		
		public static IList<EmailRecord> GetEmails(int recordLimit = 0)
		{
			var page = 0;
			var pageLimit = 50;
			var totalRecords = -1;
			var records = new List<EmailRecord>();
			do
			{
				// page++ runs first, so the test compares against the rows requested so far. For
				// 120 total, pages 0, 1 and 2 are fetched, and the loop stops when 120 is not
				// above 150. A -1 from a failed page ends the loop.
				totalRecords = GetEmailPage(page++, pageLimit, ref records);
			} while (totalRecords > pageLimit * page);
			
			// The limit trims only after all pages have been fetched.
			if (recordLimit > 0)
				records = records.Take(recordLimit).ToList();
			
			// An empty result gives null rather than an empty list.
			if (records.Count > 0)
				return records;
			return null;
		}
		
		public static EmailContent? GetEmailContent(int emailId)
		{
			var result = Post(Controller.Email, "getOneContent", new { emailId });
			var json = result?["result"];
			// The answer counts only if it echoes the requested id. Otherwise the placeholder
			// EmailContent.Null is returned, so this never gives null.
			if (json != null && json.HasValues && json["email_id"] != null && (int)json["email_id"] == emailId)
				return EmailContent.FromJson(result["result"]);
			return EmailContent.Null;
		}
		
		public static LinkedEmailData ShortenContent(LinkedEmailData shortenData)
		{
			var result = Post(Controller.LinkedEmail, "linkContent", new
			{
				linkedEmailFromAddress = shortenData.Sender,
				linkedEmailLabel = shortenData.Label,
				linkedEmailSubject = shortenData.Subject,
				linkedEmailHtml = shortenData.Content.HTMLContent,
				linkedEmailText = shortenData.Content.TextContent,
				linkedEmailTo = shortenData.Recipient,
				linkedEmailAppName = "outlook", // any app that isn't "gmail"
			});

			var json = result?["result"];
			if (json != null && json.HasValues && json["contact_id"] != null)
			{
				return LinkedEmailData.FromJson(json);
			}
			// Unlike the other calls, a failed shortening throws, with the answer and the sent
			// data in the message.
			throw new Exception($"ShortenContent call failed. Response: {JsonConvert.SerializeObject(result)}, sent data: {shortenData}");
		}

		public static JToken AddNotifies(int linkedEmailId, bool notifyOnClick, bool notifyOnOpen)
		{
			var result = Post(Controller.LinkedEmail, "recordOneSent", new
			{
				linkedEmailId = linkedEmailId,
				notifyOnClick = notifyOnClick,
				notifyOnOpen = notifyOnOpen,
			});
			return result?["result"];
		}

		
		public static string DownloadFile(Uri uri)
		{
			// GetTempFileName creates an empty file and returns its full path. Path.Combine in the
			// overload keeps that rooted path as it is, so the download overwrites that file.
			return DownloadFile(uri, Path.GetTempFileName());
		}
		
		public static string DownloadFile(Uri uri, string fileName)
		{
			if (String.IsNullOrWhiteSpace(uri.ToString()))
			{
				throw new ArgumentException("No url given to GET from.");
			}
			
			using (var client = new WebClient())
			{
				// A relative fileName is placed in the temp folder, and a rooted one is used
				// unchanged.
				var fileLoc = Path.Combine(Path.GetTempPath(), fileName);
				client.DownloadFile(uri, fileLoc);
				return fileLoc;
			}
		}
		
		private static JToken Post(Controller controller, string method, object requestData)
		{
			try
			{
				if (String.IsNullOrEmpty(Settings.BasicAuthInfo)) // If we don't already have the auth info (base64 encoded our credentials for "basic authentication"), open the authentication dialog.
				{
					// The dialog is modal, and the request goes ahead after it closes, whatever it
					// stored.
					using (AuthForm dialog = new AuthForm())
					{
						dialog.ShowDialog();
					}
				}
				
				var endpointUrl = Settings.EndpointUrl.AddQueryString(new Dictionary<string, string>()
				{
					{ "Controller", controller.ToString() }
				});
				
				Log.Info($"Making POST request to Url {endpointUrl}");
				var result = CallHttpCommand(endpointUrl, "POST", BuildPostData(method, requestData));
				if (result?["code"] != null)
				{
					// Error from zalvitro API
					Log.Exception($"An error occurred when calling the ZalviTro API: {result.ToString()}");
				}
				// An error answer is still returned, and callers detect it by its missing or empty
				// result.
				return result;
				
			}
			catch (Exception e)
			{
				// Network, HTTP and parse failures all end here and become null.
				Log.Exception("Unable to complete POST request.", e);
				return null;
			}
		}
		
		private static JToken BuildPostData(string apiMethod, object reqData)
		{
			// What the API doc refers to as the 'request' attribute
			return JsonConvert.SerializeObject(new
			{
				id = Guid.NewGuid(),
				method = apiMethod,
				jsonrpc = "2.0",
				
				// Search or register data is not wrapped in its own attributes
				request = reqData
			});
		}
		
		private static JToken CallHttpCommand(Uri requestUrl, string method, JToken requestData = null)
		{
			using (var response = NewRequest(requestUrl, method, (requestData == null) ? "" : requestData.ToString()))
			{
				if (response != null && response.StatusCode == HttpStatusCode.OK)
				{
					using (Stream responseStream = response.GetResponseStream())
					{
						using (var reader = new StreamReader(responseStream))
						{
							return JToken.Parse(reader.ReadToEnd());
						}
					}
				}
				throw new Exception($"The HTTP command has returned status code {response.StatusCode}");
			}
		}
		
		static HttpWebResponse NewRequest(Uri requestUrl, string method, string content = "")
		{
			var request = WebRequest.CreateHttp(requestUrl);
			request.Credentials = CredentialCache.DefaultCredentials;
			request.Timeout = (1000 * 30); // 30 secs
			request.UserAgent = UserAgent;
			request.Accept = request.ContentType = "application/json";
			request.Method = method;
			request.Headers.Add("Authorization: Basic " + Settings.BasicAuthInfo);
			request.ProtocolVersion = HttpVersion.Version10;
			// With Expect: 100-continue off, the POST body goes out without first waiting for a
			// 100 reply.
			request.ServicePoint.Expect100Continue = false;
			
			//POST
			if (!String.IsNullOrEmpty(content))
			{
				// The body is UTF-8, and ContentLength counts bytes, not characters.
				var contentData = content.ToByteArray();
				request.ContentLength = contentData.Length;
				using (var requestStream = request.GetRequestStream())
				{
					requestStream.Write(contentData, 0, contentData.Length);
				}
			}
			
			// Actually make the request, returning the response
			try
			{
				// Only waiting for the response is serialized; the body is already written outside
				// the lock.
				lock (requestLock)
				{
					var response = (HttpWebResponse)request.GetResponse();
					if (response.StatusCode != HttpStatusCode.OK)
					{
						throw new Exception($"Bad response from server: {response.StatusCode}");
					}
					return response;
				}
			}
			catch (WebException e)
			{
				Log.Exception($"Unable to perform request. {e.Message} Response returned: {e.Response}.", e);
				// The error response is closed before rethrowing, since the caller gets no handle
				// to it.
				e.Response?.Close();
				throw;
			}
			catch (Exception e)
			{
				Log.Exception($"Something completely unexpected happened.", e);
				throw;
			}
		}
	}
}
