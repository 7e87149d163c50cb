/*
 * ScriptableObject asset that holds an editable list of TextFont entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class FontDatabase : ScriptableObject
{
	public List<TextFont> fontList = new List<TextFont>();
}
