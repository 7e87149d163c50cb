/*
 * Converts localisation data both ways. ExportLanguagesCSV walks a reference English XML and
 * writes one CSV row per text entry, filling the language columns from a translated CSV.
 * GenerateXmlFilesFromTranslation reads that CSV back into one XML file per language. Both first
 * call GetTranslatedTableData, which flattens the CSV with SplitCsv and deals the fields into
 * translatedTableData. A pipe-separated key built from each XML path joins the two formats, and
 * EditXml parses the same key to rebuild nodes. keyList tracks keys already handled, and the XML
 * fields are shared working state that the button methods release through ClearVariables.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using System.IO;
using System;

public class ExportLanguageDataToCSV : MonoBehaviour
{
    public TextAsset translatedTable;
    public TextAsset referenceEnglishXml;
    public Languages[] languageList;

    [HideInInspector]
    public XmlDocument xmlInstance;
    [HideInInspector]
    public XmlNode docNode;
    [HideInInspector]
    public XmlNode rootNode;
    [HideInInspector]
    public XmlNodeList xmlList;


    /// <summary>
    /// Column-major table built from the translated CSV: index 0 holds keys, 1 the English
    /// reference and 2 + i the text for languageList[i], with all columns sharing one row index. It
    /// stays null when no translated table is assigned, and the lookups then return "-no text-".
    /// </summary>
    public string[][] translatedTableData;

    string key;
    /// <summary>
    /// Keys passed to WriteLine so far in the current run; GetTextFromTranslatedData counts them to
    /// tell repeated keys apart. It is reset at the start of each export or generation.
    /// </summary>
    List<string> keyList;
    int currentDialogueLine;
    bool checkingForOptions;

    /// <summary>
    /// Editor entry point for export. It needs the reference XML but not the translated table;
    /// without the table, every language column is written as "-no text-".
    /// </summary>
    public void ExportLanguagesCsvButton()
    {
        if (referenceEnglishXml == null)
        {
            Debug.Log("Reference XML not found!");
            return;
        }

        Debug.Log("Please wait, it may take a while...");

        ExportLanguagesCSV();

        ClearVariables();
    }

    /// <summary>
    /// Releases only the XML working objects; translatedTableData and keyList keep their contents
    /// until the next run rebuilds them.
    /// </summary>
    public void ClearVariables()
    {
        xmlInstance = null;
        docNode = null;
        rootNode = null;
        xmlList = null;
    }

    /// <summary>
    /// Editor entry point for XML generation. With onlyGenerateEnglish set, only the first entry of
    /// languageList is written, whatever language it is.
    /// </summary>
    public void GenerateXmlFilesButton(bool onlyGenerateEnglish = false)
    {
        if (translatedTable == null)
        {
            Debug.Log("Translated table not found!");
            return;
        }

        Debug.Log("Please wait, it may take a while...");

        GenerateXmlFilesFromTranslation(onlyGenerateEnglish);

        ClearVariables();
    }

    public void ExportLanguagesCSV()
    {
        string dataPath = Application.dataPath;
        // In the editor Application.dataPath is the project's Assets folder, so the table lands in
        // Assets/Resources/Languages, and the StreamWriter below replaces any existing file.
        string csvPath = dataPath + "/Resources/Languages/languagesTable.csv";

        // Must run before any WriteLine, which reads translatedTableData for every language
        // column.
        GetTranslatedTableData();
        keyList = new List<string>();

        var sr = new StreamWriter(csvPath);

        xmlInstance = new XmlDocument();
        xmlInstance.LoadXml(referenceEnglishXml.text);

        Debug.Log("Began writing");

        xmlList = xmlInstance["LanguageData"].ChildNodes;

        // Header fields follow the order WriteLine uses: key, English text, then one column per
        // languageList entry in array order. GetTranslatedTableData later skips exactly this many
        // leading fields.
        string csvAssets = "Key,English Reference";

        for (int i = 0; i < languageList.Length; i++)
        {
            csvAssets += "," + languageList[i].ToString();
        }

        sr.WriteLine(csvAssets);

        foreach (XmlNode childNode in xmlList)
        {
            // Any section other than Dialogue is flat: each child becomes the key
            // "Section|Entry|", with its text attribute as the English reference.
            if (childNode.LocalName != "Dialogue")
            {
                foreach (XmlNode textValue in childNode.ChildNodes)
                {
                    string line = childNode.LocalName + "|" + textValue.LocalName + "|";
                    // A child without a text attribute makes the indexer return null, so reading
                    // Value throws.
                    string textToInsert = textValue.Attributes["text"].Value;

                    // Passing false keeps untranslated languages as "-no text-" instead of copying
                    // the English reference into them.
                    WriteLine(line, textToInsert, sr, false);
                }
            }

            if (childNode.LocalName == "Dialogue")
            {
                foreach (XmlNode dgValue in childNode.ChildNodes)
                {
                    foreach (XmlNode valueChild in dgValue.ChildNodes)
                    {
                        // Counts text lines within one dialogue node, so repeated lines get
                        // distinct keys ending in 0, 1, 2 and so on; questions and actions do not
                        // advance it.
                        int lineNr = 0;

                        foreach (XmlNode child in valueChild)
                        {
                            string subLine = "";
                            string keyText = "";
                            string answerProp = "";
                            string dgProps = "";

                            if (child.LocalName == "question")
                            {
                                if (child.Attributes["meteor"] != null)
                                    answerProp = "+meteor";
                                if (child.Attributes["goodbye"] != null)
                                    dgProps = "+goodbye";
                            }

                            // Key layout is "Dialogue|<group>|<number>|<kind and flags>|".
                            // Remove(0, 8) drops the first eight characters of the dialogue node's
                            // name; EditXml puts them back by prefixing "dialogue". Names shorter
                            // than eight characters throw here. Example: node dialogue3 under
                            // group X holding a meteor question gives
                            // "Dialogue|X|3|question+meteor|".
                            subLine = childNode.LocalName + "|" + dgValue.LocalName + "|" + valueChild.LocalName.Remove(0, 8) + "|" + child.LocalName + answerProp + dgProps + "|";

                            if (child.LocalName == "text")
                            {
                                keyText = child.InnerText;

                                WriteLine(subLine + lineNr, keyText, sr, false);

                                lineNr++;
                            }

                            if (child.LocalName == "question")
                            {
                                // Each child of a question is written as an option row whatever
                                // its element name, because generation recreates them all as
                                // option elements.
                                foreach (XmlNode question in child)
                                {
                                    string eventText = "";
                                    if (question.Attributes["event"] != null)
                                        eventText = question.Attributes["event"].Value;

                                    string pText = "";
                                    if (question.Attributes["p"] != null)
                                        pText = question.Attributes["p"].Value;

                                    // Non-empty parts are tagged and pipe-terminated so EditXml
                                    // can tell event from p by prefix. For example, event Open
                                    // with p 2 appends "event = Open|p = 2|".
                                    if (!string.IsNullOrEmpty(eventText))
                                        eventText = "event = " + eventText + "|";

                                    if (!string.IsNullOrEmpty(pText))
                                        pText = "p = " + pText + "|";

                                    keyText = question.InnerText;

                                    // Question options share one key prefix and differ only in
                                    // their event/p parts, so two options with equal event and p
                                    // get the same key; each takes its translation from the row in
                                    // its own place among that key's rows.
                                    WriteLine(subLine + eventText + pText, keyText, sr, false);
                                }
                            }

                            if (child.LocalName == "action")
                            {
                                string eventText = "";
                                if (child.Attributes["event"] != null)
                                    eventText = child.Attributes["event"].Value;

                                string pText = "";
                                if (child.Attributes["p"] != null)
                                    pText = child.Attributes["p"].Value;

                                if (!string.IsNullOrEmpty(eventText))
                                    eventText = "event = " + eventText + "|";

                                if (!string.IsNullOrEmpty(pText))
                                    pText = "p = " + pText + "|";

                                // Actions have no text. This marker makes WriteLine append an
                                // extra -function- field after every language column.
                                keyText = "-function-";

                                WriteLine(subLine + eventText + pText, keyText, sr, false);
                            }
                        }
                    }
                }
            }
        }

        sr.Flush();
        sr.Close();

        Debug.Log("Finish writing");
    }

    /// <summary>
    /// Builds one CSV row: the quoted key, the quoted reference, then one quoted translation per
    /// language in languageList order. The key is added to keyList only after the lookups, so
    /// GetTextFromTranslatedData counts only earlier rows with the same key when choosing which
    /// translated row to read.
    /// </summary>
    public void WriteLine(string keyText, string referenceText, StreamWriter writer, bool replaceEmptyTextWithReferenceEnglish = true)
    {
        string lineToWrite = "\"" + keyText + "\"" + ",\"" + referenceText + "\"";

        bool isFunction = false;

        if (referenceText == "-function-")
            isFunction = true;

        for (int i = 0; i < languageList.Length; i++)
        {
            lineToWrite = lineToWrite + ",\"" + GetTextFromTranslatedData(keyText, languageList[i], replaceEmptyTextWithReferenceEnglish) + "\"";

            if (isFunction)
                lineToWrite += ",-function-";
        }

        keyList.Add(keyText);
        writer.WriteLine(lineToWrite);
    }

    string lastCharacter = "";

    /// <summary>
    /// Linear search over all keys per lookup, so export is quadratic in the entry count. Of the rows
    /// with this key, the one in the same place as this line among the lines already written with
    /// it gives the translation, if it has a real one; otherwise the first row's English reference
    /// is used when allowed.
    /// </summary>
    public string GetTextFromTranslatedData(string keyText, Languages targetLanguage, bool replaceEmptyTextWithReferenceEnglish = true)
    {
        if (translatedTableData == null)
        {
            return "-no text-";
        }

        // The decrement in the loop runs only for matching keys, so the match where it reaches
        // zero is the row in the same place. Example: the third row written with key K gives 2
        // here, and the third row with K in the table is read.
        int earlierRows = keyList.FindAll(writtenKey => writtenKey == keyText).Count;
        for (int i = 0; i < translatedTableData[0].Length; i++)
        {
            if (translatedTableData[0][i] == keyText && earlierRows-- == 0)
            {
                string textToReturn = translatedTableData[2 + GetLanguageId(targetLanguage)][i];
                if (textToReturn != "-no text-")
                    return textToReturn;
            }
        }

        // The fallback takes the English text of the first row with this key, not of the row in
        // the same place.
        if (replaceEmptyTextWithReferenceEnglish)
        {
            for (int i = 0; i < translatedTableData[0].Length; i++)
            {
                if (translatedTableData[0][i] == keyText)
                {
                    return translatedTableData[1][i];
                }
            }
        }

        return "-no text-";
    }

    /// <summary>
    /// Direct lookup by row index, used during XML generation where rows are walked in order. A
    /// "-no text-" translation falls back to the English column of the same row.
    /// </summary>
    public string GetTextFromTranslatedData(int keyID, Languages targetLanguage)
    {
        if (translatedTableData == null)
        {
            return "-no text-";
        }

        string textToReturn = translatedTableData[2 + GetLanguageId(targetLanguage)][keyID];

        if (textToReturn != "-no text-")
            return textToReturn;

        if (keyID < translatedTableData[1].Length)
            return translatedTableData[1][keyID];

        return "-no text-";
    }

    /// <summary>
    /// Returns the language's column offset inside translatedTableData, minus two. A language not
    /// in languageList returns 0 and so reads the first language's column.
    /// </summary>
    public int GetLanguageId(Languages targetLanguage)
    {
        for (int i = 0; i < languageList.Length; i++)
        {
            if (languageList[i] == targetLanguage)
                return i;
        }

        return 0;
    }

    /// <summary>
    /// Rebuilds translatedTableData from the translated CSV asset, or sets it to null when none is
    /// assigned.
    /// </summary>
    public void GetTranslatedTableData()
    {
        if (translatedTable == null)
        {
            Debug.Log("Couldnt find the translated table data.");
            translatedTableData = null;
            return;
        }

        Debug.Log("Began the regex split");

        string fileData = translatedTable.text;

        // One flat array of fields for the whole file. Row breaks are not kept, so the loop below
        // rebuilds rows purely by counting columns.
        string[] lines = SplitCsv(fileData);

        Debug.Log("End regex split");

        Debug.Log("Start the trim");

        // Trims quotes, line breaks and commas from both ends of every field; the later passes
        // also trim spaces.
        for (int i = 0; i < lines.Length; i++)
        {
            lines[i] = lines[i].TrimStart(new char[] { '"', '\n', '\r', '"', ',' });
        }

        for (int i = 0; i < lines.Length; i++)
        {
            lines[i] = lines[i].TrimEnd(new char[] { '"', '\n', '\r', '"', ',' });
        }

        for (int i = 0; i < lines.Length; i++)
        {
            lines[i] = lines[i].TrimStart(new char[] { ' ', '"', '\n', '\r', '"', ',' });
        }

        for (int i = 0; i < lines.Length; i++)
        {
            lines[i] = lines[i].TrimEnd(new char[] { ' ', '"', '\n', '\r', '"', ',' });
        }

        Debug.Log("End trim");

        translatedTableData = new string[2 + languageList.Length][];

        for (int i = 0; i < translatedTableData.Length; i++)
        {
            // Integer division runs before CeilToInt, so row capacity is the field count divided
            // by the column count, rounded down. Example: 3 languages give 5 columns, and 50
            // fields give 10 rows. The header uses 5 fields, the other 45 fill rows 0 to 8, and
            // row 9 stays null, which generation skips through its null check.
            translatedTableData[i] = new string[Mathf.CeilToInt(lines.Length / (2 + languageList.Length))];
        }

        // Starts past the header fields, one per column.
        int actualLine = 2 + languageList.Length;
        int column = 0;
        int row = 0;

        // Fields fill the columns in order. This relies on every empty field being quoted, since
        // SplitCsv drops empty unquoted fields and any gap shifts every later value into the
        // wrong column.
        for (; actualLine < lines.Length; actualLine++)
        {
            translatedTableData[column][row] = lines[actualLine];

            // After the last language column, the next field starts a new row at column 0.
            column++;

            if (column > translatedTableData.Length - 1)
            {
                column = 0;
                row++;

                if (row > translatedTableData[0].Length)
                    break;
            }
        }

        Debug.Log("Data inserted in arrays");
    }

    /// <summary>
    /// Splits at a newline or comma only when the text after it holds an even number of quote
    /// marks, meaning the separator lies outside any quoted field. Unlike SplitCsv, it keeps empty
    /// fields and leaves the quotes in place.
    /// </summary>
    public string[] ParseCsvWithRegex(string fileData)
    {
        System.Text.RegularExpressions.Regex regex =
            new System.Text.RegularExpressions.Regex("\n" +                 
                @"(?=(?:[^""]*""[^""]*"")*(?![^""]*""))" + @"|" + 
                ",(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))" +             
                @"", 
                
                System.Text.RegularExpressions.RegexOptions.Multiline
            );

        return regex.Split(fileData);
    }

    /// <summary>
    /// Hand-written splitter: quoted text is kept whole, including commas and newlines, while
    /// unquoted commas and newlines end a field. Unquoted empty or whitespace-only fields are
    /// discarded; quoted fields are kept even when empty.
    /// </summary>
    public string[] SplitCsv(string fileData)
    {
        // Carriage returns become newlines, so a CRLF pair yields two separators; the empty field
        // between them is discarded.
        fileData = fileData.Replace('\r', '\n');
        fileData = fileData.Replace('"', '\"');
        var result = new List<string>();

        bool textAreaActive = false;
        string line = "";

        // Example: "k","",x followed by a newline yields k, an empty string and x. The commas
        // after the closing quotes find an empty buffer and add nothing.
        foreach (char charParam in fileData)
        { 
            var item = charParam;

            // Quote marks toggle quoted mode. A closing quote ends the field at once, and an
            // opening quote discards any unquoted characters collected since the last separator.
            if (item == '"')
            {
                if (textAreaActive)
                {
                    line = line.TrimStart(new char[] { ' ', '"', '\n', '\r', '"', ',' });
                    line = line.TrimEnd(new char[] { ' ', '"', '\n', '\r', '"', ',' });
                    textAreaActive = false;

                    // A quoted field is kept even when empty, so later columns stay aligned.
                    result.Add(line);
                    
                    
                    line = "";
                }
                else
                {
                    if (!textAreaActive)
                    {
                        textAreaActive = true;
                        line = "";
                    }
                }
            }
            else
            {
                if (!textAreaActive)
                {
                    // Outside quotes, a comma or newline ends an unquoted field, which is kept
                    // only if something is left after trimming.
                    if (item == ',' || item == '\n' )
                    {
                        line = line.TrimStart(new char[] { ' ', '"', '\n', '\r', '"', ',' });
                        line = line.TrimEnd(new char[] { ' ', '"', '\n', '\r', '"', ',' });

                        if (!string.IsNullOrEmpty(line) && line != "," && line != "\n" && line != " ")
                            result.Add(line);

                        line = "";
                    }
                    else
                    {                      
                        line += item.ToString();
                    }
                }
                else
                {
                    line += item.ToString();
                }
            }
        }

        var returnArray = new string[result.Count];
        for (int i = 0; i < result.Count; i++)
            returnArray[i] = result[i];

        return returnArray;
    }

    /// <summary>
    /// Returns the first child element named nodeName, creating and appending it when absent, so
    /// repeated calls with the same name share one node.
    /// </summary>
    XmlNode GetXmlNode(XmlNode parentNode, string nodeName)
    {
        XmlNode searchForNode = parentNode[nodeName];

        if (searchForNode == null)
        {
            XmlElement newNode = xmlInstance.CreateElement(nodeName);
            parentNode.AppendChild(newNode);

            searchForNode = parentNode[nodeName];
        }

        return searchForNode;
    }

    /// <summary>
    /// Always appends a fresh element, so repeated names become siblings in call order.
    /// </summary>
    XmlNode CreateNewNode(XmlNode parentNode, string nodeName)
    {
        XmlElement newNode = xmlInstance.CreateElement(nodeName);
        parentNode.AppendChild(newNode);

        return newNode;
    }

    /// <summary>
    /// Rebuilds each language's XML from scratch by feeding every table row, in table order,
    /// through EditXml.
    /// </summary>
    public void GenerateXmlFilesFromTranslation(bool onlyGenerateEnglish = false)
    {
        Debug.Log("Reading already translated table");

        GetTranslatedTableData();

        keyList = new List<string>();

        if (translatedTableData == null)
            return;

        for (int z = 0; z < languageList.Length; z++)
        {
            // A new document per language; EditXml and SaveNewXml work on this shared xmlInstance
            // and rootNode.
            xmlInstance = new XmlDocument();

            docNode = xmlInstance.CreateXmlDeclaration("1.0", "UTF-8", null);

            rootNode = xmlInstance.CreateElement("LanguageData");

            xmlInstance.AppendChild(docNode);
            xmlInstance.AppendChild(rootNode);

            Debug.Log("Began writing XML for " + languageList[z].ToString());

            for (int i = 0; i < translatedTableData[0].Length; i++)
            {
                key = translatedTableData[0][i];

                if (keyList.Contains(key))
                {
                    keyList.Add(key);
                }
                else
                {
                    keyList.Add(key);
                }

                // Rows whose key has no pipe are skipped, including null rows left unfilled at the
                // end of the table.
                if (key != null && key.Contains("|"))
                {
                    string textToInsert = GetTextFromTranslatedData(i, languageList[z]);
                    EditXml(key, textToInsert);
                }
            }

            SaveNewXml(languageList[z]);

            Debug.Log("Saved XML for " + languageList[z].ToString());

            if (onlyGenerateEnglish)
                break;
        }
    }

    public void EditXml(string keyToDecypher, string textToInsert)
    {
        // Key parts follow ExportLanguagesCSV: 0 is the section, 1 the entry or dialogue group, 2
        // the dialogue number, 3 the kind with flags, then optional event and p parts. The
        // trailing pipe leaves an empty last part. Example: "Dialogue|X|3|action|event = Open|p =
        // 2|" splits into seven parts, the last one empty.
        string[] keyInfos = keyToDecypher.Split('|');

        if (textToInsert == null)
            return;

        // The typographic ellipsis, curly apostrophe and non-breaking space are turned into plain
        // characters before insertion.
        textToInsert = textToInsert.Replace("…", "...");
        textToInsert = textToInsert.Replace("’", "'");
        textToInsert = textToInsert.Replace("\u00A0", " "); //non breaking space

        XmlNode currentXmlNode = GetXmlNode(rootNode, keyInfos[0]);

        if (!string.Equals(currentXmlNode.Name, "Dialogue"))
        {
            XmlNode searchValueNode = GetXmlNode(currentXmlNode, keyInfos[1]); ;

            // Attributes.Append replaces an existing text attribute of the same name, so a
            // repeated key keeps the text of the last row.
            XmlAttribute textAttribute = xmlInstance.CreateAttribute("text");
            textAttribute.Value = textToInsert;

            searchValueNode.Attributes.Append(textAttribute);

            // AppendChild on nodes already in the tree moves them to the end, so the touched
            // section and entry end up last among their siblings.
            currentXmlNode.AppendChild(searchValueNode);
            rootNode.AppendChild(currentXmlNode);
        }
        else if (string.Equals(currentXmlNode.Name, "Dialogue"))
        {
            XmlNode searchValueNode = GetXmlNode(currentXmlNode, keyInfos[1]);

            // Prefixing "dialogue" restores the characters cut off during export, and each
            // dialogue number maps to one shared node.
            XmlNode dilgoueIDNode = GetXmlNode(searchValueNode, "dialogue" + keyInfos[2]);

            if (keyInfos[3] == "text")
            {
                // Text lines are always new elements, so they keep table order; the line number at
                // the end of the key is not read.
                XmlNode subNode = CreateNewNode(dilgoueIDNode, "text");

                subNode.InnerText = textToInsert;

                dilgoueIDNode.AppendChild(subNode);
            }
            else if (keyInfos[3] == "action")
            {
                XmlNode subNode = CreateNewNode(dilgoueIDNode, "action");

                // The p part follows the event part, or takes its place when there is no event.
                int pIndex = 4;

                if (keyInfos[4].StartsWith("event = ", StringComparison.Ordinal))
                {
                    XmlAttribute eventAttribute = xmlInstance.CreateAttribute("event");
                    // Remove(0, 8) strips the "event = " prefix that ExportLanguagesCSV writes.
                    eventAttribute.Value = keyInfos[4].Remove(0, 8);

                    subNode.Attributes.Append(eventAttribute);
                    pIndex = 5;
                }

                if (keyInfos.Length > pIndex)
                {
                    // The length test skips the empty part after the trailing pipe, and Remove(0,
                    // 4) strips "p = ".
                    if (keyInfos[pIndex].Length > 3)
                    {
                        XmlAttribute pAttribute = xmlInstance.CreateAttribute("p");
                        pAttribute.Value = keyInfos[pIndex].Remove(0, 4);

                        subNode.Attributes.Append(pAttribute);
                    }
                }

                dilgoueIDNode.AppendChild(subNode);
            }
            else if (keyInfos[3].Contains("question"))
            {

                // One question element per dialogue node, shared by all its option rows. The
                // meteor and goodbye flags are added once if any row's kind carries them.
                XmlNode childNode = GetXmlNode(dilgoueIDNode, "question");

                if (keyInfos[3].Contains("meteor"))
                {
                    if (childNode.Attributes["meteor"] == null)
                    {
                        XmlAttribute meteorAttribute = xmlInstance.CreateAttribute("meteor");
                        meteorAttribute.Value = "true";

                        childNode.Attributes.Append(meteorAttribute);
                    }

                }

                if (keyInfos[3].Contains("goodbye"))
                {
                    if (childNode.Attributes["goodbye"] == null)
                    {
                        XmlAttribute goodbyeAttribute = xmlInstance.CreateAttribute("goodbye");
                        goodbyeAttribute.Value = "true";

                        childNode.Attributes.Append(goodbyeAttribute);
                    }
                }

                // Each option row becomes a new option element, with the same event and p parsing
                // as actions.
                XmlNode subNode = CreateNewNode(childNode, "option");

                int pIndex = 4;

                if (keyInfos[4].StartsWith("event = ", StringComparison.Ordinal))
                {
                    XmlAttribute eventAttribute = xmlInstance.CreateAttribute("event");
                    eventAttribute.Value = keyInfos[4].Remove(0, 8);

                    subNode.Attributes.Append(eventAttribute);
                    pIndex = 5;
                }

                if (keyInfos.Length > pIndex)
                {
                    if (keyInfos[pIndex].Length > 3)
                    {
                        XmlAttribute pAttribute = xmlInstance.CreateAttribute("p");
                        pAttribute.Value = keyInfos[pIndex].Remove(0, 4);

                        subNode.Attributes.Append(pAttribute);
                    }

                }

                subNode.InnerText = textToInsert;

                childNode.AppendChild(subNode);
                // Moves the question element after any text or action added since it was created.
                dilgoueIDNode.AppendChild(childNode);
            }
        }
    }

    /// <summary>
    /// Writes to Assets/Resources/Languages/Final/&lt;language name in lower case&gt;.xml,
    /// replacing any existing file.
    /// </summary>
    public void SaveNewXml(Languages targetLanguage)
    {
        string dataPath = Application.dataPath;
        var sr = File.CreateText(dataPath + "/Resources/Languages/Final/" + targetLanguage.ToString().ToLower() + ".xml");

        xmlInstance.Save(sr);
        sr.Close();
    }
}
