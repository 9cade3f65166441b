/*
 * Maintains a character's 60-slot dirt layout from its dirt value. The value is turned into a
 * level 0–5 by comparing it with the database thresholds. addDirtLevelData then uses that level's
 * threshold and the character's dirt table to decide how many slots should hold a dirt pattern,
 * and it clears and tops up charData.dirtData in place with random picks. getDirtMax gives the
 * number of slots the character's table allows.
 */
using System;
using System.Collections.Generic;
using brivovio;
using UnityEngine;

public static class NursingData
{
	public static void addDirtLevelData(UserInfoManger.CHAR_DATA charData)
	{
		int[] thresholds = new int[]
		{
			TBsingleton<TBDBManager>.Instance._dirtParamAccessor.get_threshold(0),
			TBsingleton<TBDBManager>.Instance._dirtParamAccessor.get_threshold(1),
			TBsingleton<TBDBManager>.Instance._dirtParamAccessor.get_threshold(2),
			TBsingleton<TBDBManager>.Instance._dirtParamAccessor.get_threshold(3),
			TBsingleton<TBDBManager>.Instance._dirtParamAccessor.get_threshold(4),
			TBsingleton<TBDBManager>.Instance._dirtParamAccessor.get_threshold(5)
		};
		int dirtLevel = NursingData.getDirtLevel(charData.dirtValue);
		int dirtCount = 0;
		// A list shorter than 60 is replaced by 60 zeros, so any existing entries are dropped;
		// this keeps the slot-indexed loops below in range.
		if (60 > charData.dirtData.Count)
		{
			byte[] colection = new byte[60];
			charData.dirtData = new List<byte>(colection);
		}
		for (int i = 0; i < charData.dirtData.Count; i++)
		{
			if (charData.dirtData[i] != 0)
			{
				dirtCount++;
			}
		}
		int dirtTableId = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_dirtTable(charData.charaId);
		byte[] dirtTable = new byte[60];
		int dirtSlotCount = 0;
		for (int j = 0; j < 60; j++)
		{
			dirtTable[j] = (byte)TBsingleton<TBDBManager>.Instance._characterDirtParamAccessor.get_dirtTables(dirtTableId, j);
			if (dirtTable[j] != 0)
			{
				dirtSlotCount++;
			}
		}
		// Integer division; with 20 usable slots and a level threshold of 50 this gives (1000 +
		// 80) / 100 = 10 slots.
		int targetCount = (dirtSlotCount * thresholds[dirtLevel] + (100 - dirtSlotCount)) / 100;
		// When more slots are dirty than the target, every slot is wiped and the layout is rebuilt
		// from zero rather than single entries being removed.
		if (targetCount < dirtCount)
		{
			for (int k = 0; k < charData.dirtData.Count; k++)
			{
				charData.dirtData[k] = 0;
			}
			dirtCount = 0;
		}
		List<int> freeSlots = new List<int>();
		for (int l = 0; l < dirtTable.Length; l++)
		{
			// Only slots the table enables and that are still clean can take new dirt.
			if (dirtTable[l] != 0 && charData.dirtData[l] == 0)
			{
				freeSlots.Add(l);
			}
		}
		int addCount = targetCount - dirtCount;
		for (int m = 0; m < addCount; m++)
		{
			int index = UnityEngine.Random.Range(0, freeSlots.Count);
			// Int Range excludes the top, and the lower bound of 1 means pattern row 0 is never
			// picked.
			int patternIndex = UnityEngine.Random.Range(1, (int)TBsingleton<TBDBManager>.Instance._dirtPatternsTableAccessor.GetSize());
			charData.dirtData[freeSlots[index]] = TBsingleton<TBDBManager>.Instance._dirtPatternsTableAccessor.get_pattern(patternIndex);
			freeSlots.RemoveAt(index);
		}
	}

	public static int getDirtMax(UserInfoManger.CHAR_DATA charData)
	{
		int dirtTableId = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_dirtTable(charData.charaId);
		byte[] dirtTable = new byte[60];
		int dirtSlotCount = 0;
		for (int i = 0; i < 60; i++)
		{
			dirtTable[i] = (byte)TBsingleton<TBDBManager>.Instance._characterDirtParamAccessor.get_dirtTables(dirtTableId, i);
			if (dirtTable[i] != 0)
			{
				dirtSlotCount++;
			}
		}
		return dirtSlotCount;
	}

	public static int getDirtLevel(int dirtValue)
	{
		int result = 0;
		// Each check runs independently and a later match overwrites an earlier one; threshold 0
		// is never consulted, so values below threshold 1 give level 0.
		if (TBsingleton<TBDBManager>.Instance._dirtParamAccessor.get_threshold(1) <= dirtValue)
		{
			result = 1;
		}
		if (TBsingleton<TBDBManager>.Instance._dirtParamAccessor.get_threshold(2) <= dirtValue)
		{
			result = 2;
		}
		if (TBsingleton<TBDBManager>.Instance._dirtParamAccessor.get_threshold(3) <= dirtValue)
		{
			result = 3;
		}
		if (TBsingleton<TBDBManager>.Instance._dirtParamAccessor.get_threshold(4) <= dirtValue)
		{
			result = 4;
		}
		if (TBsingleton<TBDBManager>.Instance._dirtParamAccessor.get_threshold(5) <= dirtValue)
		{
			result = 5;
		}
		return result;
	}

	public static int getDirtLevelLabel(int dirtLevel)
	{
		int result = 0;
		// Levels 0 to 5 map to the same number; any other input yields 0.
		switch (dirtLevel)
		{
		case 0:
			result = 0;
			break;
		case 1:
			result = 1;
			break;
		case 2:
			result = 2;
			break;
		case 3:
			result = 3;
			break;
		case 4:
			result = 4;
			break;
		case 5:
			result = 5;
			break;
		}
		return result;
	}
}
