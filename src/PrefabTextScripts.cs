/*
 * Renders one styled text layer sized to a green screen rect, with an optional shadow copy and an
 * outline. Each frame Update copies the green screen size to itself, Main and the shadow, then
 * calls updateText with the current UserText, which also saves that text through
 * CopyTextToExternalFile.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;
using UnityEngine.UI;

public class PrefabTextScripts : MonoBehaviour {

	public GameObject Main;
	public GameObject Shadow_Object;

	public float UserSize = 28;
	public string UserText = string.Empty;

	public Color32 TextColor = new Color32(255, 255, 255, 255);
	public Color32 TextColor_Shadow = new Color32(0, 0, 0, 255);
	public float TextColor_Shadow_Size = 3;
	public Color32 TextColor_Border = new Color32(0, 0, 0, 255);
	public float TextColor_Border_Size = 3;

	public GameObject GreenScreen;

	void Start () {

		Debug.Log (Application.persistentDataPath);

	}

	void Update () {

		this.GetComponent<RectTransform> ().sizeDelta = GreenScreen.GetComponent<RectTransform> ().sizeDelta;
		Main.GetComponent<RectTransform> ().sizeDelta = GreenScreen.GetComponent<RectTransform> ().sizeDelta;
		if(Shadow_Object != null) {
			Shadow_Object.GetComponent<RectTransform> ().sizeDelta = GreenScreen.GetComponent<RectTransform> ().sizeDelta;
		}

		updateText (UserText);

	}

	public void updateText(string UserText) {

		CopyTextToExternalFile.Text = UserText;
		CopyTextToExternalFile.Save();

		// The size is truncated to an int, so 28.9 becomes font size 28.
		Main.GetComponent<Text>().fontSize = (int)(UserSize);
		Main.GetComponent<Text>().text = UserText;
		Main.GetComponent<Text> ().color = TextColor;

		if(Shadow_Object != null) {

			Shadow_Object.GetComponent<Text>().fontSize = (int)(UserSize);
			Shadow_Object.GetComponent<Text>().text = UserText;
			Shadow_Object.GetComponent<Text> ().color = TextColor_Shadow;

			// Main is placed at (s, -s) in its parent, for example (3, -3) for a shadow size of 3.
			Main.GetComponent<RectTransform>().localPosition = new Vector3(TextColor_Shadow_Size, -TextColor_Shadow_Size, 0);

		}

		// The outline offset uses the same (b, -b) pattern as the shadow.
		Main.GetComponent<NicerOutline> ().effectDistance = new Vector2(TextColor_Border_Size, -TextColor_Border_Size);
		Main.GetComponent<NicerOutline> ().effectColor = TextColor_Border;

	}

}
