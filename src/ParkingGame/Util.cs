using UnityEngine;

namespace ParkingGame
{
	public static class Util
	{
		/// <summary>
		/// Gives a Standard shader material the render queue of its _Mode (Opaque, Cutout, Fade,
		/// Transparent) back after its shader was set.
		/// </summary>
		public static void setBackStandardShaderRenderQueue(Material mat)
		{
			if (mat.shader.name != "Standard" && mat.shader.name != "Standard (Specular setup)")
			{
				return;
			}

			switch ((int)mat.GetFloat("_Mode"))
			{
				case 0:
					mat.renderQueue = mat.shader.renderQueue;
					break;
				case 1:
					mat.renderQueue = 2450;
					break;
				default:
					mat.renderQueue = 3000;
					break;
			}
		}
	}
}
