// Stands in for NGUI 3.x (global namespace): widgets hold their plain values, nothing is drawn, tweens end at once, no input event fires.
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();

    public readonly Callback callback;

    public EventDelegate(Callback call) { callback = call; }
}

public static class NGUITools
{
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = UnityEngine.Object.Instantiate(prefab);
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
        return go;
    }

    public static int AdjustDepth(GameObject go, int adjustment)
    {
        foreach (UIPanel panel in go.GetComponentsInChildren<UIPanel>(true)) panel.depth += adjustment;
        foreach (UIWidget widget in go.GetComponentsInChildren<UIWidget>(true)) widget.depth += adjustment;
        // Adjusts both panels and widgets and always returns 1. NGUI adjusts panels if there are
        // any and returns 1, otherwise adjusts widgets and returns 2, and returns 0 when it finds
        // neither.
        return 1;
    }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null) return comp;
        }
        return null;
    }
}

public static class NGUIMath
{
    public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, bool considerInactive)
    {
        // Returns zero-size bounds at the content's position, whereas NGUI's bounds enclose the
        // corners of every widget under the content.
        return new Bounds(relativeTo.InverseTransformPoint(content.position), Vector3.zero);
    }
}

public abstract class UIRect : MonoBehaviour { }

public class UIWidget : UIRect
{
    public Color color = Color.white;
    public int width = 100;
    public int height = 100;
    public int depth;

    public UIPanel panel { get { return NGUITools.FindInParents<UIPanel>(gameObject); } }

    public virtual void MakePixelPerfect() { }
    public void MarkAsChanged() { }
}

public abstract class UIBasicSprite : UIWidget
{
    public float fillAmount = 1f;
    public virtual Texture mainTexture { get; set; }
    public virtual Material material { get; set; }
}

public class UISprite : UIBasicSprite
{
    public UIAtlas atlas;
    public string spriteName;
}

public class UITexture : UIBasicSprite
{
    public override void MakePixelPerfect()
    {
        if (mainTexture == null) return;
        width = mainTexture.width;
        height = mainTexture.height;
    }
}

public class UILabel : UIWidget
{
    public string text = "";
    public UIFont bitmapFont;
}

public class UIPanel : UIRect
{
    public int depth;
    public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
    public Vector4 finalClipRegion;

    public void Refresh() { }
}

public class UIDrawCall : MonoBehaviour
{
    public enum Clipping { None, TextureMask, SoftClip, ConstrainButDontClip }
}

public class UIAtlas : MonoBehaviour
{
    public Material spriteMaterial;
    public List<UISpriteData> spriteList = new List<UISpriteData>();

    public UISpriteData GetSprite(string name) { return spriteList.Find(s => s.name == name); }
}

public class UISpriteData
{
    public string name;
    public int x, y, width, height;
}

public class UIFont : MonoBehaviour
{
    public UIAtlas atlas;
    public string spriteName;
    public bool isDynamic;
}

public class UIWidgetContainer : MonoBehaviour { }

public class UIButtonColor : UIWidgetContainer { }

public class UIButton : UIButtonColor
{
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();
    public string normalSprite;
    public string hoverSprite;
    public string pressedSprite;
    public string disabledSprite;
}

public class UIToggle : UIWidgetContainer
{
    public static UIToggle current;

    public bool value;
}

public class UIProgressBar : UIWidgetContainer
{
    public float value;
}

public class UIInput : MonoBehaviour
{
    public delegate char OnValidate(string text, int charIndex, char addedChar);

    public static UIInput current;

    public UILabel label;
    public OnValidate onValidate;
    public string value = "";
}

public abstract class UITweener : MonoBehaviour
{
    public AnimationCurve animationCurve;

    public void Play(bool forward) { }
    public void PlayForward() { }
    public void PlayReverse() { }
    public void ResetToBeginning() { }
    public void Sample(float factor, bool isFinished) { }
}

public class TweenScale : UITweener
{
    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale comp = go.GetComponent<TweenScale>() ?? go.AddComponent<TweenScale>();
        go.transform.localScale = scale;
        return comp;
    }
}

public class UIScrollView : MonoBehaviour
{
    public UIPanel panel { get { return GetComponent<UIPanel>(); } }

    /// <summary>
    /// Only moves the transform, whereas NGUI also shifts the panel's clip offset by the opposite
    /// amount and updates the scroll bars.
    /// </summary>
    public void MoveRelative(Vector3 relative) { transform.localPosition += relative; }
    public void ResetPosition() { }
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;
}

public class UIRoot : MonoBehaviour { }

public class UIDragDropItem : MonoBehaviour
{
    protected UIRoot mRoot;
    protected virtual void OnDragDropStart() { mRoot = NGUITools.FindInParents<UIRoot>(gameObject); }
    protected virtual void OnDragDropMove(Vector3 delta) { }
    protected virtual void OnDragDropRelease(GameObject surface) { }
}

public class UICamera : MonoBehaviour
{
    public Camera cachedCamera { get { return GetComponent<Camera>(); } }

    /// <summary>
    /// Always reports no hit and leaves hit as a default value, whereas NGUI casts the ray through
    /// its UI cameras.
    /// </summary>
    public static bool Raycast(Vector3 inPos, out RaycastHit hit)
    {
        hit = new RaycastHit();
        return false;
    }
}

public class SpringPanel : MonoBehaviour { }
