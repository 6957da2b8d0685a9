/*
 * Drives the container animation and the bird animation of a trading post. birdIsIn tracks whether
 * the bird is present: FlyIn does nothing while the bird is in, and both fly-out methods do
 * nothing while it is out. StartIn and StartOut set the state whatever it was. Every transition
 * clears the pending task queue. FlyIn queues a switch to the idle clip, and Update runs the next
 * task on a frame when the Animation on this object's own GameObject is not playing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class ApplicationViewMonoBehaviour
{
  public abstract class SpriteTradingPostBehaviourBase : MonoBehaviour
  {
    public AnimationClip AnimationBirdContainerFlyIn;
    public AnimationClip AnimationBirdContainerFlyOut;
    public AnimationClip AnimationBirdContainerStartIn;
    public AnimationClip AnimationBirdContainerStartOut;
    public AnimationClip AnimationBirdFlyEmpty;
    public AnimationClip AnimationBirdFlyFull;
    public AnimationClip AnimationBirdIdle;
    public GameObject BirdController;
    public GameObject Bird;

    private bool birdIsIn;
    /// <summary>
    /// Actions that wait for this object's Animation to stop. Clearing the queue on each transition
    /// keeps a stale idle switch from running after a later fly-out.
    /// </summary>
    private Queue<System.Action> tasks = new Queue<System.Action>();

    public void StartIn()
    {
      birdIsIn = true;
      tasks.Clear();
      BirdController.GetComponent<Animation>().Play(AnimationBirdContainerStartIn.name);
      Bird.GetComponent<Animation>().Play(AnimationBirdIdle.name);
    }

    public void StartOut()
    {
      birdIsIn = false;
      tasks.Clear();
      BirdController.GetComponent<Animation>().Play(AnimationBirdContainerStartOut.name);
    }

    public void FlyIn()
    {
      if (birdIsIn)
      {
        return;
      }
      birdIsIn = true;
      tasks.Clear();
      BirdController.GetComponent<Animation>().Play(AnimationBirdContainerFlyIn.name);
      Bird.GetComponent<Animation>().Play(AnimationBirdFlyEmpty.name);
      tasks.Enqueue(PlayBirdIdle);
    }

    public void FlyOutFull()
    {
      if (!birdIsIn)
      {
        return;
      }
      birdIsIn = false;
      tasks.Clear();
      BirdController.GetComponent<Animation>().Play(AnimationBirdContainerFlyOut.name);
      Bird.GetComponent<Animation>().Play(AnimationBirdFlyFull.name);
    }

    public void FlyOutEmpty()
    {
      if (!birdIsIn)
      {
        return;
      }
      birdIsIn = false;
      tasks.Clear();
      BirdController.GetComponent<Animation>().Play(AnimationBirdContainerFlyOut.name);
      Bird.GetComponent<Animation>().Play(AnimationBirdFlyEmpty.name);
    }

    /// <summary>
    /// These aliases map to the four transitions. StartPartial and Silent both fly the bird out
    /// empty.
    /// </summary>
    public void Wave() { StartIn(); }
    public void ShowLaborer() { StartOut(); }
    public void StartPartial() { FlyOutEmpty(); }
    public void ShowLabor() { FlyOutFull(); }
    public void Silent() { FlyOutEmpty(); }

    private void Update()
    {
      if (0 < tasks.Count && !GetComponent<Animation>().isPlaying)
      {
        tasks.Dequeue().Invoke();
      }
    }

    private void PlayBirdIdle()
    {
      Bird.GetComponent<Animation>().Play(AnimationBirdIdle.name);
    }
  }
}
