using UnityEngine;

/// <summary>
/// 'Active-ize' this script by adding it to a game object.
/// Set the bounds to match the function being tested.
/// Toggle 'update' to render a test.
/// The program will use the function GetRandomNumber to generate values repeatedly
/// and graph the likelihood of each value occuring after any number of repetitions.
/// </summary>
abstract public class DistributionTestScript : MonoBehaviour {

	public bool update;

	GameObject graph;
	
	public int repetitions = 1000;
	public int min = -25;
	public int max = 25;

	void Start () {
		graph = CreateGraph ();
	}
	void Update () {
		if (update) {
			Destroy (graph);
			graph = CreateGraph ();
		}
	}

    
	GameObject CreateGraph() {
		// There is one bucket per integer from min to max inclusive. For example, -25 to 25 gives
		// 51 buckets.
		int[] occurences = new int[(max + 1 - min)];
		for (int i = 0; i < occurences.Length; i ++) {
			occurences[i] = 0;
		}
		for (int i = 0; i < repetitions; i ++) {
            float val = GetRandomNumber(min, max);
			// Subtracting min maps min to index 0. A sample that rounds outside min..max throws
			// IndexOutOfRangeException.
			occurences[Mathf.RoundToInt(val) - min] ++;
		}
		
		GameObject graphRoot = new GameObject ("Graph");
		graphRoot.transform.parent = this.transform;
		graphRoot.transform.localPosition = new Vector3 (0, 0, 0);

		for (int i = min; i <= max; i ++) {
			// The +1 gives empty buckets a visible bar of height 1.
			float num_occurences = occurences[i - min] + 1;
			GameObject bar = GameObject.CreatePrimitive (PrimitiveType.Cube);
			bar.transform.parent = graphRoot.transform;
			// The bar's x position is the integer value itself, not the bucket index.
			bar.transform.localPosition = new Vector3 (i, num_occurences / 2.0f, 0);
			bar.transform.localScale = new Vector3 (1, num_occurences, 1);
		}

		return graphRoot;
	}

	/// <summary>
	/// Implementations must return values that round into min..max.
	/// </summary>
	abstract protected float GetRandomNumber(float min, float max);
}
