/*
 * Spawns a prefab at this object's position at the moment chosen by createType. ON_AWAKE spawns
 * once with Instantiate in Awake. The enable modes spawn through TrashMan.SafeSpawn after a 0.05 s
 * Invoke delay.
 */
using UnityEngine;


namespace RenleTra
{
	public class CreatePrefab : MonoBehaviour
	{
		public GameObject prefab;
		public CreateType createType;
		
		private int _cntEnabled = 0;
		
		public enum CreateType
		{
			ON_SECONDENABLE,
			ON_ENABLE,
			ON_AWAKE
		}
	
		private void Awake()
		{
			_cntEnabled = 0;
			if(createType == CreateType.ON_AWAKE)
            {
            	Instantiate (prefab, transform.position, Quaternion.identity);
            }
		}
		
		private void Creating()
		{
			TrashMan.SafeSpawn(prefab, transform.position, Quaternion.identity, 5);
		}
	   
	    private void OnEnable()
	    {
	    	// The counter resets only in Awake, so ON_SECONDENABLE skips the first enable and
	    	// spawns on every later one.
	    	_cntEnabled++;
	    	
	    	if(createType == CreateType.ON_SECONDENABLE)
            {
                if(_cntEnabled <= 1) return;
                
            	if(createType == CreateType.ON_ENABLE || createType == CreateType.ON_SECONDENABLE)
                {
                  	Invoke("Creating", 0.05f);
                }
            }
            else
            {
            	// ON_AWAKE also reaches this branch but fails this test, so it spawns nothing on
            	// enable.
            	if(createType == CreateType.ON_ENABLE || createType == CreateType.ON_SECONDENABLE)
                {
                  	Invoke("Creating", 0.05f);
                }
            }
	    }
	}
}
