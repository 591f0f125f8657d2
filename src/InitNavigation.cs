using UnityEngine;

public class InitNavigation : MonoBehaviour {


	// Use this for initialization
	void Start () {
		// The scene must be in Build Settings; it activates automatically once loaded.
		Application.LoadLevelAsync("Navigation");
	}
}
