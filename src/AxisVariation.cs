/*
 * Oscillates the local position along amplitude as a sine of time, around the position held when
 * enabled.
 */
using UnityEngine;

[AddComponentMenu("Small Actions/AxisVariation")]
public class AxisVariation : MonoBehaviour
{
	public Vector3 amplitude;
	public float speed;
	
	Vector3 startPosition;
	float runningTime;

	public void OnEnable()
	{
		// Starting at PI/speed makes the first sine value zero, so motion begins at the start
		// position.
		runningTime = Mathf.PI / speed;
		startPosition = transform.localPosition;
	}
	
	void LateUpdate ()
	{
		// move
		transform.localPosition = startPosition + Mathf.Sin (runningTime * speed) * amplitude;
		runningTime += Time.deltaTime;
	}
}
