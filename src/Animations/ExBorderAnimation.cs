using UnityEngine;

namespace Animations
{
	/// <summary>
	/// Pulses the border on its object (its alpha goes down and up again) until rewound, in real
	/// time so it also runs while the game is paused.
	/// </summary>
	public class ExBorderAnimation : MonoBehaviour
	{
		private bool playing;
		private float time;
		private Color startColor;

		public void Play()
		{
			if (!playing)
			{
				playing = true;
				time = 0f;
				startColor = GetComponent<exSpriteBorder>().color;
			}
		}

		public void Rewind()
		{
			if (playing)
			{
				playing = false;
				GetComponent<exSpriteBorder>().color = startColor;
			}
		}

		void Update()
		{
			if (playing)
			{
				time += Time.unscaledDeltaTime;
				Color color = startColor;
				color.a = startColor.a * (1f - Mathf.PingPong(time * 2f, 0.7f));
				GetComponent<exSpriteBorder>().color = color;
			}
		}
	}
}
