// Stand-in for the DeltaDNA analytics SDK: records each event in a list (and prints it), answers engagements locally.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DeltaDNA
{
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                    if (instance == null)
                    {
                        GameObject gameObject = new GameObject(typeof(T).Name);
                        DontDestroyOnLoad(gameObject);
                        instance = gameObject.AddComponent<T>();
                    }
                }
                return instance;
            }
        }
    }

    public class GameEvent
    {
        public GameEvent(string name)
        {
            Name = name;
            Parameters = new Dictionary<string, object>();
        }

        public string Name { get; private set; }
        public Dictionary<string, object> Parameters { get; private set; }

        public GameEvent AddParam(string key, object value)
        {
            Parameters[key] = value;
            return this;
        }

        public override string ToString()
        {
            List<string> parameters = new List<string>();
            foreach (KeyValuePair<string, object> parameter in Parameters)
            {
                parameters.Add(parameter.Key + "=" + parameter.Value);
            }
            return Name + " {" + string.Join(", ", parameters) + "}";
        }
    }

    public class Engagement
    {
        public Engagement(string decisionPoint)
        {
            DecisionPoint = decisionPoint;
        }

        public string DecisionPoint { get; private set; }
    }

    public class DDNA : Singleton<DDNA>
    {
        private readonly List<GameEvent> recordedEvents = new List<GameEvent>();

        public bool HasStarted { get; private set; }
        public List<GameEvent> RecordedEvents { get { return recordedEvents; } }

        public void StartSDK()
        {
            HasStarted = true;
            Debug.Log("DDNA: started");
        }

        /// <summary>
        /// Events are only kept in this list and logged here; the real SDK queues them and uploads
        /// them to its server.
        /// </summary>
        public void RecordEvent(GameEvent gameEvent)
        {
            recordedEvents.Add(gameEvent);
            Debug.Log("DDNA: " + gameEvent);
        }

        public void RequestEngagement(Engagement engagement, Action<Engagement> onCompleted, Action<Exception> onError)
        {
            if (!HasStarted)
            {
                onError(new InvalidOperationException("DDNA has not started"));
                return;
            }
            Debug.Log("DDNA: engagement " + engagement.DecisionPoint);
            // The engagement comes back at once and unchanged, with no request made; the real SDK
            // asks its server and fills in the response.
            onCompleted(engagement);
        }
    }
}
