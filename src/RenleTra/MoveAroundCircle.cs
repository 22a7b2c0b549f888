/*
 * Moves the object around a circle of radius rad in the XY plane. The circle is centred on center,
 * or on dinamicCenter's position read every frame when that is set. The starting angle comes from
 * the object's initial position, so the orbit begins where the object was placed. timer grows by
 * speed per second and is scaled by coef to give the angle.
 */
using UnityEngine;

namespace RenleTra
{
	public class MoveAroundCircle : MonoBehaviour
	{
	    public Vector3 center;
		
		public Transform dinamicCenter;
		
		public float rad;
		
	    public float speed;
	    
	    public float debugCorrection;
	    
	    public bool useCorrection;
	    
	    private float timer, angle;
		
		Transform _tr;
		
		private float coef;
	    
	    void Awake()
	    {
	    	_tr = transform;
	    	
	    	coef = 1.0f;
	    	
	    	if(useCorrection)
	    	{
	    		if(rad > 0.0f)
	    		{
	    			// With correction, speed becomes a speed along the circle: rad 2 and speed 4
	    			// give 2 radians per second.
	    			coef = 1.0f / rad;
		    	}
		    	else
		    	{
		    		coef = 100.0f;
		    	}
		    }
		    
	    	timer = 0.0f;
	    	angle = 0.0f;
	    	
	        timer = CommonFuncs.GetAngle2D(center, _tr.position); 
	        // Dividing by coef cancels the scaling in Update, so the first angle equals the
	        // initial angle in radians.
	        timer *= Mathf.Deg2Rad / coef;
	    }
	
	    void Update()
	    {
	        timer += Time.deltaTime * speed;
	        angle = timer * coef;
	        
	        if(dinamicCenter != null)
	        {
	        	center = dinamicCenter.position;
	        }
	        
	        _tr.position = new Vector3(center.x + Mathf.Sin(angle) * rad, center.y + Mathf.Cos(angle) * rad, center.z);
	    }
	    
	    void OnDrawGizmosSelected()
	    {
	    	if(dinamicCenter != null)
	        {
	        	center = dinamicCenter.position;
	        }
	    
	    	Gizmos.color = Color.yellow;
	    	Gizmos.DrawWireSphere(center, rad);
	    	
	    	angle = CommonFuncs.GetAngle2D(center, transform.position);

	        angle *= Mathf.Deg2Rad;
	        Vector3 spherePos = new Vector3 (center.x + Mathf.Sin (angle) * rad, center.y + Mathf.Cos (angle) * rad, center.z);
	        Gizmos.color = Color.white;
	        Gizmos.DrawWireSphere(spherePos, 0.3f); 
	    }
	}
}
