/*
 * Makes this object copy a Bone2D's world position and rotation every LateUpdate, finding the bone
 * lazily from a serialized Transform.
 */
using UnityEngine;

namespace Anima2D
{
	public class Control : MonoBehaviour
	{
		[SerializeField]
		Transform m_BoneTransform;
		
		Bone2D m_CachedBone;

		public Color color {
			get {
				if(m_CachedBone) {
					Color col = m_CachedBone.color;
					col.a = 1f;
					return col;
				}
				
				return Color.white;
			}
		}
		
		public Bone2D bone{
			get{
				// Drops the cached bone when the Transform has been reassigned, so the next check
				// fetches the Bone2D from the new Transform.
				if(m_CachedBone && m_BoneTransform != m_CachedBone.transform)
				{
					m_CachedBone = null;
				}
				
				if(!m_CachedBone && m_BoneTransform)
				{
					m_CachedBone = m_BoneTransform.GetComponent<Bone2D>();
				}
				
				return m_CachedBone;
			}
			
			set{
				m_BoneTransform = value.transform;
			}
		}
		
		void Start ()
		{
		}
		
		void LateUpdate ()
		{
			if(bone)
			{
				transform.position = bone.transform.position;
				transform.rotation = bone.transform.rotation;
			}
		}
	}
}
