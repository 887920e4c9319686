/*
 * Creates one persistent Twitch manager when the game loads and, on startup, asks the Twitch API
 * for drop entitlements. The JSON reply is parsed into the two serializable response classes. A
 * matching benefit id is added to the costume manager's shared unlock collection, which
 * CheckTwitchReward later reads. The order is fixed by Unity: RuntimeInitialize creates the
 * object, Awake sets Instance, then Start launches the request coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Undying
{
    /// <summary>
    /// Marked serializable so JsonUtility can fill it; it maps JSON keys onto fields by exact name.
    /// </summary>
    [System.Serializable]
    public class GetDropsEntitlementsResponse
    {
        /// <summary>
        /// Filled from the top-level "data" array of the reply body.
        /// </summary>
        public DropEntitlement[] data;
    }

    /// <summary>
    /// Field names use snake_case so they match the JSON keys JsonUtility looks for.
    /// </summary>
    [System.Serializable]
    public class DropEntitlement
    {
        public string id;
        public string benefit_id;
        public string timestamp;
        public string user_id;
        public string game_id;
        public string fulfillment_status;
        public string last_updated;
    }

    // TwitchManager is a singleton.
    public class TwitchManager : MonoBehaviour
    {
        private const bool TwitchRewardCostumeEnabled = true;
        /// <summary>
        /// The environment variable is read on every access, and the built-in URL applies only when
        /// it is unset.
        /// </summary>
        private static string TwitchAPIBaseUrl => System.Environment.GetEnvironmentVariable("TWITCH_API_BASE_URL") ?? "https://api.twitch.tv/helix";
        private const string clientId = "YOUR_CLIENT_ID";
        private const string accessToken = "YOUR_ACCESS_TOKEN";

        /// <summary>
        /// Assigned in Awake, so it points at the most recently created manager.
        /// </summary>
        public static TwitchManager Instance;


        /// <summary>
        /// Unity calls this once at startup, and adding the component runs Awake on the new object.
        /// </summary>
        [RuntimeInitializeOnLoadMethod]
        public static void RuntimeInitialize()
        {
            var twitchManager = new GameObject("TwitchManager");
            twitchManager.AddComponent<TwitchManager>();
        }

        private void Awake()
        {
            // A newer manager replaces an older one by destroying the old GameObject, so only the
            // latest instance stays alive.
            if (Instance != null)
            {
                Destroy(Instance.gameObject);
            }
            Instance = this;
            DontDestroyOnLoad(Instance.gameObject);
        }

        // Start is called before the first frame update
        void Start()
        {
            // Start runs after Awake, so Instance is already assigned when the request begins.
            StartCoroutine(GetDropsEntitlements());
        }


        private IEnumerator GetDropsEntitlements()
        {
            string url = TwitchAPIBaseUrl + "/entitlements/drops?game_id=513050";
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                request.SetRequestHeader("Client-ID", clientId);
                request.SetRequestHeader("Authorization", "Bearer " + accessToken);

                // The coroutine pauses here until the request finishes.
                yield return request.SendWebRequest();

                // Only these two results log an error; any other result goes on to parsing.
                if (request.result == UnityWebRequest.Result.ProtocolError || request.result == UnityWebRequest.Result.ConnectionError)
                {
                    Debug.LogError(request.error);
                }
                else
                {
                    Debug.Log(request.downloadHandler.text);
                    GetDropsEntitlementsResponse response = JsonUtility.FromJson<GetDropsEntitlementsResponse>(request.downloadHandler.text);
                    // Each entitlement is checked, so a given benefit id is added once per
                    // matching entitlement.
                    foreach (DropEntitlement entitlement in response.data)
                    {
                        // Iterate the entitlements to unlock a costume.
                        if (entitlement.benefit_id == "Anling_012_Body")
                        {
                            Debug.Log("Anling_012_Body");
                            // Adds to the shared collection that CheckTwitchReward searches.
                            Undying.Costumes.CostumeManager.AdditionalUnlockedCostumes.Add(entitlement.benefit_id);
                        }
                    }
                }
            }
        }

        private IEnumerator UpdateDropsEntitlements(string entitlementId)
        {
            // Waits one frame before building the request.
            yield return null;
            string url = $"{TwitchAPIBaseUrl}/entitlements/drops";
            string data = string.Empty;

            // Sends a POST with an empty body, then handles the reply the same way as the GET.
            using (UnityWebRequest request = UnityWebRequest.Post(url, data))
            {
                request.SetRequestHeader("Client-ID", clientId);
                request.SetRequestHeader("Authorization", "Bearer " + accessToken);

                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ProtocolError || request.result == UnityWebRequest.Result.ConnectionError)
                {
                    Debug.LogError(request.error);
                }
                else
                {
                    Debug.Log(request.downloadHandler.text);

                    GetDropsEntitlementsResponse response = JsonUtility.FromJson<GetDropsEntitlementsResponse>(request.downloadHandler.text);
                    foreach (DropEntitlement entitlement in response.data)
                    {
                        // Iterate the entitlements to unlock a costume.
                        if (entitlement.benefit_id == "Anling_012_Body")
                        {
                            Debug.Log("Anling_012_Body");
                            Undying.Costumes.CostumeManager.AdditionalUnlockedCostumes.Add(entitlement.benefit_id);
                        }
                    }
                }
            }
        }

        public bool CheckTwitchReward(string rewardId)
        {
            // Returns false until the coroutine has added the id, so calls made before the reply
            // arrives report no reward.
            return TwitchRewardCostumeEnabled && Undying.Costumes.CostumeManager.AdditionalUnlockedCostumes.Contains(rewardId);
        }
    }
}
