using UnityEngine;
using System.Collections.Generic;


public class DataLoader {
    private List<string[]> datalist;
    string[] rows;
    private List<string[]> filterDataList;

    public DataLoader(TextAsset textAsset)
    {
        datalist = new List<string[]>();
        filterDataList = new List<string[]>();
        LoadTextData(textAsset);
    }


    void LoadTextData(TextAsset text)
    {
        // No quoting is handled. With CRLF files the last field keeps its '\r'; a trailing
        // newline is dropped, so it gives no empty row.
        rows = text.text.TrimEnd('\n').Split('\n');
        for (int i = 0; i < rows.Length; i++)
        {
            string[] row = rows[i].Split(',');
            datalist.Add(row);
        }
    }

    public List<string[]> getDataList
    {
        get { return datalist; }
    }

    public List<string[]> getFilterDatalist { get { return filterDataList; } }


    /// <summary>
    /// Drops the last character of the first column before comparing, so "123" matches val 12. An
    /// empty first column throws. Matches replace getFilterDatalist.
    /// </summary>
    public int findIndexCount(int val, List<string[]> list)
    {
        int count = 0;
        filterDataList.Clear();

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i][0].ToString().Remove(list[i][0].ToString().Length - 1) == val.ToString())
            {
                filterDataList.Add(list[i]);
                count++;
            }
        }
        return count;
    }
}
