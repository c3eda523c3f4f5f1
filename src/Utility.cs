/*
 * Static helpers that shuffle an array or list in place, and that turn a fraction into text of the
 * value times 100 as a whole number.
 */
using System.Collections.Generic;
using UnityEngine;

public class Utility
{
    /// <summary>
    /// 배열을 섞습니다.
    /// </summary>
    public static void ShuffleArray<T>(T[] array)
    {
        int random1;
        int random2;

        T tmp;

        for(int i=0;i<array.Length;++i)
        {
            // Each of the Length passes swaps two random positions, which may be the same one; the
            // int overload of Random.Range excludes its upper bound, so indexes stay in range, and
            // an empty array is left untouched.
            random1 = Random.Range(0, array.Length);
            random2 = Random.Range(0, array.Length);

            tmp = array[random1];
            array[random1] = array[random2];
            array[random2] = tmp;
        }
    }

    /// <summary>
    /// 리스트를 섞습니다.
    /// </summary>
    public static void ShuffleList<T>(List<T> list)
    {
        int random1;
        int random2;

        T tmp;

        for(int i=0;i<list.Count;++i)
        {
            random1 = Random.Range(0, list.Count);
            random2 = Random.Range(0, list.Count);

            tmp = list[random1];
            list[random1] = list[random2];
            list[random2] = tmp;
        }
    }

    public static List<string> datas = new List<string>();

    public static string GetN2(float A)
    {
        // Truncates toward zero, so 0.456 gives "45" and -0.456 gives "-45".
        return ((int)(A * 100f)).ToString();
    }

}
