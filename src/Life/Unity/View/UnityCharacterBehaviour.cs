/*
 * Citizen animation behaviours, each driven through enter, exit, leave and per-frame update calls.
 * The attention behaviour plays a standing clip with periodic joy cross-fades. The two one-shot
 * behaviours play joy or sad once and report through a finished callback taken from the data set.
 * The walk behaviour alternates between two inner states: walking moves the display object along a
 * navigation path, asking the data set's path handler for a new path each time one is completed,
 * and idling plays random attention clips. Each state runs until its own timer expires, and then
 * the other is entered.
 */
using System;
using System.Collections.Generic;
using Common.Linq;
using Common.Algorithms;
using Common.Math;
using Life.Model;
using Life.Unity.Common.Mvc;
using Life.Unity.Controller;
using static LifeViewMonoBehaviour;
using Life.Unity.Model;
using Life.Unity.Utility;
using UnityEngine;

namespace Life.Unity.View
{
	public class CitizenBehaviourAttention : ICitizenBehaviour
	{
		private ViewCitizenData characterData;
		
		/// <summary>
		/// Seconds until the next joy cross-fade; it starts at 0, so the first update with a
		/// positive delta fires it.
		/// </summary>
		private float randomTime;
		private SmoothMoves.BoneAnimation boneAnimation;
		
		public CitizenBehaviourAttention(ViewCitizenData characterData, ViewCustomDataSet dataSet)
		{
			this.characterData = characterData;
			boneAnimation = this.characterData.CharacterController.FindComponent<SmoothMoves.BoneAnimation>(true);
		}
		
		public ViewCitizenData CharacterData
		{
			get { return this.characterData; }
		}
		
		public void OnEnter()
		{
			boneAnimation.Stop();
			boneAnimation.Play(CachedStrings.ATTENTION, PlayMode.StopAll);
			
		}
		
		public void OnExit()
		{
		}
		
		public void OnLeave()
		{
			// Stops only the joy clip that OnUpdate cross-fades in.
			boneAnimation.Stop(CachedStrings.ANIMATION_JOY);
		}
		
		public void OnUpdate(float deltaSeconds)
		{
			// do random
			if(0 > (randomTime -= deltaSeconds))
			{
				randomTime = UnityEngine.Random.Range(2.0f, 4.0f);
				boneAnimation.CrossFade(CachedStrings.ANIMATION_JOY, 0.3F);
			}
		}
	}

	public class CitizenBehaviourOneShotJoy : ICitizenBehaviour
	{
		private ViewCitizenData characterData;
		private SmoothMoves.BoneAnimation boneAnimation;
		private bool isPlaying = false;
		/// <summary>
		/// Taken from the data set under ON_FINISHED and invoked with this behaviour once the joy
		/// clip has stopped.
		/// </summary>
		private Action<ICitizenBehaviour> finishedCallback;
		
		public CitizenBehaviourOneShotJoy(ViewCitizenData characterData, ViewCustomDataSet dataSet)
		{
			this.characterData = characterData;
			finishedCallback += dataSet[CachedStrings.ON_FINISHED] as Action<ICitizenBehaviour>;
			
			boneAnimation = this.characterData.CharacterController.FindComponent<SmoothMoves.BoneAnimation>(true);
		}
		
		public ViewCitizenData CharacterData
		{
			get { return this.characterData; }
		}
		
		public void OnEnter()
		{
			isPlaying = true;
			boneAnimation.Play(CachedStrings.ANIMATION_JOY);
		}
		
		public void OnExit()
		{
			isPlaying = true;
		}
		
		public void OnLeave()
		{
			isPlaying = true;
			boneAnimation.Stop(CachedStrings.ANIMATION_JOY);
		}
		
		public void OnUpdate(float deltaSeconds)
		{
			// isPlaying is never cleared here, so once the clip has ended the callback repeats on
			// every later update until this behaviour stops being updated.
			if(isPlaying && !boneAnimation.IsPlaying(CachedStrings.ANIMATION_JOY))
			{
				finishedCallback.Invoke(this);
			}
		}
	}

	public class CitizenBehaviourOneShotSad : ICitizenBehaviour
	{
		private ViewCitizenData characterData;
		private SmoothMoves.BoneAnimation boneAnimation;
		private bool isPlaying = false;
		private Action<ICitizenBehaviour> finishedCallback;
		
		public CitizenBehaviourOneShotSad(ViewCitizenData characterData, ViewCustomDataSet dataSet)
		{
			this.characterData = characterData;
			finishedCallback += dataSet[CachedStrings.ON_FINISHED] as Action<ICitizenBehaviour>;
			
			boneAnimation = this.characterData.CharacterController.FindComponent<SmoothMoves.BoneAnimation>(true);
		}
		
		public ViewCitizenData CharacterData
		{
			get { return this.characterData; }
		}
		
		public void OnEnter()
		{
			isPlaying = true;
			boneAnimation.Play(CachedStrings.ANIMATION_SAD);
		}
		
		public void OnExit()
		{
			isPlaying = true;
		}
		
		public void OnLeave()
		{
			isPlaying = true;
			boneAnimation.Stop(CachedStrings.ANIMATION_SAD);
		}
		
		public void OnUpdate(float deltaSeconds)
		{
			// Same rule as the joy one-shot, applied to the sad clip.
			if(isPlaying && !boneAnimation.IsPlaying(CachedStrings.ANIMATION_SAD))
			{
				finishedCallback.Invoke(this);
			}
		}
	}

	public class CitizenBehaviourWalk : ICitizenBehaviour
	{
		private enum BehaviourType
		{
			WALKING,
			IDLE
		}
		
		private interface IBehaviour
		{
			BehaviourType Type { get; }
			void OnEnter();
			bool OnUpdate(float deltaSeconds);
			void OnExit();
		}
		
		private class WalkBehaviour : IBehaviour
		{
			/// <summary>
			/// Every walk phase after the first lasts 30 to 60 seconds.
			/// </summary>
			private readonly Vector2 finishTimeRange = new Vector2(30, 60);
			private float finishTimer;
			private readonly Func<NavigationMapPath, NavigationMapStreet.Node, NavigationMapStreet.Node, NavigationMapPath> generateRandomPathHandler;
			private ViewCitizenData characterData;
			private readonly Action<Vector3F> moveHandler;
			private float baseMovesSpeed;
			private SmoothMoves.BoneAnimation boneAnimation;
			private CharacterControllerDefaultBase characterController;
			
			public WalkBehaviour(BehaviourType type, ViewCitizenData characterData, Func<NavigationMapPath, NavigationMapStreet.Node, NavigationMapStreet.Node, NavigationMapPath> generateRandomPathHandler, Action<Vector3F> moveHandler)
			{
				this.Type = type;
				
				this.characterData = characterData;
				this.generateRandomPathHandler = generateRandomPathHandler;

				this.moveHandler = moveHandler;
				
				this.baseMovesSpeed = characterData.CharacterController.MoveSpeed;
				this.boneAnimation = this.characterData.CharacterController.FindComponent<SmoothMoves.BoneAnimation>(true);
				this.characterController = this.characterData.CharacterController.FindComponent<CharacterControllerDefaultBase>(true);
				
				// The first walk lasts 2 to 60 seconds; OnEnter rerolls only an expired timer, so
				// this value serves the first walk.
				finishTimer = UnityEngine.Random.Range(2.0f, 60.0f);
			}
			
			public BehaviourType Type { get; private set; }
			
			public void OnEnter()
			{
				if(0 > finishTimer)
				{
					var timeRange = this.finishTimeRange;
					finishTimer = UnityEngine.Random.Range(timeRange.x, timeRange.y);
				}

				// Integer Random.Range excludes the upper bound, so any entry of WalkAnimations
				// can be picked.
				var index = UnityEngine.Random.Range(0, characterController.WalkAnimations.Length);
				var randomWalkAnimationName = characterController.WalkAnimations[index];
				
				float animationSpeed = 0;
				// Picks the playback speed: 1.0 to 1.3 for the "Walk" entry, 1.1 to 1.6 for any
				// other entry.
				switch (randomWalkAnimationName)
				{
				case "Walk":
					characterData.CharacterController.MoveSpeed = 0.45f * animationSpeed;
					animationSpeed = 1.0f + 0.3f * UnityEngine.Random.value;
					break;
				case "Dance":
				case "Run":
				default:
					characterData.CharacterController.MoveSpeed = 0.56f * animationSpeed;
					animationSpeed = 1.1f + 0.5f * UnityEngine.Random.value;
					break;
				}
				
				// Applies the speed to every clip whose name starts with the chosen name, so its
				// prefixed variants match.
				foreach (var animation 
				        	in from animation in boneAnimation.mAnimationClips
				        	 where animation.animationName.StartsWith(randomWalkAnimationName) 
				        	select animation
				        	)
				{
					var animationState = boneAnimation[animation.animationName];
					if (null != animationState)
					{
						animationState.speed = animationSpeed;
					}
				}

				// Names the stop and start walking states by appending suffixes to the chosen
				// name; OnExit stops these same two clips.
				characterController._FullBodyDefaultLeftState = randomWalkAnimationName + CachedStrings.SUFFIX_ANIMATION_STOP_WALKING;
				characterController._FullBodyDefaultRightState = randomWalkAnimationName + CachedStrings.SUFFIX_ANIMATION_START_WALKING;
				
				// The final move speed is 0.45 or 0.56 times the chosen playback speed; for
				// example, speed 1.2 on the walk clip gives 0.54.
				if(randomWalkAnimationName == CachedStrings.ANIMATION_WALK)
				{
					characterData.CharacterController.MoveSpeed = 0.45f * animationSpeed;
				}
				else
				{
					characterData.CharacterController.MoveSpeed = 0.56f * animationSpeed;
				}
			}
			
			public bool OnUpdate(float deltaSeconds)
			{
				if((finishTimer -= deltaSeconds) < 0)
				{
					return false;
				}
				
				// Delta is progress along the current points from 0 to 1, and dividing by the
				// point count makes longer paths take longer. Example: speed 0.5 over 5 points
				// advances 0.1 per second, about 10 seconds per path.
				characterData.Delta += deltaSeconds * (characterData.CharacterController.MoveSpeed / characterData.Points.Length);
			
				if(characterData.Delta > 1)
				{
					// Continues from the end of the path by passing the current path with its last
					// and second-to-last nodes, so the path needs at least two nodes.
					NavigationMapPath randomPath = generateRandomPathHandler(characterData.NavigationPath, characterData.NavigationPath.GetNodes()[characterData.NavigationPath.GetNodes().Length-1], characterData.NavigationPath.GetNodes()[characterData.NavigationPath.GetNodes().Length-2]);
					
					Vector3F[] randomPathPoints = new Vector3F[randomPath.GetNodes().Length];
					for(int i = 0; i < randomPath.GetNodes().Length; ++i)
					{
						NavigationMapStreet.Node node = (NavigationMapStreet.Node) randomPath.GetNodes().GetValue(i);
						// Each node becomes a point at height 0 from its x and z.
						randomPathPoints.SetValue(new Vector3F(node.GetX(), 0, node.GetZ()), i);
						
					}
					
					//? set the stuff
					characterData.Points = new Vector3FList(randomPathPoints);
					characterData.NavigationPath = randomPath;
					
					// Resets to 0 instead of carrying the overshoot past 1.
					characterData.Delta = 0;
				}
		
				// Places the display object at the interpolated point shifted by (-0.5, 0, 0.5),
				// then reports the heading through the move handler.
				characterData.DisplayObject.SetPosition(Vector3F.Add(characterData.Points.CalcLinerPos((float)characterData.Delta), new Vector3F(-0.5F, 0, 0.5F)));
				
				moveHandler(characterData.Points.CalcLinerDirection(characterData.Delta));
				return true;
			}
			
			public void OnExit()
			{
				if(!string.IsNullOrEmpty(characterController._FullBodyDefaultRightState))
				{
					this.boneAnimation.Stop(characterController._FullBodyDefaultRightState);
				}
				
				if(!string.IsNullOrEmpty(characterController._FullBodyDefaultLeftState))
				{
					this.boneAnimation.Stop(characterController._FullBodyDefaultLeftState);
				}
			}
		}
		
		private class IdleBehaviour : IBehaviour
		{
			/// <summary>
			/// Idle phases last 8 to 12 seconds, and the clip changes every 4 to 6 seconds.
			/// </summary>
			private readonly Vector2 finishTimeRange = new Vector2(8, 12);
			private float finishTimer;

			private readonly Vector2 animationChangeTimeRange = new Vector2(4, 6);
			private float animationChangeTimer;
			
			private ViewCitizenData characterData;
			private SmoothMoves.BoneAnimation boneAnimation;
			
			public IdleBehaviour(BehaviourType type, ViewCitizenData characterData)
			{
				this.Type = type;
				
				this.characterData = characterData;
				this.boneAnimation = this.characterData.CharacterController.FindComponent<SmoothMoves.BoneAnimation>(true);
			}
			
			public BehaviourType Type { get; private set; }
			
			public void OnEnter()
			{
				if(ChangeRandomAnimation(false))
				{
					finishTimer = UnityEngine.Random.Range(finishTimeRange.x, finishTimeRange.y);
				}
				else
				{
					// With no matching clip the timer is 0, so the first update ends idling and
					// walking resumes.
					finishTimer = 0;
				}
			}
			
			public bool OnUpdate(float deltaSeconds)
			{
				if((finishTimer -= deltaSeconds) < 0)
				{
					return false;
				}
				
				if((animationChangeTimer -= deltaSeconds) < 0)
				{
					ChangeRandomAnimation(true);
				}
				
				return true;
			}
			
			public void OnExit()
			{
				boneAnimation.Stop();
			}
			
			private bool ChangeRandomAnimation(bool crossFade)
			{
				// Clips whose names start with ATTENTION serve as idle clips; the query is run
				// again by Count() below.
				var matchingIdleAnimations = from animation in boneAnimation.mAnimationClips
				        					where animation.animationName.StartsWith(CachedStrings.ATTENTION) 
				        					select animation;
				var matchingIdleAnimation = matchingIdleAnimations.GetEnumerator();
				// The first MoveNext lands on the first match, and each extra step moves one
				// further; with 3 matches and 2 steps it lands on the third.
				if(!matchingIdleAnimation.MoveNext())
				{
					return false;
				}
				
				var stepsIntoMatchingIdleAnimation = UnityEngine.Random.Range(0, matchingIdleAnimations.Count());
				for (var i = 0; i < stepsIntoMatchingIdleAnimation; ++i)
				{
					matchingIdleAnimation.MoveNext();
				}
					
				// Cross-fades when switching during idle; on entry it stops everything and plays
				// the clip directly.
				if(crossFade)
				{
					boneAnimation.CrossFade(matchingIdleAnimation.Current.animationName, 0.3F);
				}
				else
				{
					boneAnimation.Stop();
					boneAnimation.Play(matchingIdleAnimation.Current.animationName);
				}
				
				animationChangeTimer = UnityEngine.Random.Range(animationChangeTimeRange.x, animationChangeTimeRange.y);
				return true;
			}
		}
		
		private IBehaviour currentBehaviour;
		/// <summary>
		/// One instance per state, created once and reused, so each keeps its timers across
		/// switches.
		/// </summary>
		private Dictionary<BehaviourType, IBehaviour> behaviours = new Dictionary<BehaviourType, IBehaviour>();
		
		public CitizenBehaviourWalk(ViewCitizenData characterData, ViewCustomDataSet dataSet)
		{
			this.CharacterData = characterData;
			
			// Handlers are looked up by key; the as casts give null for a missing or mismatched
			// entry.
			var generateRandomPathHandler = dataSet[CachedStrings.ON_GENERATE_RANDOM_PATH_OF_SIZE] as Func<NavigationMapPath, NavigationMapStreet.Node, NavigationMapStreet.Node, NavigationMapPath>;
			var moveHandler = dataSet[CachedStrings.ON_MOVE] as Action<Vector3F>;
			
			behaviours.Add(BehaviourType.WALKING, new WalkBehaviour(BehaviourType.WALKING, characterData, generateRandomPathHandler, moveHandler));
			behaviours.Add(BehaviourType.IDLE, new IdleBehaviour(BehaviourType.IDLE, characterData));
		}
		
		public ViewCitizenData CharacterData { get; private set; }
		
		public void OnEnter()
		{
			// After OnExit the current state resumes; on first entry or after OnLeave, walking
			// starts.
			if(null == currentBehaviour)
			{
				currentBehaviour = behaviours[BehaviourType.WALKING];
			}
			currentBehaviour.OnEnter();
		}
		
		public void OnExit()
		{
			if(null != currentBehaviour)
			{
				currentBehaviour.OnExit();
			}
		}
		
		public void OnLeave()
		{
			// Unlike OnExit, this clears the state so the next OnEnter starts from walking.
			if(null != currentBehaviour)
			{
				currentBehaviour.OnExit();
				currentBehaviour = null;
			}
		}

		public void OnUpdate(float deltaSeconds)
		{
			// Needs OnEnter to have run first. When a state reports done, it is exited and the
			// other state is chosen and entered in the same update.
			if(!currentBehaviour.OnUpdate(deltaSeconds))
			{
				currentBehaviour.OnExit();
				switch(currentBehaviour.Type)
				{
				case BehaviourType.WALKING:
					currentBehaviour = behaviours[BehaviourType.IDLE];
					break;
				case BehaviourType.IDLE:
					currentBehaviour = behaviours[BehaviourType.WALKING];
					break;
				}
				currentBehaviour.OnEnter();
			}
		}
		
	}
}
