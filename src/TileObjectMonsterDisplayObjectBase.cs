/*
 * Drives a wandering creature on a tile with a small idle, walk and feed state machine. Start
 * records the starting local position as the centre of the roaming area and enters walk if a walk
 * clip exists, otherwise idle. SetState stops running coroutines, runs the leave step of the old
 * state and then the enter step of the new one. Idle waits and then switches to walk; walk follows
 * a random path and then switches to idle; feed lasts until changed from outside. Each state
 * cross-fades its main clip, blends its secondary clip in, and blends it out on leave.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Common.Math;
using Life.Unity.Application;
using Life.Unity.Utility;

public partial class LifeViewMonoBehaviour
{
	public abstract class TileObjectMonsterDisplayObjectBase : TileObjectDisplayObjectBase
	{
		#region Public members

		public enum State
		{
			NONE = 0,
			IDLE,
			WALK,
			FEED,
		}

		//Public variables
		public AnimationClip IdleAnimation;
		public AnimationClip IdleSecondaryAnimation;
		public AnimationClip WalkAnimation;
		public AnimationClip WalkSecondaryAnimation;
		public AnimationClip FeedAnimation;
		public AnimationClip FeedSecondaryAnimation;

		public float WalkSpeed;	//meter per second
		public Bounds Bounds;			//Please use range from [-0.5 .. 0.5]
		public float StateWalkDuration;		//In seconds
		public float StateIdleDuration;		//In seconds

		#endregion

		#region Private members

		//Private variables

		private State state = State.NONE;
		private Vector3 localCenter;

		#endregion

		#region Unity lifecycle methods

		private void Start()
		{	
			localCenter = transform.localPosition;

			// A state is chosen here only if none was set before Start, for example by an earlier
			// SetState call.
			if(State.NONE == state)
			{
				if(null != WalkAnimation)
				{
					SetState(State.WALK);
				}
				else
				{
					SetState(State.IDLE);
				}
			}
		}

		#endregion

		#region Public functions

		public void SetState(State newState)
		{
			// When SetState is called from inside EnterStateIdle or EnterStateWalk, this also
			// stops that calling coroutine; the new state's coroutine is started afterward.
			StopAllCoroutines();

			switch(state)
			{
				case State.IDLE:
				{
					LeaveStateIdle();
					break;
				}

				case State.WALK:
				{
					LeaveStateWalk();
					break;
				}

				case State.FEED:
				{
					LeaveStateFeed();
					break;
				}
			}

			state = newState;

			switch(newState)
			{
				case State.IDLE:
				{
					// Idle lasts a fixed 9 seconds.
					StartCoroutine(EnterStateIdle(9f));
					break;
				}

				case State.WALK:
				{
					StartCoroutine(EnterStateWalk());
					break;
				}

				case State.FEED:
				{
					EnterStateFeed();
					break;
				}
			}
		}

		#endregion

		#region Private functions

		//State finite machine
		private IEnumerator EnterStateIdle(float duration)
		{
			if(null != IdleAnimation)
			{
				GetComponent<Animation>().CrossFade(IdleAnimation.name, 0.3f);
			}

			if(null != IdleSecondaryAnimation)
			{
				// Weight 1 with a fade length of 0 brings the secondary clip in at full weight at
				// once, layered on the main clip.
				GetComponent<Animation>().Blend(IdleSecondaryAnimation.name, 1f, 0f);
			}
				
			yield return new WaitForSeconds(duration);

			// Without a walk clip the creature stays idle once the wait ends.
			if(null != WalkAnimation)
			{
				SetState(State.WALK);
			}
		}

		private void LeaveStateIdle()
		{
			//Blend out idle secondary anim
			if(null != IdleSecondaryAnimation)
			{
				GetComponent<Animation>().Blend(IdleSecondaryAnimation.name, 0f, 0f);
			}
		}

		private IEnumerator EnterStateWalk()
		{
			//Generate trajectory
			Vector3[] path = TrajectoryGenerator(10f, 2);

			List<Vector3F> path_Common = new List<Vector3F>(path.Length);
			foreach(Vector3 v in path)
			{
				path_Common.Add(UnityConversionHelper.UnityToCommon(v));
			}
			Vector3FList vectorsList = new Vector3FList(path_Common.ToArray());
			float iterator = 0f;

			//Animations
			if(null != WalkAnimation)
			{
				GetComponent<Animation>().CrossFade(WalkAnimation.name, 0.3f);
			}

			if(null != WalkSecondaryAnimation)
			{
				GetComponent<Animation>().Blend(WalkSecondaryAnimation.name, 1f, 0f);
			}
		
			// iterator grows by WalkSpeed per second up to vectorsList.Length, and iterator /
			// Length is the fraction passed to CalcLinerPos; a Length of 20 at WalkSpeed 2 takes
			// about 10 seconds.
			while(vectorsList.Length > iterator)
			{
				Vector3 newLocalPosition = UnityConversionHelper.CommonToUnity(vectorsList.CalcLinerPos(iterator / vectorsList.Length));
				// The direction is old minus new position and is negated when the local y rotation
				// is zero, so a positive X below picks the mirrored scale.
				Vector3F moveDirection = UnityConversionHelper.UnityToCommon(transform.localPosition - newLocalPosition) * (0 < Mathf.Abs(transform.localEulerAngles.y) ? 1 : -1);

				//Going to left
				transform.localScale = new Vector3(0 < moveDirection.X ? -1f : 1f, 1f, 1f);

				// Keeps the current depth, so only x and y follow the path.
				newLocalPosition.z = transform.localPosition.z;

				transform.localPosition = newLocalPosition;
				iterator += Time.deltaTime * WalkSpeed;

				yield return new WaitForEndOfFrame();
			}

			SetState(State.IDLE);
		}

		private void LeaveStateWalk()
		{
			//Blend out walk secondary anim
			if(null != WalkSecondaryAnimation)
			{
				GetComponent<Animation>().Blend(WalkSecondaryAnimation.name, 0f, 0f);
			}
		}

		private void EnterStateFeed()
		{
			//Animations
			if(null != FeedAnimation)
			{
				// CrossFade without a fade length uses Unity's default fade time; no timer ends
				// feeding.
				GetComponent<Animation>().CrossFade(FeedAnimation.name);
			}

			if(null != FeedSecondaryAnimation)
			{
				GetComponent<Animation>().Blend(FeedSecondaryAnimation.name, 1f, 0f);
			}
		}

		private void LeaveStateFeed()
		{
			//Blend out feed secondary anim
			if(null != FeedSecondaryAnimation)
			{
				GetComponent<Animation>().Blend(FeedSecondaryAnimation.name, 0f, 0f);
			}
		}

		//Path generator
		private Vector3 getPath()
		{
			return default(Vector3);
		}

		/// <summary>
		/// Builds a random walk that starts at the current local position; every step is a random
		/// point inside ±Bounds.extents on x and z, passed through the isometric transform and
		/// offset from the roaming centre.
		/// </summary>
		private Vector3[] TrajectoryGenerator(float maxPathDistance, float minCoverage)
		{
			float traveledDistance = 0f;

			List<Vector3> path = new List<Vector3>();
			IsometricTransformation iso = UnityConfig.IsometricTransform;
			float minimalDistance = Mathf.Pow(minCoverage, 2f);

			path.Add(transform.localPosition);

			// Both limits are compared as squared distances: steps shorter than 2 units (squared
			// 4) are dropped, and steps are added until their squared lengths sum to at least 100,
			// which takes at most 25 accepted steps.
			while(traveledDistance < maxPathDistance * maxPathDistance)
			{
				Vector3 nextStep = localCenter + UnityConversionHelper.CommonToUnity(iso.Transform(
					new Vector3F((1f - UnityEngine.Random.value * 2f) * Bounds.extents.x, 0f, (1f - UnityEngine.Random.value * 2f) * Bounds.extents.z)
					));

				float distance = (path[path.Count-1] - nextStep).sqrMagnitude;
				if(minimalDistance <= distance)
				{
					traveledDistance += distance;
					path.Add(nextStep);
				}
			}

			return path.ToArray();
		}

		/// <summary>
		/// Samples the Bezier curve that has the given points as control points, using repeated
		/// pairwise lerps until one point remains for each t.
		/// </summary>
		private Vector3[] PathExtrapolator(Vector3[] pathCommon, float pathExtrapolationRatio)
		{
			int originalSize = pathCommon.Length;
			int destinationSize = 0;

			if(1 > pathExtrapolationRatio)
			{
				pathExtrapolationRatio = 1f;
			}

			originalSize = pathCommon.Length;
			// A ratio below 1 is raised to 1 and rounded; 3 points with ratio 2 give
			// destinationSize 5, so 6 samples at t = 0, 0.2, … 1.
			destinationSize = originalSize * Mathf.RoundToInt(pathExtrapolationRatio) - 1;

			List<Vector3> dstCurve = new List<Vector3>(destinationSize);
			float t = 0f;
			for(int i = 0; i < destinationSize+1; i++)
			{
				t = Mathf.InverseLerp(0f, destinationSize, i);
				List<Vector3> tempPts = new List<Vector3>(pathCommon);
				
				for(int j = originalSize-1; j > 0; j--)
				{
					for(int k = 0; k < j; k++)
					{
						tempPts[k] = (1f - t) * tempPts[k] + t * tempPts[k+1];
					}
				}
				dstCurve.Add(tempPts[0]);
			}
			return dstCurve.ToArray();
		}

		#endregion
	}
}
