/*
 * Stores level progress (best star count per level, unlocked worlds and a running move total) in
 * progress.dat under the persistent data path, using BinaryFormatter. Each public mutator loads
 * the whole LevelProgress, changes one field and writes the whole object back, so every counted
 * move is a full read and write of the file. Reads go through ProgressBinder, which accepts only
 * the LevelProgress, int[,] and bool[] type names and throws for anything else. After a reset or
 * an unlock, the SetupManager on the same GameObject is told to refresh the level display.
 * LevelProgress is always created here as 4 worlds of 8 levels.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    private bool paused;

    /// <summary>
    /// Reloads the active scene by build index after delay seconds; Invoke calls LoadScene by name.
    /// </summary>
    public void RestartGame(float delay)
    {
        Invoke("LoadScene", delay);
    }

    private void LoadScene()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }


    /// <summary>
    /// Writes a fresh 4×8 progress over the saved one, leaving no stars, only world 0 unlocked and
    /// zero moves, then refreshes levels with the flag set to true.
    /// </summary>
    public void DeleteProgress()
    {
        LevelProgress progress = new LevelProgress(4, 8);

        if (!File.Exists(Application.persistentDataPath + "/progress.dat"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Create(Application.persistentDataPath + "/progress.dat");
            bf.Serialize(file, progress);
            file.Close();
        }
        else
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(Application.persistentDataPath + "/progress.dat", FileMode.Open);
            bf.Serialize(file, progress);
            file.Close();
        }

        GetComponent<SetupManager>().UpdateLevels(true);
    }

    public void UnlockedWorld(int world)
    {
        LevelProgress progress = LoadProgress();
        progress.UnlockWorld(world);
        SaveProgress(progress);
        GetComponent<SetupManager>().UpdateLevels();
    }

    /// <summary>
    /// lvlNumber's first two characters are single 1-based digits for world and level, so "23"
    /// addresses stars[1, 2]. A new count replaces the stored one only if it is higher, so
    /// replaying a level with 1 star keeps an earlier 2.
    /// </summary>
    public void CompletedLevel(string lvlNumber, int stars)
    {
        LevelProgress progress = LoadProgress();
        
        if(stars > progress.stars[int.Parse(lvlNumber[0].ToString()) - 1, int.Parse(lvlNumber[1].ToString()) - 1])
        {
            progress.stars[int.Parse(lvlNumber[0].ToString()) - 1, int.Parse(lvlNumber[1].ToString()) - 1] = stars;
        }

        SaveProgress(progress);
    }

    private void SaveProgress(LevelProgress progress)
    {
        if (!File.Exists(Application.persistentDataPath + "/progress.dat"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Create(Application.persistentDataPath + "/progress.dat");
            bf.Serialize(file, progress);
            file.Close();
        }
        else
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(Application.persistentDataPath + "/progress.dat", FileMode.Open);
            bf.Serialize(file, progress);
            file.Close();
        }
    }

    /// <summary>
    /// A missing file yields a default progress that is not written to disk until a mutator saves
    /// it.
    /// </summary>
    public LevelProgress LoadProgress()
    {
        if(!File.Exists(Application.persistentDataPath + "/progress.dat"))
        {
            return new LevelProgress(4, 8);
        }

        BinaryFormatter bf = new BinaryFormatter();
        bf.Binder = new ProgressBinder();
        FileStream file = File.Open(Application.persistentDataPath + "/progress.dat", FileMode.Open);
        LevelProgress progress = (LevelProgress)bf.Deserialize(file);
        file.Close();

        return progress;
    }

    /// <summary>
    /// world is a 0-based index into unlockedWorlds. With no file this returns false even for world
    /// 0, which a default LevelProgress marks unlocked.
    /// </summary>
    public bool WorldIsUnlocked(int world)
    {
        if (!File.Exists(Application.persistentDataPath + "/progress.dat"))
        {
            return false;
        }

        BinaryFormatter bf = new BinaryFormatter();
        bf.Binder = new ProgressBinder();
        FileStream file = File.Open(Application.persistentDataPath + "/progress.dat", FileMode.Open);
        LevelProgress progress = (LevelProgress)bf.Deserialize(file);
        file.Close();

        return progress.Unlocked(world);
    }

    public void AddToTotalMoves()
    {
        LevelProgress progress = LoadProgress();
        progress.AddMove();
        SaveProgress(progress);
    }

    public int GetTotalMoves()
    {
        LevelProgress progress = LoadProgress();
        return progress.TotalMoves();
    }

    private class ProgressBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (typeName == typeof(LevelProgress).FullName)
            {
                return typeof(LevelProgress);
            }
            if (typeName == typeof(int[,]).FullName)
            {
                return typeof(int[,]);
            }
            if (typeName == typeof(bool[]).FullName)
            {
                return typeof(bool[]);
            }
            // Any other type name stops deserialization here, and the exception propagates out of
            // LoadProgress or WorldIsUnlocked to their callers.
            throw new SerializationException("Unexpected type in progress file: " + typeName);
        }
    }
}


/// <summary>
/// Serializable so BinaryFormatter stores its public fields; stars[world, level] holds the best
/// stars for a level, with 0 meaning not yet completed.
/// </summary>
[System.Serializable]
public class LevelProgress
{
    public int[,] stars;
    public bool[] unlockedWorlds;
    public int moves;

    public LevelProgress(int worlds, int levelsPerWorld)
    {
        stars = new int[worlds, levelsPerWorld];
        for (int i = 0; i < stars.GetLength(0); i++)
        {
            for (int j = 0; j < stars.GetLength(1); j++)
            {
                stars[i, j] = 0;
            }
        }

        unlockedWorlds = new bool[worlds];
        // The first world always starts unlocked; a worlds count of 0 would make this index throw.
        unlockedWorlds[0] = true;
    }

    /// <summary>
    /// Counts the levels in world row 0 that have at least one star, e.g. stars 2, 1, 0, 0, 0, 0,
    /// 0, 0 give 2; the three methods below do the same for rows 1 to 3.
    /// </summary>
    public int WorldOneComp()
    {
        int val = 0;
        for (int i = 0; i < stars.GetLength(1); i++)
        {
            if(stars[0, i] > 0)
            {
                val++;
            }
        }
        return val;
    }

    public int WorldTwoComp()
    {
        int val = 0;
        for (int i = 0; i < stars.GetLength(1); i++)
        {
            if (stars[1, i] > 0)
            {
                val++;
            }
        }
        return val;
    }

    public int WorldThreeComp()
    {
        int val = 0;
        for (int i = 0; i < stars.GetLength(1); i++)
        {
            if (stars[2, i] > 0)
            {
                val++;
            }
        }
        return val;
    }

    public int WorldFourComp()
    {
        int val = 0;
        for (int i = 0; i < stars.GetLength(1); i++)
        {
            if (stars[3, i] > 0)
            {
                val++;
            }
        }
        return val;
    }

    public bool Unlocked(int world)
    {
        // world is 0-based; an index outside the array throws.
        return unlockedWorlds[world];
    }

    public void UnlockWorld(int world)
    {
        unlockedWorlds[world] = true;
    }

    public void AddMove()
    {
        moves++;
    }

    public int TotalMoves()
    {
        return moves;
    }
}
