using System;
namespace Life.Model
{
	using Common.Storage;

	public interface ICloudStorageImplementor
	{
		/// <summary>
		/// Enabling reports its outcome through callback; SetUnavailable has no callback.
		/// </summary>
		void SetAvailable (Boolean enable, Action<Boolean> callback);

		void SetUnavailable ();

		Boolean IsAvailable { get; }

		Boolean IsConnected { get; }

		Boolean IsKeyValueStoreAvailable { get; }

		Boolean IsSupported { get; }

		/// <summary>
		/// mergeCallback receives two byte buffers and returns a single merged buffer.
		/// </summary>
		void SaveBandwidthState (String type, byte[] buffer, Object state, Func<byte[], byte[], byte[]> mergeCallback);

		void ClearBandwidthState (String type, Object state);

		event EventHandler OnChanged;

		event EventHandler OnAvailabilityChanged;

		String Identifier { get; }

		String ContainerIdentifier { get; }

		/// <summary>
		/// Write-only; the policy is given as a string.
		/// </summary>
		String PreferredSnapshotConflictResolutionPolicy { set; }
	}
}
