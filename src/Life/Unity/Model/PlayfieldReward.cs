/*
 * Plain data record: a 3D position plus asset and content strings.
 */
namespace Life.Unity.Model
{
	using global::Common.Math;

	public class PlayfieldReward
	{
		public Vector3F Position;

		public string Asset;
		
		public string Content;
	}
}
