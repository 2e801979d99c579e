/// <summary>
/// Holds one request's six string fields as public settable properties with no checks, so null or
/// empty values stay as given.
/// </summary>
public class AppRequestsData
{
    public string request_id { get; set; }
    public string sender_uid { get; set; }
    public string data { get; set; }
    public string senderName { get; set; }
    public string requestType { get; set; }
    public string dataValue { get; set; }

    /// <summary>
    /// Arguments map by position, so swapping two arguments still compiles but stores each value
    /// under the other property.
    /// </summary>
    public AppRequestsData(string _request_id, string _sender_uid, string _data, string _senderName, string _requestType, string _dataValue)
    {
        request_id = _request_id;
        sender_uid = _sender_uid;
        data = _data;
        senderName = _senderName;
        requestType = _requestType;
        dataValue = _dataValue;
    }
}
