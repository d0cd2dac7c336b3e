// Stand-in for Unity's standard-assets blur image effect: it keeps its settings and blurs nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class Blur : MonoBehaviour
	{
		public Shader blurShader;
		public float blurSpread;
		public int iterations;
	}
}
