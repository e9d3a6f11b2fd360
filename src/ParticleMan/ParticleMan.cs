/*
 * Keeps a lazily created, single pool of particle effects. The constructor loads every prefab
 * under the Resources path as a type. It then builds a "Particle Pool" object holding ten inactive
 * copies of each type. PlayParticle takes a copy that is not playing, reactivates it and places it
 * at a position or on a parent, then plays it. If no copy is free, nothing plays.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace ParticleMan
{
    public class ParticleMan
    {
        private class ParticleType
        {
            public string name;
            public ParticleSystem particle;
            public List<ParticleSystem> pList;
        }
        const int MAX_PARTICLE_COUNT = 10;
        const string PARTICLE_POOL_NAME = "Particle Pool";
        const string PARTICLE_PATH = "Zenrodor_Particles/Particles";

        static ParticleMan _instance = null;
        public static ParticleMan instance
        {
            get
            {
                // The first access builds the instance, which loads prefabs and builds the pool at
                // that moment.
                _instance = _instance == null ? new ParticleMan() : _instance;
                return _instance;
            }
        }

        GameObject pool = null;
        List<ParticleType> particleTypes = new List<ParticleType>();

        public ParticleMan()
        {
            GameObject[] gObjs = Resources.LoadAll<GameObject>(PARTICLE_PATH);
            foreach(GameObject gObj in gObjs)
            {
                ParticleType pType = new ParticleType();
                pType.name = gObj.name;
                pType.particle = gObj.GetComponent<ParticleSystem>();
                pType.pList = new List<ParticleSystem>();
                particleTypes.Add(pType);
            }

            InitParticlePool();
        }

        public void InitParticlePool()
        {
            GameObject find = GameObject.Find(PARTICLE_POOL_NAME);
            // When an object with the pool name already exists, no copies are made and pool stays
            // null, so each type keeps the list it had.
            if(find != null)
            {
                return;
            }

            pool = new GameObject();
            pool.name = PARTICLE_POOL_NAME;
            foreach(ParticleType pType in particleTypes)
            {
                List<ParticleSystem> pList = new List<ParticleSystem>();
                for(int i = 0; i < MAX_PARTICLE_COUNT; i++)
                {
                    GameObject toMake = GameObject.Instantiate(pType.particle.gameObject);
                    toMake.transform.parent = pool.transform;
                    toMake.name = pType.name;
                    toMake.layer = 11;
                    toMake.SetActive(false);
                    pList.Add(toMake.GetComponent<ParticleSystem>());
                }
                pType.pList = pList;
            }
        }

        public void PlayParticle(Vector3 position)
        {
            // Chooses any loaded type with equal odds.
            int randP = UnityEngine.Random.Range(0, particleTypes.Count);
            PlayParticle(particleTypes[randP].name, position);
        }
        public void PlayParticle(string name, Vector3 position)
        {
            PlayParticle(name, position, Quaternion.identity);
        }
        public void PlayParticle(string name, Vector3 position, Quaternion rotation)
        {
            PlayParticle(name, position, rotation, null);
        }
        public void PlayParticle(string name, Vector3 position, Quaternion rotation, Transform parent)
        {
            if(particleTypes.Count <= 0)
            {
                return;
            }

            ParticleSystem p = LookForParticle(name);
            if(p == null || p.gameObject == null)
            {
                return;
            }

            // Turning the stored inactive copy off and then on again activates it whether or not
            // it was active before.
            p.gameObject.SetActive(false);
            p.gameObject.SetActive(true);
            
            if(parent == null)
            {
                p.transform.rotation = rotation;
                p.transform.position = position;
            }
            else
            {
                // With a parent, the position and rotation arguments are ignored. The copy stays
                // under that parent rather than returning under the pool object.
                p.transform.SetParent(parent);
                p.transform.localPosition = Vector3.zero;
                p.transform.localRotation = Quaternion.identity;
            }
            
            p.Play();

        }
        /// <summary>
        /// Look for a particle of the given type name that is not playing and return it if found, else null
        /// </summary>
        public ParticleSystem LookForParticle(string name)
        {
            // The pool goes with the scene that built it: the first lookup in a later scene builds
            // a new one.
            if(pool == null)
            {
                InitParticlePool();
            }
            foreach (ParticleType aType in particleTypes)
            {
                // Matches by substring, so a requested name finds the first type whose name
                // contains it.
                if (!aType.name.Contains(name))
                {
                    continue;
                }
                foreach(ParticleSystem p in aType.pList)
                {
                    // A copy destroyed with the parent it played on is passed over.
                    if(p == null || p.isPlaying)
                    {
                        continue;
                    }
                    return p;
                }
                // Only the first matching type is searched; when all of its copies are playing the
                // result is null, even if a later type also matches.
                break;
            }
            return null;
        }
    }
}
