/*
 * Only logs: openAppInStore reports when it runs in the Editor, and appstoreClosed logs a message.
 */
using UnityEngine;
public class AppstoreHandler : MonoBehaviour {

	public void openAppInStore (string appID) {
		
		if(Application.isEditor)
		{
			Debug.Log("AppstoreHandler:: Cannot open Appstore in Editor.");
		}
    }
	
	public void appstoreClosed() {

		Debug.Log ("AppstoreHandler:: Appstore closed.");
    }
}
