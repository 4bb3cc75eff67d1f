using UnityEngine;

public class Striker_Effect : MonoBehaviour
{
	private Rigidbody2D rg;

	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	void FixedUpdate()
    {
		// In FixedUpdate, Time.deltaTime is the fixed step; 20 * 5 gives 100 degrees per second
		// about z.
		this.gameObject.GetComponent<Transform> ().Rotate (new Vector3 (0, 0, 20) * 5 * Time.deltaTime);
    }
}
