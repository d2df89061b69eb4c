/*
 * Plays the owner's AudioSource and, if a volume is given, sets it after Play is called. The
 * action finishes in the same frame. If the target resolves to null, nothing plays.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
  [ActionCategory(ActionCategory.Audio)]
  [Tooltip("Plays the Audio Clip set with Set Audio Clip or in the Audio Source inspector on a Game Object. Optionally plays a one shot Audio Clip.")]
  public class AudioPlay2 : FsmStateAction
  {
    [RequiredField]
    [CheckForComponent(typeof(AudioSource))]
    [Tooltip("The GameObject with the AudioSource component.")]
    public FsmOwnerDefault gameObject;
    
    [HasFloatSlider(0f, 1f)]
    public FsmFloat volume;

    private AudioSource audio;

    public override void Reset()
    {
      gameObject = null;
      volume = 1f;
    }

    public override void OnEnter()
    {
      GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
      if (go != null)
      {
        audio = go.audio;
        audio.Play();

        // Volume is applied only when the variable is not None. Reset defaults it to 1, so an
        // unedited action plays at full volume.
        if(!volume.IsNone)
          audio.volume = volume.Value;
      }

      Finish();
    }
  }
}
