// Stand-in for the Anima2D skeletal animation package: Bone2D (a bone with its colour and length) and Ik2D (an IK
// solver on the effector object), as src/Anima2D/Control.cs and IkGroup.cs use them. Nothing is drawn: UpdateIK
// turns the chain's bones (numBones of them, from the target bone up through its parent bones) so that the
// target bone's tip comes to this object's position, by weight; an enabled Ik2D does so each LateUpdate.
using System.Collections.Generic;
using UnityEngine;

namespace Anima2D
{
    public class Bone2D : MonoBehaviour
    {
        public Color color = Color.white;
        public float length = 1f;

        // The end of the bone, length along its x axis.
        public Vector3 endPosition
        {
            get { return transform.TransformPoint(new Vector3(length, 0f, 0f)); }
        }
    }

    public class Ik2D : MonoBehaviour
    {
        public Bone2D target;
        public int numBones = 1;
        public float weight = 1f;

        void LateUpdate()
        {
            UpdateIK();
        }

        // One cyclic-coordinate-descent pass in the xy plane, from the tip bone to the root of the chain.
        public void UpdateIK()
        {
            if (target == null || weight <= 0f) return;
            List<Bone2D> chain = new List<Bone2D>();
            for (Bone2D bone = target; bone != null && chain.Count < numBones; bone = bone.transform.parent != null ? bone.transform.parent.GetComponent<Bone2D>() : null)
                chain.Add(bone);
            Vector3 goal = transform.position;
            foreach (Bone2D bone in chain)
            {
                Vector3 pivot = bone.transform.position;
                Vector3 toTip = target.endPosition - pivot;
                Vector3 toGoal = goal - pivot;
                if (toTip.sqrMagnitude < 1e-10f || toGoal.sqrMagnitude < 1e-10f) continue;
                float angle = Mathf.Atan2(toTip.x * toGoal.y - toTip.y * toGoal.x, toTip.x * toGoal.x + toTip.y * toGoal.y) * Mathf.Rad2Deg;
                bone.transform.Rotate(new Vector3(0f, 0f, angle * Mathf.Clamp01(weight)), Space.World);
            }
        }
    }
}
