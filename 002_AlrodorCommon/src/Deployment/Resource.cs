/*
 * Describes one serializable deployment resource or folder: its name, URL, relative subfolder,
 * timestamp, size, CRC and flags, all as plain settable properties. FullName and ToString both
 * join SubFolder and Name with Path.Combine; for example, "bin" and "a.dll" give "bin\a.dll" on
 * Windows.
 */
using System;
using System.IO;

namespace Alrodor.Common.Deployment
{
	/// <summary>
	/// Summary description for Resource.
	/// </summary>
	[Serializable]
	public class Resource
	{
		private string		name;
		private string		url;
		private string		subFolder;
		private DateTime	lastModified;
		private bool		addedAtRuntime;
		private long		fileSize;
		private uint		crc;
		private bool		isFolder;

		public string Name
		{
			get{ return name;}
			set{ name = value; }
		}
		public string Url
		{
			get{ return url;}
			set{ url = value; }
		}
		public DateTime LastModified
		{
			get{ return lastModified; }
			set{ lastModified = value; }
		}
		public bool AddedAtRuntime
		{
			get{ return addedAtRuntime; }
			set{ addedAtRuntime = value; }
		}
		public long FileSize
		{
			get{ return fileSize; }
			set{ fileSize = value; }
		}
		public uint CRC
		{
			get{ return crc; }
			set{ crc = value; }
		}
		public string SubFolder
		{
			get{ return subFolder; }
			set{ subFolder = value; }
		}
		public bool IsFolder
		{
			get{ return isFolder; }
			set{ isFolder = value; }
		}

		/// <summary>
		/// Path.Combine throws ArgumentNullException while SubFolder or Name is still null.
		/// </summary>
		public string FullName
		{
			get{ return Path.Combine(subFolder, name); }
		}

		public override string ToString()
		{
			return System.IO.Path.Combine(subFolder, name);
		}
	}

}
