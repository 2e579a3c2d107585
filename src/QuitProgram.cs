/*
 * Exposes a method that ends the running application through Application.Quit.
 */
using UnityEngine;

public class QuitProgram : MonoBehaviour {

	public void QuitApplication () {

		Application.Quit();

	}

}
