/*
 * Component that only holds references to a slider's title text, value text, bar and handle.
 */
using UnityEngine;

[System.Serializable]
public class SliderControl : MonoBehaviour
{
	public blindGUIText titleDisplay;
	public blindGUIText valueDisplay;
	public blindGUITexturedContainer barDisplay;
	public blindGUIButton handle;
}
