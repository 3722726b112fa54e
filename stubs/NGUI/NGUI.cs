// Replacement for the NGUI UI library (only what the game calls); own code, not NGUI's.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    public int activeHeight = 768;
    public GameObject scrptAtlas;
    public GameObject scrptFont;
    public GameObject scrptFont2;
}

public class UIPanel : MonoBehaviour { public bool widgetsAreStatic; }

public class UIWidget : MonoBehaviour { public Color color = Color.white; }

public class UILabel : UIWidget { public string text = ""; }

public class UISprite : UIWidget { public string spriteName; }

public class UIInput : MonoBehaviour { public string text = ""; }

public class UIAnchor : MonoBehaviour { public Camera uiCamera; }

public class UIButton : MonoBehaviour { }

public class UIAtlas : MonoBehaviour { public UIAtlas replacement; }

public class UIDragPanelContents : MonoBehaviour { public UIDraggablePanel draggablePanel; }

/// <summary>A click sends functionName, with the button object, to target (or the button itself).</summary>
public class UIButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;

    public void OnClick()
    {
        GameObject goTarget = target != null ? target : gameObject;
        goTarget.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}

/// <summary>A press plays audioClip through an AudioSource on the same object.</summary>
public class UIButtonSound : MonoBehaviour
{
    public AudioClip audioClip;
    public float volume = 1f;

    void OnPress(bool isPressed)
    {
        if (!isPressed || audioClip == null)
            return;
        AudioSource source = GetComponent<AudioSource>();
        if (source == null)
            source = gameObject.AddComponent<AudioSource>();
        source.PlayOneShot(audioClip, volume);
    }
}

/// <summary>Lays the active children out in one column, cellHeight apart, going down.</summary>
public class UIGrid : MonoBehaviour
{
    public float cellHeight = 40f;

    public void Reposition()
    {
        int iRow = 0;
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform trsfChild = transform.GetChild(i);
            if (trsfChild.gameObject.activeSelf)
                trsfChild.localPosition = new Vector3(0f, -iRow++ * cellHeight, 0f);
        }
    }
}

/// <summary>bounds: box around the active descendants in the panel's space, each a box at its
/// position sized by its scale (NGUI widgets carry their pixel size in localScale). Rotation is ignored.</summary>
public class UIDraggablePanel : MonoBehaviour
{
    public Bounds bounds
    {
        get
        {
            Vector3 vMin = Vector3.zero, vMax = Vector3.zero;
            bool bAny = false;
            Collect(transform, Vector3.zero, Vector3.one, ref vMin, ref vMax, ref bAny);
            return new Bounds((vMin + vMax) * 0.5f, vMax - vMin);
        }
    }

    static void Collect(Transform _trsf, Vector3 _vPos, Vector3 _vScale, ref Vector3 _vMin, ref Vector3 _vMax, ref bool _bAny)
    {
        for (int i = 0; i < _trsf.childCount; ++i)
        {
            Transform trsfChild = _trsf.GetChild(i);
            if (!trsfChild.gameObject.activeSelf)
                continue;
            Vector3 vPos = _vPos + Vector3.Scale(_vScale, trsfChild.localPosition);
            Vector3 vScale = Vector3.Scale(_vScale, trsfChild.localScale);
            Vector3 vHalf = new Vector3(Mathf.Abs(vScale.x), Mathf.Abs(vScale.y), Mathf.Abs(vScale.z)) * 0.5f;
            _vMin = _bAny ? Vector3.Min(_vMin, vPos - vHalf) : vPos - vHalf;
            _vMax = _bAny ? Vector3.Max(_vMax, vPos + vHalf) : vPos + vHalf;
            _bAny = true;
            Collect(trsfChild, vPos, vScale, ref _vMin, ref _vMax, ref _bAny);
        }
    }
}

/// <summary>Setting a different selection sends functionName with it to eventReceiver (or this object).</summary>
public class UIPopupList : MonoBehaviour
{
    public List<string> items = new List<string>();
    public GameObject eventReceiver;
    public string functionName = "OnSelectionChange";
    string sSelection;

    public string selection
    {
        get { return sSelection; }
        set
        {
            if (sSelection == value)
                return;
            sSelection = value;
            GameObject goReceiver = eventReceiver != null ? eventReceiver : gameObject;
            goReceiver.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
        }
    }
}

public static class NGUITools
{
    public static void SetActive(GameObject go, bool state) { go.SetActiveRecursively(state); }

    public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }
}

/// <summary>Base for behaviours that need the real (unscaled) frame time.</summary>
public class IgnoreTimeScale : MonoBehaviour
{
    float fLastTime;
    bool bTimed;

    /// <summary>Real seconds since the previous call (0 on the first call, never negative).</summary>
    protected float UpdateRealTimeDelta()
    {
        float fNow = Time.realtimeSinceStartup;
        float fDelta = bTimed ? Mathf.Max(0f, fNow - fLastTime) : 0f;
        fLastTime = fNow;
        bTimed = true;
        return fDelta;
    }
}
