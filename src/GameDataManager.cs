/*
 * Loads the Facebook-related XML into xdoc_fbData on Awake. On first run it copies a bundled
 * resource to persistent storage, and it saves the document after each change to its FBReqData
 * entries. Lookup and removal find an entry by its MeId, FbId and Data attributes, and the lookup
 * returns the stored TimeStamp as a double. Update_Level_Data separately passes matching local
 * level records to UserProfile, filling in a missing episode number first. The node methods
 * dereference xdoc_fbData, so they depend on Awake having run.
 */
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using UnityEngine;

public class GameDataManager : Singleton<GameDataManager>
{
    [HideInInspector]
    public XDocument xdoc_fbData;
    public string FbData_XML_Name = "FacebookData.xml";

    private void Awake()
    {
        Parse_DataFiles();
    }

    public void Update_Level_Data(List<int> lstUpdatedLocalLevelNo, List<LevelData> lstCurrentLocalData)
    {
        // For each updated level number, the first record in lstCurrentLocalData with that LevelNo
        // is updated. Numbers with no match are skipped, and a number repeated in the input list
        // updates the same record again.
        for (int i = 0; i < lstUpdatedLocalLevelNo.Count; i++)
        {
            if (lstCurrentLocalData.FindIndex(f => f.LevelNo == lstUpdatedLocalLevelNo[i]) > -1)
            {
                var _uniqueLevelData_ = lstCurrentLocalData.Find(f => f.LevelNo == lstUpdatedLocalLevelNo[i]);

                // An EpisodeNumber of 0 counts as unset, so it is derived from the level number
                // through UserProfile before the record is stored.
                if (_uniqueLevelData_.EpisodeNumber == 0)
                    _uniqueLevelData_.EpisodeNumber = UserProfile.instance.GetEpisodeNumberFromLevelNumber(_uniqueLevelData_.LevelNo);

                UserProfile.instance.UpdateLevelData(_uniqueLevelData_);
            }
        }
    }

    #region FacebookData_XML

    /// <summary>
    /// If the persistent copy exists it is parsed directly. Otherwise the bundled
    /// DataFiles/FacebookData resource is parsed, saved to persistent storage, and then reloaded
    /// from that saved file, so later reads and saves use the persistent copy.
    /// </summary>
    private void Parse_DataFiles()
    {
        if (XMLParser.FileExists(FbData_XML_Name, XMLParser.FileLocation.PersistantResource))
        {
            xdoc_fbData = XMLParser.ParseXML(FbData_XML_Name, XMLParser.FileLocation.PersistantResource, false);
        }

        else
        {
            xdoc_fbData = XMLParser.ParseXML("DataFiles/FacebookData", XMLParser.FileLocation.ApplicationResource, false);
            XMLParser.SaveXML(xdoc_fbData, FbData_XML_Name, false);

            xdoc_fbData = null;
            xdoc_fbData = XMLParser.ParseXML(FbData_XML_Name, XMLParser.FileLocation.PersistantResource, false);
        }
    }

    /// <summary>
    /// This loads from a different store, PlayerPrefs under the FacebookData key: an empty stored
    /// string falls back to the bundled resource and writes it back, while any other value is
    /// parsed as XML.
    /// </summary>
    void ConnectfacebookdataXml()
    {
        string _xmlData = PlayerPrefs.GetString("FacebookData");

        if (_xmlData == string.Empty || _xmlData == string.Empty)
        {
            xdoc_fbData = XDocument.Parse(Resources.Load("DataFiles/FacebookData").ToString());

            CommitfacebookDataXML();
        }

        else
        {
            xdoc_fbData = XDocument.Parse(_xmlData);
        }

        _xmlData = string.Empty;
    }

    public void CommitfacebookDataXML()
    {
        // The whole document is written as text and saved at once; this throws if xdoc_fbData is
        // null.
        PlayerPrefs.SetString("FacebookData", xdoc_fbData.ToString());
        PlayerPrefs.Save();
    }

    /*========<< <FACEBOOK SEND LIFE NODE>>==========*/

    public void Insert_FBAppRequestNode(string meId, string fbId, string data, string timeStamp)
    {
        // A new FBReqData element is appended without checking for an existing one with the same
        // MeId, FbId and Data, so duplicates can build up; lookup and removal act only on the
        // first match.
        xdoc_fbData.Root.Add(new XElement("FBReqData", new XAttribute("MeId", meId), new XAttribute("FbId", fbId), new XAttribute("Data", data), new XAttribute("TimeStamp", timeStamp)));
        XMLParser.SaveXML(xdoc_fbData, FbData_XML_Name, false);
    }

    public double Get_RequestTimeStamp(string meId, string fbId, string data)
    {
        // Returns 0 when no entry matches, which puts a missing entry at the earliest possible
        // time.
        double _time = 0;
        XElement xDataNode = xdoc_fbData.Descendants("FBReqData").Where(fbIndex => fbIndex.Attribute("MeId").Value.ToString() == meId && fbIndex.Attribute("FbId").Value == fbId && fbIndex.Attribute("Data").Value == data).FirstOrDefault();
        if (xDataNode != null)
        {
            // double.Parse throws if the stored TimeStamp is not a valid number.
            _time = double.Parse(xDataNode.Attribute("TimeStamp").Value);
        }
        return _time;
    }

    public void Remove_FBAppRequestNode(string meId, string fbId, string data)
    {
        XElement xDataNode = xdoc_fbData.Descendants("FBReqData").Where(fbIndex => fbIndex.Attribute("MeId").Value.ToString() == meId && fbIndex.Attribute("FbId").Value == fbId && fbIndex.Attribute("Data").Value == data).FirstOrDefault();
        if (xDataNode != null)
        {
            xDataNode.Remove();
            // The file is rewritten only when a node was actually removed.
            XMLParser.SaveXML(xdoc_fbData, FbData_XML_Name, false);
        }
    }
    /*=====<< <FACEBOOK SEND LIFE NODE END> >======*/
    #endregion
}
