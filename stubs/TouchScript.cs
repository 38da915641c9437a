// Stand-in for TouchScript, the touch gesture library. Recognising touches is the device's part:
// the host sets a gesture's State (and a pan's WorldDeltaPosition), which raises StateChanged.
using System;
using UnityEngine;

namespace TouchScript.Events
{
    public class GestureStateChangeEventArgs : EventArgs
    {
        public GestureStateChangeEventArgs(Gestures.Gesture.GestureState state)
        {
            State = state;
        }

        public Gestures.Gesture.GestureState State { get; }
    }
}

namespace TouchScript.Gestures
{
    public class Gesture : MonoBehaviour
    {
        public enum GestureState
        {
            Possible,
            Began,
            Changed,
            Ended,
            Cancelled,
            Failed,
            Recognized,
        }

        GestureState m_state;

        public event EventHandler<Events.GestureStateChangeEventArgs> StateChanged;

        public GestureState State
        {
            get => m_state;
            set
            {
                m_state = value;
                StateChanged?.Invoke(this, new Events.GestureStateChangeEventArgs(value));
            }
        }
    }

    public class TapGesture : Gesture
    {
    }

    public class PanGesture : Gesture
    {
        public Vector3 WorldDeltaPosition { get; set; }
    }
}
