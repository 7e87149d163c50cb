/*
 * Loads a language XML file from Resources and keeps its root's children in static fields shared
 * by all instances. UpdateLanguage loads the file, stores the language in the saved game data and
 * refreshes every registered label. FindTerm and FindDialogue search the loaded nodes, so
 * UpdateLanguage must run first; OnEnable calls it on the first enable.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml;
using System.Collections.Generic;

public class TranslationSystem : MonoBehaviour
{
    /// <summary>
    /// Labels refreshed by UpdateAllLabels; null entries are skipped.
    /// </summary>
    public static List<FText> labelsList = new List<FText>();

    private static XmlDocument languageXml;
    private static XmlNodeList languageXmlList;

    /// <summary>
    /// Language of the last refresh; a change forces every label to refresh.
    /// </summary>
    public static Languages lastLanguage;

    private void OnEnable()
    {
        if (languageXml == null)
        {
            UpdateLanguage(GlobalGameData.instance.currentData.language);
        }
    }

    static void UpdateAllLabels(bool forceUpdateLabels = false)
    {
        // A language change since the last refresh forces a full relabel even when the caller
        // passed false.
        if (lastLanguage != GlobalGameData.instance.currentData.language)
        {
            forceUpdateLabels = true;
        }

        lastLanguage = GlobalGameData.instance.currentData.language;

        for (int i = 0; i < labelsList.Count; i++)
        {
            if (labelsList[i] != null)
            {
                // Labels with UITranslateText refresh through it. Other labels have originalText
                // cleared, and only active ones reapply their text now.
                if (labelsList[i].GetComponent<UITranslateText>() != null)
                {
                    labelsList[i].GetComponent<UITranslateText>().UpdateText(forceUpdateLabels);
                }
                else
                {
                    if (labelsList[i].gameObject.activeInHierarchy)
                    {
                        labelsList[i].originalText = "";
                        labelsList[i].ApplyText(forceUpdateLabels);
                    }
                    else
                    {
                        labelsList[i].originalText = "";
                    }
                }
            }
        }
    }

    public static void UpdateLanguage(Languages newLanguage, bool forceUpdateLabels = false)
    {
        // The file name is the enum name in lower case under Languages/Final, and a TextAsset must
        // exist there.
        TextAsset file = (TextAsset)Resources.Load("Languages/Final/" + newLanguage.ToString().ToLower(), typeof(TextAsset));
        languageXml = new XmlDocument();
        languageXml.LoadXml(file.text);
        GlobalGameData.instance.currentData.language = newLanguage;
        // The root element must be LanguageData; its children are the sections searched below.
        languageXmlList = languageXml["LanguageData"].ChildNodes;

        UpdateAllLabels(forceUpdateLabels);
    }

    /// <summary>
    /// Returns the text attribute of the first child named element inside a section named
    /// keyElement. The search stops at the first non-empty result, so a later section with the same
    /// name is checked only if an earlier one gave nothing. A missing or empty result becomes a
    /// "text not found" message, which is also upper-cased when upper is set.
    /// </summary>
    public static string FindTerm(string keyElement, string element, bool upper = false)
    {
        string data = string.Empty;
        foreach (XmlNode node in languageXmlList)
        {
            if (node.LocalName == keyElement)
            {
                foreach (XmlNode node2 in node.ChildNodes)
                {
                    if (node2.LocalName == element)
                    {
                        data = node2.Attributes["text"].Value;
                        break;
                    }
                }
            }

            if (string.IsNullOrEmpty(data) == false)
            {
                break;
            }
        }

        if (string.IsNullOrEmpty(data))
        {
            data = "text not found " + keyElement + " element " + element;
        }
        if (upper)
        {
            return data.ToUpper();
        }
        return data;
    }

    /// <summary>
    /// Follows the path Dialogue, then the character name, then "dialogue" plus the ID, so ID "3"
    /// matches an element named dialogue3. It returns that element's children, or null when nothing
    /// matches.
    /// </summary>
    public static XmlNodeList FindDialogue(string characterName, string dialogueID)
    {
        foreach (XmlNode node in languageXmlList)
        {
            if (node.LocalName == "Dialogue")
            {
                foreach (XmlNode node2 in node.ChildNodes)
                {
                    if (node2.LocalName == characterName)
                    {
                        foreach (XmlNode node3 in node2.ChildNodes)
                        {
                            // Entries with no children are skipped, so an empty dialogue element
                            // never matches.
                            if (node3.HasChildNodes && node3.LocalName != null)
                            {
                                if (node3.LocalName == "dialogue" + dialogueID)
                                {
                                    return node3.ChildNodes;
                                }
                            }

                        }
                    }
                }
            }
        }

        return null;
    }
}
