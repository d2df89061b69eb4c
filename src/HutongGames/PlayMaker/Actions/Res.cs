/*
 * Places the main player's region model. It first tries an already pooled object named after the
 * player's prefab file. If none is pooled, it requests the asset bundle and waits on wwwOver
 * through the base class updates. Once loading is done, it builds the model from the RoleTemplate
 * prefab under the object currently in gameObject, caches it in the pool, and puts it back into
 * gameObject.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using MsgPack;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Transform)]
    [Tooltip("Creates a Game Object, usually from a Prefab.")]
    public class CreateRegionRole : WWWBase
    {
        [UIHint(UIHint.Variable)]
        [Tooltip("Optional Spawn Point.")]
        public FsmVector3 spawnPoint;
        /// <summary>
        /// This is the prefab's file name from GetFileName. It is used both as the pool key and as
        /// the name of the created object.
        /// </summary>
        private string pathName;

        public override void Reset()
        {
            spawnPoint = null;
        }

        private void OnLoadOver()
        {
            // gameObject must hold the parent before OnLoadOver runs, because the new object
            // replaces that value below.
            UnityEngine.GameObject parent = gameObject.Value;
            UnityEngine.GameObject o = UnGfx.Load("Prefabs/RoleTemplate") as UnityEngine.GameObject;
            UnityEngine.GameObject geminiObj = UnGfx.CreateGemini(o, parent);
            geminiObj.name = pathName;

            if (!spawnPoint.IsNone)
            {
                geminiObj.transform.position = spawnPoint.Value;
            }


            // Registering under pathName and RegionActor is what lets a later AllocateRegionActor
            // call on entry find this object.
            GameObjectPool.CacheObject(geminiObj, pathName,GOPoolType.RegionActor);

            gameObject.Value = geminiObj;
        }

        public override void OnEnter()
        {
            ActorData data = ActorManager.Instance.GetMainPlayer();
            if (data == null)
            {
                Debugger.LogError("Get main player failed");
                Finish();
                return;
            }
            pathName = UnGfx.GetFileName(data.prefabPath);

            UnityEngine.GameObject gemini = GameObjectPool.AllocateRegionActor(pathName);
            if (gemini == null)
            {
                // Clearing wwwOver before the request keeps OnUpdate passing control to the base
                // class until the download finishes.
                wwwOver = false;
                GetAssetBundle(pathName);
            }
            else
            {
                wwwOver = true;
                gameObject.Value = gemini;
                if (!spawnPoint.IsNone)
                {
                    gemini.transform.position = spawnPoint.Value;
                }
                Finish();
            }
        }

        public override void OnUpdate()
        {
            if (wwwOver)
            {
                OnLoadOver();
                Finish();
            }
            else
            {
                base.OnUpdate();
            }

        }

    }
    /// <summary>
    /// A serializable record that pairs a file name with its CRC string.
    /// </summary>
    [Serializable]
    public class CRCFile
    {
        public string name;
        public string crc;
    }
}
