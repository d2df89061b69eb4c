// Replacement for PlayMaker's action attributes and hint enums (editor metadata on action fields).
using System;

namespace HutongGames.PlayMaker
{
    /// <summary>
    /// Editor metadata attributes and hint enums for actions and their fields. Each attribute only
    /// stores its constructor arguments in readonly fields. ActionCategory accepts either a string
    /// or the enum, and the enum is stored as its name.
    /// </summary>
    public enum ActionCategory { UI, StateMachine, Transform, Material, GameObject, Audio }

    public enum UIHint { None, Variable, Prefab, FsmBool, NamedColor, FsmInt }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ActionCategoryAttribute : Attribute
    {
        public readonly string Category;
        public ActionCategoryAttribute(string category) { Category = category; }
        public ActionCategoryAttribute(ActionCategory category) { Category = category.ToString(); }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class ActionSectionAttribute : Attribute
    {
        public readonly string Section;
        public ActionSectionAttribute(string section) { Section = section; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class CheckForComponentAttribute : Attribute
    {
        public readonly Type Type0;
        public CheckForComponentAttribute(Type type) { Type0 = type; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class HasFloatSliderAttribute : Attribute
    {
        public readonly float MinValue;
        public readonly float MaxValue;
        public HasFloatSliderAttribute(float minValue, float maxValue) { MinValue = minValue; MaxValue = maxValue; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class ObjectTypeAttribute : Attribute
    {
        public readonly Type ObjectType;
        public ObjectTypeAttribute(Type objectType) { ObjectType = objectType; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class RequiredFieldAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class TitleAttribute : Attribute
    {
        public readonly string Text;
        public TitleAttribute(string text) { Text = text; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class TooltipAttribute : Attribute
    {
        public readonly string Text;
        public TooltipAttribute(string text) { Text = text; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class UIHintAttribute : Attribute
    {
        public readonly UIHint Hint;
        public UIHintAttribute(UIHint hint) { Hint = hint; }
    }
}
