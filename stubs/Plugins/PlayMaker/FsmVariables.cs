// Replacement for PlayMaker's FsmVariables: an FSM's named variables.
using System.Collections.Generic;

namespace HutongGames.PlayMaker
{
    public class FsmVariables
    {
        private readonly Dictionary<string, NamedVariable> variables = new Dictionary<string, NamedVariable>();

        /// <summary>The variable of that name; one not declared yet is added with its type's default value.</summary>
        private T Get<T>(string name) where T : NamedVariable, new()
        {
            NamedVariable v;
            if (variables.TryGetValue(name, out v) && v is T)
                return (T)v;
            T created = new T();
            created.Name = name;
            created.UseVariable = true;
            variables[name] = created;
            return created;
        }

        public FsmBool GetFsmBool(string name) { return Get<FsmBool>(name); }
        public FsmInt GetFsmInt(string name) { return Get<FsmInt>(name); }
        public FsmFloat GetFsmFloat(string name) { return Get<FsmFloat>(name); }
        public FsmString GetFsmString(string name) { return Get<FsmString>(name); }
        public FsmGameObject GetFsmGameObject(string name) { return Get<FsmGameObject>(name); }
    }
}
