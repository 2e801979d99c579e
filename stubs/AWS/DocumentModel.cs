// Stand-in for the AWS SDK's Amazon.DynamoDBv2.DocumentModel. The files only declare a field of type Table
// (DataBaseManager.cs) and never call it, so the type carries no members.
namespace Amazon.DynamoDBv2.DocumentModel
{
    public class Table
    {
    }
}
