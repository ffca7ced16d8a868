/*
 * Holds a list of shop item components and has no logic.
 */
using UnityEngine;

public class ShopItems : MonoBehaviour
{
	public ShopItem[] items;
}
