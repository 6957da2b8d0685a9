/*
 * Sends progress through a RemoteProxy instead of keeping local slots. Load always yields nothing,
 * and saved data is read back only through TryReveal. Save and TryReveal pack and unpack with the
 * config set in Initialize, so Initialize has to run before them. Backup zips the latest
 * file-system entities for sending.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

using Common.Linq;
using Common.Utility;
using Common.Serialization;

using Life.Model.Progress;
using Life.Model.Remote;
using Ionic.Zip;
using Ionic.Zlib;


namespace Life.Model
{
	public sealed class RemoteProgressIO : IProgressIO
	{
		static readonly IEnumerable<IProgressSlot> EmptyList = new List<IProgressSlot>(0);
		/// <summary>
		/// The most entities that Backup includes.
		/// </summary>
		const int MaxBackups = 2;

		readonly JsonHandler json = new JsonHandler(new JsonOptions().IgnoreCase(true));
		readonly RemoteProxy remoteProxy;
		
		ProgressConfig config;

		public RemoteProgressIO(RemoteProxy remoteProxy)
		{
			if (null == remoteProxy)
			{
				throw new ArgumentNullException("remoteProxy");
			}

			this.remoteProxy = remoteProxy;
		}

		public void Initialize(ProgressConfig config)
		{
			this.config = config;
		}

		/// <summary>
		/// Always reports an empty list, so this IO never offers slots to choose from.
		/// </summary>
		public void Load(Action<IEnumerable<IProgressSlot>> callback)
		{
			callback(EmptyList);
		}

		/// <summary>
		/// The slot always has order 0 and holds the packed stream. The meta sent alongside is the
		/// id and serialization type as JSON, encoded as UTF-8 and then Base64. Only
		/// RemoteResult.OK counts as success, and on any other result the callback gets a null
		/// slot.
		/// </summary>
		public void Save(Stream dataStream, ProgressMeta metaInfo, IList<ProgressPreferenceItem> preferences, Action<bool, IProgressIO, IProgressSlot> callback)
		{
			var packedStream = SignaturePacker.Pack(config, metaInfo, preferences, true, dataStream);
			var slot = new ProgressSlot(0)
			{
				DataHash = metaInfo.ContentHash,
				DataStream = packedStream,
				Meta = metaInfo,
				Preferences = preferences
			};

			var remoteMeta = new ProgressRemoteMeta()
			{
				Id = metaInfo.Id,
				ContainerType = (int)metaInfo.SerializationType
			};

			var remoteResult = remoteProxy.A("recent_progress", packedStream, metaInfo.Value, Convert.ToBase64String(Encoding.UTF8.GetBytes(json.Serialize(remoteMeta))));
			if (RemoteResult.OK == remoteResult)
			{
				callback(true, this, slot);
			}
			else
			{
				callback(false, this, null); 
			}
		}

		/// <summary>
		/// Keeps only entities whose IO is a FileSystemProgressIO and takes the last two. Each is
		/// packed without preferences and stored uncompressed, under names built from orders 0 and
		/// 1. When no entity qualifies, nothing is sent.
		/// </summary>
		public void Backup(IEnumerable<ProgressEntity> entities, params string[] subfolders)
		{
			using (var zipFile = new ZipFile())
			{
				int order = 0;
				zipFile.AlternateEncodingUsage = ZipOption.AsNecessary;
				zipFile.CompressionLevel = CompressionLevel.None;

				foreach (var entity in entities
				         .Where(x => x.IO is FileSystemProgressIO)
				         .TakeLast<ProgressEntity>(MaxBackups))
				{
					var packedStream = SignaturePacker.Pack(config, entity.Meta, null, true, entity.GetStreamContent());
					zipFile.AddEntry(string.Format(config.DefaultFileFormat, order, config.DefaultContainerSuffix), packedStream);
					order++;
				}
				if (0 < order)
				{
					using (var output = new MemoryStream())
					{
						zipFile.Save(output);
						output.Position = 0;
						remoteProxy.A(new SupportProgressData() { File = Convert.ToBase64String(output.ToArray()) });
					}
				}
			}
		}

		/// <summary>
		/// Only an OK result is unpacked. It then yields the package's data stream and its
		/// serialization type. Any exception is logged and turns into false, and a non-OK result
		/// also gives false, with a null stream and the Json type.
		/// </summary>
		public bool TryReveal(out Stream file, out ProgressSerializationType type, params string[] subfolders)
		{
			type = ProgressSerializationType.Json;
			file = null;

			try
			{
				string message;
				Stream stream;
				if(RemoteResult.OK == remoteProxy.A("recent_progress", 0, out stream, out message))
				{
					var package = SignaturePacker.Unpack(config, stream).Single();
					type = package.Meta.SerializationType;
					file = package.DataStream;
					return true;
				}
			}
			catch (Exception e)
			{
				Log.Error("Progress IO error", e);
			}
			return false;
		}

		public void Cleanup()
		{
		}

		public int Count { get { return 1; } }

		/// <summary>
		/// Serialized with the short JSON names "id" and "t". Both are required and always written.
		/// </summary>
		class ProgressRemoteMeta
		{
			[Property(PropertyName = "id", Required = Required.Always, Serialize = SerializeMode.Always)]
			public long Id;

			[Property(PropertyName = "t", Required = Required.Always, Serialize = SerializeMode.Always)]
			public int ContainerType;
		}
	}
}
