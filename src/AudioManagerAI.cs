/*
 * Declares the menu music, gameplay sound and visual effect name sets, and a component that holds
 * twenty gameplay AudioSource slots. Striker uses GameplayAudioList values, cast to int, as
 * indices into GameManager's GameplayAudio array.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

#region------------------------------- ENUMS -------------------------------

public enum MenuBGMAudio
{
	none = 0,
	Menu,
	Gameplay,
}

/// <summary>
/// The values are explicit and not in declaration order, so a sound's slot is set by its number,
/// not by where it is listed.
/// </summary>
public enum GameplayAudioList
{
	none = 0,
	YourTurn = 1,
	OpponentTurn = 4,
	ShortWhistle = 7,
	FoulSoundEffect = 2,
	RedPuckStrikeSoundEffect = 3,
	PuckCoilisionSoundEffect = 5,
    WallCoilisionSoundEffect = 6
}

public enum GameplayVFXList
{
	none = 0,
	YourTurn,
	OpponentTurn
}
#endregion

public class AudioManagerAI : MonoBehaviour
{
	#region------------------------------- PUBLIC -------------------------------

	public AudioSource[] GameplayAudio = new AudioSource[20];

	#endregion
}
