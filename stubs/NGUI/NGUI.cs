// Stand-in for the NGUI menu library (NGUI is not here): widgets keep their values, a button
// press reaches its target's method, and TweenAlpha only keeps time (nothing is drawn).
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public int width = 100;
    public int height = 100;

    public UIPanel panel
    {
        get
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                UIPanel found = t.GetComponent<UIPanel>();
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
}

public class UISprite : UIWidget
{
    public string spriteName = string.Empty;
}

public class UISlider : MonoBehaviour
{
    public float value = 1f;
}

public class UIPanel : MonoBehaviour
{
}

public class UIButton : MonoBehaviour
{
    public bool isEnabled = true;
    public GameObject target;
    public string functionName = string.Empty;

    /// <summary>A touch on the button: its target gets the message only while the button is active and enabled.</summary>
    public bool Press()
    {
        if (!gameObject.activeInHierarchy || !isEnabled || target == null)
        {
            return false;
        }
        target.SendMessage(functionName, gameObject);
        return true;
    }
}

public class TweenAlpha : MonoBehaviour
{
    public int tweenGroup;
    public float duration = 0.5f;
    public GameObject eventReceiver;
    public string callWhenFinished = string.Empty;
    float m_Factor;

    public void Reset()
    {
        m_Factor = 0f;
    }

    void Update()
    {
        m_Factor += Time.unscaledDeltaTime / duration;
        if (m_Factor >= 1f)
        {
            enabled = false;
            if (eventReceiver != null && callWhenFinished != string.Empty)
            {
                eventReceiver.SendMessage(callWhenFinished);
            }
        }
    }
}
