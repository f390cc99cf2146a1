// Stand-in for Vuforia: the object tracker, the camera device and the trackables (printed pages).
// The host sets what the camera sees (TrackableBehaviour.SetSeen); a stopped tracker reports nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public abstract class Tracker
    {
        public bool IsActive { get; private set; }
        public virtual bool Start() { IsActive = true; return true; }
        public virtual void Stop() { IsActive = false; }
    }
    public class ObjectTracker : Tracker { }

    public class TrackerManager
    {
        public static TrackerManager Instance { get; } = new TrackerManager();
        readonly ObjectTracker objectTracker = new ObjectTracker();
        TrackerManager() { objectTracker.Start(); }
        public T GetTracker<T>() where T : Tracker { return objectTracker as T; }
    }

    public class Image
    {
        public enum PIXEL_FORMAT { UNKNOWN_FORMAT, RGB565, RGB888, GRAYSCALE, RGBA8888 }
        public int Width, Height;
        public PIXEL_FORMAT PixelFormat;
    }

    public class CameraDevice
    {
        public static CameraDevice Instance { get; } = new CameraDevice();
        /// <summary>Host: the frame the camera delivers; null until it has one.</summary>
        public Image CurrentImage;
        public Image GetCameraImage(Image.PIXEL_FORMAT format) { return CurrentImage != null && CurrentImage.PixelFormat == format ? CurrentImage : null; }
    }

    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status { NOT_FOUND = -1, UNKNOWN, UNDEFINED, DETECTED, TRACKED, EXTENDED_TRACKED }
        readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();
        public Status CurrentStatus { get; private set; } = Status.NOT_FOUND;
        public void RegisterTrackableEventHandler(ITrackableEventHandler h) { if (!handlers.Contains(h)) handlers.Add(h); }

        /// <summary>Host: the camera sees (TRACKED) or loses (NOT_FOUND) this page.</summary>
        public void SetSeen(bool seen)
        {
            if (!TrackerManager.Instance.GetTracker<ObjectTracker>().IsActive) return;
            var prev = CurrentStatus;
            CurrentStatus = seen ? Status.TRACKED : Status.NOT_FOUND;
            if (prev == CurrentStatus) return;
            foreach (var h in handlers.ToArray()) h.OnTrackableStateChanged(prev, CurrentStatus);
        }
    }

    public class ImageTargetBehaviour : TrackableBehaviour
    {
        /// <summary>The printed page's size in scene units.</summary>
        public Vector2 size = new Vector2(0.21f, 0.297f);
        public Vector2 GetSize() { return size; }
    }
}
