using UnityEngine;

/// <summary>
/// Shared serializable records, editable in the Unity inspector.
/// </summary>
[System.Serializable]
public class TextLine {
	public blindGUIText myDisplay;
	public string text;
	public float myPosition;
	public Color myColor;
	public bool centered;
	public bool ascii; // Does it use story font or console font?
	
	public bool knockKnock; // Is this a knock knock offer?
	public bool ringRing; // Is this an offer to a ring?
	public bool bookShake;
	public bool endingMessage; // Is this ending message?
	public float introTimer;
	
	public bool shakeOscillator; // Should shake randomly?
}

[System.Serializable]
public class TextCompany {
	public string name;
	public string[] description;
	public Texture2D logo;
	public Color logoColor;
	public string approveMessage;
	public string disproveMessage;
	
	/// <summary>
	/// Set when the player approves this company; approveMessage and disproveMessage supply the
	/// text shown for each choice.
	/// </summary>
	public bool isApproved; // Given contract?
}

[System.Serializable]
public class DialogueNode {
	public string name; // NPC name
	public string[] npcLines; // NPC dialogue
	public string[] playerResponses; // Displayed text for response buttons
	/// <summary>
	/// Each destination is paired with the response at the same index, so both arrays must stay the
	/// same length.
	/// </summary>
	public string[] responseDestinations; // Destinations are names of other dialogue nodes or special cases
}
