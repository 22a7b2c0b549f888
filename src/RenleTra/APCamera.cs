using UnityEngine;

namespace RenleTra
{
	/// <summary>
	/// Main camera that follows player: it stays put while the target point (player + m_offset +
	/// lead) is within m_marginX/m_marginY of the view centre, and otherwise moves to keep it at the
	/// margin, at m_speed.Evaluate(distance) units a second. The lead looks m_faceLead units ahead of
	/// where the player is moving and turns at m_faceLeadPower. With m_clampEnabled the view stays
	/// inside bounds. CameraStop/CameraStart pause and resume the following.
	/// </summary>
	public class APCamera : MonoBehaviour
	{
		public Transform player;
		public float m_marginX = 1f;
		public float m_marginY = 2f;
		public Vector2 m_offset = Vector2.zero;
		public float m_faceLead;
		public float m_faceLeadPower = 5f;
		public AnimationCurve m_speed = new AnimationCurve(new Keyframe(0f, 15f), new Keyframe(15f, 50f));
		public BoxCollider2D bounds;
		public bool m_clampEnabled;

		bool _stopped;
		Transform _lastPlayer;
		Vector2 _lastPlayerPos;
		Vector2 _lead;
		Camera _camera;

		void Awake()
		{
			_camera = GetComponent<Camera>();
		}

		public void CameraStop()
		{
			_stopped = true;
		}

		public void CameraStart()
		{
			_stopped = false;
		}

		void LateUpdate()
		{
			if (_stopped || player == null || Time.deltaTime <= 0f)
				return;

			Vector2 p = player.position;
			if (player != _lastPlayer)
			{
				_lastPlayer = player;
				_lastPlayerPos = p;
			}
			Vector2 moved = p - _lastPlayerPos;
			_lastPlayerPos = p;
			Vector2 wantLead = moved.sqrMagnitude > 0.000001f ? moved.normalized * m_faceLead : Vector2.zero;
			_lead = Vector2.Lerp(_lead, wantLead, Mathf.Clamp01(m_faceLeadPower * Time.deltaTime));

			Vector2 target = p + m_offset + _lead;
			Vector3 cam = transform.position;
			Vector2 goal = cam;
			float dx = target.x - cam.x;
			float dy = target.y - cam.y;
			if (Mathf.Abs(dx) > m_marginX)
				goal.x = target.x - Mathf.Sign(dx) * m_marginX;
			if (Mathf.Abs(dy) > m_marginY)
				goal.y = target.y - Mathf.Sign(dy) * m_marginY;

			float speed = m_speed.Evaluate(Vector2.Distance(cam, goal));
			Vector2 pos = Vector2.MoveTowards(cam, goal, speed * Time.deltaTime);
			if (m_clampEnabled && bounds != null)
				pos = Clamp(pos);
			transform.position = new Vector3(pos.x, pos.y, cam.z);
		}

		Vector2 Clamp(Vector2 pos)
		{
			Bounds b = bounds.bounds;
			float halfH = _camera != null ? _camera.orthographicSize : 0f;
			float halfW = halfH * Screen.width / Screen.height;
			pos.x = b.size.x < 2f * halfW ? b.center.x : Mathf.Clamp(pos.x, b.min.x + halfW, b.max.x - halfW);
			pos.y = b.size.y < 2f * halfH ? b.center.y : Mathf.Clamp(pos.y, b.min.y + halfH, b.max.y - halfH);
			return pos;
		}
	}
}
