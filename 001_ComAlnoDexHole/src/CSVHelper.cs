/*
 * Loads a CSV text resource into a dictionary keyed by its first column.
 */
using UnityEngine;
using EvroVio;
using System.Collections.Generic;

namespace Com.AlnoDex.Hole
{
    public class CSVHelper
    {

        public static Dictionary<string, string[]> Read(string path)
        {

            Dictionary<string, string[]> tmpDic = new Dictionary<string, string[]>();

            TextAsset tmpText = SResources.Load<TextAsset>(path);

            string[] tmpArr = tmpText.text.Split('\n');

            // The first two lines are skipped as headers and blank lines are skipped. The value is
            // the whole row, so column 0 is the key itself.
            for (int i = 2; i < tmpArr.Length; i++)
            {
                if (string.IsNullOrEmpty(tmpArr[i]))
                {
                    continue;
                }
                string[] kv = tmpArr[i].Split(',');

                // A repeated key keeps its first row.
                if (!tmpDic.ContainsKey(kv[0]))
                {
                    tmpDic.Add(kv[0], kv);
                }
            }
            return tmpDic;
        }

    }
}
