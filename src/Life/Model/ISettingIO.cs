/*
 * String key-value settings; Set and Save report success as a bool, but Clear doesn't.
 */
namespace Life.Model
{
	public interface ISettingIO
	{
		bool Set (string key, string value);

		string Get (string key);

		bool Save ();

		void Clear ();
	}
}
