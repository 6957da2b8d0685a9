/*
 * Keeps a static list of IUnityCollider objects and casts rays against them by asking each
 * collider to test the ray. Hits come back sorted by increasing Distance, and the single-hit
 * overload returns the first, nearest one. Colliders take part only between Add and Remove.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Life.Unity.Common.Collision
{
	public static class UnityCollision
	{
		private static readonly List<IUnityCollider> colliders = new List<IUnityCollider>();

		public static bool Raycast(Ray inputRay, out UnityRaycastHit nearestHit, int layerMask = int.MaxValue)
		{
			using (var enumerator = Raycast(inputRay, layerMask).GetEnumerator())
			{
				if (enumerator.MoveNext())
				{
					nearestHit = enumerator.Current;
					return true;
				}

				nearestHit = default(UnityRaycastHit);
				return false;
			}
		}

		public static IEnumerable<UnityRaycastHit> Raycast(Ray inputRay, int layerMask = int.MaxValue)
		{
			var hits = new List<UnityRaycastHit>();
			foreach (var collider in colliders)
			{
				UnityRaycastHit hit;
				if (collider.TestRaycast(inputRay, out hit, layerMask))
				{
					hits.Add(hit);
				}
			}

			var results = hits.ToArray();

			// Array.Sort is not stable, so hits at equal distance may come out in any order.
			Array.Sort(results, (x, y) => x.Distance.CompareTo(y.Distance));
			return results;
		}

		public static void Add(IUnityCollider collider)
		{
			colliders.Add(collider);
		}

		public static void Remove(IUnityCollider collider)
		{
			colliders.Remove(collider);
		}
	}
}
