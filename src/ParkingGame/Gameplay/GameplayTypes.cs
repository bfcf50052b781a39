/*
 * Declares the difficulty, game-state and crash-context enums; GameManager switches GameState
 * between Playing and CheckingContinue.
 */
namespace ParkingGame.Gameplay
{
	public enum GameDifficulty
	{
		Baby,
		Kids,
		Normal,
	}

	public enum GameState
	{
		Loading,
		Playing,
		CheckingContinue,
	}

	public enum CrashContext
	{
		RegularCrash,
	}
}

namespace ParkingGame.Gameplay.Controllers
{
}

namespace ParkingGame.Gameplay.Controllers.ScoreControllers
{
}

namespace ParkingGame.Gameplay.Controllers.MoneyControllers
{
}
