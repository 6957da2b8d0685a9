/*
 * File-system helpers: copying a directory's files, optionally down through all subdirectories,
 * and joining several path segments. CopyDirectory calls itself once per subdirectory with the
 * same options.
 */
using System;
using System.IO;
using System.Reflection;
using System.Linq;

namespace Common.Utility
{
    [Obfuscation(Exclude = true)]
    public static class IOHelper
    {
		public static void CopyDirectory(string sourceDirName, string destDirName,
			bool recursive = false, string searchPatterns = "*", bool overwrite = true, bool onErrorResume = false)
		{
			// Get the subdirectories for the specified directory.
			var sourceDirInfo = new DirectoryInfo(sourceDirName);
			// Subdirectories are listed before anything is copied.
			DirectoryInfo[] subDirs = sourceDirInfo.GetDirectories();

			// If the source directory does not exist, throw an exception.
			if (!sourceDirInfo.Exists)
			{
				throw new DirectoryNotFoundException(
					"Source directory does not exist: "
					+ sourceDirName);
			}

			// If the destination directory does not exist, create it.
			if (!Directory.Exists(destDirName))
			{
				Directory.CreateDirectory(destDirName);
			}

			// Get the files in the directory and copy them to the new location.
			FileInfo[] files = sourceDirInfo.GetFiles(searchPatterns);
			// searchPatterns filters files only; every subdirectory is still walked when recursive
			// is set.
			foreach (FileInfo file in files)
			{
				string sPath = Path.Combine(destDirName, file.Name);
				try
				{
					file.CopyTo(sPath, overwrite);
				}
				catch
				{
					// With onErrorResume, any failure of a single file copy, such as an existing
					// target when overwrite is false, is skipped; directory creation failures
					// still throw.
					if (!onErrorResume)
						throw;
				}
			}

			// If copying subdirectories, copy them and their contents to the new location.
			if (recursive)
			{
				foreach (var subDir in subDirs)
				{
					string sPath = Path.Combine(destDirName, subDir.Name);
					CopyDirectory(subDir.FullName, sPath, recursive, searchPatterns, overwrite, onErrorResume);
				}
			}
		}

		public static string CombinePaths(params string[] paths)
		{
			if (paths == null)
				throw new ArgumentNullException("paths");

			if (paths.Length == 2)
				return Path.Combine(paths[0], paths[1]);

			// Folds left to right with Path.Combine, so a rooted segment discards everything
			// before it. An empty array throws InvalidOperationException, and a single segment is
			// returned as is.
			return paths.Aggregate(Path.Combine);
		}
    }
}
