/*
 * Serializable holder linking a pie timer script, GUI container, type string and target guard.
 */
using UnityEngine;

[System.Serializable]
public class Timer
{
	
	public string type;
	public PieTimerControl myScript;
	public blindGUITexturedContainer myContainer;
	
	public Transform myTarget;
	public GuardControl myTargetScript;
	
	public Timer ()
	{
	}
}
