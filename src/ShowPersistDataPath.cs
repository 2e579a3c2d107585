using UnityEngine;
using UnityEngine.UI;

public class ShowPersistDataPath : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Shows the caption file path every frame so it can be copied.
		this.GetComponent<InputField> ().text = Application.persistentDataPath + "/LiveText.txt";
	}

}
