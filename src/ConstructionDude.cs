/*
 * Plays a sprite animation at a random frame rate between 6 and 11, picked again every 15 seconds,
 * starting from a random point within one cycle.
 */
using System;
using UnityEngine;
using Engine;

public class ConstructionDude : AnimatedSprite {

	// Use this for initialization
	protected void Start () {
		GiveRandomOffset();
		NoMoreInvoke.RepeatingAction(this, ChangeSpeed, 0, 15);
	}

	void OnDestroy() {
		CancelInvoke();
	}

	public void ChangeSpeed() {
	 	framesPerSecond = UnityEngine.Random.Range(6, 12);
	}
	protected void GiveRandomOffset() {
		float spriteDuration = sprites.Length / framesPerSecond;
		_spriteTime = Time.time - UnityEngine.Random.Range(0.0f, spriteDuration);
	}
}
