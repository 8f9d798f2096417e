// Stand-in for Unity's engine (UnityEngine): in-memory object model, no rendering. Transform hierarchy.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentField;

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent
		{
			get { return parentField; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get { return parentField == null ? this : parentField.root; }
		}

		public Vector3 position
		{
			get { return parentField == null ? localPosition : parentField.TransformPoint(localPosition); }
			set { localPosition = parentField == null ? value : parentField.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentField == null ? localRotation : parentField.rotation * localRotation; }
			set { localRotation = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		// Rotation is ignored when combining scales.
		public Vector3 lossyScale
		{
			get { return parentField == null ? localScale : Vector3.Scale(parentField.lossyScale, localScale); }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
		}

		public void SetParent(Transform p)
		{
			SetParent(p, true);
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			for (Transform t = p; t != null; t = t.parentField)
			{
				if (t == this)
				{
					Debug.LogError("Cannot make " + name + " a child of itself.");
					return;
				}
			}
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			if (parentField != null)
			{
				parentField.children.Remove(this);
			}
			parentField = p;
			if (p != null)
			{
				p.children.Add(this);
			}
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				localScale = p == null ? scale : Divide(scale, p.lossyScale);
			}
			gameObject.Refresh();
		}

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.children.Find(c => c.name == part);
				if (t == null)
				{
					return null;
				}
			}
			return t;
		}

		public IEnumerator GetEnumerator()
		{
			// Enumerates a copy of the child list, so reparenting children inside a foreach still
			// visits each once; Unity walks the live list by index and skips some.
			return children.ToArray().GetEnumerator();
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 q = localPosition + localRotation * Vector3.Scale(localScale, p);
			return parentField == null ? q : parentField.TransformPoint(q);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = parentField == null ? p : parentField.InverseTransformPoint(p);
			return Divide(Quaternion.Inverse(localRotation) * (q - localPosition), localScale);
		}

		// Moves along the object's own axes (Space.Self).
		public void Translate(Vector3 translation)
		{
			position += rotation * translation;
		}

		public void Translate(float x, float y, float z)
		{
			Translate(new Vector3(x, y, z));
		}

		static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
		}
	}
}
