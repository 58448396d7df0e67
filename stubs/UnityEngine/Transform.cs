// Stand-in for UnityEngine.Transform: a plain TRS hierarchy.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;

		internal Transform()
		{
		}

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				SetParentRaw(value);
				position = p;
				rotation = r;
				localScale = value == null ? s : Vector3.Divide(s, value.lossyScale);
				gameObject.AwakeTree();
			}
		}

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : parentTransform.rotation.Inverse() * value; }
		}

		internal Vector3 lossyScale { get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); } }

		internal Vector3 TransformPoint(Vector3 p)
		{
			p = localPosition + localRotation * Vector3.Scale(localScale, p);
			return parentTransform == null ? p : parentTransform.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentTransform != null)
			{
				p = parentTransform.InverseTransformPoint(p);
			}
			return Vector3.Divide(localRotation.Inverse() * (p - localPosition), localScale);
		}

		internal void SetParentRaw(Transform value)
		{
			parentTransform?.children.RemoveAll(c => ReferenceEquals(c, this));
			parentTransform = value;
			value?.children.Add(this);
		}

		internal Transform[] Children() { return children.ToArray(); }

		/// <summary>
		/// Enumerates a copy of the child list, so reparenting during a foreach skips no child,
		/// unlike Unity, which walks the live list.
		/// </summary>
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}
}
