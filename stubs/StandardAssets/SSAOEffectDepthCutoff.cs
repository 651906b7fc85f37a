// Stand-in for the SSAO image effect of Unity's standard assets (SSAOEffectDepthCutoff), not the
// original: the renderer is not rebuilt, so it is a camera component whose `enabled` src toggles.
using UnityEngine;

[System.Serializable]
public class SSAOEffectDepthCutoff : MonoBehaviour
{
}
