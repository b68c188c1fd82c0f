/*
 * Builds a save snapshot from the inventory held in N5Inven.Static, serializes it to XML and
 * writes it to save_game_xml.xml under Application.persistentDataPath. Save fills the nested DATA
 * classes, turns them into an XML string with SerializeObject, passes that string through
 * Utf8ToUtf16 and hands it to SaveToXMLFile, which replaces any existing file. Clear removes both
 * that file and one encrypted PlayerPrefs entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using System.Security.Cryptography;

public static class N5GameSaveXML {
    /// <summary>
    /// One unit record. TABLE_ID and LEVEL become attributes of a UNIT or UNIT_RESERVE element,
    /// depending on which list holds the record.
    /// </summary>
    [XmlRoot]
    public class DATA_UNIT {
        [XmlAttribute("TABLE_ID")]
        public int TABLE_ID;
        [XmlAttribute("LEVEL")]
        public int LEVEL;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create instances when reading
        /// XML back.
        /// </summary>
        public DATA_UNIT() {
        }
    }


    /// <summary>
    /// One cannon, keyed by its slot. Each of its balls becomes a CANNON_BALL child inside a
    /// CANNON_BALL_LIST wrapper.
    /// </summary>
    [XmlRoot]
    public class DATA_CANNON {
        [XmlAttribute("SLOT")]
        public int SLOT;
        [XmlArray("CANNON_BALL_LIST")]        
        [XmlArrayItem("CANNON_BALL")]
        public List<DATA_CANNON_BALL> listCannonball = new List<DATA_CANNON_BALL>();

        public DATA_CANNON() {
        }
    }

    [XmlRoot]
    public class DATA_CANNON_BALL {
        [XmlAttribute("LEVEL")]
        public int LEVEL;
    }


    /// <summary>
    /// Root of the saved document. Scalar fields become attributes. Each list becomes a wrapper
    /// element holding one child per entry. The lists start non-null, so an empty inventory still
    /// serializes, with no entries inside the wrappers.
    /// </summary>
    [XmlRoot]
    public class DATA {
        [XmlAttribute("LEVEL")]
        public long LEVEL;
        [XmlAttribute("EXP")]
        public long EXP;
        [XmlAttribute("HAVE_GEM")]
        public int HAVE_GEM;
        [XmlAttribute("HAVE_GOLD")]
        public long HAVE_GOLD;
        [XmlAttribute("RECENT_WAVE")]
        public int RECENT_WAVE;
        [XmlAttribute("RECENT_CHALLENGE1")]
        public int RECENT_CHALLENGE1;
        [XmlAttribute("RECENT_CHALLENGE2")]
        public int RECENT_CHALLENGE2;
        [XmlAttribute("RECENT_CHALLENGE3")]
        public int RECENT_CHALLENGE3;
        [XmlAttribute("RECENT_CHALLENGE4")]
        public int RECENT_CHALLENGE4;
        [XmlAttribute("RECENT_CHALLENGE5")]
        public int RECENT_CHALLENGE5;
        [XmlArray("UNIT_LIST")]
        [XmlArrayItem("UNIT")]
        public List<DATA_UNIT> listUnit = new List<DATA_UNIT>();
        [XmlArray("UNIT_RESERVE_LIST")]
        [XmlArrayItem("UNIT_RESERVE")]
        public List<DATA_UNIT> listUnitReserve = new List<DATA_UNIT>();
        [XmlArray("UNITID_EXCLUDE_LIST")]
        [XmlArrayItem("UNIT_EXCLUDE_ID")]
        public List<string> listUnitExclude = new List<string>();
        [XmlArray("CANNON_LIST")]
        [XmlArrayItem("CANNON")]
        public List<DATA_CANNON> listCannon = new List<DATA_CANNON>();
    }

    /// <summary>
    /// Used only by Clear, as the key of the EncryptedPlayerPrefs entry it deletes.
    /// </summary>
    const string saveKey = "__NO07_SG";


    /// <summary>
    /// Extension method that works on any object. The serializer is built from the runtime type,
    /// not from T, so a derived instance is written with its own members.
    /// </summary>
    public static string SerializeObject<T>(this T toSerialize) {
        MemoryStream textWirter = new MemoryStream();
        System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(toSerialize.GetType());
        XmlTextWriter xmlTextWriter = new XmlTextWriter(textWirter, Encoding.UTF8);
        
        xmlSerializer.Serialize(xmlTextWriter, toSerialize);

        // The stream's bytes were written as UTF-8 by the writer above, so they are decoded with
        // the same encoding to get the XML text.
        return System.Text.Encoding.UTF8.GetString(textWirter.ToArray());
    }

    /// <summary>
    /// Copies the current inventory state into a fresh DATA object. Nothing is kept between calls,
    /// so each save is a full snapshot.
    /// </summary>
    public static void Save() {
        DATA dataAll = new DATA();

        dataAll.LEVEL = N5Inven.Static.princessLevel;
        dataAll.EXP = N5Inven.Static.princessExp;
        dataAll.HAVE_GEM = N5Inven.Static.haveGem;
        dataAll.HAVE_GOLD = N5Inven.Static.haveGold;
        dataAll.RECENT_WAVE = N5Inven.Static.waveRecent;
        dataAll.RECENT_CHALLENGE1 = N5Inven.Static.challengeRecent1;
        dataAll.RECENT_CHALLENGE2 = N5Inven.Static.challengeRecent2;
        dataAll.RECENT_CHALLENGE3 = N5Inven.Static.challengeRecent3;
        dataAll.RECENT_CHALLENGE4 = N5Inven.Static.challengeRecent4;
        dataAll.RECENT_CHALLENGE5 = N5Inven.Static.challengeRecent5;
        
        List<N5Inven.Unit> listUnit = N5Inven.Static.GetUnitList();

        for (int i = 0; i < listUnit.Count; i++) {
            N5Inven.Unit unit = listUnit[i];
            // A unit's level is not read from the Unit object. It is looked up by table ID, so two
            // entries with the same tableID are saved with the same level.
            int unitLevel = N5Inven.Static.GetKnightLevel(unit.tableID);

            DATA_UNIT dataUnit = new DATA_UNIT();
            dataUnit.LEVEL = unitLevel;
            dataUnit.TABLE_ID = unit.tableID;
            dataAll.listUnit.Add( dataUnit );
        }

        // The same local is reused for the reserve units, which go into the separate reserve list
        // with the same per-ID level lookup.
        listUnit = N5Inven.Static.GetUnitListReserve();

        for ( int i = 0; i < listUnit.Count; i++ ) {
            N5Inven.Unit unit = listUnit[i];
            int unitLevel = N5Inven.Static.GetKnightLevel(unit.tableID);

            DATA_UNIT dataUnit = new DATA_UNIT();
            dataUnit.LEVEL = unitLevel;
            dataUnit.TABLE_ID = unit.tableID;
            dataAll.listUnitReserve.Add(dataUnit);
        }

        List<N5Inven.Cannon> listCannon = N5Inven.Static.GetCannonList();

        for ( int i = 0; i < listCannon.Count; i++ ) {
            N5Inven.Cannon cannon = listCannon[i];

            DATA_CANNON dataCann = new DATA_CANNON();
            dataCann.SLOT = cannon.cannonSlot;

            // Balls are recorded in the order GetBallList returns them. A cannon with no balls is
            // still saved, with an empty ball list.
            foreach( N5Inven.CannonBall ball in cannon.GetBallList()) {
                DATA_CANNON_BALL dataCannBall = new DATA_CANNON_BALL();
                dataCannBall.LEVEL = ball.level;

                dataCann.listCannonball.Add(dataCannBall);
            }

            dataAll.listCannon.Add(dataCann);
        }

        string data = dataAll.SerializeObject();

        // The text is encoded as UTF-8 bytes, converted to UTF-16 bytes and decoded back into a
        // .NET string before being written.
        string strConvert = Utf8ToUtf16( data );
        
        SaveToXMLFile(strConvert);

    }

    public static string Utf8ToUtf16(string utf8String) {
        // Despite its name, this array holds the UTF-8 bytes of the input.
        byte[] utf16Bytes = System.Text.Encoding.UTF8.GetBytes(utf8String);

        byte[] bytesInUtf8 = System.Text.Encoding.Convert(System.Text.Encoding.UTF8, System.Text.Encoding.Unicode, utf16Bytes);

        // Return a UTF16 encoded string
        return System.Text.Encoding.Unicode.GetString(bytesInUtf8);
    }

    public static IEnumerator Upload() {
        yield break;
    }


    /// <summary>
    /// Writes the string through File.CreateText, whose writer encodes as UTF-8. An existing file
    /// is deleted first, so the new save fully replaces the old one.
    /// </summary>
    public static void SaveToXMLFile(string inXmlData) {
        FileInfo file;
        StreamWriter sw;

        file = new FileInfo(Application.persistentDataPath + "/save_game_xml.xml");

        if (!file.Exists) {
            sw = file.CreateText();
        } else {
            file.Delete();
            sw = file.CreateText();
        }

        sw.Write(inXmlData);
        sw.Close();
        Debug.Log("File written.");
    }

    public static void Load() {
    }  
    
    /// <summary>
    /// Removes both stored forms of the save: the PlayerPrefs key and the XML file.
    /// </summary>
    public static void Clear() {
        EncryptedPlayerPrefs.DeleteKey(saveKey);        
        File.Delete(Application.persistentDataPath + "/save_game_xml.xml");
    }
}
