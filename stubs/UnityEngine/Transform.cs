// Part of the engine stand-in (UnityEngine): Transform, the position/rotation/scale hierarchy.
// World values are cached and recomputed when the transform or one of its parents changes.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	public sealed class Transform : Component
	{
		internal Vector3 m_localPosition = Vector3.zero, m_localScale = Vector3.one;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		bool m_dirty = true;
		Matrix4x4 m_localToWorld;
		Quaternion m_rotation;
		Vector3 m_lossyScale;

		internal void MarkDirty()
		{
			if (m_dirty) return; // a dirty transform's children are dirty already
			m_dirty = true;
			foreach (Transform c in m_children) c.MarkDirty();
		}
		internal int m_version; // counts the recomputations of the world values (colliders cache their boxes by it)
		internal void Refresh()
		{
			if (!m_dirty) return;
			m_version++;
			Matrix4x4 local = Matrix4x4.TRS(m_localPosition, m_localRotation, m_localScale);
			if (m_parent is null)
			{
				m_localToWorld = local; m_rotation = m_localRotation; m_lossyScale = m_localScale;
			}
			else
			{
				m_parent.Refresh();
				m_localToWorld = m_parent.m_localToWorld * local;
				m_rotation = m_parent.m_rotation * m_localRotation;
				m_lossyScale = Vector3.Scale(m_parent.m_lossyScale, m_localScale);
			}
			m_dirty = false;
		}

		public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; MarkDirty(); } }
		public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value.Normalized(); MarkDirty(); } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; MarkDirty(); } }
		public Vector3 localEulerAngles { get { return m_localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 position
		{
			get { Refresh(); return new Vector3(m_localToWorld.m03, m_localToWorld.m13, m_localToWorld.m23); }
			set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { Refresh(); return m_rotation; }
			set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { Refresh(); return m_lossyScale; } }
		public Matrix4x4 localToWorldMatrix { get { Refresh(); return m_localToWorld; } }
		public Matrix4x4 worldToLocalMatrix { get { Refresh(); return m_localToWorld.inverse; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		// Setting the parent keeps the world position, rotation and (as far as it can) scale.
		public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
		void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (ReferenceEquals(newParent, m_parent)) return;
			for (Transform p = newParent; p != null; p = p.m_parent)
				if (p == this) return; // would make a loop
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			SetParentRaw(newParent);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			if (newParent != null && newParent.m_gameObject.m_prefab && !m_gameObject.m_prefab) Engine.MakePrefab(m_gameObject);
		}
		static float Div(float a, float b) { return b == 0 ? a : a / b; }
		internal void SetParentRaw(Transform newParent)
		{
			if (m_parent is object) m_parent.m_children.Remove(this);
			m_parent = newParent;
			if (newParent is object) newParent.m_children.Add(this);
			MarkDirty();
		}

		/// <summary>
		/// Only a direct child whose name matches exactly is found; Unity's Find also accepts a
		/// path such as "a/b".
		/// </summary>
		public Transform Find(string name)
		{
			foreach (Transform c in m_children) if (c.name == name) return c;
			return null;
		}

		public Vector3 TransformPoint(Vector3 p) { Refresh(); return m_localToWorld.MultiplyPoint3x4(p); }
		Vector3 InverseTransformPoint(Vector3 p) { Refresh(); return m_localToWorld.inverse.MultiplyPoint3x4(p); }

		public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRotation = m_localRotation * q;
			else rotation = q * rotation;
		}
		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			if (relativeTo == Space.Self) localRotation = m_localRotation * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}
	}
}
