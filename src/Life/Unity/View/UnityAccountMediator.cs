using Life.Controller;
using Life.Unity.Common.Mvc;

namespace Life.Unity.View
{
	/// <summary>
	/// Signs in to the account's social networks when registered.
	/// </summary>
	public sealed class UnityAccountMediator : UnityMediator<UnityAccountMediator>
	{
		private readonly string[] networks;

		public UnityAccountMediator(string[] networks)
		{
			this.networks = networks;
		}

		public override void OnRegister()
		{
			foreach (string network in this.networks)
			{
				GetController().SendNotification(new SocialLoginNotification { Network = network });
			}
			base.OnRegister();
		}
	}
}
