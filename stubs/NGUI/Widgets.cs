// Stand-in for the NGUI library's widgets and helpers, written from the game's callers.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int width = 100, height = 100, depth;
    /// <summary>
    /// Nothing draws in this stub; in NGUI, setting alpha or color also marks the widget as changed
    /// so that its panel redraws it.
    /// </summary>
    public float alpha { get { return color.a; } set { color.a = value; } }
}

public class UIBasicSprite : UIWidget
{
    public enum Type { Simple, Sliced, Tiled, Filled, Advanced }
    public Type type;
    public float fillAmount = 1f;
}

public class UISprite : UIBasicSprite
{
    public string spriteName = "";
}

public class UITexture : UIBasicSprite
{
    public Texture mainTexture;
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UIPanel : MonoBehaviour
{
    public float alpha = 1f;
    public int depth, sortingOrder;
}

public class UIInput : MonoBehaviour
{
    public string value = "";
}

// Lays out its active children once after being enabled, then disables itself.
public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }
    public Arrangement arrangement;
    public float cellWidth = 200f, cellHeight = 200f;

    void Update()
    {
        Reposition();
        enabled = false;
    }

    public void Reposition()
    {
        int n = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (!t.gameObject.activeSelf) continue;
            float z = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal ? new Vector3(n * cellWidth, 0f, z) : new Vector3(0f, -n * cellHeight, z);
            n++;
        }
    }
}

public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);
    public OnCenterCallback onCenter;
    public GameObject centeredObject { get; private set; }

    public void CenterOn(Transform target)
    {
        // NGUI also springs the scroll view so that the target moves to the centre; this stub only
        // records the target and calls back.
        centeredObject = target.gameObject;
        if (onCenter != null) onCenter(centeredObject);
    }
}

// Receives the OnPress(bool) and OnClick messages of a tap.
public class UIEventTrigger : MonoBehaviour
{
    public List<EventDelegate> onPress = new List<EventDelegate>();
    public List<EventDelegate> onRelease = new List<EventDelegate>();
    public List<EventDelegate> onClick = new List<EventDelegate>();

    public void OnPress(bool pressed) { EventDelegate.Execute(pressed ? onPress : onRelease); }
    public void OnClick() { EventDelegate.Execute(onClick); }
}

public static class NGUITools
{
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab);
        go.name = prefab.name;
        if (parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
            SetChildLayer(t, parent.layer);
        }
        return go;
    }

    // The first enabled camera on an active object whose culling mask holds the layer.
    public static Camera FindCameraForLayer(int layer)
    {
        int mask = 1 << layer;
        foreach (Camera c in Camera.allCameras)
            if ((c.cullingMask & mask) != 0) return c;
        return null;
    }

    public static void SetChildLayer(Transform t, int layer)
    {
        for (int i = 0; i < t.childCount; i++)
        {
            Transform c = t.GetChild(i);
            c.gameObject.layer = layer;
            SetChildLayer(c, layer);
        }
    }

    public static int RandomRange(int min, int max)
    {
        // Max is inclusive, as in NGUI; here a min above max gives min.
        return min >= max ? min : Random.Range(min, max + 1);
    }
}
