/*
 * Stores progress as container files in a folder built from the given subfolders. Each file is
 * named by its slot order through config.DefaultFileFormat. UpdateSlots reads the files into a
 * linked list, newest first, and pads it with empty slots. Save then rewrites the slots at the
 * tail and moves them to the head, so the files rotate. Initialize must run first, because it sets
 * the config and suffix, creates the folder and converts older .bin/.dat pairs into containers.
 */
using System;
using System.IO;
using System.Text;
using System.Globalization;
using System.Collections.Generic;

using Common.Linq;
using Common.Serialization;
using Common.Utility;
using Ionic.Zip;
using Ionic.Zlib;

using Life.Model.Progress;


namespace Life.Model
{
    public sealed partial class FileSystemProgressIO : IProgressIO
	{
		readonly JsonHandler json = new JsonHandler(new JsonOptions().IgnoreCase(true));
		readonly LinkedList<ProgressSlot> slotList = new LinkedList<ProgressSlot>();
		readonly string backupFolder;
		/// <summary>
		/// Used as the wildcard prefix in file searches and copies.
		/// </summary>
		const string FileCheckerHack = "*";

		ProgressConfig config;
		string extension;
		string baseFolder;
		ushort maxRotations;
		ushort maxBackups;
		/// <summary>
		/// The total number of slots that padding aims for.
		/// </summary>
		int totalFiles;


		/// <summary>
		/// Only non-empty subfolders are used, and each is followed by the platform separator. With
		/// none, baseFolder is empty and paths are relative to the working directory.
		/// </summary>
		public FileSystemProgressIO(ushort maxRotations, ushort maxBackups, params string[] subfolders)
		{
			backupFolder = @"_data_";

			this.maxRotations = maxRotations;
			this.maxBackups = maxBackups;
			totalFiles = maxRotations * maxBackups;

			var builder = new StringBuilder();
            foreach (string subfolder in subfolders.Where(x => !string.IsNullOrEmpty(x)))
			{
				builder.Append(subfolder).Append(Path.DirectorySeparatorChar);
			}

			baseFolder = builder.ToString();
		}

		public void Initialize(ProgressConfig config)
		{
			this.config = config;
			extension = config.DefaultContainerSuffix;

			Directory.CreateDirectory(GetPathWithSubfolders());
			CheckerHack();
		}

		public void Load(Action<IEnumerable<IProgressSlot>> callback)
		{
			UpdateSlots();
			// Padding slots have no Meta, so IsValid removes them and only loaded or saved slots
			// reach the callback.
			callback(slotList.AsEnumerable<IProgressSlot>().Where(x => x.IsValid));
		}

		public void Save(Stream dataStream, ProgressMeta metaInfo, IList<ProgressPreferenceItem> preferences, Action<bool, IProgressIO, IProgressSlot> callback)
		{
			UpdateSlots();

			var basePath = GetPathWithSubfolders();
			IProgressSlot output = null;

			// Each pass takes the tail slot, which is either an empty one or the one with the
			// lowest Meta.Id. It writes the packed data to that slot's file and moves the slot to
			// the head. So maxBackups files receive the same content. With maxBackups 0 nothing is
			// written and the callback reports false with a null slot.
			for (int i = 0; i < maxBackups; i++)
			{
				var slot = slotList.Last.Value;
				var fileName = string.Format(config.DefaultFileFormat, slot.Order, extension);

				using (var fs = new FileStream(basePath + fileName, FileMode.Create, FileAccess.Write))
				{
					var packedStream = SignaturePacker.Pack(config, metaInfo, preferences, true, dataStream);
					StreamHelper.Copy(packedStream, fs, true);
					fs.Flush();

					slotList.RemoveLast();

					slot.Meta = metaInfo;
					slot.DataHash = metaInfo.ContentHash;
					slot.DataStream = dataStream;
					slot.Preferences = preferences;

					slotList.AddFirst(slot);

					output = slot;
				}
			}

			callback(null != output, this, output);
		}

		/// <summary>
		/// Copies the progress folder into _data_ followed by the given subfolders beneath it. The
		/// entities argument is not read.
		/// </summary>
		public void Backup(IEnumerable<ProgressEntity> entities, params string[] subfolders)
		{
			var basePath = GetPathWithSubfolders();
            var subpath = GetPathWithSubfolders(CollectionHelper.Prepend(new[] { backupFolder }, subfolders));
			IOHelper.CopyDirectory(basePath, subpath, false, FileCheckerHack, true, false);
		}

		/// <summary>
		/// Returns true while giving back no stream.
		/// </summary>
		public bool TryReveal(out Stream file, out ProgressSerializationType type, params string[] subfolders)
		{
			file = null;
			type = ProgressSerializationType.Json;
			return true;
		}

		/// <summary>
		/// Deletion errors are swallowed. The list is then cleared so that UpdateSlots rescans the
		/// folder and pads it again.
		/// </summary>
		public void Cleanup()
		{
			var path = GetPathWithSubfolders();
			try
			{
				var directory = new DirectoryInfo(path);
				var fileList = directory.GetFiles(FileCheckerHack + config.DefaultContainerSuffix);
				foreach (var item in fileList)
				{
                    item.Delete();
				}
			}
			catch (Exception)
			{
			}

			slotList.Clear();
			UpdateSlots();
		}

		/// <summary>
		/// Rebuilds only when the list is empty, so later calls keep the in-memory order. A file
		/// that cannot be read or unpacked is logged and skipped. Adding in ascending Meta.Id with
		/// AddFirst leaves the highest Id at the head.
		/// </summary>
		void UpdateSlots()
		{
			if (0 == slotList.Count)
			{
				var path = GetPathWithSubfolders();
				var result = new List<ProgressSlot>();

				try
				{
					foreach (var filePath in Directory.GetFiles(path, FileCheckerHack + extension))
					{
						try
						{
							using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
							{
								var package = SignaturePacker.Unpack(config, stream).Single();
								var order = GetIndexFromPath(filePath);
								var slot = new ProgressSlot(order)
								{
									Meta = package.Meta,
									DataHash = package.DataHash,
									DataStream = package.DataStream,
									Preferences = package.Preferences
								};

								result.Add(slot);
							}
						}
						catch (Exception e)
						{
							Log.Error("Progress IO error", e);
						}
					}
				}
				catch (Exception e)
				{
					Log.Error("Progress IO error", e);
				}

				foreach (var item in result.OrderBy(x => x.Meta.Id))
				{
					slotList.AddFirst(item);
				}

				// Runs from the current count up to totalFiles inclusive, and each pass adds the
				// smallest order in 0 to totalFiles-1 that is not yet used. With totalFiles 6 and
				// loaded orders 0 and 4, it adds 1, 2, 3 and 5, and the fifth pass finds no free
				// order.
				for (int i = slotList.Count; i <= totalFiles; i++)
				{
					for (int j = 0; j < totalFiles; j++)
					{
						if (!slotList.Any(x => x.Order == j))
						{
							slotList.AddLast(new ProgressSlot(j));
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Always 1, however many files or slots exist.
		/// </summary>
		public int Count { get { return 1; } }


		/// <summary>
		/// Appends each folder and a separator to baseFolder, turns '/' into the platform
		/// separator, then collapses doubled separators. On Unix, baseFolder "saves/" with folders
		/// "_data_" and "a/" gives "saves/_data_/a//", which becomes "saves/_data_/a/".
		/// </summary>
		string GetPathWithSubfolders(params string[] folders)
		{
			var path = new StringBuilder(baseFolder);
			var separator = Path.DirectorySeparatorChar.ToString(CultureInfo.InvariantCulture);

			if (0 < folders.Length)
			{
				foreach (var item in folders)
				{
					path.Append(item).Append(separator);
				}
			}

			if (Path.DirectorySeparatorChar != '/') path.Replace('/', Path.DirectorySeparatorChar);
			path.Replace(separator + separator, separator);

			return path.ToString();
		}

		/// <summary>
		/// For each .bin file, the three characters before ".bin" become the index, so "x012.bin"
		/// gives "012". The .bin text and the matching .dat content are zipped into a file with the
		/// container suffix, and both originals are deleted. A pair that fails at any step is left
		/// in place.
		/// </summary>
		void CheckerHack()
		{
			var path = GetPathWithSubfolders();
			var files = Directory.GetFiles(path, "*" + ".bin");
			foreach (var file in files)
			{
				try
				{
					var index = file.Substring(file.Length - 7, 3);
					var bin = file.Replace(".bin", ".dat");
					using (var zipFile = new ZipFile())
					{
						using (var content = File.Open(bin, FileMode.Open, FileAccess.Read))
						{
							using (var output = File.Open(file.Replace(".bin", extension), FileMode.Create, FileAccess.Write))
							{
								zipFile.AddEntry(index + ".bin", File.ReadAllText(file));
								zipFile.AddEntry(index + ".dat", content);
								zipFile.Save(output);

							}
						}
					}
					File.Delete(file);
					File.Delete(bin);
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Reads the three digits before the suffix. With a four-character suffix, "p007" plus the
		/// suffix gives 7. A path without digits there makes Convert throw.
		/// </summary>
		int GetIndexFromPath(string path)
		{
			return Convert.ToInt32(path.Substring(path.Length - (3 + extension.Length), 3));
		}
    }
}
