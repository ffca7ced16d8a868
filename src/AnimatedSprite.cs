using UnityEngine;

/// <summary>
/// Cycles its SpriteRenderer through sprites at framesPerSecond, counted from _spriteTime.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class AnimatedSprite : MonoBehaviour
{
	public Sprite[] sprites = new Sprite[0];
	public float framesPerSecond = 10;

	/// <summary>
	/// The time the first sprite showed.
	/// </summary>
	protected float _spriteTime;

	protected virtual void Update()
	{
		if (sprites.Length > 0)
		{
			GetComponent<SpriteRenderer>().sprite = sprites[(int)((Time.time - _spriteTime) * framesPerSecond) % sprites.Length];
		}
	}
}
