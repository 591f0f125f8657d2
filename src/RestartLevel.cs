using UnityEngine;

/// <summary>
/// Plays ProgressionManager.m_CurrentLevel again in Gameplay.
/// </summary>
public class RestartLevel : Window
{
    protected override void Start()
    {
        base.Start();

        PopSelf();
        Application.LoadLevelAsync("Gameplay");
    }
}
