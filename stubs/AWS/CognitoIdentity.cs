// Stand-in for the AWS SDK for Unity's Amazon.CognitoIdentity: credentials from an identity pool. The identity
// id is made once per pool ("<region>:<guid>"), kept in PlayerPrefs as the Unity SDK keeps it, and forgotten by
// Clear. Answers come on the engine loop.
using System;
using Amazon.Runtime;
using UnityEngine;

namespace Amazon.CognitoIdentity
{
    public class AmazonCognitoIdentityResult<T>
    {
        public AmazonCognitoIdentityResult(T response, Exception exception)
        {
            Response = response;
            Exception = exception;
        }

        public T Response { get; }
        public Exception Exception { get; }
    }

    public delegate void AmazonCognitoIdentityCallback<T>(AmazonCognitoIdentityResult<T> result);

    public class CognitoAWSCredentials : AWSCredentials
    {
        readonly string identityPoolId;
        readonly RegionEndpoint region;

        public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
        {
            this.identityPoolId = identityPoolId;
            this.region = region;
        }

        string CacheKey
        {
            get { return "CognitoIdentity:" + identityPoolId; }
        }

        // The id fetched earlier for this pool on this device, or null.
        public string GetCachedIdentityId()
        {
            string id = PlayerPrefs.GetString(CacheKey, string.Empty);
            return id == string.Empty ? null : id;
        }

        // Answers with the cached id, or a new one for this pool, which is then cached.
        public void GetIdentityIdAsync(AmazonCognitoIdentityCallback<string> callback, AsyncOptions options = null)
        {
            string id = GetCachedIdentityId();
            if (id == null)
            {
                id = region.SystemName + ":" + Guid.NewGuid().ToString();
                PlayerPrefs.SetString(CacheKey, id);
            }
            if (callback != null)
            {
                EngineLoop.Post(() => callback(new AmazonCognitoIdentityResult<string>(id, null)));
            }
        }

        // Forgets the cached id, so the next fetch makes a new identity.
        public void Clear()
        {
            PlayerPrefs.DeleteKey(CacheKey);
        }
    }
}
