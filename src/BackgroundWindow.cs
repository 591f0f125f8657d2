/*
 * Keeps a full-screen background window alive across scene loads and fades it over the other
 * windows. FadeIn stores the next screen and starts the fade-in tween. OnFadeInComplete then loads
 * the navigation scene asynchronously and pushes that stored window, so FadeIn must come before
 * it.
 */
using UnityEngine;

public class BackgroundWindow : Window
{
    WindowID.ID oNextScreen = WindowID.ID.None;

    private TweenAlpha oFadeIn;
    private TweenAlpha oFadeOut;
    public GameObject oSparkFX;

    protected override void Awake()
    {
        base.Awake();

        // The window survives the LoadLevelAsync call in OnFadeInComplete, so the fade is not torn
        // down by the scene change.
        DontDestroyOnLoad(gameObject);

        TweenAlpha[] _TweenAlpha = GetComponents<TweenAlpha>();
        foreach (TweenAlpha _iterTweenAlpha in _TweenAlpha)
        {
            // Tweens are picked by tweenGroup, and any tween matching neither event ID is ignored.
            // If none matches, the field stays null.
            if (_iterTweenAlpha.tweenGroup == (int)EVENT_ID.MSG_FADE_OUT)
            {
                oFadeOut = _iterTweenAlpha; 

                continue;
            }
            else if (_iterTweenAlpha.tweenGroup == (int)EVENT_ID.MSG_FADE_IN)
            {
                oFadeIn = _iterTweenAlpha; 
                continue;
            }
        }
        oSparkFX.SetActive(true);
    }

    public void FadeOut()
    {
        // Bringing the background to the front lets the fade cover whatever window is showing.
        Singleton<WindowsManager>.Instance.PushToFront(WindowID.ID.MainBackground, GetDisplayIndex());

        oFadeOut.Reset();
        oFadeOut.enabled = true;
    }

    public void FadeIn(WindowID.ID _NextScreen)
    {
        oNextScreen = _NextScreen;

        Singleton<WindowsManager>.Instance.PushToFront(WindowID.ID.MainBackground, GetDisplayIndex());

        oFadeIn.Reset();
        oFadeIn.enabled = true;
    }

    public void OnFadeOutComplete()
    {
        Debug.Log("FadeOutComplete");
        oSparkFX.SetActive(false);
    }

    public void OnFadeInComplete()
    {
        Debug.Log("FadeInComplete : " + oNextScreen);

        Application.LoadLevelAsync("Navigation");

        Singleton<WindowsManager>.Instance.PushWindow(oNextScreen, 0, null, "Windows", GetDisplayIndex());
        
        oSparkFX.SetActive(true);
    }
}
