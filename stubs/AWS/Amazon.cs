// Stand-in for the AWS SDK for Unity's core (Amazon, Amazon.Runtime): regions, the SDK-wide settings, credentials
// and the result/callback shape that every Unity-SDK service call answers with. Callbacks come on the engine loop.
using System;
using UnityEngine;

namespace Amazon
{
    // An AWS region. DynamoDB keeps one set of tables per region (see Amazon.DynamoDBv2.InMemoryTables).
    public class RegionEndpoint
    {
        public static readonly RegionEndpoint USEast1 = new RegionEndpoint("us-east-1");
        public static readonly RegionEndpoint USWest2 = new RegionEndpoint("us-west-2");
        public static readonly RegionEndpoint APNortheast2 = new RegionEndpoint("ap-northeast-2");

        RegionEndpoint(string systemName)
        {
            SystemName = systemName;
        }

        public string SystemName { get; }

        public override string ToString()
        {
            return SystemName;
        }
    }

    // SDK-wide settings. The HTTP option is kept as set; the stand-in makes no HTTP calls.
    public static class AWSConfigs
    {
        public enum HttpClientOption { UnityWWW, UnityWebRequest }

        public static HttpClientOption HttpClient { get; set; } = HttpClientOption.UnityWWW;
    }
}

namespace Amazon.Runtime
{
    // Credentials a client is built with.
    public abstract class AWSCredentials
    {
    }

    // Options of an asynchronous call; the files pass null.
    public class AsyncOptions
    {
    }

    // An error answered by a service, as the SDK raises it (for example S3's NoSuchKey).
    public class AmazonServiceException : Exception
    {
        public AmazonServiceException(string message) : base(message)
        {
        }
    }

    // The answer of a service call: Response on success, Exception (null on success) on failure. On failure
    // Response is an empty response object.
    public class AmazonServiceResult<TRequest, TResponse>
    {
        public AmazonServiceResult(TRequest request, TResponse response, Exception exception)
        {
            Request = request;
            Response = response;
            Exception = exception;
        }

        public TRequest Request { get; }
        public TResponse Response { get; }
        public Exception Exception { get; }
    }

    public delegate void AmazonServiceCallback<TRequest, TResponse>(AmazonServiceResult<TRequest, TResponse> responseObject);

    // Base of the SDK's string-valued constants (ComparisonOperator, Select, …), which also take plain strings.
    public class ConstantClass
    {
        protected ConstantClass(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public override string ToString()
        {
            return Value;
        }
    }

    // Runs a service call now and hands its answer to the callback on the engine loop's next frame, never
    // inside the call, as the Unity SDK does.
    internal static class ServiceCall
    {
        internal static void Answer<TRequest, TResponse>(TRequest request, Func<TResponse> operation, AmazonServiceCallback<TRequest, TResponse> callback)
            where TResponse : new()
        {
            AmazonServiceResult<TRequest, TResponse> result;
            try
            {
                result = new AmazonServiceResult<TRequest, TResponse>(request, operation(), null);
            }
            catch (Exception e)
            {
                result = new AmazonServiceResult<TRequest, TResponse>(request, new TResponse(), e);
            }
            if (callback != null)
            {
                EngineLoop.Post(() => callback(result));
            }
        }
    }
}
