/*
 * Fetches a WebDAV folder listing over HTTP with PROPFIND (all properties, one level deep) and
 * turns the XML reply into FileStatEntry objects, leaving out the folder's own entry. The recursive
 * method calls the single-level one for a folder, then descends into every entry marked as a
 * collection and stores that subtree in the entry's children list. Any network, parse or format
 * error makes the whole call return false and leaves the caller's list unchanged.
 */
using System;
using System.Net;
using System.IO;
using System.Text;
using System.Xml.Linq;
using System.Collections.Generic;
using Lorsavo.LorveVio.Core.Utils;
using FileStatEntry = Lorsavo.LorveVio.Core.Utils.FileUtils.FileStatEntry;
using UnityEngine;


namespace Lorsavo.LorveVio.Core.Networking
{
	/// <summary>
	/// Implmentation for WebDAV handling, includes directory listing functions
	/// </summary>
	public static class WebDAVUtils
	{
		/// <summary>
		/// Lists files inside WebDAV folder, iterates over sub items
		/// </summary>
		/// <returns><c>true</c>, if list files was successfuled, <c>false</c> otherwise.</returns>
		/// <param name="uri">URI.</param>
		/// <param name="files">Files.</param>
		public static bool WebDAVFileListRecursive(Uri uri, ref List<FileStatEntry> files)
		{
			List<FileStatEntry> root = null;
			if (!WebDAVFileList(uri, ref root))
				return false;

			for (int c = 0; c < root.Count; c++)
			{
				if (root[c].name.Trim() == string.Empty)
					continue;

				if (root[c].isDir)
				{
					// The child URI is resolved against the current folder URI, which ends in a
					// slash: ".../dav/" with the entry "img" gives ".../dav/img/". A failure in
					// any subfolder aborts the whole listing.
					if (!WebDAVFileListRecursive(new Uri(uri, root[c].name + "/"), ref root[c].children))
						return false;
				}
			}

			// files is assigned only after every subfolder has succeeded.
			files = root;
			return true;
		}

		/// <summary>
		/// Lists files inside WebDAV folder
		/// </summary>
		/// <returns><c>true</c>, if list files was successfuled, <c>false</c> otherwise.</returns>
		/// <param name="uri">URI.</param>
		/// <param name="files">Files.</param>
		public static bool WebDAVFileList(Uri uri, ref List<FileStatEntry> files)
		{
			HttpWebRequest req;
			WebResponse resp;
			string data = string.Empty;
			byte[] buffer = null;
			Stream stream = null;
			Stream respStream = null;
			List<FileStatEntry> result = new List<FileStatEntry>();

			try
			{
				// The request body is a DAV propfind document asking for the property values, sent as
				// UTF-8 with a matching content length.
				data = "<?xml version=\"1.0\" encoding=\"utf-8\" ?> " +
					"  <propfind xmlns=\"DAV:\"> " +
						"    <allprop/> " +
						"  </propfind> ";

				buffer = Encoding.UTF8.GetBytes(data);
				req = (HttpWebRequest)HttpWebRequest.Create(uri);
				req.Method = "PROPFIND";
				// Only the folder and its direct children; a server defaults to the whole tree.
				req.Headers["Depth"] = "1";
				req.ContentLength = buffer.Length;
				req.ContentType = "application/xml; charset=\"utf-8\"";
				stream = req.GetRequestStream();
				stream.Write(buffer, 0, buffer.Length);
				stream.Close();

				resp = req.GetResponse();
				respStream = resp.GetResponseStream();

				StreamReader streamReader = new StreamReader(respStream);
				XDocument linqdoc = XDocument.Parse(streamReader.ReadToEnd());

				// Each DAV response element but the folder's own becomes one entry. Elements are
				// matched in the DAV: namespace, so elements without that namespace are ignored.
				foreach (var response in linqdoc.Root.Elements("{DAV:}response"))
				{
					FileStatEntry entry = new FileStatEntry();

					foreach (var href in response.Elements("{DAV:}href"))
					{
						// If a response holds several href elements, the last one is kept.
						entry.href = href.Value;
					}

					// The listed folder answers for itself too; that entry is not a child.
					if (IsSamePath(entry.href, uri))
						continue;
					result.Add(entry);

					foreach (var elstat in response.Elements("{DAV:}propstat"))
					{
						foreach (var elprop in elstat.Elements("{DAV:}prop"))
						{
							foreach (var eldata in elprop.Elements())
							{
								string name = eldata.Name.LocalName;
								switch (name)
								{
									case "getcontentlength":
										// A number or date that cannot be parsed throws here, and
										// the catch turns the whole listing into false. int.Parse
										// also throws on lengths beyond int range.
										entry.size = int.Parse(eldata.Value);
										break;
									case "displayname":
										entry.name = eldata.Value;
										break;
									case "getlastmodified":
										entry.lastChangeTime = DateTime.Parse(eldata.Value);
										break;
									case "resourcetype":
										foreach (var elsubdata in eldata.Elements())
										{
											// A resourcetype with a collection child marks the
											// entry as a directory; other entries keep the
											// default.
											if (elsubdata.Name.LocalName == "collection")
												entry.isDir = true;
										}
										break;
									case "creationdate":
										entry.creationTime = DateTime.Parse(eldata.Value);
										break;
								}
							}
						}
					}
				}

				streamReader.Close();

				respStream.Close();
				resp.Close();

				//loop after to remove to avoid modifying list during enum
				for (int c = result.Count - 1; c >= 0; c--)
				{
					if (result[c].name.Trim() == string.Empty)
						result.RemoveAt(c);
				}
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogError(e.Message + "/" + e);
				return false;
			}

			files = result;
			return true;
		}

		private static bool IsSamePath(string href, Uri uri)
		{
			string path = Uri.UnescapeDataString(new Uri(uri, href).AbsolutePath);
			string folder = Uri.UnescapeDataString(uri.AbsolutePath);
			while (folder.Contains("//"))
				folder = folder.Replace("//", "/");
			return path.TrimEnd('/') == folder.TrimEnd('/');
		}
	}
}
