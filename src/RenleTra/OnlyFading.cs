using UnityEngine;

namespace RenleTra
{
	/// <summary>
	/// Waits secBeforeDissapear after being enabled, fades its sprites out over dissapearDuration,
	/// then DestroyObj removes it. Subclasses decide in InitOnEnable whether an enable starts it.
	/// </summary>
	public class OnlyFading : MonoBehaviour
	{
		public float secBeforeDissapear = 1f;
		public float dissapearDuration = 1f;
		[SerializeField] protected bool _isDrop;

		private bool _fading;
		private float _time;
		private SpriteRenderer[] _sprites;
		private float[] _alphas;

		protected virtual bool InitOnEnable()
		{
			return true;
		}

		protected virtual void DestroyObj()
		{
			Destroy(gameObject);
		}

		void OnEnable()
		{
			_time = 0f;
			_fading = InitOnEnable();
			if (!_fading) return;
			_sprites = GetComponentsInChildren<SpriteRenderer>();
			_alphas = new float[_sprites.Length];
			for (int i = 0; i < _sprites.Length; i++)
				_alphas[i] = _sprites[i].color.a;
		}

		void OnDisable()
		{
			// A pooled object comes back with its sprites as they were.
			if (!_fading) return;
			_fading = false;
			SetAlpha(1f);
		}

		void SetAlpha(float k)
		{
			for (int i = 0; i < _sprites.Length; i++)
			{
				var c = _sprites[i].color;
				c.a = _alphas[i] * k;
				_sprites[i].color = c;
			}
		}

		void Update()
		{
			if (!_fading) return;
			_time += Time.deltaTime;
			if (_time < secBeforeDissapear) return;
			float t = dissapearDuration > 0f ? (_time - secBeforeDissapear) / dissapearDuration : 1f;
			SetAlpha(1f - Mathf.Clamp01(t));
			if (t >= 1f)
				DestroyObj();
		}
	}
}
