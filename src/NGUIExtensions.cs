using System;
using UnityEngine;

namespace Common.Port.NGUI { }

/// <summary>
/// Grid that lays out its active children in sibling order, MaxPerLine to a line (0: one line).
/// </summary>
public class UIRepositionGrid : MonoBehaviour
{
    public float CellWidth = 100f;

    public float CellHeight = 100f;

    public int MaxPerLine;

    public void Reposition(Action onRepositioned = null)
    {
        int index = 0;
        foreach (Transform child in this.transform)
        {
            if (!child.gameObject.activeSelf) continue;
            int line = 0 < this.MaxPerLine ? index / this.MaxPerLine : 0;
            int column = 0 < this.MaxPerLine ? index % this.MaxPerLine : index;
            child.localPosition = new Vector3(column * this.CellWidth, -line * this.CellHeight, child.localPosition.z);
            index++;
        }
        if (null != onRepositioned) onRepositioned();
    }

    /// <summary>
    /// Children are taken out of the grid at once, so a following Reposition no longer sees them.
    /// </summary>
    public void DestroyChildren()
    {
        foreach (Transform child in this.transform)
        {
            child.parent = null;
            Destroy(child.gameObject);
        }
    }
}

/// <summary>
/// Prefabs of a grid's items, each under the tag at the same index.
/// </summary>
public class UIPrefab : MonoBehaviour
{
    public GameObject[] Prefabs = new GameObject[0];

    public string[] Tags = new string[0];

    public GameObject GetPrefab(string tag)
    {
        int index = Array.IndexOf(this.Tags, tag);
        return 0 <= index && index < this.Prefabs.Length ? this.Prefabs[index] : null;
    }
}

/// <summary>
/// Texture sized like its reference sprite, or, without one, like its texture.
/// </summary>
public class UIAdvancedTexture : UITexture
{
    public UISprite ReferenceSprite;

    public override void MakePixelPerfect()
    {
        if (null == this.ReferenceSprite)
        {
            base.MakePixelPerfect();
            return;
        }
        this.width = this.ReferenceSprite.width;
        this.height = this.ReferenceSprite.height;
    }
}

/// <summary>
/// Sprite that shows one of several sprite names.
/// </summary>
public class UIMultiSprite : UISprite
{
    public string[] Sprites = new string[0];

    public void SetSpriteIndex(int index)
    {
        this.spriteName = this.Sprites[index];
    }
}

/// <summary>
/// Names the atlas and sprite a UISprite gets when its layout is built (UnityUIBuilder).
/// </summary>
public class UISpriteDescription : MonoBehaviour
{
    public string AtlasName;

    public string SpriteName;
}

/// <summary>
/// Names the atlas and sprite a bitmap UIFont gets when its layout is built (UnityUIBuilder).
/// </summary>
public class UIFontDescription : MonoBehaviour
{
    public string AtlasName;

    public string SpriteName;
}

/// <summary>
/// Marks a widget that keeps its own place on screen instead of being put into a grid.
/// </summary>
public class UIAdvancedAnchor : MonoBehaviour
{
}
