using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the caption and its style, fills them from the selected preset slot, and hands them to
/// the caption and, as a client, to the host.
/// </summary>
public class TextInput : MonoBehaviour {

	public GameObject TextPrefab;
	public GameObject TextInputField;
	public GameObject GreenScreen;

	public string UserText;
	public float CurrentUserSelectedText;

	public float UserSize_Net;
	public Color32 TextColor_Net;
	public Color32 TextColor_Shadow_Net;
	public float TextColor_Shadow_Size_Net;
	public Color32 TextColor_Border_Net;
	public float TextColor_Border_Size_Net;

	void Start () {

		HotKeyConfigs.Load ();
		CopyTextToExternalFile.Load ();

		UserText = CopyTextToExternalFile.Text;
		TextInputField.GetComponent<InputField> ().text = UserText;

		loadSelectedStyle ();
		updateText ();

	}

	/// <summary>
	/// Called by the slot buttons with their ID.
	/// </summary>
	public void SelectText (float ID) {

		CurrentUserSelectedText = ID;

		UserText = HotKeyConfigs.UserText_TEXTPREF[(int)ID];
		TextInputField.GetComponent<InputField> ().text = UserText;

		loadSelectedStyle ();
		updateText ();

	}

	/// <summary>
	/// Called when the caption field is submitted: stores the text in the selected slot.
	/// </summary>
	public void SubmitText () {

		UserText = TextInputField.GetComponent<InputField> ().text;
		HotKeyConfigs.UserText_TEXTPREF[(int)CurrentUserSelectedText] = UserText;
		HotKeyConfigs.Save ();

		updateText ();

		NetworkingScript networking = this.GetComponent<NetworkingScript> ();
		if (networking.isClient) {
			networking.SendString (UserText, UserSize_Net, TextColor_Net, TextColor_Shadow_Net, TextColor_Shadow_Size_Net, TextColor_Border_Net, TextColor_Border_Size_Net);
		}

	}

	/// <summary>
	/// Called when a green-screen size field is submitted.
	/// </summary>
	public void SubmitGreenScreenSize () {

		Vector2 size = new Vector2 (float.Parse (GameObject.Find ("InputField (x) G").GetComponent<InputField> ().text), float.Parse (GameObject.Find ("InputField (y) G").GetComponent<InputField> ().text));
		GreenScreen.GetComponent<RectTransform> ().sizeDelta = size;

		NetworkingScript networking = this.GetComponent<NetworkingScript> ();
		if (networking.isClient) {
			networking.SendGreenScreenSizeVector2 (size);
		}

	}

	public void updateText () {

		PrefabTextScripts prefab = TextPrefab.GetComponent<PrefabTextScripts> ();

		prefab.UserText = UserText;
		prefab.UserSize = UserSize_Net;
		prefab.TextColor = TextColor_Net;
		prefab.TextColor_Shadow = TextColor_Shadow_Net;
		prefab.TextColor_Shadow_Size = TextColor_Shadow_Size_Net;
		prefab.TextColor_Border = TextColor_Border_Net;
		prefab.TextColor_Border_Size = TextColor_Border_Size_Net;

		prefab.updateText (UserText);

	}

	void loadSelectedStyle () {

		int slot = (int)CurrentUserSelectedText;

		UserSize_Net = HotKeyConfigs.UserTextSize_TEXTPREF[slot];
		TextColor_Net = HotKeyConfigs.TextColor_TEXTPREF[slot];
		TextColor_Shadow_Net = HotKeyConfigs.TextColor_Shadow_TEXTPREF[slot];
		TextColor_Shadow_Size_Net = HotKeyConfigs.TextColor_Shadow_Distance_TEXTPREF[slot];
		TextColor_Border_Net = HotKeyConfigs.TextColor_Border_TEXTPREF[slot];
		TextColor_Border_Size_Net = HotKeyConfigs.TextColor_Border_Size_TEXTPREF[slot];

	}

}
