/*
 * Fills the two battle displays from a battle log, putting the viewing player's side in "us" and
 * the other side in "them". The side that lost gets its animation length and scale shrunk by the
 * ratio of the two point totals, while the winner keeps a multiplier of 1. StartAnimation plays
 * both displays and is meant to be called after SetDisplays.
 */
using UnityEngine;

public class BattleDisplayLinker : MonoBehaviour {
	
	public SexyBattleDisplay us;
	public SexyBattleDisplay them;
	public BattleLog displayingLog;
	
	/// <summary>
	/// The full tween length in seconds, used as-is for the winner and scaled down for the loser.
	/// </summary>
	public float tweenDuration = 5f;

	public void SetDisplays(BattleLog _log) {
		displayingLog = _log;

		Opponent ourSide;
		Opponent theirSide;

		float myMulti = 1f;
		float theirMulti = 1f;

		// In an attack the attacker is "us"; otherwise the viewer defended and the roles are
		// swapped.
		if (_log.IsAttackAction) {
			ourSide = _log.Attacker;
			theirSide = _log.Defender;

			if (_log.Victory) {
				if (_log.DefensePoints == 0) {
					theirMulti = 0f;
					Debug.LogError(string.Format("DefensePoints = 0 for defender UID {0}", _log.Defender.UID));
				} else {
					// For example, 200 defense points against 500 attack points gives 0.4, so the
					// defender's tween lasts 5 × 0.4 = 2 seconds.
					theirMulti = ((float)_log.DefensePoints)/((float)(_log.AttackPoints));
				}
			} else {
				if (_log.AttackPoints == 0) {
					myMulti = 0f;
					Debug.LogError(string.Format("AttackPoints = 0 for attacker UID {0}", _log.Attacker.UID));
				} else {
					myMulti = ((float)_log.AttackPoints)/((float)(_log.DefensePoints));
				}
			}

			// The attacking side passes null for defenses and defense points, and true for its
			// attacker flag.
			us.Init(ourSide.Name, _log.AttackingArmy, _log.AttackingArmyPoints, null, null, true, tweenDuration * myMulti, myMulti);
			them.Init(theirSide.Name, _log.Defender.Army, _log.Defender.ArmyDefensePoints, _log.Defender.Defenses, _log.Defender.DefensePoints, false, tweenDuration*theirMulti, theirMulti);

		} else {
			ourSide = _log.Defender;
			theirSide = _log.Attacker;

			if (_log.Victory) {
				if (_log.DefensePoints == 0) {
					myMulti = 0f;
					Debug.LogWarning("DefensePoints points should never be 0");
				} else {
					myMulti = ((float)_log.DefensePoints)/((float)(_log.AttackPoints));
				}
			} else {
				if (_log.AttackPoints == 0) {
					theirMulti = 0f;
					Debug.LogWarning("AttackPoints points should never be 0");
				} else {
					theirMulti = ((float)_log.AttackPoints)/((float)(_log.DefensePoints));
				}
			}

			us.Init(ourSide.Name, _log.Defender.Army, _log.Defender.ArmyDefensePoints, _log.Defender.Defenses, _log.Defender.DefensePoints, false, tweenDuration * myMulti, myMulti);
			them.Init(theirSide.Name, _log.AttackingArmy, _log.AttackingArmyPoints, null, null, true, tweenDuration * theirMulti, theirMulti);
		}
	}

	/// <summary>
	/// Both displays begin together, so the side with the shorter, scaled tween finishes first.
	/// </summary>
	public void StartAnimation() {
		us.StartTween();
		them.StartTween();
	}
}
