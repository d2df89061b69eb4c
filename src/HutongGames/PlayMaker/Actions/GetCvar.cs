/*
 * Looks up the CVar named by name and copies its integer, float and string forms into whichever of
 * iValue, fValue and strValue are not None. It then finishes in the same frame.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.StateMachine)]
	public class GetCvar : FsmStateAction
	{
		[TitleAttribute("Cvar name")]
		[RequiredField]
		public FsmString name;
		
		[ActionSection("Storage")]
		[UIHint(UIHint.Variable)]
		public FsmInt iValue;
		
		[UIHint(UIHint.Variable)]
		public FsmFloat fValue;
		
		[UIHint(UIHint.Variable)]
		public FsmString strValue;
		
		/// <summary>
		/// Each field gets a literal default here: empty strings for the name and string output,
		/// and zeros for the numbers.
		/// </summary>
		public override void Reset()
		{
			this.name = "";
			this.strValue = "";
			this.iValue = 0;
			this.fValue = 0.0f;
		}
		
		public override void OnEnter()
		{
			CVar cv = CVar.GetCvar(this.name.Value);
			if (!this.iValue.IsNone)
			{
				// set int
				iValue.Value = cv.Integer;
			}
			if (!this.fValue.IsNone)
			{
				//set float
				fValue.Value = cv.Floating;
			}
			if (!this.strValue.IsNone)
			{
				//set string
				strValue.Value = cv.StrValue;
			}
			Finish();
		}
	}
}
