/*
 * Serializable slider description holding its range, display flags and current value, plus
 * references to the slider's display parts, which Setup copies from its menu item.
 */
using UnityEngine;
using System;

[Serializable]
public class CustomSlider {
    public string name;
    public float minValue;
    public float maxValue;
    public float currentValue;
    public bool multiplier;
    public bool percentage;
    public bool forceInteger;
    public SubMenuItem mySubItem;
    public blindGUIText titleDisplay;
    public blindGUIText valueDisplay;
    public blindGUITexturedContainer barDisplay;
    public blindGUIButton handle;
    public SliderControl sliderScript;
    public virtual void Setup(){
    	// Requires mySubItem's object to carry a SliderControl; otherwise reading its displays
    	// throws.
    	sliderScript = (SliderControl)mySubItem.gameObject.GetComponent(typeof(SliderControl));
		titleDisplay = sliderScript.titleDisplay;
		valueDisplay = sliderScript.valueDisplay;
		barDisplay = sliderScript.barDisplay;
		handle = sliderScript.handle;
    }
}
