// Stand-in for the AWS SDK for Unity's low-level DynamoDB client (Amazon.DynamoDBv2: IAmazonDynamoDB,
// AmazonDynamoDBClient) with the Unity SDK's callback forms. Each call is answered from the in-memory tables of
// the client's region (InMemoryTables); the callback comes on the engine loop's next frame.
using System.Collections.Generic;
using Amazon.DynamoDBv2.Model;
using Amazon.Runtime;

namespace Amazon.DynamoDBv2
{
    public interface IAmazonDynamoDB
    {
        void UpdateItemAsync(UpdateItemRequest request, AmazonServiceCallback<UpdateItemRequest, UpdateItemResponse> callback, AsyncOptions options = null);
        void PutItemAsync(PutItemRequest request, AmazonServiceCallback<PutItemRequest, PutItemResponse> callback, AsyncOptions options = null);
        void QueryAsync(QueryRequest request, AmazonServiceCallback<QueryRequest, QueryResponse> callback, AsyncOptions options = null);
        void ScanAsync(ScanRequest request, AmazonServiceCallback<ScanRequest, ScanResponse> callback, AsyncOptions options = null);
        void BatchWriteItemAsync(BatchWriteItemRequest request, AmazonServiceCallback<BatchWriteItemRequest, BatchWriteItemResponse> callback, AsyncOptions options = null);
        void BatchWriteItemAsync(Dictionary<string, List<WriteRequest>> requestItems, AmazonServiceCallback<BatchWriteItemRequest, BatchWriteItemResponse> callback, AsyncOptions options = null);
        void BatchGetItemAsync(BatchGetItemRequest request, AmazonServiceCallback<BatchGetItemRequest, BatchGetItemResponse> callback, AsyncOptions options = null);
    }

    public class AmazonDynamoDBClient : IAmazonDynamoDB
    {
        public AmazonDynamoDBClient(AWSCredentials credentials, RegionEndpoint region)
        {
            Region = region;
        }

        // The region whose tables this client reads and writes.
        internal RegionEndpoint Region { get; }

        InMemoryTable Table(string tableName)
        {
            return InMemoryTables.Table(Region, tableName);
        }

        public void UpdateItemAsync(UpdateItemRequest request, AmazonServiceCallback<UpdateItemRequest, UpdateItemResponse> callback, AsyncOptions options = null)
        {
            ServiceCall.Answer(request, () => Table(request.TableName).Update(request), callback);
        }

        public void PutItemAsync(PutItemRequest request, AmazonServiceCallback<PutItemRequest, PutItemResponse> callback, AsyncOptions options = null)
        {
            ServiceCall.Answer(request, () =>
            {
                Table(request.TableName).Put(request.Item);
                return new PutItemResponse();
            }, callback);
        }

        public void QueryAsync(QueryRequest request, AmazonServiceCallback<QueryRequest, QueryResponse> callback, AsyncOptions options = null)
        {
            ServiceCall.Answer(request, () => Table(request.TableName).Query(request), callback);
        }

        public void ScanAsync(ScanRequest request, AmazonServiceCallback<ScanRequest, ScanResponse> callback, AsyncOptions options = null)
        {
            ServiceCall.Answer(request, () => Table(request.TableName).Scan(request), callback);
        }

        public void BatchWriteItemAsync(Dictionary<string, List<WriteRequest>> requestItems, AmazonServiceCallback<BatchWriteItemRequest, BatchWriteItemResponse> callback, AsyncOptions options = null)
        {
            BatchWriteItemAsync(new BatchWriteItemRequest { RequestItems = requestItems }, callback, options);
        }

        // Every put of the batch is written.
        public void BatchWriteItemAsync(BatchWriteItemRequest request, AmazonServiceCallback<BatchWriteItemRequest, BatchWriteItemResponse> callback, AsyncOptions options = null)
        {
            ServiceCall.Answer(request, () =>
            {
                foreach (KeyValuePair<string, List<WriteRequest>> table in request.RequestItems)
                {
                    foreach (WriteRequest write in table.Value)
                    {
                        Table(table.Key).Put(write.PutRequest.Item);
                    }
                }
                return new BatchWriteItemResponse();
            }, callback);
        }

        // The rows found for the keys, each table's under its name, with only AttributesToGet when given.
        public void BatchGetItemAsync(BatchGetItemRequest request, AmazonServiceCallback<BatchGetItemRequest, BatchGetItemResponse> callback, AsyncOptions options = null)
        {
            ServiceCall.Answer(request, () =>
            {
                BatchGetItemResponse response = new BatchGetItemResponse();
                foreach (KeyValuePair<string, KeysAndAttributes> table in request.RequestItems)
                {
                    List<Dictionary<string, AttributeValue>> rows = new List<Dictionary<string, AttributeValue>>();
                    foreach (Dictionary<string, AttributeValue> key in table.Value.Keys)
                    {
                        Dictionary<string, AttributeValue> row = Table(table.Key).Get(key);
                        if (row != null) rows.Add(InMemoryTable.Project(row, table.Value.AttributesToGet));
                    }
                    response.Responses[table.Key] = rows;
                }
                return response;
            }, callback);
        }
    }
}
