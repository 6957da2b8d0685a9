/*
 * Chooses a citizen behaviour from a state name and, while walking, turns the reported velocity
 * into a left or right walk animation and a horizontal scale. Awake subscribes HandleMoveDirection
 * to moveHandler and finds the BoneAnimation in children before calling base.Awake. Create passes
 * moveHandler into the placeholders only for the walk behaviour, which can then report velocity
 * back through it. HandleMoveDirection picks the state and scale, and PlayWalkAnimation switches
 * clips while keeping the playback position.
 */
using System;
using Common.Math;
using Life.Unity.Model;
using Life.Unity.Utility;
using Life.Unity.View;
using SmoothMoves;
using UnityEngine;

public partial class LifeViewMonoBehaviour
{
    public abstract class CharacterControllerDefaultBase : CharacterController
    {
        public string[] WalkAnimations;

        public float MoveSpeed = 0.56f;

        public string _FullBodyDefaultLeftState { get; set; }

        public string _FullBodyDefaultRightState { get; set; }

        private Action<Vector3F> moveHandler;

        private BoneAnimation boneAnimation;

        protected override void Awake()
        {
            moveHandler += HandleMoveDirection;

            boneAnimation = this.FindComponent<BoneAnimation>(true);

            base.Awake();
        }

        /// <summary>
        /// Any state other than the three named cases, null included, falls to the default branch
        /// and gets the walk behaviour; only that branch wires moveHandler in.
        /// </summary>
        public override ICitizenBehaviour Create(ViewCitizenData viewCitizenData, string state, ViewCustomDataSet placeholders)
        {
            switch (state)
            {
                default:
                    placeholders.SetWalkControllerMoveHandler(moveHandler);
                    return new CitizenBehaviourWalk(viewCitizenData, placeholders);
                case "attention":
                    return new CitizenBehaviourAttention(viewCitizenData, placeholders);
                case "joy_once":
                    return new CitizenBehaviourOneShotJoy(viewCitizenData, placeholders);
                case "sad_once":
                    return new CitizenBehaviourOneShotSad(viewCitizenData, placeholders);
            }
        }

        /// <summary>
        /// X is tested before Y: negative X gives the left state with scale -1, positive X gives
        /// the right state with scale -1, zero X with negative Y gives the right state with scale
        /// 1, and everything else gives the left state with scale 1. For example, (0, 0) and (0, 2)
        /// both reach the last branch.
        /// </summary>
        private void HandleMoveDirection(Vector3F velocity)
        {
            if (0f > velocity.X)
            {
                PlayWalkAnimation(_FullBodyDefaultLeftState);
                this.transform.localScale = new Vector3(-1f, 1f, 1f);
            }

            else if (0f < velocity.X)
            {
                PlayWalkAnimation(_FullBodyDefaultRightState);
                this.transform.localScale = new Vector3(-1f, 1f, 1f);
            }

            else if (0f > velocity.Y)
            {
                PlayWalkAnimation(_FullBodyDefaultRightState);
                this.transform.localScale = new Vector3(1f, 1f, 1f);
            }

            else
            {
                PlayWalkAnimation(_FullBodyDefaultLeftState);
                this.transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }

        private void PlayWalkAnimation(string animation)
        {
            // Does nothing if the requested state is already playing, so calling it on every
            // velocity report does not restart the clip.
            if (boneAnimation.IsPlaying(animation) == false)
            {
                // The normalized time is read from the state named by boneAnimation.clip before
                // Play and written back through the same lookup after Play, so the position in the
                // cycle carries across the switch.
                float normalizedTime = boneAnimation[boneAnimation.clip.name].normalizedTime;

                boneAnimation.Play(animation);
                boneAnimation[boneAnimation.clip.name].normalizedTime = normalizedTime;
            }
        }
    }
}
