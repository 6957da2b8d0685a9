/*
 * A node in a tree of windows that wraps a WidgetWindowBase (Collection) and belongs to a
 * UnityWindowManager. It keeps two activity flags, one set on itself and one set from the
 * hierarchy. Only when their combination changes does it toggle the window's GameObject and call
 * its activate or deactivate listeners. Input arrives through UnityMessageDispatcher, while parent
 * and activity changes notify the manager with HierarchyChanged. Finish drops listeners, unloads
 * content, deactivates and detaches the element, and clears the manager's sharing reference.
 */
using System;
using Common.Utility;
using static LifeViewMonoBehaviour;
using Life.Unity.Controller;
using Life.Unity.Utility;
using UnityEngine;

namespace Life.Unity.Model
{
	public class UnityWindowElement : HierarchyGroup<UnityWindowElement, WidgetWindowBase>, System.IDisposable, System.ICloneable
	{
		/// <summary>
		/// None and Default share the value 0, so they compare equal.
		/// </summary>
		public enum VisibilityType
		{
			None = 0,
			Default = 0,
			Group = 1,
			Single = 2,
		}

		/// <summary>
		/// A handler calls Finish to mark the input as consumed; UnityMessageDispatcher returns
		/// IsFinish.
		/// </summary>
		public class InputEventArgs : EventArgs
		{
			public UnityInputHandler Input { get; private set; }

			public float DeltaTime { get; private set; }

			public bool IsFinish { get; private set; }

			public InputEventArgs(UnityInputHandler input, float deltaTime)
			{
				Input = input;
				DeltaTime = deltaTime;
				IsFinish = false;
			}

			public void Finish()
			{
				IsFinish = true;
			}
		}

		private IUnityWindowContentLoader content;

		private EventHandler<InputEventArgs> OnInputEvent;

		private EventHandler<EventArgs> OnFocusChanged;

		private VisibilityType visibility;

		private bool focused;

		private bool activeInHierarchy;

		/// <summary>
		/// Null until the first SetActiveInternal call, so that call always applies even if the
		/// value matches the defaults.
		/// </summary>
		private bool? activeInternal;

		private bool active = true;

		public short[] Id { get; set; }

		public string Name { get; private set; }

		/// <summary>
		/// Fetched from the window's own GameObject on first access and cached. Throws
		/// NullReferenceException if the component is absent.
		/// </summary>
		public IUnityWindowContentLoader Content
		{
			get
			{
				if (content == null)
				{
					content = Collection.gameObject.GetComponent(typeof(IUnityWindowContentLoader)) as IUnityWindowContentLoader;
					if (content == null)
					{
						throw new NullReferenceException("IUnityWindowContentLoaderコンポーネントは見つかりませんでした。");
					}
				}
				return content;
			}
		}

		public bool IsBlockingInput
		{
			get
			{
				return null != Collection && Collection.IsBlockingInput;
			}
		}

		public UnityWindowManager Manager { get; private set; }

		/// <summary>
		/// While a window is attached, its Visibility wins, so the stored value is only returned
		/// when Collection is null.
		/// </summary>
		public VisibilityType Visibility
		{
			get
			{
				if (null != Collection)
				{
					return Collection.Visibility;
				}
				return visibility;
			}
			set
			{
				visibility = value;
			}
		}

		public void SetVisibility(VisibilityType value) { Visibility = value; }

		public bool IsFocused
		{
			get
			{
				return focused;
			}
			set
			{
				// Listeners run only on an actual change and receive null event arguments.
				bool changed = focused != value;
				focused = value;
				if (changed && OnFocusChanged != null)
				{
					OnFocusChanged(this, null);
				}
			}
		}

		public bool IsActiveInHierarchy
		{
			get
			{
				return activeInHierarchy;
			}
		}

		public bool IsActiveInSelf
		{
			get
			{
				return active;
			}
		}

		public UnityWindowElement(UnityWindowManager manager, WidgetWindowBase window, string name) : base(window)
		{
			Manager = manager;
			Name = name;
		}

		/// <summary>
		/// Searches only the window's own GameObject, not its children. It throws unless allowNull
		/// is set.
		/// </summary>
		public Component GetComponentInWindowGameObject<T>(bool allowNull = false)
		{
			Component component = Collection.gameObject.GetComponent(typeof(T));
			if (null == component && !allowNull)
			{
				throw new NullReferenceException(string.Concat(typeof(T), "は見つかりませんでした。"));
			}
			return component;
		}

		/// <summary>
		/// With true the window's game object gets its default scale (one) back.
		/// </summary>
		public void SetDefaultScale(bool value)
		{
			if (value)
			{
				Collection.transform.localScale = Vector3.one;
			}
		}

		public void AddInputEventListener(EventHandler<InputEventArgs> function)
		{
			OnInputEvent = (EventHandler<InputEventArgs>)Delegate.Combine(OnInputEvent, function);
		}

		public void RemoveInputEventListener(EventHandler<InputEventArgs> function)
		{
			OnInputEvent = (EventHandler<InputEventArgs>)Delegate.Remove(OnInputEvent, function);
		}

		public void AddFocusChangedEventListener(EventHandler<EventArgs> function)
		{
			OnFocusChanged = (EventHandler<EventArgs>)Delegate.Combine(OnFocusChanged, function);
		}

		public void RemoveFocusChangedEventListener(EventHandler<EventArgs> function)
		{
			OnFocusChanged = (EventHandler<EventArgs>)Delegate.Remove(OnFocusChanged, function);
		}

		public void Dispose()
		{
			if (null != Collection)
			{
				UnityEngine.Object.Destroy(Collection.gameObject);
			}
		}

		public object Clone()
		{
			// The copy's first WidgetWindowBase is initialised and wrapped with the same manager
			// and name. Parent, children, listeners and Id are not carried over, and the result is
			// null if the copy has no WidgetWindowBase.
			GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Collection.gameObject);
			WidgetWindowBase widgetWindowBase = UnityGameObjectHelper.FindComponentRecursively<WidgetWindowBase>(gameObject, true);
			if (null != widgetWindowBase)
			{
				UnityGameObjectHelper.Init(widgetWindowBase.gameObject);
				return new UnityWindowElement(Manager, widgetWindowBase, Name);
			}
			return null;
		}

		protected override void SetParent(UnityWindowElement newParent)
		{
			// The manager is read before base.SetParent. On detach only that manager is notified;
			// otherwise it is notified separately only if it differs from Manager afterwards.
			UnityWindowManager unityWindowManager = Manager;
			base.SetParent(newParent);
			if (newParent == null)
			{
				unityWindowManager.UnityMessageDispatcher(UnityWindowManager.EventType.HierarchyChanged);
				return;
			}
			if (unityWindowManager != null && unityWindowManager != Manager)
			{
				unityWindowManager.UnityMessageDispatcher(UnityWindowManager.EventType.HierarchyChanged);
			}
			Manager.UnityMessageDispatcher(UnityWindowManager.EventType.HierarchyChanged);
		}

		/// <summary>
		/// True on an unattached element appends it under the window's TargetParent, and false on
		/// an attached one detaches it. The other two combinations do nothing.
		/// </summary>
		public virtual void SelectCompatibleManager(bool reservation)
		{
			if (reservation && base.Parent == null)
			{
				Manager.PriorAppend(this, Collection.TargetParent);
			}
			else if (!reservation && base.Parent != null)
			{
				Manager.Detach(this);
			}
		}

		public void SetActiveInHierarchy(bool value)
		{
			SetActiveInHierarchy(value, true);
		}

		/// <summary>
		/// The effective state is hierarchy AND self; passing update false skips the
		/// HierarchyChanged notice.
		/// </summary>
		public void SetActiveInHierarchy(bool value, bool update)
		{
			activeInHierarchy = value;
			SetActiveInternal(IsActiveInHierarchy && IsActiveInSelf);
			if (update)
			{
				Manager.UnityMessageDispatcher(UnityWindowManager.EventType.HierarchyChanged);
			}
		}

		public void SetActiveInSelf(bool value)
		{
			SetActiveInSelf(value, true);
		}

		/// <summary>
		/// The manager is notified only when the element has a parent.
		/// </summary>
		public void SetActiveInSelf(bool value, bool update)
		{
			active = value;
			SetActiveInternal(value && IsActiveInHierarchy);
			if (update && Parent != null)
			{
				Manager.UnityMessageDispatcher(UnityWindowManager.EventType.HierarchyChanged);
			}
		}

		/// <summary>
		/// A RemainsVisible window is not hidden when deactivated, though an inactive one is still
		/// switched on. Listeners get true as their flag only when the GameObject is toggled
		/// normally.
		/// </summary>
		private void SetActiveInternal(bool value)
		{
			if (activeInternal.HasValue && activeInternal.Value == value)
			{
				return;
			}
			activeInternal = value;
			if (null != Collection)
			{
				if (!Collection.RemainsVisible)
				{
					UnityUIHelper.SetActive(Collection.gameObject, value);
				}
				else if (!Collection.gameObject.activeSelf)
				{
					UnityUIHelper.SetActive(Collection.gameObject, value);
				}
				if (value)
				{
					WidgetWindowListenerBase[] onActivate = Collection.OnActivate;
					foreach (WidgetWindowListenerBase listener in onActivate)
					{
						listener.OnProxyActive(Content.Facade, !Collection.RemainsVisible);
					}
				}
				else
				{
					WidgetWindowListenerBase[] onDeactivate = Collection.OnDeactivate;
					foreach (WidgetWindowListenerBase listener in onDeactivate)
					{
						listener.OnProxyDeactive(Content.Facade, !Collection.RemainsVisible);
					}
				}
			}
		}

		/// <summary>
		/// Direct children are checked by name first, then each child is searched recursively in
		/// order. The element itself is never matched, and a null or empty name returns null.
		/// </summary>
		public UnityWindowElement Find(string name)
		{
			if (string.IsNullOrEmpty(name) || Children == null)
			{
				return null;
			}
			UnityWindowElement unityWindowElement = Children.Find((UnityWindowElement element) => !string.IsNullOrEmpty(element.Name) && element.Name.Equals(name));
			if (unityWindowElement == null)
			{
				foreach (UnityWindowElement child in Children)
				{
					unityWindowElement = child.Find(name);
					if (unityWindowElement != null)
					{
						return unityWindowElement;
					}
				}
			}
			return unityWindowElement;
		}

		/// <summary>
		/// Returns true if a handler called Finish, or if the window blocks input regardless of the
		/// handlers.
		/// </summary>
		public virtual bool UnityMessageDispatcher(UnityInputHandler input, float dt)
		{
			InputEventArgs inputEventArgs = new InputEventArgs(input, dt);
			if (OnInputEvent != null)
			{
				OnInputEvent(this, inputEventArgs);
			}
			if (null != Collection && Collection.IsBlockingInput)
			{
				inputEventArgs.Finish();
			}
			return inputEventArgs.IsFinish;
		}

		public void Finish()
		{
			OnInputEvent = null;
			OnFocusChanged = null;
			Content.Unload();
			// Deactivation runs the deactivate listeners without a HierarchyChanged notice; the
			// element is detached only if it has a parent.
			SetActiveInSelf(false, false);
			SelectCompatibleManager(false);
			Manager.ClearUiSharingReference(this);
		}
	}
}
