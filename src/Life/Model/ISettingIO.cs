namespace Life.Model
{
	public interface ISettingIO
	{
		/// <summary>
		/// Returns a bool, so callers can detect a failed write.
		/// </summary>
		bool SetString (string key, string value);

		string GetString (string key);

		bool IsAvailable ();

		void Restart ();
	}
}
