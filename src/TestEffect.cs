/*
 * Test harness with one on-screen button that spawns a pooled prefab at the animated object's
 * transform, plays hurt, then returns to idle.
 */
using UnityEngine;
using System.Collections;

public class TestEffect : MonoBehaviour
{
    public Animation anim;
    public Transform prefab;
    public SpawnPool pool;

    Transform root;

    // Use this for initialization
    void Start()
    {
        root = anim.transform;
    }

    void OnGUI()
    {
        if (GUI.Button(new Rect(0, 0, 120, 30), "Test"))
        {
            Transform trans = pool.Spawn(prefab);
            UnGfx.CopyTransformPRS(trans, root);

            AnimationClip clip = anim.GetClip("hurt");
            anim.Play("hurt");
            StartCoroutine(PlayIdle(clip.length));

        }
    }

    /// <summary>
    /// Waits the hurt clip's length before playing idle.
    /// </summary>
    IEnumerator PlayIdle(float time)
    {
        yield return new WaitForSeconds(time);
        anim.Play("idle");
    }
}
