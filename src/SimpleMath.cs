using UnityEngine;

/// <summary>
/// A component whose Halve method returns its argument divided by two.
/// </summary>
public class SimpleMath : MonoBehaviour {

	public float Halve (float n) {
		return n / 2f;
	}
}
