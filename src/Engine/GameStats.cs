using IXBERO.Storage;

namespace Engine
{
	/// <summary>
	/// The game's saved counters (Game storage).
	/// </summary>
	public abstract class GameStats : AbstractState<GameStats>
	{
		/// <summary>
		/// Adds amount to the counter at key.
		/// </summary>
		protected void Increment(string key, long amount = 1)
		{
			SetValue(key, GetValue(key, 0L) + amount);
		}

		protected override void OnNewGameState()
		{
		}

		protected override string GetStorageKey()
		{
			return "GameStats";
		}

		protected override StorageLifecycle GetLifecycle()
		{
			return StorageLifecycle.Game;
		}
	}
}
