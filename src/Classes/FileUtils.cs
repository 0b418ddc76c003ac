using System.Collections.Generic;
using System.IO;

namespace ClassDiagramGen.Classes
{
	/// <summary>
	/// Collects files from a folder tree. State is static, so each call replaces the last result.
	/// </summary>
	public static class FileUtils
	{
		public static List<FileInfo> files = new List<FileInfo>();

		/// <summary>
		/// Fills files with every file in dir and its subfolders that matches searchPattern.
		/// </summary>
		public static void GetAllFilesInDir(DirectoryInfo dir, string searchPattern)
		{
			files = new List<FileInfo>(dir.GetFiles(searchPattern, SearchOption.AllDirectories));
		}
	}
}
