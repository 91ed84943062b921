/*
 * Pushes the object up and right by a random force each time it is enabled.
 */
using UnityEngine;

public class DeathObj : MonoBehaviour {
	
	private float Torque;
	
	void OnEnable()
	{
		gameObject.GetComponent<Rigidbody2D>().AddForce(new Vector2(Random.Range(100, 200), Random.Range(100, 200)));
	}
}
