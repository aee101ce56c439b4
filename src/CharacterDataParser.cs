/*
 * Loads the characterInfo1 XML text asset from Resources, sets the character_id element under the
 * document's last child to "10", and saves the result under the StreamingAssets Resources folder.
 */
using System.Xml;
using UnityEngine;

public class CharacterDataParser {
    public CharacterDataParser () {
    }

    public void loadCharacterXml() {
        TextAsset xmlAsset = (TextAsset)Resources.Load("characterInfo1");
        XmlDocument xmlDocument = new XmlDocument ();
        // With no resolver, external resources referenced by the XML are not fetched during
        // loading.
        xmlDocument.XmlResolver = null;
        xmlDocument.LoadXml (xmlAsset.text);

        XmlNode nodeItem = xmlDocument.LastChild;

        nodeItem.SelectSingleNode ("character_id").InnerText = "10";

        string xmlPath = Application.streamingAssetsPath.ToString() + "/Resources/" + "characterInfo1" +  ".xml";
        xmlDocument.Save(xmlPath);
    }
}
