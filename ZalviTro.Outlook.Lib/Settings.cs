/*
 * Stores the add-in's per-user options as key=value lines in userinfo.ini under the user's
 * application data folder, using key names from the application settings. Each read rereads the
 * file, and each save rewrites all of it. The endpoint URL comes from the application settings
 * with a built-in fallback. The plugin version is read from the registry on demand.
 */
using ZalviTro.Outlook.Lib.Properties;

using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;

namespace ZalviTro.Outlook.Lib
{
	public static class Settings
	{
		/// <summary>
		/// We cache the application settings class because it is fairly expensive to instantiate
		/// </summary>
		private static readonly ZalviTro.Outlook.Lib.Properties.Settings settings;
		private static string FullPath { get; set; }
		private const string DefaultEndpoint = "https://apps.vendor.example/api/v2/rpc/server.php";

		private static Version pluginVersion;

		public static string SavePath { get; private set; }
		public static Uri EndpointUrl { get; private set; }
		
		static Settings()
		{
			settings = Properties.Settings.Default;
			// SavePath is set before the try so that Log, whose path is built from it, works if
			// the catch below runs.
			SavePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ZalviTro");
			FullPath = Path.Combine(SavePath, "userinfo.ini");
			
			try
			{
				EndpointUrl = settings.NREndpoint;
			}
			catch (Exception e)
			{
				Log.Exception("Could not set config endpoint - using default.", e);
				EndpointUrl = new Uri(DefaultEndpoint);
			}
		}
		
		public static string BasicAuthInfo
		{
			get { return ReadSetting(settings.BasicAuthInfoKey); }
			set { SaveSetting(settings.BasicAuthInfoKey, value); }
		}

		public static Version PluginVersion
		{
			get
			{
				// Only a found version is cached, so a missing one is looked up again on the next
				// read.
				if(pluginVersion == null)
				{
					try
					{
						var v = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Office\Outlook\Addins\ZalviTro.Outlook", "AddinVersion", null);
						pluginVersion = (v == null) ? null : new Version(v);
					}
					catch (Exception e)
					{
						Log.Exception("Could not read registry version: ", e);
						pluginVersion = null;
					}
				}
				return pluginVersion;
			}
		}

		public static Uri LatestVersionEndpoint { get { return settings.LatestVersionEndpoint; } }
		public static Uri LatestInstallerEndpoint { get { return settings.LatestInstallerEndpoint; } }
		
		public static bool PreviewSend
		{
			// A missing key reads as null, which Convert.ToBoolean turns into false. Saved values
			// are written as True or False.
			get { return Convert.ToBoolean(ReadSetting(settings.PreviewSendKey)); }
			set { SaveSetting(settings.PreviewSendKey, value); }
		}
		
		public static bool NotifyOnOpen
		{
			get { return Convert.ToBoolean(ReadSetting(settings.NotifyOnOpenKey)); }
			set { SaveSetting(settings.NotifyOnOpenKey, value); }
		}
		
		public static bool NotifyOnClick
		{
			get { return Convert.ToBoolean(ReadSetting(settings.NotifyOnClickKey)); }
			set { SaveSetting(settings.NotifyOnClickKey, value); }
		}
		
		private static void SaveSetting(string settingName, object newSetting)
		{
			// Expects the file to exist already; ReadSetting creates it through CheckSettingsFile.
			// Only the first line with this key is replaced, and if none matches a line is
			// appended.
			var newLines = File.ReadAllLines(FullPath);
			var rewritten = false; // In case the setting needs to be rewritten.
			
			var writeLine = String.Join("=", settingName, newSetting.ToString());
			
			for (var i = 0; i < newLines.Length; i++)
			{
				var parsedSetting = ParseIniSetting(newLines[i]);
				if (parsedSetting.Key == settingName)
				{
					newLines[i] = writeLine;
					rewritten = true;
					break;
				}
			}
			
			// The passed setting does not exist in the ini file. Add it.
			if (!rewritten)
			{
				Array.Resize(ref newLines, newLines.Length + 1);
				newLines[newLines.Length - 1] = writeLine;
			}
			File.WriteAllLines(FullPath, newLines);
		}
		
		private static string ReadSetting(string settingName)
		{
			CheckSettingsFile();
			var lines = File.ReadAllLines(FullPath);
			foreach (var line in lines)
			{
				var parsedSetting = ParseIniSetting(line);
				if (parsedSetting.Key == settingName)
					return parsedSetting.Value;
			}
			return null;
		}
		
		private static KeyValuePair<string, string> ParseIniSetting(string line)
		{
			// Splitting into at most two parts keeps '=' inside values: "k=a=b" gives key "k" and
			// value "a=b". Each line needs an '=', or reading the second part throws.
			var splitLine = line.Split(new[] { '=' }, 2);
			return new KeyValuePair<string, string>(splitLine[0], splitLine[1]);
		}

		private static void CheckSettingsFile()
		{
			Directory.CreateDirectory(SavePath);
			if (!File.Exists(FullPath))
			{
				File.Create(FullPath).Close();
			}
		}
	}
}
