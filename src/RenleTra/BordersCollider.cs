/*
 * Editor helper run from the context menu.
 */
namespace RenleTra
{
	using UnityEngine;

	public class BordersCollider:MonoBehaviour
	{
		[ContextMenu("Remove Colliders")]
		void RemoveColliders()
		{
			PolygonCollider2D myCollider = GetComponent<PolygonCollider2D>();
			
			Collider2D[] colliders = (Collider2D[])FindObjectsOfType(typeof(Collider2D));
			foreach (Collider2D c in colliders)
			{
				if (c == myCollider)continue;
				
				// Bounds are axis-aligned boxes, so a collider is removed when its box overlaps
				// this polygon's box, even if the shapes do not touch.
				if (myCollider.bounds.Intersects(c.bounds)) //if the two zones intesect
				{
					
					Rigidbody2D body = c.GetComponent<Rigidbody2D>();
					// The collider's Rigidbody2D is destroyed first, then the collider itself.
					DestroyImmediate(body);
					
					DestroyImmediate(c);
				}
			}
			
		}
	}
}
