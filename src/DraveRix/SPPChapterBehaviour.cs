using System.Collections.Generic;
using UnityEngine;

namespace DraveRix
{
/// <summary>
/// One chapter of a built project: a child object per node, shown and hidden together.
/// </summary>
public class SPPChapterBehaviour : MonoBehaviour
{
    public SPPChapter Chapter;
    public Dictionary<SPPNode, GameObject> NodeObjects = new Dictionary<SPPNode, GameObject>();

    /// <summary>
    /// Hiding deactivates the chapter, which pauses its playing videos until it is shown again.
    /// </summary>
    public void Show(bool active)
    {
        gameObject.SetActive(active);
    }

    /// <summary>
    /// Puts every node back to the transform its config gives.
    /// </summary>
    public void ResetNodes()
    {
        foreach (var nodeObject in NodeObjects)
        {
            nodeObject.Value.transform.localPosition = nodeObject.Key.Position;
            nodeObject.Value.transform.localRotation = Quaternion.Euler(nodeObject.Key.Rotation);
            nodeObject.Value.transform.localScale = nodeObject.Key.Scale;
        }
    }
}
}
