// Stand-in for the AWS SDK for Unity's Amazon.S3 client (IAmazonS3, AmazonS3Client, Amazon.S3.Model) with the
// Unity SDK's callback forms. Objects are files under one folder: the environment variable GAME_S3_FOLDER, or
// else "S3" under Application.persistentDataPath. A bucket is a subfolder and a key is a path relative to it
// ("bucket/a/b" as a bucket name means bucket "bucket" and keys under "a/b/", as S3 reads it). A missing
// bucket or key answers with an exception (NoSuchBucket / NoSuchKey). Answers come on the engine loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Amazon.Runtime;
using Amazon.S3.Model;
using UnityEngine;

namespace Amazon.S3
{
    public interface IAmazonS3
    {
        void ListObjectsAsync(ListObjectsRequest request, AmazonServiceCallback<ListObjectsRequest, ListObjectsResponse> callback, AsyncOptions options = null);
        void GetObjectAsync(string bucketName, string key, AmazonServiceCallback<GetObjectRequest, GetObjectResponse> callback, AsyncOptions options = null);
    }

    public class AmazonS3Client : IAmazonS3
    {
        public AmazonS3Client(AWSCredentials credentials, RegionEndpoint region)
        {
        }

        // The folder that holds the buckets.
        static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("GAME_S3_FOLDER");
                return string.IsNullOrEmpty(folder) ? Path.Combine(Application.persistentDataPath, "S3") : folder;
            }
        }

        static string BucketFolder(string bucketName)
        {
            string folder = Path.Combine(Folder, bucketName);
            if (!Directory.Exists(folder)) throw new AmazonServiceException("NoSuchBucket: The specified bucket does not exist (" + bucketName + ")");
            return folder;
        }

        // The keys under the bucket that start with the prefix, in key order.
        public void ListObjectsAsync(ListObjectsRequest request, AmazonServiceCallback<ListObjectsRequest, ListObjectsResponse> callback, AsyncOptions options = null)
        {
            ServiceCall.Answer(request, () =>
            {
                string folder = BucketFolder(request.BucketName);
                ListObjectsResponse response = new ListObjectsResponse();
                IEnumerable<string> keys = Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                    .Select(f => Path.GetRelativePath(folder, f).Replace(Path.DirectorySeparatorChar, '/'))
                    .Where(k => request.Prefix == null || k.StartsWith(request.Prefix, StringComparison.Ordinal))
                    .OrderBy(k => k, StringComparer.Ordinal);
                foreach (string key in keys) response.S3Objects.Add(new S3Object { Key = key });
                return response;
            }, callback);
        }

        // The object's content, read into ResponseStream.
        public void GetObjectAsync(string bucketName, string key, AmazonServiceCallback<GetObjectRequest, GetObjectResponse> callback, AsyncOptions options = null)
        {
            GetObjectRequest request = new GetObjectRequest { BucketName = bucketName, Key = key };
            ServiceCall.Answer(request, () =>
            {
                int slash = bucketName.IndexOf('/');
                string bucket = slash < 0 ? bucketName : bucketName.Substring(0, slash);
                string fullKey = slash < 0 ? key : bucketName.Substring(slash + 1) + "/" + key;
                string file = Path.Combine(BucketFolder(bucket), fullKey.Replace('/', Path.DirectorySeparatorChar));
                if (!File.Exists(file)) throw new AmazonServiceException("NoSuchKey: The specified key does not exist (" + fullKey + ")");
                return new GetObjectResponse { ResponseStream = new MemoryStream(File.ReadAllBytes(file)) };
            }, callback);
        }
    }
}

namespace Amazon.S3.Model
{
    public class ListObjectsRequest
    {
        public string BucketName { get; set; }
        public string Prefix { get; set; }
    }

    public class S3Object
    {
        public string Key { get; set; }
    }

    public class ListObjectsResponse
    {
        public List<S3Object> S3Objects { get; set; } = new List<S3Object>();
    }

    public class GetObjectRequest
    {
        public string BucketName { get; set; }
        public string Key { get; set; }
    }

    public class GetObjectResponse
    {
        public Stream ResponseStream { get; set; }
    }
}
