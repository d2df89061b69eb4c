// Replacement for PlayMaker's stock BoolTest action: sends its event while a bool is true.
namespace HutongGames.PlayMaker.Actions
{
    public class BoolTest : FsmStateAction
    {
        public FsmBool boolVariable;
        public FsmEvent isTrue;
        public bool everyFrame;

        public override void Reset()
        {
            boolVariable = null;
            isTrue = null;
            everyFrame = false;
        }

        public override void OnEnter()
        {
            OnUpdate();
            if (!everyFrame)
                Finish();
        }

        public override void OnUpdate()
        {
            if (boolVariable.Value)
                Fsm.Event(isTrue);
        }
    }
}
