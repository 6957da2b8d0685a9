/*
 * Keeps saved progress in each registered cloud storage implementor, under one fixed document
 * name, with one ProgressSlot per implementor. Add subscribes to the implementor's completion
 * events. Load and Save start downloads or uploads, and each request carries a small state object
 * naming its callback and implementor. OnDownload and OnUpload use that state to find the slot and
 * report back. Initialize must supply the config before Load or Save, because packing, unpacking
 * and MergeChanges all read it.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Common.Linq;
using Common.Utility;

using Life.Model.Progress;


namespace Life.Model
{
    public sealed class CloudProgressIO : IProgressIO
	{
		/// <summary>
		/// Stays null until Initialize runs; every pack and unpack uses it.
		/// </summary>
		ProgressConfig config;
		readonly string docName = "recent_progress";
		/// <summary>
		/// Maps each implementor to its own slot. The slot's order is the implementor's
		/// registration position.
		/// </summary>
		readonly IDictionary<ICloudStorageImplementor, ProgressSlot> implementors = new Dictionary<ICloudStorageImplementor, ProgressSlot>();


		/// <summary>
		/// Null entries are skipped, so passing no arguments or only nulls leaves Count at zero.
		/// </summary>
		public CloudProgressIO(params ICloudStorageImplementor[] cloudStorageImplementors)
		{
			foreach (var implementor in cloudStorageImplementors.Where(x => null != x))
			{
				Add(implementor);
			}
		}


		/// <summary>
		/// The slot order is the count before insertion, so the first implementor gets 0 and the
		/// second gets 1. A repeated implementor makes Dictionary.Add throw before any event is
		/// subscribed.
		/// </summary>
		public void Add(ICloudStorageImplementor implementor)
		{
			var order = implementors.Count;
			implementors.Add(implementor, new ProgressSlot(order++));

			implementor.UploadComplete += OnUpload;
			implementor.DownloadComplete += OnDownload;
		}

		/// <summary>
		/// Detaches the handlers from every registered implementor when this object is finalized.
		/// </summary>
		~CloudProgressIO()
		{
			foreach (var item in implementors)
			{
				item.Key.UploadComplete -= OnUpload;
				item.Key.DownloadComplete -= OnDownload;
			}
		}

		public void Initialize(ProgressConfig config)
		{
			this.config = config;
		}

		/// <summary>
		/// The callback runs once for each implementor, not once overall. An implementor that is
		/// disabled or offline answers at once with an empty list, and the others answer later from
		/// OnDownload. With no implementors the callback never runs.
		/// </summary>
		public void Load(Action<IEnumerable<IProgressSlot>> callback)
		{
			foreach (var item in implementors)
			{
				var implementor = item.Key;
				if (implementor.Enabled && implementor.Online)
				{
					implementor.Download(docName, new DownloadState() { Callback = callback, Implementor = implementor });
				}
				else
				{
					if (null != callback)
						callback(new List<IProgressSlot>(0));
				}
			}
		}

		/// <summary>
		/// Finds the slot through the implementor carried in the state. A failed download reports
		/// an empty list and leaves the slot unchanged. A successful one copies the single unpacked
		/// package into the slot and reports that slot alone.
		/// </summary>
		void OnDownload(object sender, System.EventArgs e)
		{
			var args = e as CloudDownloadEventArgs;
			var state = args.State as DownloadState;
			var slot = implementors[state.Implementor];

			if (!args.Success)
			{
				if (null != state.Callback)
					state.Callback(new List<IProgressSlot>(0));
				return;
			}

			using (var stream = new MemoryStream(args.Bytes))
			{
				var source = SignaturePacker.Unpack(config, stream).Single();

				slot.Meta = source.Meta;
				slot.DataHash = source.DataHash;
				slot.DataStream = source.DataStream;
				slot.Preferences = source.Preferences;
			}

			if (null != state.Callback)
			{
				state.Callback(new List<IProgressSlot>(1) { slot });
			}
		}

		/// <summary>
		/// Packs once and shares the same bytes across all eligible implementors. Uploading also
		/// needs SignedIn, which Load does not check. Each slot is updated before its upload
		/// finishes. If no implementor qualifies, the callback is never invoked.
		/// </summary>
		public void Save(Stream dataStream, ProgressMeta metaInfo, IList<ProgressPreferenceItem> preferences, Action<bool, IProgressIO, IProgressSlot> callback)
		{
			var packedStream = SignaturePacker.Pack(config, metaInfo, preferences, true, dataStream);
			var bytes = StreamHelper.ToByteArray(packedStream);

			foreach (var item in implementors)
			{
				var slot = item.Value;
				var implementor = item.Key;

				if (implementor.Enabled && implementor.SignedIn && implementor.Online)
				{
					slot.Meta = metaInfo;
					slot.DataHash = metaInfo.ContentHash;
					slot.DataStream = packedStream;
					slot.Preferences = preferences;

					implementor.Upload(docName, bytes, new UploadState() { Callback = callback, Implementor = implementor }, MergeChanges);
				}
			}
		}

		/// <summary>
		/// Passed to Upload to choose between two packed versions. The one whose Meta.Value is
		/// larger wins, so 5 against 9 returns targetChanges. A tie, or any failure to unpack,
		/// returns sourceChanges.
		/// </summary>
		byte[] MergeChanges(byte[] sourceChanges, byte[] targetChanges)
		{
			try
			{
				using (var sourceStream = new MemoryStream(sourceChanges))
				{
					using (var targetStream = new MemoryStream(targetChanges))
					{
						var sourcePackage = SignaturePacker.Unpack(config, sourceStream).Single();
						var targetPackage = SignaturePacker.Unpack(config, targetStream).Single();
						return sourcePackage.Meta.Value < targetPackage.Meta.Value
							       ? targetChanges
							       : sourceChanges;
					}
				}
			}
			catch
			{
				return sourceChanges;
			}
		}

		/// <summary>
		/// Reports the upload result together with this instance and the implementor's slot. The
		/// slot was already filled by Save.
		/// </summary>
		void OnUpload(object sender, System.EventArgs e)
		{
			var args = e as CloudUploadEventArgs;
			var state = args.State as UploadState;

			if (null != state.Callback)
			{
				state.Callback(args.Success, this, implementors[state.Implementor]);
			}
		}

		public void Backup(IEnumerable<ProgressEntity> entities, params string[] subfolders) {}

		/// <summary>
		/// Always reports failure with no stream and the Json type.
		/// </summary>
		public bool TryReveal(out Stream file, out ProgressSerializationType type, params string[] subfolders)
		{
			type = ProgressSerializationType.Json;
			file = null;
			return false;
		}

		public void Cleanup() {}

		public int Count { get { return implementors.Count; } }


		sealed class UploadState
		{
			public Action<bool, IProgressIO, IProgressSlot> Callback;
			public ICloudStorageImplementor Implementor;
		}

		sealed class DownloadState
		{
			public Action<IEnumerable<IProgressSlot>> Callback;
			public ICloudStorageImplementor Implementor;
		}
    }
}
