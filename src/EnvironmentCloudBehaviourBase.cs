/*
 * Moves clouds to the right across a band and wraps them back to the left edge. Each cloud fades
 * as the orthographic main camera zooms out. Start sets the shadow mesh alpha once. It then
 * derives scale, speed and start position from a static counter shared by all instances, so each
 * cloud created after the first is spread further across the ranges. Update moves and wraps the
 * cloud, and it recomputes the cloud alpha only when the camera size has changed by more than 0.1
 * since the last recompute.
 */
using UnityEngine;

public partial class ApplicationViewMonoBehaviour
{
  public abstract class EnvironmentCloudBehaviourBase : MonoBehaviour
  {
    public Vector2 RandomMoveSpeed;
    public Vector2 RandomScale;
    public float ShadowAlpha;
    public float CloudsMaxAlpha;
    public float CloudsMinAlpha;
    public Vector2 CameraSizeRange;
    public Vector2 PositionMin;
    public Vector2 PositionMax;
    public LifeViewMonoBehaviour.TileObjectDisplayObjectBase DisplayObjectCloud;
    public LifeViewMonoBehaviour.TileObjectDisplayObjectBase DisplayObjectShadow;

    /// <summary>
    /// Counts the clouds that have run Start, shared by all instances. It is never reset.
    /// </summary>
    private static int cloudId;

    private float moveSpeed;
    private float lastCameraSize;
    private Mesh meshCloud;
    private Mesh meshShadow;

    private void Start()
    {
      meshCloud = DisplayObjectCloud.GetComponent<MeshFilter>().mesh;
      meshShadow = DisplayObjectShadow.GetComponent<MeshFilter>().mesh;

      Color32[] shadowColors = meshShadow.colors32;
      for (int i = 0; i < shadowColors.Length; i++)
      {
        Color32 color = shadowColors[i];
        // ShadowAlpha is a 0 to 1 fraction turned into a byte, for example 0.5 gives 127.
        color.a = (byte)(ShadowAlpha * 255f);
        shadowColors[i] = color;
      }
      meshShadow.colors32 = shadowColors;

      // The first cloud gets factor 0, the second 0.5 and the third 1, which reaches the top of
      // each random range. Later clouds extrapolate beyond the ranges.
      float factor = cloudId / 2f;
      float scale = RandomScale.x + (RandomScale.y - RandomScale.x) * factor;
      transform.localScale = new Vector3(scale, scale, scale);
      moveSpeed = RandomMoveSpeed.x + (RandomMoveSpeed.y - RandomMoveSpeed.x) * factor;

      lastCameraSize = Camera.main.orthographicSize;
      UpdateCloudAlpha();

      Vector3 position = Vector3.zero;
      // Curves the spread of start positions. For example, factor 0.5 puts X at about 0.27 of the
      // span (0.7 × 0.5^1.4) and Y at about 0.44 (0.5^1.2).
      position.x = PositionMin.x + (PositionMax.x - PositionMin.x) * 0.7f * Mathf.Pow(factor, 1.4f);
      position.y = PositionMin.y + (PositionMax.y - PositionMin.y) * Mathf.Pow(factor, 1.2f);
      transform.position = position;

      cloudId++;
    }

    private void Update()
    {
      transform.position = transform.position + Vector3.right * moveSpeed * Time.deltaTime;
      // Once past PositionMax.x, the cloud jumps back to PositionMin.x and keeps its height and
      // depth.
      if (PositionMax.x < transform.position.x)
      {
        transform.position = new Vector3(PositionMin.x, transform.position.y, transform.position.z);
      }

      if (0.1f < Mathf.Abs(lastCameraSize - Camera.main.orthographicSize))
      {
        lastCameraSize = Camera.main.orthographicSize;
        UpdateCloudAlpha();
      }
    }

    private void UpdateCloudAlpha()
    {
      float range = CameraSizeRange.y - CameraSizeRange.x;
      // Progress is 0 when the camera size is at or above CameraSizeRange.y and 1 at or below
      // CameraSizeRange.x. Zooming in therefore moves alpha toward CloudsMaxAlpha. For example,
      // with a range of (5, 15) and a size of 10, progress is 0.5.
      float progress = Mathf.Clamp(CameraSizeRange.y - Camera.main.orthographicSize, 0f, range) / range;
      float alpha = Mathf.Lerp(CloudsMinAlpha, CloudsMaxAlpha, progress);

      Color32[] cloudColors = meshCloud.colors32;
      for (int i = 0; i < cloudColors.Length; i++)
      {
        Color32 color = cloudColors[i];
        color.a = (byte)(alpha * 255f);
        cloudColors[i] = color;
      }
      meshCloud.colors32 = cloudColors;
    }
  }
}
