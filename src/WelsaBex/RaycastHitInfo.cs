/*
 * Casts one physics ray, either from the main camera through the mouse or from a set origin and
 * direction, and exposes the stored hit through read-only properties. BuildRayHitInfo must be
 * called before the properties are read, and its result stays until the next call. Every property
 * checks the stored collider and returns a fixed fallback (null, zero, -1 or (-1,-1,-1)) when
 * nothing was hit or no cast has happened yet.
 */
using UnityEngine;

namespace WelsaBex
{
        public class RaycastHitInfo : VeldeTorSerializeBaseV2
        {
                /// <summary>
                /// Marked NonSerialized, so these ray settings are left out of Unity serialization
                /// and start from their initializers; the origin and direction are read only when
                /// RayFromMouse is false.
                /// </summary>
                [System.NonSerialized]
                public Vector3 RayOriginPoint = new Vector3 ();
                [System.NonSerialized]
                public Vector3 RayDirection = new Vector3 ();
                /// <summary>
                /// True by default, so a cast follows the mouse unless a caller switches this off.
                /// </summary>
                [System.NonSerialized]
                public bool RayFromMouse = true;

                /// <summary>
                /// Holds the default struct until the first cast, and its null collider is what
                /// makes every property return its fallback.
                /// </summary>
                private RaycastHit m_HitInfo;

                #region Setter  and Getter
                public int HitTriangleIndex {
                        get {
                                if (m_HitInfo.collider != null) {
                                        return m_HitInfo.triangleIndex;
                                }
                                // -1 is the no-hit answer and lies outside the range of a real
                                // index.
                                return -1;
                        }
                }

                public Vector3 HitPoint
                {
                        get {
                                if (m_HitInfo.collider != null) {
                                        return m_HitInfo.point;
                                } 
                                // Zero is also a real world position, so test HitCollider or
                                // HitGameObject to tell a miss from a hit at the origin.
                                return Vector3.zero;
                        }
                }

                public Transform HitTranform {
                        get {
                                if (m_HitInfo.collider != null) {
                                        return m_HitInfo.transform;
                                }
                                return null;
                        }
                }

                public GameObject HitGameObject
                {
                        get {
                                if (m_HitInfo.collider != null) {
                                        return m_HitInfo.transform.gameObject;
                                }
                                return null;
                        }
                }

                public Vector3 BaryCentricCoordinate
                {
                        get {
                                if (m_HitInfo.collider != null) {
                                        return m_HitInfo.barycentricCoordinate;
                                }
                                return Vector3.zero;
                        }
                }

                public Collider HitCollider
                {
                        get {
                                if (m_HitInfo.collider != null) {
                                        return m_HitInfo.collider;
                                }
                                return null;
                        }
                }

                public float HitDistance
                {
                        get {
                                if (m_HitInfo.collider != null) {
                                        return m_HitInfo.distance;
                                }
                                // A real hit distance is zero or more, so a negative value marks a
                                // miss.
                                return -1;
                        }
                }

                public Vector2 HitLightmapCoord
                {
                        get {
                                if (m_HitInfo.collider != null) {
                                        return m_HitInfo.lightmapCoord;
                                }
                                return Vector2.zero;
                        }
                }

                public Vector3 HitNormal
                {
                        get {
                                if (m_HitInfo.collider != null) {
                                        return m_HitInfo.normal;
                                }
                                // (-1,-1,-1) cannot be a unit normal, so it marks a miss.
                                return new Vector3 (-1, -1, -1);
                        }
                }

                public Rigidbody HitRigidbody
                {
                        get {
                                if (m_HitInfo.collider != null) {
                                        return m_HitInfo.rigidbody;
                                }
                                return null;
                        }
                }

                public Vector2 HitTextureCoord
                {
                        get {
                                if (m_HitInfo.collider != null) {
                                        return m_HitInfo.textureCoord;
                                }
                                return Vector2.zero;
                        }
                }

                public Vector2 HitTextureCoord2
                {
                        get {
                                if (m_HitInfo.collider != null) {
                                        return m_HitInfo.textureCoord2;
                                }
                                return Vector2.zero;
                        }
                }
                #endregion

                /// <summary>
                /// The hit is written straight into m_HitInfo and the boolean result of the cast is
                /// not kept, so a miss shows only through the properties' fallbacks.
                /// </summary>
                public void BuildRayHitInfo()
                {
                        Ray ray;
                        if (RayFromMouse) {
                                // Camera.main must exist whenever the mouse ray is used.
                                ray = Camera.main.ScreenPointToRay (Input.mousePosition);
                        } else {
                                ray = new Ray (RayOriginPoint, RayDirection);
                        }
                        // No distance or layer mask is passed, so the ray is unbounded and tests
                        // against the default raycast layers.
                        Physics.Raycast (ray, out m_HitInfo);
                }
        }
}
