namespace RenleTra
{
	using UnityEngine;

	public class BordersCollider:MonoBehaviour
	{
		[ContextMenu("Remove Colliders")]
		void RemoveColliders()
		{
			PolygonCollider2D myCollider = GetComponent<PolygonCollider2D>() as PolygonCollider2D;
			
			Collider2D[] ColliderList = (Collider2D[])FindObjectsOfType(typeof(Collider2D));
			foreach (Collider2D c in ColliderList)
			{
				if (c == myCollider)continue;
				
				if (myCollider.bounds.Intersects(c.bounds)) //if the two zones intesect
				{
					
					Rigidbody2D r = c.GetComponent<Rigidbody2D>() as Rigidbody2D;
					DestroyImmediate(r);
					
					DestroyImmediate(c);
				}
			}
			
		}
	}
}
