/*
 * Sets a fixed rotation and runs the Animator for two seconds each time the object is enabled.
 */
using UnityEngine;
using System.Collections;


namespace RenleTra.Effects
{
	public class ConstRotation : MonoBehaviour
	{
		[SerializeField]
		private	Vector3 angles;

		[SerializeField]
		private bool useObjectPool = true;

		// Use this for initialization
		void Awake ()
		{

		}

		void OnEnable()
		{
            // Skipped when pooling is on and TrashManRecycleBin.Allocated is set.
            if (useObjectPool && TrashManRecycleBin.Allocated) return;

            StartCoroutine(SetAngles());
		}

		IEnumerator SetAngles()
		{
			// The rotation and Animator are set one frame after enabling.
			yield return null;

			Animator anim = GetComponent<Animator>();
			anim.enabled = true;

			transform.rotation = Quaternion.Euler(angles);
			yield return new WaitForSeconds(2);
			anim.enabled = false;
		}

		// Update is called once per frame
		void Update ()
		{

		}
	}
}
