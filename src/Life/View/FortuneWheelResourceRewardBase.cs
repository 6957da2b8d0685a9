/*
 * Displays a single reward as a text label plus a sprite, and exposes its Animator for callers to
 * drive; Transform and GameObject are cached on first access.
 */
using static LifeViewMonoBehaviour;
using UnityEngine;
namespace Life.View
{
	public class FortuneWheelResourceRewardBase : MonoBehaviour
	{
		private Transform localcachedTransform;
		private GameObject localcachedGameObject;
		[SerializeField]
		private UILabel label;
		[SerializeField]
		private WidgetSpriteBase ressourceSprite;
		[SerializeField]
		private Animator animator;
		public FortuneWheelResourceRewardBase()
		{
		}
		internal Transform Transform
		{
			get
			{
				if (this.localcachedTransform == null)
				{
					this.localcachedTransform = base.transform;
				}
				return this.localcachedTransform;
			}
		}
		internal GameObject gameObjectCached
		{
			get
			{
				if (this.localcachedGameObject == null)
				{
					this.localcachedGameObject = base.gameObject;
				}
				return this.localcachedGameObject;
			}
		}
		/// <summary>
		/// Each part is skipped when its serialized reference is unset.
		/// </summary>
		public void SetValues(string text, string icon)
		{
			if (this.label != null)
			{
				this.label.text = text;
			}
			if (this.ressourceSprite != null)
			{
				// SetSprite takes an array of names, so the single icon is wrapped in a
				// one-element array.
				this.ressourceSprite.SetSprite(new string[] { icon });
			}
		}
		public Animator Animator
		{
			get { return this.animator; }
		}
	}
}
