using UnityEngine;

namespace Life.Unity.Model
{
	/// <summary>
	/// The game world's camera: its position is held inside the constraint and the boundaries, and
	/// its zoom, the orthographic size, between MinZoom and MaxZoom.
	/// </summary>
	public sealed class UnityCamera
	{
		private readonly Camera camera;
		private readonly IUnityCameraConstraint constraint;
		private readonly ViewTransform viewTransform;

		public UnityCamera(Camera camera, IUnityCameraConstraint constraint, float minZoom, float maxZoom)
		{
			this.camera = camera;
			this.constraint = constraint;
			this.MinZoom = minZoom;
			this.MaxZoom = maxZoom;
			this.viewTransform = new ViewTransform(this);
			this.Boundaries = new CameraBoundaries { Center = camera.transform.position };
		}

		/// <summary>
		/// Center is the camera's start position; the camera's z goes no further than Center.z
		/// plus Bottom (the playfield view widens Bottom to its zones).
		/// </summary>
		public sealed class CameraBoundaries
		{
			public Vector3 Center;

			public float Bottom;
		}

		public CameraBoundaries Boundaries { get; private set; }

		public float MinZoom { get; private set; }

		public float MaxZoom { get; private set; }

		public Vector3 Position
		{
			get { return camera.transform.position; }
		}

		public ViewTransform GetViewTransform()
		{
			return viewTransform;
		}

		/// <summary>
		/// Sets the zoom range; the current zoom is brought into it.
		/// </summary>
		public void SetCameraDistanceOffset(float minZoom, float maxZoom)
		{
			this.MinZoom = minZoom;
			this.MaxZoom = maxZoom;
			viewTransform.SetZoom(viewTransform.GetZoom());
		}

		public int CullingMask
		{
			get { return camera.cullingMask; }
		}

		public Vector3 WorldToScreenPoint(Vector3 worldPoint)
		{
			return camera.WorldToScreenPoint(worldPoint);
		}

		public Ray ScreenPointToRay(Vector3 screenPoint)
		{
			return camera.ScreenPointToRay(screenPoint);
		}

		public Vector3 ScreenToViewport(Vector3 screenPoint)
		{
			return new Vector3(screenPoint.x / Screen.width, screenPoint.y / Screen.height, screenPoint.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 viewportPoint)
		{
			return camera.ScreenToWorldPoint(new Vector3(viewportPoint.x * Screen.width, viewportPoint.y * Screen.height, viewportPoint.z));
		}

		/// <summary>
		/// Moves and zooms the camera within its limits.
		/// </summary>
		public sealed class ViewTransform
		{
			private readonly UnityCamera owner;

			internal ViewTransform(UnityCamera owner)
			{
				this.owner = owner;
			}

			public Vector3 GetPosition()
			{
				return owner.camera.transform.position;
			}

			public void SetPosition(Vector3 position)
			{
				position.z = Mathf.Min(position.z, owner.Boundaries.Center.z + owner.Boundaries.Bottom);
				owner.camera.transform.position = null != owner.constraint ? owner.constraint.Constrain(owner.camera, position) : position;
			}

			public float GetZoom()
			{
				return owner.camera.orthographicSize;
			}

			public void SetZoom(float zoom)
			{
				owner.camera.orthographicSize = Mathf.Clamp(zoom, owner.MinZoom, owner.MaxZoom);
			}
		}
	}
}
