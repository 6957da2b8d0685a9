/*
 * Makes an NPC appear and disappear in turns by scaling it between one and zero. Each routine
 * waits a random time within its own min and max, then starts the other routine as a new coroutine
 * and ends, so only one of the two runs at a time. The animation is taken from a child and has to
 * have a default clip.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Common.Math;
using Life.Model;
using Common.Extensions;
using Life.Unity.Model;

public partial class ApplicationViewMonoBehaviour
{
  public class SpriteNpcStoryBehaviour : MonoBehaviour
  {
    public float VisibleTimeMin;
    public float VisibleTimeMax;
    public float InvisibleTimeMin;
    public float InvisibleTimeMax;

    private Animation animationBehaviour;

    private void Start()
    {
      animationBehaviour = GetComponentInChildren<Animation>();
      StartCoroutine(ShowRoutine());
    }

    private IEnumerator ShowRoutine()
    {
      transform.localScale = Vector3.one;
      // A clip still running from an earlier visible phase keeps going. The clip is rewound and
      // restarted only when it has stopped.
      if (!animationBehaviour.isPlaying)
      {
        animationBehaviour.Rewind();
        animationBehaviour.Play(animationBehaviour.clip.name);
      }
      yield return new WaitForSeconds(UnityEngine.Random.Range(VisibleTimeMin, VisibleTimeMax));
      StartCoroutine(HideRoutine());
    }

    private IEnumerator HideRoutine()
    {
      transform.localScale = Vector3.zero;
      yield return new WaitForSeconds(UnityEngine.Random.Range(InvisibleTimeMin, InvisibleTimeMax));
      StartCoroutine(ShowRoutine());
    }
  }
}
