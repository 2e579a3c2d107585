using UnityEngine;

/// <summary>
/// Shows and hides its own window object.
/// </summary>
public class ToggleWindow : MonoBehaviour {

	public void openWindow () {
		gameObject.SetActive (true);
	}

	public void closeWindow () {
		gameObject.SetActive (false);
	}

}
