/*
 * Stays alive across scene loads and, on Awake, asks the host page to start the Kongregate API if
 * its support script exists. The page then calls back with the user's details.
 */
using System;
using UnityEngine;

[Serializable]
public class KongAPIControl : MonoBehaviour
{
	[NonSerialized]
	public static bool isKongregate;

	public int userId;

	public string gameAuthToken = string.Empty;

	[NonSerialized]
	public static string username = "Guest";

	public virtual void OnKongregateAPILoaded(string userInfoString)
	{
		isKongregate = true;
		Debug.Log("ON KONG");
		// The string must hold at least three fields, in the order id|name|token; fewer fields
		// throw an index error.
		string[] kongArray = userInfoString.Split("|"[0]);
		userId = UnityScript.Lang.UnityBuiltins.parseInt(kongArray[0]);
		username = kongArray[1];
		gameAuthToken = kongArray[2];
	}

	public virtual void Awake()
	{
		UnityEngine.Object.DontDestroyOnLoad(this);
		Debug.Log("Trying to connect to Kongregate API");
		Application.ExternalEval("if(typeof(kongregateUnitySupport) != 'undefined'){" + " kongregateUnitySupport.initAPI('Kongregate API', '" + "OnKongregateAPILoaded" + "');" + "}");
	}
}
