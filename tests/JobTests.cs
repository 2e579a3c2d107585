/*
 * Tests drive the scene that Scene.Build makes, frame by frame, with Until waiting for results
 * that need the network, and start second copies of the program through Copy to act as real
 * clients over TCP. Fresh rebuilds the scene for each test and points the data folder at a new
 * temporary folder unless one is passed; tests that pass a folder back check what survives a
 * restart. HotKeyConfigs and CopyTextToExternalFile are static, so values a test sets before Fresh
 * are the ones the scripts' Start sees on Fresh's first frame, unless a saved file in the folder
 * replaces them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;

/// <summary>
/// One test a job, on the scene that example/Scene.cs builds, driven frame by frame. The engine
/// state is static, so the tests of this one class run one at a time, each on a fresh scene.
/// </summary>
public class JobTests {

	static string NewFolder () {
		return Directory.CreateTempSubdirectory ("captions").FullName;
	}

	/// <summary>
	/// The one frame runs every Start, so the presets and saved caption are loaded and the caption
	/// is drawn before the test looks.
	/// </summary>
	static NetworkingScript Fresh (string folder = null) {
		Application.persistentDataPath = folder ?? NewFolder ();
		Scene.Build ();
		Engine.Step ();
		return GameObject.Find ("Text Input Controller").GetComponent<NetworkingScript> ();
	}

	static T Get<T> (string name) where T : Component {
		return GameObject.Find (name).GetComponent<T> ();
	}

	static string Status () {
		return Get<Text> ("Status").text;
	}

	/// <summary>
	/// Runs frames until the condition holds, for ten seconds at most.
	/// </summary>
	static bool Until (Func<bool> condition) {
		// Ten seconds bounds a wait on a connection or another process; the 10 ms sleep gives
		// sockets and the other process time between frames.
		Stopwatch clock = Stopwatch.StartNew ();
		while (!condition ()) {
			if (clock.Elapsed.TotalSeconds > 10) {
				return false;
			}
			Engine.Step ();
			Thread.Sleep (10);
		}
		return true;
	}

	static int FreePort () {
		// Port 0 lets the system pick a free port, which is read back and released for the test to
		// use.
		TcpListener listener = new TcpListener (IPAddress.Loopback, 0);
		listener.Start ();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop ();
		return port;
	}

	static NetworkingScript Host (int port) {
		NetworkingScript networking = Fresh ();
		Get<InputField> ("Port").text = port.ToString ();
		Scene.Click ("Start Hosting");
		return networking;
	}

	/// <summary>
	/// A second copy of the program, started as the README says, with its own data folder.
	/// </summary>
	class Copy : IDisposable {

		Process process;
		StringBuilder output = new StringBuilder ();

		public Copy (string folder) {
			// The assembly holding Scene is the example program; the folder becomes its args[0],
			// so each copy keeps its own presets and caption.
			ProcessStartInfo start = new ProcessStartInfo ("dotnet", new[] { typeof (Scene).Assembly.Location, folder });
			start.RedirectStandardInput = true;
			start.RedirectStandardOutput = true;
			process = Process.Start (start);
			// Output lines arrive on another thread, so every access to the buffer takes the lock.
			process.OutputDataReceived += (sender, e) => { lock (output) output.AppendLine (e.Data); };
			process.BeginOutputReadLine ();
		}

		public void Type (string line) {
			process.StandardInput.WriteLine (line);
		}

		public bool Shows (string text) {
			lock (output) return output.ToString ().Contains (text);
		}

		public bool Exits () {
			return process.WaitForExit (10000);
		}

		/// <summary>
		/// A copy still running at the end, as after a failed assertion, is killed so no process
		/// outlives the test.
		/// </summary>
		public void Dispose () {
			if (!process.HasExited) {
				process.Kill ();
			}
		}

	}

	static Copy ConnectedClient (int port, string folder = null) {
		Copy client = new Copy (folder ?? NewFolder ());
		client.Type ("connect 127.0.0.1 " + port);
		Assert.True (Until (() => client.Shows ("Connected" + Environment.NewLine)));
		return client;
	}

	[Fact]
	public void CaptionShowsTypedTextInTheSlotStyleSizedToTheGreenScreenAndMirrorsIt () {
		// These slot 0 presets are set before Fresh; its new folder has no saved presets, so
		// loading leaves them, and slot 0 is the selected slot at start.
		HotKeyConfigs.UserTextSize_TEXTPREF[0] = 28.9f;
		HotKeyConfigs.TextColor_Shadow_Distance_TEXTPREF[0] = 3;
		HotKeyConfigs.TextColor_Border_Size_TEXTPREF[0] = 2;
		HotKeyConfigs.TextColor_TEXTPREF[0] = new Color32 (1, 2, 3, 255);
		HotKeyConfigs.TextColor_Shadow_TEXTPREF[0] = new Color32 (4, 5, 6, 255);
		HotKeyConfigs.TextColor_Border_TEXTPREF[0] = new Color32 (7, 8, 9, 255);
		Fresh ();
		Scene.Submit ("Caption Input", "Hello");
		Scene.Type ("InputField (x) G", "800");
		Scene.Submit ("InputField (y) G", "600");
		Engine.Step ();

		Text main = Get<Text> ("Main");
		Text shadow = Get<Text> ("Shadow");
		// A preset size of 28.9 is expected to show as font size 28.
		Assert.Equal (("Hello", 28, new Color32 (1, 2, 3, 255)), (main.text, main.fontSize, main.color));
		Assert.Equal (("Hello", 28, new Color32 (4, 5, 6, 255)), (shadow.text, shadow.fontSize, shadow.color));
		// A shadow distance of 3 is expected as a Main offset of (3, -3, 0), and a border size of
		// 2 as an outline distance of (2, -2).
		Assert.Equal (new Vector3 (3, -3, 0), Get<RectTransform> ("Main").localPosition);
		Assert.Equal (new Vector2 (2, -2), Get<NicerOutline> ("Main").effectDistance);
		Assert.Equal (new Color32 (7, 8, 9, 255), Get<NicerOutline> ("Main").effectColor);
		foreach (string name in new[] { "Caption", "Main", "Shadow" }) {
			Assert.Equal (new Vector2 (800, 600), Get<RectTransform> (name).sizeDelta);
		}
		// Submitting writes the caption to LiveText.txt in the data folder; clearing Text and
		// loading again shows it comes back from that file.
		Assert.Equal ("Hello", File.ReadAllText (Application.persistentDataPath + "/LiveText.txt"));
		CopyTextToExternalFile.Text = null;
		CopyTextToExternalFile.Load ();
		Assert.Equal ("Hello", CopyTextToExternalFile.Text);
	}

	[Fact]
	public void LastCaptionComesBackAtStartAndANullCaptionStaysNull () {
		string folder = NewFolder ();
		Application.persistentDataPath = folder;
		// The caption saved in this folder, not the value in memory, is what Start shows; a saved
		// null comes back as null rather than "other".
		CopyTextToExternalFile.Text = "Back";
		CopyTextToExternalFile.Save ();
		CopyTextToExternalFile.Text = "other";
		Fresh (folder);
		Assert.Equal ("Back", Get<Text> ("Main").text);
		Assert.Equal ("Back", Get<InputField> ("Caption Input").text);

		CopyTextToExternalFile.Text = null;
		CopyTextToExternalFile.Save ();
		CopyTextToExternalFile.Text = "other";
		Fresh (folder);
		Assert.Null (Get<Text> ("Main").text);
	}

	[Fact]
	public void PresetsRoundTripNullsAndAMissingFileLeavesEveryValue () {
		// The preset arrays are static and the test replaces them, so the finally puts the
		// originals back for the other tests.
		string[] texts = HotKeyConfigs.UserText_TEXTPREF;
		float[] sizes = HotKeyConfigs.UserTextSize_TEXTPREF;
		try {
			Application.persistentDataPath = NewFolder ();
			HotKeyConfigs.UserText_TEXTPREF = new string[] { null, "a" };
			HotKeyConfigs.UserTextSize_TEXTPREF = null;
			HotKeyConfigs.Save ();
			HotKeyConfigs.UserText_TEXTPREF = texts;
			HotKeyConfigs.UserTextSize_TEXTPREF = sizes;
			HotKeyConfigs.Load ();
			Assert.Equal (new string[] { null, "a" }, HotKeyConfigs.UserText_TEXTPREF);
			Assert.Null (HotKeyConfigs.UserTextSize_TEXTPREF);

			// A new empty folder has no files, so both loads must leave the values already in
			// memory.
			Application.persistentDataPath = NewFolder ();
			CopyTextToExternalFile.Text = "kept";
			HotKeyConfigs.Load ();
			CopyTextToExternalFile.Load ();
			Assert.Equal (new string[] { null, "a" }, HotKeyConfigs.UserText_TEXTPREF);
			Assert.Equal ("kept", CopyTextToExternalFile.Text);
		}
		finally {
			HotKeyConfigs.UserText_TEXTPREF = texts;
			HotKeyConfigs.UserTextSize_TEXTPREF = sizes;
		}
	}

	[Fact]
	public void TypedTextIsStoredInTheSelectedSlotAndComesBackInItsStyleAfterARestart () {
		Fresh ();
		Scene.Click ("Slot 9");
		// The size is set after the slot is selected, and Submit saves the presets, so 40 and
		// "nine" reach the file; the values changed in memory afterwards must be replaced by the
		// reload on restart.
		HotKeyConfigs.UserTextSize_TEXTPREF[9] = 40;
		Scene.Submit ("Caption Input", "nine");
		Assert.Equal ("nine", HotKeyConfigs.UserText_TEXTPREF[9]);

		HotKeyConfigs.UserText_TEXTPREF[9] = null;
		HotKeyConfigs.UserTextSize_TEXTPREF[9] = 60;
		Fresh (Application.persistentDataPath);
		Scene.Click ("Slot 9");
		Assert.Equal (("nine", 40), (Get<Text> ("Main").text, Get<Text> ("Main").fontSize));
		Assert.Equal ("nine", Get<InputField> ("Caption Input").text);
	}

	[Fact]
	public void SelectedSlotButtonIsGreenAndTheOthersRed () {
		Fresh ();
		Scene.Click ("Slot 3");
		Engine.Step ();
		for (int i = 0; i < 10; i++) {
			// The selected slot is expected in (108, 246, 108) and every other slot in (246, 108,
			// 108), after one frame.
			Assert.Equal (i == 3 ? new Color32 (108, 246, 108, 255) : new Color32 (246, 108, 108, 255), Get<Image> ("Slot " + i).color);
		}
	}

	[Fact]
	public void HostingListensClosesTheWindowsAndLocksTheClientButtonsUntilStopped () {
		int port = FreePort ();
		NetworkingScript networking = Host (port);
		Engine.Step ();
		Assert.False (networking.BottomWrap.activeSelf || networking.BottomLWrap.activeSelf || networking.BottomRWrap.activeSelf);
		Assert.Equal ("Hosting", Status ());
		Assert.False (Get<Button> ("Connect").interactable || Get<Button> ("Disconnect").interactable);
		// Connecting succeeds only if the server is really listening on the port.
		new TcpClient ().Connect (IPAddress.Loopback, port);

		Scene.Click ("Stop Hosting");
		Engine.Step ();
		Assert.True (networking.BottomWrap.activeSelf && networking.BottomLWrap.activeSelf && networking.BottomRWrap.activeSelf);
		Assert.Equal ("Not Connected", Status ());
		Assert.True (Get<Button> ("Connect").interactable && Get<Button> ("Disconnect").interactable);
	}

	[Fact]
	public void ABadPortChangesNothing () {
		NetworkingScript networking = Fresh ();
		Scene.Type ("Port", "port");
		// "port" is not a number; the exception leaves Click, and the checks after it show that
		// hosting did not start.
		Assert.Throws<FormatException> (() => Scene.Click ("Start Hosting"));
		Engine.Step ();
		Assert.False (networking.isHost);
		Assert.True (networking.BottomWrap.activeSelf);
		Assert.Equal ("Not Connected", Status ());
	}

	[Fact]
	public void ConnectShowsConnectedOnALaterFrameAndLocksTheHostButtonsUntilDisconnected () {
		Fresh ();
		int port = FreePort ();
		NetworkServer.Listen (port);
		Scene.Type ("IP Address", "127.0.0.1");
		Scene.Type ("Port", port.ToString ());
		Scene.Click ("Connect");
		// Connecting is asynchronous, so right after the click the status has not changed yet; a
		// later frame shows Connected.
		Assert.Equal ("Not Connected", Status ());
		Assert.True (Until (() => Status () == "Connected"));
		Assert.False (Get<Button> ("Start Hosting").interactable || Get<Button> ("Stop Hosting").interactable);

		Scene.Click ("Disconnect");
		Engine.Step ();
		Assert.Equal ("Not Connected", Status ());
		Assert.True (Get<Button> ("Start Hosting").interactable);
	}

	[Fact]
	public void ARefusedConnectionShowsError () {
		Fresh ();
		Scene.Type ("IP Address", "127.0.0.1");
		// Nothing listens on the free port, so the connection is refused and the status becomes
		// Error.
		Scene.Type ("Port", FreePort ().ToString ());
		Scene.Click ("Connect");
		Assert.True (Until (() => Status () == "Error"));
	}

	[Fact]
	public void AClientCaptionWithItsSlotStyleAppearsOnTheHost () {
		string clientFolder = NewFolder ();
		Application.persistentDataPath = clientFolder;
		// The client's folder gets slot 1 at size 33 on disk while memory holds 60; the host loads
		// from its own new folder and keeps 60, so seeing 33 on the host proves the size came from
		// the client.
		HotKeyConfigs.UserTextSize_TEXTPREF[1] = 33;
		HotKeyConfigs.Save ();
		HotKeyConfigs.UserTextSize_TEXTPREF[1] = 60;
		int port = FreePort ();
		Host (port);
		using (Copy client = ConnectedClient (port, clientFolder)) {
			client.Type ("slot 1");
			// The copy's Run strips the command word, so the host should show "from the client".
			client.Type ("text from the client");
			Assert.True (Until (() => Get<Text> ("Main").text == "from the client"));
			Assert.Equal (33, Get<Text> ("Main").fontSize);
			Engine.Step ();
			Assert.Equal ("from the client", File.ReadAllText (Application.persistentDataPath + "/LiveText.txt"));
		}
	}

	[Fact]
	public void AClientGreenScreenSizeResizesTheHostGreenScreen () {
		int port = FreePort ();
		Host (port);
		using (Copy client = ConnectedClient (port)) {
			// The client sends the size; the host is expected to fill both fields and resize the
			// green screen.
			client.Type ("size 640 360");
			Assert.True (Until (() => Get<InputField> ("InputField (x) G").text == "640"));
			Assert.Equal ("360", Get<InputField> ("InputField (y) G").text);
			Assert.Equal (new Vector2 (640, 360), Get<RectTransform> ("Green Screen").sizeDelta);
		}
	}

	[Fact]
	public void ALocalClientOnTheHostSendsToThisSameInstance () {
		NetworkingScript networking = Host (FreePort ());
		// The local client joins this same process's server without a socket, so the caption it
		// sends comes back here.
		Scene.Click ("Connect Local");
		Engine.Step ();
		Scene.Submit ("Caption Input", "local");
		Assert.True (Until (() => networking.UserSubmittedString == "local"));
		Assert.Equal ("local", networking.LastMessage.UserString);
	}

	[Fact]
	public void DisconnectAllDropsEveryClient () {
		int port = FreePort ();
		Host (port);
		using (Copy client = ConnectedClient (port)) {
			Scene.Click ("Disconnect All Clients");
			// The copy notices the closed connection and should print Disconnected, then show its
			// status as Not Connected.
			Assert.True (Until (() => client.Shows ("Disconnected")));
			client.Type ("show");
			Assert.True (Until (() => client.Shows ("Status: text \"Not Connected\"")));
		}
	}

	[Fact]
	public void OpenUrlHandsTheUrlToThePlatform () {
		Fresh ();
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter ();
		// The stub's OpenURL prints the address, so standard output is captured to check it and
		// restored in the finally even if the click throws.
		Console.SetOut (output);
		try {
			Scene.Click ("Open URL");
		}
		finally {
			Console.SetOut (console);
		}
		Assert.Contains (Get<ClickForOpenURL> ("Open URL").URL, output.ToString ());
	}

	[Fact]
	public void QuitEndsTheProgram () {
		using (Copy program = new Copy (NewFolder ())) {
			// Quit should end the copy's loop; Exits waits up to ten seconds.
			program.Type ("quit");
			Assert.True (program.Exits ());
		}
	}

	[Fact]
	public void PathFieldShowsTheCaptionFile () {
		Fresh ();
		// The path field is expected to show the caption file's full path in the data folder.
		Assert.Equal (Application.persistentDataPath + "/LiveText.txt", Get<InputField> ("Data Path").text);
	}

}
