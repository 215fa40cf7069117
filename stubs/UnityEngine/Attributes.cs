// Stand-in for the Unity engine's script attributes and small enums: the attributes mark code
// and do nothing.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }

    public enum LogType
    {
        Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4
    }

    public enum KeyCode
    {
        Tab = 9, Return = 13, Escape = 27
    }

    public enum RuntimePlatform
    {
        Android = 11, LinuxPlayer = 13
    }

    public enum ForceMode
    {
        Acceleration = 5
    }

    public enum TouchPhase
    {
        Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4
    }
}
