/*
 * Holds the pool that the game's particle effects and score popups are spawned from
 * (ParticlePool.Spawn("name") / Despawn) and the pool's root, where despawned markers are put back.
 * Nothing in the scene makes it, so it is made on first use: a root object "ParticlePool" that
 * survives scene loads, with the SpawnPool on it. Its prefabs are the gameplay effects, found under
 * the Resources folder "GamePlay" (where the game keeps its other effect prefabs). Spawned score
 * popups are moved under the root's "Score_Parent1".."Score_Parent4" holders, found through the
 * instance's parent, so the root has those four children.
 */
using PathologicalGames;
using UnityEngine;

public static class ParticleSpawner
{
    static SpawnPool pool;

    public static SpawnPool ParticlePool
    {
        get
        {
            if (pool == null) CreatePool();
            return pool;
        }
    }

    public static Transform PartiplePoolRoot
    {
        get { return ParticlePool.transform; }
    }

    static void CreatePool()
    {
        GameObject root = new GameObject("ParticlePool");
        Object.DontDestroyOnLoad(root);
        for (int i = 1; i <= 4; i++)
            new GameObject("Score_Parent" + i).transform.SetParent(root.transform, false);
        pool = root.AddComponent<SpawnPool>();
        pool.poolName = "GamePlay";
    }
}
