/*
 * Nested MonoBehaviour bases for the view's widgets. They find their NGUI components under their
 * own game object during initialisation or on first use. Unity or NGUI callbacks then drive them.
 * Those built on RefreshableBase reach the view proxy for audio and i18n values. The window
 * listeners are told when a window's proxy activates or deactivates, and they react with
 * animation, sound, tweens or enabling.
 */
using Common.Linq;
using Life.Unity.Model;
using Life.Unity.Utility;
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class LifeViewMonoBehaviour
{
    /// <summary>
    /// Picks one sprite of a UIMultiSprite by the ratio of the current value to the maximum; both
    /// values come from the i18n placeholders named by the descriptors.
    /// </summary>
    public abstract class WidgetMultiSpriteBase : RefreshableBase
    {
        public string MaxValueDescriptor;

        public string CurrentValueDescriptor;

        /// <summary>
        /// A value of 0 or below makes RefreshSprite show the first sprite.
        /// </summary>
        public float MaxFixedValue = -1.0f;

        /// <summary>
        /// Ascending ratio thresholds; sprite i is chosen for the first offset at or above the
        /// ratio, so N sprites need N-1 offsets.
        /// </summary>
        public float[] SpritesOffsets;



        protected UIMultiSprite target;

        /// <summary>
        /// Cleared in Init when no UIMultiSprite is found, which turns UpdateItemManager into a
        /// no-op.
        /// </summary>
        protected bool hasTarget = true;

        protected long currentValue;



        protected Life.Model.ItemManager currentItemManager;



        protected override void Init ()
        {
            base.Init ();


            
            this.target = Life.Unity.Utility.UnityGameObjectHelper.FindComponent<UIMultiSprite> (this.gameObject, true);

            if (null == this.target) this.hasTarget = false;


            base.Refresh ();
        }

        public void UpdateItemManager (Life.Model.ItemManager itemManager)
        {
            if (this.hasTarget == true)
            {
                if (itemManager == null) throw new ArgumentNullException (za.bhw.RP ());

                this.currentItemManager = itemManager;

                RefreshSprite ();
            }
        }

        /// <summary>
        /// True when the changed path matches either descriptor, meaning this widget's value
        /// depends on it.
        /// </summary>
        internal bool ResolveDataBindEvent (string path)
        {
            var haveMaxValue = this.MaxValueDescriptor == path;

            var haveCurrentValue = this.CurrentValueDescriptor == path;

            return haveMaxValue || haveCurrentValue;
        }

        protected void InitSpritesOffsets ()
        {
            var target = Life.Unity.Utility.UnityGameObjectHelper.FindComponent<UIMultiSprite> (this.gameObject, true);

            if (null != target && null != target.Sprites)
            {

                // One offset per boundary between sprites; one sprite or none gives an empty
                // array.
                this.SpritesOffsets = new float[ Mathf.Max (0, target.Sprites.Length - 1) ];
            }
        }

        /// <summary>
        /// While RefreshFlag is set, redraws every frame with the stored item manager.
        /// </summary>
        protected void Update ()
        {
            if (this.RefreshFlag == true)
            {
                UpdateItemManager (this.currentItemManager);
            }
        }

        protected void RefreshSprite ()
        {
            var LifeI18NPlaceholderManager = ((Life.Model.ViewProxy) this.ViewProxy).I18n.Placeholders;



            if (!string.IsNullOrEmpty (this.MaxValueDescriptor))
            {
                var maxValue = LifeI18NPlaceholderManager.Get (this.MaxValueDescriptor);

                // A missing placeholder keeps the previous value.
                if (null != maxValue) this.MaxFixedValue = Convert.ToInt64 (maxValue);
            }


            if (!string.IsNullOrEmpty (this.CurrentValueDescriptor))
            {
                var currentTarget = LifeI18NPlaceholderManager.Get (this.CurrentValueDescriptor);

                if (null != currentTarget) this.currentValue = Convert.ToInt64 (currentTarget);
            }


            if (0.0f < this.MaxFixedValue)
            {
                // The long is divided by a float, so p is fractional. Example: current 30 and max
                // 100 give p 0.3; with offsets {0.25, 0.5}, 0.3 fails 0.25 and matches 0.5 at
                // index 1, so sprite 1 is shown.
                var p = (this.currentValue / this.MaxFixedValue);

                // If the ratio is above every offset, the last sprite is shown.
                for (var i = 0; i <= this.SpritesOffsets.Length; i++)
                {
                    if (i == this.SpritesOffsets.Length || p <= this.SpritesOffsets [i])
                    {
                        this.target.SetSpriteIndex (i);

                        break;
                    }
                }
            }
            else
            {
                this.target.SetSpriteIndex (0);
            }
        }

        protected override void HandlePropertyChanged (object sender, EventArgs e)
        {
        }
    }

	/// <summary>
	/// Plays the audio group through the proxy's audio manager when the configured trigger matches
	/// a hover, press or click, and only while the component is enabled.
	/// </summary>
	public abstract class WidgetSoundBase : RefreshableBase
	{
		public enum Trigger
        {
			OnClick       = 0x0, 
			OnMouseOver   = 0x1,
			OnMouseOut    = 0x2, 
			OnPress       = 0x3,
			OnRelease     = 0x4,
		}



		public string audioGroupID;

		public Trigger trigger = Trigger.OnClick;

		public float volume    = 1.0f;

		public float pitch     = 1.0f;



		protected override void HandlePropertyChanged (System.Object sender, EventArgs e)
		{
		}

		/// <summary>
		/// These private handlers have NGUI's OnHover, OnPress and OnClick message signatures and
		/// are reached by name. Hover entering plays for OnMouseOver, and hover leaving plays for
		/// OnMouseOut.
		/// </summary>
		[System.Reflection.Obfuscation (Exclude = true)]
		private void OnHover (bool isOver)
		{
			if (this.enabled == true)
			{
				if (isOver == true && this.trigger == Trigger.OnMouseOver || isOver == false && this.trigger == Trigger.OnMouseOut) 
				{
					this.ViewProxy.AudioManager.PlaySound (this.audioGroupID);
				}
			}
		}

		/// <summary>
		/// A press plays for OnPress, and a release plays for OnRelease.
		/// </summary>
		[System.Reflection.Obfuscation (Exclude = true)]
		private void OnPress (bool isPressed)
		{
			if (this.enabled == true)
			{
				if (isPressed == true && this.trigger == Trigger.OnPress || isPressed == false && this.trigger == Trigger.OnRelease) 
				{
					this.ViewProxy.AudioManager.PlaySound (this.audioGroupID);
				}
			}
		}

		[System.Reflection.Obfuscation (Exclude = true)]
		private void OnClick ()
		{
			if (this.enabled == true)
			{
				if (this.trigger == Trigger.OnClick) this.ViewProxy.AudioManager.PlaySound (this.audioGroupID);
			}
		}
	}

	/// <summary>
	/// Switches a UISprite, and any UIButton's state sprites, to an atlas sprite whose name comes
	/// from formatting Content with a given key.
	/// </summary>
	public abstract class WidgetSpriteBase : MonoBehaviour
	{
		protected static readonly string OpenTag = za.bhw.cR ();

		protected static readonly string CloseTag = za.bhw.cr ();

		protected static readonly string DefaultValue = string.Empty;

		/// <summary>
		/// Used as the format string for each content passed to SetSprite.
		/// </summary>
		public string Content = string.Concat (OpenTag, za.bhw.dL (), CloseTag);

		protected UISprite    sprite;
		protected UIButton    button;



		protected void Init ()
		{
			this.sprite = Life.Unity.Utility.UnityGameObjectHelper.FindComponent<UISprite> (this.gameObject, true);
			this.button = Life.Unity.Utility.UnityGameObjectHelper.FindComponent<UIButton> (this.gameObject, true);
		}

		/// <summary>
		/// A, SetSpriteAssets, Open and Refresh all forward to SetSprite.
		/// </summary>
		public void A (params string[] contents) { this.SetSprite (contents); }

		public void SetSpriteAssets (params string[] contents) { this.SetSprite (contents); }

		public void Open (params string[] contents) { this.SetSprite (contents); }

		public void Refresh (params string[] contents) { this.SetSprite (contents); }

		/// <summary>
		/// Tries each content in order; each match overwrites the last, so the last name found in
		/// the atlas wins and names not found are skipped. All four button states get the same
		/// sprite, so the button keeps that look in every state.
		/// </summary>
		public void SetSprite (params string[] contents)
		{
			foreach (var content in contents)
			{
				var title = string.Format (this.Content, content);

				var data = this.sprite.atlas.GetSprite (title);

				if (data != null)
				{
					this.sprite.spriteName = data.name;

					this.sprite.MakePixelPerfect (); 

					if (null != this.button)
					{
						this.button.normalSprite   = this.sprite.spriteName;

						this.button.pressedSprite  = this.sprite.spriteName;

						this.button.hoverSprite    = this.sprite.spriteName;

						this.button.disabledSprite = this.sprite.spriteName;
					}
				}
			}
		}
	}

	/// <summary>
	/// Shows exactly one of two objects, then refreshes both objects' panels so that NGUI redraws
	/// the change.
	/// </summary>
	public abstract class WidgetStateObjectBase : MonoBehaviour
	{
		public GameObject InactiveObject;

		public GameObject ActiveObject;



		public void SwitchStateObject (bool active)
		{
			this.InactiveObject.SetActive (false == active);

			this.ActiveObject.SetActive (active);


			
			var panel = Life.Unity.Utility.UnityComponentHelper.FindComponentRecursively<UIWidget> (this, true).panel;

			// Skips the refresh when the first widget found under this component has no panel.
			if (panel == null) return;

			Life.Unity.Utility.UnityGameObjectHelper.FindComponentRecursively<UIWidget> (this.InactiveObject, true).panel.Refresh ();

			Life.Unity.Utility.UnityGameObjectHelper.FindComponentRecursively<UIWidget> (this.ActiveObject, true).panel.Refresh ();
		}
	}

    /// <summary>
    /// Reports, through StateChangeEvent together with the group's Id, the index of the UIToggle
    /// child that is on.
    /// </summary>
    public abstract class WidgetToggleGroupBase : MonoBehaviour
    {
        public UIToggle[] Childs;


        public string Id;

        public Action<string, int> StateChangeEvent;


        /// <summary>
        /// Starts at -1, the same result that FindToggleValue gives when no toggle is on.
        /// </summary>
        private int? value = -1;



        public int InternalValue {
            get { 
                if (!this.value.HasValue) this.value = this.FindToggleValue ();


                return this.value.Value;
            }

            private set { 
                this.value = value;
            }
        }





        /// <summary>
        /// Recomputes the index before notifying, so listeners see the current state; with the
        /// third toggle on, the event receives (Id, 2).
        /// </summary>
        [System.Reflection.Obfuscation (Exclude = true)]
        public void HandleToggleChangedEvent ()
        {
            this.InternalValue = this.FindToggleValue ();


            if (this.StateChangeEvent != null) this.StateChangeEvent (this.Id, this.InternalValue);
        }

        private int FindToggleValue ()
        {
            // The first toggle that is on wins when several are on.
            for (var i = 0; i < this.Childs.Length; i++) if (this.Childs [i].value == true) return i;


            return -1;
        }
    }

	/// <summary>
	/// Restarts every tweener from the beginning; if none are assigned, it collects the UITweener
	/// components under itself once and keeps them.
	/// </summary>
	public abstract class WidgetTweenTriggerBase : MonoBehaviour
	{
		public UITweener[] Tweener;

		public void Play ()
		{
			if (null == this.Tweener || 0 == this.Tweener.Length)
			{
				this.Tweener = Life.Unity.Utility.UnityComponentHelper.FindComponents<UITweener> (this, true);
			}

			foreach (var tweener in this.Tweener)
			{
				tweener.ResetToBeginning ();

				tweener.PlayForward ();
			}
		}
	}

	/// <summary>
	/// Holds the window's settings and maps its Z order onto NGUI panel depths.
	/// </summary>
	public abstract class WidgetWindowBase : MonoBehaviour
	{
		public UnityWindowElement.VisibilityType Visibility;


		public bool IsBlockingInput;

		public bool RemainsVisible;

		public bool BlockBackEvent;


		public string Name;

		public string TargetParent;


		public WidgetWindowListenerBase[] OnActivate;

		public WidgetWindowListenerBase[] OnDeactivate;



		private int depth;



		/// <summary>
		/// Setting Z moves each panel under the window, in its existing depth order, to Z*100 plus
		/// its rank. For example, Z 2 with panels at depths 5, 1 and 9 gives 201, 200 and 202.
		/// AdjustDepth shifts each panel by the difference from its current depth.
		/// </summary>
		public int Z
		{
			get { return this.depth; }

			set
			{
				this.depth = value;


				var panels = Life.Unity.Utility.UnityGameObjectHelper.FindFirstComponents<UIPanel> (this.gameObject, true).OrderBy (o => o.depth);

				

				var index = 0;


				foreach (var panel in panels)
				{
					NGUITools.AdjustDepth (panel.gameObject, -panel.depth + ((this.depth * 100) + index));

					index++;
				}
			}
		}
	}

	/// <summary>
	/// Plays one animator state when the proxy activates and another when it deactivates; noTween
	/// is ignored.
	/// </summary>
	public class WidgetWindowListenerAnimatorBase : WidgetWindowListenerBase
	{
		private Animator animator;

		/// <summary>
		/// Finds the Animator on first use and caches it.
		/// </summary>
		private Animator Animator { get { if (null == this.animator) this.animator = Life.Unity.Utility.UnityComponentHelper.FindComponent<Animator> (this, true); return this.animator; } }



		public override void OnProxyActive (UnityViewProxy proxy, bool noTween)
		{
			this.Animator.Play (za.bhw.Yq ());
		}

		public override void OnProxyDeactive (UnityViewProxy proxy, bool noTween)
		{
			this.Animator.Play (za.bhw.YR ());
		}
	}

	/// <summary>
	/// Base for listeners that a window tells when its proxy activates or deactivates.
	/// </summary>
	public abstract class WidgetWindowListenerBase : MonoBehaviour
	{
		public abstract void OnProxyActive   (UnityViewProxy proxy, bool noTween);

		public abstract void OnProxyDeactive (UnityViewProxy proxy, bool noTween);
	}

	/// <summary>
	/// Turns its own game object on and off with the proxy.
	/// </summary>
	public class WidgetWindowListenerEnableBase : WidgetWindowListenerBase
	{
		public override void OnProxyActive (UnityViewProxy proxy, bool noTween)
		{
			this.gameObject.SetActive (true);
		}

		public override void OnProxyDeactive (UnityViewProxy proxy, bool noTween)
		{
			this.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Plays separate audio groups for activation and deactivation.
	/// </summary>
	public class WidgetWindowListenerSoundBase : WidgetWindowListenerBase
	{
		public string ActivateAudioGroupID;

		public string DeactivateAudioGroupID;



		public override void OnProxyActive (UnityViewProxy proxy, bool noTween)
		{
			proxy.AudioManager.PlaySound (this.ActivateAudioGroupID);
		}

		public override void OnProxyDeactive (UnityViewProxy proxy, bool noTween)
		{
			proxy.AudioManager.PlaySound (this.DeactivateAudioGroupID);
		}
	}

	/// <summary>
	/// On activation, each tweener plays forward and is reset first when noTween is set. On
	/// deactivation, each plays in reverse, or with noTween is only reset to its start.
	/// </summary>
	public class WidgetWindowListenerTweenBase : WidgetWindowListenerBase
	{
		public UITweener Tweener;

		private List<UITweener> tweener = new List<UITweener> ();



		private void Awake ()
		{
			foreach (var c in Life.Unity.Utility.UnityComponentHelper.FindComponents<UITweener> (this, true))
			{
				this.tweener.Add (c);
			}


			// Adds the assigned tweener only if the search did not already find it, so it never
			// runs twice.
			if (null != this.Tweener && this.tweener.Contains (this.Tweener) == false) this.tweener.Add (this.Tweener);
		}

		public override void OnProxyActive (UnityViewProxy proxy, bool noTween)
		{
			foreach (var t in this.tweener)
			{
				if (noTween == true) t.ResetToBeginning ();


				t.PlayForward ();
			}
		}

		public override void OnProxyDeactive (UnityViewProxy proxy, bool noTween)
		{
			if (noTween == true)
			{
				foreach (var t in this.tweener)
				{
					t.ResetToBeginning ();
				}
			}
			else
			{
				foreach (var t in this.tweener)
				{
					t.PlayReverse ();
				}
			}
		}
	}

	public class UnityCopyComponentPrefabsBase : MonoBehaviour
	{
		public GameObject[] Prefabs;
	}

	/// <summary>
	/// Gives the renderer on this object, or on a ParticleSystem found from it, its own material
	/// copy with RenderQueue applied.
	/// </summary>
	public class UnitySetRenderQueueBase : MonoBehaviour
	{
		private Material material;

		public int RenderQueue = 3000;



		private void Start ()
		{
			var renderer = base.GetComponent <Renderer> ();


			if (null == renderer)
			{
				var particleSystem = Life.Unity.Utility.UnityComponentHelper.FindComponent <ParticleSystem> (this, true);


				if (null != particleSystem)
				{
					renderer = particleSystem.GetComponent <Renderer> ();
				}
			}


			if (null != renderer)
			{
				// Copying sharedMaterial keeps the queue change away from other renderers that
				// share the material.
				this.material = new Material (renderer.sharedMaterial);

				this.material.renderQueue = this.RenderQueue;


				renderer.material = this.material;
			}
		}

		private void OnDestroy ()
		{
			if (null != this.material)
			{
				// The copy was created in Start, so it is destroyed here.
				Destroy (this.material);
			}
		}
	}

	public enum AnimationWrapMode
	{
		DEFAULT     =  0, 
		LOOP        =  1,
		PINGPONG    =  2, 
		CLAMP       =  3,
		ONCE        =  4,
	}
}
