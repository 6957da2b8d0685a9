/*
 * Stores settings as strings in Unity PlayerPrefs. Set and Save always report success, Get returns
 * PlayerPrefs' default for a missing key, and Clear deletes every stored key.
 */
using System.Text;
using Life.Model;
using UnityEngine;

namespace Life.Unity.Model
{
	public sealed class UnityPlayerPrefsSettingIO : ISettingIO
	{
		public bool Set(string key, string value)
		{
			PlayerPrefs.SetString(key, value);
			return true;
		}

		public string Get(string key)
		{
			return PlayerPrefs.GetString(key);
		}

		public bool Save()
		{
			PlayerPrefs.Save();
			return true;
		}

		public void Clear()
		{
			PlayerPrefs.DeleteAll();
		}
	}
}
