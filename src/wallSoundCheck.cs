/*
 * Plays gameplay sound 15 when a puck-tagged object hits this wall and sound is allowed.
 */
using UnityEngine;

public class wallSoundCheck : MonoBehaviour
{
	void OnCollisionEnter2D (Collision2D collision)
	{
		if (collision.gameObject.tag == "puck")
		{
			
			if(DataManager.Instance.SoundPermission)
			Singelton<GameManager>.Instance.GameplayAudio[15].Play();
		} 
		

	}
}
