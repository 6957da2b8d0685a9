/*
 * Drives one Halloween event character through a small state machine keyed by BehaviourType. Only
 * a walking behaviour is ever registered. The walker moves the character's display object along
 * its point list by advancing Delta from 0 to 1. When Delta passes 1, it asks the supplied handler
 * for a new path that continues from the last two nodes. The caller must call updateBehaviour
 * every frame.
 */
namespace Life.Unity.View
{
	public class HalloweenEventCharacterBehavior
	{
		private class WalkBehaviour : global::Life.Unity.View.HalloweenEventCharacterBehavior.IBehaviour
		{
			private global::Life.Unity.View.HalloweenEventCharacterBehavior.BehaviourType m_BehaviourType;
			private global::Life.Unity.View.UnityHalloweenEventViewComponent.DisplayObjectData characterData;
			/// <summary>
			/// Receives the current path, its last node and its second-to-last node, and returns
			/// the next path to walk.
			/// </summary>
			private global::System.Func<global::Life.Unity.Model.NavigationMapPath, global::Life.Unity.Model.NavigationMapStreet.Node, global::Life.Unity.Model.NavigationMapStreet.Node, global::Life.Unity.Model.NavigationMapPath> generateRandomPathHandler;
			private float moveSpeed;
			global::Life.Unity.View.HalloweenEventCharacterBehavior.BehaviourType global::Life.Unity.View.HalloweenEventCharacterBehavior.IBehaviour.Type
			{
				get
				{
					return this.m_BehaviourType;
				}
			}

			public WalkBehaviour(global::Life.Unity.View.HalloweenEventCharacterBehavior.BehaviourType behaviourType, global::Life.Unity.View.UnityHalloweenEventViewComponent.DisplayObjectData characterData, global::System.Func<global::Life.Unity.Model.NavigationMapPath, global::Life.Unity.Model.NavigationMapStreet.Node, global::Life.Unity.Model.NavigationMapStreet.Node, global::Life.Unity.Model.NavigationMapPath> generateRandomPathHandler)
			{
				this.characterData = characterData;
				this.generateRandomPathHandler = generateRandomPathHandler;
				// Random.value is in [0, 1], so the speed falls between 0.56 × 1.1 = 0.616 and
				// 0.56 × 1.6 = 0.896.
				this.moveSpeed = 0.56f * (1.1f + 0.5f * global::UnityEngine.Random.value);
			}

			public void Enter()
			{
			}

			public bool Update(float deltaTime)
			{
				// The speed is divided by the point count, so longer paths take longer. For
				// example, at speed 0.7 on a 7-point path Delta grows by 0.1 per second, and the
				// walk takes about 10 s.
				this.characterData.Delta += deltaTime * (this.moveSpeed / this.characterData.Points.Length);
				if (this.characterData.Delta > 1f)
				{
					// Needs at least two nodes in the current path; the new path is built from its
					// final node and the one before it.
					global::Life.Unity.Model.NavigationMapPath navigationMapPath = this.generateRandomPathHandler(this.characterData.NavigationPath, this.characterData.NavigationPath.GetNodes()[this.characterData.NavigationPath.GetNodes().Length - 1], this.characterData.NavigationPath.GetNodes()[this.characterData.NavigationPath.GetNodes().Length - 2]);
					global::Common.Math.Vector3F[] array = new global::Common.Math.Vector3F[navigationMapPath.GetNodes().Length];
					for (int i = 0; i < navigationMapPath.GetNodes().Length; i++)
					{
						global::Life.Unity.Model.NavigationMapStreet.Node node = navigationMapPath.GetNodes()[i];
						// Node X and Z become the point's x and z, with y fixed at 0.
						array.SetValue(new global::Common.Math.Vector3F((float)node.GetX(), 0f, (float)node.GetZ()), i);
					}
					this.characterData.Points = new global::Common.Math.Vector3FList(array);
					this.characterData.NavigationPath = navigationMapPath;
					// Delta restarts at 0, so any overshoot past 1 is dropped.
					this.characterData.Delta = 0f;
				}
				// The display position is the interpolated point shifted by (-0.5, 0, 0.5).
				this.characterData.DisplayObject.SetPosition(global::Common.Math.Vector3F.Add(this.characterData.Points.CalcLinerPos(this.characterData.Delta), new global::Common.Math.Vector3F(-0.5f, 0f, 0.5f)));
				global::Common.Math.Vector3F vector3F = this.characterData.Points.CalcLinerDirection(this.characterData.Delta);
				// Only two facings are used. Moving toward negative x gives 0 and toward positive
				// x gives 0.7853982 (π/4). With no x movement, negative z gives 0, and anything
				// else, including standing still, gives π/4.
				if (vector3F.X < 0f)
				{
					this.characterData.DisplayObject.SetRotation(0f);
				}
				else if (vector3F.X > 0f)
				{
					this.characterData.DisplayObject.SetRotation(0.7853982f);
				}
				else if (vector3F.Z < 0f)
				{
					this.characterData.DisplayObject.SetRotation(0f);
				}
				else
				{
					this.characterData.DisplayObject.SetRotation(0.7853982f);
				}
				// Always returns true; updateBehaviour ignores the result.
				return true;
			}

			public void Exit()
			{
			}
		}

		private enum BehaviourType
		{
			WALKING,
			IDLE
		}

		private interface IBehaviour
		{
			global::Life.Unity.View.HalloweenEventCharacterBehavior.BehaviourType Type { get; }
			void Enter();
			bool Update(float deltaTime);
			void Exit();
		}

		/// <summary>
		/// Only WALKING is ever added, and the constructor adds it.
		/// </summary>
		private global::System.Collections.Generic.Dictionary<global::Life.Unity.View.HalloweenEventCharacterBehavior.BehaviourType, global::Life.Unity.View.HalloweenEventCharacterBehavior.IBehaviour> behaviours = new global::System.Collections.Generic.Dictionary<global::Life.Unity.View.HalloweenEventCharacterBehavior.BehaviourType, global::Life.Unity.View.HalloweenEventCharacterBehavior.IBehaviour>();
		private global::Life.Unity.View.HalloweenEventCharacterBehavior.IBehaviour currentBehaviour;
		private global::Life.Unity.View.UnityHalloweenEventViewComponent.DisplayObjectData m_Agent;
		public global::Life.Unity.View.UnityHalloweenEventViewComponent.DisplayObjectData Agent
		{
			get
			{
				return this.m_Agent;
			}
			private set
			{
				this.m_Agent = value;
			}
		}

		public HalloweenEventCharacterBehavior(global::Life.Unity.View.UnityHalloweenEventViewComponent.DisplayObjectData agent, global::System.Func<global::Life.Unity.Model.NavigationMapPath, global::Life.Unity.Model.NavigationMapStreet.Node, global::Life.Unity.Model.NavigationMapStreet.Node, global::Life.Unity.Model.NavigationMapPath> generateRandomPathHandler)
		{
			this.Agent = agent;
			this.behaviours.Add(global::Life.Unity.View.HalloweenEventCharacterBehavior.BehaviourType.WALKING, new global::Life.Unity.View.HalloweenEventCharacterBehavior.WalkBehaviour(global::Life.Unity.View.HalloweenEventCharacterBehavior.BehaviourType.WALKING, agent, generateRandomPathHandler));
			this.setBehaviour();
		}

		/// <summary>
		/// Uses WALKING when no behaviour is current, and keeps the current one otherwise, then
		/// calls its Enter.
		/// </summary>
		public void setBehaviour()
		{
			if (this.currentBehaviour == null)
			{
				this.currentBehaviour = this.behaviours[global::Life.Unity.View.HalloweenEventCharacterBehavior.BehaviourType.WALKING];
			}
			this.currentBehaviour.Enter();
		}

		public void changeBehaviour()
		{
			if (this.currentBehaviour != null)
			{
				this.currentBehaviour.Exit();
			}
		}

		/// <summary>
		/// Leaves no current behaviour, so setBehaviour must run before the next updateBehaviour.
		/// </summary>
		public void resetBehaviour()
		{
			if (this.currentBehaviour != null)
			{
				this.currentBehaviour.Exit();
				this.currentBehaviour = null;
			}
		}

		/// <summary>
		/// Requires a current behaviour, set by the constructor or by setBehaviour after a reset.
		/// </summary>
		public void updateBehaviour(float deltaTime)
		{
			this.currentBehaviour.Update(deltaTime);
		}
	}
}
