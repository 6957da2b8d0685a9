/*
 * Create always returns a new UnityAndroidContext, on any platform.
 */
namespace Life.Unity.Application
{
	using Life.Model;
	using UnityEngine;

	public static class UnityApplicationFactory
	{
		public static IApplicationContext Create()
		{
			return new UnityAndroidContext();
		}
	}
}
