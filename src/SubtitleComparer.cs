/*
 * Delegate type that compares two Subtitle values and returns an int.
 */
using UnityEngine;

public delegate int SubtitleComparer(Subtitle x, Subtitle y);
