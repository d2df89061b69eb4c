// Replacement for PlayMaker's FSM variable types (FsmBool, FsmInt, FsmFloat, ...), FsmEvent and FsmOwnerDefault.
using UnityEngine;

namespace HutongGames.PlayMaker
{
    /// <summary>A value an action reads or writes; named when it is one of the FSM's variables.</summary>
    public abstract class NamedVariable
    {
        public string Name;
        public bool UseVariable;

        /// <summary>True when the field is set to use a variable but none is chosen.</summary>
        public bool IsNone
        {
            get { return UseVariable && string.IsNullOrEmpty(Name); }
        }
    }

    public class FsmBool : NamedVariable
    {
        public bool Value;
        public static implicit operator FsmBool(bool value) { return new FsmBool { Value = value }; }
    }

    public class FsmInt : NamedVariable
    {
        public int Value;
        public static implicit operator FsmInt(int value) { return new FsmInt { Value = value }; }
    }

    public class FsmFloat : NamedVariable
    {
        public float Value;
        public static implicit operator FsmFloat(float value) { return new FsmFloat { Value = value }; }
    }

    public class FsmString : NamedVariable
    {
        public string Value = "";
        public static implicit operator FsmString(string value) { return new FsmString { Value = value }; }
    }

    public class FsmVector3 : NamedVariable
    {
        public Vector3 Value;
        public static implicit operator FsmVector3(Vector3 value) { return new FsmVector3 { Value = value }; }
    }

    public class FsmColor : NamedVariable
    {
        public Color Value;
        public static implicit operator FsmColor(Color value) { return new FsmColor { Value = value }; }
    }

    public class FsmGameObject : NamedVariable
    {
        public GameObject Value;
        public static implicit operator FsmGameObject(GameObject value) { return new FsmGameObject { Value = value }; }
    }

    public class FsmObject : NamedVariable
    {
        public Object Value;
        public static implicit operator FsmObject(Object value) { return new FsmObject { Value = value }; }
    }

    /// <summary>An event an action sends through Fsm.Event; states move on it by name.</summary>
    public class FsmEvent
    {
        public readonly string Name;
        public FsmEvent(string name) { Name = name; }
    }

    public enum OwnerDefaultOption { UseOwner, SpecifyGameObject }

    /// <summary>Names a target GameObject: the FSM's owner or a given one.</summary>
    public class FsmOwnerDefault
    {
        public OwnerDefaultOption OwnerOption;
        public FsmGameObject GameObject = new FsmGameObject();
    }

    /// <summary>Data handed along with an event (read by the receiving FSM's actions).</summary>
    public class FsmEventData
    {
        public int IntData;
        public string StringData;
    }
}
