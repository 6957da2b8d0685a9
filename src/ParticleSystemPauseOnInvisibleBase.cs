/*
 * Pauses a particle system with its children while its position lies outside the main camera's
 * view rectangle, widened by BufferRatio, and plays it again when it comes back. While playing,
 * visibility is tested only every UpdateVisibleTimer seconds. While paused, it is tested every
 * frame so the effect resumes at once. The component removes itself if its object has no
 * ParticleSystem.
 */
using UnityEngine;
using Life.Unity.Application;

public partial class LifeViewMonoBehaviour
{
	public abstract class ParticleSystemPauseOnInvisibleBase : MonoBehaviour
	{
		#region Public members

		public float BufferRatio = 1f;
		public float UpdateVisibleTimer = 0.2f;

		#endregion

		#region Private members

		private ParticleSystem currentParticleSystem;
		/// <summary>
		/// Width over height of the display, read once when the field is initialized; it turns the
		/// vertical half-extent into the horizontal one.
		/// </summary>
		private float screenRation = ((float)UnityConfig.DisplayMetrics.WidthPixels) / UnityConfig.DisplayMetrics.HeightPixels;
		private bool particlesActive = true;
		private float currentVisibleTimer = 0f;

		#endregion

		#region Unity lifecycle methods

		private void Awake()
		{
			currentParticleSystem = GetComponent<ParticleSystem>();
			if(null == currentParticleSystem)
			{
				Destroy(this);
			}
		}

		private void Update()
		{
			if(particlesActive)
			{
				//Update only after timer pass
				if(0 > (currentVisibleTimer -= Time.deltaTime))
				{
					currentVisibleTimer = UpdateVisibleTimer;
					if(IsVisible() != particlesActive)
					{
						SetState(!particlesActive);
					}
				}
			}
			else
			{
				//Instant update on state change
				if(IsVisible() != particlesActive)
				{
					SetState(!particlesActive);
				}
			}
		}

		#endregion

		#region Private functions

		private void SetState(bool state)
		{
			particlesActive = state;

			if(particlesActive)
			{
				currentParticleSystem.Play(true);
			}
			else
			{
				currentParticleSystem.Pause(true);
			}
		}

		private bool IsVisible()
		{
			if(null != Camera.main)
			{
				//Rectangle
				Vector3 cameraPosition = Camera.main.transform.position;
				float cameraSize = Camera.main.orthographicSize;

				Vector3 currentTransform = transform.position;

				// The camera is treated as orthographic: the half-height is orthographicSize and
				// the half-width is that times the aspect; size 5, ratio 1 and aspect 16/9 give a
				// box of about ±8.9 by ±5 around the camera.
				return Mathf.Abs(currentTransform.x - cameraPosition.x) < cameraSize * BufferRatio * screenRation &&
					   Mathf.Abs(currentTransform.y - cameraPosition.y) < cameraSize * BufferRatio;
			}

			// With no main camera the object counts as not visible, so the particles get paused.
			return false;
		}

		#endregion
		
	}
}
