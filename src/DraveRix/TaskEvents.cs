/*
 * Data-only event argument classes that hand results to event handlers: a taken photo's path,
 * size, title and id, a scene id and title, a product verify state with counts, and a camera flag.
 */
using System;

namespace DraveRix {
    public class TakePhotoDoneEventArgs : EventArgs {
        public string Path;
        /// <summary>
        /// Width and height are strings, so handlers must parse them before using them as numbers.
        /// </summary>
        public string PhotoWidth;
        public string PhotoHeight;
        public string Title;
        public string IeId;
    }

    public class SceneConfigQueryCompletedEventArgs : EventArgs {
        public string SceneId;
        public string Title;
    }

    public class ProductVerifyStateChangedEventArgs : EventArgs {
        public ProductVerifyState State;
        public int UsedCount;
        public int TotalCount;
    }

    public class CheckCameraDeviceStatusEventArgs : EventArgs {
        public bool IsBackCamera;
    }
}
