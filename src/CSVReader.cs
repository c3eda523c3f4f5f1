using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// Resources 의 CSV 테이블 읽기. 첫 줄은 키, 나머지 줄은 한 줄에 Dictionary 하나.
/// 셀은 int 로 읽히면 int, 아니면 float, 아니면 string (빈 셀은 "").
/// </summary>
public class CSVReader
{
    public static List<Dictionary<string, object>> Read(string file)
    {
        List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
        TextAsset data = Resources.Load<TextAsset>(file);

        List<List<string>> rows = SplitRows(data.text);
        if (rows.Count == 0)
        {
            return list;
        }

        List<string> header = rows[0];
        for (int i = 1; i < rows.Count; i++)
        {
            Dictionary<string, object> entry = new Dictionary<string, object>();
            // A short row leaves its missing cells empty; cells past the header are dropped.
            for (int j = 0; j < header.Count; j++)
            {
                entry[header[j].Trim()] = ToValue(j < rows[i].Count ? rows[i][j] : string.Empty);
            }
            list.Add(entry);
        }
        return list;
    }

    static object ToValue(string cell)
    {
        int n;
        float f;
        if (int.TryParse(cell, NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
        {
            return n;
        }
        if (float.TryParse(cell, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
        {
            return f;
        }
        return cell;
    }

    /// <summary>
    /// 쉼표로 셀을 나눈다. 큰따옴표 안의 쉼표와 줄바꿈은 셀의 일부이고 "" 는 따옴표 하나.
    /// LF, CRLF 모두 받고 빈 줄은 건너뛴다.
    /// </summary>
    static List<List<string>> SplitRows(string text)
    {
        List<List<string>> rows = new List<List<string>>();
        List<string> row = new List<string>();
        StringBuilder cell = new StringBuilder();
        bool quoted = false;
        bool hasText = false;

        text = text.TrimStart('\uFEFF');
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (quoted)
            {
                if (c != '"')
                {
                    cell.Append(c);
                }
                else if (i + 1 < text.Length && text[i + 1] == '"')
                {
                    cell.Append('"');
                    i++;
                }
                else
                {
                    quoted = false;
                }
                continue;
            }

            switch (c)
            {
                case '"':
                    quoted = true;
                    hasText = true;
                    break;
                case ',':
                    row.Add(cell.ToString());
                    cell.Length = 0;
                    hasText = true;
                    break;
                case '\r':
                    break;
                case '\n':
                    EndRow(rows, row, cell, hasText);
                    row = new List<string>();
                    hasText = false;
                    break;
                default:
                    cell.Append(c);
                    if (!char.IsWhiteSpace(c))
                    {
                        hasText = true;
                    }
                    break;
            }
        }
        EndRow(rows, row, cell, hasText);
        return rows;
    }

    static void EndRow(List<List<string>> rows, List<string> row, StringBuilder cell, bool hasText)
    {
        row.Add(cell.ToString());
        cell.Length = 0;
        // 공백뿐인 줄은 빈 줄로 본다.
        if (hasText)
        {
            rows.Add(row);
        }
    }
}
