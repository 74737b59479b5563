/*
 * Loads one language's strings from an XML resource into two tables, single phrases and phrase
 * arrays, when the singleton wakes, and serves them through static lookups on the singleton
 * instance. A missing key logs an error; GetText then returns the key itself and GetStringsList
 * returns null.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class Localization : Singleton<Localization> {

    Dictionary<string, string> phrases = new Dictionary<string, string>();
    private Dictionary<string, List<string>> phrasesArraysDict = new Dictionary<string, List<string>>();

    void Awake()
    {
        LoadLanguage();
    }

    void LoadLanguage()
    {
        string language = "ch";

        phrases.Clear();
        phrasesArraysDict.Clear();

        string text;
        string path = "Languages/" + language + "/strings";

        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;

        try
        {
            // A missing resource makes the cast yield null and reading text throw, which switches
            // to the English file.
            text = (Resources.Load(path, typeof(TextAsset)) as TextAsset).text;
        }
        catch (System.Exception)
        {
            text = (Resources.Load("Languages/en/strings", typeof(TextAsset)) as TextAsset).text;
        }

        xmlDoc.LoadXml(text);

        XmlNodeList stringNodes = xmlDoc.GetElementsByTagName("string");

        foreach (XmlNode node in stringNodes)
        {
            // The key is the element's first attribute; a later duplicate overwrites an earlier
            // one, and the two-character sequence \n becomes a real newline.
            phrases[node.Attributes[0].InnerText] = node.InnerText.Replace("\\n", "\n");
        }

        XmlNodeList arrayNodes = xmlDoc.GetElementsByTagName("string-array");

        foreach (XmlNode node in arrayNodes)
        {
            foreach (XmlNode item in node.ChildNodes)
            {
                // A key is only created once an array has a child, so an empty array is absent and
                // GetStringsList returns null for it.
                if (!phrasesArraysDict.ContainsKey(node.Attributes[0].InnerText))
                {
                    phrasesArraysDict.Add(node.Attributes[0].InnerText, new List<string>());
                }
                phrasesArraysDict[node.Attributes[0].InnerText].Add(item.InnerText.Replace("\\n", "\n"));
            }
        }
   }

    public string this[string key]
    {
        get { return GetText(key); }
    }

    public static string GetText(string key_name)
    {
        if (!Singleton<Localization>.inst.phrases.ContainsKey(key_name))
        {
            Debug.LogError("phrase not found in translation list: " + key_name);
            return key_name;
        }

        return Singleton<Localization>.inst.phrases[key_name];
    }

    public static List<string> GetStringsList(string key)
    {
        if (!Singleton<Localization>.inst.phrasesArraysDict.ContainsKey(key))
        {
            Debug.LogError("phrase array not found in translation list: " + key);
            return null;
        }

        return Singleton<Localization>.inst.phrasesArraysDict[key];
    }
}
