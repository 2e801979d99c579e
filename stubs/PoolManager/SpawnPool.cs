// Stand-in for PathologicalGames PoolManager's SpawnPool: a component whose object is the pool's group.
// Spawn(name) hands out an instance of the prefab of that name under the group, reusing one that was despawned
// before, else instantiating the Resources object of that name (in the folder named by poolName; the engine
// stand-in gives a placeholder where the art is missing). Despawn deactivates an instance and keeps it for reuse.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public sealed class SpawnPool : MonoBehaviour
    {
        // The pool's name; the stand-in also finds the pool's prefabs under this Resources folder.
        public string poolName = "";

        readonly List<Transform> spawned = new List<Transform>();
        readonly Dictionary<string, List<Transform>> despawned = new Dictionary<string, List<Transform>>();
        readonly Dictionary<Transform, string> prefabOf = new Dictionary<Transform, string>();

        // An instance at the world origin, active, under the pool's group.
        public Transform Spawn(string prefabName)
        {
            Transform inst = null;
            if (despawned.TryGetValue(prefabName, out List<Transform> free))
            {
                free.RemoveAll(t => t == null);
                if (free.Count > 0)
                {
                    inst = free[0];
                    free.RemoveAt(0);
                }
            }
            if (inst == null)
            {
                string path = string.IsNullOrEmpty(poolName) ? prefabName : poolName + "/" + prefabName;
                GameObject prefab = Resources.Load(path) as GameObject;
                if (prefab == null)
                {
                    Debug.LogError("SpawnPool " + poolName + ": no prefab named " + prefabName);
                    return null;
                }
                GameObject go = (GameObject)Instantiate(prefab, transform);
                go.name = prefabName;
                inst = go.transform;
                prefabOf[inst] = prefabName;
            }
            inst.SetParent(transform, false);
            inst.position = Vector3.zero;
            inst.rotation = Quaternion.identity;
            inst.gameObject.SetActive(true);
            spawned.Add(inst);
            return inst;
        }

        // Deactivates the instance where it stands and keeps it for the next Spawn of its prefab.
        public void Despawn(Transform instance)
        {
            if (!spawned.Remove(instance))
            {
                Debug.LogError("SpawnPool " + poolName + ": " + (instance != null ? instance.name : "null") + " not found in SpawnPool");
                return;
            }
            instance.gameObject.SetActive(false);
            string prefabName = prefabOf[instance];
            if (!despawned.TryGetValue(prefabName, out List<Transform> free)) despawned[prefabName] = free = new List<Transform>();
            free.Add(instance);
        }

        // Despawns the instance after the given seconds, unless it has been deactivated meanwhile.
        public void Despawn(Transform instance, float seconds)
        {
            StartCoroutine(DespawnAfterSeconds(instance, seconds));
        }

        IEnumerator DespawnAfterSeconds(Transform instance, float seconds)
        {
            GameObject go = instance.gameObject;
            while (seconds > 0f)
            {
                yield return null;
                if (!go.activeInHierarchy) yield break;
                seconds -= Time.deltaTime;
            }
            Despawn(instance);
        }
    }
}
