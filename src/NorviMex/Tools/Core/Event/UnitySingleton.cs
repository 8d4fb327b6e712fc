/*
 * Lazily provides one instance of a MonoBehaviour type. The first read of Instance adopts an
 * active scene object or creates one, optionally makes it survive scene loads, and calls
 * Initialise, which hooks scene-load notifications. OnDestroy unhooks them and clears the cached
 * instance, so the next read repeats the lookup.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace NorviMex.Tools.Core.Event
{
    /// <summary>
    /// Be aware this will not prevent a non singleton constructor
    ///   such as `T myT = new T();`
    /// To prevent that, add `protected T () {}` to your singleton class.
    /// </summary>
    public abstract class UnitySingleton<T> : MonoBehaviour where T : UnitySingleton<T>
    {
        private static T s_instance;
        public bool dontDestroyOnLoad = true;

        public static T Instance
        {
            get
            {
                // Unity's overloaded == also treats a destroyed object as null. When several
                // candidates are active, the last one in the returned array wins.
                if (s_instance == null)
                {
                    var allInstances = FindObjectsOfType<T>();
                    for(int i = 0; i < allInstances.Length; i += 1)
                    {
                        if (allInstances[i].gameObject.activeInHierarchy)
                        {
                            s_instance = allInstances[i];
                        }
                        else
                        {
                            Destroy(s_instance);
                        }
                    }

                    if (s_instance == null)
                    {
                        s_instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }

                    if(s_instance.dontDestroyOnLoad)
                    {
                        // DontDestroyOnLoad works only on root objects, so the object is detached
                        // from any parent first.
                        s_instance.transform.SetParent(null);
                        DontDestroyOnLoad(s_instance);
                    }

                    s_instance.Initialise();
                }
                return s_instance;
            }
        }

        protected virtual void Initialise()
        {
            SceneManager.sceneLoaded += SceneLoaded;
        }

        protected virtual void SceneLoaded(Scene scene, LoadSceneMode arg1)
        {

        }

        public static bool IsInstanciated
        {
            // Reads the cache without the side effect of the Instance getter, which may create an
            // object.
            get { return s_instance != null; }
        }

        protected virtual void OnDestroy()
        {
            SceneManager.sceneLoaded -= SceneLoaded;

            if (s_instance == this)
                s_instance = null;
        }
    }
}
