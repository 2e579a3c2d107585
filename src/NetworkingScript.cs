/*
 * Drives a UNET text link between a hosting instance and its clients and keeps the UI in step with
 * the role. StartHosting listens on a port and registers server handlers, while ConnectToClient or
 * ConnectToClientLocal replaces the static myclient and registers client handlers. SendString and
 * SendGreenScreenSizeVector2 send styled text and a size through myclient; StringUpdaterReal and
 * UpdateGreenScreenSize unpack those messages into the TextInput on this object and the green
 * screen rect. isHost and isClient, set by the start and stop methods, are read each frame by
 * Update to lock the opposite role's buttons.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class NetworkingScript : MonoBehaviour {

	public GameObject StartHosting_Button;
	public GameObject StopHosting_Button;
	public GameObject Connect_Button;
	public GameObject Disconnect_Button;
	public GameObject IP_Address_Input;
	public GameObject Port_Input;

	public GameObject DisplayText_GeneralMessage;
	public GameObject DisplayText_Status;
	public GameObject DisplayText_Ping;

	public string IP;
	/// <summary>
	/// Default port, overwritten from the Port input whenever hosting starts or a remote connection
	/// is made.
	/// </summary>
	public int Port = 11200;
	public string ConnectionStatus = "Not Connected";
	/// <summary>
	/// Static, so one client connection is shared by every instance of this component.
	/// </summary>
	public static NetworkClient myclient;
	public static NetworkServer myserver;

	public bool isHost;
	public bool isClient;
	public string UserSubmittedString;
	public bool isConnected;

	public GameObject BottomWrap;
	public GameObject BottomLWrap;
	public GameObject BottomRWrap;

	public CurrentString LastMessage;

	/// <summary>
	/// Custom message ids; sender and receiver must register and send the same values.
	/// </summary>
	public class MyMsgTypes
	{
		public static short SubmittedString = 1000;
		public static short GreenScreenSizes = 1020;

		public static short HostReceivedSubmittedString = 1040;
	}

	public class CurrentString : MessageBase
	{
		public string UserString;
		public float UserSize;
		public Color32 TextColor;
		public Color32 TextColor_Shadow;
		public float TextColor_Shadow_Size;
		public Color32 TextColor_Border;
		public float TextColor_Border_Size;

		/// <summary>
		/// Field order here must match Deserialize exactly, since the reader consumes values by
		/// position.
		/// </summary>
		public override void Serialize(NetworkWriter writer) {
			writer.Write(UserString);
			writer.Write(UserSize);
			writer.Write(TextColor);
			writer.Write(TextColor_Shadow);
			writer.Write(TextColor_Shadow_Size);
			writer.Write(TextColor_Border);
			writer.Write(TextColor_Border_Size);
		}
		public override void Deserialize(NetworkReader reader) {
			UserString = reader.ReadString ();
			UserSize = reader.ReadSingle ();
			TextColor = reader.ReadColor32 ();
			TextColor_Shadow = reader.ReadColor32 ();
			TextColor_Shadow_Size = reader.ReadSingle ();
			TextColor_Border = reader.ReadColor32 ();
			TextColor_Border_Size = reader.ReadSingle ();
		}

	};

	public class GotString : MessageBase
	{
		public float FloatyMcFloatFace;
		public override void Serialize(NetworkWriter writer) {
			writer.Write(FloatyMcFloatFace);
		}
		public override void Deserialize(NetworkReader reader) {
			FloatyMcFloatFace = reader.ReadSingle();
		}
	}

	public class GreenScreenSizeVector2 : MessageBase
	{
		public Vector2 greenScreenSize;
		public override void Serialize(NetworkWriter writer) {
			writer.Write(greenScreenSize);
		}
		public override void Deserialize(NetworkReader reader) {
			greenScreenSize = reader.ReadVector2();
		}
	};

	/// <summary>
	/// Opens the three bottom windows at launch; StartHosting closes them and StopHosting reopens
	/// them.
	/// </summary>
	void Start () {
		BottomWrap.GetComponent<ToggleWindow> ().openWindow();
		BottomLWrap.GetComponent<ToggleWindow> ().openWindow();
		BottomRWrap.GetComponent<ToggleWindow> ().openWindow();
	}

	/// <summary>
	/// While hosting, the status text is rewritten to "Hosting" every frame, overriding whatever
	/// the connection callbacks set.
	/// </summary>
	void Update () {

		if(isHost) {
			updateConnectionStatusString("Hosting");
			Connect_Button.GetComponent<Button>().interactable = false;
			Disconnect_Button.GetComponent<Button>().interactable = false;
		}
		else {
			Connect_Button.GetComponent<Button>().interactable = true;
			Disconnect_Button.GetComponent<Button>().interactable = true;
		}

		if(isClient) {
			StartHosting_Button.GetComponent<Button>().interactable = false;
			StopHosting_Button.GetComponent<Button>().interactable = false;
		}
		else {
			StartHosting_Button.GetComponent<Button>().interactable = true;
			StopHosting_Button.GetComponent<Button>().interactable = true;
		}

	}

	public void StartHosting() {

		// Int32.Parse throws FormatException on non-numeric input, which stops the method before
		// any window or server state changes.
		Port = System.Int32.Parse( Port_Input.GetComponent<InputField>().text );

		BottomWrap.GetComponent<ToggleWindow> ().closeWindow();
		BottomLWrap.GetComponent<ToggleWindow> ().closeWindow();
		BottomRWrap.GetComponent<ToggleWindow> ().closeWindow();

		updateConnectionStatusString("Hosting");
		isHost = true;

		NetworkServer.Listen(Port);

		// On the host, client-sent text and green screen sizes are applied locally by these
		// handlers.
		NetworkServer.RegisterHandler(MyMsgTypes.SubmittedString, StringUpdaterReal);

		NetworkServer.RegisterHandler (MyMsgTypes.GreenScreenSizes, UpdateGreenScreenSize);

	}

	public void StopHosting() {

		BottomWrap.GetComponent<ToggleWindow> ().openWindow();
		BottomLWrap.GetComponent<ToggleWindow> ().openWindow();
		BottomRWrap.GetComponent<ToggleWindow> ().openWindow();

		updateConnectionStatusString("Not Connected");
		isHost = false;
		NetworkServer.Shutdown();

	}

	public void ConnectToClient () {

		IP = IP_Address_Input.GetComponent<InputField>().text;
		Port = System.Int32.Parse( Port_Input.GetComponent<InputField>().text );

		Debug.Log ("Connecting to Host " + IP + " " + Port);

		isClient = true;

		// The previous client is disconnected before the static reference is replaced.
		if (myclient != null) {
			myclient.Disconnect ();
		}
		myclient = new NetworkClient ();
		myclient.Connect (IP, Port);

		myclient.RegisterHandler (MsgType.Connect, OnConnected);
		myclient.RegisterHandler (MsgType.Disconnect, OnDisconnected);
		myclient.RegisterHandler (MsgType.Error, OnError);

		myclient.RegisterHandler (MyMsgTypes.HostReceivedSubmittedString, GotStringFromServer);
		myclient.RegisterHandler (MyMsgTypes.GreenScreenSizes, UpdateGreenScreenSize);

	}

	/// <summary>
	/// Uses the in-process server connection, and unlike ConnectToClient also registers
	/// StringUpdaterReal for SubmittedString on the client side.
	/// </summary>
	public void ConnectToClientLocal () {

		isClient = true;

		if (myclient != null) {
			myclient.Disconnect ();
		}
		myclient = ClientScene.ConnectLocalServer();

		myclient.RegisterHandler (MsgType.Connect, OnConnected);
		myclient.RegisterHandler (MsgType.Disconnect, OnDisconnected);
		myclient.RegisterHandler (MsgType.Error, OnError);

		myclient.RegisterHandler (MyMsgTypes.SubmittedString, StringUpdaterReal);
		myclient.RegisterHandler (MyMsgTypes.HostReceivedSubmittedString, GotStringFromServer);
		myclient.RegisterHandler (MyMsgTypes.GreenScreenSizes, UpdateGreenScreenSize);

	}

	public void DisconnectFromServer () {

		updateConnectionStatusString("Not Connected");
		isClient = false;
		// myclient must already be set by one of the connect methods; if it is null this call
		// throws NullReferenceException.
		myclient.Disconnect();

	}

	/// <summary>
	/// Clears isClient and closes every server connection, but leaves isHost and the listening
	/// server unchanged.
	/// </summary>
	public void DisconnectAllClients () {

		isClient = false;
		NetworkServer.DisconnectAll();

	}

	public void OnConnected(NetworkMessage netMsg)
	{

		Debug.Log("Connected");

		updateConnectionStatusString("Connected");
		isConnected = true;

	}

	public void OnDisconnected(NetworkMessage netMsg)
	{

		Debug.Log ("Disconnected");

		updateConnectionStatusString("Not Connected");
		isConnected = false;

	}

	public void OnError(NetworkMessage netMsg)
	{

		Debug.Log ("Error");
		updateConnectionStatusString("Error");

	}

	public void StringUpdaterReal(NetworkMessage netMsg)
	{

		Debug.Log("Updated Text");

		// ReadMessage runs CurrentString.Deserialize, so the sender must have used the same field
		// order.
		LastMessage = netMsg.ReadMessage<CurrentString>();

		UserSubmittedString = LastMessage.UserString;
		// Each field lands in a UserText or *_Net member of TextInput, and updateText is called
		// last so it sees the full set.
		this.GetComponent<TextInput>().UserText = LastMessage.UserString;

		this.GetComponent<TextInput>().UserSize_Net = LastMessage.UserSize;
		this.GetComponent<TextInput>().TextColor_Net = LastMessage.TextColor;
		this.GetComponent<TextInput>().TextColor_Shadow_Net = LastMessage.TextColor_Shadow;
		this.GetComponent<TextInput>().TextColor_Border_Net = LastMessage.TextColor_Border;
		this.GetComponent<TextInput>().TextColor_Shadow_Size_Net = LastMessage.TextColor_Shadow_Size;
		this.GetComponent<TextInput>().TextColor_Border_Size_Net = LastMessage.TextColor_Border_Size;

		this.GetComponent<TextInput>().updateText ();

	}

	/// <summary>
	/// Ignores the incoming payload and broadcasts a new GotString to all server connections under
	/// HostReceivedSubmittedString.
	/// </summary>
	public void GotStringFromServer(NetworkMessage netMsg)
	{

		GotString receivedmsg = new GotString ();
		receivedmsg.FloatyMcFloatFace = 11200;

		NetworkServer.SendToAll(MyMsgTypes.HostReceivedSubmittedString, receivedmsg);

	}

	/// <summary>
	/// Registered on both server and clients, so whichever side receives a size mirrors it into the
	/// two named input fields and the green screen rect.
	/// </summary>
	public void UpdateGreenScreenSize(NetworkMessage netMsg)
	{

		GreenScreenSizeVector2 receivedmsg = netMsg.ReadMessage<GreenScreenSizeVector2>();
		GreenScreenSizeFromClient = receivedmsg.greenScreenSize;

		// GameObject.Find returns null when no active object has this name, and the GetComponent
		// call would then throw.
		GameObject.Find("InputField (x) G").GetComponent<InputField>().text = GreenScreenSizeFromClient.x.ToString();
		GameObject.Find("InputField (y) G").GetComponent<InputField>().text = GreenScreenSizeFromClient.y.ToString();

		this.GetComponent<TextInput> ().GreenScreen.GetComponent<RectTransform> ().sizeDelta = GreenScreenSizeFromClient;

	}
				

	/// <summary>
	/// Last size received by UpdateGreenScreenSize.
	/// </summary>
	public Vector2 GreenScreenSizeFromClient;

	/// <summary>
	/// Packs the arguments into a CurrentString and sends it over myclient, which must be connected
	/// first.
	/// </summary>
	public void SendString(string UserSubmittedString, float UserSubmittedSize, Color32 SubmittedTextColor, Color32 SubmittedTextColor_Shadow, float SubmittedTextColor_Shadow_Size, Color32 SubmittedTextColor_Border, float SubmittedTextColor_Border_Size)
	{

		CurrentString CurrentStringToSend = new CurrentString();
		CurrentStringToSend.UserString = UserSubmittedString;
		CurrentStringToSend.UserSize = UserSubmittedSize;
		CurrentStringToSend.TextColor = SubmittedTextColor;
		CurrentStringToSend.TextColor_Shadow = SubmittedTextColor_Shadow;
		CurrentStringToSend.TextColor_Shadow_Size = SubmittedTextColor_Shadow_Size;
		CurrentStringToSend.TextColor_Border = SubmittedTextColor_Border;
		CurrentStringToSend.TextColor_Border_Size = SubmittedTextColor_Border_Size;

		myclient.Send (MyMsgTypes.SubmittedString, CurrentStringToSend);
	
	}

	/// <summary>
	/// Same path as SendString, for the green screen size.
	/// </summary>
	public void SendGreenScreenSizeVector2(Vector2 UserSubmittedVector2)
	{

		GreenScreenSizeVector2 greenScreenSizeToSend = new GreenScreenSizeVector2 ();
		greenScreenSizeToSend.greenScreenSize = UserSubmittedVector2;

		myclient.Send (MyMsgTypes.GreenScreenSizes, greenScreenSizeToSend);

	}

	/// <summary>
	/// Keeps the ConnectionStatus field and the status label showing the same text.
	/// </summary>
	public void updateConnectionStatusString(string StatusString)
	{

		ConnectionStatus = StatusString;
		DisplayText_Status.GetComponent<Text>().text = StatusString;

	}
}
