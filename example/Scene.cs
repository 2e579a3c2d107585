/*
 * Builds a fresh scene in code and lets callers drive it by object name. Build wires TextInput,
 * NetworkingScript and the other scripts to fields, buttons, labels and windows made by the small
 * helpers. No script runs during Build; their Start runs on the next Engine.Step. Click, Type and
 * Submit find an active object by name and raise what the UI would, so a name that is missing or
 * belongs to a hidden object throws a NullReferenceException.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// Builds the scene in code, as a scene file would: the objects, their components and the fields
/// the scene sets, and turns clicks and typing into the UI's events.
/// </summary>
public static class Scene {

	public static void Build () {

		// Clearing the objects and shutting the network lets Build run again, as each test does,
		// without old objects being found by name or old connections staying open.
		Engine.Reset ();

		// TextInput and NetworkingScript share this object because TextInput finds
		// NetworkingScript through its own GetComponent when it decides whether to send.
		GameObject controller = new GameObject ("Text Input Controller");
		TextInput textInput = controller.AddComponent<TextInput> ();
		NetworkingScript networking = controller.AddComponent<NetworkingScript> ();

		GameObject greenScreen = new GameObject ("Green Screen");
		greenScreen.GetComponent<RectTransform> ().sizeDelta = new Vector2 (1280, 720);

		GameObject caption = new GameObject ("Caption");
		PrefabTextScripts prefab = caption.AddComponent<PrefabTextScripts> ();
		prefab.Main = new GameObject ("Main");
		prefab.Main.AddComponent<Text> ();
		prefab.Main.AddComponent<NicerOutline> ();
		prefab.Shadow_Object = new GameObject ("Shadow");
		prefab.Shadow_Object.AddComponent<Text> ();
		prefab.GreenScreen = greenScreen;

		textInput.TextPrefab = caption;
		textInput.GreenScreen = greenScreen;
		textInput.TextInputField = Field ("Caption Input", "", text => textInput.SubmitText ());
		// Both size fields call the same method, which looks the two fields up by these exact
		// names, so renaming one here breaks the resize.
		Field ("InputField (x) G", "1280", text => textInput.SubmitGreenScreenSize ());
		Field ("InputField (y) G", "720", text => textInput.SubmitGreenScreenSize ());

		networking.StartHosting_Button = Button ("Start Hosting", networking.StartHosting);
		networking.StopHosting_Button = Button ("Stop Hosting", networking.StopHosting);
		networking.Connect_Button = Button ("Connect", networking.ConnectToClient);
		networking.Disconnect_Button = Button ("Disconnect", networking.DisconnectFromServer);
		Button ("Connect Local", networking.ConnectToClientLocal);
		Button ("Disconnect All Clients", networking.DisconnectAllClients);
		// A field with no end-edit action can only be typed into; Submit on it just sets the text,
		// since the invoke is null-conditional.
		networking.IP_Address_Input = Field ("IP Address", "", null);
		networking.Port_Input = Field ("Port", "11200", null);
		networking.DisplayText_Status = Label ("Status", networking.ConnectionStatus);
		networking.DisplayText_GeneralMessage = Label ("Message", "");
		networking.DisplayText_Ping = Label ("Ping", "");
		networking.BottomWrap = Window ("Bottom Window");
		networking.BottomLWrap = Window ("Bottom Left Window");
		networking.BottomRWrap = Window ("Bottom Right Window");

		for (int i = 0; i < 10; i++) {
			// Each pass copies i into its own variable, so every lambda keeps its own slot number
			// instead of all sharing the loop's last value; slots 0 to 9 index the preset arrays.
			float ID = i;
			GameObject slot = Button ("Slot " + i, () => textInput.SelectText (ID));
			slot.AddComponent<TextGroupButtons> ().ID = ID;
		}

		Field ("Data Path", "", null).AddComponent<ShowPersistDataPath> ();
		GameObject url = Button ("Open URL", null);
		// The button is made with no action because the action is a method of a component that can
		// only be added once the object exists.
		url.GetComponent<Button> ().onClick = url.AddComponent<ClickForOpenURL> ().OpenURL;
		GameObject quit = Button ("Quit", null);
		quit.GetComponent<Button> ().onClick = quit.AddComponent<QuitProgram> ().QuitApplication;
		new GameObject ("Effects Manager").AddComponent<EffectsManager> ();

	}

	/// <summary>
	/// A click on a button that is not interactable does nothing, as in the engine.
	/// </summary>
	public static void Click (string name) {
		// A button that is not interactable still exists and is found; only its action is skipped.
		Button button = GameObject.Find (name).GetComponent<Button> ();
		if (button.interactable) {
			button.onClick ();
		}
	}

	public static void Type (string name, string text) {
		// Setting the text raises no end-edit, like typing without pressing Enter.
		GameObject.Find (name).GetComponent<InputField> ().text = text;
	}

	/// <summary>
	/// Types the text and ends the edit, as pressing Enter does.
	/// </summary>
	public static void Submit (string name, string text) {
		Type (name, text);
		GameObject.Find (name).GetComponent<InputField> ().onEndEdit?.Invoke (text);
	}

	static GameObject Field (string name, string text, Action<string> onEndEdit) {
		InputField field = new GameObject (name).AddComponent<InputField> ();
		field.text = text;
		field.onEndEdit = onEndEdit;
		return field.gameObject;
	}

	static GameObject Button (string name, Action onClick) {
		GameObject button = new GameObject (name);
		button.AddComponent<Image> ();
		button.AddComponent<Button> ().onClick = onClick;
		return button;
	}

	static GameObject Label (string name, string text) {
		GameObject label = new GameObject (name);
		label.AddComponent<Text> ().text = text;
		return label;
	}

	static GameObject Window (string name) {
		GameObject window = new GameObject (name);
		window.AddComponent<ToggleWindow> ();
		return window;
	}

}
