using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 'Active-ize' this script by adding it to a game object.
/// Set the bounds to match the function being tested.
/// Toggle 'update' to render a test.
/// The program will use the PDF to generate values repeatedly
/// and graph the likelihood of each value occuring after any number of repetitions.
/// </summary>
public class CustomPDFTestScript : MonoBehaviour {
	public bool update;
	GameObject graph;
    public float[] distribution;
    
	public int repetitions = 1000;
	public int width = 25;

	void Start() {
		graph = CreateGraph ();
	}

	/// <summary>
	/// While update is ticked, the graph is destroyed and rebuilt every frame.
	/// </summary>
	void Update () {
		if (update) {
			Destroy (graph);
			graph = CreateGraph ();
		}
	}

	GameObject CreateGraph() {
		int[] occurences = new int[distribution.Length];
		for (int i = 0; i < occurences.Length; i ++) {
			occurences[i] = 0;
		}
		for (int i = 0; i < repetitions; i ++) {
            float val = GetRandomNumber();
            // The rounded sample is used directly as an index. Samples must therefore round into 0
            // to distribution.Length - 1, or this throws IndexOutOfRangeException.
            occurences[Mathf.RoundToInt(val)]++;
		}

		GameObject graphRoot = new GameObject ("Graph");
		graphRoot.transform.parent = this.transform;
		graphRoot.transform.localPosition = new Vector3 (0, 0, 0);

        for (int i = 0; i < distribution.Length; i++)
        {
            // The +1 gives empty buckets a visible bar of height 1.
            float num_occurences = occurences[i] + 1;
            GameObject bar = GameObject.CreatePrimitive(PrimitiveType.Cube);
            bar.transform.parent = graphRoot.transform;
            // Bars are spaced width apart. Each is raised by half its height so its base sits at y
            // 0.
            bar.transform.localPosition = new Vector3(i * width, num_occurences / 2.0f, 0);
            bar.transform.localScale = new Vector3(width, num_occurences, 1);
        }

		return graphRoot;
	}

    protected float GetRandomNumber()
    {
        return RandomFromDistribution.RandomChoiceFollowingDistribution(new List<float>(distribution));
    }
}
