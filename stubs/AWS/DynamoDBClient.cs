// Stand-in for the AWS SDK for Unity's low-level DynamoDB client (Amazon.DynamoDBv2: IAmazonDynamoDB,
// AmazonDynamoDBClient) with the Unity SDK's callback forms. Each call is answered from the in-memory tables of
// the client's region (InMemoryTables); the callback comes on the engine loop's next frame.
using System.Collections.Generic;
using System.Linq;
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
        void BatchWriteItemAsync(Dictionary<string, List<WriteRequest>> requestItems, AmazonServiceCallback<BatchWriteItemRequest, BatchWriteItemResponse> callback, AsyncOptions options = null);
        void BatchGetItemAsync(BatchGetItemRequest request, AmazonServiceCallback<BatchGetItemRequest, BatchGetItemResponse> callback, AsyncOptions options = null);
    }

    public class AmazonDynamoDBClient : IAmazonDynamoDB
    {
        public AmazonDynamoDBClient(AWSCredentials credentials, RegionEndpoint region)
        {
            // The credentials are ignored here, while the SDK's client signs each request with
            // them.
            Region = region;
        }

        // The region whose tables this client reads and writes.
        internal RegionEndpoint Region { get; }

        /// <summary>
        /// An unknown table name gives an empty table here, while the service answers
        /// ResourceNotFoundException.
        /// </summary>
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

        // Every put of the batch is written. As the service does, a batch of more than 25 puts, or one that names
        // the same key twice in a table, is refused whole and nothing is written.
        public void BatchWriteItemAsync(BatchWriteItemRequest request, AmazonServiceCallback<BatchWriteItemRequest, BatchWriteItemResponse> callback, AsyncOptions options = null)
        {
            ServiceCall.Answer(request, () =>
            {
                if (request.RequestItems.Sum(t => t.Value.Count) > 25)
                    throw InMemoryTable.Invalid("Too many items requested for the BatchWriteItem call");
                foreach (KeyValuePair<string, List<WriteRequest>> table in request.RequestItems)
                {
                    InMemoryTable t = Table(table.Key);
                    List<WriteRequest> writes = table.Value;
                    // The duplicate check is skipped while the table's key is unknown, while the
                    // service always knows the key and refuses such a batch.
                    for (int i = 0; i < writes.Count; i++)
                        for (int j = 0; j < i; j++)
                            if (t.HashKey != null && t.SameKey(writes[i].PutRequest.Item, writes[j].PutRequest.Item))
                                throw InMemoryTable.Invalid("Provided list of item keys contains duplicates");
                }
                foreach (KeyValuePair<string, List<WriteRequest>> table in request.RequestItems)
                {
                    // Puts are applied one by one, so if Put refuses one (a missing key or a bad
                    // number), the earlier puts stay written, while the service refuses such a
                    // batch whole. Deletes cannot be sent at all, since WriteRequest here carries
                    // only a PutRequest.
                    foreach (WriteRequest write in table.Value)
                    {
                        Table(table.Key).Put(write.PutRequest.Item);
                    }
                }
                return new BatchWriteItemResponse();
            }, callback);
        }

        // The rows found for the keys, each table's under its name, with only AttributesToGet when given. As the
        // service does, more than 100 keys, or the same key twice in a table, is refused whole.
        public void BatchGetItemAsync(BatchGetItemRequest request, AmazonServiceCallback<BatchGetItemRequest, BatchGetItemResponse> callback, AsyncOptions options = null)
        {
            ServiceCall.Answer(request, () =>
            {
                if (request.RequestItems.Sum(t => t.Value.Keys.Count) > 100)
                    throw InMemoryTable.Invalid("Too many items requested for the BatchGetItem call");
                foreach (KeyValuePair<string, KeysAndAttributes> table in request.RequestItems)
                {
                    InMemoryTable t = Table(table.Key);
                    List<Dictionary<string, AttributeValue>> keys = table.Value.Keys;
                    for (int i = 0; i < keys.Count; i++)
                        for (int j = 0; j < i; j++)
                            if (t.HashKey != null && t.SameKey(keys[i], keys[j]))
                                throw InMemoryTable.Invalid("Provided list of item keys contains duplicates");
                }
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
