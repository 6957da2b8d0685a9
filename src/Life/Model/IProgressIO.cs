/*
 * Stores and restores progress in slots: Initialize takes the config, Save writes a stream with a
 * header and preferences and reports success, Load delivers the slots, and Backup and TryReveal
 * work on subfolders.
 */
using System;
using System.Collections.Generic;

namespace Life.Model
{
	using System.IO;
	using Controller;
	using Life.Model.Progress;

	public interface IProgressIO
	{
		int Count { get; }

		void Initialize (ProgressConfig config);

		void Save (Stream input, ProgressMeta header, IList<ProgressPreferenceItem> options, Action<bool,IProgressIO,IProgressSlot> process);

		void Load (Action<IEnumerable<IProgressSlot>> invokation);

		void Backup (IEnumerable<ProgressEntity> items, params string[] subfolders);

		bool TryReveal (out Stream source, out ProgressSerializationType contentEncoding, params string[] subfolders);

		void Cleanup ();
	}
}
