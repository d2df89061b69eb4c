/*
 * Runs the fight scene's world: it sets the singleton on Awake, loads the scene and plays the
 * fight music on Start, and sets up the map texture when the map is created. It also forwards
 * GoFighting to the FSM and closes the loading screen.
 */
using UnityEngine;

public class FightingWorld : World
{
    public PlayMakerFSM fsm;
    public static FightingWorld Instance { get; private set; }
    public GameObject Map { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        EventLoadScene();
        SoundMgr.Instance.PlayMusic("FightingMp3");
    }

    void OnMapCreated(GameObject obj)
    {
        Texture texture = obj.renderer.material.mainTexture;
        // The map texture is kept out of saving, filtered trilinearly and clamped at its edges
        // before the map is stored.
        texture.hideFlags = HideFlags.DontSave;
        texture.filterMode = FilterMode.Trilinear;
        texture.wrapMode = TextureWrapMode.Clamp;
        Map = obj;
    }

    public void GoFighting()
    {
        fsm.SendEvent("GoFighting");
    }

    void OnLoadingClose() 
    {
        if (LoadLevelProgress.Instance != null)
        {
            LoadLevelProgress.Instance.Close();
        }
    }
}
