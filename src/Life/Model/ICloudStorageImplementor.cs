using System;
namespace Life.Model
{
	using Common.Storage;

	public interface ICloudStorageImplementor
	{
		/// <summary>
		/// Signing in reports its outcome through callback; SignOut has no callback.
		/// </summary>
		void SignIn (Boolean silent, Action<Boolean> callback);

		void SignOut ();

		Boolean LoggedIn { get; }

		Boolean Online { get; }

		Boolean SignedIn { get; }

		Boolean Enabled { get; }

		/// <summary>
		/// mergeCallback receives two byte buffers and returns a single merged buffer.
		/// </summary>
		void Upload (String type, byte[] buffer, Object state, Func<byte[], byte[], byte[]> mergeCallback);

		void Download (String type, Object state);

		event EventHandler UploadComplete;

		event EventHandler DownloadComplete;

		String Id { get; }

		String Identifier { get; set; }
	}
}
