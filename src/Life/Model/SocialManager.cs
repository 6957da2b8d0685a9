using JetBrains.Annotations;

namespace Life.Model
{
	/// <summary>
	/// Instances of this class are responsible for managing the Player's social
	/// media connections and communications with social networks.
	/// </summary>
	[PublicAPI]
	public sealed class SocialManager
	{
		#region Constructors

		/// <summary>
		/// Holds no state; construction has no side effects.
		/// </summary>
		public SocialManager()
		{
		}

		#endregion
	}
}
