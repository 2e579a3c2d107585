/*
 * Tints this button green while its ID equals the TextInput controller's CurrentUserSelectedText
 * and red otherwise, checking every frame; the controller is found by name in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextGroupButtons : MonoBehaviour {

	public float ID;
	public GameObject TextInputController;
	public bool changed;

	void Start () {
		TextInputController = GameObject.Find ("Text Input Controller");
	}

	void Update () {
		
		if (ID == TextInputController.GetComponent<TextInput> ().CurrentUserSelectedText) {
			this.GetComponent<Image> ().color = new Color32 (108, 246, 108, 255);
			ChangeTextPref();
		}
			else {
			this.GetComponent<Image> ().color = new Color32 (246, 108, 108, 255);
		}
	}

	public void ChangeTextPref () {

	}

}
