/*
 * Static helpers over the character parameter and experience tables held by the TBDBManager
 * singleton. They convert between table rows and character uids, look up a birthday, convert
 * between bond points and level, and read a byte list from a brace-wrapped string. Every lookup is
 * a linear scan of its table.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterUtility
{
    /// <summary>
    /// Gives JsonUtility an object root with a named field, which it needs to read a list.
    /// </summary>
    [System.Serializable]
    public class DirtDataJson
    {
        public List<byte> dirtData;
    }

    /// <summary>
    /// Returns get_uid(index) when index lies within the table, else 0.
    /// </summary>
    public static int indexToId(int index)
    {
        int characterID = 0;
        DBaccessor.CharacterParam_accessor w = brivovio.TBsingleton<TBDBManager>.Instance._characterParamAccessor;
        for (long j = 0; j < w.GetSize(); j++)
        {
            if (index == j)
            {
                characterID = w.get_uid((int)j);
                break;
            }
        }
        return characterID;  
    }

    /// <summary>
    /// Returns the first row whose uid matches, or -1 if none does.
    /// </summary>
    public static int idToIndex(int id)
    {
        int index = -1;
        DBaccessor.CharacterParam_accessor w = brivovio.TBsingleton<TBDBManager>.Instance._characterParamAccessor;
        for (long j = 0; j < w.GetSize(); j++)
        {
            if (id == w.get_uid((int)j))
            {
                index = (int)j;
                break;
            }
        }
        return index;

    }

    public static string GetBirthdayWithId(int id)
    {
        int index = -1;
        DBaccessor.CharacterParam_accessor w = brivovio.TBsingleton<TBDBManager>.Instance._characterParamAccessor;
        for (long j = 0; j < w.GetSize(); j++)
        {
            if (id == w.get_uid((int)j))
            {
                index = (int)j;
                break;
            }
        }
        // When no row matches, index stays -1 and that is what get_birthday receives.
        return brivovio.TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_birthday(index);
    }

    //絆からLVを算出
    public static int KizunaToLv(int kizuna)
    {
        //最大レベルを超えないように初期値に最大レベルをいれる
        int lv = 0;
        // Starts at the table size so that a bond value at or above the last row's exp selects the
        // last row.
        lv = (int)brivovio.TBsingleton<TBDBManager>.Instance._characterExpTableAccessor.GetSize();
        
        //テーブルの全てのコマンドを確認する
        for (long i = 0; i < brivovio.TBsingleton<TBDBManager>.Instance._characterExpTableAccessor.GetSize(); i++)
        {
            int exp = 0;
            exp = (int)brivovio.TBsingleton<TBDBManager>.Instance._characterExpTableAccessor.get_exp((int)i);
            if (exp > kizuna)
            {
                // First row whose exp exceeds the bond, whose previous row gives the level.
                // Example: exps 0, 100, 300 and bond 150 stop at row 2 and return the level of row
                // 1; a bond below row 0's exp requests row -1.
                lv = (int)i;
                break;
            }
        }
        
        //一つ下のレベルを取得
        return (int)brivovio.TBsingleton<TBDBManager>.Instance._characterExpTableAccessor.get_level(lv - 1);
    }

    //LVから絆を算出
    public static int LvToKizuna(int lv)
    {
        //テーブルの全てのコマンドを確認する
        int kizuna = 0;
        for (long i = 0; i < brivovio.TBsingleton<TBDBManager>.Instance._characterExpTableAccessor.GetSize(); i++)
        {
            int level = 0;
            level = (int)brivovio.TBsingleton<TBDBManager>.Instance._characterExpTableAccessor.get_level((int)i);
            if (lv == level)
            {
                kizuna = (int)brivovio.TBsingleton<TBDBManager>.Instance._characterExpTableAccessor.get_exp((int)i);
                break;
            }
        }
        
        // Exp of the first row whose level matches, or 0 when no row does.
        return kizuna;
    }

    public static List<byte> GetJson2DirtData(string json)
    {
        // Turns a string like {1,2,3} into {"dirtData":[1,2,3]}; every brace in the string is
        // replaced, not just the outer ones.
        json = json.Replace("{", "{\"dirtData\":[");
        json = json.Replace("}", "]}");
        DirtDataJson wrapper = JsonUtility.FromJson<DirtDataJson>(json);
        return wrapper.dirtData;
    }
}
