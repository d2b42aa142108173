using UnityEngine;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;

/// <summary>
/// Класс для записи стастистики пройденых уровней в файл.
/// </summary>
public class LevelStat : MonoSingleton<LevelStat>
{
    /// <summary>
    /// Путь к файлу.
    /// </summary>
    public string filepath = "levelstat.txt";

    /// <summary>
    /// Текущие данные.
    /// </summary>
    private Dictionary<int, List<LevelProgress>> currData = new Dictionary<int, List<LevelProgress>>();

    /// <summary>
    /// Очистка.
    /// </summary>
    private void OnDisable()
    {
        currData.Clear();
    }

    /// <summary>
    /// Загрузка данных.
    /// </summary>
    public void LoadCurrent()
    {
        // Replaces the in-memory records with whatever ReadData returns, dropping anything added
        // since the last load.
        currData = ReadData(filepath);
    }

    /// <summary>
    /// Сохранение данных.
    /// </summary>
	public void SaveCurrent()
    {
        // An empty dictionary is never written, so clearing all records does not overwrite an
        // existing file.
        if (currData.Count > 0)
            WriteData(currData, filepath);
    }

    /// <summary>
    /// Добавление записи.
    /// </summary>
    /// <param name="levelNum">Номер уровня.</param>
    /// <param name="progress">Прогресс.</param>
    public void AddDataForLevel(int levelNum, LevelProgress progress)
    {
        // The first record for a level creates its list; later records are appended, so repeated
        // plays keep every entry.
        if (!currData.ContainsKey(levelNum))
        {
            currData.Add(levelNum, new List<LevelProgress>());
        }
        currData[levelNum].Add(progress);
    }

    /// <summary>
    /// Удаление записей уровня.
    /// </summary>
    /// <param name="levelNum">Номер уровня.</param>
    public void RemoveDataForLevel(int levelNum)
    {
        // Removing a level that has no records is a no-op.
        if (currData.ContainsKey(levelNum))
            currData.Remove(levelNum);
    }

    /// <summary>
    /// Получение записей уровня.
    /// </summary>
    /// <returns>Записи уровня.</returns>
    /// <param name="levelNum">Номер уровня.</param>
    public List<LevelProgress> GetDataForLevel(int levelNum)
    {
        // Returns the live list, not a copy, so changes by the caller alter the stored data.
        // Returns null when the level has no records.
        if (currData.ContainsKey(levelNum))
            return currData[levelNum];
        else
            return null;
    }

    /// <summary>
    /// Сохранение данных.
    /// </summary>
    /// <param name="data">Данные.</param>
    /// <param name="filepath">Путь к файлу.</param>        
    public static void WriteData(Dictionary<int, List<LevelProgress>> data, string filepath)
    {
        JSONArray json = new JSONArray();
        foreach (var pair in data)
            json[json.Count] = LevelData.SerializeToJson(new LevelData { level = pair.Key, progress = pair.Value.ToArray() });
        File.WriteAllText(filepath, json.ToString());
    }

    /// <summary>
    /// Загрузка данных.
    /// </summary>
    /// <returns>Данные.</returns>
    /// <param name="filepath">путь к файлу.</param>
    public static Dictionary<int, List<LevelProgress>> ReadData(string filepath)
    {
        // Returns an empty dictionary rather than null, so LoadCurrent always leaves currData
        // usable.
        Dictionary<int, List<LevelProgress>> result = new Dictionary<int, List<LevelProgress>>();
        if (!File.Exists(filepath))
            return result;

        JSONNode json = JSONNode.Parse(File.ReadAllText(filepath));
        for (int i = 0; i < json.Count; i++)
        {
            LevelData ld = LevelData.DeserializeFromJson(json[i]);
            result[ld.level] = new List<LevelProgress>(ld.progress);
        }
        return result;
    }

    /// <summary>
    /// Данные о сборе.
    /// </summary>
    public class CollectProgress
    {
        /// <summary>
        /// ID собираемого предмета.
        /// </summary>
        public int id;

        /// <summary>
        /// Сколько нужно собрать.
        /// </summary>
        public int need;

        /// <summary>
        /// Сколько собрано.
        /// </summary>
        public int collected;

        public static JSONNode SerializeToJson(CollectProgress ci)
        {
            JSONClass json = new JSONClass();

            json["id"].AsInt = ci.id;
            json["need"].AsInt = ci.need;
            json["collected"].AsInt = ci.collected;

            return json;
        }

        /// <summary>
        /// Missing keys read as 0 through SimpleJSON's AsInt, so a partial node yields zero counts
        /// instead of failing.
        /// </summary>
        public static CollectProgress DeserializeFromJson(JSONNode json)
        {
            CollectProgress cp = new CollectProgress();

            cp.id = json["id"].AsInt;
            cp.need = json["need"].AsInt;
            cp.collected = json["collected"].AsInt;

            return cp;
        }
    }

    /// <summary>
    /// Данные о прохождении уровня.
    /// </summary>
    public class LevelProgress
    {
        /// <summary>
        /// Количество ходов, с которыми прошли уровень.
        /// </summary>
        public int moves;

        /// <summary>
        /// Максимальное количество ходов на уровне.
        /// </summary>
        public int movesLimit;

        /// <summary>
        /// Данные о сборе.
        /// </summary>
        public CollectProgress[] collectData;

        public static JSONNode SerializeToJson(LevelProgress data)
        {
            JSONClass json = new JSONClass();
            JSONArray jarr = new JSONArray();

            // collectData must not be null, otherwise Length throws.
            for (int i = 0; i < data.collectData.Length; i++)
            {
                // Assigning by index appends to the JSONArray, so the order of entries matches the
                // order of the array.
                jarr[i] = CollectProgress.SerializeToJson(data.collectData[i]);
            }
               
            json["moves"].AsInt = data.moves;
            json["movesLimit"].AsInt = data.movesLimit;
            json["collectData"] = jarr;

            return json;
        }

        public static LevelProgress DeserializeFromJson(JSONNode json)
        {
            // A missing "collectData" key gives a count of 0 and an empty array.
            CollectProgress[] cd = new CollectProgress[json["collectData"].Count];
            for (int i = 0; i < cd.Length; i++)
            {
                cd[i] = CollectProgress.DeserializeFromJson(json["collectData"][i]);
            }

            LevelProgress lp = new LevelProgress();
            lp.moves = json["moves"].AsInt;
            lp.movesLimit = json["movesLimit"].AsInt;
            lp.collectData = cd;

            return lp;
        }
    }

    /// <summary>
    /// Данные об уровня для письменности.
    /// </summary>
    public class LevelData
    {
        /// <summary>
        /// Номер уровня.
        /// </summary>
        public int level;

        /// <summary>
        /// Прогресс.
        /// </summary>
        public LevelProgress[] progress;

        public static JSONNode SerializeToJson(LevelData data)
        {
            JSONClass json = new JSONClass();
            JSONArray arr = new JSONArray();
            // progress must not be null, otherwise Length throws.
            for (int i = 0; i < data.progress.Length; i++)
            {
                arr[i] = LevelProgress.SerializeToJson(data.progress[i]);
            }

            json["level"].AsInt = data.level;
            json["progress"] = arr;

            return json;
        }

        public static LevelData DeserializeFromJson(JSONNode json)
        {
            // Each level record holds a list of progress entries; a missing key gives an empty
            // array.
            LevelProgress[] prog = new LevelProgress[json["progress"].Count];

            for (int i = 0; i < prog.Length; i++)
            {
                prog[i] = LevelProgress.DeserializeFromJson(json["progress"][i]);
            }
            
            LevelData ld = new LevelData();
            ld.level = json["level"].AsInt;
            ld.progress = prog;

            return ld;
        }
    }
}
