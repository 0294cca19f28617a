// Stand-in for the native update engine and the update server it asks, which can't be had here.
// The available updates come from an XML feed whose place, a file path or a URL on this machine,
// the UpdateFeed app setting names (relative to the program's folder):
//   <updates>
//     <update product="..." software="..." version="1.2.0.0" readme="readme.html" package="update.zip" />
//   </updates>
// readme and package are relative to the feed, or absolute.
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Threading;
using System.Xml.Linq;

namespace RenreRio
{
	internal class UpdateEngine
	{
		private const int ChunkSize = 8192;

		public Updater Owner;
		public string ProductID;
		public string SoftwareID;
		public string UpdateType;
		public string Language;
		public string Version;
		public string OSVersion;
		public string AvailableVersion;
		public string ReadMeUrl;
		public string Package;
		private Uri _source;

		/// <summary>
		/// Finds the newest update for ProductID and SoftwareID whose version is above Version.
		/// </summary>
		public bool CheckForUpdates()
		{
			AvailableVersion = ReadMeUrl = Package = null;
			_source = null;
			string folder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
			Uri feed = new Uri(new Uri(folder), ConfigurationManager.AppSettings["UpdateFeed"]);
			Version newest = new Version(Version);
			XElement found = null;
			foreach (XElement update in XDocument.Load(feed.AbsoluteUri).Root.Elements("update"))
			{
				Version version = new Version((string)update.Attribute("version"));
				if ((string)update.Attribute("product") == ProductID && (string)update.Attribute("software") == SoftwareID && version > newest)
				{
					newest = version;
					found = update;
				}
			}
			if (found == null)
			{
				return false;
			}
			AvailableVersion = (string)found.Attribute("version");
			ReadMeUrl = new Uri(feed, (string)found.Attribute("readme")).AbsoluteUri;
			_source = new Uri(feed, (string)found.Attribute("package"));
			Package = Path.Combine(Path.GetTempPath(), Path.GetFileName(_source.LocalPath));
			return true;
		}

		public void DownloadUpdate()
		{
			if (_source == null)
			{
				throw new InvalidOperationException("No update was found to download.");
			}
			Uri source = _source;
			string package = Package;
			Thread thread = new Thread(() => Download(source, package));
			thread.IsBackground = true;
			thread.Start();
		}

		/// <summary>
		/// Copies the package to the local file, reporting each new percent; 100 comes once, after
		/// the file is complete and closed. A cancelled or failed download leaves no file.
		/// </summary>
		private void Download(Uri source, string package)
		{
			bool complete = false;
			try
			{
				long size;
				using (WebResponse response = WebRequest.Create(source).GetResponse())
				using (Stream input = response.GetResponseStream())
				using (FileStream output = File.Create(package))
				{
					size = response.ContentLength;
					long copied = 0;
					ulong reported = 0;
					byte[] buffer = new byte[ChunkSize];
					int read;
					while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
					{
						output.Write(buffer, 0, read);
						copied += read;
						ulong percent = size > 0 ? (ulong)(copied * 100 / size) : 0;
						if (percent > reported && percent < 100)
						{
							reported = percent;
							if (!Report(size, percent))
							{
								return;
							}
						}
					}
				}
				complete = true;
				Report(size, 100);
			}
			catch (Exception ex)
			{
				Owner.OnUpdateError(new UpdateErrorEventArgs(ex.Message));
			}
			finally
			{
				if (!complete)
				{
					try { File.Delete(package); }
					catch { }
				}
			}
		}

		private bool Report(long size, ulong percent)
		{
			UpdateProgressEventArgs e = new UpdateProgressEventArgs(ProductID, AvailableVersion, size, percent);
			Owner.OnUpdateProgress(e);
			return !e.Cancel;
		}
	}
}
