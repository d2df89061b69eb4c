// Replacement for PlayMaker's stock BoolTest action: sends one event when a bool is true, another when false.
namespace HutongGames.PlayMaker.Actions
{
    public class BoolTest : FsmStateAction
    {
        public FsmBool boolVariable;
        public FsmEvent isTrue;
        public FsmEvent isFalse;
        public bool everyFrame;

        public override void Reset()
        {
            boolVariable = null;
            isTrue = null;
            isFalse = null;
            everyFrame = false;
        }

        public override void OnEnter()
        {
            Fsm.Event(boolVariable.Value ? isTrue : isFalse);
            if (!everyFrame)
                Finish();
        }

        public override void OnUpdate()
        {
            Fsm.Event(boolVariable.Value ? isTrue : isFalse);
        }
    }
}
