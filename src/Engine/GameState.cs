using System;
using IXBERO.Storage;

namespace Engine
{
	/// <summary>
	/// The game's saved state (Game storage), and the times between the player's sessions. A session
	/// ends at the last save or at a pause.
	/// </summary>
	public abstract class GameState : AbstractState<GameState>
	{
		private const string SessionEndedAtKey = "SessionEndedAt";

		private DateTime pausedAt;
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
			StartSession(GetValue(SessionEndedAtKey, DateTime.MinValue));
			sessionStorage = Storage.Get(GetLifecycle());
			sessionStorage.OnSync += MarkSessionEnd;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (sessionStorage != null)
			{
				sessionStorage.OnSync -= MarkSessionEnd;
			}
		}

		private void OnApplicationPause(bool paused)
		{
			if (paused)
			{
				pausedAt = DateTime.UtcNow;
			}
			else if (pausedAt != default(DateTime))
			{
				StartSession(pausedAt);
			}
		}

		private void StartSession(DateTime previousEnd)
		{
			PreviousSessionEndedAt = previousEnd;
			TimeBetweenSessions = previousEnd == DateTime.MinValue ? TimeSpan.Zero : DateTime.UtcNow - previousEnd;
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
