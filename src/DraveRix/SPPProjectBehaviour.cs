/*
 * Defines the event arguments sent after a project build, a per-chapter status holding a flag for
 * each node, and a component that shows or hides its current chapter.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DraveRix
{
public class SPPProjectBuildFinishedEventArgs : EventBusArgs
{
    public SPPProject Project;
    public GameObject ARTarget;
    public SPPProjectBehaviour ProjectBehaviour;
}

internal class SPPChapterBuildStatus
{
    public SPPChapterBehaviour ChapterBehaviour;
    public Dictionary<SPPNode, bool> Flags = new Dictionary<SPPNode, bool>();
}

public class SPPProjectBehaviour : MonoBehaviour
{
    public List<SPPChapterBehaviour> Chapters = new List<SPPChapterBehaviour>();
    public int CurChapter = 0;
    public bool TargetLostDisplay = true;

    public void Show(bool active)
    {
        // CurChapter must index into Chapters; an empty list is skipped.
        if (Chapters.Count > 0)
        {
            Chapters[CurChapter].Show(active);
        }
    }
}
}
