/*
 * Plays a spinning reveal of a reward as a coroutine, one step per frame, over IncreaseDuration
 * plus DecreaseDuration seconds. A power curve raises the spin progress while increasing and
 * lowers it while decreasing. The sine of that spin, shifted by one full cycle of phase over the
 * whole duration, sets both sprites' horizontal scale. Each sign change swaps the public sprite:
 * random sprites while increasing, the reward's menu sprite afterwards. The routine ends with
 * ShowImmediate.
 */
using Common.Linq;
using DG.Tweening;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Utility;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public partial class ApplicationViewMonoBehaviour
{

    /// <summary>Unhide effect for sprite trading post.</summary>
    public abstract partial class SpriteTradingPostUnhideEffectBase : MonoBehaviour
    {
        [Obfuscation(Exclude = true, ApplyToMembers = true)]
        protected IEnumerator UnhideRoutine(RewardDefinition.RewardStruct reward)
        {
            float time = 0f;
            int count = 0;

            // Starting at 1 matches the first frame: at time 0 both progress and phase are 0, so
            // the sine is sin(π/2) = 1 and no edge fires.
            float lastSinus = 1f;
            bool newReward = false;

            this.Tweener.ResetToBeginning();
            this.Tweener.PlayForward();

            while (time < this.IncreaseDuration + this.DecreaseDuration)
            {
                float progress = 0;
                float phase = time / (this.IncreaseDuration + this.DecreaseDuration) * 2 * Mathf.PI;

                if (time < this.IncreaseDuration)
                {
                    progress = Mathf.Pow(time / this.IncreaseDuration, this.IncreasePowFactor);
                }
                else
                {
                    progress = Mathf.Pow(1f - ((time - this.IncreaseDuration) / this.DecreaseDuration), this.IncreasePowFactor);
                }

                float sinus = Mathf.Sin((progress * this.MaxRotationPerSecond * 2 * Mathf.PI) + (0.5f * Mathf.PI) - phase);

                bool changeEdge = (sinus > 0f && lastSinus < 0f) || (sinus < 0f && lastSinus > 0f);
                lastSinus = sinus;

                // Once the first edge has passed, newReward stays true, so the hidden sprite
                // remains collapsed to zero width for the rest of the routine.
                if (changeEdge)
                {
                    newReward = true;
                }

                // Hide left reward
                Vector3 localScale = this.SpriteHidden.transform.localScale;
                if (newReward || sinus < 0f)
                {
                    localScale.x = 0f;
                }
                else
                {
                    localScale.x = sinus;
                }

                this.SpriteHidden.transform.localScale = localScale;

                // Animate right reward
                if (changeEdge)
                {
                    if (time > this.IncreaseDuration)
                    {
                        this.SpritePublic.SetSprite(reward.Definition.MenuSprite);
                    }
                    else
                    {
                        // count is raised before use, so the first swap shows index 1, wrapping by
                        // the array length.
                        this.SpritePublic.SetSprite(this.RandomSprites[++count % this.RandomSprites.Length]);
                    }
                }

                Vector3 localScale2 = this.SpritePublic.transform.localScale;
                localScale2.x = sinus;
                this.SpritePublic.transform.localScale = localScale2;

                time += Time.deltaTime;

                yield return new WaitForEndOfFrame();
            }

            this.ShowImmediate(reward);
        }
    }
}
