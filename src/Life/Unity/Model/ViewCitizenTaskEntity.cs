using Life.Model;

namespace Life.Unity.Model
{
	/// <summary>
	/// A citizen's task: it is assembled from an offer with a lifetime, which then runs down while
	/// the task is shown. A locked task is not removed when it expires.
	/// </summary>
	public sealed class ViewCitizenTaskEntity
	{
		private OfferItem offer;
		private float remainingLifeTime;
		private bool locked;

		public ViewCitizenTaskEntity(CharacterItem citizenOfferReceiver)
		{
			this.CitizenOfferReceiver = citizenOfferReceiver;
		}

		public CharacterItem CitizenOfferReceiver { get; private set; }

		public void AssembleTask(OfferItem offer, float lifeTimeMax)
		{
			this.offer = offer;
			this.remainingLifeTime = lifeTimeMax;
		}

		public bool IsAssembled()
		{
			return null != offer;
		}

		/// <summary>
		/// The task is over once its lifetime has run out.
		/// </summary>
		public bool Completed()
		{
			return IsAssembled() && remainingLifeTime < 0f;
		}

		public float RemainingLifeTime()
		{
			return remainingLifeTime;
		}

		public void RemainingLifeTime(float value)
		{
			remainingLifeTime = value;
		}

		/// <summary>
		/// The offer of the task.
		/// </summary>
		public OfferItem a()
		{
			return offer;
		}

		/// <summary>
		/// Whether the task is locked.
		/// </summary>
		public bool C()
		{
			return locked;
		}

		public void a(bool value)
		{
			locked = value;
		}

		/// <summary>
		/// Whether the task has an offer whose lifetime has not run out.
		/// </summary>
		public bool D()
		{
			return IsAssembled() && !Completed();
		}
	}
}
