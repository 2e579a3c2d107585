/*
 * Runs the scene from a console: Main builds it, a background thread queues each line read from
 * standard input, and the main loop steps one engine frame about every 33 ms and hands at most one
 * queued line per frame to Run. Run turns the first word into clicks, typing or submits on scene
 * objects found by name, and Show prints the state of every active object. The loop runs until
 * Application.isQuitting is set.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// The engine's part: runs the frames of the scene and turns each typed line into one UI action.
/// </summary>
public static class Program {

	public static void Main (string[] args) {

		if (args.Length > 0) {
			// The data folder is set before the scene is built, so the scripts' Start, which runs
			// on the first Engine.Step, loads and saves there; the setter also creates the folder.
			Application.persistentDataPath = args[0];
		}
		Scene.Build ();

		ConcurrentQueue<string> lines = new ConcurrentQueue<string> ();
		// Console.ReadLine blocks, so reading runs on its own thread and frames keep running while
		// no line has been typed; the concurrent queue is the only state the two threads share.
		Thread input = new Thread (() => {
			string line;
			while ((line = Console.ReadLine ()) != null) {
				lines.Enqueue (line);
			}
			// When input ends, "quit" is queued so that the program still clicks Quit rather than
			// waiting forever.
			lines.Enqueue ("quit");
		});
		// A background thread does not keep the process alive once the main loop ends while
		// ReadLine is still blocked.
		input.IsBackground = true;
		input.Start ();

		while (!Application.isQuitting) {
			Engine.Step ();
			if (lines.TryDequeue (out string line)) {
				try {
					// A command with too few words, such as "slot" alone, throws on words[1]; the
					// exception is logged and the loop goes on.
					Run (line);
				}
				catch (Exception e) {
					Debug.Log (e);
				}
			}
			Thread.Sleep (33);
		}

	}

	static void Run (string line) {

		string[] words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) {
			return;
		}
		switch (words[0]) {
			// The command word is cut from the trimmed line rather than rejoined from words, so
			// inner spaces stay: "text  a  b" submits "a  b".
			case "text": Scene.Submit ("Caption Input", line.Trim ().Substring (4).Trim ()); break;
			case "slot": Scene.Click ("Slot " + words[1]); break;
			// The x field is only typed and the y field is submitted, because the submit handler
			// reads both fields, so both must hold their new text by then.
			case "size": Scene.Type ("InputField (x) G", words[1]); Scene.Submit ("InputField (y) G", words[2]); break;
			case "host": Scene.Type ("Port", words[1]); Scene.Click ("Start Hosting"); break;
			case "stop": Scene.Click ("Stop Hosting"); break;
			case "connect": Scene.Type ("IP Address", words[1]); Scene.Type ("Port", words[2]); Scene.Click ("Connect"); break;
			case "local": Scene.Click ("Connect Local"); break;
			case "disconnect": Scene.Click ("Disconnect"); break;
			case "kick": Scene.Click ("Disconnect All Clients"); break;
			case "url": Scene.Click ("Open URL"); break;
			case "quit": Scene.Click ("Quit"); break;
			case "show": Show (); break;
			default: Console.WriteLine ("Unknown command: " + words[0]); break;
		}

	}

	/// <summary>
	/// Prints each active object's name and what it shows.
	/// </summary>
	static void Show () {

		foreach (GameObject o in Engine.Objects) {
			if (!o.activeSelf) {
				continue;
			}
			string line = o.name + ":";
			Text text = o.GetComponent<Text> ();
			if (text != null) {
				line += " text \"" + text.text + "\" font size " + text.fontSize + " colour " + text.color;
			}
			InputField field = o.GetComponent<InputField> ();
			if (field != null) {
				line += " field \"" + field.text + "\"";
			}
			Image image = o.GetComponent<Image> ();
			if (image != null) {
				line += " colour " + image.color;
			}
			Button button = o.GetComponent<Button> ();
			if (button != null) {
				line += " interactable " + button.interactable;
			}
			NicerOutline outline = o.GetComponent<NicerOutline> ();
			if (outline != null) {
				line += " border " + outline.effectDistance + " " + outline.effectColor;
			}
			RectTransform rect = o.GetComponent<RectTransform> ();
			Console.WriteLine (line + " size " + rect.sizeDelta + " position " + rect.localPosition);
		}

	}

}
