// Stand-in for the RuneFoxMods library, which can't be had here: DynamicBone and
// DynamicBoneCollider hold the settings the plug-in gives them (the bone physics itself is not
// rebuilt), and the two transform and name helpers the plug-in calls.
using System.Collections.Generic;
using UnityEngine;

namespace RuneFoxMods
{
    public class DynamicBone : MonoBehaviour
    {
        public Transform m_Root;
        public float m_Damping;
        public AnimationCurve m_DampingDistrib;
        public float m_Elasticity;
        public AnimationCurve m_ElasticityDistrib;
        public float m_Stiffness;
        public AnimationCurve m_StiffnessDistrib;
        public float m_Inert;
        public AnimationCurve m_InertDistrib;
        public float m_Radius;
        public AnimationCurve m_RadiusDistrib;
        public float m_EndLength;
        public Vector3 m_EndOffset;
        public Vector3 m_Gravity;
        public Vector3 m_Force;
        public List<DynamicBoneCollider> m_Colliders;
        public List<Transform> m_Exclusions;
        public FreezeAxis m_FreezeAxis;

        public enum FreezeAxis
        {
            None,
            X,
            Y,
            Z,
        }
    }

    public class DynamicBoneCollider : MonoBehaviour
    {
        public Direction m_Direction;
        public Vector3 m_Center;
        public Bound m_Bound;
        public float m_Radius;
        public float m_Height;

        public enum Direction
        {
            X,
            Y,
            Z,
        }

        public enum Bound
        {
            Outside,
            Inside,
        }
    }

    public static class TransformExtensions
    {
        /// <summary>Depth first, the transform itself included; null when no name matches.</summary>
        public static Transform FindChildInTree(this Transform transform, string name)
        {
            if (transform.name == name)
            {
                return transform;
            }
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform found = transform.GetChild(i).FindChildInTree(name);
                if (found)
                {
                    return found;
                }
            }
            return null;
        }

        public static string RemoveCloneNaming(this string name) => name.Replace("(Clone)", "");
    }
}
