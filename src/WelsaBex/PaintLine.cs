/*
 * Draws freehand strokes that follow the mouse on a plane a fixed distance in front of the main
 * camera, building each stroke from LineRenderers under this object. StartPaint creates the body
 * line and a head cap at the cursor. A coroutine then samples the mouse at each frame end and
 * appends points spaced at least DrawWidth / PaintSmoothDegree apart. StopPaint ends sampling,
 * adds a tail cap at the last point and clears the point list. Every renderer object is tracked in
 * a list so the clear methods can destroy all strokes or only the latest one, and Start must run
 * before painting because it creates the lists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace WelsaBex
{
public class PaintLine : MonoBehaviour
{
        public Color PaintColor;
        public Texture PaintCapTex;
        public Texture PaintStrokeTex;
        /// <summary>
        /// World-space width of both the body and the caps; it also sets the cap length and,
        /// divided by PaintSmoothDegree, the minimum spacing between points.
        /// </summary>
        public float DrawWidth = 1f;
        /// <summary>
        /// Larger values mean closer points: with a width of 1 and a degree of 5, a new point must
        /// be at least 0.2 units from the last one.
        /// </summary>
        public float PaintSmoothDegree = 5f;
        /// <summary>
        /// Added to the camera's near clip distance to place the drawing plane, so a near plane of
        /// 0.3 plus 1.0 puts it 1.3 units ahead; this is read only once, in Start.
        /// </summary>
        public float CameraSpacePosZOffset = 1.0f;

        // 笔画
        private LineRenderer m_MainLineRenderer;
        // 仅用于判断是否正在绘制
        private bool m_Painted;
        /// <summary>
        /// Looked up by name with Shader.Find for every body and cap created.
        /// </summary>
        private const string Pick_Shader_Name = "Transparent/Cutout/Soft Edge Unlit";

        private Vector3 m_StrokeStartPoint;
        // 根据鼠标输入绘制出来的点
        private List<Vector3> m_DrawPoints;
        private Vector3 m_PaintCanvasPos;
        private float m_CameraSpacePosZ;

        private Transform m_PaintCanvasPivot;
        /// <summary>
        /// Holds every renderer object in creation order, which for a finished stroke is body, head
        /// cap, tail cap; ClearLastStroke depends on that grouping of three.
        /// </summary>
        private List<GameObject> m_PaintedStrokes;

        void Start ()
        {
                // Camera.main is read here and in every sample, so a camera tagged MainCamera must
                // exist.
                m_CameraSpacePosZ = Camera.main.nearClipPlane + CameraSpacePosZOffset;
                m_DrawPoints = new List<Vector3> ();
                m_PaintedStrokes = new List<GameObject> ();
                m_PaintCanvasPivot = transform;
        }

        // 创建一个Stroke
        private LineRenderer DrawStroke(Texture strokeTex)
        {
                // The object is registered before it is configured, so every body and cap is
                // tracked for the clear methods and parented under this object's transform.
                GameObject obj = new GameObject ("paintedStroke");
                m_PaintedStrokes.Add (obj);
                obj.transform.SetParent (m_PaintCanvasPivot);

                LineRenderer lineRenderer = obj.AddComponent<LineRenderer> ();
                // Each stroke gets its own material instance, so colour changes affect only
                // strokes drawn afterwards; the clear methods destroy it with the stroke.
                lineRenderer.material = new Material(Shader.Find (Pick_Shader_Name));
                lineRenderer.material.mainTexture = strokeTex;
                lineRenderer.material.color = PaintColor;
                lineRenderer.SetWidth (DrawWidth, DrawWidth);
                return lineRenderer;
        }

        /// <summary>
        /// Caps are short two-point lines of length DrawWidth that run along world up through a
        /// point and use the cap texture.
        /// </summary>
        private void DrawRoundCap(bool IsHeadCap)
        {
                LineRenderer roundCap = DrawStroke (PaintCapTex);
                // The head cap also gives the body its first vertex and the point list its first
                // entry, which the sampling coroutine needs for its distance test;
                // m_MainLineRenderer must already exist at this point.
                if (IsHeadCap) {
                        float screenX = Input.mousePosition.x;
                        float screenY = Input.mousePosition.y;

                        Vector3 pos;
                        pos.x = screenX;
                        pos.y = screenY;

                        // The plane point lies on the camera's forward axis, and its screen depth
                        // is reused so that the mouse position maps onto that plane.
                        m_PaintCanvasPos = Camera.main.transform.TransformPoint (0.0f, 0.0f, m_CameraSpacePosZ);
                        pos.z = Camera.main.WorldToScreenPoint (m_PaintCanvasPos).z;
                        pos = Camera.main.ScreenToWorldPoint (pos);

                        Vector3 startWorldPos = pos - Vector3.up * DrawWidth / 2;
                        Vector3 endWorldPos = pos + Vector3.up * DrawWidth / 2;

                        roundCap.SetVertexCount (2);
                        roundCap.SetPosition (0, startWorldPos);
                        roundCap.SetPosition (1, endWorldPos);

                        m_MainLineRenderer.SetVertexCount (m_DrawPoints.Count + 1);
                        m_MainLineRenderer.SetPosition (m_DrawPoints.Count, pos);
                        m_DrawPoints.Add (pos);
                } else {
                        // The tail cap reuses the last accepted point, so it must run before
                        // ResetPaint clears the list.
                        Vector3 pos = m_DrawPoints[m_DrawPoints.Count - 1];

                        Vector3 startWorldPos = pos - Vector3.up * DrawWidth / 2;
                        Vector3 endWorldPos = pos + Vector3.up * DrawWidth / 2;

                        roundCap.SetVertexCount (2);
                        roundCap.SetPosition (0, startWorldPos);
                        roundCap.SetPosition (1, endWorldPos);
                }
        }

        private void ResetPaint()
        {
                m_DrawPoints.Clear ();
        }

        void OnDestory ()
        {
                if (PaintCapTex != null) {
                        Destroy (PaintCapTex);
                }
                if (PaintStrokeTex != null) {
                        Destroy (PaintStrokeTex);
                }
                if (m_MainLineRenderer != null) {
                        Destroy (m_MainLineRenderer);
                }
                if (m_DrawPoints != null) {
                        m_DrawPoints.Clear ();
                }
                if (m_PaintedStrokes != null) {
                        m_PaintedStrokes.Clear ();
                }
        }
	
        /// <summary>
        /// Order matters here: the body comes first, then the head cap that fills its first vertex,
        /// then sampling starts.
        /// </summary>
        public void StartPaint()
        {
                m_MainLineRenderer = DrawStroke (PaintStrokeTex);
                DrawRoundCap (true);
                m_Painted = true;
                StartCoroutine (Painting (m_Painted));
        }

        public void StopPaint()
        {
                m_Painted = false;
                // The coroutine loop never sees the flag change because it was handed a copy of
                // true, so stopping all coroutines is what ends sampling.
                StopAllCoroutines ();
                DrawRoundCap (false);
                ResetPaint ();
        }

        public void ClearPaintedStrokes()
        {
                foreach (GameObject stroke in m_PaintedStrokes) {
                        Destroy (stroke.GetComponent<LineRenderer> ().material);
                        Destroy (stroke);
                }
                m_PaintedStrokes.Clear ();
        }
        
        /// <summary>
        /// For example, with 7 tracked objects this destroys indices 6, 5 and 4 together with their
        /// materials; with fewer than 3 objects nothing happens.
        /// </summary>
        public void ClearLastStroke()
        {
                // 一笔有3个GameObject (包括2个RoundCap，一个MainBody)
                if (m_PaintedStrokes.Count / 3 > 0) {
                        int lastStrokeIndex = m_PaintedStrokes.Count - 1;
                        for (int i = 0; i < 3; ++i) {
                                int objIndex = lastStrokeIndex - i;
                                Destroy (m_PaintedStrokes[objIndex].GetComponent<LineRenderer> ().material);
                                Destroy (m_PaintedStrokes[objIndex]);
                                m_PaintedStrokes.RemoveAt (objIndex);
                        }
                }
        }
	
        // 笔画绘制
        IEnumerator Painting(bool StartPainting)
        {
                // Waits first, so the first sample is taken at the end of the frame in which
                // StartPaint ran.
                do {
                        yield return new WaitForEndOfFrame ();
                        float screenX = Input.mousePosition.x;
                        float screenY = Input.mousePosition.y;

                        Vector3 pos;
                        pos.x = screenX;
                        pos.y = screenY;

                        m_PaintCanvasPos = Camera.main.transform.TransformPoint (0.0f, 0.0f, m_CameraSpacePosZ);
                        pos.z = Camera.main.WorldToScreenPoint (m_PaintCanvasPos).z;
                        pos = Camera.main.ScreenToWorldPoint (pos);
                        // A point that exactly repeats any earlier one is skipped; otherwise it is
                        // kept only if it is far enough from the last point, which grows the body
                        // by one vertex.
                        if (!m_DrawPoints.Contains (pos)) {
                                float distance = Vector3.Distance (m_DrawPoints[m_DrawPoints.Count - 1], pos);
                                if (distance >= DrawWidth / PaintSmoothDegree) {
                                        m_MainLineRenderer.SetVertexCount (m_DrawPoints.Count + 1);
                                        m_MainLineRenderer.SetPosition (m_DrawPoints.Count, pos);
                                        m_DrawPoints.Add (pos);
                                }
                        }
                } while (StartPainting); 
        }
}
}
