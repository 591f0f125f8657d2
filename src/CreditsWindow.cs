/*
 * Back picks the main menu and starts a fade-out; once it completes, the window pops itself and
 * pushes the chosen screen on the same display.
 */
using UnityEngine;

public class CreditsWindow : Window
{
	private WindowID.ID oNextScreen;

	public void OnClick_Back()
	{
		Debug.Log("OnClick_NextWindow()");

		oNextScreen = WindowID.ID.MainMenu;

		m_SM.SetState(WindowState.STATE_FADEOUT);	
	}
	
	public void OnFadeOutComplete()
	{	
		PopSelf();
		
		if ( oNextScreen != WindowID.ID.None)
		{
			Singleton<WindowsManager>.Instance.PushWindow(oNextScreen, 0, null, "Windows", GetDisplayIndex());
		}
		else//null場合にLogOut
		{
			Debug.Log("MainMenuWindow : oNextScreen is null");
		}
	}
	
	public void OnFadeInComplete()
	{
		m_SM.SetState(WindowState.STATE_IDLE);
	}
}
