/*
 * Pools particle effects by prefab name. PlayParticle reuses an instance that is not active in the
 * hierarchy, or loads a new one from Resources. playParticle then plays it for one main-module
 * duration inside a DOTween sequence. When that sequence is killed, including on normal
 * completion, the particle is stopped and moved under an inactive container, which marks it free
 * for reuse.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ParticleManager : MonoBehaviour {

    private static ParticleManager _instance;

    [SerializeField]
    private string _resourcesPath = "Prefabs/VFX/PREFAB/";
    private GameObject _particlePoolContainer;

    private Dictionary<string, List<ParticleSystem>> _particlePool;


	public static ParticleManager Instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = FindObjectOfType<ParticleManager>();
            }

            if(_instance == null)
            {
                GameObject go = new GameObject("Particle Manager");
                _instance = go.AddComponent<ParticleManager>();              
            }
            return _instance;
        }
    }

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        _particlePool = new Dictionary<string, List<ParticleSystem>>();
        // Because this container is inactive, every child counts as inactive in the hierarchy, and
        // PlayParticle treats those children as available.
        _particlePoolContainer = new GameObject("POOL::ParticleOjbect");
        _particlePoolContainer.transform.SetParent(this.transform);
        _particlePoolContainer.SetActive(false);
    }

    private void Update()
    {
       
    }

    /// <summary>
    /// Method to play the particle
    /// </summary>
    /// <param name="argNewPos"></param>
    /// <param name="argPrefName"></param>
    public void PlayParticle(Vector3 argNewPos,string argPrefName)
    {
        List<ParticleSystem> list;
        if (!_particlePool.ContainsKey(argPrefName))
        {
            _particlePool.Add(argPrefName, new List<ParticleSystem>());
        }
        list = _particlePool[argPrefName];
        for (int i = 0; i < list.Count; i++)
        {
            if(!list[i].gameObject.activeInHierarchy)
            {
                // The particle must move back under the active manager before playing; under the
                // container it would stay inactive in the hierarchy.
                list[i].transform.SetParent(this.transform);
                playParticle(list[i], argNewPos);
                return;
            }
        }
        // The prefab at _resourcesPath plus the name needs a ParticleSystem on its root object for
        // GetComponent to find.
        GameObject obj = Instantiate(Resources.Load(_resourcesPath + argPrefName)) as GameObject;
        obj.transform.SetParent(this.transform);
        obj.name = "Particle:" + argPrefName;
        list.Add(obj.GetComponent<ParticleSystem>());
        playParticle(list[list.Count-1], argNewPos);
    }

    private void playParticle(ParticleSystem argParticle,Vector3 argNewPos)
    {
        if(argParticle != null)
        {
            argParticle.transform.position = argNewPos;
            argParticle.gameObject.SetActive(true);
            Sequence seq = DOTween.Sequence();
            // The shared id lets DOTween.Kill("Particle") end every running effect early, and each
            // one then returns to the pool through OnKill.
            seq.SetId("Particle");
            seq.AppendCallback(() =>
            {
                if (argParticle != null)
                {
                    argParticle.Play();
                }
            });
            seq.AppendInterval(argParticle.main.duration);
            seq.OnKill(()=> {
                if (argParticle != null)
                {
                    argParticle.Stop();
                    argParticle.transform.SetParent(_particlePoolContainer.transform);
                }
            });
        }
    }
}
