// Stand-in for Unity Standard Assets' image effects (UnityStandardAssets.ImageEffects): the vignette keeps its settings; nothing is drawn. Not the real package.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class VignetteAndChromaticAberration : MonoBehaviour
	{
		/// <summary>How dark the screen's edges are (0 = none).</summary>
		public float intensity = 0.036f;
	}
}
