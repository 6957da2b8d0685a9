/*
 * Animates a butterfly by flapping its width, drifting its display position with Perlin noise, and
 * keeping a shadow object under it on the ground. Awake finds the shadow and seeds a per-instance
 * noise offset. Update then flaps the wings, moves the butterfly, places the shadow below it at
 * height 0 and tilts it slightly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Life.Unity.Model;
using Common.Math;
using Common.Linq;

public partial class ApplicationViewMonoBehaviour
{
  public abstract class EnvironmentButterflyBehaviourBase : MonoBehaviour
  {
    private IDisplayObject displayObject;
    private IDisplayObject displayObjectShadow;
    /// <summary>
    /// Random value in [0, 128) that gives each butterfly its own row of Perlin noise, so several
    /// butterflies don't move in step.
    /// </summary>
    private float randomStart;

    public float animationWingSpeed = 30f;
    public float positionNoiseSpeed = 1f;
    public float positionNoiseSize = 0.1f;
    public float overallPositionNoiseSpeed = 1f;
    public float overallPositionNoiseSize = 0.1f;

    private float size = 0.6f;

    private void Awake()
    {
      displayObject = GetComponent(typeof(IDisplayObject)) as IDisplayObject;
      Component displayObjectComponent = displayObject as Component;
      if (null != displayObjectComponent)
      {
        // The shadow is the first IDisplayObject under the parent, inactive ones included, that
        // isn't this butterfly's own component.
        IEnumerable<Component> candidates = transform.parent.GetComponentsInChildren(typeof(IDisplayObject), true);
        displayObjectShadow = Enumerable.FirstOrDefault<Component>(candidates, candidate => candidate != displayObjectComponent) as IDisplayObject;
        displayObjectShadow.C().localScale = Vector3.one * size;
      }
      randomStart = UnityEngine.Random.value * 128f;
      transform.localScale = Vector3.one * size;
    }

    private void Update()
    {
      if (displayObject == null)
      {
        return;
      }

      if (Input.GetKeyUp(KeyCode.Space))
      {
        // Releasing Space places the butterfly at a random point with X from 0 to 35, height 1.5
        // and Z from -35 to -5.
        displayObject.A(new Vector3F(UnityEngine.Random.Range(0f, 35f), 1.5f, -UnityEngine.Random.Range(5f, 35f)));
      }

      // The X scale swings between 0.2 and 1.0 around 0.6, which reads as wing beats, while Y and
      // Z stay at size.
      gameObject.transform.localScale = new Vector3(Mathf.Sin(Time.time * animationWingSpeed) * 0.4f + 0.6f, size, size);

      Vector3F position = displayObject.A();
      // Noise in [0, 1] is mapped to about [-1, 1.15], so a sample of 0.5 gives 0.075 times the
      // size. The offsets are added to the current position each frame, so they add up into a
      // wandering path. Z samples 128 further along the curve so that it differs from X.
      float overallNoiseX = (Mathf.PerlinNoise(Time.time * overallPositionNoiseSpeed, randomStart) * 2.15f - 1f) * overallPositionNoiseSize;
      float overallNoiseZ = (Mathf.PerlinNoise(Time.time * overallPositionNoiseSpeed + 128f, randomStart) * 2.15f - 1f) * overallPositionNoiseSize;
      float noiseX = (Mathf.PerlinNoise(Time.time * positionNoiseSpeed, randomStart) * 2.15f - 1f) * positionNoiseSize;
      float noiseZ = (Mathf.PerlinNoise(Time.time * positionNoiseSpeed + 128f, randomStart) * 2.15f - 1f) * positionNoiseSize;
      displayObject.A(new Vector3F(position.X + overallNoiseX + noiseX, position.Y, position.Z + overallNoiseZ + noiseZ));
      displayObjectShadow.A(new Vector3F(displayObject.A().X, 0f, displayObject.A().Z));

      // Tilts the butterfly about Z by a noise-driven angle between -1 and 1 degrees.
      transform.localRotation = Quaternion.Euler(0f, 0f, Mathf.PerlinNoise(Time.time * 0.5f, randomStart) * 2f - 1f);
    }
  }
}
