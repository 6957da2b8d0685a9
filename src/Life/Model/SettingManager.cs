using System;
using System.Collections.Generic;
using Common.Collection;
using Common.Linq;
using Common.Serialization;
using JetBrains.Annotations;
using UnityEngine;

namespace Life.Model
{
	/// <summary>
	/// Instance of this class are responsible for managing application settings
	/// including local (system wide) and game settings. Local settings are the
	/// ones that are partly explicit controlled by the user (e.g. audio levels or
	/// locale) and not uploaded into the cloud.
	/// </summary>
	public sealed class SettingManager
	{
		/// <summary>
		/// Stored values are read here in io order for every item, so a value from a later io
		/// replaces one written from an earlier io.
		/// </summary>
		private const string PreferencesPrefix = "_settings_";
		private UpdateCallback AfterUpdate;
		private SaveCallback AfterSave;
		private readonly System.Object syncRoot = new System.Object();
		private readonly IList<ISettingIO> settingIos;
		private readonly List<Setting> pendingSettings = new List<Setting>();
		private readonly List<SettingItem> settingItems = new List<SettingItem>(8);
		private readonly SafeDictionary<SettingItem, object> settingsQueue = new SafeDictionary<SettingItem, object>();
		private readonly SafeDictionary<SettingItem, object> settingsValues = new SafeDictionary<SettingItem, object>();
		private bool saveQueue;

		/// <summary>
		/// Delegate representing an event listener to be called after an
		/// setting optional value has changed.
		/// </summary>
		/// <param name="setting">
		/// The setting that has been updated
		/// </param>
		/// <param name="oldValue">
		/// The old value of the setting that has thrown the event
		/// </param>
		public delegate void UpdateCallback(Setting setting, object oldValue);

		/// <summary>
		/// Delegate representing an event listener to be called after an
		/// setting optional value has been saved. This only applies to
		/// persistent settings.
		/// </summary>
		/// <param name="settingsChanged">
		/// A collection containing all settings that has been changed
		/// since last save
		/// </param>
		public delegate void SaveCallback([CanBeNull] ICollection<Setting> settingsChanged);

		/// <summary>
		/// Initializes a new SettingManager instance.
		/// You may provide storage and configuration I/O implementations. For
		/// each call a setting item is being loaded from all io sources, the latest
		/// successfully loaded value will be used. If not io source is given
		/// only in memory settings will be provided.
		/// </summary>
		/// <param name="settingIos">
		/// Zero, one or multiple <see cref="ISettingIO"/> instances.
		/// </param>
		public SettingManager(params ISettingIO[] settingIos)
		{
			// The array is kept as given; an empty array leaves every setting in memory only,
			// falling back to its default.
			this.settingIos = settingIos;

			// Only items whose scope orders before Session are written to every io on Set; the
			// rest stay in memory for this run.
			this.settingItems.Add(new SettingItem(Setting.AudioMusicToggle, SettingItem.SettingScope.Local, SettingItem.ValueType.Bool, true));
			this.settingItems.Add(new SettingItem(Setting.AudioMusicVolume, SettingItem.SettingScope.Local, SettingItem.ValueType.Float, 1f));
			this.settingItems.Add(new SettingItem(Setting.AudioEffectsToggle, SettingItem.SettingScope.Local, SettingItem.ValueType.Bool, true));
			this.settingItems.Add(new SettingItem(Setting.AudioEffectsVolume, SettingItem.SettingScope.Local, SettingItem.ValueType.Float, 1f));
			this.settingItems.Add(new SettingItem(Setting.Locale, SettingItem.SettingScope.Local, SettingItem.ValueType.String, string.Empty));
			this.settingItems.Add(new SettingItem(Setting.AnimationToggle, SettingItem.SettingScope.Local, SettingItem.ValueType.Bool, true));
			this.settingItems.Add(new SettingItem(Setting.GeoCountryCode, SettingItem.SettingScope.Local, SettingItem.ValueType.String, string.Empty));
			this.settingItems.Add(new SettingItem(Setting.InstallReferrer, SettingItem.SettingScope.Local, SettingItem.ValueType.String, string.Empty));
			this.settingItems.Add(new SettingItem(Setting.AppleCloudToggle, SettingItem.SettingScope.Local, SettingItem.ValueType.Bool, false));
			this.settingItems.Add(new SettingItem(Setting.AppleCloudIdentifier, SettingItem.SettingScope.Local, SettingItem.ValueType.String, string.Empty));
			this.settingItems.Add(new SettingItem(Setting.GoogleCloudToggle, SettingItem.SettingScope.Local, SettingItem.ValueType.Bool, false));
			this.settingItems.Add(new SettingItem(Setting.GoogleCloudIdentifier, SettingItem.SettingScope.Local, SettingItem.ValueType.String, string.Empty));
			this.settingItems.Add(new SettingItem(Setting.SocialFacebookConnected, SettingItem.SettingScope.Local, SettingItem.ValueType.Bool, false));
			this.settingItems.Add(new SettingItem(Setting.SocialGooglePlusConnected, SettingItem.SettingScope.Local, SettingItem.ValueType.Bool, false));
			this.settingItems.Add(new SettingItem(Setting.DeviceTracked, SettingItem.SettingScope.Local, SettingItem.ValueType.Bool, false));

			this.settingItems.Add(new SettingItem(Setting.GoogleCloudLoggedIn, SettingItem.SettingScope.Session, SettingItem.ValueType.Bool, false));
			this.settingItems.Add(new SettingItem(Setting.AppleCloudLoggedIn, SettingItem.SettingScope.Session, SettingItem.ValueType.Bool, false));

			this.settingItems.Add(new SettingItem(Setting.LastProgressSavedRemote, SettingItem.SettingScope.Global, SettingItem.ValueType.Long, 0L));
			this.settingItems.Add(new SettingItem(Setting.ContactId, SettingItem.SettingScope.Global, SettingItem.ValueType.String, string.Empty));
			this.settingItems.Add(new SettingItem(Setting.AccountId, SettingItem.SettingScope.Global, SettingItem.ValueType.String, string.Empty));
			this.settingItems.Add(new SettingItem(Setting.IxdeRixCode, SettingItem.SettingScope.Global, SettingItem.ValueType.String, string.Empty));
			this.settingItems.Add(new SettingItem(Setting.ApplicationRated, SettingItem.SettingScope.Global, SettingItem.ValueType.Bool, false));
			// This item carries a fixed key, so GetKey uses that key instead of the generated one.
			this.settingItems.Add(new SettingItem(Setting.MarketPlaceOffers, SettingItem.SettingScope.Global, SettingItem.ValueType.String, string.Empty, Locale.Get("PLY_Setting_MarketPlaceOffers_Key")));
			this.settingItems.Add(new SettingItem(Setting.GoogleCloudSaveHintDisplayed, SettingItem.SettingScope.Global, SettingItem.ValueType.Bool, false));

			foreach (ISettingIO settingIo in this.settingIos)
			{
				foreach (SettingItem settingItem in this.settingItems)
				{
					this.settingsValues.SetValue(settingItem, settingIo.Get(GetKey(settingItem)));
				}
			}
		}

		/// <summary>
		/// Adds a callback to the collection of listeners to be called after settings are beeing
		/// updated. This event is fired even for non-persistent setting scopes (e.g. session).
		/// </summary>
		public event UpdateCallback SettingsUpdated
		{
			add
			{
				this.AfterUpdate += value;
			}
			remove
			{
				this.AfterUpdate -= value;
			}
		}

		/// <summary>
		/// Adds a callback to the collection of listeners to be called after settings are beeing
		/// saved. This event is fired only for persistent setting scopes (e.g. local/global).
		/// </summary>
		public event SaveCallback SettingsSaved
		{
			add
			{
				this.AfterSave += value;
			}
			remove
			{
				this.AfterSave -= value;
			}
		}

		/// <summary>
		/// Returns the value of the given setting. Please note that
		/// this operation is thread safe.
		/// </summary>
		/// <param name="setting">
		/// The setting to be returned.
		/// </param>
		/// <returns>
		/// The optional value of the given setting.
		/// </returns>
		public object Get(Setting setting)
		{
			// Linear lookup over the item list; a setting that is not registered makes Get return
			// null.
			var processedSetting = this.settingItems.FirstOrDefault(s => s.Setting == setting);
			if (!object.ReferenceEquals(processedSetting, null))
			{
				object settingValue;
				lock (this.syncRoot)
				{
					settingValue = this.settingsValues[processedSetting];
				}
				// A stored value may be a string read from an io or a typed object passed to Set,
				// so it is converted against the item's default.
				switch (processedSetting.Type)
				{
					case SettingItem.ValueType.Bool:
						return this.ValueTo(settingValue, (bool)processedSetting.DefaultValue);
					case SettingItem.ValueType.Integer:
						return this.ValueTo(settingValue, (int)processedSetting.DefaultValue);
					case SettingItem.ValueType.Float:
						return this.ValueTo(settingValue, (float)processedSetting.DefaultValue);
					case SettingItem.ValueType.Long:
						return this.ValueTo(settingValue, (long)processedSetting.DefaultValue);
					default:
						// A string item returns its default when nothing is stored, otherwise the
						// stored value's text.
						return settingValue == null ? processedSetting.DefaultValue : settingValue.ToString();
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the value of a bool setting.
		/// </summary>
		public bool Is(Setting setting)
		{
			return (bool)Get(setting);
		}

		/// <summary>
		/// Returns whether the given setting is set to it's default value.
		/// </summary>
		/// <param name="setting">
		/// The setting to test.
		/// </param>
		/// <returns>
		/// True, if the setting is set to it's default value,
		/// otherwise false.
		/// </returns>
		[PublicAPI]
		public bool HasDefaultValue(Setting setting)
		{
			var processedSetting = this.settingItems.FirstOrDefault(s => s.Setting == setting);
			// A setting that is not registered counts as holding its default.
			return null == processedSetting || processedSetting.DefaultValue.Equals(this.Get(setting));
		}

		/// <summary>
		/// Returns whether the value of the given setting is different than the default value.
		/// When True is being returned, then the setting has been overwritten by the player. 
		/// </summary>
		/// <param name="setting">
		/// The setting to test.
		/// </param>
		/// <param name="currentValue">
		/// Setting value.
		/// </param>
		/// <returns>
		/// True, if the setting is overworked, otherwise false.
		/// </returns>
		[PublicAPI]
		public bool IsValueChanged(Setting setting, out object currentValue)
		{
			var processedSetting = this.settingItems.FirstOrDefault(s => s.Setting == setting);
			currentValue = null;
			if (null != processedSetting)
			{
				currentValue = this.Get(setting);
				return !processedSetting.DefaultValue.Equals(currentValue);
			}
			// A setting that is not registered reports a change and leaves currentValue null.
			return true;
		}

		/// <summary>
		/// Returns whether the value of the given setting is different than the provided value.
		/// </summary>
		/// <param name="setting">
		/// The setting to test.
		/// </param>
		/// <param name="value">
		/// The value of the setting to test.
		/// </param>
		/// <returns>
		/// True, if the setting is different than the provided, otherwise false.
		/// </returns>
		public bool IsValueChanged(Setting setting, object value)
		{
			var processedSetting = this.settingItems.FirstOrDefault(s => s.Setting == setting);
			if (null != processedSetting)
			{
				object currentValue = this.Get(setting);
				// object.Equals also handles a null on either side.
				return !object.Equals(currentValue, value);
			}
			return true;
		}

		/// <summary>
		/// Sets the given setting to the provided value.
		/// </summary>
		/// <param name="setting">
		/// The setting to be changed.
		/// </param>
		/// <param name="value">
		/// The new value being set.
		/// </param>
		public void Set(Setting setting, object value)
		{
			var settingItem = this.settingItems.FirstOrDefault(s => s.Setting == setting);
			this.Set(settingItem, value);
		}

		/// <summary>
		/// Sets the given setting to the provided value. This operation
		/// is thread safe. You must call <see cref="SettingManager.Save"/>
		/// to store persistent settings to the storage device.
		/// </summary>
		/// <param name="setting">
		/// The setting to be changed.
		/// </param>
		/// <param name="value">
		/// The new value being set.
		/// </param>
		public void Set(SettingItem setting, object value)
		{
			// Set(Setting, object) passes null for a setting that is not registered, which is
			// ignored here.
			if (null != setting)
			{
				var keyString = GetKey(setting);
				var oldValue = default(object);
				if (null == value)
				{
					// Null resets to the default; the write-through below needs a non-null value
					// for ToString.
					value = setting.DefaultValue;
				}
				lock (this.syncRoot)
				{
					// Get takes the same lock again; Monitor locks are reentrant on the same
					// thread.
					oldValue = Get(setting.Setting);
					this.settingsValues[setting] = value;
					if (setting.Scope < SettingItem.SettingScope.Session)
					{
						foreach (ISettingIO io in this.settingIos)
						{
							io.Set(keyString, value.ToString());
						}
					}
					// Each setting is listed once however often it changes before a save.
					if (!this.pendingSettings.Contains(setting.Setting))
					{
						this.pendingSettings.Add(setting.Setting);
					}
				}
				// Listeners run outside the lock, so they can call back into the manager without
				// holding syncRoot.
				if (null != this.AfterUpdate)
				{
					this.AfterUpdate(setting.Setting, oldValue);
				}
			}
		}

		/// <summary>
		/// Indicates that the next call to <see cref="ProcessQueue"/> writes all persistent
		/// settings to disk.
		/// </summary>
		public void ScheduleSave()
		{
			// Shares the settingsQueue lock with Queue and ProcessQueue, so the flag and the queue
			// change together.
			lock (this.settingsQueue)
			{
				this.saveQueue = true;
			}
		}

		/// <summary>
		/// Adds a setting to the save roster. This setting will be saved in the next call to
		/// <see cref="ProcessQueue"/>.
		/// </summary>
		/// <param name="setting">
		/// The setting to be saved.
		/// </param>
		/// <param name="value">
		/// The new value.
		/// </param>
		public void Queue(Setting setting, object value)
		{
			var settingItem = this.settingItems.FirstOrDefault(s => s.Setting == setting);
			if (null != settingItem)
			{
				lock (this.settingsQueue)
				{
					this.settingsQueue[settingItem] = value;
				}
			}
		}

		/// <summary>
		/// Call this method on UI thread to receive a more comfortable setting experience.
		/// </summary>
		/// <returns>
		/// True if there were any changes to be saved, otherwise false.
		/// </returns>
		public bool ProcessQueue()
		{
			// With an empty queue nothing happens and a scheduled save stays pending until
			// something is queued.
			lock (this.settingsQueue)
			{
				if (this.settingsQueue.Count == 0)
				{
					return false;
				}
				foreach (var kvp in this.settingsQueue)
				{
					// Set takes syncRoot while settingsQueue is held; keep that lock order
					// everywhere to avoid deadlock.
					this.Set(kvp.Key, kvp.Value);
				}
				if (this.saveQueue)
				{
					this.Save();
				}
				// Cleared only after every queued value has been applied and saved.
				this.settingsQueue.Clear();
				this.saveQueue = false;
			}
			return true;
		}

		/// <summary>
		/// Ensures that the current collection of modified setting values stored in the memory
		/// has been stored to their personalized local storage locations. This is also the reason
		/// why loading or refreshing of settings should always occur on the UI thread.
		/// </summary>
		public void Save()
		{
			lock (this.syncRoot)
			{
				if (0 < this.pendingSettings.Count)
				{
					foreach (var settingIo in this.settingIos)
					{
						var saved = settingIo.Save();
					}
					if (null != this.AfterSave)
					{
						// Listeners get a read-only wrapper over a copy of the pending list.
						this.AfterSave(new ReadOnlyList<Setting>(new List<Setting>(this.pendingSettings)));
					}
					this.pendingSettings.Clear();
				}
			}
		}

		private string GetKey(SettingItem setting)
		{
			// The generated key uses the enum's numeric value, so renumbering Setting changes keys
			// and stored values are no longer found.
			return !string.IsNullOrEmpty(setting.FixedKey) ? setting.FixedKey : string.Format(Locale.Get("PLY_Secure_Setting"), Locale.Get("PLY_Secure_Setting_Prefix"), (int)setting.Setting);
		}

		private bool ValueTo(object value, bool defaultValue)
		{
			if (null != value)
			{
				if (value is bool)
				{
					return (bool)value;
				}
				string stringValue = value as string;
				if (null != stringValue)
				{
					double number;
					// Numbers are tried before words: "2" and "0.5" give true, "0" and "-1" give
					// false.
					if (double.TryParse(stringValue, out number))
					{
						return (0 < number);
					}
					// Word matches ignore case and come from localized strings.
					if (0 == string.Compare(stringValue, Locale.Get("Base_True"), StringComparison.OrdinalIgnoreCase))
					{
						return true;
					}
					if (0 == string.Compare(stringValue, Locale.Get("Base_False"), StringComparison.OrdinalIgnoreCase))
					{
						return false;
					}
					if (0 == string.Compare(stringValue, Locale.Get("Base_Yes"), StringComparison.OrdinalIgnoreCase))
					{
						return true;
					}
					if (0 == string.Compare(stringValue, Locale.Get("Base_No"), StringComparison.OrdinalIgnoreCase))
					{
						return false;
					}
				}
			}
			return defaultValue;
		}

		/// <summary>
		/// A stored value is parsed from its text, be it a string read from an io or a typed object passed to Set.
		/// </summary>
		private int ValueTo(object value, int defaultValue)
		{
			if (null != value)
			{
				string stringValue = value.ToString();
				int number;
				if (null != stringValue && int.TryParse(stringValue, out number))
				{
					return number;
				}
			}
			return defaultValue;
		}

		private float ValueTo(object value, float defaultValue)
		{
			if (null != value)
			{
				string stringValue = value.ToString();
				float number;
				if (null != stringValue && float.TryParse(stringValue, out number))
				{
					return number;
				}
			}
			return defaultValue;
		}

		private long ValueTo(object value, long defaultValue)
		{
			if (null != value)
			{
				string stringValue = value.ToString();
				long number;
				if (null != stringValue && long.TryParse(stringValue, out number))
				{
					return number;
				}
			}
			return defaultValue;
		}

		internal IEnumerable<Setting> GetScopedSettings()
		{
			// Only Global-scope items are listed.
			return this.settingItems.Where(item => item.Scope == SettingItem.SettingScope.Global).Select(item => item.Setting);
		}

		internal void ResetGlobalSettings()
		{
			foreach (var settingItem in this.settingItems.Where(item => item.Scope == SettingItem.SettingScope.Global))
			{
				// Each reset goes through Set, so update listeners fire and persistent items are
				// written to the ios, but nothing is saved.
				Set(settingItem, settingItem.DefaultValue);
			}
		}
	}
}
