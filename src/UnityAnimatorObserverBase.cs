/*
 * Relays animation callbacks to listener delegates and tracks whether the current clip has
 * finished: the public AnimationStarted, AnimationReady and AnimationCustomEvent methods update
 * isReady and invoke whatever listeners were added. PlayAnimation restarts the object and plays a
 * named state on the Animator found in Awake.
 */
using System;
using System.Reflection;
using UnityEngine;
public class UnityAnimatorObserverBase : MonoBehaviour
{
	private GameObject localCachedGameObject;
	private Action AnimationStartedEvent;
	private Action AnimationReadyEvent;
	private Action<string> CustomEvent;
    public UnityAnimatorObserverBase()
    {
    }
	internal GameObject gameObjectCached
	{
		get
		{
			if (this.localCachedGameObject == null)
			{
				this.localCachedGameObject = base.gameObject;
			}
			return this.localCachedGameObject;
		}
	}
	/// <summary>
	/// Listeners are combined, not deduplicated: adding one twice makes it run twice, and each
	/// Remove takes out one occurrence.
	/// </summary>
	public void AddOnStartedListener(Action listener)
	{
		this.AnimationStartedEvent = (Action)Delegate.Combine(this.AnimationStartedEvent, listener);
	}
	public void RemoveOnStartedListener(Action listener)
	{
		this.AnimationStartedEvent = (Action)Delegate.Remove(this.AnimationStartedEvent, listener);
	}
	public void AddOnReadyListener(Action listener)
	{
		this.AnimationReadyEvent = (Action)Delegate.Combine(this.AnimationReadyEvent, listener);
	}
	public void RemoveOnReadyListener(Action listener)
	{
		this.AnimationReadyEvent = (Action)Delegate.Remove(this.AnimationReadyEvent, listener);
	}
	public void AddOnCustomEventListener(Action<string> listener)
	{
		this.CustomEvent = (Action<string>)Delegate.Combine(this.CustomEvent, listener);
	}
	public void RemoveOnCustomEventListener(Action<string> listener)
	{
		this.CustomEvent = (Action<string>)Delegate.Remove(this.CustomEvent, listener);
	}
	public Animator animator
	{
		get;
		private set;
	}
	/// <summary>
	/// Starts false until the first AnimationReady call.
	/// </summary>
	public bool isReady
	{
		get;
		private set;
	}
	[Obfuscation(Exclude = true)]
	private void Awake()
	{
		// Null when the object has no Animator, in which case PlayAnimation does nothing.
		this.animator = this.gameObjectCached.GetComponent<Animator>();
	}
	[Obfuscation(Exclude = true)]
	public virtual void AnimationReady()
	{
		// isReady is false between AnimationStarted and AnimationReady, i.e. while the clip is
		// running.
		this.isReady = true;
		if (this.AnimationReadyEvent != null)
		{
			this.AnimationReadyEvent();
		}
	}
	[Obfuscation(Exclude = true)]
	public virtual void AnimationStarted()
	{
		this.isReady = false;
		if (this.AnimationStartedEvent != null)
		{
			this.AnimationStartedEvent();
		}
	}
	[Obfuscation(Exclude = true)]
	public virtual void AnimationCustomEvent(string eventName)
	{
		if (this.CustomEvent != null)
		{
			this.CustomEvent(eventName);
		}
	}
	public void PlayAnimation(string animationName)
	{
		if (this.animator != null)
		{
			// Turning the object off and on runs OnDisable and OnEnable on its components,
			// including the Animator, before Play starts the named state.
			this.gameObjectCached.SetActive(false);
			this.gameObjectCached.SetActive(true);
			this.animator.Play(animationName);
		}
	}
}
