using System;
using IXBERO.Storage;

namespace Engine
{
	/// <summary>
	/// The game's saved state (Game storage), and the time between the player's sessions. A session
	/// ends at the last save.
	/// </summary>
	public abstract class GameState : AbstractState<GameState>
	{
		private const string SessionEndedAtKey = "SessionEndedAt";

		private Storage sessionStorage;

		/// <summary>
		/// DateTime.MinValue before the first session.
		/// </summary>
		public DateTime PreviousSessionEndedAt { get; private set; }

		/// <summary>
		/// From the previous session's end to this session's start; zero in the first session.
		/// </summary>
		public TimeSpan TimeBetweenSessions { get; private set; }

		protected override void Awake()
		{
			base.Awake();
			PreviousSessionEndedAt = GetValue(SessionEndedAtKey, DateTime.MinValue);
			TimeBetweenSessions = PreviousSessionEndedAt == DateTime.MinValue ? TimeSpan.Zero : DateTime.UtcNow - PreviousSessionEndedAt;
			sessionStorage = Storage.Get(GetLifecycle());
			sessionStorage.OnSync += MarkSessionEnd;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			sessionStorage.OnSync -= MarkSessionEnd;
		}

		private void MarkSessionEnd()
		{
			SetValue(SessionEndedAtKey, DateTime.UtcNow);
		}

		protected override void OnNewGameState()
		{
		}

		protected override string GetStorageKey()
		{
			return "GameState";
		}

		protected override StorageLifecycle GetLifecycle()
		{
			return StorageLifecycle.Game;
		}
	}
}
