/*
 * Holds one saved progress entry, with its meta, data hash, stream and preferences, plus a fixed
 * order. The progress IO classes use the order to name files or mark an implementor's position.
 * The slot itself does no I/O. Placeholder slots have only an order, and IsValid tells them apart
 * from filled ones.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;


namespace Life.Model.Progress
{
    public sealed class ProgressSlot : IProgressSlot
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ProgressMeta meta;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string dataHash;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Stream stream;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private IList<ProgressPreferenceItem> preferences;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int order;


		/// <summary>
		/// Only code in this assembly can create slots, so the order is always set by the IO
		/// classes.
		/// </summary>
		internal ProgressSlot(int order)
		{
			this.order = order;
		}


		public ProgressMeta Meta
		{
			get { return meta; }
			set { meta = value; }
		}

		public string DataHash
		{
			get { return dataHash; }
			set { dataHash = value; }
		}

		public Stream DataStream
		{
			get { return stream; }
			set { stream = value; }
		}

		public IList<ProgressPreferenceItem> Preferences
		{
			get { return preferences; }
			set { preferences = value; }
		}

		public int Order
		{
			get { return order; }
			private set { order = value; }
		}

		/// <summary>
		/// True only once Meta has been assigned. Padding slots stay invalid until Save fills them.
		/// </summary>
		public bool IsValid
		{
			get { return null != Meta; }
		}
	}
}
