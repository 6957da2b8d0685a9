using System;
using System.Collections.Generic;

namespace Life.Unity.Model
{
	/// <summary>
	/// Atlas frame animation.
	/// </summary>
	[Serializable]
	public class AtlasFrameAnimation
	{
		/// <summary>
		/// The atlas.
		/// </summary>
		public UIAtlas Atlas;

		/// <summary>
		/// The name.
		/// </summary>
		public string Name;
	}

	/// <summary>
	/// Atlas frame animation group.
	/// </summary>
	[Serializable]
	public class AtlasFrameAnimationGroup
	{
		/// <summary>
		/// The name.
		/// </summary>
		public string Name;

		/// <summary>
		/// The wrap mode.
		/// </summary>
		public LifeViewMonoBehaviour.AnimationWrapMode WrapMode;

		/// <summary>
		/// The animations.
		/// </summary>
		public AtlasFrameAnimation[] Animations;

		/// <summary>
		/// The event names.
		/// </summary>
		public string[] EventNames;

		/// <summary>
		/// The event frames.
		/// </summary>
		public int[] EventFrames;

		/// <summary>
		/// The frame by event.
		/// </summary>
		private Dictionary<string, int> frameByEvent;

		/// <summary>
		/// The event by frame.
		/// </summary>
		private Dictionary<int, string> eventByFrame;

		/// <summary>
		/// Gets the event frame.
		/// </summary>
		/// <returns>The event frame.</returns>
		/// <param name="eventName">Event name.</param>
		public int GetEventFrame(string eventName)
		{
			// The name-keyed table is built on first use; the private method names are swapped
			// against what they return.
			Dictionary<string, int> collection = this.EventsByFrame();
			if (collection.ContainsKey(eventName))
			{
				return collection[eventName];
			}

			// -1 means no frame is set for that event.
			return -1;
		}

		/// <summary>
		/// Gets the event name at the given frame.
		/// </summary>
		/// <returns>The event name.</returns>
		/// <param name="frame">Frame.</param>
		public string GetEventName(int frame)
		{
			Dictionary<int, string> collection = this.EventsByName();
			if (collection.ContainsKey(frame))
			{
				return collection[frame];
			}

			return null;
		}

		public string GetAnimationName(int frame) { return GetEventName(frame); }

		/// <summary>
		/// Returns a dictionary of event frames, keyed by event name.
		/// </summary>
		/// <returns>The frames by event name.</returns>
		private Dictionary<string, int> EventsByFrame()
		{
			if (this.frameByEvent == null)
			{
				// EventNames and EventFrames are parallel arrays: EventFrames must be at least as
				// long, and duplicate names make Add throw.
				this.frameByEvent = new Dictionary<string, int>(this.EventNames.Length);
				for (int i = 0; i < this.EventNames.Length; i++)
				{
					// The table is built once; later changes to the arrays are not picked up.
					this.frameByEvent.Add(this.EventNames[i], this.EventFrames[i]);
				}
			}

			return this.frameByEvent;
		}

		/// <summary>
		/// Returns a dictionary of event names, keyed by frame.
		/// </summary>
		private Dictionary<int, string> EventsByName()
		{
			if (this.eventByFrame == null)
			{
				// Two events on the same frame make Add throw here.
				this.eventByFrame = new Dictionary<int, string>(this.EventNames.Length);
				for (int i = 0; i < this.EventNames.Length; i++)
				{
					this.eventByFrame.Add(this.EventFrames[i], this.EventNames[i]);
				}
			}

			return this.eventByFrame;
		}
	}
}
