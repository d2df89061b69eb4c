// Stand-in for UnityEngine's script attributes: SerializeField marks a private field as saved in views; HideInInspector is a marker only.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }
}
