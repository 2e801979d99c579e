/*
 * Editor-created asset of symbol entries. Each entry maps comma-separated level numbers to one
 * LevelSymbol and lists its hard levels the same way. LevelSymbolGetter parses both lists with
 * int.Parse.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "LevelSymbols", menuName = "GPScriptables/LevelSymbols", order = 2)]
public class LevelSymbols : ScriptableObject
{
	public List<LevelSymbolData> levelSymbolsData;
}

[Serializable]
public class LevelSymbolData
{
	public string LevelNos;
	public LevelSymbol levelSymbol;

	public string hardLevel = "0";

	public LevelSymbolData(string _levelNos, LevelSymbol _levelSymbol , string _hardLevel = "0")
	{
		LevelNos = _levelNos;
		levelSymbol = _levelSymbol;
		hardLevel = _hardLevel;
	}
}
