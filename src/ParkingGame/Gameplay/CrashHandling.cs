using UnityEngine;

namespace ParkingGame.Gameplay
{
	/// <summary>
	/// Base of the game modes' crash handling: it opens the crash menus and, when the menu it opened
	/// closes, resumes the level and lets the mode finish with a rewind.
	/// </summary>
	public abstract class CrashHandling : MonoBehaviour
	{
		private static CrashHandling instance;
		public static CrashHandling Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType<CrashHandling>();
				}
				return instance;
			}
		}

		public bool IsHandlingCrash { get; set; }

		protected string currentMenuName;

		public abstract void StartHandlingCrash(string menuName);

		public abstract void HandleCrashWithRewindOnly();

		public abstract void TryOpenCrashMenus();

		public virtual void HandleLevelLoaded()
		{
			IsHandlingCrash = false;
		}

		void Start()
		{
			GameManager.Instance.LevelLoaded += HandleLevelLoaded;
			MenuManager.Instance.MenuClose += HandleMenuClose;
		}

		void OnDestroy()
		{
			if (GameManager.Instance != null)
			{
				GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
			}
			if (MenuManager.Instance != null)
			{
				MenuManager.Instance.MenuClose -= HandleMenuClose;
			}
		}

		void HandleMenuClose(MenuWindow menu)
		{
			if (IsHandlingCrash && menu.name == currentMenuName)
			{
				GameManager.Instance.PauseLevel(false);
				HandleCrashWithRewindOnly();
			}
		}
	}
}
