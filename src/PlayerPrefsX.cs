/*
 * Stores int and bool arrays in PlayerPrefs as one comma-joined string per key, and single bools
 * as the ints 1 and 0. Bool arrays go through the int-array methods, so they share the same
 * format. A key that was never saved reads back as defaultSize copies of defaultValue, which the
 * one-argument overload makes an empty array.
 */
using UnityEngine;

/// <summary>
/// PlayerPrefs 에 int/bool 배열과 bool 저장. 배열은 쉼표로 이은 문자열 하나로 저장된다.
/// 저장된 적 없는 키는 빈 배열(또는 defaultValue 를 defaultSize 개)을 돌려준다.
/// </summary>
public class PlayerPrefsX
{
    public static int[] GetIntArray(string key)
    {
        return GetIntArray(key, 0, 0);
    }

    public static int[] GetIntArray(string key, int defaultValue, int defaultSize)
    {
        if (!PlayerPrefs.HasKey(key))
        {
            int[] defaults = new int[defaultSize];
            for (int i = 0; i < defaultSize; i++)
            {
                defaults[i] = defaultValue;
            }
            return defaults;
        }

        string saved = PlayerPrefs.GetString(key);
        // A saved empty array is an empty string.
        if (saved == string.Empty)
        {
            return new int[0];
        }

        // For example "3,0,7" splits into three cells and parses to {3, 0, 7}; int.Parse throws on
        // a cell that is not an integer.
        string[] cells = saved.Split(',');
        int[] values = new int[cells.Length];
        for (int i = 0; i < cells.Length; i++)
        {
            values[i] = int.Parse(cells[i]);
        }
        return values;
    }

    public static void SetIntArray(string key, int[] value)
    {
        PlayerPrefs.SetString(key, string.Join(",", value));
    }

    public static bool[] GetBoolArray(string key)
    {
        int[] saved = GetIntArray(key);
        bool[] values = new bool[saved.Length];
        for (int i = 0; i < saved.Length; i++)
        {
            // Only a stored 1 reads as true; 0 or any other value reads as false.
            values[i] = saved[i] == 1;
        }
        return values;
    }

    public static void SetBoolArray(string key, bool[] value)
    {
        int[] flags = new int[value.Length];
        for (int i = 0; i < value.Length; i++)
        {
            flags[i] = value[i] ? 1 : 0;
        }
        SetIntArray(key, flags);
    }

    public static bool GetBool(string key, bool defaultValue)
    {
        // When the key is absent, GetInt returns defaultValue as 1 or 0, so the comparison gives
        // back defaultValue.
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
    }

    public static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }
}
