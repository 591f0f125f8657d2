using UnityEngine;

/// <summary>
/// Gameplay manager. Is instantiated during the Gameplay scene.
/// \ingroup Scene
/// </summary>
public class GameplayManager : Singleton<GameplayManager>
{
	public bool m_win;

	public Camera m_GameCamera;
	/// <summary>
	/// Music mood changes only when the count crosses zero, and going back to zero is ignored while
	/// paused. The stored value is clamped, so 1 then -1 stores 0 without a mood change, because -1
	/// is not 0.
	/// </summary>
	public int SpottedByEnemies 
	{
		get {return m_SpottedByEnemies;}
		set 
		{
			int i_CurrentSpot = m_SpottedByEnemies;
			int i_NextSpot = value;

			if(i_CurrentSpot == 0 && i_NextSpot > 0)
			{
				ChangeMusicMood(true);
			}
			else if(i_CurrentSpot > 0 && i_NextSpot == 0 && !m_IsGamePaused)
			{
				ChangeMusicMood(false);
			}
			m_SpottedByEnemies = i_NextSpot;
			m_SpottedByEnemies = Mathf.Clamp(m_SpottedByEnemies, 0, int.MaxValue);
			Debug.Log("Spotted by " + m_SpottedByEnemies + " enemies");
		}
	}

	int m_SpottedByEnemies;
	/// <summary>
	/// Gives info about the tournament.
	/// </summary>
	/// True if we are in tournament, else false.
	public bool IsTournament
	{
		get { return m_IsTournament; }
	}
	/// True if the game has started, false if the game is finished.
	public bool IsGameStarted
	{
		get { return m_IsGameStarted; }
	}
	/// True if the game is paused, else false.
	public bool IsGamePaused
	{
		get { return m_IsGamePaused; }
		set {m_IsGamePaused = value; }
	}
	
	bool m_IsTournament;
	
	bool m_IsGameStarted;
	
	bool m_IsGamePaused;

	HudWindow oHud;


	/// <summary>
	/// Looked up once and cached. A null lookup is retried on the next access.
	/// </summary>
	public HudWindow Hud
	{
		get
		{
			if(oHud != null)
				return oHud;
			
			oHud = WindowsManager.Instance.GetWindow(WindowID.ID.Hud) as HudWindow;
			return oHud;
		}
	}

	float oMusicTime = 0;

	float m_LastTimeSpot;
	bool m_CombatMusic;

	public override void Awake()
	{
		
		// A static on Singleton<GameplayManager>, so it affects only this closed generic type, not
		// other singletons.
		Singleton<GameplayManager>.m_DontDestroyOnLoad = false;

		base.Awake();
		m_IsTournament = false;
		
	}

	// Use this for initialization
	void Start()
	{
		m_IsGameStarted = true;
		
		// m_IsTournament is always false after Awake, so ambience and roam music always start
		// here.
		if(!m_IsTournament)
        {
            FabricManager.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.mi_pmk_ambiance);
            FabricManager.Instance.PlayMusic(FabricManagerID.SoundEvent.mus_pmk_roam, false);
        }

		IntroScreen();
	}

	public void ChangeMusicMood(bool i_IsSpotted)
	{
	}

	/// <summary>
	/// Terminates the game and shows the result popup depending on whether the player won or not.
	/// </summary>
	/// <param name="bWin">If set to <c>true</c> b win.</param>
	public void doEndGame(bool bWin)
	{
		m_IsGameStarted = false;

		m_win = bWin;

		// Input is switched off before the popup opens, so no touch reaches the level behind it.
		InputManager.Instance.DetectionEnable = false;
		
		WindowsManager.Instance.PushWindow(WindowID.ID.ResultPopup, 0, null, "Popups", 0);
	}

	
	
	
	// Background
	void IntroScreen()
	{
		WindowsManager.Instance.PushWindow(WindowID.ID.Hud, 0, WindowStateChange, "Windows", 0);
		BackgroundWindow bg = WindowsManager.Instance.GetWindow(WindowID.ID.MainBackground) as BackgroundWindow;
		if(bg != null)
			bg.FadeOut();
		
	}
	
	public void OutroScreen(WindowID.ID _NextScreen)
	{
		Debug.Log("OutroScreen");
		
		(WindowsManager.Instance.GetWindow(WindowID.ID.Hud) as HudWindow).OnFadeOutComplete();
		
		BackgroundWindow bg = WindowsManager.Instance.GetWindow(WindowID.ID.MainBackground) as BackgroundWindow;
		if(bg != null)
			bg.FadeIn(_NextScreen);
	}

	/// <summary>
	/// Hud regaining focus resumes time and input. Losing focus pauses both, unless the ResultPopup
	/// is open, so the end-of-level popup does not freeze time.
	/// </summary>
	void WindowStateChange(WindowsManager.WindowEvent _event, WindowID.ID _ID, int m_Int, GameObject _gameObject)
	{
		Debug.Log("_event : "+ _event + " / _ID : " + _ID +" /// m_Int : "+ m_Int + " / _gameObject" + _gameObject);
		switch (_event)
		{
		    case WindowsManager.WindowEvent.WindowOnFocus:
			    Time.timeScale = 1;


			    if(InputManager.Instance)
                {
				    InputManager.Instance.DetectionEnable = true;
			    }

			    if(GameplayManager.Instance)
                {
				    GameplayManager.Instance.IsGamePaused = false;
			    }
			    break;

		    case WindowsManager.WindowEvent.WindowLostFocus:
			
			    ResultPopup popup = WindowsManager.Instance.GetWindow(WindowID.ID.ResultPopup) as ResultPopup;
			    if(popup == null)
			    {
				    // A timeScale of 0 stops scaled time and physics until focus returns.
				    Time.timeScale = 0;

				    if(GameplayManager.Instance)
                    {
					    GameplayManager.Instance.IsGamePaused = true;
				    }
				    if(InputManager.Instance)
                    {
					    InputManager.Instance.DetectionEnable = false;
				    }
			    }
			    break;
		}
	}
}
