/*
 * Moves an object along a randomized arc. After a delay it picks a target between
 * TargetPositionMin and TargetPositionMax and an amplitude between AmplitudeMin and AmplitudeMax.
 * Each frame it then sets the local position on a quadratic Bezier curve bent along Direction,
 * reaches the end after Duration seconds, and invokes FinishedCallback. By default it starts
 * itself in Awake; the StartTrajectory overloads fill in Delay and a null callback when those are
 * not given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Life.Unity.Utility;
using Common.Math;

public partial class LifeViewMonoBehaviour
{
	public abstract class TrajectoryBehaviourBase : MonoBehaviour
	{
		#region Public members

		public float Duration;
		public float AmplitudeMin;
		public float AmplitudeMax;
		public Vector3 TargetPositionMin;
		public Vector3 TargetPositionMax;
		public Vector3 Direction;
		public float Delay;
		public bool StartAutomatically = true;
		public Action FinishedCallback;

		#endregion

		#region Unity lifecycle methods

		private void Awake()
		{
			if(StartAutomatically)
			{
				StartTrajectory(Delay);
			}
		}

		#endregion

		#region Public functions

		protected internal void StartTrajectory()
		{
			StartTrajectory(Delay);
		}

		protected internal void StartTrajectory(float delay)
		{
			StartTrajectory(delay, null);
		}

		protected internal void StartTrajectory(Action postAction)
		{
			StartTrajectory(Delay, postAction);
		}

		protected internal void StartTrajectory(float delay, Action postAction)
		{
			// Each start overwrites FinishedCallback, so overloads without postAction clear any
			// callback assigned earlier.
			FinishedCallback = postAction;

			// Starting again while a run is active adds a second coroutine, and both write the
			// position every frame.
			StartCoroutine(StartTrajectoryCoroutine(delay));
		}

		#endregion

		#region Private functions

		private IEnumerator StartTrajectoryCoroutine(float delay)
		{
			yield return new WaitForSeconds(delay);

			//Trajectory interpolation
			float time = 0;
			Vector3F fromPosition = UnityConversionHelper.UnityToCommon(transform.localPosition);
			// A single random value picks the target, so it lies on the straight line between Min
			// and Max rather than anywhere in the box.
			Vector3F toPosition = UnityConversionHelper.UnityToCommon(Vector3.Lerp(TargetPositionMin, TargetPositionMax, UnityEngine.Random.value));
			Vector3F eulerPull = UnityConversionHelper.UnityToCommon(Direction);
			float amplPull = Mathf.Lerp(AmplitudeMin, AmplitudeMax, UnityEngine.Random.value);
			float trajectoryLength = Trajectory.TrajectoryLinearLegth(fromPosition, toPosition, amplPull);

			// With a Duration of zero or less the loop is skipped, the object stays put, and the
			// callback still fires.
			while(time < Duration)
			{
				//Add time increment
				time += Time.deltaTime;
				// Elapsed time is scaled to distance along the curve: from (0,0,0) to (3,4,0) with
				// amplitude 1 the length is 6, so halfway through Duration passes 3, which maps
				// back to t = 0.5. An overshoot on the last frame is clamped, so the object ends
				// exactly on the target.
				float normalizedTime = time / Duration * trajectoryLength;

				//Bezier curve interpolation
				Vector3F position = Trajectory.TrajectoryBezierCurve(fromPosition, toPosition, eulerPull, amplPull, normalizedTime);

				transform.localPosition = UnityConversionHelper.CommonToUnity(position);

				yield return new WaitForEndOfFrame();
			}

			if(null != FinishedCallback)
			{
				FinishedCallback();
			}
		}

		#endregion
	}

	/// <summary>
	/// A quadratic Bezier arc from one point to another, bent by pull * amplitude at its middle.
	/// The curve is walked by distance: 0 is the start, TrajectoryLinearLegth the end.
	/// </summary>
	private static class Trajectory
	{
		public static float TrajectoryLinearLegth(Vector3F from, Vector3F to, float amplitude)
		{
			// Straight-line distance plus the amplitude; it serves only as the total that distance
			// is divided by.
			return (to - from).Magnitude + amplitude;
		}

		public static Vector3F TrajectoryBezierCurve(Vector3F from, Vector3F to, Vector3F pull, float amplitude, float distance)
		{
			float t = Mathf.Clamp01(distance / TrajectoryLinearLegth(from, to, amplitude));
			// At t = 0.5 the weights are 0.25, 0.5 and 0.25, so the curve passes through the
			// midpoint plus half of pull * amplitude.
			Vector3F control = (from + to) * 0.5f + pull * amplitude;
			return from * ((1f - t) * (1f - t)) + control * (2f * (1f - t) * t) + to * (t * t);
		}
	}
}
