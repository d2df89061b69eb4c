/*
 * Reads a named color property from one of a GameObject's renderer materials into an FSM color
 * variable when the state is entered, then finishes at once. The material index and the
 * shared-material flag together choose the material to read.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Get a texture from a material on a GameObject")]
	[ActionCategory(ActionCategory.Material)]
	public class GetMaterialColor : FsmStateAction
	{
		[RequiredField]
		[CheckForComponent(typeof(Renderer))]
		public FsmOwnerDefault gameObject;
		public FsmInt materialIndex;
		[UIHint(UIHint.NamedColor)]
		public FsmString namedColor;
		[UIHint(UIHint.Variable)]
		[RequiredField]
		public FsmColor storedColor;
		public bool getFromSharedMaterial;

		public override void Reset()
		{
			gameObject = null;
			materialIndex = 0;
			namedColor = "_Color";
			storedColor = null;
			getFromSharedMaterial = false;
		}

		public override void OnEnter()
		{
			DoGetMaterialTexture();
			
			// Finish follows a single read, so the color is taken once per state entry and not
			// tracked afterwards.
			Finish();
		}

		void DoGetMaterialTexture()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			// With no target the method returns quietly and the stored color keeps its previous
			// value.
			if (go == null) return;

			if (go.renderer == null)
			{
				LogError("Missing Renderer!");
				return;
			}

			string _name = namedColor.Value;
			// An empty property name falls back to "_Color", the same default that Reset sets.
			if (_name == string.Empty) _name = "_Color";
			
			// Index 0 reads the main or shared material directly. Any other index is read only
			// when it is below materials.Length. For example, with two materials, index 1 is read,
			// but index 2 matches no branch and stores nothing.
			if (materialIndex.Value == 0 && !getFromSharedMaterial)
			{
				// get from main material
				storedColor.Value = go.renderer.material.GetColor(_name);
			} else if (materialIndex.Value == 0 && getFromSharedMaterial)
			{
				storedColor.Value = go.renderer.sharedMaterial.GetColor(_name);
			} else if (go.renderer.materials.Length > materialIndex.Value && !getFromSharedMaterial)
			{
				Material[] materials = go.renderer.materials;
				storedColor.Value = go.renderer.materials[materialIndex.Value].GetColor(_name);
				go.renderer.materials = materials;
			} else if (go.renderer.materials.Length > materialIndex.Value && getFromSharedMaterial)
			{
				Material[] materials = go.renderer.sharedMaterials;
				storedColor.Value = go.renderer.sharedMaterials[materialIndex.Value].GetColor(_name);
				go.renderer.sharedMaterials = materials;
			}
			
		}
	}
}
