/*
 * Declares enumerations for pockets, puck kinds and game results, and a component whose public
 * array holds nineteen puck GameObject slots.
 */
using UnityEngine;
#region------------------------------- ENUMS -------------------------------

enum pooltype
{
	none = 0,
	pool_All,
	pool_left,
	pool_Right,
	pool_bottom,
	pool_top
}

public enum PuckTypes
{
	none = 0,
	Puck_w2,
	Puck_w3,
	Puck_w4,
	Puck_w5,
	Puck_w7,
	Puck_w8,
	Puck_w9,
	Puck_b1,
	Puck_b3,
	Puck_b4,
	Puck_b7,
	Puck_b8,
	Puck_b9
}

enum GameResults
{
	Lost = 0,
	Won
}
#endregion

public class BoardManagerAI: MonoBehaviour
{
	#region------------------------------- PUBLIC -------------------------------

	public GameObject[] allPucks = new GameObject[19];

	#endregion

}
