/*
 * Hands the configured URL to Application.OpenURL when OpenURL is invoked.
 */
using UnityEngine;

public class ClickForOpenURL : MonoBehaviour {

	public string URL = "http://maker.example/";

	public void OpenURL () {
		Application.OpenURL (URL);
	}

}
