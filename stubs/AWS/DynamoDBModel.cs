// Stand-in for the AWS SDK's Amazon.DynamoDBv2.Model (the low-level requests and responses) and the
// string constants of Amazon.DynamoDBv2 that they carry. Only the members the game's files use.
using System.Collections.Generic;
using Amazon.Runtime;

namespace Amazon.DynamoDBv2
{
    /// <summary>
    /// Only EQ is declared here, while the SDK also declares LT, GT, BETWEEN, BEGINS_WITH and
    /// others; here those must be made from a string.
    /// </summary>
    public class ComparisonOperator : ConstantClass
    {
        public static readonly ComparisonOperator EQ = new ComparisonOperator("EQ");

        public ComparisonOperator(string value) : base(value)
        {
        }

        public static implicit operator ComparisonOperator(string value)
        {
            return value == null ? null : new ComparisonOperator(value);
        }
    }

    public class ReturnConsumedCapacity : ConstantClass
    {
        public static readonly ReturnConsumedCapacity TOTAL = new ReturnConsumedCapacity("TOTAL");

        public ReturnConsumedCapacity(string value) : base(value)
        {
        }

        public static implicit operator ReturnConsumedCapacity(string value)
        {
            return value == null ? null : new ReturnConsumedCapacity(value);
        }
    }

    public class Select : ConstantClass
    {
        public Select(string value) : base(value)
        {
        }

        public static implicit operator Select(string value)
        {
            return value == null ? null : new Select(value);
        }
    }
}

namespace Amazon.DynamoDBv2.Model
{
    // One attribute's value: a string (S) or a number written as text (N).
    public class AttributeValue
    {
        /// <summary>
        /// Only the string and number forms exist here, while the SDK's AttributeValue also has
        /// BOOL, NULL, B, SS, NS, L and M.
        /// </summary>
        public string S { get; set; }
        public string N { get; set; }
    }

    public class Condition
    {
        public ComparisonOperator ComparisonOperator { get; set; }
        public List<AttributeValue> AttributeValueList { get; set; } = new List<AttributeValue>();
    }

    public class QueryRequest
    {
        public string TableName { get; set; }
        public string IndexName { get; set; }
        public string KeyConditionExpression { get; set; }
        public Dictionary<string, Condition> KeyConditions { get; set; }
        public Dictionary<string, AttributeValue> ExpressionAttributeValues { get; set; }
        public bool ScanIndexForward { get; set; } = true;
        public Dictionary<string, AttributeValue> ExclusiveStartKey { get; set; }
        /// <summary>
        /// No response here reports consumed capacity, so this setting has no effect, while the
        /// SDK's QueryResponse then carries ConsumedCapacity.
        /// </summary>
        public ReturnConsumedCapacity ReturnConsumedCapacity { get; set; }
        public int Limit { get; set; }
        public string ProjectionExpression { get; set; }
        public Select Select { get; set; }
    }

    public class QueryResponse
    {
        public List<Dictionary<string, AttributeValue>> Items { get; set; } = new List<Dictionary<string, AttributeValue>>();
        public Dictionary<string, AttributeValue> LastEvaluatedKey { get; set; } = new Dictionary<string, AttributeValue>();
    }

    public class ScanRequest
    {
        public string TableName { get; set; }
        public string FilterExpression { get; set; }
        public Dictionary<string, AttributeValue> ExpressionAttributeValues { get; set; }
        public Dictionary<string, AttributeValue> ExclusiveStartKey { get; set; }
    }

    public class ScanResponse
    {
        public List<Dictionary<string, AttributeValue>> Items { get; set; } = new List<Dictionary<string, AttributeValue>>();
        public Dictionary<string, AttributeValue> LastEvaluatedKey { get; set; } = new Dictionary<string, AttributeValue>();
    }

    public class UpdateItemRequest
    {
        public string TableName { get; set; }
        public Dictionary<string, AttributeValue> Key { get; set; }
        public string UpdateExpression { get; set; }
        public Dictionary<string, string> ExpressionAttributeNames { get; set; }
        public Dictionary<string, AttributeValue> ExpressionAttributeValues { get; set; }
    }

    public class UpdateItemResponse
    {
    }

    public class PutItemRequest
    {
        public string TableName { get; set; }
        public Dictionary<string, AttributeValue> Item { get; set; }
    }

    public class PutItemResponse
    {
    }

    public class PutRequest
    {
        public Dictionary<string, AttributeValue> Item { get; set; }
    }

    public class WriteRequest
    {
        public PutRequest PutRequest { get; set; }
    }

    public class BatchWriteItemRequest
    {
        public Dictionary<string, List<WriteRequest>> RequestItems { get; set; }
    }

    // The stand-in writes every put of a batch, so nothing is ever left unprocessed.
    public class BatchWriteItemResponse
    {
        public Dictionary<string, List<WriteRequest>> UnprocessedItems { get; set; } = new Dictionary<string, List<WriteRequest>>();
    }

    public class KeysAndAttributes
    {
        public List<Dictionary<string, AttributeValue>> Keys { get; set; }
        public List<string> AttributesToGet { get; set; }
    }

    public class BatchGetItemRequest
    {
        public Dictionary<string, KeysAndAttributes> RequestItems { get; set; }
    }

    public class BatchGetItemResponse
    {
        public Dictionary<string, List<Dictionary<string, AttributeValue>>> Responses { get; set; } = new Dictionary<string, List<Dictionary<string, AttributeValue>>>();
        // The stand-in reads every key of a batch, so none is ever left unprocessed.
        public Dictionary<string, KeysAndAttributes> UnprocessedKeys { get; set; } = new Dictionary<string, KeysAndAttributes>();
    }
}
