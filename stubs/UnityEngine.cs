// A plain stand-in for the Unity engine: only what src/ calls, and the player's start.
using System;
using System.Collections;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
    }

    public static class Player
    {
        public static void Main()
        {
            var methods = typeof(Player).Assembly.GetTypes().SelectMany(type => type.GetMethods());
            foreach (var method in methods.Where(method => method.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))))
            {
                // Each call runs every marked public method again, whereas Unity runs such methods
                // once per game load.
                method.Invoke(null, null);
            }
        }
    }

    public class GameObject
    {
        public GameObject(string name)
        {
        }

        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            var component = new T { gameObject = this };
            foreach (var name in new[] { "Awake", "Start" })
            {
                // Awake and Start both run at once, and both must exist as non-public instance
                // methods; Unity calls Start later, before the first frame update, and needs
                // neither.
                typeof(T).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(component, null);
            }
            return component;
        }
    }

    public class MonoBehaviour
    {
        public GameObject gameObject;

        /// <summary>
        /// Does nothing here, while Unity destroys the object.
        /// </summary>
        public static void Destroy(GameObject obj)
        {
        }

        public static void DontDestroyOnLoad(GameObject target)
        {
        }

        public void StartCoroutine(IEnumerator routine)
        {
            // Runs the routine to its end at once, ignoring what it yields; Unity resumes
            // coroutines across frames.
            while (routine.MoveNext())
            {
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text;
    }

    public class UnityWebRequest : HttpRequestMessage
    {
        public enum Result { Success, ConnectionError, ProtocolError }

        private static readonly HttpClient client = new HttpClient();
        public Result result;
        public string error;
        public DownloadHandler downloadHandler;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest { RequestUri = new Uri(uri) };

        public static UnityWebRequest Post(string uri, string postData) =>
            new UnityWebRequest { Method = HttpMethod.Post, RequestUri = new Uri(uri), Content = new StringContent(postData) };

        public void SetRequestHeader(string name, string value) => Headers.TryAddWithoutValidation(name, value);

        /// <summary>
        /// Blocks until the response arrives and returns null, unlike Unity, which returns an
        /// asynchronous operation.
        /// </summary>
        public object SendWebRequest()
        {
            try
            {
                var response = client.Send(this);
                downloadHandler = new DownloadHandler { text = response.Content.ReadAsStringAsync().Result };
                if (!response.IsSuccessStatusCode)
                {
                    result = Result.ProtocolError;
                    error = $"HTTP/{response.Version} {(int)response.StatusCode} {response.ReasonPhrase}";
                }
            }
            catch (HttpRequestException e)
            {
                result = Result.ConnectionError;
                error = e.Message;
            }
            return null;
        }
    }
}
