/*
 * Fades a row of clickable icons in one after another, slides each from a shared centre offset to
 * its own slot, and opens the URL paired with the clicked icon. Start hides and stacks the icons
 * and hooks each child button to IconClick. URLs needs an entry at every icon index.
 */
using UnityEngine;

[System.Serializable]
public class SoftwareIconControl : MonoBehaviour {
	public blindGUITexturedContainer[] icons;
	public string[] URLs;
	public float startDelay;
	public float fadeInterval;
	public float fadeDuration;
	private float fadeTimer;
	private blindGUIButton[] iconButtons;
	
	public void Start() {
		int a;
		
		iconButtons = new blindGUIButton[icons.Length];
		for ( a = 0; a < icons.Length; a++ ) {
			icons[a].m_alpha = 0;
			icons[a].m_offset.x = ((icons.Length-1)/2.0f)*220;
			iconButtons[a] = (blindGUIButton)icons[a].gameObject.GetComponentInChildren(typeof(blindGUIButton));
			iconButtons[a].m_buttonClickDelegate = IconClick;
		}
	}
	
	public void IconClick( blindGUIButton sender ) {
		int a;
		blindGUIButton currentButton;
		
		for ( a = 0; a < iconButtons.Length; a++ ) {
			currentButton = iconButtons[a];
			if ( sender == currentButton ) Application.OpenURL( URLs[a] );
		}
	}
	
	public void Update() {
		int a;
		
		fadeTimer += Time.deltaTime;
		
		float tempIn;
		for ( a = 0; a < icons.Length; a++ ) {
			// Icon a starts after startDelay plus a^1.5 intervals, so the gaps widen: 0, 1, about
			// 2.83 and about 5.2 intervals for a = 0 to 3.
			tempIn = (fadeTimer-startDelay-(Mathf.Pow(a,1.5f)*fadeInterval))/fadeDuration;
			if ( tempIn < 0 ) tempIn = 0;
			if ( tempIn > 1.0f ) tempIn = 1.0f;
			// Smoothstep eases the clamped progress. The slots end 220 apart and centred on zero,
			// so three icons start at 220 and end at -220, 0 and 220.
			tempIn = 3*tempIn*tempIn-2*tempIn*tempIn*tempIn;
			icons[a].m_alpha = tempIn;
			icons[a].m_offset.x = Mathf.Lerp( ((icons.Length-1)/2.0f)*220, -((icons.Length-1)/2.0f)*220+(a*220), tempIn );
		}
	}
}
